/*
 * Holds one certification with a title rather than a code, plus description, comments and a bool
 * active flag.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_company_certification
    {
        public int certification_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public bool active { get; set; }
    }
}
