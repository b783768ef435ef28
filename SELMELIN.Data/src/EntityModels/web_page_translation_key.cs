namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Holds one translation key string tied to a page by page_id.
    /// </summary>
    public class web_page_translation_key
    {
        public int id { get; set; }
        public string key { get; set; }
        public string description { get; set; }
        public int page_id { get; set; }
    }
}
