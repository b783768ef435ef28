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
    public class quote_request_target
    {
        public int quote_id { get; set; }
        public int target_id { get; set; }
        public int group_id { get; set; }
        public string target_companies { get; set; }
    }
}
