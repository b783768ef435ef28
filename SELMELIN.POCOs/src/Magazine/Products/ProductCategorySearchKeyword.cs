using AutoMapper;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine.Products
{
    /// <summary>
    /// Link row joining a product category to a search keyword. is_deleted marks a row as deleted.
    /// </summary>
    public class ProductCategorySearchKeyword : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int product_category_id { get; set; }
        public int search_keyword_id { get; set; }
        public DateTime? create_date { get; set; }
        public int create_user { get; set; }
        public DateTime? last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        [IgnoreMap]
        public State State { get; set; }

        public ProductCategorySearchKeyword() { }
    }

    /// <summary>
    /// Keyword as shown against a product category. visible is a view flag with no column on the
    /// join row.
    /// </summary>
    public class ProductCategorySearchKeywordVM
    {
        public int id { get; set; }
        public string label { get; set; }
        public string description { get; set; }
        public bool visible { get; set; }
    }
}
