using System;

namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Records one quoted subscription request for a company and person, with months, three
    /// separate user counts, original and final price, and the creation date.
    /// </summary>
    public class sys_subscription_query
    {
        public int id { get; set; }
        public int months { get; set; }
        public int pusers { get; set; }
        public int susers { get; set; }
        public int vusers { get; set; }
        public float original_price { get; set; }
        public float price { get; set; }
        public int company_id { get; set; }
        public int person_id { get; set; }
        public System.DateTime create_date { get; set; }
    }
}
