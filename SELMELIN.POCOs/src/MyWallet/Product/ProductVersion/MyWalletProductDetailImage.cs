/*
 * Carries one entry for a product detail image: an attachment id, the image as a string, the file
 * name, and a message with a success flag. It has the same members as MyWalletProductImage and is
 * the element type of the detail's attachments2 list.
 */
using System.Web;
using System.Runtime.Serialization.Json;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using BTInfra.Data;
using AutoMapper;


namespace SELMELIN.POCOs.MyWallet.Product.ProductVersion
{
	public class MyWalletProductDetailImage
    {

        public int attachment_id { get; set; } // attachment_id
        public string image { get; set; } // image
        public string file_name { get; set; } // file_name
        public string message { get; set; } // message
        public bool success { get; set; } // success

        public MyWalletProductDetailImage(){}

	}
}
