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
    public class person_default
    {
        public int person_id { get; set; }
        public int company_id { get; set; }
        public int expense_start_end_init_interval { get; set; }
    }
}
