/*
 * Links a company to a subscription for a date range and points to a previous company subscription
 * by id.
 */
using System;

namespace SELMELIN.Data.EntityModels
{
    public class sys_company_subscription
    {
        public int id { get; set; }
        public int company_id { get; set; }
        public int subscription_id { get; set; }
        public System.DateTime datefrom { get; set; }
        public System.DateTime dateto { get; set; }
        public int prev_company_sub_id { get; set; }
    
        /// <summary>
        /// Navigation to the subscription whose id is in subscription_id.
        /// </summary>
        public virtual sys_subscription sys_subscription { get; set; }
    }
}
