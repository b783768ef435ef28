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
    public class quote_request_item
    {
        public int request_item_id { get; set; }
        public int quote_id { get; set; }
        public int source_id { get; set; }
        public int product_id { get; set; }
        public string product_descr { get; set; }
        public int category_id { get; set; }
        public string category_descr { get; set; }
        public decimal qty { get; set; }
        public int uom_id { get; set; }
        public string uom_descr { get; set; }
        public decimal target_cost { get; set; }
        public string comments { get; set; }
        public System.DateTime create_date { get; set; }
        public System.TimeSpan create_time { get; set; }
        public string create_user { get; set; }
        public System.DateTime last_date { get; set; }
        public System.TimeSpan last_time { get; set; }
        public string last_user { get; set; }
    }
}
