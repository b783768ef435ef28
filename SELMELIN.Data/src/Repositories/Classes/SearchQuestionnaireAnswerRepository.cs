/*
 * Runs a paged, read-only search of questionnaire answers. selectSql keeps one row per answer from
 * search_questionnaire_answers, pages those rows, and adds each answer's summed question points
 * and its share of the questionnaire's points. countSql applies the same {where} filter without
 * paging, so callers can pair a total with a page. The write templates throw when read, so only
 * the select and count paths work.
 */
namespace SELMELIN.Data.Repositories.Classes
{
    using BTInfra.Data.Dapper;
    using POCOs;


    /// <summary>
    /// Read-only search over the search_questionnaire_answers source. Insert, update and delete
    /// templates throw NotSupportedException.
    /// </summary>
    public class SearchQuestionnaireAnswerRepository : DapperRepository<SearchQuestionnaireAnswer>
    {        
        /// <summary>
        /// Builds its own connection from a connection string and provider name; keyColumn is
        /// handed to the base unchanged.
        /// </summary>
        public SearchQuestionnaireAnswerRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        /// <summary>
        /// Reuses a DapperContext built elsewhere instead of opening a new connection from a
        /// string.
        /// </summary>
        public SearchQuestionnaireAnswerRepository(DapperContext ctx, string keyColumn)
              : base(ctx, keyColumn) { }

        /// <summary>
        /// Paging happens inside the answer CTE, before the joins. The inner JOINs then drop any
        /// answer that has no questionnaire_question_answer rows or no questionnaire row, so a page
        /// can hold fewer rows than page_limit. totalpoints sums the per-question points, while
        /// tot_points compares answer.points with the questionnaire's points. For example, 60 of 60
        /// gives 1, times 100 is 100, and rounding to two places and the casts yield the text
        /// "100". NULLIF turns a zero questionnaire total into NULL, so tot_points is NULL instead
        /// of a division error.
        /// </summary>
        public override string selectSql
        {
            get
            {
                // The same {where} text is substituted twice, in the inner and the outer query.
                // The filter must therefore only use columns that exist in both the source and the
                // derived table t.
                return @"
                        WITH answer AS(
                                SELECT DISTINCT ON (questionnaire_answer_id)
                             questionnaire_answer_id,questionnaire_id,company_id,store_id,person_id,rating,comments,start_date,end_date,paused,stopped,create_user,create_date,create_time,
                             last_user,last_update,last_time,finished,completion_time,total_questions,confirmed_questions,store_descr,person_descr,points,user_first_name,user_last_name,
                             user_employee_code,date_finished,questionnaire_iteration,created_by_recurrence,revision_number,revision_for,allow_revision,revised_by,is_deleted,
                             mandatory,iteration,related_entity_code,related_entity_title,related_entity_description,task_id,answer,poi_id,poi_description,store_code
                           FROM 
                        (
                        
                        SELECT DISTINCT ON (questionnaire_answer_id)
                                                    questionnaire_answer_id,questionnaire_id,company_id,store_id,person_id,rating,comments,start_date,end_date,paused,stopped,create_user,create_date,create_time,
                                                    last_user,last_update,last_time,finished,completion_time,total_questions,confirmed_questions,store_descr,person_descr,points,user_first_name,user_last_name,
                                                    user_employee_code,date_finished,questionnaire_iteration,created_by_recurrence,revision_number,revision_for,allow_revision,revised_by,is_deleted,
                                                    mandatory,iteration,related_entity_code,related_entity_title,related_entity_description,task_id,answer,poi_id,poi_description,store_code
                                                FROM 
                                                        search_questionnaire_answers
                                                 {where}
                        )t
                                         {where} {page_limit} {page_offset} 
                        
                        ), answer_points AS(
                                SELECT sum(a.points) AS totalpoints,
                                a.questionnaire_answer_id
                                FROM questionnaire_question_answer a
                                where a.questionnaire_answer_id IN(select questionnaire_answer_id from answer)
                                GROUP BY a.questionnaire_answer_id
                        )
                        SELECT
                          answer.questionnaire_answer_id,answer.questionnaire_id,answer.company_id,answer.store_id,answer.person_id,answer.rating,answer.comments,answer.start_date,answer.end_date,answer.paused,answer.stopped,answer.create_user,answer.create_date,answer.create_time,answer.
                          last_user,answer.last_update,answer.last_time,answer.finished,answer.completion_time,answer.total_questions,answer.confirmed_questions,answer.store_descr,answer.person_descr,answer.points,answer.user_first_name,answer.user_last_name,answer.
                          user_employee_code,answer.date_finished,answer.questionnaire_iteration,answer.created_by_recurrence,answer.revision_number,answer.revision_for,answer.allow_revision,answer.revised_by,answer.is_deleted,answer.
                          mandatory,answer.iteration,answer.related_entity_code,answer.related_entity_title,answer.related_entity_description,answer.task_id,answer.answer,answer.poi_id,answer.poi_description,
                          answer_points.totalpoints, (round((answer.points/NULLIF(q.points, 0))*100, 2)::float)::text  as tot_points,
                        answer.store_code
                        FROM answer
                        JOIN answer_points ON answer_points.questionnaire_answer_id = answer.questionnaire_answer_id
                        join questionnaire q on q.questionnaire_id=answer.questionnaire_id
                        ORDER BY questionnaire_answer_id

                    ; ";
            }
        }

        /// <summary>
        /// Counts distinct answers with the same filter as selectSql, ignoring paging and the
        /// points join.
        /// </summary>
        public override string countSql
        {
            // The count has no outer filter on t and no joins. It can therefore include answers
            // that selectSql leaves out because they have no question rows or no questionnaire
            // row.
            get
            {
                // The inner DISTINCT ON collapses duplicate source rows for one answer id, so each
                // answer is counted once.
                return @"
                  SELECT count(*) FROM(
                        SELECT DISTINCT ON (questionnaire_answer_id) questionnaire_answer_id
                        FROM search_questionnaire_answers
                        {where}
                    )answer
                  ;";
            }
        }

        public override string insertSql
        {
            get
            {
                // Any caller that asks for the insert template gets this exception before any SQL
                // is built.
                throw new System.NotSupportedException();
            }
        }

        public override string updateSql
        {
            get
            {
                // Updates fail the same way as inserts, because search_questionnaire_answers is
                // only read here.
                throw new System.NotSupportedException();
            }
        }

        public override string deleteSql
        {
            get
            {
                // Deletes throw too, so no base delete can run against this search source.
                throw new System.NotSupportedException();
            }
        }
    }
}
