/*
 * Supplies the SQL for a Dapper-based repository over the company_competition table, as property
 * overrides of its base class, and adds two batch-level operations. The select and count templates
 * carry brace tokens that must be replaced before they are valid SQL. Insert and update return the
 * affected row through OUTPUT. Batch IDs are listed per company as strings, and a batch is deleted
 * by its GUID.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.RalreTroManagement.DapperRepoModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    /// <summary>
    /// Maps Competition rows, whose members need to match the @ parameter names used in the
    /// statements below.
    /// </summary>
    public class CompanyCompetitionDapperRepo : DapperRepository<Competition>
    {
        /// <summary>
        /// Each constructor only forwards to the base class, either with connection details or with
        /// an existing DapperContext.
        /// </summary>
        public CompanyCompetitionDapperRepo(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public CompanyCompetitionDapperRepo(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }
        public override string selectSql
        {
            get
            {
                // {orderby} appears twice: inside over() to number the rows, and at the end to
                // order the page itself. The bounds are inclusive, so page_start 11 and page_end
                // 20 return ten rows.
                return " SELECT * FROM (\r\n                                SELECT row_number() over ({orderby}) bt_rownum, * FROM [dbo].[company_competition] {where}\r\n                            ) bttmp WHERE bt_rownum >= {page_start} AND bt_rownum <= {page_end} {orderby} ";
            }
        }
        public override string countSql
        {
            get
            {
                // The same {where} token as in selectSql, so a count matches the rows that the
                // paging spans.
                return " SELECT count(*) FROM [dbo].[company_competition] {where} ";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update come from getdate() rather than from parameters, and
                // OUTPUT Inserted.* hands back the stored row, including any column the database
                // fills.
                return "INSERT INTO [dbo].[company_competition] ([batch_id] ,[action_date_from] ,[action_date_to] ,[rival] ,[ship]" +
                        ",[port_from] ,[port_to] , [number_of_routes], [number_of_passengers], [number_of_small_cars], [number_of_big_cars], [number_of_tracks], [number_of_bikes]" +
                        ", [number_of_route], [scheduled_date], [real_date], [scheduled_depart_time], [scheduled_arrive_time], [real_depart_time], [real_arrive_time], [company_id] ,[create_user] ,[last_user] ,[create_date]" +
                        " ,[last_update]) OUTPUT Inserted.*\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t" +
                        " VALUES (@batch_id ,@action_date_from ,@action_date_to ,@rival,@ship ,@port_from ,@port_to ,@number_of_routes ,@number_of_passengers ,@number_of_small_cars" +
                        ", @number_of_big_cars, @number_of_tracks, @number_of_bikes ,@number_of_route, @scheduled_date, @real_date, @scheduled_depart_time, @scheduled_arrive_time, @real_depart_time" +
                        ", @real_arrive_time, @company_id, @create_user, @last_user, getdate() ,getdate())";
            }
        }
        public override string updateSql
        {
            get
            {
                // Sets is_deleted and is_used, which the insert does not name, and leaves batch_id
                // and create_date unchanged. If no row has that record_id, OUTPUT returns nothing.
                return "UPDATE [dbo].[company_competition]\r\n\t\t\t\t\t\tSET [action_date_from] = @action_date_from\r\n\t\t\t\t\t\t   " +
                    ",[action_date_to] = @action_date_to\r\n\t\t\t\t\t\t   ,[rival] = @rival\r\n\t\t\t\t\t\t   " +
                    ",[ship] = @ship\r\n\t\t\t\t\t\t   ,[port_from] = @port_from\r\n\t\t\t\t\t\t   ,[port_to] = @port_to\r\n\t\t\t\t\t\t   " +
                    ",[number_of_routes] = @number_of_routes\r\n\t\t\t\t\t\t   " +
                    ",[number_of_passengers] = @number_of_passengers\r\n\t\t\t\t\t\t   " +
                    ",[number_of_small_cars] = @number_of_small_cars\r\n\t\t\t\t\t\t   " +
                    ",[number_of_big_cars] = @number_of_big_cars\r\n\t\t\t\t\t\t   " +
                    ",[number_of_tracks] = @number_of_tracks\r\n\t\t\t\t\t\t   " +
                    ",[number_of_bikes] = @number_of_bikes\r\n\t\t\t\t\t\t   ,[number_of_route] = @number_of_route\r\n\t\t\t\t\t       " +
                    ",[scheduled_date] = @scheduled_date\r\n\t\t\t\t\t\t   ,[real_date] = @real_date\r\n\t\t\t\t\t\t   " +
                    ",[scheduled_depart_time] = @scheduled_depart_time\r\n\t\t\t\t\t\t   " +
                    ",[scheduled_arrive_time] = @scheduled_arrive_time\r\n\t\t\t\t\t\t   " +
                    ",[real_depart_time] = @real_depart_time\r\n\t\t\t\t\t\t   " +
                    ",[real_arrive_time] = @real_arrive_time\r\n\t\t\t\t\t\t   " +
                    ",[is_deleted] = @is_deleted\r\n\t\t\t\t\t\t   ,[create_user] = @create_user\r\n\r\n\t\t\t\t\t\t   " +
                    ",[last_user] = @last_user\r\n\t\t\t\t\t\t   ,[last_update] = getdate()\r\n" +
                    "\t\t\t\t\t\t   ,[company_id] = @company_id\r\n\t\t\t\t\t\t   ,[is_used] = @is_used\r\n\t\t\t\t\t\tOUTPUT INSERTED.*\r\n\t\t\t\t\t\t" +
                    "WHERE record_id=@record_id";
            }
        }
        public override string deleteSql
        {
            get
            {
                return "DELETE FROM [dbo].[company_competition] WHERE record_id = @record_id; ";
            }
        }

        public List<string> getAvailableForDeleteBatchIDs(int company_id)
        {
            List<string> availableBatchIDs = new List<string>();
            // company_id is an int, so it is joined into the text as plain digits. DISTINCT yields
            // each batch once.
            string sql = "SELECT DISTINCT batch_id FROM [dbo].[company_competition] where company_id = " + company_id + ";";

            List<dynamic> batchIDs = base.QueryContext<dynamic>(sql).ToList();
            if (batchIDs != null)
                batchIDs.ForEach(x => { availableBatchIDs.Add(x.batch_id.ToString()); });

            //remove default value of batch if exists
            foreach (string bathID in availableBatchIDs)
            {
                if (bathID.Equals("00000000-0000-0000-0000-000000000000"))
                {
                    // The break is required because removing from a list during foreach makes the
                    // next iteration throw. DISTINCT ensures that there is at most one match.
                    availableBatchIDs.Remove(bathID);
                    break;
                }
            }
            return availableBatchIDs;
        }

        public int DeleteEntireBatch(Guid batch_id)
        {
            // The Guid is formatted inside quotes, and every row of that batch is removed
            // regardless of company. The result is whatever ExecuteQuery reports.
            string sql = "DELETE FROM [dbo].[company_competition] WHERE batch_id ='" + batch_id + "';";
            return ExecuteQuery(sql);
        }
    }
}
