namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Holds one web page with its type id, a hash string, an int active flag, a description, the
    /// page string and a code.
    /// </summary>
    public class web_page
    {
        public int page_id { get; set; }
        public int page_type_id { get; set; }
        public string page_hash { get; set; }
        public int active { get; set; }
        public string description { get; set; }
        public string page { get; set; }
        public string page_code { get; set; }
    }
}
