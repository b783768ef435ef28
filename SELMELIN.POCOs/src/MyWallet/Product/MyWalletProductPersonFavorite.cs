/*
 * Links a person id to a product id, with audit columns and an is_deleted flag. It can be built
 * from MyWalletProductPersonFavoriteDetail, which has the reverse constructor.
 */
using System;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet.Product {
	
	public class MyWalletProductPersonFavorite : IObjectWithState
  {
	  [Key]
	  public int id { get; set; }
		public int person_id { get; set; }
		public int mywallet_product_id { get; set; }
		public DateTime create_date { get; set; }
		public int create_user { get; set; }
		public DateTime last_update { get; set; }
		public int last_user { get; set; }
		public int company_id { get; set; }
		public bool is_deleted { get; set; }

		[IgnoreMap]
		public State State { get; set; }

		public MyWalletProductPersonFavorite()
		{

		}

		/// <summary>
		/// Copies all nine columns, including is_deleted, so a round trip through the detail type
		/// keeps every column. State is not copied.
		/// </summary>
		public MyWalletProductPersonFavorite(MyWalletProductPersonFavoriteDetail model)
		{
			id = model.id;
			person_id = model.person_id;
			mywallet_product_id = model.mywallet_product_id;
			create_date = model.create_date;
			create_user = model.create_user;
			last_update = model.last_update;
			last_user = model.last_user;
			company_id = model.company_id;
			is_deleted = model.is_deleted;
		}
	}
}
