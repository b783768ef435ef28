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
    public class quote_message
    {
        public int request_id { get; set; }
        public int offer_id { get; set; }
        public int sender_person_id { get; set; }
        public int requestor_company_id { get; set; }
        public int offerer_company_id { get; set; }
        public string message { get; set; }
        public System.DateTime create_date { get; set; }
        public System.TimeSpan create_time { get; set; }
        public int message_id { get; set; }
    }
}
