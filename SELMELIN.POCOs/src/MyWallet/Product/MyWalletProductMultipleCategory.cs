/*
 * Stores one product-to-category link as an entity, so a product can sit in several categories. It
 * carries nullable audit dates, a soft-delete flag and a display label.
 */
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MyWallet.Product
{
    public class MyWalletProductMultipleCategory : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int product_id { get; set; }
        public int product_category_id { get; set; }
        public DateTime? create_date { get; set; }
        public int create_user { get; set; }
        public DateTime? last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        [AutoMapper.IgnoreMap]
        public State State { get; set; }

        /// <summary>
        /// IgnoreMap keeps AutoMapper from filling label, so it must be set separately.
        /// </summary>
        [AutoMapper.IgnoreMap]
        public String label { get; set; }

        public MyWalletProductMultipleCategory() { }
    }
}
