/*
 * Handles company_task_assignee rows, each linking a person to a task within a company.
 * Constructors forward connection settings or a shared DapperContext to the DapperRepository base,
 * and the properties give select, count, insert, update and delete SQL, with update and delete
 * keyed on record_id. RemoveAssignee deletes by task and person instead, and turns any exception
 * into a logged false result.
 */
using System;
using System.Linq;
using BTInfra.Data;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Tasks;

namespace SELMELIN.Data.Repositories
{
    public class TaskAssigneeRepository : DapperRepository<TaskAssignee>
    {
        #region Constructors

        /// <summary>
        /// Constructor of TaskAssigneeRepository.
        /// </summary>
        /// <param name="connstr"></param>
        /// <param name="providerName"></param>
        /// <param name="keyColumn"></param>
        public TaskAssigneeRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        { }

        /// <summary>
        /// Constructor of TaskAssigneeRepository.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="keyColumn"></param>
        public TaskAssigneeRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        { }
        #endregion

        #region Queries
        /// <summary>
        /// Select sql query.
        /// </summary>
        public override string selectSql
        {
            get
            {
                // No {orderby} token is present, so filtered assignees come back in no guaranteed
                // order.
                return @" SELECT record_id,task_id,person_id,create_date,create_user,last_update,last_user,company_id
                        FROM company_task_assignee {where} ";
            }
        }

        /// <summary>
        /// Count Sql Query.
        /// </summary>
        public override string countSql
        {
            get
            {
                return @" SELECT count(*)
                        FROM company_task_assignee {where} {orderby} ";
            }
        }

        /// <summary>
        /// Insert sql query.
        /// </summary>
        public override string insertSql
        {
            get
            {
                return @"   INSERT INTO company_task_assignee(task_id,person_id,create_date,create_user,last_update,last_user,company_id) 
                            VALUES (:task_id,:person_id,now(),:create_user,now(),:last_user,:company_id)
                            RETURNING record_id,task_id,person_id,create_date,create_user,last_update,last_user,company_id
                             ";
            }
        }

        /// <summary>
        /// Update sql query.
        /// </summary>
        public override string updateSql
        {
            get
            {
                // record_id is set to the same value it is matched on, so the key does not change.
                // Unlike the insert, there is no RETURNING, so nothing is read back.
                return @"
                        UPDATE company_task_assignee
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
        /// <summary>
        /// Delete sql query.
        /// </summary>
        public override string deleteSql
        {
            get
            {
                return @"
                    DELETE FROM company_task_assignee WHERE record_id = :record_id
                ";
            }
        }

        #endregion

        public bool RemoveAssignee(int task_id, int person_id, int companyID)
        {
            try
                {

                // Deletes every row for that task, person and company, so duplicate assignments
                // are all removed. For task 12, person 4 and company 3, the statement ends with
                // task_id = 12 and person_id = 4 and company_id = 3.
                this.ExecuteQuery("delete from company_task_assignee where task_id = " + task_id + " and person_id = " + person_id + " and company_id = " + companyID);

                // True is returned whenever the statement runs without an exception, even if no
                // row matched.
                return true;
            }
            catch (Exception ex)
            {
                // The exception message is logged with a fixed source label and the task id, and
                // the error is not rethrown, so callers learn of it only through the false result.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksService:RemoveAssignee", "taskID: " + task_id);
                return false;
            }
        }
    }
}
