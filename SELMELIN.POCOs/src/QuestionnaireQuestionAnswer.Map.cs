/*
 * Maps QuestionnaireQuestionAnswer to questionnaire_question_answer. It names each stored column
 * and excludes the collections and helper values the class carries for editing and scoring.
 */
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs
{
	/// <summary>
	/// Questionnaire Question Answer Data Map
	/// </summary>
	public class QuestionnaireQuestionAnswerMap : EntityMap<QuestionnaireQuestionAnswer> {
		public QuestionnaireQuestionAnswerMap() {
			EntityName = "questionnaire_question_answer";
			// The key is flagged ReadOnly for batch commands, as in the other questionnaire and
			// master list maps.
			Map(f => f.questionnaire_question_answer_id).Column("questionnaire_question_answer_id").Key().ReadOnly(dbCommandType.Batch, null);
			Map(f => f.questionnaire_answer_id).Column("questionnaire_answer_id");
			Map(f => f.questionnaire_question_id).Column("questionnaire_question_id");
			Map(f => f.questionnaire_id).Column("questionnaire_id");
			Map(f => f.store_id).Column("store_id");
			Map(f => f.person_id).Column("person_id");
			Map(f => f.answer_type_id).Column("answer_type_id");
			// answered is a stored column, so the value UpdateStatus sets is kept with the row.
			Map(f => f.answered).Column("answered");
			Map(f => f.confirmed).Column("confirmed");
			Map(f => f.comments).Column("comments");
			Map(f => f.completion_time).Column("completion_time");
			Map(f => f.is_random_question).Column("is_random_question");
			// points is stored, holding the value CalculateAnswerPoints computes.
			Map(f => f.points).Column("points");
			Map(f => f.create_user).Column("create_user");
			Map(f => f.create_date).Column("create_date");
			Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.no_confirm_submission).Column("no_confirm_submission");
            Map(f => f.confirm_submission).Column("confirm_submission");
            // From here on the properties are ignored and mapped to no column. Details,
            // Attachments and the two delete-id lists are child data or edit instructions;
            // AttachmentCount, photo_uploaded, validated, IsValid, answer_number and
            // section_number are display or check values.
            Map(f => f.AttachmentCount).Ignore();
            Map(f => f.Details).Ignore();
            Map(f => f.Attachments).Ignore();
            Map(f => f.photo_uploaded).Ignore();
            Map(f => f.AttachmentIdsToDelete).Ignore();
            Map(f => f.validated).Ignore();
            Map(f => f.answer_number).Ignore();
            Map(f => f.section_number).Ignore();
            Map(f => f.IsValid).Ignore();
            Map(f => f.DetailIDsToDelete).Ignore();
			AutoMap();
		}
	}
}
