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
    public class person_category
    {
        public int person_category_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public bool active { get; set; }
        public int company_id { get; set; }
        public System.DateTime create_date { get; set; }
        public int create_user { get; set; }
        public System.DateTime last_update { get; set; }
        public int last_user { get; set; }
        public string comments { get; set; }
    }
}
