/*
 * Links a product category to a search keyword by their ids, with audit columns and a soft-delete
 * flag, as a persistable row whose State is excluded from AutoMapper.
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
	public class MyWalletProductCategorySearchKeyword : IObjectWithState
    {
        [Key]
        public int id { get; set; } // Id (Primary key)
		public int product_category_id { get; set; } // product_category_id
		public int search_keyword_id { get; set; } // search_keyword_id
		/// <summary>
		/// Unlike most rows in this folder, the dates are nullable, so a row can exist with no
		/// create or update time recorded.
		/// </summary>
		public DateTime? create_date { get; set; } // create_date
		public int create_user { get; set; } // create_user
		public DateTime? last_update { get; set; } // last_update
		public int last_user { get; set; } // last_user
		public int company_id { get; set; } // company_id
		public bool is_deleted { get; set; } // is_deleted

        [AutoMapper.IgnoreMap]
        public BTInfra.Data.State State { get; set; }


		public MyWalletProductCategorySearchKeyword() { }
	}
}
