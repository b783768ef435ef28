/*
 * Holds one industry's name in one language, matched by industry_id.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_industry_translation
    {
        public int industry_id { get; set; }
        public string language { get; set; }
        public string industry_name { get; set; }
    }
}
