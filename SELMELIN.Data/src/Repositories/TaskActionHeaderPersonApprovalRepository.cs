/*
 * Stores and reads approval records for task actions in the task_action_approval table.
 * Constructors hand connection settings or a shared DapperContext to the DapperRepository base.
 * The query properties supply the select, count and insert SQL. The two GetDataDeep overloads
 * build filter text from the task action, the company and, in one overload, an approval result,
 * then pass it to the base GetData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BTInfra.Data;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;


namespace SELMELIN.Data.Repositories
{
    public class TaskActionHeaderPersonApprovalRepository : DapperRepository<TaskActionHeaderPersonApproval>
    {
        #region Constructors

        /// <summary>
        /// Constructor of TaskActionHeaderPersonApprovalRepository.
        /// </summary>
        /// <param name="connstr"></param>
        /// <param name="providerName"></param>
        /// <param name="keyColumn"></param>
        public TaskActionHeaderPersonApprovalRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        { }

        /// <summary>
        /// Constructor of TaskActionHeaderPersonApprovalRepository.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="keyColumn"></param>
        public TaskActionHeaderPersonApprovalRepository(DapperContext ctx, string keyColumn)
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
                return @"SELECT record_id,task_action_id,approval_user,approval_result,rejection_comment FROM task_action_approval {where} {orderby} ";
            }
        }

        /// <summary>
        /// Count Sql Query.
        /// </summary>
        public override string countSql
        {
            get
            {
                return @" SELECT count(record_id) FROM task_action_approval {where} {order_by}";
            }
        }

        /// <summary>
        /// Insert sql query.
        /// </summary>
        public override string insertSql
        {
            get
            {
                // Values come from the same-named :parameters except approval_date, which the
                // database sets with now(), so any date on the object is not used. RETURNING sends
                // back the new record_id and the stored date along with the other columns.
                return @"   INSERT INTO task_action_approval(task_action_id,approval_user,approval_result,rejection_comment,approval_date,company_id)
                            VALUES (:task_action_id,:approval_user,:approval_result,:rejection_comment,now(),:company_id)
                            RETURNING record_id,task_action_id,approval_user,approval_result,rejection_comment,approval_date,company_id";
            }
        }

        /// <summary>
        /// Update sql query.
        /// </summary>
        public override string updateSql
        {
            get
            {
                throw new NotImplementedException();
            }
        }
        /// <summary>
        /// Delete sql query.
        /// </summary>
        public override string deleteSql
        {
            get
            {
                throw new NotImplementedException();
            }
        }
        #endregion

        /// <summary>
        /// Gets the approvals of a task action with the approval result matching the status.
        /// </summary>
        /// <param name="task_action_id"></param>
        /// <param name="companyID"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public object GetDataDeep(int task_action_id,int companyID,int status)
        {
            // Picks the approval_result to match: a status of exactly 25 selects approval_result
            // 2, and any other status selects 1. For task action 7, company 3 and status 25, the
            // filter text is task_action_id =7 and approval_result = 2 and company_id =3. The
            // return type is object, so callers must cast whatever GetData returns.
            if (status == 25)
            {
                return base.GetData("task_action_id =" + task_action_id + " and approval_result = 2 and company_id =" + companyID);
            }
            else
            {
                return base.GetData("task_action_id =" + task_action_id + " and approval_result = 1 and company_id =" + companyID);
            }
        }
        /// <summary>
        /// Uses the same filter without an approval_result condition, so every approval row of the
        /// task action in that company is returned, copied into a list with ToList.
        /// </summary>
        public List<TaskActionHeaderPersonApproval> GetDataDeep(int task_action_id, int companyID)
        {
            return base.GetData("task_action_id =" + task_action_id + " and company_id =" + companyID).ToList<TaskActionHeaderPersonApproval>();
        }
        private List<TaskActionHeaderPersonApproval> pa { get; set; }
    }
}
