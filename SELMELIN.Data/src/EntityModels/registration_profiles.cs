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
    public class registration_profiles
    {
        public int registration_id { get; set; }
        public string email { get; set; }
        public int title_id { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string phone { get; set; }
        public string mobile { get; set; }
        public string birthdate { get; set; }
        public bool termaccept { get; set; }
        public bool cookieaccept { get; set; }
        public bool activated { get; set; }
        public string activation_code { get; set; }
        public System.DateTime create_date { get; set; }
        public System.TimeSpan create_time { get; set; }
        public System.DateTime activation_date { get; set; }
        public System.TimeSpan activation_time { get; set; }
        public string password { get; set; }
        public string send_email_to { get; set; }
    }
}
