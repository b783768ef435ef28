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
    public class sys_approval_folder
    {
        public int folder_id { get; set; }
        public string folder_code { get; set; }
        public string description { get; set; }
        public int order { get; set; }
    }
}
