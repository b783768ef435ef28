/*
 * Builds the SQL text that reads search_task_action_header rows a page at a time. The constructors
 * pass the connection settings, or a shared DapperContext, and the key column name to the
 * DapperRepository base. The overridden properties then supply the select and count text, each
 * with {where}, {orderby} and page tokens left in braces.
 */
using SELMELIN.POCOs;
using BTInfra.Data;
using BTInfra.Data.Dapper;
using System;
using Npgsql;

namespace SELMELIN.Data.Repositories
{
    public class SearchTaskActionHeaderRepository : DapperRepository<SearchTaskActionHeader>
    {
        #region Constructors

        public SearchTaskActionHeaderRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        { }

        public SearchTaskActionHeaderRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        { }
        #endregion

        #region Queries

        public override string selectSql
        {
            get
            {
                // Numbers the filtered rows with row_number() in the {orderby} order inside the
                // subquery, then keeps only numbers from {page_start} to {page_end} inclusive; a
                // start of 21 and an end of 40 returns rows 21 to 40. {orderby} is repeated on the
                // outer query because the subquery order does not fix the order of the outer
                // result.
                return @"SELECT task_action_id,title,priority,status,company_id,code,start_date,due_date,user_fullname,request_approval_date,completion_percentage,cancelled_by,not_doable_tasks,overdue_tasks,planned_publish_date,base_schedule_action_id,total_tasks,total_completed_tasks,is_deleted  FROM (
                                SELECT row_number() over ({orderby}) bt_rownum, * FROM search_task_action_header {where}
                            ) bttmp WHERE bt_rownum >= {page_start} AND bt_rownum <= {page_end} {orderby}";
            }
        }

        public override string countSql
        {
            get
            {
                // Uses the same {where} filter without the page window, so it gives the total
                // across all pages.
                return @" SELECT count(task_action_id) FROM search_task_action_header {where}";
            }
        }

        public override string insertSql
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public override string updateSql
        {
            get
            {
                throw new NotImplementedException();
            }
        }
        public override string deleteSql
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        #endregion
    }
}
