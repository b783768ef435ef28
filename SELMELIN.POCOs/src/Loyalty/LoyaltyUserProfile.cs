/*
 * Aggregate view of a loyalty user keyed by person_id. It holds account details in
 * LoyaltyUserAccountInfo and a list of LoyaltyTransaction entries. Both nested members and State
 * are kept out of AutoMapper mappings, so mapping a profile fills only person_id and the rest must
 * be set separately.
 */
using AutoMapper;
using BTInfra.Data;
using SELMELIN.Utilities.Reporting;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Loyalty
{
    public class LoyaltyUserProfile : IObjectWithState
    {
        [Key]
        public int person_id { get; set; }
        [IgnoreMap]
        public LoyaltyUserAccountInfo UserInfo { get; set; }
        [IgnoreMap]
        public List<LoyaltyTransaction> UserTransactionHistory { get; set; }
        #region IObjectWithState
        [IgnoreMap]
        public State State
        {
            get;
            set;
        }
        #endregion
    }

    /// <summary>
    /// Account details plus the point balance. person_id here repeats the profile's key, but
    /// nothing in these classes keeps the two values in step.
    /// </summary>
    public class LoyaltyUserAccountInfo : IObjectWithState
    {
        public string loyalty_id { get; set; }
        public string username { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string company_title { get; set; }
        public int person_id { get; set; }
        public int company_id { get; set; }

        public string contact_number { get; set; }
        /// <summary>
        /// A stored value, not computed from UserTransactionHistory.
        /// </summary>
        public decimal balance { get; set; }

        public string tin { get; set; }
        public string tax_auth { get; set; }
        public string profession { get; set; }

        public string addr_city { get; set; }
        public string addr_postal_code { get; set; }
        public string addr_road_name { get; set; }
        public string addr_road_number { get; set; }

        public string contact_manager { get; set; }
        public string contact_email { get; set; }

        #region IObjectWithState
        [IgnoreMap]
        public State State
        {
            get;
            set;
        }
        #endregion
    }
}
