namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Holds one page type as an integer type with a description.
    /// </summary>
    public class web_page_type
    {
        public int id { get; set; }
        public int type { get; set; }
        public string description { get; set; }
    }
}
