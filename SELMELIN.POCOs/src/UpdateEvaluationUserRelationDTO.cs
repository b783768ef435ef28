/*
 * Pairs a base_value_id with a questionnaire_relation_answer_id, with no logic.
 */
namespace SELMELIN.POCOs
{
    public class UpdateEvaluationUserRelationDTO
    {
        public int base_value_id { get; set; }
        public int questionnaire_relation_answer_id { get; set; }
    }
}
