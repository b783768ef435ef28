/*
 * Holds the code and description of one revenue band in one language, matched to the band by
 * revenue_id.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_company_annual_revenue_translation
    {
        public int revenue_id { get; set; }
        public string language { get; set; }
        public string code { get; set; }
        public string description { get; set; }
    }
}
