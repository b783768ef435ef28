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
    public class person_general_setting
    {
        public int person_id { get; set; }
        public int uom { get; set; }
        public int currency { get; set; }
        public string date_format_string { get; set; }
        public string ui_language { get; set; }
        public string wr_language { get; set; }
        public string decimalMark { get; set; }
        public string timezone { get; set; }
        public int request_duration { get; set; }
        public int request_delivery_offset { get; set; }
    }
}
