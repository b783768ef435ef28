/*
 * Holds one industry; parent_id links it to a parent industry.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_industry
    {
        public int industry_id { get; set; }
        public int parent_id { get; set; }
        public string industry_code { get; set; }
        public string industry_title { get; set; }
    }
}
