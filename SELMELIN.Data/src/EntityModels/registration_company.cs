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
    public class registration_company
    {
        public string title { get; set; }
        public string description { get; set; }
        public string uid { get; set; }
        public string comments { get; set; }
        public string primeaddress { get; set; }
        public System.DateTime create_date { get; set; }
        public System.TimeSpan create_time { get; set; }
        public int verified { get; set; }
        public System.DateTime verified_date { get; set; }
        public System.TimeSpan verified_time { get; set; }
        public string verified_username { get; set; }
        public int create_user { get; set; }
        public string username { get; set; }
        public string state { get; set; }
        public string city { get; set; }
        public string primepost { get; set; }
        public int submited { get; set; }
        public System.DateTime submitdate { get; set; }
        public System.TimeSpan submittime { get; set; }
        public int submituser { get; set; }
        public int canceled { get; set; }
        public System.DateTime canceldate { get; set; }
        public System.TimeSpan canceltime { get; set; }
        public int canceluser { get; set; }
        public int closed { get; set; }
        public int person_id { get; set; }
        public int country_id { get; set; }
        public int company_id { get; set; }
        public string cancel_username { get; set; }
        public int verified_state { get; set; }
        public int registration_id { get; set; }
        public int verified_city { get; set; }
        public string phone { get; set; }
    }
}
