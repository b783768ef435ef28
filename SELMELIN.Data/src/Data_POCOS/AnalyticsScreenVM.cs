using SELMELIN.POCOs;
using SELMELIN.POCOs.Profile;
using SELMELIN.Data.Management;
using System;
using System.Collections.Generic;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.Profile;
using SELMELIN.POCOs.Spif;

namespace SELMELIN.Data.Data_POCOS
{
    /// <summary>
    /// View model for the analytics screen: the search input plus the lookup lists of users,
    /// stores, roles, spifs and questionnaires used to fill its filters. It inherits the shared
    /// page configuration from BasePageConfig.
    /// </summary>
    public class AnalyticsScreenVM : BasePageConfig
    {
        /// <summary> Input for searching/filtering in analytics </summary>
        public Analytics Analytics { get; set; }

        /// <summary> List of users </summary>
        public List<PersonForSerializingMuchData> Users { get; set; }

        /// <summary> List of stores </summary>
        public List<CompanyStore> Stores { get; set; }

        /// <summary> List of roles </summary>
        public List<CompanyRole> Roles { get; set; }

        /// <summary> List of spifs </summary>
        public List<SPIFHeader> Spifs { get; set; }

        /// <summary> List of questionnaires </summary>
        public List<Questionnaire> Questionnaires { get; set; }

        /// <summary> type of analytics to show... wallet/sales/both  </summary>
        public string Type { get; set; }

        /// <summary> batch ID if only request for a particular batch </summary>
        public int BatchID { get; set; }

        /// <summary> If the analytics result is to be shown based on values user has searched as per pinned report </summary>
        public bool isComingFromPinned { get; set; }

        /// <summary>
        /// Entity Type of the pinned report 
        /// Options: performance/salesAchievement
        /// </summary>
        public string EntityType { get; set; }
    }
}
