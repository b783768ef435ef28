/*
 * Mobile variant of the evaluation answer: besides the selected choice ids and the overall
 * comment, it carries a list of comments, each keyed by a question answer id.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs
{
    public class MobileEvaluationQuestionnaireAnswer
    {
        public int questionnaire_answer_id { get; set; }
        public List<int> selectedChoices { get; set; }
        public List<QuestionComment> Comments { get; set; }
        public string answer_comments { get; set; }
    }

    public class QuestionComment
    {
        public int questionnaire_question_answer_id { get; set; }
        public string comment { get; set; }
    }
}
