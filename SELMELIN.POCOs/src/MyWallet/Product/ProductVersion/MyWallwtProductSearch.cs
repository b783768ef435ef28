/*
 * Carries a single keyword string for a product search.
 */
namespace SELMELIN.POCOs.MyWallet.Product.ProductVersion
{
    public class MyWallwtProductSearch
    {
        public string keyword {
			get;set;
        }
    }
}
