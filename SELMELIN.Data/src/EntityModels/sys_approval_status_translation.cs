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
    public class sys_approval_status_translation
    {
        public int status_id { get; set; }
        public string language { get; set; }
        public string status_name { get; set; }
    }
}
