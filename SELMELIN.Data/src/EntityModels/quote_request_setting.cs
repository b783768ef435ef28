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
    public class quote_request_setting
    {
        public int quote_id { get; set; }
        public int setting_id { get; set; }
        public int allowovarqty { get; set; }
        public int allowmessaging { get; set; }
        public int visiblebestoffer { get; set; }
        public int visiblemaxcost { get; set; }
    }
}
