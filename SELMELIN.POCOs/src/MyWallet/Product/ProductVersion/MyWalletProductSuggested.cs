/*
 * Links a product to a suggested product id, with company and audit fields whose dates are
 * nullable. Unlike the sibling entities it has no copy constructor, and both State and label are
 * excluded from AutoMapper mapping.
 */
using System;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet.Product.ProductVersion
{
    public class MyWalletProductSuggested : IObjectWithState
    {
        public MyWalletProductSuggested()
        {
        }
        [Key]
        public int id { get; set; }
        public int product_id { get; set; }
        public int suggested_product_id { get; set; }
        public DateTime? create_date { get; set; }
        public int create_user { get; set; }
        public DateTime? last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        [IgnoreMap]
        public State State { get; set; }
        [IgnoreMap]
        public string label { get; set; }
    }
}
