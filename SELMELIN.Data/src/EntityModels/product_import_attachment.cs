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
    public class product_import_attachment
    {
        public int attachment_id { get; set; }
        public int company_id { get; set; }
        public int certification_id { get; set; }
        public int file_id { get; set; }
        public string urlcode { get; set; }
        public int version { get; set; }
        public string filename { get; set; }
        public string extension { get; set; }
        public bool active { get; set; }
        public string create_user { get; set; }
        public System.DateTime create_date { get; set; }
        public System.TimeSpan create_time { get; set; }
        public string last_user { get; set; }
        public System.DateTime last_update { get; set; }
        public System.TimeSpan last_time { get; set; }
    }
}
