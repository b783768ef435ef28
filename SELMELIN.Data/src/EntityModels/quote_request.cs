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
    public class quote_request
    {
        public int quote_id { get; set; }
        public int company_id { get; set; }
        public System.DateTime datefrom { get; set; }
        public System.DateTime dateto { get; set; }
        public System.TimeSpan timefrom { get; set; }
        public System.TimeSpan timeto { get; set; }
        public string comments { get; set; }
        public int delivery_id { get; set; }
        public System.DateTime delivery_date { get; set; }
        public int deliverycostin { get; set; }
        public int currency_id { get; set; }
        public string quote_descr { get; set; }
        public string extra_rules { get; set; }
        public int status { get; set; }
        public string ui_source { get; set; }
        public System.DateTime create_date { get; set; }
        public System.TimeSpan create_time { get; set; }
        public string create_user { get; set; }
        public System.DateTime last_update { get; set; }
        public System.TimeSpan last_time { get; set; }
        public string last_user { get; set; }
        public decimal target_cost_total { get; set; }
        public int folder { get; set; }
    }
}
