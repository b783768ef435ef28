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
    public class person_contact
    {
        public int person_contact_id { get; set; }
        public int contact_type_id { get; set; }
        public string description { get; set; }
        public string contact_data { get; set; }
        public int person_id { get; set; }
    }
}
