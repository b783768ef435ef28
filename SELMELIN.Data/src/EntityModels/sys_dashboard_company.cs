/*
 * Holds one company's dashboard description with an int active flag.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_dashboard_company
    {
        public int company_id { get; set; }
        public string description { get; set; }
        public int active { get; set; }
    }
}
