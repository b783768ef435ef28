/*
 * Records that a person marked a product as a favourite. ProductPersonFavorite is the stored row
 * and ProductPersonFavoriteDetail is its detail model, with copy constructors in both directions
 * over the same ten members. The row carries both an active flag and an is_deleted flag.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine.Products
{
    /// <summary>
    /// A person's favourite product.
    /// </summary>
    public class ProductPersonFavorite : IObjectWithState
    {
        /// <summary>
        /// Primary key of the favourite row.
        /// </summary>
        [Key]
        public int id { get; set; }
        public int person_id { get; set; }
        public int mag_product_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        /// <summary>
        /// active is independent of is_deleted; both are copied as they are, and neither
        /// constructor derives one from the other.
        /// </summary>
        public bool active { get; set; }

        [IgnoreMap]
        public State State { get; set; }

        public ProductPersonFavorite() { }

        /// <summary>
        /// Copies all ten data members from the detail; State is not copied and stays at its
        /// default.
        /// </summary>
        public ProductPersonFavorite(ProductPersonFavoriteDetail data)
        {
            this.id = data.id;
            this.person_id = data.person_id;
            this.mag_product_id = data.mag_product_id;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.active = data.active;
        }
    }

    /// <summary>
    /// Same ten members as ProductPersonFavorite but without State. A member change in one class
    /// needs the matching change in the other and in both constructors.
    /// </summary>
    public class ProductPersonFavoriteDetail
    {
        public int id { get; set; }
        public int person_id { get; set; }
        public int mag_product_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public bool active { get; set; }

        public ProductPersonFavoriteDetail() { }

        /// <summary>
        /// Reverse of the ProductPersonFavorite constructor; the tracking state is not carried
        /// over.
        /// </summary>
        public ProductPersonFavoriteDetail(ProductPersonFavorite data)
        {
            this.id = data.id;
            this.person_id = data.person_id;
            this.mag_product_id = data.mag_product_id;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.active = data.active;
        }
    }
}
