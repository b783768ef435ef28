/*
 * Maps task eligible assignee rows, each pairing a task with a person in a company, through SQL
 * templates that override the base DapperRepository's properties. Insert stamps its timestamps
 * with the database's now() and returns the stored row, update returns nothing, and delete removes
 * the row outright.
 */
using SELMELIN.POCOs.Tasks;
using SynoTo.Data.Dapper;

namespace SELMELIN.Data.Repositories
{
    public class TaskEligibleAssigneewRepository : DapperRepository<TaskEligibleAssignee>
    {
        public TaskEligibleAssigneewRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public TaskEligibleAssigneewRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            get
            {
                return @" SELECT record_id,task_id,person_id,create_date,create_user,last_update,last_user,company_id
                        FROM company_task_eligible_assignee {where} {orderby} ";
            }
        }
        public override string countSql
        {
            get
            {
                return @" SELECT count(*)
                        FROM company_task_eligible_assignee {where} {orderby} ";
            }
        }
        public override string insertSql
        {
            get
            {
                // RETURNING supplies the generated record_id along with the server-set create_date
                // and last_update.
                return @"   INSERT INTO company_task_eligible_assignee(task_id,person_id,create_date,create_user,last_update,last_user,company_id) 
                            VALUES (:task_id,:person_id,now(),:create_user,now(),:last_user,:company_id)
                            RETURNING record_id,task_id,person_id,create_date,create_user,last_update,last_user,company_id
                             ";
            }
        }
        public override string updateSql
        {
            get
            {
                // record_id is assigned its own value, and create_date and create_user keep their
                // insert values; with no RETURNING clause, this statement does not hand the stored
                // row back.
                return @"
                        UPDATE company_task_eligible_assignee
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
                // This is a hard delete, unlike the soft deletes used for comments and feedback.
                return @"
                    DELETE FROM company_task_eligible_assignee  WHERE record_id = :record_id

                ";
            }
        }
    }
}
