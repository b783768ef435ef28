/*
 * Links a person id to a product id, with company and audit fields, and implements
 * IObjectWithState through State. It can be built empty or from a
 * MyWalletProductPersonFavoriteDetail, whose constructor copies the same nine fields back.
 */
using System;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet.Product.ProductVersion
{
    public class MyWalletProductPersonFavorite : IObjectWithState
    {
        public MyWalletProductPersonFavorite()
        {
        }
        /// <summary>
        /// Copies every property except State. A null model throws NullReferenceException on the
        /// first read.
        /// </summary>
        public MyWalletProductPersonFavorite(MyWalletProductPersonFavoriteDetail model)
        {
            this.id = model.id;
            this.person_id = model.person_id;
            this.mywallet_product_id = model.mywallet_product_id;
            this.create_date = model.create_date;
            this.create_user = model.create_user;
            this.last_update = model.last_update;
            this.last_user = model.last_user;
            this.company_id = model.company_id;
            this.is_deleted = model.is_deleted;
        }
        [Key]
        public int id { get; set; }
        public int person_id { get; set; }
        public int mywallet_product_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        [IgnoreMap]
        public State State { get; set; }
    }
}
