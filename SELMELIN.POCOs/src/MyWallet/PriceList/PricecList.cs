/*
 * Plain container pairing one price-list line's ids and values with a list of PriceListDetailExcel
 * rows. With no constructor logic, pricelistdetail starts null.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs.MyWallet.PriceList
{
   public class PricecList
    {
        public int id { get; set; }
        public int pricelist_header_id { get; set; }
        public int Item_ID { get; set; }
        public int Reward_type_id { get; set; }
        public decimal price_list_value { get; set; }
        public decimal initial_price { get; set; }
        public int reward_value { get; set; }
        public List<PriceListDetailExcel> pricelistdetail { get; set; }

    }
}
