/*
 * Holds one priced range of months, monthfrom to monthto, with a code, a description and an
 * integer active flag.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_policy_month
    {
        public int id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public int monthfrom { get; set; }
        public int monthto { get; set; }
        public float price { get; set; }
        public int active { get; set; }
    }
}
