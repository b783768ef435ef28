namespace SELMELIN.Utilities.Translation
{
    /// <summary>
    /// One key of a page: its word in the translator's language (the base language's word where
    /// there is none yet) and, for a company, the company's own word (empty when it keeps the
    /// general one).
    /// </summary>
    public class WordTranslation
    {
        public string key { get; set; }
        public string translation { get; set; }
        public string company_override { get; set; }
    }
}
