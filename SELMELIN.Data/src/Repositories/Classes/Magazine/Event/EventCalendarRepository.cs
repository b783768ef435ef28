/*
 * Reads task-action rows from store_flightplan_view and two export views through the base Dapper
 * repository. The overridden select and count statements serve the base class's generic reads. The
 * custom methods build complete SQL text with string.Format, pass it to QueryContext and map each
 * row onto FlightPlanViewModel or FlightPlanPerMonthExportV1DbRecord. The class keeps no state
 * beyond what its constructors pass to the base.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using System;
using System.Linq;
using System.Collections.Generic;
using SELMELIN.POCOs.Magazine.Events;

namespace SELMELIN.Data.Repositories.Classes.Magazine.Event
{
    /// <summary>
    /// Auto generated with Chinchilla that regenerates against database at will. Feel free to add to the file
    /// but do not over-write with a generated file or it will wipe out your changes
    /// Class: EventCalendarRepository
    /// </summary>
    public class EventCalendarRepository : DapperRepository<FlightPlanViewModel>
    {

        public EventCalendarRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public EventCalendarRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        /// <summary>
        /// Rows come from store_flightplan_view. countSql counts task_action_id over the same view,
        /// so a count and a listing that share a filter cover the same rows.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @" SELECT task_action_id,action_code,status,description,action_title,start_date,due_date,department_id, 
                        department_description,category_id,category_description,store_id,store_description,task_id,task_action_description,
                        task_action_department,parent_task_id,task_code,area_id,area_id,group_id,show_in_flight_plan,base_schedule_action_id,iteration_number,
                        total_store_tasks,completed_store_tasks,overdue_store_tasks
                        FROM store_flightplan_view {where}";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count (task_action_id) FROM store_flightplan_view {where}";
            }
        }

        /// <summary>
        /// The insert, update and delete statements throw NotImplementedException as soon as they
        /// are read, so writing through the base repository fails for this type.
        /// </summary>
        public override string insertSql
        {
            get { throw new NotImplementedException(); }
        }

        public override string updateSql
        {
            get { throw new NotImplementedException(); }
        }

        public override string deleteSql
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The WHERE keyword is already in the text, so whereClause must be the bare condition,
        /// such as "store_id = 4". An empty string leaves a dangling WHERE. The column list is
        /// shorter than selectSql's, so columns it does not select keep their defaults in the
        /// returned models.
        /// </summary>
        public List<FlightPlanViewModel> GetActionsByFilters(string whereClause)
        {

              string query = string.Format(@"
                        SELECT task_action_id,action_code,action_title,status,start_date, due_date, description, department_description, store_id, area_id, group_id, 
	                    category_description,store_id, show_in_flight_plan, base_schedule_action_id, iteration_number, total_store_tasks, completed_store_tasks, overdue_store_tasks
                        FROM store_flightplan_view WHERE {0}", whereClause);

            return QueryContext<FlightPlanViewModel>(query).ToList();
        }

        /// <summary>
        /// Get the records for Date Range, we need for Event Calendar. 
        /// We will get the first Action that currently plotted
        /// </summary>
        public FlightPlanViewModel EarliestStartDateOfActionByStore(int store_id, int company_id)
        {
            string sql = string.Format(@"SELECT DISTINCT
	                                        ON (task_action_id, start_date) task_action_id,
	                                        action_code,
	                                        action_title,
	                                        status,
	                                        start_date,
	                                        due_date
                                        FROM
	                                        store_flightplan_view
                                        WHERE
	                                        store_id = {0}
                                        AND company_id = {1}
                                        ORDER BY 
	                                        start_date DESC 
                                        LIMIT 1;", store_id, company_id);

            // Returns null when the store and company have no rows in the view.
            return QueryContext<FlightPlanViewModel>(sql).FirstOrDefault();
        }

        /// <summary>
        /// Unlike GetActionsByFilters, no WHERE keyword is added here. WhereClause must carry its
        /// own WHERE, or be empty to read every row. DISTINCT drops identical rows, and the ORDER
        /// BY sorts by category_action, then task action, then start date.
        /// </summary>
        public List<FlightPlanPerMonthExportV1DbRecord> GetPerMonthReportFlightPlanV1Records(string WhereClause)
        {
            string sql = string.Format(@"SELECT DISTINCT header.* FROM task_action_store_data_view header
                                                {0}
                                                ORDER BY
	                                                header.category_action ASC,header.task_action_id ASC,header.start_date;", WhereClause);
            return QueryContext<FlightPlanPerMonthExportV1DbRecord>(sql).ToList();
        }

        /// <summary>
        /// Retrieves records for Actions.
        /// </summary>

        public List<FlightPlanPerMonthExportV1DbRecord> GetActions(int company_id)
        {
            // Returns every export row for the company, earliest start_date first. An unknown
            // company gives an empty list.
            string sql = string.Format(@"SELECT *
                                              FROM flightplan_per_month_export_v1_view where company_id = {0} ORDER BY start_date ASC;", company_id);

            return QueryContext<FlightPlanPerMonthExportV1DbRecord>(sql).ToList();
        }
    }
}
