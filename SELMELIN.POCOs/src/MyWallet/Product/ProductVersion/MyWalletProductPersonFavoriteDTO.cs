/*
 * Carries a product id and an integer status, with no logic of its own.
 */
namespace SELMELIN.POCOs.MyWallet.Product.ProductVersion
{
    public class MyWalletProductPersonFavoriteDTO
    {
        public int product_id {
            get;set;
        }
        public int status {
			get;set;
        }
    }
}
