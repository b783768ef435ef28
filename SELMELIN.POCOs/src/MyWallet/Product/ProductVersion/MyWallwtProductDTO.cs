/*
 * Flat product summary carrying ids, a title, an image, prices and favorite counts.
 */
using BTInfra.Data;
using AutoMapper;
namespace SELMELIN.POCOs.MyWallet.Product.ProductVersion
{
    public class MyWallwtProductDTO
    {
        public int id {
			get;set;
        }
        public string title {
			get;set;
        }
        public int product_category_id {
			get;set;
        }
        public string image {
			get;set;
        }
        /// <summary>
        /// The prices are float, not decimal, so assigning a decimal needs an explicit cast and
        /// keeps only about seven significant digits.
        /// </summary>
        public float price_initial {
			get;set;
        }
        public float price_wholesale {
			get;set;
        }
        public float price_net {
			get;set;
        }
        public float price_final {
			get;set;
        }
        public int total_favorites {
            get; set;
        }
          public int min_favorite {
            get; set;
        }
 
    }
}
