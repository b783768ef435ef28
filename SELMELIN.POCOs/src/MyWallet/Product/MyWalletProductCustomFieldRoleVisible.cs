/*
 * Holds a role id with audit columns and the IObjectWithState State, which AutoMapper skips. No
 * [Key] attribute is placed on id.
 */
using System;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet.Product {

	public class MyWalletProductCustomFieldRoleVisible : IObjectWithState
	{
		public int id { get; set; }
		public int role_id { get; set; }
		public DateTime create_date { get; set; }
		public int create_user { get; set; }
		public DateTime last_update { get; set; }
		public int last_user { get; set; }
		public int company_id { get; set; }

		[IgnoreMap]
		public State State { get; set; }

		//constructor vacio necesario para el http post
		public MyWalletProductCustomFieldRoleVisible() { }
	}
}
