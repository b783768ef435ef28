/*
 * Describes one question held in a questionnaire pool and binds it to the
 * questionnaire_pool_question table through a column map. The entity holds both stored columns and
 * editing-only members: the choice list, the ids of choices to delete, and the other-choice
 * description and flag, which the map ignores. Validation attributes depend on question_type, so
 * whether the choices or the range step are checked follows from the type value a record holds.
 * The company and audit columns are mapped here but are not declared on this class, so they come
 * from SelmelinBaseEntity.
 */
using System.Collections.Generic;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Knockout;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs
{
    public class QuestionnairePoolQuestion : SelmelinBaseEntity
    {
        [PrimaryKey]
        public int questionnaire_pool_question_id { get; set; }

        /// <summary>
        /// Links the question to its pool; each choice stores this same pool id next to its
        /// question id.
        /// </summary>
        public int questionnaire_pool_id { get; set; }

        [Helpers.TranslationKey("QuestionnairePoolQuestion.Description", "Description")]
        [CustomRequired(ValidationType = ValidationType.Always)]
        public string description { get; set; }

        public string comments { get; set; }

        /// <summary>
        /// The numeric type drives conditional validation: a value of 30 or 40 makes Choices
        /// required (one attribute per value), and 70 turns on the range step check against
        /// range_from and range_to.
        /// </summary>
        public int question_type { get; set; }

        public int estimated_completion_seconds { get; set; }

        public bool mandatory { get; set; }

        public bool skippable { get; set; }

        public int order_no { get; set; }

        public int questionnaire_group_id { get; set; }

        public int questionnaire_section_id { get; set; }

        public decimal weight { get; set; }

        public decimal points { get; set; }

        public string formula { get; set; }

        public string hint { get; set; }

        public string answer { get; set; }

        public bool active { get; set; }

        public bool photo_required { get; set; }

        #region Fields for external usage

        //Choices
        [Helpers.TranslationKey("QuestionnairePoolQuestion.MultipleChoiceChoices", "Multiple choice choices")]
        [CustomListRequired(ValidationType = ValidationType.Always, PrerequisitePropertyName = "question_type", PrerequisitePropertyOperator = ValidationCompareOperator.Equal, PrerequisitePropertyValue = "30")]
        [CustomListRequired(ValidationType = ValidationType.Always, PrerequisitePropertyName = "question_type", PrerequisitePropertyOperator = ValidationCompareOperator.Equal, PrerequisitePropertyValue = "40")]
        [ValidationIncludeItemValidations]
        public List<QuestionnairePoolQuestionChoice> Choices { get; set; }

        //Helper field for deleting choices
        public List<int> DetailIdsToDelete { get; set; }

        //Range from value
        [Helpers.TranslationKey("QuestionnairePoolQuestion.RangeFrom", "Range from")]
        public string range_from { get; set; }

        //Range to value
        [Helpers.TranslationKey("QuestionnairePoolQuestion.RangeTo", "Range to")]
        public string range_to { get; set; }

        //Range step value
        [Helpers.TranslationKey("QuestionnairePoolQuestion.RangeStep", "Range step")]
        [CustomRangeStep("range_from", "range_to", ValidationType = ValidationType.Always, PrerequisitePropertyName = "question_type", PrerequisitePropertyOperator = ValidationCompareOperator.Equal, PrerequisitePropertyValue = "70")]
        public string range_step { get; set; }

        public bool correct_answer { get; set; }

        public int choices_render_type { get; set; }

        public int min_required_selections { get; set; }

        public int max_allowed_selections { get; set; }

        /// <summary>
        /// other_choice_id has a column, while allow_other_choice below does not; the client view
        /// model sets the starting value of allow_other_choice from whether this id is non-zero.
        /// </summary>
        public int other_choice_id { get; set; }

        public string other_choice_question_description { get; set; }

        public bool allow_other_choice { get; set; }

        public string extra_hint { get; set; }

        #endregion
    }

    #region Mapping

    /// <summary>
    /// Every mapped column has the same name as its property, and all explicit Map calls run before
    /// AutoMap.
    /// </summary>
    public class QuestionnairePoolQuestionMap : EntityMap<QuestionnairePoolQuestion>
    {
        public QuestionnairePoolQuestionMap()
        {
            EntityName = "questionnaire_pool_question";

            Map(f => f.questionnaire_pool_question_id).Column("questionnaire_pool_question_id").Key().ReadOnly().OrderBy();

            Map(f => f.questionnaire_pool_id).Column("questionnaire_pool_id");

            // company_id and the create and last-update columns further down are not declared on
            // the class, so they are inherited from SelmelinBaseEntity.
            Map(f => f.company_id).Column("company_id");

            Map(f => f.description).Column("description");

            Map(f => f.comments).Column("comments");

            Map(f => f.question_type).Column("question_type");

            Map(f => f.estimated_completion_seconds).Column("estimated_completion_seconds");

            Map(f => f.mandatory).Column("mandatory");

            Map(f => f.skippable).Column("skippable");

            Map(f => f.order_no).Column("order_no");

            Map(f => f.questionnaire_group_id).Column("questionnaire_group_id");

            Map(f => f.questionnaire_section_id).Column("questionnaire_section_id");

            Map(f => f.weight).Column("weight");

            Map(f => f.points).Column("points");

            Map(f => f.formula).Column("formula");

            Map(f => f.hint).Column("hint");

            Map(f => f.answer).Column("answer");

            Map(f => f.active).Column("active");

            Map(f => f.range_from).Column("range_from"); //Range from value

            Map(f => f.range_to).Column("range_to"); //Range to value

            Map(f => f.range_step).Column("range_step"); //Range step value

            Map(f => f.create_user).Column("create_user");

            Map(f => f.create_date).Column("create_date");

            Map(f => f.create_time).Column("create_time");

            Map(f => f.last_user).Column("last_user");

            Map(f => f.last_update).Column("last_update");

            Map(f => f.last_time).Column("last_time");

            // Choices and the delete list get no column; they only carry child choices and ids to
            // remove along with the question.
            Map(f => f.Choices).Ignore();

            Map(f => f.DetailIdsToDelete).Ignore();

            //Extra params
            Map(f => f.correct_answer).Column("correct_answer");

            Map(f => f.photo_required).Column("photo_required");

            Map(f => f.choices_render_type).Column("choices_render_type");

            Map(f => f.min_required_selections).Column("min_required_selections");

            Map(f => f.max_allowed_selections).Column("max_allowed_selections");

            Map(f => f.other_choice_id).Column("other_choice_id");

            // The other-choice description and flag are ignored too, so neither has a column in
            // the table.
            Map(f => f.other_choice_question_description).Ignore();

            Map(f => f.allow_other_choice).Ignore();

            Map(f => f.extra_hint).Column("extra_hint");

            AutoMap();
        }
    }

    #endregion
}
