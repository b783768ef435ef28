namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Holds one named property value for a placed page control, both stored as strings.
    /// </summary>
    public class web_page_control_property
    {
        public int id { get; set; }
        public int web_page_control_id { get; set; }
        public string property_name { get; set; }
        public string property_value { get; set; }
    }
}
