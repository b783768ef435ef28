namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Holds one fee band for a company, with float from and to amounts, a percentage and an int
    /// active flag.
    /// </summary>
    public class sys_transaction_fee
    {
        public int id { get; set; }
        public string code { get; set; }
        public float amountfrom { get; set; }
        public float amountto { get; set; }
        public float percentage { get; set; }
        public int company_id { get; set; }
        public int active { get; set; }
    }
}
