/*
 * Maps task history rows, each recording an action by a person on a task with a date, a type and
 * extras, through SQL templates that override the base DapperRepository's properties. It also
 * writes start and stop events to a separate table, company_task_start_stop_history. Unlike the
 * other repositories here, the action date comes from the caller rather than from the database
 * clock.
 */
using SELMELIN.POCOs.Tasks;
using SynoTo.Data.Dapper;

namespace SELMELIN.Data.Repositories
{
    public class TaskHistoryRepository : DapperRepository<TaskHistory>
	{
        public TaskHistoryRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public TaskHistoryRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            get
            {
                // There is no {orderby} token, so any ordering requested through the base
                // repository is not applied to selects, even though countSql carries one.
                return @" SELECT record_id,task_id,person_id,action_date,action_type,extras,company_id
                        FROM company_task_history {where} ";
            }
        }
        public override string countSql
        {
            get
            {
                return @" SELECT count(*)
                        FROM company_task_history {where} {orderby} ";
            }
        }
        public override string insertSql
        {
            get
            {
                // action_date is bound from the entity, so the caller decides the recorded time of
                // the action.
                return @"   INSERT INTO company_task_history(task_id,person_id,action_date,action_type,extras,company_id)
                            VALUES (:task_id,:person_id,:action_date,:action_type,:extras,:company_id)
                            RETURNING record_id,task_id,person_id,action_date,action_type,extras,company_id
                             ";
            }
        }
        public override string updateSql
        {
            get
            {
                return @"
                        UPDATE company_task_history
                        SET
                        task_id  =:task_id,
                        person_id  =:person_id,
                        record_id  =:record_id,
                        action_date  =:action_date,
                        action_type  =:action_type,
                        extras  =:extras,
                        company_id  =:company_id
                        WHERE record_id = :record_id
                        ";
            }
        }
        public override string deleteSql
        {
            get
            {
                return @"
                    DELETE FROM company_task_history WHERE record_id = :record_id
                ";
            }
        }

		/// <summary>
		/// Writes one start or stop row for a task; any other event returns without touching the
		/// database.
		/// </summary>
		public void LogStartStopAction(int taskID, POCOs.Enums.MyTasksEvent evnt, int createUser, int companyID)
		{
			if (evnt != POCOs.Enums.MyTasksEvent.StartTask && evnt != POCOs.Enums.MyTasksEvent.StopTask) { return; }

			string strsql = "";
			if (evnt == POCOs.Enums.MyTasksEvent.StartTask)
			{

				// event_id is the enum's integer value, and the description is the enum member
				// name, quoted as a SQL string literal.
				strsql = string.Format(@"INSERT INTO company_task_start_stop_history(task_id, event_id, create_user, company_id, event_description)
											VALUES ({0},{1},{2},{3},'{4}');", taskID, (int)POCOs.Enums.MyTasksEvent.StartTask
											, createUser, companyID,POCOs.Enums.MyTasksEvent.StartTask.ToString());

			}
			else
			{
				// A stop row also fills start_record_id from the database function
				// tasks_comp_task_hist_max_start for the same task id, evaluated when the insert
				// runs.
				strsql = string.Format(@"INSERT INTO company_task_start_stop_history(task_id, event_id, create_user, company_id, event_description,start_record_id)
											VALUES ({0},{1},{2},{3},'{4}',tasks_comp_task_hist_max_start({0}));", taskID, (int)POCOs.Enums.MyTasksEvent.StopTask
											, createUser, companyID, POCOs.Enums.MyTasksEvent.StopTask.ToString());

			}

            // Runs the statement without reading any result.
            ExecuteQuery(strsql);
         }
	}
}
