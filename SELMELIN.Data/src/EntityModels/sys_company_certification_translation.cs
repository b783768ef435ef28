/*
 * A certification's text in one language: the certification id, the language, a title and a
 * description.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_company_certification_translation
    {
        public int certification_id { get; set; }
        public string language { get; set; }
        public string title { get; set; }
        public string description { get; set; }
    }
}
