/*
 * Read-only view of a subquestion row: subquestion_id becomes data_id and description becomes
 * text, both set once by the constructor.
 */
using System.Web;

namespace SELMELIN.POCOs.Mobile.Questionnaires {
    public class Column {
        public Column(QuestionnaireQuestionSubquestion column) {
            data_id = column.subquestion_id;
            text = column.description;
            question_id = column.questionnaire_question_id;
        }

        public int data_id { get; private set; }

        public string text { get; private set; }

        public int question_id { get; private set; }
    }
}
