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
    public class sys_city
    {
        public int city_id { get; set; }
        public string city_code { get; set; }
        public string city_description { get; set; }
        public int active { get; set; }
        public int country_id { get; set; }
        public int state_id { get; set; }
    }
}
