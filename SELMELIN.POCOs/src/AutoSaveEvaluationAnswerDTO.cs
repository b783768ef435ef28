/*
 * Carries one auto-saved evaluation answer. The two-argument constructor sets only the base value
 * and question-answer ids, leaving is_bool_question false and the nullable answer_selected null.
 */
using SELMELIN.Utilities;
using BTInfra.Data;

namespace SELMELIN.POCOs
{
    public class AutoSaveEvaluationAnswerDTO
    {
        public bool is_bool_question { get; set; }
        public int base_value_id { get; set; }

        public int questionnaire_question_answer_id { get; set; }
        public bool? answer_selected { get; set; }

        public AutoSaveEvaluationAnswerDTO() { }
        public AutoSaveEvaluationAnswerDTO(int bvID, int qqaID)
        {
            base_value_id = bvID;
            questionnaire_question_answer_id = qqaID;
        }
    }
}
