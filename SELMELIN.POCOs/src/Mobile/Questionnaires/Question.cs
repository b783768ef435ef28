using System.Linq;
using System.Web;

namespace SELMELIN.POCOs.Mobile.Questionnaires {
    /// <summary>
    /// Mobile-facing copy of a questionnaire question. Several members are renamed from the entity,
    /// so client field names differ from the table's.
    /// </summary>
    public class Question {
        /// <summary>
        /// A null entity throws NullReferenceException on the first member read. Every value except
        /// other_text is copied straight from the entity, with no checks.
        /// </summary>
        public Question(QuestionnaireQuestion question) {
            data_id = question.questionnaire_question_id;
            description = question.description;
            question_type = question.question_type;
            mandatory = question.mandatory;
            order_no = question.order_no;
            section_id = question.questionnaire_section_id;
            points = question.points;
            hint = question.hint;
            // Range bounds and step are kept as strings and copied unparsed. Anything that
            // compares or steps through them must parse them first.
            range_from = question.range_from;
            range_to = question.range_to;
            range_step = question.range_step;
            is_random_question = question.is_random_question;
            correct_answer = question.correct_answer;
            photo_required = question.photo_required;
            master_list_id = question.master_list_id;
            // second_hint comes from the entity's extra_hint.
            second_hint = question.extra_hint;
            // The render type, not a count, decides single or multi select.
            choice_type = question.choices_render_type;
            // Selection limits are copied as they are. Nothing here checks that min is at most
            // max.
            min_selections = question.min_required_selections;
            max_selections = question.max_allowed_selections;
            other_id = question.other_choice_id;
            // other_text is not read from the entity. It starts as an empty string, not null,
            // until something sets it.
            other_text = string.Empty;
        }

        /// <summary>
        /// This is the PRIMARY KEY of the table
        /// </summary>
        public int data_id { get; set; }

        /// <summary>
        /// The name of the Question
        /// </summary>
        public string description { get; set; }

        /// <summary>
        /// The QuestionType
        /// </summary>
        public int question_type { get; set; }

        /// <summary>
        /// Flag if the Question needs to be answered
        /// </summary>
        public bool mandatory { get; set; }

        /// <summary>
        /// The order number of the Question
        /// </summary>
        public int order_no { get; set; }

        /// <summary>
        /// The QuestionnaireSection that holds the Question
        /// </summary>
        public int section_id { get; set; }

        /// <summary>
        /// The points assigned to this Question
        /// </summary>
        public decimal points { get; set; }

        /// <summary>
        /// The Question hint
        /// </summary>
        public string hint { get; set; }

        /// <summary>
        /// The minimum valid value of this question
        /// </summary>
        public string range_from { get; set; }

        /// <summary>
        /// The maximum valid value of this question
        /// </summary>
        public string range_to { get; set; }

        /// <summary>
        /// The step of the range of this question
        /// </summary>
        public string range_step { get; set; }

        /// <summary>
        /// Flag if the Question is retrieved from random pool
        /// </summary>
        public bool is_random_question { get; set; }

        /// <summary>
        /// Flag if the Question is evaluated
        /// </summary>
        public bool correct_answer { get; set; }

        /// <summary>
        /// Flag if the question requires photos
        /// </summary>
        public bool photo_required { get; set; }

        /// <summary>
        /// The master MasterList belonging to the question if any
        /// </summary>
        public int master_list_id { get; set; }

        /// <summary>
        /// The second hint of the question.
        /// </summary>
        public string second_hint { get; set; }

        /// <summary>
        /// Flag that indicathes whether the multiple choice question is rendered as a radio button (single select), or as a checkbox (multi select)
        /// </summary>
        public int choice_type { get; set; }

        /// <summary>
        /// The minumum required selections of a multiple choice question to be valid
        /// </summary>
        public int min_selections { get; set; }

        /// <summary>
        /// The maximum allowed selections of a multiple choice question to be valid
        /// </summary>
        public int max_selections { get; set; }

        /// <summary>
        /// The id of the other choice, in a multiple choice question
        /// </summary>
        public int other_id { get; set; }

        /// <summary>
        /// The text of the other choice, in a multiple choice question
        /// </summary>
        public string other_text { get; set; }
    }
}
