/*
 * Copies a relation question row into the mobile shape, keeping its type, order, mandatory flag,
 * hint, range and master list link. data_id is the questionnaire_relationship_id that
 * RChoice.question_id holds and that RAnswer.save queries with its question_id.
 */
namespace SELMELIN.POCOs.Mobile.Questionnaires
{
    public class RQuestion
    {
        public RQuestion(QuestionnaireRelation question)
        {
            data_id = question.questionnaire_relationship_id;
            description = question.description;
            question_type = question.question_type;
            questionnaire_id = question.questionnaire_id;
            mandatory = question.mandatory;
            order_no = question.order_no;
            hint = question.hint;
            range_from = question.range_from;
            range_to = question.range_to;
            range_step = question.range_step;
            master_list_id = question.master_list_id;
        }
        public int data_id { get; set; }
        public string description { get; set; }
        public int question_type { get; set; }
        public int questionnaire_id { get; set; }
        public bool mandatory { get; set; }
        public int order_no { get; set; }
        public string hint { get; set; }
        public string range_from { get; set; }
        public string range_to { get; set; }
        public string range_step { get; set; }
        /// <summary>
        /// Non-zero marks a question backed by a master list; RAnswer.save tests the same column on
        /// the stored row.
        /// </summary>
        public int master_list_id { get; set; }
    }
}
