/*
 * Pairs a label string with a value string and implements IMyWalletProductParamDTO.
 */
namespace SELMELIN.POCOs.MyWallet.Product.ProductVersion
{
    public class MyWalletProductParamDTO : IMyWalletProductParamDTO
    {
        public string label {
			get;set;
        }
        public string value {
			get;set;
        }
    }
}
