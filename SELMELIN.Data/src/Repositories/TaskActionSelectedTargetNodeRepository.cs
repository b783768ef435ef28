/*
 * Gives insert, update, delete and filtered-select SQL for task_action_target_node rows, which tie
 * a task action to an area, store, role or person with an assignment_type. Constructors pass
 * connection settings or a shared DapperContext to the DapperRepository base. Update and delete
 * address one row by record_id, and all values are bound through :name parameters.
 */
using SELMELIN.POCOs;
using BTInfra.Data;
using BTInfra.Data.Dapper;
using Npgsql;

namespace SELMELIN.Data.Repositories
{
    public class TaskActionSelectedTargetNodeRepository : DapperRepository<TaskActionSelectedTargetNode>
    {
        #region Constructors

        public TaskActionSelectedTargetNodeRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        { }

        public TaskActionSelectedTargetNodeRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        { }
        #endregion

        #region Queries

        public override string selectSql
        {
            get
            {
                return @" SELECT record_id, task_action_id, area_id, store_id, role_id, person_id, create_date, create_user, last_update, last_user, company_id, assignment_type FROM task_action_target_node {where} {orderby}  ";
            }
        }

        public override string countSql
        {
            get
            {
                return @" SELECT count(record_id) FROM task_action_target_node {where} {orderby} ";

            }
        }
        public override string insertSql
        {
            get
            {
                // create_date and last_update are both set by the database with now(), so the
                // values on the object are not used. RETURNING gives back the generated record_id
                // and those timestamps.
                return @"INSERT INTO task_action_target_node(  task_action_id, area_id, store_id, role_id, person_id,create_date,create_user,last_update,last_user,company_id,assignment_type)
							VALUES ( :task_action_id, :area_id, :store_id, :role_id, :person_id, now(), :create_user, now(), :last_user, :company_id,:assignment_type)
							RETURNING record_id, task_action_id, area_id, store_id, role_id, person_id, create_date, create_user, last_update, last_user, company_id, assignment_type";
            }
        }

        public override string updateSql
        {
            get
            {
                // create_date and create_user are left out of SET, so they keep their inserted
                // values, while last_update is refreshed with now(). When no row has the given
                // record_id, nothing is updated and RETURNING yields no row.
                return @"UPDATE	task_action_target_node
							SET	task_action_id=:task_action_id ,
							area_id=:area_id,
							store_id=:store_id,
							role_id=:role_id,
							person_id=:person_id,
							last_update=now(),
							last_user=:last_user,
							company_id=:company_id,
							assignment_type=:assignment_type
							WHERE record_id=:record_id
							RETURNING  record_id, task_action_id, area_id, store_id, role_id, person_id, create_date, create_user, last_update, last_user, company_id, assignment_type							
							";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"
                    DELETE FROM task_action_target_node WHERE record_id = :record_id
                ";
            }
        }
        #endregion
    }
}
