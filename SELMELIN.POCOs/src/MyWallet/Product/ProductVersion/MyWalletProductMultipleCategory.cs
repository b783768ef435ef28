/*
 * Links a product to one category by ids, with audit columns and a soft-delete flag, so a product
 * can belong to several categories through several rows; MyWalletProductDetail exposes them as its
 * categories list.
 */
using System;

using System.Web;
using System.Runtime.Serialization.Json;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using BTInfra.Data;
using AutoMapper;


namespace SELMELIN.POCOs.MyWallet.Product.ProductVersion
{
	public class MyWalletProductMultipleCategory : IObjectWithState
    {
        [Key]
        public int id { get; set; } // Id (Primary key)
		public int product_id { get; set; } // product_id
		public int product_category_id { get; set; } // product_category_id
		public DateTime? create_date { get; set; } // create_date
		public int create_user { get; set; } // create_user
		public DateTime? last_update { get; set; } // last_update
		public int last_user { get; set; } // last_user
		public int company_id { get; set; } // company_id
		public bool is_deleted { get; set; } // is_deleted

        [AutoMapper.IgnoreMap]
        public BTInfra.Data.State State { get; set; }

        /// <summary>
        /// label is ignored by AutoMapper, so a mapped object leaves it null, and whoever shows the
        /// label must set it.
        /// </summary>
        [AutoMapper.IgnoreMap]
        public string label { get; set; } // label


		public MyWalletProductMultipleCategory() { }

	}
}
