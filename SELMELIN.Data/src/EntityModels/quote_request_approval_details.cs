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
    public class quote_request_approval_details
    {
        public int quote_id { get; set; }
        public int title_id { get; set; }
        public System.DateTime approval_date { get; set; }
        public System.TimeSpan approval_time { get; set; }
        public string comments { get; set; }
        public string approval_link_code { get; set; }
        public bool viewed { get; set; }
        public string viewed_date { get; set; }
        public decimal max_day { get; set; }
        public decimal max_month { get; set; }
        public decimal max_year { get; set; }
        public bool canoveride { get; set; }
        public bool cantransactover { get; set; }
        public bool mustapproved { get; set; }
        public bool notified { get; set; }
        public int parent_id { get; set; }
        public int lineOrder { get; set; }
        public int approved { get; set; }
    }
}
