/*
 * Pairs an integer id with a title for simple id-and-label lists.
 */
namespace SELMELIN.POCOs.MyWallet.Redemption
{
    public class ItemId
    {
        public int id { get; set; }
        public string title { get; set; }

        public ItemId() { }
    }
}
