/*
 * Maps QuestionnaireEventLog to the questionnaire_log table, naming every column explicitly, with
 * questionnaire_log_id as the key flagged ReadOnly for batch commands.
 */
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs
{
	/// <summary>
	/// Questionnaire Event Log Data Map
	/// </summary>
	public class QuestionnaireEventLogMap : EntityMap<QuestionnaireEventLog> {
		public QuestionnaireEventLogMap() {
			EntityName = "questionnaire_log";
			Map(f => f.questionnaire_log_id).Column("questionnaire_log_id").Key().ReadOnly(dbCommandType.Batch, null);
			Map(f => f.log_type).Column("log_type");
			Map(f => f.questionnaire_answer_id).Column("questionnaire_answer_id");
			Map(f => f.event_timestamp).Column("event_timestamp");
			Map(f => f.person_id).Column("person_id");
			Map(f => f.company_id).Column("company_id");
			// data is a plain string column; its content is whatever the code that writes the log
			// entry puts there.
			Map(f => f.data).Column("data");
			AutoMap();
		}
	}
}
