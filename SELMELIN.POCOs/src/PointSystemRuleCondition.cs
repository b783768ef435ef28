/*
 * One condition attached to a point-system rule. It names the rule, the questionnaire, a question
 * group or question, a limit on zero-point answers and an optional bool to compare against.
 * PointSystemRuleConditionMap maps every property to a column of
 * questionnaire_point_system_rule_condition, and PointSystemRuleConditionKo exposes it to Knockout
 * with no extra script.
 */
using Binarytree.Data.Mapping;
using DataAnnotationsExtensions;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using BTInfra.Data;
using Binarytree.Data.Enums;
using SELMELIN.Utilities;

namespace SELMELIN.POCOs
{
    public class PointSystemRuleCondition
    {
        public int rule_condition_id { get; set; }
        public int rule_id { get; set; }
        public int questionnaire_id { get; set; }
        public int zero_points_answers_limit { get; set; }
        public int question_group_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public int question_id { get; set; }

        /// <summary>
        /// Nullable, so it has three states: true, false or null.
        /// </summary>
        public bool? bool_answer_comparer { get; set; }
    }

    public class PointSystemRuleConditionMap : EntityMap<PointSystemRuleCondition>
    {
        public PointSystemRuleConditionMap()
        {
            EntityName = "questionnaire_point_system_rule_condition";

            // rule_condition_id is the key and is marked read-only, the same treatment rule_id
            // gets in PointSystemRuleMap.
            Map(f => f.rule_condition_id).Column("rule_condition_id").Key().ReadOnly(dbCommandType.Both);
            Map(f => f.rule_id).Column("rule_id");
            Map(f => f.questionnaire_id).Column("questionnaire_id");
            Map(f => f.zero_points_answers_limit).Column("zero_points_answers_limit");
            Map(f => f.question_group_id).Column("question_group_id");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.is_deleted).Column("is_deleted");
            Map(f => f.question_id).Column("question_id");
            Map(f => f.bool_answer_comparer).Column("bool_answer_comparer");

            AutoMap();
        }
    }

    public class PointSystemRuleConditionKo : Knockout.KoObject<PointSystemRuleCondition>
    {
        public PointSystemRuleConditionKo()
        {
            this.ObjectName = "PointSystemRuleCondition";
            // An empty Extends adds no client-side members beyond what AutoMap produces, unlike
            // PointSystemRuleKo, which builds observables for its lists.
            this.Extends = @"";
            AutoMap();
        }
    }
}
