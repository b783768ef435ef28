/*
 * Stores which people follow a task in company_task_follower, as SQL templates that the
 * DapperRepository base class fills and runs. The select and count templates leave {where} and
 * {orderby} to the base class, while insert, update and delete are keyed on record_id.
 */
using SELMELIN.POCOs.Tasks;
using SynoTo.Data.Dapper;

namespace SELMELIN.Data.Repositories
{
    /// <summary>
    /// Repository for people who follow a task.
    /// </summary>
    public class TaskFollowerRepository : DapperRepository<TaskFollower>
    {
        public TaskFollowerRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public TaskFollowerRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            get
            {
                // The select list includes record_id, which insert returns and update and delete
                // match on. Objects loaded through select therefore carry their key.
                return @" SELECT record_id,task_id,person_id,create_date,create_user,last_update,last_user,company_id
                        FROM company_task_follower {where} {orderby} ";
            }
        }
        public override string countSql
        {
            get
            {
                return @" SELECT count(*)
                        FROM company_task_follower {where} {orderby} ";
            }
        }
        public override string insertSql
        {
            get
            {
                // create_date and last_update both come from the database clock, so any values on
                // the object are ignored. RETURNING hands back the generated record_id for later
                // updates and deletes.
                return @"   INSERT INTO company_task_follower(task_id,person_id,create_date,create_user,last_update,last_user,company_id) 
                            VALUES (:task_id,:person_id,now(),:create_user,now(),:last_user,:company_id)
                            RETURNING record_id,task_id,person_id,create_date,create_user,last_update,last_user,company_id
                             ";
            }
        }
        public override string updateSql
        {
            get
            {
                // create_date and create_user are left out of SET, so an update keeps the creation
                // stamp. record_id is set to the same value the WHERE matches, so the key never
                // changes.
                return @"
                        UPDATE company_task_follower
                        SET
                        task_id  =:task_id,
                        person_id  =:person_id,
                        record_id  =:record_id,
                        last_update  =now(),
                        last_user  =:last_user,
                        company_id  =:company_id
                        WHERE record_id = :record_id 
                        ";
            }
        }
        public override string deleteSql
        {
            get
            {
                // This removes the row outright. There is no is_deleted flag here as there is for
                // comments.
                return @"
                    DELETE FROM company_task_follower WHERE record_id = :record_id  
                ";
            }
        }
    }
}
