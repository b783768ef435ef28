/*
 * Describes a custom product field definition: a parameter name, a backing column name and a
 * numeric type code. It adds title, description, mandatory and create-screen visibility flags, a
 * list reference and audit columns. It can be created from the three identifying values alone and
 * copied through Clone.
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
	public class MyWalletProductCustomField : IObjectWithState
    {
		
			[Key]
		public int id { get; set; } // Id (Primary key)
		public string param_name { get; set; } // param_name
		public string param_column { get; set; } // param_column
		public int param_type { get; set; } // param_type
		public bool active { get; set; } // active
		public string title { get; set; } // title
		public string description { get; set; } // description
		public bool is_mandatory { get; set; } // is_mandatory
		public bool visible_during_create_product { get; set; } // visible_during_create_product
		public int list_id { get; set; } // list_id
		public DateTime create_date { get; set; } // create_date
		public int create_user { get; set; } // create_user
		public DateTime last_update { get; set; } // last_update
		public int last_user { get; set; } // last_user
		public int company_id { get; set; } // company_id
		public bool is_deleted { get; set; } // is_deleted

        [AutoMapper.IgnoreMap]
        public BTInfra.Data.State State { get; set; }


		public MyWalletProductCustomField(){}
		/// <summary>
		/// Sets only the name, column and type; active, is_mandatory and the other flags stay
		/// false, and the ids stay zero.
		/// </summary>
		public MyWalletProductCustomField(string param_name, string param_column, int param_type)
        {
            this.param_name = param_name;
            this.param_column = param_column;
            this.param_type = param_type;
        }

		/// <summary>
		/// Returns a shallow copy of the argument, not of this instance, so the object it is called
		/// on plays no part, and a null argument throws NullReferenceException. References such as
		/// State are shared with the original. Strings are immutable, so reassigning a property on
		/// the copy does not change the original.
		/// </summary>
		public MyWalletProductCustomField Clone(MyWalletProductCustomField data)
        {
            return (MyWalletProductCustomField)data.MemberwiseClone();
        }
	}
}
