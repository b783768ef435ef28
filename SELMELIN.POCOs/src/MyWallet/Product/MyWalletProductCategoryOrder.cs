/*
 * Holds the ids and order values of two product categories together in one object.
 */
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MyWallet.Product
{
    public class MyWalletProductCategoryOrder
    {
        public int firstMyWalletProductCategoryId { get; set; }
        public int secondMyWalletProductCategoryId { get; set; }
        public int firstMyWalletProductCategoryOrder { get; set; }
        public int secondMyWalletProductCategoryOrder { get; set; }
                
    }
}
