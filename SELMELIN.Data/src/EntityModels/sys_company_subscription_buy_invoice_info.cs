/*
 * Invoice details given for a company subscription purchase: company name, industry, VAT number
 * and address, tied to it by company_subscription_id.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_company_subscription_buy_invoice_info
    {
        public int id { get; set; }
        public int company_subscription_id { get; set; }
        public string company_name { get; set; }
        public string industry { get; set; }
        public string vat_number { get; set; }
        public string address_line1 { get; set; }
        public string address_line2 { get; set; }
        public string post_code { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string country { get; set; }
        /// <summary>
        /// create_date is a DateTime here, while create_user is a string.
        /// </summary>
        public System.DateTime create_date { get; set; }
        public string create_user { get; set; }
    }
}
