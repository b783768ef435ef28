/*
 * Point-system rule for a questionnaire. The POCO holds its columns plus three lists,
 * PointSystemRuleMap binds the columns to questionnaire_point_system_rule, and PointSystemRuleKo
 * describes the same object to Knockout on the client. Conditions, QuestionsZeroQuestionGroup and
 * ConditionsToDelete travel with the object but are left out of the table mapping.
 */
using Binarytree.Data.Mapping;
using DataAnnotationsExtensions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using BTInfra.Data;
using Binarytree.Data.Enums;
using SELMELIN.Utilities;

namespace SELMELIN.POCOs
{
    public class PointSystemRule
    {
        public int rule_id { get; set; }
        public int questionnaire_id { get; set; }
        public int type { get; set; }
        public int modifier { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        public List<PointSystemRuleCondition> Conditions { get; set; }

        //used to differentiate questions that are not included in the questions_groups because they have a value of zero points
        //but are selecting in ruleconditions
        public List<int> QuestionsZeroQuestionGroup { get; set; }
        public List<int> ConditionsToDelete { get; set; }
    }

    public class PointSystemRuleMap : EntityMap<PointSystemRule>
    {
        public PointSystemRuleMap()
        {
            EntityName = "questionnaire_point_system_rule";

            Map(f => f.rule_id).Column("rule_id").Key().ReadOnly(dbCommandType.Both);
            Map(f => f.questionnaire_id).Column("questionnaire_id");
            Map(f => f.type).Column("type");
            Map(f => f.modifier).Column("modifier");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.is_deleted).Column("is_deleted");

            // These three lists have no columns, so they are marked Ignore and are not read from
            // or written to this table.
            Map(f => f.Conditions).Ignore();
            Map(f => f.QuestionsZeroQuestionGroup).Ignore();
            Map(f => f.ConditionsToDelete).Ignore();

            AutoMap();
        }
    }

    public class PointSystemRuleKo : Knockout.KoObject<PointSystemRule>
    {
        public PointSystemRuleKo()
        {
            this.ObjectName = "PointSystemRule";
            // The script extends the client-side object. type falls back to 0 when missing or
            // falsy, and each incoming condition is wrapped in a QuestionnaireRuleCondition.
            // ConditionsToDelete starts empty whatever the server sent, and accordionNodeExpanded
            // is a UI-only flag with no server field. The arrays use Knockout's deferred updates,
            // so subscribers are notified once after a batch of changes.
            this.Extends = @"
				self.type = ko.observable(Data.type ? Data.type : 0);
				self.Conditions = ko.observableArray($.map(Data.Conditions || [], function(c){ return new QuestionnaireRuleCondition(c); })).extend({ deferred : true });
				self.ConditionsToDelete = ko.observableArray([]).extend({ deferred : true });;
				self.QuestionsZeroQuestionGroup = ko.observableArray(Data.QuestionsZeroQuestionGroup || []).extend({ deferred : true });
				self.accordionNodeExpanded = ko.observable(false);
			";
            AutoMap();
        }
    }
}
