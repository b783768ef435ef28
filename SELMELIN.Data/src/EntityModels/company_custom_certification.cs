/*
 * A company's own certification: its id, the company it belongs to, a title and description, and
 * an active flag.
 */
namespace SELMELIN.Data.EntityModels
{
    public class company_custom_certification
    {
        public int custom_certification_id { get; set; }
        public int company_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public bool active { get; set; }
    }
}
