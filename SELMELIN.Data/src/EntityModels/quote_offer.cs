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
    public class quote_offer
    {
        public int offer_id { get; set; }
        public int quote_id { get; set; }
        public int person_id { get; set; }
        public int company_id { get; set; }
        public System.DateTime create_date { get; set; }
        public System.TimeSpan create_time { get; set; }
        public System.DateTime last_date { get; set; }
        public System.TimeSpan last_time { get; set; }
        public Nullable<decimal> price { get; set; }
        public Nullable<int> qty { get; set; }
        public System.DateTime expire_date { get; set; }
        public string product_descr { get; set; }
        public Nullable<int> product_id { get; set; }
        public Nullable<short> product_group { get; set; }
        public string product_group_descr { get; set; }
        public int status { get; set; }
        public string comments { get; set; }
        public decimal deliverycost { get; set; }
        public System.DateTime deliverydate { get; set; }
        public Nullable<int> uom { get; set; }
        public int enable_upgrade_offer { get; set; }
    }
}
