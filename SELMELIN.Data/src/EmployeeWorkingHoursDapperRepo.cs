/*
 * Builds the SQL for paged reads, counts and single-row writes on company_employee_working_hours,
 * and adds two operations keyed by batch_id. The templates are returned as text with their brace
 * tokens unfilled, and the DapperRepository base runs queries through QueryContext and
 * ExecuteQuery. getAvailableForDeleteBatchIDs lists a company's distinct batch IDs, and
 * DeleteEntireBatch removes every row carrying one batch ID.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.RalreTroManagement.DapperRepoModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public class EmployeeWorkingHoursDapperRepo : DapperRepository<EmployeeWorkingHours>
    {
        public EmployeeWorkingHoursDapperRepo(string connstr, string providerName, string keyColumn)
                : base(connstr, providerName, keyColumn)
        {

        }

        public EmployeeWorkingHoursDapperRepo(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {

        }
        public override string selectSql
        {
            get
            {
                // The inner query numbers rows in {orderby} order and the outer filter keeps an
                // inclusive range, so page_start 11 and page_end 20 give rows 11 to 20, ten rows
                // in all. {orderby} is repeated outside because a subquery's order is not kept.
                return @" SELECT * FROM (
                                SELECT row_number() over ({orderby}) bt_rownum, * FROM [dbo].[company_employee_working_hours] {where}
                            ) bttmp WHERE bt_rownum >= {page_start} AND bt_rownum <= {page_end} {orderby} ";
            }
        }

        public override string countSql
        {
            get
            {
                return @" SELECT count(*) FROM [dbo].[company_employee_working_hours] {where} ";
            }
        }
        public override string insertSql
        {
            get
            {
                // OUTPUT Inserted.* returns the stored row, including the create_date and
                // last_update values that getdate() sets on the server.
                return @"INSERT INTO [dbo].[company_employee_working_hours] ([batch_id] ,[employee_code] ,[action_date] ,[action_type] ,[action_time],[has_record] ,[comments] ,[company_id] ,[create_user] ,[last_user] ,[create_date] ,[last_update]) OUTPUT Inserted.*
																				 VALUES (@batch_id ,@employee_code ,@action_date ,@action_type,@action_time  ,@has_record ,@comments ,@company_id ,@create_user ,@last_user ,getdate() ,getdate())";
            }
        }
        public override string updateSql
        {
            get
            {
                // Only the row matching record_id changes; batch_id, company_id, create_user and
                // create_date keep their inserted values.
                return @"UPDATE [dbo].[company_employee_working_hours]
						SET [employee_code] = @employee_code
						   ,[action_date] = @action_date
						   ,[action_type] = @action_type
						   ,[action_time] = @action_time
						   ,[has_record] = @has_record
						   ,[comments] = @comments
						   ,[last_user] = @last_user
						   ,[last_update] = getdate()
						OUTPUT INSERTED.*
						WHERE record_id=@record_id";
            }
        }
        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM [dbo].[company_employee_working_hours] WHERE record_id = @record_id; ";
            }
        }

        public List<string> getAvailableForDeleteBatchIDs(int company_id)
        {
            var availableBatchIDs = new List<string>();
            string cmdText = "SELECT DISTINCT batch_id FROM [dbo].[company_employee_working_hours] where company_id = " + company_id + ";";
            List<dynamic> qd = QueryContext<dynamic>(cmdText).ToList();
            if (qd != null)
            {
                (qd).ForEach(x => availableBatchIDs.Add(x.batch_id.ToString()));
            }
            foreach (var id in availableBatchIDs)
            {
                // Compares each ID's text with a fixed literal. Because the query uses DISTINCT,
                // at most one entry can match.
                if (id.Equals("00000000-0000-0000-0000-000000000000"))
                {
                    availableBatchIDs.Remove(id);
                    // Leaving the loop right after Remove stops foreach from stepping on through a
                    // list it has just changed, which would throw InvalidOperationException.
                    break;
                }
            }
            return availableBatchIDs;
        }

        public int DeleteEntireBatch(Guid batch_id)
        {
            // Deletes every row with this batch_id whatever its company_id, and writes the Guid
            // into the statement in its text form.
            string cmdText = @"DELETE FROM [dbo].[company_employee_working_hours] WHERE batch_id ='" + batch_id + "';";
            return ExecuteQuery(cmdText);
        }
    }
}
