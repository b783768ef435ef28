/*
 * Payload for answers sent from a mobile client. It names one questionnaire and team and a Guid
 * for the submission, and holds per-question answers. Each value kind (texts, numbers, dates,
 * choices, a nullable bool) has its own list, plus comments and attachment strings.
 */
using System;
using System.Collections.Generic;
using SELMELIN.Utilities;
using BTInfra.Data;

namespace SELMELIN.POCOs
{
    public class MobileEvaluationAnswerDTO
    {
        public int questionnaire_id { get; set; }
        public int team_id { get; set; }
        public Guid mobile_answer_id { get; set; }
        public List<MobileEvaluationAnswersDTO> answers { get; set; }
    }

    public class MobileEvaluationAnswersDTO
    {
        public int questionnaire_question_id { get; set; }
        public List<string> texts { get; set; }
        public List<int> numbers { get; set; }
        public List<DateTime> dates { get; set; }
        public List<int> choices { get; set; }
        public bool? boolAnswer { get; set; }
        public string comments { get; set; }
        public List<string> attachments { get; set; }
    }
}
