/*
 * Has the same members as MyWalletProductCustomField and also implements
 * IMyWalletProductCustomFieldSetting. MyWalletProductDetail carries a list of these as
 * MyWalletProductParameterSettings.
 */
using System;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet.Product {

    public class MyWalletProductCustomFieldSetting : IObjectWithState, IMyWalletProductCustomFieldSetting
    {
	    [Key]
	    public int id { get; set; }
		public string param_name { get; set; }
		public string param_column { get; set; }
		public int param_type { get; set; }
		public bool active { get; set; }
		public string title { get; set; }
		public string description { get; set; }
		public bool is_mandatory { get; set; }
		public bool visible_during_create_product { get; set; }
		public int list_id { get; set; }
		public DateTime create_date { get; set; }
		public int create_user { get; set; }
		public DateTime last_update { get; set; }
		public int last_user { get; set; }
		public int company_id { get; set; }
		public bool is_deleted { get; set; }

		[IgnoreMap]
		public State State { get; set; }

		//Constructor vacio por el http post
		public MyWalletProductCustomFieldSetting() { }

		//Constructor para agregar tipadas base
		public MyWalletProductCustomFieldSetting(string param_name, string param_column, int param_type)
		{
			// Only these three members are set here. active, is_mandatory and
			// visible_during_create_product stay false, and list_id stays 0.
			this.param_name = param_name;
			this.param_column = param_column;
			this.param_type = param_type;
		}

		public MyWalletProductCustomFieldSetting Clone(MyWalletProductCustomFieldSetting data)
		{
			// Returns a shallow copy of the argument, not of this instance, so reference members
			// are shared with data, and a null data throws.
			return (MyWalletProductCustomFieldSetting)data.MemberwiseClone();
		}
	}
}
