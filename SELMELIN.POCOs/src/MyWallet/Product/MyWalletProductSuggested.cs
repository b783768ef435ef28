/*
 * Pairs a product id with a suggested product id under a company, with nullable audit dates and an
 * is_deleted flag.
 */
using System;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet.Product {

	public class MyWalletProductSuggested : IObjectWithState	{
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
		/// <summary>
		/// AutoMapper skips label, so it holds only text that code assigns directly. No constructor
		/// is declared, so the implicit parameterless one applies.
		/// </summary>
		[IgnoreMap]
		public string label { get; set; }
	}
}
