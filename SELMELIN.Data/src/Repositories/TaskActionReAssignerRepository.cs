/*
 * Maps re-assigner rows, each linking a task action to a role within a category and company, for
 * the Dapper repository base. Reads go through task_action_re_assigner_view, which also supplies
 * description, category_description and role_code, columns the insert never writes. Insert, update
 * and delete address the task_action_re_assigner table directly by record_id, and create and
 * update times come from the database's now().
 */
using SELMELIN.POCOs;
using BTInfra.Data.Dapper;
using SELMELIN.Data.Repositories.Interfaces;



namespace SELMELIN.Data.Repositories
{
    public class TaskActionReAssignerRepository : DapperRepository<TaskActionReAssigner>
    {

        public TaskActionReAssignerRepository(string connstr, string providerName, string keyColumn)
              : base(connstr, providerName, keyColumn) { }

        public TaskActionReAssignerRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                return @"SELECT record_id, task_action_id,role_id, description,create_date,create_user,last_update,last_user,company_id,category_id,category_description,role_code
						FROM task_action_re_assigner_view {where} {orderby}";
            }
        }

        public override string countSql
        {
            get
            {
                return @" SELECT count(record_id) FROM task_action_re_assigner_view {where} ";
            }
        }

        public override string insertSql
        {
            get
            {
                return @"  INSERT INTO task_action_re_assigner( task_action_id, role_id, create_date, create_user, last_update, last_user, company_id, category_id)
							VALUES ( :task_action_id, :role_id, now(), :create_user, now(), :last_user, :company_id, :category_id)
                            RETURNING record_id, task_action_id, role_id, create_date, create_user, last_update, last_user, company_id, category_id
                             ";
            }
        }

        public override string updateSql
        {
            get
            {
                // create_date and create_user are not in the SET list, so they keep their inserted
                // values; last_update is always reset to now().
                return @"
                        UPDATE task_action_re_assigner
                        SET
                        task_action_id  =:task_action_id,
                        role_id  =:role_id,
						last_update= now(),
                        last_user  =:last_user,
                        company_id  =:company_id,
                        category_id =:category_id
                        WHERE record_id = :record_id
						RETURNING record_id, task_action_id, role_id, create_date, create_user, last_update, last_user, company_id
                        ";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Removes the row outright rather than flagging it.
                return @" DELETE FROM task_action_re_assigner WHERE record_id = :record_id ";
            }
        }
    }
}
