/*
 * Copies a relation choice row into the mobile shape; question_id links the choice to the
 * RQuestion whose data_id equals the same questionnaire_relationship_id.
 */
namespace SELMELIN.POCOs.Mobile.Questionnaires
{
    public class RChoice
    {
        public RChoice(QuestionnaireRelationChoice choice)
        {
            data_id = choice.questionnaire_relationship_choice_id;
            question_id = choice.questionnaire_relationship_id;
            description = choice.description;
        }
        public int data_id { get; set; }
        public int question_id { get; set; }
        public string description { get; set; }
    }
}
