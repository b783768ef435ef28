/*
 * Manages watcher rows that link a person to a task action with two e-mail flags, using
 * task_action_watcher for writes and task_action_watcher_view for the select. Constructors forward
 * connection settings or a shared DapperContext to the DapperRepository base. The properties
 * supply the SQL, with :name parameters and {where} and {orderby} tokens.
 */
using BTInfra.Data;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;

namespace SELMELIN.Data.Repositories
{
    public class TaskActionWatcherRepository : DapperRepository<TaskActionWatcher>
    {
        #region Constructors

        public TaskActionWatcherRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        { }

        public TaskActionWatcherRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        { }
        #endregion

        #region Queries

        public override string selectSql
        {
            get
            {
                // The select reads the view, which adds a description column that the insert and
                // update statements do not write.
                return @"SELECT record_id, task_action_id,person_id, description,create_date,create_user,last_update,last_user,company_id,email_action_live,email_action_midlife 
						FROM task_action_watcher_view {where} {orderby}";
            }
        }

        public override string countSql
        {
            get
            {
                // The count runs on the base table, not the view, so its {where} may only use
                // columns of the table.
                return @" SELECT count(record_id) FROM task_action_watcher {where} ";
            }
        }

        public override string insertSql
        {
            get
            {
                // Both e-mail flags are written as false whatever the object holds, so a new
                // watcher starts with them off until a later update sets them.
                return @"  INSERT INTO task_action_watcher( task_action_id, person_id, create_date, create_user, last_update, last_user, company_id, email_action_live, email_action_midlife) 
							VALUES ( :task_action_id, :person_id, now(), :create_user, now(), :last_user, :company_id, false, false) 
                            RETURNING record_id, task_action_id, person_id, create_date, create_user, last_update, last_user, company_id, email_action_live, email_action_midlife
                             ";
            }
        }

        public override string updateSql
        {
            get
            {
                // The update takes both e-mail flags from the object, so the object must carry
                // their current values or they are overwritten. create_date and create_user are
                // not touched.
                return @"
                        UPDATE task_action_watcher
                        SET
                        task_action_id  =:task_action_id,
                        person_id  =:person_id,
						last_update= now(),
                        last_user  =:last_user,
                        company_id  =:company_id,
                        email_action_live = :email_action_live,
                        email_action_midlife = :email_action_midlife 
                        WHERE record_id = :record_id
						RETURNING record_id, task_action_id, person_id, create_date, create_user, last_update, last_user, company_id, email_action_live, email_action_midlife
                        ";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @" DELETE FROM task_action_watcher WHERE record_id = :record_id ";
            }
        }
        #endregion

        

        
     }
}
