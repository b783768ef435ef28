/*
 * Holds the code and description of one company type in one language, matched by type_id.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_company_type_translation
    {
        public int type_id { get; set; }
        public string language { get; set; }
        public string code { get; set; }
        public string description { get; set; }
    }
}
