/*
 * Holds the same twelve fields as MyWalletProductRedemptionPricing but without State. The two
 * types each have a constructor taking the other, so they convert in both directions.
 */
using System;
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet.Product.ProductVersion
{
    public class MyWalletProductRedemptionPricingDetail 
    {
        public MyWalletProductRedemptionPricingDetail()
        {
        }
        /// <summary>
        /// A null argument throws NullReferenceException. Otherwise every field is copied, so a
        /// round trip through MyWalletProductRedemptionPricing keeps all values.
        /// </summary>
        public MyWalletProductRedemptionPricingDetail(MyWalletProductRedemptionPricing data)
        {
            this.id = data.id;
            this.product_id = data.product_id;
            this.rewardtype_id = data.rewardtype_id;
            this.value = data.value;
            this.rewardtype_name = data.rewardtype_name;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.is_applicable = data.is_applicable;
                    }
        public int id { get; set; }
        public int product_id { get; set; }
        public int rewardtype_id { get; set; }
        public int value { get; set; }
        public string rewardtype_name { get; set; }
        public bool is_applicable { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        
    }
}
