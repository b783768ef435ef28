/*
 * Wraps a single MyWalletProductParamsDetail in one property.
 */
using BTInfra.Data;

namespace SELMELIN.POCOs.MyWallet.Product.ProductVersion
{
    public class MyWalletProductParamsResult
    {
        public MyWalletProductParamsDetail MyWalletProductParams { get; set; }
    }
}
