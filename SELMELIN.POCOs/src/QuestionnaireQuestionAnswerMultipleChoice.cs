using System.Linq;
using Binarytree.Data.Mapping;
using System.Data;
using SELMELIN.POCOs.Knockout;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// This class is used to hold one answer SELECTION.
    /// </summary>
    public class QuestionnaireQuestionAnswerMultipleChoice
    {
        /// <summary>
        /// Gets or sets the questionnaire_question_answer_id.
        /// </summary>
        /// <value>
        /// The questionnaire_question_answer_id.
        /// </value>
        public int questionnaire_question_answer_id { get; set; }

        /// <summary>
        /// Gets or sets the questionnaire_question_choice_id.
        /// </summary>
        /// <value>
        /// The questionnaire_question_choice_id.
        /// </value>
        public int questionnaire_question_choice_id { get; set; }
    }

    /// <summary>
    /// Mapping for questionnaire_question_answer_multiple_choice
    /// </summary>
    public class QuestionnaireQuestionAnswerMultipleChoiceMap : EntityMap<QuestionnaireQuestionAnswerMultipleChoice>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QuestionnaireQuestionAnswerMultipleChoiceMap"/> class.
        /// </summary>
        public QuestionnaireQuestionAnswerMultipleChoiceMap()
        {
            // declare our table name for this entity
            EntityName = "questionnaire_question_answer_multiple_choice";

            // declare our properties and the corresponding column they are mapped to
            Map(f => f.questionnaire_question_answer_id).Column("questionnaire_question_answer_id").Key().OrderBy();
            // The key is composite: one row per answer and selected choice. Neither part is
            // ReadOnly, so both ids must be supplied by the caller, and saving the same pair twice
            // collides on the key.
            Map(f => f.questionnaire_question_choice_id).Column("questionnaire_question_choice_id").Key().OrderBy();
            AutoMap();
        }
    }
}
