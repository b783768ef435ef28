/*
 * Records a product's price in one reward type as an int value, with the reward type's name, an
 * applicability flag and audit fields, and implements IObjectWithState through State. It can be
 * built empty or from a MyWalletProductRedemptionPricingDetail, whose constructor copies the same
 * twelve fields back.
 */
using System;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet.Product.ProductVersion
{
    public class MyWalletProductRedemptionPricing : IObjectWithState
    {
        public MyWalletProductRedemptionPricing()
        {
        }
        /// <summary>
        /// Copies every property except State, including rewardtype_name exactly as given on the
        /// source. A null argument throws NullReferenceException.
        /// </summary>
        public MyWalletProductRedemptionPricing(MyWalletProductRedemptionPricingDetail data)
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
         [Key]
        public int id { get; set; }
        public int product_id { get; set; }
        public int rewardtype_id { get; set; }
        /// <summary>
        /// The price is an int, so a fractional amount must be converted before it is stored; an
        /// explicit cast from decimal 7.9 gives 7.
        /// </summary>
        public int value { get; set; }
        public string rewardtype_name { get; set; }
        public bool is_applicable { get; set; }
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
