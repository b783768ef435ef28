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
    public class product_import_attempt
    {
        public int attempt_id { get; set; }
        public int person_id { get; set; }
        public int company_id { get; set; }
        public int source_file_id { get; set; }
        public int error_log_id { get; set; }
        public System.DateTime create_date { get; set; }
        public System.TimeSpan create_time { get; set; }
        public bool completed { get; set; }
    }
}
