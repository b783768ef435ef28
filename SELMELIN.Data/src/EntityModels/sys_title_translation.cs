/*
 * Holds one title description in one language, matched by title_id.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_title_translation
    {
        public int title_id { get; set; }
        public string language { get; set; }
        public string title_description { get; set; }
    }
}
