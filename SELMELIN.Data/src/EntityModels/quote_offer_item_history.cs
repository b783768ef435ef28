using System;

namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Exposes  database values into entity framework LINQ queries.
    /// 
    /// This class is automatically generated
    /// 
    /// Do not edit unless your edits will be preserved 
    /// during the next generation run.
    /// </summary>
    public class quote_offer_item_history
    {
        public int offer_item_history_id { get; set; }
        public int offer_item_id { get; set; }
        public int offer_id { get; set; }
        public string product_descr { get; set; }
        public int product_id { get; set; }
        public short product_group { get; set; }
        public string product_group_descr { get; set; }
        public decimal qty { get; set; }
        public decimal price { get; set; }
        public int uom { get; set; }
        public System.DateTime create_date { get; set; }
        public System.TimeSpan create_time { get; set; }
        public System.DateTime last_date { get; set; }
        public System.TimeSpan last_time { get; set; }
        public System.DateTime action_date { get; set; }
        public System.TimeSpan action_time { get; set; }
        public int person_id { get; set; }
        public int action_type { get; set; }
        public int request_item_id { get; set; }
        public System.DateTime expire_date { get; set; }
    }
}
