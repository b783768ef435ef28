using System;

namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Records one payment by a company and person against an invoice, with the invoice number and
    /// code, dates, a separate time of day and a decimal total.
    /// </summary>
    public class sys_transaction_payment
    {
        public int payment_id { get; set; }
        public int company_id { get; set; }
        public int person_id { get; set; }
        public int invoice_id { get; set; }
        public int invoice_number { get; set; }
        public string invoice_code { get; set; }
        public System.DateTime invoice_create_date { get; set; }
        public System.DateTime create_date { get; set; }
        public System.TimeSpan create_time { get; set; }
        public decimal total_payment_amount { get; set; }
    }
}
