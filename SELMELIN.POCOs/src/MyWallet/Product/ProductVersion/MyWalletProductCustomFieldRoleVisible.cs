/*
 * Records a role id with audit columns and a company as a persistable row whose State is excluded
 * from AutoMapper.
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
	public class MyWalletProductCustomFieldRoleVisible : IObjectWithState
    {
		
		/// <summary>
		/// Unlike most rows in this folder, id has no [Key] attribute, and no member references a
		/// custom field id.
		/// </summary>
		public int id { get; set; } // Id
		public int role_id { get; set; } // role_id
		public DateTime create_date { get; set; } // create_date
		public int create_user { get; set; } // create_user
		public DateTime last_update { get; set; } // last_update
		public int last_user { get; set; } // last_user
		public int company_id { get; set; } // company_id

        [AutoMapper.IgnoreMap]
        public BTInfra.Data.State State { get; set; }


		public MyWalletProductCustomFieldRoleVisible() { }
	}
}
