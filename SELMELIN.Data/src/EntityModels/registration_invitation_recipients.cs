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
    public class registration_invitation_recipients
    {
        public int recipient_id { get; set; }
        public int invitation_id { get; set; }
        public string recipient_email { get; set; }
        public string urlcode { get; set; }
        public bool success { get; set; }
    }
}
