/*
 * Holds the same nine fields as MyWalletProductPersonFavorite but without State. Its constructor
 * copies all nine from the entity, and the entity's constructor copies them back, so the two
 * convert with no field lost.
 */
using System;
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet.Product.ProductVersion
{
    public class MyWalletProductPersonFavoriteDetail 
    {
        public MyWalletProductPersonFavoriteDetail()
        {
        }
        /// <summary>
        /// A null model throws NullReferenceException at the first field read.
        /// </summary>
        public MyWalletProductPersonFavoriteDetail(MyWalletProductPersonFavorite model)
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
        public int id { get; set; }
        public int person_id { get; set; }
        public int mywallet_product_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
    }
}
