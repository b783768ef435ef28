/*
 * Holds one country's name in one language, matched by country_id.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_country_translation
    {
        public int country_id { get; set; }
        public string language { get; set; }
        public string country_name { get; set; }
    }
}
