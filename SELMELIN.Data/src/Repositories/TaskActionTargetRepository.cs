/*
 * Maps task action target rows, which link a task action to a target given by a type id and an id,
 * through SQL templates that override the base DapperRepository's properties. Inserts and updates
 * set their timestamps with the database's now() and return the stored row, while delete removes
 * the row outright.
 */
using SynoTo.Data.Dapper;
using SELMELIN.POCOs;

namespace SELMELIN.Data.Repositories
{
    public class TaskActionTargetRepository : DapperRepository<TaskActionTarget>
    {
        public TaskActionTargetRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public TaskActionTargetRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            get
            {
                return @" SELECT record_id,task_action_id,target_type_id,target_id,create_date,create_user,last_update,last_user,company_id
                        FROM task_action_target {where} {orderby}";
            }
        }
        public override string countSql
        {
            get
            {
                // Unlike selectSql, this template has no {orderby} token, so no ordering is
                // substituted into counts.
                return @" SELECT count(record_id) FROM task_action_target {where} ";
            }
        }
        public override string insertSql
        {
            get
            {
                // RETURNING hands back the generated record_id along with the server-set
                // timestamps.
                return @"   INSERT INTO task_action_target(task_action_id,target_type_id,target_id,create_date,create_user,last_update,last_user,company_id)
                            VALUES (:task_action_id,:target_type_id,:target_id,now(),:create_user,now(),:last_user,:company_id)
                            RETURNING record_id,task_action_id,target_type_id,target_id,create_date,create_user,last_update,last_user,company_id
                             ";
            }
        }
        public override string updateSql
        {
            get
            {
                // create_date and create_user are not in SET, so they keep their insert values.
                return @"
                        UPDATE task_action_target
                        SET
                        task_action_id  =:task_action_id,
                        target_type_id  =:target_type_id,
                        target_id  =:target_id,
                        last_update  =now(),
                        last_user  =:last_user,
                        company_id  =:company_id
                        WHERE record_id = :record_id
						RETURNING record_id,task_action_id,target_type_id,target_id,create_date,create_user,last_update,last_user,company_id
                        ";
            }
        }
        public override string deleteSql
        {
            get
            {
                return @" DELETE FROM task_action_target WHERE record_id = :record_id ";
            }
        }
    }
}
