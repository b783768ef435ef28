/*
 * Form record of a loyalty user's details, keyed by form_id: names, company title, contact number,
 * tax ID and tax office, profession, a split address, contact manager and email. It also holds
 * audit fields and a company. LoyaltyUserInfoUpdateDTO and LoyaltyUserAccountInfo carry the same
 * detail fields.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Loyalty
{
    public class LoyaltyUserEntryForm : IObjectWithState
    {
        //id
        [Key]
        public int form_id { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string company_title { get; set; }
        public string contact_number { get; set; }
        public string loyalty_id { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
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

        public State State
        {
            get;
            set;
        }
    }
}
