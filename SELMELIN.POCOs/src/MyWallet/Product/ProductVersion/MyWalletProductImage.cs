/*
 * Carries one product image entry with an attachment id, an image string, a file name, a message
 * and a success flag; MyWalletProductDetail's attachments list holds these.
 */
using System.Web;
using System.Runtime.Serialization.Json;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using BTInfra.Data;
using AutoMapper;


namespace SELMELIN.POCOs.MyWallet.Product.ProductVersion
{
	public class MyWalletProductImage
    {

        public int attachment_id { get; set; } // attachment_id
        public string image { get; set; } // image
        public string file_name { get; set; } // file_name
        public string message { get; set; } // message
        public bool success { get; set; } // success

        public MyWalletProductImage(){}

	}
}
