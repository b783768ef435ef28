/*
 * Supplies the SQL text that a Dapper-based base repository runs against
 * company_task_not_doable_reason to read, count, insert, update and delete TaskNotDoableReason
 * rows, each addressed by row_id.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Tasks;

namespace SELMELIN.Data.Repositories
{
    public class TaskNotDoableReasonRepository : DapperRepository<TaskNotDoableReason>
    {
        public TaskNotDoableReasonRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        public TaskNotDoableReasonRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }

        /// <summary>
        /// The {where} and {orderby} tokens are left in the text as placeholders, and the count
        /// query uses the same table and tokens.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @" SELECT row_id , task_id , person_id , comment_id , create_date , reason 
                        FROM company_task_not_doable_reason {where} {orderby} ";
            }
        }

        public override string countSql
        {
            get
            {
                return @" SELECT count(*)
                        FROM company_task_not_doable_reason {where} {orderby} ";
            }
        }


        public override string insertSql
        {
            get
            {
                // create_date is filled by the database's now(), and RETURNING gives back the
                // generated row_id but not comment_id.
                return @"   INSERT INTO company_task_not_doable_reason(task_id , person_id , comment_id , create_date , reason ) 
                            VALUES (:task_id , :person_id , :comment_id , now() , :reason )
                            RETURNING row_id , task_id , person_id , create_date , reason 
                             ";
            }
        }

        public override string updateSql
        {
            get
            {
                // create_date is reassigned with now() on every update, so after an update it
                // holds that update's time rather than the original creation time.
                return @"
                        UPDATE company_task_not_doable_reason
                        SET
                        task_id  = :task_id ,
                        person_id  = :person_id ,
                        comment_id = :comment_id ,
                        create_date  = now() ,
                        reason  = :reason
                        WHERE row_id = :row_id 
                        ";
            }
        }

        public override string deleteSql
        {
            // Removes the single row matched by row_id, with no other condition in the statement.
            get { return @"
                    DELETE FROM company_task_not_doable_reason WHERE row_id = :row_id 
                "; }
        }


        
    }

}
