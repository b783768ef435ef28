/*
 * Bundles a scorecard header with its KPIs, categories and periods so they travel together. It
 * also carries lists of child ids to delete and a success flag.
 */
using System.Collections.Generic;
using System.Web;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs 
{
    public class ScorecardInfo : SelmelinBaseEntity
    {
        [ValidationMainItem]
        public Scorecard Header { get; set; }

        /// <summary>
        /// KPIs are required when validating for publish, and their code values must be unique
        /// within the list under every validation type.
        /// </summary>
        [TranslationKey("ScorecardInfo.KPIs", "KPIs")]
        [CustomListRequired(ValidationType = ValidationType.Publish)]
        [CustomListUniqueProperty("code", typeof(ScorecardKPI), ValidationType = ValidationType.Always)]
        public List<ScorecardKPI> Details { get; set; }
        public List<int> DetailIdsToDelete { get; set; }

        /// <summary>
        /// Categories are required on publish but have no uniqueness rule.
        /// </summary>
        [TranslationKey("ScorecardInfo.Categories", "Categories")]
        [CustomListRequired(ValidationType = ValidationType.Publish)]
        public List<ScorecardKPICategory> Categories { get; set; }
        public List<int> CategoryIdsToDelete { get; set; }

        /// <summary>
        /// Periods follow the same rules as KPIs: required on publish and code unique always.
        /// </summary>
        [TranslationKey("ScorecardInfo.Periods", "Periods")]
        [CustomListRequired(ValidationType = ValidationType.Publish)]
        [CustomListUniqueProperty("code", typeof(ScorecardPeriod), ValidationType = ValidationType.Always)]
        public List<ScorecardPeriod> Periods { get; set; }
        public List<int> PeriodIdsToDelete { get; set; }

        public bool success { get; set; }
    }
}
