/*
 * A coded policy row: amountfrom, amountto and discount are floats, and active is an int rather
 * than a bool.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_policy_amount
    {
        public int id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public float amountfrom { get; set; }
        public float amountto { get; set; }
        public float discount { get; set; }
        public int active { get; set; }
    }
}
