/*
 * Holds one licence line of a company subscription: licence type, user count, date range and a
 * bool active flag, tied to the company subscription by company_subscription_id.
 */
using System;

namespace SELMELIN.Data.EntityModels
{
    public class sys_company_subscription_details
    {
        public int id { get; set; }
        public int company_subscription_id { get; set; }
        public int company_id { get; set; }
        public int subscription_id { get; set; }
        public System.DateTime datefrom { get; set; }
        public System.DateTime dateto { get; set; }
        public int license_type_id { get; set; }
        public int users { get; set; }
        public bool active { get; set; }
    }
}
