/*
 * Defines the question group entity, its table mapping and its Knockout client model.
 * QuestionnairePointsGroupMap binds each persisted property to a column of the same name in
 * questionnaire_question_group, marks the id as the read-only key, and excludes the question id
 * list and the question count. QuestionnairePointsKo generates a Knockout object for the same
 * entity, makes title required, and adds client-side observables through a script fragment.
 */
using System;
using System.Collections.Generic;
using Binarytree.Data.Extenders;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class QuestionnaireQuestionGroup
    {
    	[PrimaryKey]
        public int question_group_id { get; set; }
        public int questionnaire_id { get; set; }

        public string title { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public int total_points { get; set; }
        
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }

        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        public int questions_count { get; set; }

        public bool used_only_for_rule_condition { get; set; }

        public List<int> QuestionIDs { get; set; }
    }

    #region Custom Mapping

    public class QuestionnairePointsGroupMap : Binarytree.Data.Mapping.EntityMap<QuestionnaireQuestionGroup>
    {
        public QuestionnairePointsGroupMap()
        {
            base.EntityName = "questionnaire_question_group";
            Map(f => f.question_group_id).Column("question_group_id").Key().ReadOnly();
            Map(f => f.questionnaire_id).Column("questionnaire_id");

            Map(f => f.title).Column("title");
            Map(f => f.description).Column("description");
            Map(f => f.comments).Column("comments");
            Map(f => f.total_points).Column("total_points");

            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.company_id).Column("company_id");

            Map(f => f.used_only_for_rule_condition).Column("used_only_for_rule_condition");
                        
            // QuestionIDs and questions_count are ignored by the map, so they exist only on the
            // object. is_deleted has no explicit Map call and is left to AutoMap, which runs after
            // these entries.
            Map(f => f.QuestionIDs).Ignore();

            Map(f => f.questions_count).Ignore();

            AutoMap();
        }
    }

    #endregion Custom Mapping

    #region Custom KO Setup

    public class QuestionnairePointsKo : KoObject<QuestionnaireQuestionGroup>
    {
        public QuestionnairePointsKo()
            : base()
        {
        	ObjectName = "QuestionnaireQuestionGroup";

			// Title is the only property marked required on the client model.
			Map(f => f.title).Required();

            // JavaScript appended to the generated Knockout object: accordionNodeExpanded takes
            // the incoming Data value or false, and QuestionIDs always starts as an empty
            // observable array. Its deferred extender batches change notifications.
            Extends = @"
				self.accordionNodeExpanded = ko.observable(Data.accordionNodeExpanded || false);
				self.QuestionIDs = ko.observableArray([]).extend({ deferred:true });
			";

            AutoMap();
        }
    }

    #endregion Custom KO Setup
}
