/*
 * Holds one annual revenue band: code, description, comments, a bool active flag and integer from
 * and to amounts.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_company_annual_revenue
    {
        public int revenue_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public bool active { get; set; }
        public int from_revenue_amount { get; set; }
        public int to_revenue_amount { get; set; }
    }
}
