/*
 * Mirrors MyWalletProductRedemptionPricing without tracking state, and builds itself from an
 * entity by copying each of its twelve columns.
 */
using System;

namespace SELMELIN.POCOs.MyWallet.Product
{
    public class MyWalletProductRedemptionPricingDetail
    {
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

        public MyWalletProductRedemptionPricingDetail() { }

        /// <summary>
        /// Takes every entity field except State. The pair of constructors lets pricing rows pass
        /// between the two types without losing data.
        /// </summary>
        public MyWalletProductRedemptionPricingDetail(MyWalletProductRedemptionPricing data)
        {
            id = data.id;
            product_id = data.product_id;
            rewardtype_id = data.rewardtype_id;
            value = data.value;
            rewardtype_name = data.rewardtype_name;
            create_date = data.create_date;
            create_user = data.create_user;
            last_update = data.last_update;
            last_user = data.last_user;
            company_id = data.company_id;
            is_deleted = data.is_deleted;
            is_applicable = data.is_applicable;
        }

    }
}
