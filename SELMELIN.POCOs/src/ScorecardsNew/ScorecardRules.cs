/*
 * Holds one rule of a scorecard: a scorecard_id, title, description and an int rule_type, with
 * audit, company and delete fields. It implements IObjectWithState. Its RuleItems list of
 * ScorecardRuleItem, each of which carries its own scorecard_id and rule_id, is kept out of
 * AutoMapper like State.
 */
using BTInfra.Data;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using AutoMapper;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardRules : IObjectWithState
    {
        [PrimaryKey]
        public int id { get; set; }
        public int scorecard_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public int rule_type { get; set; }
        public string comment { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        /// <summary>Muiti-Company Info</summary>
        public int company_id { get; set; }
        /// <summary>For Delete Status</summary>
        public bool is_deleted { get; set; }

        /// <summary>
        /// RuleItems has no initializer, so it is null until some code assigns a list.
        /// </summary>
        [Ignore]
        [IgnoreMap]
        public List<ScorecardRuleItem> RuleItems { get; set; }

        /// <summary>Used by IObjectWithState.</summary>
        [Ignore]
        [IgnoreMap]
        public State State { get; set; }
    }
}
