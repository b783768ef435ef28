/*
 * Holds one condition of a scorecard rule. It ties scorecard_id, rule_id and kpi_id together, and
 * pairs points with point_operator and coverage with coverage_operator. It implements
 * IObjectWithState, with State kept out of both the map and AutoMapper.
 */
using BTInfra.Data;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using System;
using System.Linq.Expressions;
using AutoMapper;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardRuleItem : IObjectWithState
    {
        [PrimaryKey]
        public int id { get; set; }
        public int scorecard_id { get; set; }
        public int rule_id { get; set; }
        public int kpi_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Both operators are plain ints with no values defined here. Each one goes with the
        /// decimal that follows it.
        /// </summary>
        public int point_operator { get; set; }
        public decimal points { get; set; }
        public int coverage_operator { get; set; }
        public decimal coverage { get; set; }
        public string comment { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        /// <summary>Muiti-Company Info</summary>
        public int company_id { get; set; }
        /// <summary>For Delete Status</summary>
        public bool is_deleted { get; set; }
        /// <summary>Used by IObjectWithState.</summary>
        [Ignore]
        [IgnoreMap]
        public State State { get; set; }
    }
}
