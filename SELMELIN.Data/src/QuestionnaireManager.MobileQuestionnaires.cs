/*
 * Serves the mobile client's questionnaire work through SQL text run against PostgreSQL:
 * submitting an evaluation answer, listing questionnaires targeted at a person, assembling a full
 * questionnaire and mapping a mobile GUID to an answer id. Submitting runs a fixed chain of
 * updates on one connection, where each statement relies on the rows left by the one before, then
 * reads back the evaluation score. The read methods log errors and return null, while the submit
 * method logs and returns a failure response.
 */
using Binarytree.Data;
using Npgsql;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using System;
using System.Collections.Generic;
using System.Linq;
namespace SELMELIN.Data
{
	public partial class QuestionnaireManager
	{
		/// <summary>
		/// Replaces the previous selections for one questionnaire answer with data.selectedChoices
		/// and recomputes the header totals. On success it returns true with the score scaled by
		/// 100. Any error in the updates is logged and gives false with score 0.
		/// </summary>
		public EvaluationAnswerSubmitResponse SubmitMobileEvaluationAnswer(MobileEvaluationQuestionnaireAnswer data, int personID, int companyID)
		{
			try
			{
				// A list such as [3, 7] becomes "3,7". An empty list becomes "", which later skips
				// the selecting update.
				string selectedChoices = string.Join<int>(",", data.selectedChoices);

				// Clears every value of this answer first, so a resubmission replaces the earlier
				// choices instead of adding to them.
				string query_deselect_questions = string.Format(@"
										UPDATE questionnaire_question_answer_value
										SET answer_selected=false, last_update=now(), last_user={1}
										WHERE questionnaire_question_answer_id in (
											SELECT questionnaire_question_answer_id
											FROM questionnaire_question_answer
											WHERE questionnaire_answer_id = {0});",
										data.questionnaire_answer_id, personID);
				// Only values whose base_value_id is in the joined list are marked. An empty list
				// would produce "in ()", which is not valid SQL, so this statement is guarded
				// below.
				string query_select_questions_value = string.Format(@"
										UPDATE questionnaire_question_answer_value
										SET answer_selected=true, last_update=now(), last_user={1}
										WHERE  questionnaire_question_answer_id in ( select questionnaire_question_answer_id from questionnaire_question_answer where questionnaire_answer_id = {0})
										AND base_value_id in ({2}); ",
										data.questionnaire_answer_id, personID, selectedChoices);
				// A question counts as answered and confirmed when any of its values is selected
				// or holds a boolean answer. It must run after the selection updates to see their
				// results.
				string query_select_questions = string.Format(@"
												UPDATE questionnaire_question_answer
												SET answered=true,
												    confirmed=true,
												    last_update=now(),
												    last_user={1}
												WHERE questionnaire_question_answer_id IN (
												SELECT questionnaire_question_answer_id
												FROM questionnaire_question_answer_value
												WHERE  questionnaire_question_answer_id IN ( SELECT questionnaire_question_answer_id FROM questionnaire_question_answer WHERE questionnaire_answer_id = {0})
												AND ( answer_selected=true OR answer_boolean is not null ));",
										data.questionnaire_answer_id, personID);


				// A null comment would make the Replace call below throw, so it becomes an empty
				// string.
				if (string.IsNullOrEmpty(data.answer_comments))
					data.answer_comments = "";
				// The finished flag compares the confirmed count with the total count. For
				// example, 8 confirmed out of 10 questions gives false. Single quotes are doubled
				// so the comment fits inside the SQL string literal.
				string query_update_header = string.Format(@"
													UPDATE questionnaire_answer
													SET comments = '{1}',
														last_update = now(),
													confirmed_questions = ( SELECT count(*) FROM questionnaire_question_answer WHERE questionnaire_answer_id = {0} AND confirmed=true ),
													finished = ((SELECT count(*) FROM questionnaire_question_answer WHERE questionnaire_answer_id = {0} AND confirmed=true) = (SELECT count(*) FROM questionnaire_question_answer WHERE questionnaire_answer_id = {0}))
													WHERE questionnaire_answer_id = {0};", 
					data.questionnaire_answer_id, data.answer_comments.Replace("'", "''"));

				// The order matters. Deselecting comes before selecting, selecting before
				// confirming, and confirming before the header recount, because each step reads
				// what the previous one wrote.
				using (var execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					execute.NonQuery(query_deselect_questions);// Removing values from previous submit
					if (!string.IsNullOrEmpty(selectedChoices))
						execute.NonQuery(query_select_questions_value);
					execute.NonQuery(query_select_questions);
					execute.NonQuery(query_update_header);

					// Runs after the header update so it reads the new finished flag. An
					// unfinished answer gets its date_finished cleared.
					execute.NonQuery(string.Format(@" UPDATE questionnaire_answer
													SET date_finished = CASE WHEN finished THEN now() ELSE null END
													WHERE questionnaire_answer_id = {0};", data.questionnaire_answer_id));

					// Log entries already marked SENT are relabelled EDITED, since the answer
					// changed after sending.
					execute.NonQuery(string.Format(@" UPDATE questionnaire_answer_report_custom_sent_log
													SET action='EDITED'
													WHERE questionnaire_answer_id = {0} AND action = 'SENT';", data.questionnaire_answer_id));
				}

				// A failure while scoring is swallowed, so the submit still reports success with a
				// score of 0. A score of 0.75 is returned as 75.
				decimal evalScore = 0;
				try { evalScore = (GetQuestionnaireAnswerEvaluationPoints(data.questionnaire_answer_id)) * 100; }
				catch { }

				return new EvaluationAnswerSubmitResponse(true, evalScore, "");
			}
			catch (Exception ex)
			{
				ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:SubmitEvaluationAnswer", string.Empty);
				return new EvaluationAnswerSubmitResponse(false, 0, "");
			}
		}

		#region Mobile Methods

		/// <summary>
		/// Lists questionnaires of the company that are available on demand, have status 40 and are
		/// targeted at the person. Each row carries answer id 0 and finished false. It returns null
		/// on error.
		/// </summary>
		public List<AvailableQuestionnaireInfo> GetAvailableQuestionnairesHeaders(int personID, int companyID)
		{
			try
			{
				string query = string.Format(@"	SELECT *
        							FROM (
        							    SELECT q.questionnaire_id,q.title,q.available_on_demand,q.start_date,q.end_date,0 questionnaire_answer_id, false as finished
        							    FROM questionnaire q
        							    WHERE q.company_id = {1} AND q.available_on_demand=true AND q.status = 40 AND  q.questionnaire_id in (
													    SELECT questionnaire_id FROM mobile_user_targeted_questionnaires WHERE person_id = {0}
												    )
        							) y ORDER BY 1;", personID, companyID);

				using (var execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					return execute.Query<AvailableQuestionnaireInfo>(query);
				}
			}
			catch (Exception ex)
			{
				ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetAvailableQuestionnaires", string.Empty);
				return null;
			}
		}


		/// <summary>
		/// Same query as the unfiltered listing, narrowed to questionnaire Id. It logs under the
		/// same method label.
		/// </summary>
		public List<AvailableQuestionnaireInfo> GetAvailableQuestionnairesHeadersById(int personID, int companyID, int Id)
		{
			try
			{
				string query = string.Format(@"	SELECT *
        							FROM (
        							    SELECT q.questionnaire_id,q.title,q.available_on_demand,q.start_date,q.end_date,0 questionnaire_answer_id, false as finished
        							    FROM questionnaire q
        							    WHERE q.company_id = {1} AND q.available_on_demand=true AND q.status = 40 AND q.questionnaire_id ={2} AND  q.questionnaire_id in (
													    SELECT questionnaire_id FROM mobile_user_targeted_questionnaires WHERE person_id = {0}
												    )
        							) y ORDER BY 1;", personID, companyID, Id);

				using (var execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					return execute.Query<AvailableQuestionnaireInfo>(query);
				}
			}
			catch (Exception ex)
			{
				ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetAvailableQuestionnaires", string.Empty);
				return null;
			}
		}

        /// <summary>
        /// Builds the DTO from separate header, section, question, group, relation and point-rule
        /// reads. An exception from any of them yields null instead of a partly filled object.
        /// </summary>
        public FullQuestionnaireDTO GetAvailableQuestionnaireMobileData(int questionnaireID, int companyID)
        {
            try
            {
                FullQuestionnaireDTO finalObject = new FullQuestionnaireDTO();

                finalObject.Header = GetQuestionnaireHeader(questionnaireID, "");

                finalObject.Sections = GetQuestionnaireSections(questionnaireID);
                finalObject.Questions = GetQuestionnaireQuestions(questionnaireID, true);
                finalObject.QuestionGroups = GetQuestionnaireQuestionGroups(questionnaireID);
                finalObject.Relations = GetQuestionnaireRelations(questionnaireID);

                finalObject.PointRules = GetQuestionnairePointSystemRules(questionnaireID);

                return finalObject;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetFullQuestionnaire", string.Empty);
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Returns the first answer id stored for the mobile GUID. With no try/catch here,
        /// exceptions reach the caller.
        /// </summary>
        public int GetQuestionnaireAnswerIDFromMobileID(Guid mobile_id)
        {
            string query = string.Format(@" select questionnaire_answer_id
											from questionnaire_answer
											where mobile_id = '{0}' limit 1;", mobile_id);

            using (var execute = new SQLExecuteTrans(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
            {
                return execute.ExecuteScalarNE<int>(query);
            }
        }
    }
}
