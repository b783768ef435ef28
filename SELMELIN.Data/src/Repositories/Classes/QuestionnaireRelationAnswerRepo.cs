/*
 * Supplies the SQL that the Dapper base repository uses to read, count, insert and update
 * ROQuestionnaireRelationAnswer rows. These rows are stored in the table
 * questionnaire_related_question_answer, keyed by questionnaire_relation_answer_id. Select and
 * count carry {where} and {orderby} placeholders, while insert and update bind :name parameters to
 * the object's properties and return the stored row. Deleting is not supported.
 */
using SynoTo.Data.Dapper;
using SELMELIN.POCOs;
using System;

namespace SELMELIN.Data.Repositories.Classes
{
    public class QuestionnaireRelationAnswerRepo : DapperRepository<ROQuestionnaireRelationAnswer>
    {
        public QuestionnaireRelationAnswerRepo(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {

        }
        /// <summary>
        /// Uses an existing DapperContext instead of building one from a connection string.
        /// </summary>
        public QuestionnaireRelationAnswerRepo(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            get
            {
                return
                    @"SELECT questionnaire_relation_answer_id, questionnaire_answer_id, questionnaire_relation_id, questionnaire_id, store_id, person_id,
								answer_type_id, answered, confirmed, create_user, create_date, last_user, last_update, company_id
						FROM questionnaire_related_question_answer {where} {orderby}"
                    ;
            }
        }
        public override string countSql
        {
            get
            {
                return
                    "SELECT count(questionnaire_relation_answer_id) FROM questionnaire_related_question_answer {where};"
                    ;
            }
        }
        /// <summary>
        /// The key is omitted so the database assigns it, both timestamps come from now(), and
        /// RETURNING gives back the full row with the new key.
        /// </summary>
        public override string insertSql
        {
            get
            {
                return
                    @" INSERT INTO questionnaire_related_question_answer( questionnaire_answer_id, questionnaire_relation_id,
							questionnaire_id, store_id, person_id, answer_type_id, answered, confirmed, create_user, create_date, last_user, last_update, company_id)
						VALUES (:questionnaire_answer_id, :questionnaire_relation_id, :questionnaire_id, :store_id, :person_id, :answer_type_id, :answered, :confirmed, :create_user, now(), :last_user, now(), :company_id)
						RETURNING questionnaire_relation_answer_id, questionnaire_answer_id, questionnaire_relation_id, questionnaire_id, store_id, person_id, answer_type_id, answered, confirmed, create_user, create_date, last_user, last_update, company_id;"
                    ;
            }
        }
        /// <summary>
        /// Only the matched row's data columns change: the key appears only in WHERE, create_user
        /// and create_date stay as inserted, and last_update is reset to now().
        /// </summary>
        public override string updateSql
        {
            get
            {
                return
                    @" UPDATE questionnaire_related_question_answer
						SET questionnaire_answer_id=:questionnaire_answer_id,
						    questionnaire_relation_id=:questionnaire_relation_id,
							questionnaire_id=:questionnaire_id,
							store_id=:store_id,
						    person_id=:person_id,
							answer_type_id=:answer_type_id,
							answered=:answered,
							confirmed=:confirmed,
							last_user=:last_user,
							last_update=now(),
							company_id=:company_id
						WHERE questionnaire_relation_answer_id=:questionnaire_relation_answer_id
						RETURNING questionnaire_relation_answer_id, questionnaire_answer_id, questionnaire_relation_id, questionnaire_id, store_id, person_id,
								answer_type_id, answered, confirmed, create_user, create_date, last_user, last_update, company_id;"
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
