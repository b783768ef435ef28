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
    public class person_company_role
    {
        public int person_id { get; set; }
        public int company_id { get; set; }
        public int role_id { get; set; }
        public int create_user { get; set; }
        public System.DateTime create_date { get; set; }
        public System.TimeSpan create_time { get; set; }
        public int last_user { get; set; }
        public System.DateTime last_update { get; set; }
        public System.TimeSpan last_time { get; set; }
        public int person_company_role_id { get; set; }
    }
}
