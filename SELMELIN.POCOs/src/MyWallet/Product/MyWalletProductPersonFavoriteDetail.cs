/*
 * A plain copy of MyWalletProductPersonFavorite without State, plus a DTO that carries only a
 * product id and a status integer.
 */
using System;

namespace SELMELIN.POCOs.MyWallet.Product {
	public class MyWalletProductPersonFavoriteDetail
	{
		
		public int id { get; set; }
		public int person_id { get; set; }
		public int mywallet_product_id { get; set; }
		public DateTime create_date { get; set; }
		public int create_user { get; set; }
		public DateTime last_update { get; set; }
		public int last_user { get; set; }
		public int company_id { get; set; }
		public bool is_deleted { get; set; }


		//constructor vacio necesario para el http post
		public MyWalletProductPersonFavoriteDetail() { }
		/// <summary>
		/// Copies the same nine columns as the reverse constructor does. model must not be null.
		/// </summary>
		public MyWalletProductPersonFavoriteDetail(MyWalletProductPersonFavorite model)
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

	/// <summary>
	/// Holds only the product id and a status number. No constructor fills it from the other types.
	/// </summary>
	public class MyWalletProductPersonFavoriteDTO
	{
		public int product_id { get; set; }
		public int status { get; set; }

		//constructor vacio necesario para el http post
		public MyWalletProductPersonFavoriteDTO() { }
	}
}
