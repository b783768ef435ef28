using System;

namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Holds one accepted offer on a quote, with requesting company, accepted amount, fee
    /// percentage, charged amount, response date and folder. The amounts are decimal while
    /// fee_percentage is a float, so arithmetic between them needs an explicit cast.
    /// </summary>
    public class sys_company_transaction
    {
        public int id { get; set; }
        public int quote_id { get; set; }
        public int offer_id { get; set; }
        public int companyid { get; set; }
        public string quote_descr { get; set; }
        public string requestor_company_name { get; set; }
        public int requestor_company_id { get; set; }
        public decimal offer_accepted_amount { get; set; }
        public float fee_percentage { get; set; }
        public decimal charge_amount { get; set; }
        public System.DateTime resp_date { get; set; }
        public int folder { get; set; }
    }
}
