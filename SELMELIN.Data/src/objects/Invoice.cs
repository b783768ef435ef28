/*
 * Billing details of a company for an invoice: name, industry, VAT number, two address lines, post
 * code, city, state and country. Each property reads and writes its own private field with no
 * checks or trimming. There is no constructor, so every value starts null until set;
 * SubscriptionBuy creates one through the parameterless constructor.
 */
namespace SELMELIN.Data.objects
{
    public class Invoice
    {
        private string _company_name;
        private string _industry;
        private string _vat_number;
        private string _address_line1;
        private string _address_line2;
        private string _post_code;
        private string _city;
        private string _state;
        private string _country;

        public string company_name { get { return _company_name; } set { _company_name = value; } }
        public string industry { get { return _industry; } set { _industry = value; } }
        public string vat_number { get { return _vat_number; } set { _vat_number = value; } }
        public string address_line1 { get { return _address_line1; } set { _address_line1 = value; } }
        public string address_line2 { get { return _address_line2; } set { _address_line2 = value; } }
        public string post_code { get { return _post_code; } set { _post_code = value; } }
        public string city { get { return _city; } set { _city = value; } }
        public string state { get { return _state; } set { _state = value; } }
        public string country { get { return _country; } set { _country = value; } }
    }
}
