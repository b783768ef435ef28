/*
 * Saves reminders for task action tasks in task_action_task_reminder and reads them back through
 * task_action_task_reminder_view. The query properties give the DapperRepository base its select,
 * count, insert, update and delete SQL. The extra methods take TaskActionTaskReminderDTO objects:
 * insert, update and delete first build a TaskActionTaskReminder entity from the DTO and call the
 * base Insert, Update or Delete, while the list method queries the view directly and maps rows to
 * DTOs.
 */
using System.Collections.Generic;
using System.Linq;
using BTInfra.Data;
using Npgsql;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using log4net;
using log4net.Config;

namespace SELMELIN.Data.Repositories
{
	public class TaskActionTaskReminderRepository : DapperRepository<TaskActionTaskReminder>
    {
        #region Constructors
        /// <summary>
        /// Constructor of TaskActionTaskReminderRepository.
        /// </summary>
        /// <param name="connstr"></param>
        /// <param name="providerName"></param>
        /// <param name="keyColumn"></param>
        public TaskActionTaskReminderRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        { }

        /// <summary>
        /// Constructor of TaskActionTaskReminderRepository.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="keyColumn"></param>
        public TaskActionTaskReminderRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        { }
        #endregion

        #region Queries

        public override string selectSql
        {
            get  
            {
                return @" SELECT record_id, task_action_task_id, task_action_id, reminder_id, reminder_date, create_date, create_user, last_update, last_user, company_id
						FROM task_action_task_reminder {where} {orderby}  ";
            }
        }

        public override string countSql
        {
            get 
            {
                return @" SELECT count(record_id)
                        FROM task_action_task_reminder {where} {orderby} "; 
            
            }
        }
        public override string insertSql
        {
            get
            {
                // The insert stamps create_date and last_update with now() on the server, while
                // reminder_date is taken from the object.
                return @"	INSERT INTO task_action_task_reminder(  task_action_task_id, task_action_id, reminder_id, reminder_date, create_date, create_user, last_update, last_user, company_id)
							VALUES ( :task_action_task_id, :task_action_id, :reminder_id, :reminder_date, now(), :create_user, now(), :last_user, :company_id)
							RETURNING record_id, task_action_task_id, task_action_id, reminder_id, reminder_date, create_date, create_user, last_update, last_user, company_id";
            }
        }

        public override string updateSql
        {
            get
            {
                // Unlike the insert, this update writes create_date, create_user and last_update
                // straight from the object. The entity must therefore carry the stored creation
                // values and a current last_update, or those columns take whatever the object
                // holds.
                return @"	UPDATE task_action_task_reminder 
							    SET task_action_task_id=:task_action_task_id,
                                task_action_id=:task_action_id,
							    reminder_id=:reminder_id, 
                                reminder_date=:reminder_date,
							    create_date=:create_date,
							    create_user=:create_user,
						        last_update=:last_update,
							    last_user=:last_user, 
							    company_id=:company_id
							WHERE record_id=:record_id
							    RETURNING record_id, task_action_task_id, task_action_id, reminder_id, reminder_date, create_date, create_user, last_update, last_user, company_id
                    ";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"
                    DELETE FROM task_action_task_reminder WHERE record_id = :record_id
                ";
            }
        }
        #endregion
        #region additional methods for insert date

        /// <summary>
        /// Inserts a task action task reminder.
        /// </summary>
        /// <param Name="rawReminder">object of TaskActionTaskReminderDTO</param>
        /// <returns> TaskActionTaskReminderDTO with its new record id </returns>
        public TaskActionTaskReminderDTO InsertTaskActionTaskReminder(TaskActionTaskReminderDTO rawReminder)
        {
            // The DTO is turned into the entity type because the base Insert works on
            // TaskActionTaskReminder.
            var VarReminder = new TaskActionTaskReminder(rawReminder);
            // The entity returned by Insert replaces the local one and is the source of the
            // record_id copied below.
            VarReminder = this.Insert(VarReminder);
            // Only record_id is copied back, so the DTO keeps its own values for fields such as
            // create_date rather than those the database set. The same DTO instance that came in
            // is returned.
            rawReminder.record_id = VarReminder.record_id;
            
            return rawReminder;
        }

        /// <summary>
        /// Deletes a task action task reminder.
        /// </summary>
        /// <param Name="rawReminder"></param>
        /// <returns></returns>
        public void DeleteTaskActionTaskReminder(TaskActionTaskReminderDTO rawReminder)
        {
            // deleteSql binds only :record_id, so of the DTO's fields only record_id decides which
            // row is removed.
            var VarReminder = new TaskActionTaskReminder(rawReminder);
            this.Delete(VarReminder);
        }

        /// <summary>
        /// Gets reminders using a where clause.
        /// </summary>
        /// <param Name="WhereClause"></param>
        /// <returns></returns>
        public List<TaskActionTaskReminderDTO> GetTaskActionRemindersList(string WhereClause)
        {
            // Reads from the reminder view rather than the table. WhereClause follows the WHERE
            // keyword, so it must be a bare condition, and an empty string makes the statement
            // invalid. Braces inside it pass through unchanged because it is a format argument.
            string stringSQL = string.Format(@"SELECT * FROM task_action_task_reminder_view WHERE {0};", WhereClause);
            // No match gives an empty list.
            return QueryContext<TaskActionTaskReminderDTO>(stringSQL).ToList();
        }

        /// <summary>
        /// Updates a task action task reminder.
        /// </summary>
        /// <param Name="rawReminder">object of TaskActionTaskReminderDTO</param>
        public void UpdateTaskActionTaskReminder(TaskActionTaskReminderDTO rawReminder)
        {
            // Whatever Update returns is discarded, so the DTO does not receive values changed by
            // the database.
            var VarReminder = new TaskActionTaskReminder(rawReminder);
            this.Update(VarReminder);
        }
        #endregion
    }
}
