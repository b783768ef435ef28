/*
 * Holds one row of a ranking exclusion list per scorecard, period and entity, with descriptions,
 * company and store ranking figures, working hours and an excluded flag, and implements
 * IObjectWithState without a primary key property.
 */
using BTInfra.Data;
using Binarytree.Data.Mapping;
using AutoMapper;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardRankingExclusionDTO : IObjectWithState
    {
        /// <summary>
        /// RowsCount carries [Ignore] and [IgnoreMap].
        /// </summary>
        [Ignore]
        [IgnoreMap]
        public int RowsCount { get; set; }
        public int scorecard_id { get; set; }
        public int period_id { get; set; }
        public int entity_id { get; set; }
        public int target_type_id { get; set; }
        public string description { get; set; }
        public string store_description { get; set; }
        public decimal company_ranking { get; set; }
        public decimal store_ranking { get; set; }
        public decimal working_hours { get; set; }
        public bool excluded { get; set; }

        #region IObjectWithState Members

        [Ignore]
        [IgnoreMap]
        public State State { get; set; }

        #endregion
    }
}
