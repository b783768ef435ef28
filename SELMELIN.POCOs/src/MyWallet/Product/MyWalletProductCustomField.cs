/*
 * Describes one custom product field: its name, column, numeric type, title and description,
 * mandatory and visibility flags, list id and audit columns. A three-argument constructor seeds a
 * base field, and Clone gives a shallow copy.
 */
using System;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet.Product {

	public class MyWalletProductCustomField : IObjectWithState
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
		public MyWalletProductCustomField() { }

		//Constructor para agregar tipadas base
		public MyWalletProductCustomField(string param_name, string param_column, int param_type)
		{
			// Only these three members are set here. active, is_mandatory and
			// visible_during_create_product stay false, and list_id stays 0.
			this.param_name = param_name;
			this.param_column = param_column;
			this.param_type = param_type;
		}

		/// <summary>
		/// Copies the argument, not this instance. MemberwiseClone is shallow, so the copy shares
		/// reference members with data, and a null data throws.
		/// </summary>
		public MyWalletProductCustomField Clone(MyWalletProductCustomField data)
		{
			return (MyWalletProductCustomField)data.MemberwiseClone();
		}
	}
}
