using System;

namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Records one line of a payment: the offer and invoice it covers, the decimal transaction
    /// amount, the fee band id and its float percentage, and the decimal amount paid. Arithmetic
    /// between the percentage and the amounts needs a cast.
    /// </summary>
    public class sys_transaction_payment_detail
    {
        public int payment_detail_id { get; set; }
        public int payment_id { get; set; }
        public int offer_id { get; set; }
        public int invoice_id { get; set; }
        public int company_id { get; set; }
        public int person_id { get; set; }
        public decimal transaction_amount { get; set; }
        public int fee_id { get; set; }
        public float fee_percentage { get; set; }
        public decimal payment_amount { get; set; }
        public System.DateTime create_date { get; set; }
        public System.TimeSpan create_time { get; set; }
    }
}
