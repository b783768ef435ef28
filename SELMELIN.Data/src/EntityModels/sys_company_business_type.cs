/*
 * Holds one business type with code, description, comments and a bool active flag.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_company_business_type
    {
        public int business_type_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public bool active { get; set; }
    }
}
