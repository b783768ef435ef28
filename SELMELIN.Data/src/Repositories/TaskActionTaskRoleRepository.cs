/*
 * Maps task_action_task_role rows, each linking a task action task and its task action to a role
 * within a company, to TaskActionTaskRole through plain SQL keyed by record_id. The select and
 * count statements carry {where} and {orderby} placeholders.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;

namespace SELMELIN.Data.Repositories
{
    public class TaskActionTaskRoleRepository : DapperRepository<TaskActionTaskRole>
    {
        public TaskActionTaskRoleRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public TaskActionTaskRoleRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

		public override string selectSql
		{
			get
			{
				return @" SELECT record_id, task_action_task_id, task_action_id, role_id, create_date, create_user, last_update, last_user, company_id
						FROM task_action_task_role {where} {orderby}  ";
			}
		}

		public override string countSql
		{
			get
			{
				return @" SELECT count(record_id)
                        FROM task_action_task_role {where} {orderby} ";
			}
		}

		public override string insertSql
		{
			get
			{
				// Both timestamps come from now(), so any dates on the object are ignored. The new
				// row, including its generated record_id, is returned.
				return @"	INSERT INTO task_action_task_role(  task_action_task_id, task_action_id, role_id, create_date, create_user, last_update, last_user, company_id)
							VALUES ( :task_action_task_id, :task_action_id, :role_id, now(), :create_user, now(), :last_user, :company_id)
							RETURNING record_id, task_action_task_id, task_action_id, role_id, create_date, create_user, last_update, last_user, company_id";
			}
		}

		public override string updateSql
		{
			get
			{
				// Unlike the insert, the update writes create_date and create_user from the
				// parameters, so callers must send the original values to keep them. A record_id
				// that matches nothing returns no row.
				return @"	UPDATE task_action_task_role
							    SET task_action_task_id=:task_action_task_id,
                                task_action_id=:task_action_id,
							    role_id=:role_id, 
							    create_date=:create_date,
							    create_user=:create_user,
						        last_update=:last_update,
							    last_user=:last_user, 
							    company_id=:company_id
							WHERE record_id=:record_id
							    RETURNING record_id, task_action_task_id, task_action_id, role_id, create_date, create_user, last_update, last_user, company_id
                    ";
			}
		}

		public override string deleteSql
		{
			get
			{
				// Hard delete: the row is removed outright, with no is_deleted flag involved.
				return @"
                    DELETE FROM task_action_task_role WHERE record_id=:record_id
                ";
			}
		}
	}
}
