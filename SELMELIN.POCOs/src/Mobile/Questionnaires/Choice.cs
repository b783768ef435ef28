using System.Web;

namespace SELMELIN.POCOs.Mobile.Questionnaires {
    /// <summary>
    /// Mobile-facing copy of a questionnaire choice. The table's primary key is exposed as data_id.
    /// A null entity throws NullReferenceException on the first member read.
    /// </summary>
    public class Choice {
        public Choice(QuestionnaireQuestionChoice choice) {
            data_id = choice.questionnaire_question_choice_id;
            question_id = choice.questionnaire_question_id;
            description = choice.description;
            score = choice.score;
        }

        /// <summary>
        /// This is the PRIMARY KEY of the table
        /// </summary>
        public int data_id { get; set; }

        /// <summary>
        /// The QuestionnaireQuestion
        /// </summary>
        public int question_id { get; set; }

        /// <summary>
        /// The description of the choice
        /// </summary>
        public string description { get; set; }

        /// <summary>
        /// The score of the choice
        /// </summary>
        public decimal score { get; set; }
    }
}
