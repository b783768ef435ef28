/*
 * Update request for a loyalty user's details. It has the same name, contact, tax and address
 * fields as LoyaltyUserEntryForm, but no key or audit dates; requesting_user and company_id take
 * their place.
 */
using AutoMapper;
using BTInfra.Data;

namespace SELMELIN.POCOs.Loyalty
{
    public class LoyaltyUserInfoUpdateDTO
    {
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string company_title { get; set; }
        public string contact_number { get; set; }
        public string loyalty_id { get; set; }
        public int requesting_user { get; set; }
        public int company_id { get; set; }

        public string tin { get; set; }
        public string tax_auth { get; set; }
        public string profession { get; set; }
        public string addr_city { get; set; }
        public string addr_postal_code { get; set; }
        public string addr_road_name { get; set; }
        public string addr_road_number { get; set; }
        public string contact_manager { get; set; }
        public string contact_email { get; set; }
    }
}
