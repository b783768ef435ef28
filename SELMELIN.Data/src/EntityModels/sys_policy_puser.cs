/*
 * Holds one priced range of numbers, numberfrom to numberto, with a code, a description and an
 * integer active flag.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_policy_puser
    {
        public int id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public int numberfrom { get; set; }
        public int numberto { get; set; }
        public float price { get; set; }
        public int active { get; set; }
    }
}
