/*
 * Result of submitting evaluation answers. The convenience constructor fills success, score and
 * error (an empty string by default) but leaves questionnaire_id and mobile_answer_id unset, so
 * callers assign those separately.
 */
using SELMELIN.Utilities;
using BTInfra.Data;

namespace SELMELIN.POCOs
{
    public class EvaluationAnswerSubmitResponse
    {
        public int questionnaire_id { get; set; }
        public bool success { get; set; }
        public decimal score { get; set; }
        public string error { get; set; }
        public string mobile_answer_id { get; set; }

        public EvaluationAnswerSubmitResponse() { }
        public EvaluationAnswerSubmitResponse(bool success, decimal score, string error = "")
        {
            this.success = success;
            this.score = score;
            this.error = error;
        }
    }
}
