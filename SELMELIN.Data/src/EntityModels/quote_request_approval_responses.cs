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
    public class quote_request_approval_responses
    {
        public int quote_id { get; set; }
        public int title_id { get; set; }
        public int person_id { get; set; }
        public bool approved { get; set; }
        public string comments { get; set; }
        public string approval_date { get; set; }
    }
}
