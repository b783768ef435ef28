/*
 * Supplies the Dapper base repository with SQL for company_task_review rows, each tying a task and
 * a person to a review number, a completion flag, a result status and a review date. Insert and
 * update set timestamps with the database's now(), and delete removes the row outright.
 */
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs.Tasks;

namespace SELMELIN.Data.Repositories
{
    public class TaskReviewRepository : BTInfra.Data.Dapper.DapperRepository<SELMELIN.POCOs.Tasks.TaskReview>
    {
        public TaskReviewRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }

        public TaskReviewRepository(BTInfra.Data.Dapper.DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }



        public override string selectSql
        {
            get
            {
                // The {where} and {orderby} tokens are not SQL and must be replaced before this
                // text runs; countSql shares them.
                return @" SELECT review_id,task_id,person_id,review_number,review_completed,task_result_status,review_date,create_date,create_user,last_update,last_user,company_id
                        FROM company_task_review {where} {orderby} ";
            }
        }

        public override string countSql
        {
            get
            {
                return @" SELECT count(*)
                        FROM company_task_review {where} {orderby} ";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update come from now() rather than from the object.
                // RETURNING hands back the stored row, including the generated review_id.
                return @"   INSERT INTO company_task_review(task_id,person_id,review_number,review_completed,task_result_status,review_date,create_date,create_user,last_update,last_user,company_id) 
                            VALUES (:task_id,:person_id,:review_number,:review_completed,:task_result_status,:review_date,now(),:create_user,now(),:last_user,:company_id)
                            RETURNING review_id,task_id,person_id,review_number,review_completed,task_result_status,review_date,create_date,create_user,last_update,last_user,company_id
                             ";
            }
        }

        public override string updateSql
        {
            get
            {
                // Every review field is rewritten, so values that did not change must still be set
                // on the object. create_date and create_user stay as inserted, and nothing is
                // returned.
                return @"
                        UPDATE company_task_review
                        SET
                        task_id  =:task_id,
                        person_id  =:person_id,
                        review_number  =:review_number,
                        review_completed  =:review_completed,
                        task_result_status  =:task_result_status,
                        review_date  =:review_date,
                        last_update  =now(),
                        last_user  =:last_user,
                        company_id  =:company_id
                        WHERE review_id = :review_id
                        ";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Hard delete: the review row is removed by review_id rather than flagged.
                return @"
                    DELETE FROM company_task_review WHERE review_id = :review_id
                ";
            }
        }
    }
}
