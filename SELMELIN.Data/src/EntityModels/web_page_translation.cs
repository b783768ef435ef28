namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Holds the text, tooltip and description of one translation key in one language, matched by
    /// key_id.
    /// </summary>
    public class web_page_translation
    {
        public int id { get; set; }
        public int key_id { get; set; }
        public string language_code { get; set; }
        public string text { get; set; }
        public string tooltip { get; set; }
        public string description { get; set; }
    }
}
