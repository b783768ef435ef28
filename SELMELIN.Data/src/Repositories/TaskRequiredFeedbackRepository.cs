/*
 * Supplies the Dapper base repository with SQL for company_task_required_feedback, whose rows hold
 * a task_id, a min_required_count and a file_type. It adds a bulk delete of all rows for a task.
 * Insert and update take their timestamps from the database clock.
 */
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs.Tasks;

namespace SELMELIN.Data.Repositories
{
    public class TaskRequiredFeedbackRepository : BTInfra.Data.Dapper.DapperRepository<TaskRequiredFeedback>
    {
        public TaskRequiredFeedbackRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public TaskRequiredFeedbackRepository(BTInfra.Data.Dapper.DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // The {where} and {orderby} tokens are not SQL and must be replaced before this
                // text runs; countSql uses the same tokens.
                return @" SELECT record_id,task_id,min_required_count,create_date,create_user,last_update,last_user,company_id,file_type
                        FROM company_task_required_feedback {where} {orderby} ";
            }
        }

        public override string countSql
        {
            get
            {
                return @" SELECT count(*)
                        FROM company_task_required_feedback {where} {orderby} ";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update are set by the database's now(), so any values on
                // the object are ignored. RETURNING hands back the stored row with its generated
                // record_id.
                return @"   INSERT INTO company_task_required_feedback(task_id,min_required_count,create_date,create_user,last_update,last_user,company_id,file_type)
                            VALUES (:task_id,:min_required_count,now(),:create_user,now(),:last_user,:company_id,:file_type)
                            RETURNING record_id,task_id,min_required_count,create_date,create_user,last_update,last_user,company_id,file_type
                             ";
            }
        }

        public override string updateSql
        {
            get
            {
                // record_id is assigned to itself, which leaves it unchanged, and create_date and
                // create_user are never touched. Unlike the insert there is no RETURNING, so the
                // object is not refreshed from the row.
                return @"
                        UPDATE company_task_required_feedback
                        SET
                        record_id  =:record_id,
                        task_id  =:task_id,
                        min_required_count  =:min_required_count,
                        last_update  =now(),
                        last_user  =:last_user,
                        company_id  =:company_id,
						file_type =:file_type
                        WHERE record_id = :record_id
                        ";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Hard delete by record_id: the row is removed, not flagged.
                return @"
                    DELETE FROM company_task_required_feedback WHERE record_id = :record_id
                ";
            }
        }

        /// <summary>
        /// Delete all required feedback records of a specific task.
        /// </summary>
        /// <param name="task_id">task id</param>
        public void DeleteAllRequiredFeedbackTypes(int task_id)
        {
            // Removes every row with this task_id, whatever its company_id. A task with no rows is
            // left as it is and nothing fails.
            ExecuteQuery(string.Format("DELETE FROM company_task_required_feedback WHERE task_id = {0}",task_id));
        }
    }
}
