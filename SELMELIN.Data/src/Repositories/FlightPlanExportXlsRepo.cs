/*
 * Supplies a read-only SQL query that exports flight plan actions as ActionStoreExcel rows. The
 * query filters flight_plan_actions_export_view through a {where} token and keeps one row per
 * action and store. It then attaches the terminating person and a comma-separated list of action
 * history types, and ends with an {orderby} token. Only the select text can be used; reading the
 * count, insert, update or delete statement throws NotSupportedException.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using System;

namespace SELMELIN.Data.Repositories
{
    /// <summary>
    /// Every statement property except selectSql throws, so any base-class operation that reads one
    /// of them fails before SQL is built or sent.
    /// </summary>
    public class FlightPlanExportXlsRepo : DapperRepository<ActionStoreExcel>
    {
        public FlightPlanExportXlsRepo(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public FlightPlanExportXlsRepo(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

		/// <summary>
		/// The {where} token sits inside the derived table, so filters apply to view rows before
		/// de-duplication and may use the header alias. The {orderby} token comes after the outer
		/// GROUP BY, so it sorts the grouped result and can refer to src, person or output column
		/// names.
		/// </summary>
		public override string selectSql
		{
			get
			{
				// DISTINCT ON keeps one row for each (task_action_id, store_id) pair, and with no
				// ORDER BY inside, the query does not fix which view row survives. task_code pads
				// task_id with zeros to eight characters, so 42 becomes 00000042; PostgreSQL lpad
				// cuts longer values to eight. terminate_info is built with ||, so it is NULL when
				// no termination record joins. action_history is a correlated string_agg and is
				// NULL for an action without history. The outer history joins multiply rows that
				// GROUP BY folds back, but distinct terminating persons still yield separate rows.
				return @"
                        SELECT src.task_action_id,src.code,src.title,src.description,src.department_id,src.category_id,
                        src.start_date,src.due_date,src.status,src.priority,src.show_in_flight_plan,src.base_schedule_action_id,src.recurrence_schedule,
                        src.last_recurrence_date,src.date_iteration_type,src.cron_trigger,src.yearly_count,src.""Department"",src.""Category"",src.store_id,
                        src.company_id,src.""Store"",src.""StoreStatisticsTotalTasks"",src.""StoreStatisticsEstimatedWorkhoursTotal"",src.""StoreStatisticsCompletedTasks"",src.""StoreStatisticsNotDoableTasks"",
                        src.""StoreStatisticsLateTasks"",src.""StoreStatisticsPctCompleted"",src.store_last_update,src.store_start_date,person.employee_code,person.first_name,person.last_name,
                        src.task_code,src.task_action_title,src.task_action_description,
                        'Terminated by ' || person.employee_code || '  ' || person.first_name || '  ' || person.last_name AS terminate_info,
                        (SELECT string_agg(ht.type_description::text, ',') 
				            FROM company_task_action_history h LEFT JOIN company_task_action_history_types ht on ht.type_id = h.action_type
				            WHERE h.task_action_id = src.task_action_id) AS action_history
                        FROM (
                                SELECT DISTINCT ON (header.task_action_id,header.store_id) header.task_action_id,header.action_code as code,header.title,header.description,header.department_id,header.category_id,
                                header.start_date,header.due_date,header.status,header.priority,header.show_in_flight_plan,header.base_schedule_action_id,header.recurrence_schedule,
                                header.last_recurrence_date,header.date_iteration_type,header.cron_trigger,header.yearly_count,header.""Department"",header.""Category"",header.store_id,
                                header.company_id,header.""Store"",header.""StoreStatisticsTotalTasks"",header.""StoreStatisticsEstimatedWorkhoursTotal"",header.""StoreStatisticsCompletedTasks"",header.""StoreStatisticsNotDoableTasks"",
                                header.""StoreStatisticsLateTasks"",header.""StoreStatisticsPctCompleted"",header.store_last_update,header.store_start_date,
                                lpad(header.task_id::text, 8, '0'::text) AS task_code,header.task_action_title,header.task_action_description
                                FROM flight_plan_actions_export_view header
                                {where}
                        )src
                        LEFT JOIN company_task_action_terminate_history ON company_task_action_terminate_history.task_action_id = src.task_action_id
                        LEFT JOIN person ON person.person_id = company_task_action_terminate_history.person_id
                        LEFT JOIN company_task_action_history action_history ON action_history.task_action_id = src.task_action_id
                        LEFT JOIN company_task_action_history_types ht on ht.type_id = action_history.action_type
                        GROUP BY src.task_action_id,src.code,src.title,src.description,src.department_id,src.category_id,
                        src.start_date,src.due_date,src.status,src.priority,src.show_in_flight_plan,src.base_schedule_action_id,src.recurrence_schedule,
                        src.last_recurrence_date,src.date_iteration_type,src.cron_trigger,src.yearly_count,src.""Department"",src.""Category"",src.store_id,
                        src.company_id,src.""Store"",src.""StoreStatisticsTotalTasks"",src.""StoreStatisticsEstimatedWorkhoursTotal"",src.""StoreStatisticsCompletedTasks"",src.""StoreStatisticsNotDoableTasks"",
                        src.""StoreStatisticsLateTasks"",src.""StoreStatisticsPctCompleted"",src.store_last_update,src.store_start_date,person.employee_code,person.first_name,person.last_name,src.task_code,src.task_action_title,src.task_action_description
                        {orderby}
                ;";
			}
		}

		/// <summary>
		/// Counting is not offered for this export, so paging that relies on a total cannot be used
		/// with this repository.
		/// </summary>
		public override string countSql
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public override string insertSql
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public override string updateSql
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public override string deleteSql
		{
			get
			{
				throw new NotSupportedException();
			}
		}
	}
}
