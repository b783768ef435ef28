/*
 * Holds the SQL for the task_action_task_allowed_file_type table, whose rows link a task action
 * task to a permitted file_type_id. The constructors forward connection settings or a shared
 * DapperContext to the DapperRepository base. The properties give select and count text with
 * {where} and {orderby} tokens, plus insert, update and delete statements bound through :name
 * parameters.
 */
using BTInfra.Data;
using Npgsql;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using log4net;
using log4net.Config;

namespace SELMELIN.Data.Repositories
{
    public class TaskActionTaskAllowedFileRepository : DapperRepository<TaskActionTaskAllowedFile>
    {
        #region Constructors

        public TaskActionTaskAllowedFileRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        { }

        public TaskActionTaskAllowedFileRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        { }
        #endregion

        #region Queries

        public override string selectSql
        {
            get
            {
                return @" SELECT record_id, task_action_task_id, file_type_id, create_date, create_user, last_update, last_user, company_id
						FROM task_action_task_allowed_file_type {where} {orderby}  ";
            }
        }

        public override string countSql
        {
            get
            {
                return @" SELECT count(record_id)
                        FROM task_action_task_allowed_file_type {where} {orderby} ";

            }
        }
        public override string insertSql
        {
            get
            {
                // Both timestamps come from the database clock via now(). RETURNING hands back the
                // new record_id so the row can be addressed later.
                return @"	INSERT INTO task_action_task_allowed_file_type(  task_action_task_id, file_type_id, create_date, create_user, last_update, last_user, company_id)
							VALUES ( :task_action_task_id, :file_type_id, now(), :create_user, now(), :last_user, :company_id)
							RETURNING record_id, task_action_task_id, file_type_id, create_date, create_user, last_update, last_user, company_id";
            }
        }

        public override string updateSql
        {
            get
            {
                // create_date=create_date and create_user=create_user give each column its current
                // value, so the original creation data survives whatever values the object holds.
                // last_update is stamped with now().
                return @"	UPDATE task_action_task_allowed_file_type 
							SET task_action_task_id=:task_action_task_id,
							file_type_id=:file_type_id,
							create_date=create_date,
							create_user=create_user,
						    last_update=now(),
							last_user=:last_user, 
							company_id=:company_id
							WHERE record_id=:record_id
							RETURNING record_id, task_action_task_id, file_type_id, create_date, create_user, last_update, last_user, company_id
                    ";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Only :record_id is bound, so no other field of the object affects which row is
                // deleted.
                return @"
                    DELETE FROM task_action_task_allowed_file_type WHERE record_id = :record_id
                ";
            }
        }
        #endregion        
    }
}
