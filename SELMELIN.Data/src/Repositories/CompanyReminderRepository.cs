/*
 * Stores company reminders in the company_reminder table through the Dapper base repository, which
 * is given the SQL templates below. Deleting is a soft delete that sets is_deleted, and the base
 * delete is reached only after a check that no task_action_task_reminder row still links the
 * reminder. Whether a save inserts or updates depends on reminder_id, and the My Tasks list is
 * read from a separate view.
 */
using BTInfra.Data.Dapper;
using Dapper;
using SELMELIN.POCOs;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace SELMELIN.Data.Repositories
{
    public class CompanyReminderRepository : DapperRepository<CompanyReminder>
    {
        public CompanyReminderRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public CompanyReminderRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        #region constant sql strings

        /// <summary>
        /// Numbers the filtered rows with row_number() over the same ordering used for the result,
        /// then keeps the inclusive window between {page_start} and {page_end}; for example, 1 and
        /// 10 keep rows 1 through 10.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return
                @"SELECT reminder_id, code, title, create_date, last_date, create_user, last_user, days, hours, type, company_id, is_deleted, module, entity, reminder_event
                            FROM (
                                SELECT row_number() over ({orderby}) bt_rownum, * FROM company_reminder {where}
                            ) bttmp WHERE bt_rownum >= {page_start} AND bt_rownum <= {page_end} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                return
                @"SELECT COUNT(reminder_id) 
                            FROM company_reminder {where}; ";
            }
        }

        /// <summary>
        /// Both timestamps come from the database clock, and is_deleted always starts false
        /// whatever the object holds. RETURNING hands back the stored row, including the
        /// reminder_id the database assigned.
        /// </summary>
        public override string insertSql
        {
            get
            {
                return
                @"INSERT INTO company_reminder( code, title, create_date, last_date, create_user, last_user, days, hours, company_id, is_deleted, module, entity, reminder_event, type )
						VALUES ( :code, :title, now(), now(), :create_user, :last_user, :days, :hours, :company_id, false, :module, :entity, :reminder_event, :type )
                        RETURNING reminder_id, code, title, create_date, last_date, create_user, last_user, days, hours, company_id, is_deleted, module, entity, reminder_event, type";
            }
        }
        /// <summary>
        /// create_date, create_user and is_deleted are left untouched, so an update cannot restore
        /// a soft-deleted reminder.
        /// </summary>
        public override string updateSql
        {
            get
            {
                return
                @"UPDATE company_reminder SET
                                code = :code,
                                title = :title,
                                last_date = now(),
                                last_user = :last_user,
                                hours = :hours,
                                days = :days,
                                company_id = :company_id, 
                                module = :module, 
                                entity = :entity, 
                                reminder_event = :reminder_event,   
                                type = :type
							WHERE reminder_id = :reminder_id;";
            }
        }

        /// <summary>
        /// The row is kept and only flagged, so reads must filter on is_deleted = false, as
        /// GetCompanyRemindersForMyTasks does.
        /// </summary>
        public override string deleteSql
        {
            get
            {
                return @"
                    UPDATE company_reminder SET is_deleted=true, last_date= now(), last_user=:last_user where reminder_id = :reminder_id;
                ";

            }
        }
        #endregion constant sql strings 

        /// <summary>
        /// Performs the operation to delete a company reminder based on reminder_id.
        /// </summary>
        /// <param name="selectedReminder">Selected Company Reminder Object for deletion</param>
        /// <returns>True if Action is successful, false if Reminder exists in task action reminder</returns>
        public bool MarkReminderAsDeleted(CompanyReminder selectedReminder)
        {
            // A COUNT query always returns one row, so First() below reads that count; the ids are
            // written into the SQL text rather than passed as parameters.
            string queryCount = string.Format(@"SELECT COUNT(*) FROM task_action_task_reminder WHERE reminder_id = {0} AND company_id = {1};", selectedReminder.reminder_id, selectedReminder.company_id);
            if(QueryContext<int>(queryCount).ToList().First() > 0)
            {
                return false;
            }
            // Runs deleteSql, so last_user on the object is recorded as the user who deleted it.
            base.Delete(selectedReminder);
            return true;
        }

        /// <summary>
        /// Performs the operation to update the given company reminder object
        /// </summary>
        /// <param name="selectedReminder">Company Reminder Object to be updated/inserted</param>
        /// <returns>Company Reminder Object that has been inserted/updated</returns>
        public CompanyReminder UpdateReminder(CompanyReminder selectedReminder)
        {
            // A reminder_id of 0 marks an object not yet saved: 0 goes to insertSql and returns
            // the row with its new id, while 42 runs updateSql for reminder 42.
            if(selectedReminder.reminder_id != 0)
            {
                return base.Update(selectedReminder);
            }
            else
            {
                return base.Insert(selectedReminder);
            }
        }

        /// <summary>
        /// Fetches all the available reminders for the given company
        /// </summary>
        /// <param name="CompanyID">Company ID</param>
        /// <returns>List of CompanyReminder Object</returns>
        public List<CompanyReminder> GetCompanyRemindersForMyTasks(int CompanyID)
        {
            // Reads the view instead of company_reminder, with no paging, and returns an empty
            // list when the company has no live reminders.
            string sql = "SELECT * FROM mytasks_reminders_view WHERE company_id = :company_id AND is_deleted = FALSE;";
            return context.conn.Query<CompanyReminder>(sql, new { company_id = CompanyID }).ToList();
        }
    }
}
