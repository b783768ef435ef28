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
    public class quote_request_rule
    {
        public int id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public int company_id { get; set; }
        public string comments { get; set; }
        public bool active { get; set; }
    }
}
