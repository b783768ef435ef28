/*
 * Links one product category to one search keyword as an entity, with a soft-delete flag and audit
 * columns whose dates are nullable.
 */
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MyWallet.Product
{
    public class MyWalletProductCategorySearchKeyword : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int product_category_id { get; set; }
        public int search_keyword_id { get; set; }
        /// <summary>
        /// Nullable here, unlike the non-nullable dates on most entities in this namespace, so rows
        /// can be saved without these dates set.
        /// </summary>
        public DateTime? create_date { get; set; }
        public int create_user { get; set; }
        public DateTime? last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        [AutoMapper.IgnoreMap]
        public State State { get; set; }
        public MyWalletProductCategorySearchKeyword() { }
    }
}
