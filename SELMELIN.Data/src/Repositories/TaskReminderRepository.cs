/*
 * Maps TaskReminder onto company_task_reminder with hand-written SQL keyed on record_id, and adds
 * two calls that work together: GetTasksWithUnsetReminders lists every reminder still unsent with
 * its task's title, and SetReminderAsSent flags one by record_id so it drops out of the next
 * listing.
 */
using System.Collections.Generic;
using System.Linq;
using BTInfra.Data.Dapper;
using Dapper;
using SELMELIN.POCOs.Tasks;

namespace SELMELIN.Data.Repositories
{
    /// <summary>
    /// Repository for the reminders set on a task; is_reminder_sent marks those that have gone out.
    /// </summary>
    public class TaskReminderRepository : DapperRepository<TaskReminder>
    {
        public TaskReminderRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public TaskReminderRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            get
            {
                return @" SELECT record_id,task_id,reminder_id,reminder_date,is_reminder_sent,create_date,create_user,last_update,last_user,company_id
                        FROM company_task_reminder {where} {orderby} ";
            }
        }
        public override string countSql
        {
            get
            {
                return @" SELECT count(*)
                        FROM company_task_reminder {where} ";
            }
        }
        public override string insertSql
        {
            get
            {
                // The RETURNING list leaves out create_date and last_update, so the returned
                // object does not get the times now() stored.
                return @"   INSERT INTO company_task_reminder(task_id,reminder_id,reminder_date,is_reminder_sent,create_date,create_user,last_update,last_user,company_id)
                            VALUES (:task_id,:reminder_id,:reminder_date,:is_reminder_sent,now(),:create_user,now(),:last_user,:company_id)
                            RETURNING record_id,task_id,reminder_id,reminder_date,is_reminder_sent,create_user,last_user,company_id
                             ";
            }
        }
        public override string updateSql
        {
            get
            {
                // task_id, company_id and the creation columns are not in the SET list, so an
                // update can't move a reminder to another task or company.
                return @"
                        UPDATE company_task_reminder
                        SET
                        reminder_id  =:reminder_id,
                        reminder_date  =:reminder_date,
                        is_reminder_sent  =:is_reminder_sent,
                        last_update  =now(),
                        last_user  =:last_user
                        WHERE record_id = :record_id
                        RETURNING record_id,task_id,reminder_id,reminder_date,is_reminder_sent,create_user,last_user,company_id
                        ";
            }
        }
        public override string deleteSql
        {
            get
            {
                return @"
                    DELETE FROM company_task_reminder WHERE record_id = :record_id
                ";
            }
        }

        /// <summary>
        /// The reminders not sent yet, with the title of their task, earliest first.
        /// </summary>
        public List<TaskReminderDTO> GetTasksWithUnsetReminders()
        {
            // Spans all companies; the inner join drops any reminder whose task_id has no row in
            // company_task, and reminder_date order puts past dates ahead of future ones, since
            // nothing compares it with the current time.
            return QueryContext<TaskReminderDTO>(@"SELECT r.record_id,r.task_id,r.reminder_id,r.reminder_date,r.company_id,t.title
                        FROM company_task_reminder r
                        INNER JOIN company_task t ON t.task_id = r.task_id
                        WHERE r.is_reminder_sent = false
                        ORDER BY r.reminder_date;").ToList();
        }

        public void SetReminderAsSent(int record_id)
        {
            // Sets the flag whatever its current value and stamps last_update, but leaves
            // last_user as it was; an unknown record_id changes nothing.
            context.conn.Execute("UPDATE company_task_reminder SET is_reminder_sent = true, last_update = now() WHERE record_id = :record_id;", new { record_id });
        }
    }
}
