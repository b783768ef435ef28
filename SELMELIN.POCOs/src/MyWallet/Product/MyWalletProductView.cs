/*
 * A compact product shape with title, category id, the four float prices and favorite counts.
 * Unlike the other product types, image here is a byte array rather than a string.
 */
namespace SELMELIN.POCOs.MyWallet.Product {
	public class MyWalletProductView
	{
		public int id { get; set; }
		public string title { get; set; }
		public int product_category_id { get; set; }
		public byte[] image { get; set; }
		public float price_initial { get; set; }
		public float price_wholesale { get; set; }
		public float price_net { get; set; }
		public float price_final { get; set; }
		public int total_favorites { get; set; }
		public int min_favorite { get; set; }

		//constructor vacio necesario para el http post
		public MyWalletProductView() { }
	}
}
