/*
 * Maps task feedback rows, which are file entries a person attaches to a task, keyed by
 * feedback_id, through SQL templates that override the base DapperRepository's properties.
 * Timestamps come from the database's now(), and delete only marks the row as deleted, so the
 * record stays in the table.
 */
using SELMELIN.POCOs.Tasks;
using SynoTo.Data.Dapper;

namespace SELMELIN.Data.Repositories
{
    public class TaskFeedbackRepository : DapperRepository<TaskFeedback>
    {
        public TaskFeedbackRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public TaskFeedbackRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            get
            {
                // is_deleted is selected but not filtered on, so callers see deleted feedback
                // unless their where clause excludes it.
                return @" SELECT feedback_id,task_id,person_id,file_extension,file_name,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM company_task_feedback {where} {orderby} ";
            }
        }
        public override string countSql
        {
            get
            {
                return @" SELECT count(*)
                        FROM company_task_feedback {where} {orderby} ";
            }
        }
        public override string insertSql
        {
            get
            {
                // is_deleted is not in the column list, so its value comes from the table default;
                // RETURNING reports what was stored, along with the generated feedback_id.
                return @"   INSERT INTO company_task_feedback(task_id,person_id,file_extension,file_name,create_date,create_user,last_update,last_user,company_id) 
                            VALUES (:task_id,:person_id,:file_extension,:file_name,now(),:create_user,now(),:last_user,:company_id)
                            RETURNING task_id,feedback_id,person_id,file_extension,file_name,create_date,create_user,last_update,last_user,company_id,is_deleted
                             ";
            }
        }
        public override string updateSql
        {
            get
            {
                // feedback_id is assigned its own value, and is_deleted is not touched, so an
                // update cannot restore a deleted row.
                return @"
                        UPDATE company_task_feedback
                        SET
                        task_id  =:task_id,
                        person_id  =:person_id,
                        feedback_id  =:feedback_id,
                        file_extension  =:file_extension,
                        file_name  =:file_name,
                        last_update  =now(),
                        last_user  =:last_user,
                        company_id  =:company_id
                        WHERE feedback_id = :feedback_id 
                        ";
            }
        }
        public override string deleteSql
        {
            get
            {
                // Soft delete: only is_deleted and the audit columns change, so the entity needs
                // last_user as well as feedback_id.
                return @"
                    UPDATE company_task_feedback
                        SET
                        is_deleted=true,
                        last_update=now(),
                        last_user=:last_user
                        WHERE feedback_id=:feedback_id 
                ";
            }
        }
    }
}
