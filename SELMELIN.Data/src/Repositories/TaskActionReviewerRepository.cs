/*
 * Holds the SQL a Dapper-based base repository runs for reviewer roles attached to task actions.
 * Reads go through task_action_reviewer_view, which also supplies description, while insert,
 * update and delete change the task_action_reviewer table, matched by record_id, with values
 * passed as colon-prefixed named parameters.
 */
using SynoTo.Data.Dapper;
using SELMELIN.POCOs;

namespace SELMELIN.Data.Repositories
{
    public class TaskActionReviewerRepository : DapperRepository<SELMELIN.POCOs.TaskActionReviewer>
    {

        public TaskActionReviewerRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }
        public TaskActionReviewerRepository(DapperContext ctx, string keyColumn) :base(ctx, keyColumn)
        {

        }
        public override string selectSql => @"SELECT record_id, task_action_id,role_id, description,create_date,create_user,last_update,last_user,company_id
						FROM task_action_reviewer_view {where} {orderby}";

        /// <summary>
        /// Uses the same {where} as selectSql, so the count matches the filtered rows.
        /// </summary>
        public override string countSql => @" SELECT count(record_id) FROM task_action_reviewer_view {where} ";

        /// <summary>
        /// record_id is not supplied; RETURNING hands back the generated key along with the
        /// timestamps that now() set.
        /// </summary>
        public override string insertSql => @"  INSERT INTO task_action_reviewer( task_action_id, role_id, create_date, create_user, last_update, last_user, company_id)
							VALUES ( :task_action_id, :role_id, now(), :create_user, now(), :last_user, :company_id)
                            RETURNING record_id, task_action_id, role_id, create_date, create_user, last_update, last_user, company_id
                             ";

        /// <summary>
        /// create_date and create_user are left out of SET, so they keep their inserted values
        /// while last_update is reset. An unknown record_id changes nothing and returns no row.
        /// </summary>
        public override string updateSql => @"
                        UPDATE task_action_reviewer
                        SET
                        task_action_id  =:task_action_id,
                        role_id  =:role_id,
						last_update= now(),
                        last_user  =:last_user,
                        company_id  =:company_id
                        WHERE record_id = :record_id
						RETURNING record_id, task_action_id, role_id, create_date, create_user, last_update, last_user, company_id
                        ";

        public override string deleteSql => @" DELETE FROM task_action_reviewer WHERE record_id = :record_id ";
    }
}
