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
    public class quote_request_running_view_status
    {
        public int quote_id { get; set; }
        public int person_id { get; set; }
        public int view_status { get; set; }
    }
}
