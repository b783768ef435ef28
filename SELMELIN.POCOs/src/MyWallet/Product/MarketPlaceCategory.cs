/*
 * Stores one marketplace category as a persistence entity with audit columns, a company scope and
 * a soft-delete flag. It can be built from a MarketPlaceCategoryDetail by copying the matching
 * fields.
 */
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MyWallet.Product
{
    public class MarketPlaceCategory : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string logo { get; set; }
        public bool active { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        /// <summary>
        /// IgnoreMap keeps AutoMapper from assigning State, so whoever saves the entity has to set
        /// it.
        /// </summary>
        [AutoMapper.IgnoreMap]
        public State State { get; set; }

        public MarketPlaceCategory() { }

        /// <summary>
        /// Copies all eleven shared columns. The detail's attachmentId has no column here and is
        /// dropped, and State keeps its default.
        /// </summary>
        public MarketPlaceCategory(MarketPlaceCategoryDetail data)
        {
            id = data.id;
            title = data.title;
            description = data.description;
            logo = data.logo;
            active = data.active;
            create_date = data.create_date;
            create_user = data.create_user;
            last_update = data.last_update;
            last_user = data.last_user;
            company_id = data.company_id;
            is_deleted = data.is_deleted;
        }
    }
}
