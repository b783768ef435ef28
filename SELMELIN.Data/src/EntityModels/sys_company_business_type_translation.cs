/*
 * Holds the code and description of one business type in one language, matched by
 * business_type_id.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_company_business_type_translation
    {
        public int business_type_id { get; set; }
        public string language { get; set; }
        public string code { get; set; }
        public string description { get; set; }
    }
}
