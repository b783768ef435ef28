/*
 * Records one invoice issued against a company subscription, with its invoice id and code, the
 * invoice date, and who created the record and when.
 */
using System;

namespace SELMELIN.Data.EntityModels
{
    public class sys_company_subscription_invoice
    {
        public int id { get; set; }
        public int company_subscription_id { get; set; }
        public int invoice_id { get; set; }
        public string invoice_code { get; set; }
        public System.DateTime invoice_create_date { get; set; }
        public string create_user { get; set; }
        public System.DateTime create_date { get; set; }
    }
}
