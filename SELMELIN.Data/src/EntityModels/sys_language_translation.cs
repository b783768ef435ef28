/*
 * Holds one language's name in another language, matched by language_id.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_language_translation
    {
        public int language_id { get; set; }
        public string language { get; set; }
        public string language_name { get; set; }
    }
}
