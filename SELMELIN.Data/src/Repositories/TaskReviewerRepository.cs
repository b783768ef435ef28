/*
 * Supplies the Dapper base repository with SQL for company_task_reviewer, whose rows link a
 * person_id to a task_id within a company. Timestamps are set by the database, and delete removes
 * the row.
 */
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs.Tasks;

namespace SELMELIN.Data.Repositories
{
    public class TaskReviewerRepository : BTInfra.Data.Dapper.DapperRepository<SELMELIN.POCOs.Tasks.TaskReviewer>
    {
        public TaskReviewerRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }

        public TaskReviewerRepository(BTInfra.Data.Dapper.DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }



        public override string selectSql
        {
            get
            {
                // The {where} and {orderby} tokens are not SQL and must be replaced before this
                // text runs.
                return @" SELECT record_id,task_id,person_id,create_date,create_user,last_update,last_user,company_id
                        FROM company_task_reviewer {where} {orderby} ";
            }
        }

        public override string countSql
        {
            get
            {
                return @" SELECT count(*)
                        FROM company_task_reviewer {where} {orderby} ";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update are filled by now(). RETURNING gives back the stored
                // row with its generated record_id.
                return @"   INSERT INTO company_task_reviewer(task_id,person_id,create_date,create_user,last_update,last_user,company_id) 
                            VALUES (:task_id,:person_id,now(),:create_user,now(),:last_user,:company_id)
                            RETURNING record_id,task_id,person_id,create_date,create_user,last_update,last_user,company_id
                             ";
            }
        }

        public override string updateSql
        {
            get
            {
                // record_id is set to itself, so only task, person, last_user and company change,
                // and last_update is refreshed by now(). No row is returned.
                return @"
                        UPDATE company_task_reviewer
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
                // Hard delete by record_id; nothing stays behind in the table.
                return @"
                    DELETE FROM company_task_reviewer WHERE record_id = :record_id
                ";
            }
        }
    }
}
