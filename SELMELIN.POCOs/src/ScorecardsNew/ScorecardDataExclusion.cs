/*
 * Defines one exclusion record for a scorecard, period and entity, storing an excluded flag with a
 * comment, audit fields and is_deleted; ScorecardDataExclusionMap binds it to a table.
 */
using BTInfra.Data;
using Binarytree.Data.Mapping;
using System;
using SELMELIN.POCOs.Helpers;
using AutoMapper;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardDataExclusion : IObjectWithState
    {

		#region Properties

		[PrimaryKey]
        public int id { get; set; }
        public int scorecard_id { get; set; }
        public int period_id { get; set; }
        public int entity_id { get; set; }
        /// <summary>
        /// excluded is false on a new instance until it is set explicitly, and it is kept apart
        /// from is_deleted.
        /// </summary>
        public bool excluded { get; set; }
        public string comment { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        #endregion

        #region IObjectWithState Members

        [Ignore]
        [IgnoreMap]
        public State State { get; set; }

        #endregion
    }
}
