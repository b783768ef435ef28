/*
 * Simple pairing of an int id with a title string, with no behaviour.
 */
namespace SELMELIN.POCOs.MyWallet.PriceList
{
    public class itemid
    {
        public int id { get; set; }
        public string title { get; set; }
    }
}
