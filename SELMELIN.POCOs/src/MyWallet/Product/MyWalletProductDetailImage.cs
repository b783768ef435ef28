/*
 * Carries an attachment id, an image, a file name, a success flag and a message. It has the same
 * members as MyWalletProductImage but is a separate type, used by
 * MyWalletProductDetail.attachments2.
 */
using System.ComponentModel.DataAnnotations;
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet.Product {
	public class MyWalletProductDetailImage
	{
		public int attachment_id { get; set; }
		public string image { get; set; }
		public string file_name { get; set; }
		public string message { get; set; }
		public bool success { get; set; }

		public MyWalletProductDetailImage() { }
	}
}
