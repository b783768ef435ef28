using AutoMapper;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine.Products
{
    /// <summary>
    /// Links a product to another product suggested alongside it, with a label for the link.
    /// </summary>
    public class ProductSuggested : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int product_id { get; set; }
        public string label { get; set; }
        public int suggested_product_id { get; set; }
        public DateTime? create_date { get; set; }
        public int create_user { get; set; }
        public DateTime? last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        [IgnoreMap]
        public State State { get; set; }
    }
}
