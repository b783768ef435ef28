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
    public class person_permissions_log
    {
        public int update_id { get; set; }
        public int person_id { get; set; }
        public int company_id { get; set; }
        public int user_type { get; set; }
        public int license_type { get; set; }
        public bool active { get; set; }
        public int company_subscription_id { get; set; }
        public string create_user { get; set; }
        public string create_date { get; set; }
        public bool company_added { get; set; }
        public bool company_removed { get; set; }
    }
}
