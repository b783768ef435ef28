/*
 * Defines one row of ranking data for a scorecard, period and entity, holding a ranking value, a
 * ranking parameter id and a total_ranking_no, plus audit fields and an is_deleted flag;
 * ScorecardCalculatedDataRankingMap binds it to a table.
 */
using BTInfra.Data;
using Binarytree.Data.Mapping;
using System;
using SELMELIN.POCOs.Helpers;
using AutoMapper;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardCalculatedDataRanking : IObjectWithState
    {

        #region Properties

        [PrimaryKey]
        public int id { get; set; }
        public int scorecard_id { get; set; }
        public int period_id { get; set; }
        public int entity_id { get; set; }
        public decimal ranking_value { get; set; }
        public decimal ranking_parameter_id { get; set; }
        public int total_ranking_no { get; set; }
        public string comment { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        /// <summary>
        /// create_date and last_update are non-nullable, so an unset value is DateTime.MinValue
        /// rather than null.
        /// </summary>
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
