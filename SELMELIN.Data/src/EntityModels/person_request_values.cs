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
    public class person_request_values
    {
        public int person_id { get; set; }
        public int company_id { get; set; }
        public decimal month_sum { get; set; }
        public decimal year_sum { get; set; }
        public int current_month { get; set; }
        public int current_year { get; set; }
        public string last_update { get; set; }
        public string last_user { get; set; }
    }
}
