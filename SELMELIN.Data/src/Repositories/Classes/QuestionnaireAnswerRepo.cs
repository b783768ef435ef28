/*
 * Maps questionnaire_answer rows through the base repository SQL, where deletion only sets
 * is_deleted. It adds helpers that reach related tables. One moves the company_task linked to an
 * answer to a completed status. One fetches the selected values of the previous finished answer
 * for the same questionnaire and store, for comparison. One counts the values stored for a
 * related-question answer. Each helper builds its SQL from integer arguments and runs it directly.
 */
namespace SELMELIN.Data.Repositories.Classes
{
    using Dapper;
    using POCOs;
    using BTInfra.Data.Dapper;
    using System.Collections.Generic;
    using System.Linq;
    

    public class QuestionnaireAnswerRepo : DapperRepository<ROQuestionnaireAnswer>
    {
        
        public QuestionnaireAnswerRepo(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public QuestionnaireAnswerRepo(DapperContext ctx, string keyColumn)
              : base(ctx, keyColumn) { }
        public override string selectSql
        {
            get
            {
                // Rows with is_deleted true are not excluded here, so callers that want only live
                // answers must put an is_deleted condition in their where text.
                return @" SELECT questionnaire_answer_id,
								questionnaire_id,
								company_id,
								store_id,
								person_id,
								rating,
								comments,
								start_date,
								end_date,
								paused,
								stopped,
								create_user,
								create_date,
								create_time,
								last_user,
								last_update,
								last_time,
								finished,
								completion_time,
								total_questions,
								confirmed_questions,
								points,
								require_qr_code,
								date_finished,
								questionnaire_iteration,
								created_by_recurrence,
								created_on_demand,
								exposed_via_url,
								related_entity_code,
								allow_revision,
								revision_for,
								revision_number,
								revised_by,
								origin,
								mobile_status,
								mobile_error_message,
								mobile_id,
								person_aod_aa,
								is_deleted,
								task_id,
								poi_id,
								device_id,
								answer_for_company_task_id
								FROM questionnaire_answer {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(questionnaire_answer_id) FROM questionnaire_answer {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // Every audit column, create_date and last_update included, is taken from the
                // object, so the caller must fill them. RETURNING supplies the generated
                // questionnaire_answer_id.
                return @"INSERT INTO questionnaire_answer(
						questionnaire_id, company_id, store_id,
						person_id, rating, comments, start_date, end_date, paused, stopped,
						create_user, create_date, create_time, last_user, last_update,
						last_time, finished, completion_time, total_questions, confirmed_questions,
						points, require_qr_code, date_finished, questionnaire_iteration,
						created_by_recurrence, created_on_demand, exposed_via_url, related_entity_code,
						allow_revision, revision_for, revision_number, revised_by, origin,
						mobile_status, mobile_error_message, mobile_id, person_aod_aa,
						is_deleted, task_id, poi_id, device_id, answer_for_company_task_id)
			VALUES (:questionnaire_id, :company_id, :store_id,
						:person_id, :rating, :comments, :start_date, :end_date, :paused, :stopped,
						:create_user,:create_date , :create_time , :last_user, :last_update,
						:last_time, :finished, :completion_time, :total_questions, :confirmed_questions,
						:points, :require_qr_code, :date_finished, :questionnaire_iteration,
						:created_by_recurrence, :created_on_demand, :exposed_via_url, :related_entity_code,
						:allow_revision, :revision_for, :revision_number, :revised_by, :origin,
						:mobile_status, :mobile_error_message, :mobile_id, :person_aod_aa,
						:is_deleted, :task_id, :poi_id, :device_id, :answer_for_company_task_id)
			RETURNING questionnaire_answer_id, questionnaire_id, company_id, store_id,
						person_id, rating, comments, start_date, end_date, paused, stopped,
						create_user, create_date, create_time, last_user, last_update,
						last_time, finished, completion_time, total_questions, confirmed_questions,
						points, require_qr_code, date_finished, questionnaire_iteration,
						created_by_recurrence, created_on_demand, exposed_via_url, related_entity_code,
						allow_revision, revision_for, revision_number, revised_by, origin,
						mobile_status, mobile_error_message, mobile_id, person_aod_aa,
						is_deleted, task_id, poi_id, device_id, answer_for_company_task_id;						";
            }
        }

        public override string updateSql
        {
            get
            {
                // create_user, create_date and create_time are not in the SET list and keep their
                // inserted values. last_update and last_time are set to now() whatever the object
                // holds.
                return @"UPDATE questionnaire_answer
						SET questionnaire_id=:questionnaire_id,
							company_id=:company_id,
							store_id=:store_id,
							person_id=:person_id,
							rating=:rating,
							comments=:comments,
							start_date=:start_date,
							end_date=:end_date,
							paused=:paused,
							stopped=:stopped,
							last_user=:last_user,
							last_update= now(),
							last_time= now(),
							finished=:finished,
							completion_time=:completion_time,
							total_questions=:total_questions,
							confirmed_questions=:confirmed_questions,
							points=:points,
							require_qr_code=:require_qr_code,
							date_finished=:date_finished,
							questionnaire_iteration=:questionnaire_iteration,
							created_by_recurrence=:created_by_recurrence,
							created_on_demand=:created_on_demand,
							exposed_via_url=:exposed_via_url,
							related_entity_code=:related_entity_code,
							allow_revision=:allow_revision,
							revision_for=:revision_for,
							revision_number=:revision_number,
							revised_by=:revised_by,
							origin=:origin,
							mobile_status=:mobile_status,
							mobile_error_message=:mobile_error_message,
							mobile_id=:mobile_id,
							person_aod_aa=:person_aod_aa,
							is_deleted=:is_deleted,
							task_id=:task_id,
							poi_id=:poi_id,
							device_id=:device_id,
							answer_for_company_task_id=:answer_for_company_task_id
						 WHERE questionnaire_answer_id=:questionnaire_answer_id;";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Delete is a soft delete: the row stays in the table and only is_deleted becomes
                // true.
                return @" UPDATE questionnaire_answer SET is_deleted=true WHERE questionnaire_answer_id = :questionnaire_answer_id;";
            }
        }

        public bool UpdateCompanyTaskStatusFromAnswerCompletion(int questAnswerID)
        {
            // Finds the task through the answer's answer_for_company_task_id and sets
            // completion_number to 100. status becomes 60 when requires_review is true, otherwise
            // 70. If the answer has no linked task or does not exist, the subquery is NULL and no
            // row changes. The method returns true whenever the query runs; a database error
            // propagates.
            string query = string.Format(@"UPDATE company_task
											SET status = CASE WHEN requires_review THEN {1} ELSE {2} END,
												completion_number = 100
											WHERE task_id= (select answer_for_company_task_id
															from questionnaire_answer
															where questionnaire_answer_id={0});",
                            questAnswerID, 60, 70);
            base.ExecuteQuery(query);
            return true;
        }

        public List<int> GetAnswerValuesForComparison(int questAnswerID)
        {
            // Traced for answer A: helper reads A's questionnaire_id, store_id and date_finished.
            // The middle query picks the latest finished answer for that questionnaire and store
            // whose date_finished is earlier than A's, or earlier than now() when A is unfinished.
            // The outer query returns that answer's selected base_value_id values, skipping 0.
            // With no earlier answer the subquery is NULL and the list is empty.
            string query = string.Format(@"
				SELECT base_value_id
				FROM questionnaire_question_answer_value
				WHERE questionnaire_question_answer_id IN (
					SELECT questionnaire_question_answer_id
					FROM questionnaire_question_answer
					WHERE questionnaire_answer_id = (
						WITH helper AS ( SELECT questionnaire_id, store_id, date_finished FROM questionnaire_answer WHERE questionnaire_answer_id = {0} LIMIT 1 )
						SELECT questionnaire_answer_id
						FROM questionnaire_answer
						WHERE questionnaire_id = ( SELECT questionnaire_id FROM helper) AND store_id = ( SELECT store_id FROM helper )
							AND date_finished IS NOT NULL AND date_finished < ( SELECT COALESCE(date_finished,now()) FROM helper )  ORDER BY date_finished DESC LIMIT 1
					)
				) AND answer_selected=true AND base_value_id <> 0;"
            , questAnswerID);

            return base.QueryContext<int>(query).ToList();
        }
        
        public int GetRelationAnswerAnswerValuesCount(int questRelationAnswerID)
        {
            string query = string.Format(@"select count(answer_detail_id) 
											from questionnaire_related_question_answer_value 
											where questionnaire_relation_answer_id = {0};",
                            questRelationAnswerID);
            // count always yields exactly one row, so First does not throw and an unknown id gives
            // 0.
            return base.QueryContext<int>(query).First();
        }

        public bool UpdateEvaluationUserRelation(UpdateEvaluationUserRelationDTO data, int personID, int companyID)
        {
            return true;
        }
    }
}
