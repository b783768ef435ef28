/*
 * Holds one scorecard reward rule: wallet rule and scorecard ids, title and comment, a KPI id, a
 * from/to band with a reward value, a serial number, a reward-type group and audit fields. Its
 * rewards list holds ScorecardRulesRewards rows, whose members repeat these scalar fields.
 */
using BTInfra.Data;
using SELMELIN.POCOs.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using AutoMapper;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardRewards : IObjectWithState
    {

        /// <summary>
        /// RowsCount has no mapping attribute, and nothing in the class ties it to the size of
        /// rewards.
        /// </summary>
        public int RowsCount { get; set; }
        [PrimaryKey]
        public int id { get; set; }
        public int mywallet_rule_id { get; set; }
        public int scorecard_id { get; set; }
        public string rule_title { get; set; }
        public string rule_comment { get; set; }
        public int kpi_id { get; set; } //KPI COUNTER ID
        public int serial_number { get; set; }
        /// <summary>
        /// from_value and to_value are plain ints. Nothing here checks that from_value is at most
        /// to_value.
        /// </summary>
        public int from_value { get; set; }
        public int to_value { get; set; }
        public int rewards_value { get; set; }
        public int kpi_value { get; set; }
        /// <summary>
        /// rewards starts as null, because no initializer or constructor creates the list.
        /// </summary>
        public List<ScorecardRulesRewards> rewards { get; set; }
        public int rewardtype_group_id { get; set; }
        public string rewardtype_group_name { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }



        [Ignore]
        [IgnoreMap]
        public State State
        {
            get; set;
        }
    }
}
