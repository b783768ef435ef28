/*
 * Describes one selectable choice of a questionnaire question template in three layers: a plain
 * class holding its fields, an EntityMap that ties those fields to columns of the
 * questionnaire_question_template_choice table, and a KoObject that shapes it for a Knockout view
 * model on the client. The map and the Ko class each call AutoMap after their explicit Map calls.
 * The Knockout layer adds a client rule that caps score at 100.
 */
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using Newtonsoft.Json;
using System;
using Binarytree.Data.Enums;
using Binarytree.Data;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SELMELIN.POCOs.Knockout;
using SELMELIN.POCOs.Helpers;


namespace SELMELIN.POCOs
{
    /// <summary>
    /// Links to its parent template through questionnaire_question_template_id; is_choice_other and
    /// DetailIdsToDelete exist only in memory, because the map below ignores both.
    /// </summary>
    public class QuestionnaireQuestionTemplateChoice {

        [PrimaryKey]
        public int questionnaire_question_template_choice_id { get; set; }
        public int questionnaire_question_template_id { get; set; }
        [TranslationKey("QuestionnaireQuestionTemplateChoice.Description", "Description")]
        [CustomRequired(ValidationType = ValidationType.Always)]
        public string description { get; set; }
        public string comments { get; set; }
        public decimal score { get; set; }
        public bool is_disabled { get; set; }
        public bool default_selection { get; set; }
        public bool is_choice_other { get; set; }
        public bool exclude_question_from_points { get; set; }
        public bool require_comment_on_selection { get; set; }
        public int order_no { get; set; }
        /// <summary>
        /// A list of ids rather than a column; the map marks it ignored.
        /// </summary>
        public List<int> DetailIdsToDelete { get; set; }

        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }

    }

    public class QuestionnaireQuestionTemplateChoiceMap : EntityMap<QuestionnaireQuestionTemplateChoice>
    {
        public QuestionnaireQuestionTemplateChoiceMap() : base()
        {

            EntityName = "questionnaire_question_template_choice";
            Map(f => f.questionnaire_question_template_choice_id).Column("questionnaire_question_template_choice_id").Key().ReadOnly();
            Map(f => f.questionnaire_question_template_id).Column("questionnaire_question_template_id");
            Map(f => f.description).Column("description");
            Map(f => f.comments).Column("comments");
            Map(f => f.score).Column("score");
            Map(f => f.order_no).Column("order_no");
            Map(f => f.is_disabled).Column("is_disabled");
            Map(f => f.default_selection).Column("default_selection");
            Map(f => f.exclude_question_from_points).Column("exclude_question_from_points");
            Map(f => f.require_comment_on_selection).Column("require_comment_on_selection");

            // Ignored, so is_choice_other has no column mapped and is not loaded from or saved to
            // the table.
            Map(f => f.is_choice_other).Ignore();

            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.DetailIdsToDelete).Ignore();
            AutoMap();
        }
    }

    public class QuestionnaireQuestionTemplateChoiceKo : SELMELIN.POCOs.Knockout.KoObject<QuestionnaireQuestionTemplateChoice>
    {
        public QuestionnaireQuestionTemplateChoiceKo() : base()
        {
            ObjectName = "QuestionnaireQuestionTemplateChoice";
            // Audit dates are read-only on the client and are rendered through moment as
            // day/month/year, so day 5 of month 3 shows as 05/03 followed by the four-digit year.
            Map(f => f.create_date).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
            Map(f => f.last_update).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");


            // Verbatim JavaScript added to the view model. Knockout-Validation's max rule flags a
            // score above 100, so a score of exactly 100 passes and 100.5 fails. Nothing here sets
            // a lower bound.
            Extends = @" self.score.extend({
                            max:{
                                message: 'Value cannot be greater than 100.',
                                params: 100
                            }
                         });
                       ";

            AutoMap();
        }
    }
}
