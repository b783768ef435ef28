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
    public class quote_request_notification
    {
        public int quote_id { get; set; }
        public int notification_id { get; set; }
        public int notification_type { get; set; }
        public int notifcation_group { get; set; }
        public int onoffer { get; set; }
        public int onclose { get; set; }
        public int onopen { get; set; }
        public int onchangeoffer { get; set; }
        public string individuals { get; set; }
    }
}
