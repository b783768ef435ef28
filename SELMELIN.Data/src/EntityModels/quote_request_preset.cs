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
    public class quote_request_preset
    {
        public int request_preset_id { get; set; }
        public string request_preset_name { get; set; }
        public int company_id { get; set; }
        public string product_descr { get; set; }
        public int product_group { get; set; }
        public int product_id { get; set; }
        public decimal qty { get; set; }
        public decimal maxcost { get; set; }
        public int startdate_offset { get; set; }
        public int duration_span { get; set; }
        public int uom { get; set; }
        public string product_group_descr { get; set; }
        public int delivery_id { get; set; }
        public int delivery_offset { get; set; }
        public int deliverycostin { get; set; }
        public string extra_rules { get; set; }
        public System.DateTime create_date { get; set; }
        public System.TimeSpan create_time { get; set; }
        public string create_user { get; set; }
    }
}
