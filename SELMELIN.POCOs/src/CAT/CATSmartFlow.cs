/*
 * Declares plain value holders. One bundles a current condition with a question and its list of
 * choices. The other records the current and default level, the latest answer's status, points and
 * score, counters, elapsed time and library scope; no type here computes anything.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs.CAT
{
    class CATSmartFlow
    {
    }

    public class CurrentConditionAndAnswareModel
    {
        public CATSmartFlowCurrentCondition catSmartFlowCurrentCondition { get; set; }                  // CAT Smart flow current condition 
        public List<CATQuestionChoicesDto> catQuestionChoicesDtoList { get; set; }        // CAT question choices list
        /// <summary>
        /// After the parameterless constructor all three properties are null, so readers must check
        /// each one before use.
        /// </summary>
        public CATQuestionDto catQuestionDto { get; set; }

        public CurrentConditionAndAnswareModel() { }
    }
    public class CATSmartFlowCurrentCondition
    {
        public int cat_answer_id { get; set; }
        public int cat_setting_id { get; set; }
        public int current_level { get; set; }
        public int default_level { get; set; }
        public string current_answer_status { get; set; }
        /// <summary>
        /// Points and score are decimal rather than int like the counters below, so fractional
        /// values are kept exactly.
        /// </summary>
        public decimal current_answer_points { get; set; }
        public decimal current_answer_score { get; set; }
        public int number_of_correct_answers { get; set; }
        public int number_of_wrong_answers { get; set; }
        public int number_of_questions_answered { get; set; }
        public int time_elapsed { get; set; }
        public int total_questions { get; set; }
        public bool is_entire_library { get; set; }
        public int cat_question_add_library_id { get; set; }

        public CATSmartFlowCurrentCondition() { }
    }
}
