/*
 * Translated text and tooltip for one page element, looked up by key.
 */
namespace SELMELIN.POCOs
{
    public class WebPageTranslation
    {
        public string key { get; set; }
        public string Text { get; set; }
        public string Tooltip { get; set; }
    }
   
}
