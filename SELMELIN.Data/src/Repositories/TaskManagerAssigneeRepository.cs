/*
 * Maps TaskManagerAssignee onto company_task_manager_assignee through hand-written SQL keyed on
 * record_id. The select, insert and update return the same eight columns, so a row read back after
 * a save has the same fields as one fetched by a query; deletes remove the row.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Tasks;

namespace SELMELIN.Data.Repositories
{
    /// <summary>
    /// Repository for the people who manage a task they are assigned to.
    /// </summary>
    public class TaskManagerAssigneeRepository : DapperRepository<TaskManagerAssignee>
    {
        public TaskManagerAssigneeRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public TaskManagerAssigneeRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            get
            {
                // Has only the {where} and {orderby} placeholders, with no paging ones.
                return @" SELECT record_id,task_id,person_id,create_date,create_user,last_date,last_user,company_id
                        FROM company_task_manager_assignee {where} {orderby} ";
            }
        }
        public override string countSql
        {
            get
            {
                return @" SELECT count(*)
                        FROM company_task_manager_assignee {where} ";
            }
        }
        public override string insertSql
        {
            get
            {
                // record_id comes from the database, and create_date and last_date are both set by
                // now(), so the object's own values for them are not written.
                return @"   INSERT INTO company_task_manager_assignee(task_id,person_id,create_date,create_user,last_date,last_user,company_id)
                            VALUES (:task_id,:person_id,now(),:create_user,now(),:last_user,:company_id)
                            RETURNING record_id,task_id,person_id,create_date,create_user,last_date,last_user,company_id
                             ";
            }
        }
        public override string updateSql
        {
            get
            {
                // task_id, person_id and company_id are written from the object, so it must carry
                // the current values or they are overwritten; create_date and create_user are left
                // as stored.
                return @"
                        UPDATE company_task_manager_assignee
                        SET
                        task_id  =:task_id,
                        person_id  =:person_id,
                        last_date  =now(),
                        last_user  =:last_user,
                        company_id  =:company_id
                        WHERE record_id = :record_id
                        RETURNING record_id,task_id,person_id,create_date,create_user,last_date,last_user,company_id
                        ";
            }
        }
        public override string deleteSql
        {
            get
            {
                // Removes the row outright.
                return @"
                    DELETE FROM company_task_manager_assignee WHERE record_id = :record_id
                ";
            }
        }
    }
}
