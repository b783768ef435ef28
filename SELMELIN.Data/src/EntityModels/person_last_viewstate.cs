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
    public class person_last_viewstate
    {
        public int person_id { get; set; }
        public string groupcode { get; set; }
        public string attr_code { get; set; }
        public string attr_value { get; set; }
        public string create_date { get; set; }
        public string last_update { get; set; }
        public int company_id { get; set; }
    }
}
