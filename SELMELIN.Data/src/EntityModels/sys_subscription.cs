/*
 * Holds one subscription plan with price, original price, length in months, int active and live
 * flags, and optional dates. It keeps the company subscriptions that use it and its licence detail
 * lines.
 */
using System;
using System.Collections.Generic;

namespace SELMELIN.Data.EntityModels
{
    public class sys_subscription
    {
        /// <summary>
        /// Both collections start as empty HashSets, so a new plan can take added items without a
        /// null check.
        /// </summary>
        public sys_subscription()
        {
            this.sys_company_subscription = new HashSet<sys_company_subscription>();
            this.sys_subscription_detail = new HashSet<sys_subscription_detail>();
        }
    
        public int id { get; set; }
        /// <summary>
        /// Unlike the dates on sys_company_subscription, these may be null.
        /// </summary>
        public Nullable<System.DateTime> datefrom { get; set; }
        public Nullable<System.DateTime> dateto { get; set; }
        public int active { get; set; }
        public float price { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public float original_price { get; set; }
        public int months { get; set; }
        public int live { get; set; }
    
        public virtual ICollection<sys_company_subscription> sys_company_subscription { get; set; }
        public virtual ICollection<sys_subscription_detail> sys_subscription_detail { get; set; }
    }
}
