/*
 * Supplies the SQL that the Dapper base repository uses to read, count, insert and update
 * ROQuestionnaireQuestionAnswer rows in questionnaire_question_answer. The select and count texts
 * keep {where} and {orderby} placeholders for filtering and ordering text. Insert and update use
 * :name parameters that match the object's property names and return the stored row. Deleting is
 * not supported.
 */
using SynoTo.Data.Dapper;
using SELMELIN.POCOs;
using System;

namespace SELMELIN.Data.Repositories.Classes
{
    public class QuestionnaireQuestionAnswerRepo : DapperRepository<ROQuestionnaireQuestionAnswer>
    {
        public QuestionnaireQuestionAnswerRepo(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {

        }
        /// <summary>
        /// Builds on an existing DapperContext instead of a connection string, so this repository
        /// shares that context.
        /// </summary>
        public QuestionnaireQuestionAnswerRepo(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            get
            {
                return
                    @"SELECT questionnaire_question_answer_id,
								questionnaire_answer_id,
								questionnaire_question_id,
								questionnaire_id,
								store_id,
								person_id,
								answer_type_id,
								answered,
								confirmed,
								comments,
								completion_time,
								is_random_question,
								points,
								create_user,
								create_date,
								last_user,
								last_update,
								company_id
						FROM questionnaire_question_answer {where} {orderby}"
                    ;
            }
        }
        /// <summary>
        /// Counts by the key column under the same {where} filter that selectSql uses.
        /// </summary>
        public override string countSql
        {
            get
            {
                return
                    "SELECT count(questionnaire_question_answer_id) FROM questionnaire_question_answer {where};"
                    ;
            }
        }
        /// <summary>
        /// The key column is left out so the database generates it, and create_date and last_update
        /// come from now() rather than from the object. RETURNING hands back the stored row,
        /// including the new key.
        /// </summary>
        public override string insertSql
        {
            get
            {
                return
                   @"INSERT INTO questionnaire_question_answer( questionnaire_answer_id, questionnaire_question_id, questionnaire_id, store_id, person_id, answer_type_id,
							answered, confirmed, comments, completion_time, is_random_question, points, create_user, create_date, last_user, last_update, company_id)
						VALUES (:questionnaire_answer_id, :questionnaire_question_id, :questionnaire_id, :store_id, :person_id, :answer_type_id,
							:answered,:confirmed, :comments, :completion_time, :is_random_question, :points, :create_user, now(), :last_user, now(), :company_id)
						RETURNING questionnaire_question_answer_id, questionnaire_answer_id, questionnaire_question_id, questionnaire_id, store_id, person_id, answer_type_id, answered, confirmed, comments, completion_time, is_random_question, points, create_user, create_date, last_user, last_update, company_id"
                    ;
            }
        }
        /// <summary>
        /// create_user and create_date are not in the SET list, so they keep their inserted values.
        /// The key is set to the same value the WHERE clause matches, so it does not change, and
        /// last_update is stamped with now().
        /// </summary>
        public override string updateSql
        {
            get
            {
                return
                    @" UPDATE questionnaire_question_answer
							SET questionnaire_question_answer_id=:questionnaire_question_answer_id,
								questionnaire_answer_id=:questionnaire_answer_id,
								questionnaire_question_id=:questionnaire_question_id,
								questionnaire_id=:questionnaire_id,
								store_id=:store_id,
								person_id=:person_id,
								answer_type_id=:answer_type_id,
								answered=:answered,
								confirmed=:confirmed,
								comments=:comments,
								completion_time=:completion_time,
							    is_random_question=:is_random_question,
							    points=:points,
								last_user=:last_user,
								last_update=now(),
							    company_id=:company_id
							WHERE questionnaire_question_answer_id=:questionnaire_question_answer_id
							RETURNING questionnaire_question_answer_id, questionnaire_answer_id, questionnaire_question_id, questionnaire_id, store_id, person_id, answer_type_id, answered, confirmed, comments, completion_time, is_random_question, points, create_user, create_date, last_user, last_update, company_id;"
                    ;
            }
        }

        /// <summary>
        /// Reading deleteSql throws NotSupportedException, so rows cannot be removed through this
        /// repository.
        /// </summary>
        public override string deleteSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }
    }
}
