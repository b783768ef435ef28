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
    public class person_login_attempt
    {
        public int attempt_id { get; set; }
        public string username { get; set; }
        public int person_id { get; set; }
        public string ip_address { get; set; }
        public bool success { get; set; }
        public System.DateTime create_date { get; set; }
        public System.TimeSpan create_time { get; set; }
    }
}
