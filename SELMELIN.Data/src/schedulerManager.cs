/*
 * Reads and writes a person's calendar events through the Entity Framework context, and manages
 * two kinds of job schedules: Schedule rows mirrored as Windows Task Scheduler tasks, and
 * CompanyCronSchedule rows whose changes are queued as QuartzTaskOperation rows. The calendar
 * methods share the injected context and the PersonManager built on it, which turns a username
 * into a person id before each query or write. Company and person values mostly come from
 * CurrentProfile.LoginUser rather than from arguments. Every task name here is built as
 * "SELMELIN_Schedule_" plus the schedule id, so SaveSchedule upserts the row first to get that id,
 * and the action and delete methods find the task by rebuilding the name. Most public methods
 * catch exceptions, log them through ErrorHandler and return null, false or 0 instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Dynamic;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.Data_Helpers;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Helpers;
using Microsoft.Win32.TaskScheduler;

using Task = Microsoft.Win32.TaskScheduler.Task;
using Binarytree.Data.Enums;

namespace SELMELIN.Data
{
    /// <summary>
    /// Holds no state besides the injected context and the PersonManager built on it; the Schedule
    /// and cron methods open their own SQLExecute connection for each call through
    /// ConnectionHelpers and never touch the context.
    /// </summary>
    public class schedulerManager
    {
        /// <summary>
        /// Shared by the calendar-event methods and by ProfileManager; the caller supplies it, and
        /// nothing in this class disposes it.
        /// </summary>
        private ApplicationDbContext db { get; set; }
        /// <summary>
        /// ProfileManager is created on the same context instance, so username lookups and event
        /// queries run against one context.
        /// </summary>
        public schedulerManager(ApplicationDbContext dbCtx)
        {
            db = dbCtx;
            ProfileManager = new PersonManager(db);
        }

        /// <summary>
        /// Used only to turn a username into a person id with GetIDfromUsername before the event
        /// queries and writes.
        /// </summary>
        private PersonManager ProfileManager { get; set; }

        //get events
        public object GetEvents(LoginInfo LoginUser, string language)
        {
            // The company comes from CurrentProfile rather than from LoginUser, and it filters
            // only the Requests side of the query below; the Events side is filtered by
            // LoginUser.person_id alone.
            int CompanyID = CurrentProfile.LoginUser.company;
            try
            {
                // The person's schedules are inner-joined to their status, so an event whose
                // status_id has no status row is left out. Union, unlike Concat, also merges rows
                // that are equal in every projected field. The query is deferred and runs only
                // when the foreach below enumerates it.
                var Events = (from o in db.datetime_schedules
                              where
                              o.person_id == LoginUser.person_id
                              join status in db.datetime_schedule_status on o.status_id equals status.status_id
                              select new
                              {
                                  // Both projections must declare the same property names, in the
                                  // same order and with the same types, or Union will not compile;
                                  // a field added here needs a matching column or constant on the
                                  // Requests side. The type string is what the loop below branches
                                  // on.
                                  type = "Events", //"Events" or "Requests"
                                  company_id = o.company_id,
                                  schedule_id = o.schedule_id,
                                  subject = o.subject,
                                  message = o.message,
                                  datefrom = o.start_date,
                                  dateto = o.end_date,
                                  timefrom = o.start_time,
                                  timeto = o.end_time,
                                  person_id = o.person_id,
                                  send_mail = (int)o.send_mail,
                                  send_message = (int)o.send_message,
                                  send_notify = (int)o.send_notify,
                                  allDay = o.allDay,
                                  status_id = status.status_id,
                                  color = status.status_color,
                                  create_user = "",
                                  create_date = o.create_date,
                                  create_time = o.create_time
                              })
                 //join requests
                 .Union(db.quote_request
                 .Where(c => c.company_id == CompanyID)
                 .OrderByDescending(c => c.create_date)
                 .ThenByDescending(c => c.create_time)
                 .Select(c => new
                 {
                     type = "Requests", //"Events" or "Requests"
                     company_id = c.company_id,
                     schedule_id = c.quote_id,
                     subject = c.quote_descr,
                     message = c.comments,
                     datefrom = c.datefrom,
                     dateto = c.dateto,
                     timefrom = c.timefrom,
                     timeto = c.timeto,
                     person_id = 0,
                     send_mail = 0,
                     send_message = 0,
                     send_notify = 0,
                     allDay = false,
                     status_id = c.status,
                     color = "",
                     create_user = c.create_user,
                     create_date = c.create_date,
                     create_time = c.create_time
                 }));

                // Filled from both sides of the union and returned, possibly empty, when the query
                // succeeds.
                List<scheduleEvent> events = new List<scheduleEvent>();
                // Supplies the localized request statuses whose codes are appended to request
                // subjects.
                listManager listManager = new listManager(db);

                if (Events != null)
                {
                    // Enumerating Events executes the combined query; a database error here is
                    // caught below and turns the whole result into null.
                    foreach (var s in Events)
                    {
                        // Fetched with the caller's language; only the request branch reads it.
                        List<Generic_ListItem> requestStatuses = listManager.RequestStatus(language);

                        // Only requests with a nonzero status take this branch. A request with
                        // status 0 falls to the else branch, so it is listed for every license,
                        // with the empty color, allDay false and the zero send flags set by its
                        // projection.
                        if (s.type == "Requests" && s.status_id != 0)
                        {
                            scheduleEvent e = new scheduleEvent();
                            e.company_id = s.company_id;
                            e.schedule_id = s.schedule_id;
                            e.type = s.type;                      
                            e.message = s.message;
                            e.status_id = s.status_id;
                            // The status code is looked up by id and appended in parentheses
                            // followed by two dots: subject "Roof" with code "A" becomes "Roof
                            // (A..)". First throws when no status has that id, and the catch then
                            // makes the whole method return null.
                            e.subject = s.subject + " (" + requestStatuses.Where(status => status.id == s.status_id).Select(item => item.code).First() + "..)";
                            // A datefrom in year 1 is the DateTime default, meaning no date was
                            // set; the request is then placed on its create_date for both start
                            // and end.
                            if (s.datefrom.Year == 1)
                            {
                                // Month and day are zero-padded to two digits but the year is not,
                                // so month 3 becomes "03" while the year keeps its plain digits.
                                e.startDate = Convert.ToString(s.create_date.Year + "-" + s.create_date.Month.ToString("00") + "-" + s.create_date.Day.ToString("00"));
                                e.endDate = Convert.ToString(s.create_date.Year + "-" + s.create_date.Month.ToString("00") + "-" + s.create_date.Day.ToString("00"));
                            }
                            else
                            {
                                // With a real datefrom, start and end come from datefrom and
                                // dateto; dateto is used as it stands, without its own year-1
                                // check.
                                e.startDate = Convert.ToString(s.datefrom.Year + "-" + s.datefrom.Month.ToString("00") + "-" + s.datefrom.Day.ToString("00"));
                                e.endDate = Convert.ToString(s.dateto.Year + "-" + s.dateto.Month.ToString("00") + "-" + s.dateto.Day.ToString("00"));
                            }
                            // Times are copied as they are; the all-day flag is derived from the
                            // start time below rather than read from a column.
                            e.startTime = s.timefrom;
                            e.endTime = s.timeto;
                            // Only the hour is tested: a start of 00:45 has Hours 0 and makes the
                            // request all-day, while 09:00 does not.
                            if (s.timefrom.Hours == 0)
                            {
                                e.allday_event = true;
                            }
                            else
                            {
                                e.allday_event = false;
                            }
                            // These are the zeros the Requests projection put in, since requests
                            // carry no send columns of their own.
                            e.sendmail = s.send_mail;
                            e.sendmsg = s.send_message;
                            e.sendnotify = s.send_notify;
                            //Depending user license show or not
                            if (CurrentProfile.LoginUser.license == (int)LicenseType.Admin)
                            {
                                events.Add(e);
                            }
                            else if (CurrentProfile.LoginUser.license == (int)LicenseType.Supervisor && s.create_user == LoginUser.username)
                            {
                                events.Add(e);
                            }
                        }
                        else
                        {
                            // Events, and requests with status 0, are copied field for field,
                            // keeping the stored all-day flag and the status color from the join.
                            scheduleEvent e = new scheduleEvent();
                            e.company_id = s.company_id;
                            e.schedule_id = s.schedule_id;
                            e.type = s.type;                         
                            e.message = s.message;
                            e.subject = s.subject;
                            e.allday_event = s.allDay;
                            // Dates become year-month-day strings as in the request branch; start
                            // and end times are copied separately.
                            e.startDate = Convert.ToString(s.datefrom.Year + "-" + s.datefrom.Month.ToString("00") + "-" + s.datefrom.Day.ToString("00"));
                            e.startTime = s.timefrom;
                            e.endDate = Convert.ToString(s.dateto.Year + "-" + s.dateto.Month.ToString("00") + "-" + s.dateto.Day.ToString("00"));
                            e.endTime = s.timeto;
                            e.color = s.color;
                            e.status_id = s.status_id;
                            e.sendmail = s.send_mail;
                            e.sendmsg = s.send_message;
                            e.sendnotify = s.send_notify;
                            events.Add(e);
                        }
                    }

                    return events;
                }
                else { return null; }
            }
            catch (Exception e)
            {
                // The exception message is logged with this method's tag and the username, and
                // null is returned, so callers treat null as failure and an empty list as no
                // events.
                ErrorHandler.ErrorLog(e.Message, "Data:schedulerManager:GetEvents", LoginUser.username);
                return null;
            }
        }

        //get event by scheduleID
        public IEnumerable<object> GetEventByID(string id, string Username)
        {
            // The company comes from CurrentProfile, not from Username, and narrows the lookup
            // together with the person and the schedule id.
            int CompanyID = CurrentProfile.LoginUser.company;

            try
            {
                // A non-numeric id makes Convert.ToInt32 throw, which the catch turns into a null
                // result; a null id converts to 0.
                int _id = Convert.ToInt32(id);
                // The event must belong to the person behind Username, so another person's
                // schedule id yields an empty list rather than that event.
                int p_id = this.ProfileManager.GetIDfromUsername(Username);
                // The inner join drops an event whose status has no row, so a valid id can still
                // produce an empty list.
                var Events = (from o in db.datetime_schedules
                              where o.person_id == p_id && o.schedule_id == _id && o.company_id == CompanyID
                              join status in db.datetime_schedule_status on o.status_id equals status.status_id
                              select new
                              {
                                  message = o.message,
                                  person_id = o.person_id,
                                  start_date = o.start_date,
                                  start_time = o.start_time,
                                  schedule_id = o.schedule_id,
                                  send_mail = o.send_mail,
                                  send_message = o.send_message,
                                  send_notify = o.send_notify,
                                  subject = o.subject,
                                  status_description = status.status_description,
                                  status_color = status.status_color,
                                  end_date = o.end_date,
                                  end_time = o.end_time,
                                  allDay = o.allDay,
                                  status_id = status.status_id,
                                  company_id = o.company_id
                              });

                // A list is returned even for a single id, holding however many rows matched.
                List<scheduleEvent> events = new List<scheduleEvent>();

                if (Events != null)
                {
                    foreach (var s in Events)
                    {
                        scheduleEvent e = new scheduleEvent();
                        e.allday_event = s.allDay;
                        // Dates are formatted as in GetEvents: year unpadded, month and day padded
                        // to two digits.
                        e.startDate = Convert.ToString(s.start_date.Year + "-" + s.start_date.Month.ToString("00") + "-" + s.start_date.Day.ToString("00"));
                        e.startTime = s.start_time;
                        e.endDate = Convert.ToString(s.end_date.Year + "-" + s.end_date.Month.ToString("00") + "-" + s.end_date.Day.ToString("00"));
                        e.endTime = s.end_time;
                        e.message = s.message;
                        e.sendmail = s.send_mail;
                        e.sendmsg = s.send_message;
                        e.sendnotify = s.send_notify;
                        e.status_id = s.status_id;
                        e.subject = s.subject;
                        e.schedule_id = s.schedule_id;
                        // The event color is the color of its status row from the join.
                        e.color = s.status_color;
                        e.company_id = s.company_id;
                        events.Add(e);
                    }

                    return events;
                }
                else { return null; }
            }
            catch (Exception e)
            {
                // Logged with the username; null is returned for both a bad id and a database
                // error.
                ErrorHandler.ErrorLog(e.Message, "Data:schedulerManager:GetEventByID", Username);
                return null;
            }
        }

        //insert event
        public scheduleEvent InsertEvent(string username, scheduleEvent dataString)
        {
            // Company and person come from the profile and the username, so a company_id inside
            // dataString is ignored.
            int CompanyID = CurrentProfile.LoginUser.company;
            int p_id = this.ProfileManager.GetIDfromUsername(username);
            // A status of 0 means "not chosen" and is stored as 1. The same stored_status_id is used for
            // the color lookup, so color and status agree.
            int stored_status_id = dataString.status_id == 0 ? 1 : dataString.status_id;

            try
            {
                // Only the fields set here are written; any other column of the new row keeps its
                // default.
                datetime_schedules d = new datetime_schedules();
                d.company_id = CompanyID;
                d.message = dataString.message;
                d.person_id = p_id;
                // A null startDate means today.
                d.start_date = dataString.startDate == null ? DateTime.Today : Convert.ToDateTime(dataString.startDate);
                d.start_time = dataString.startTime;
                // A null endDate falls back to startDate. When both are null the start is today
                // but the end is DateTime.MinValue, because Convert.ToDateTime returns MinValue
                // for a null string.
                d.end_date = dataString.endDate == null ? Convert.ToDateTime(dataString.startDate) : Convert.ToDateTime(dataString.endDate);
                d.end_time = dataString.endTime;
                // Convert.ToInt16 throws on values outside the short range; the catch then logs
                // and returns null before anything is added or saved.
                d.send_mail = Convert.ToInt16(dataString.sendmail);
                d.send_message = Convert.ToInt16(dataString.sendmsg);
                d.send_notify = Convert.ToInt16(dataString.sendnotify);
                d.allDay = dataString.allday_event;
                // stored_status_id was resolved before the try, so the stored status and the color
                // lookup below use the same value.
                d.status_id = Convert.ToInt16(stored_status_id);
                d.subject = dataString.subject;
                // Add only stages the row and SaveChanges writes it. Saving comes before the
                // result is built so that a key assigned by the database is on d when schedule_id
                // is copied.
                db.datetime_schedules.Add(d);
                db.SaveChanges();

                //Get status color
                string color = db.datetime_schedule_status.Where(o => o.status_id == stored_status_id).Select(o => o.status_color).FirstOrDefault();

                // The result is built from d, the values actually stored, so a status of 0 sent by
                // the caller comes back as 1.
                scheduleEvent e = new scheduleEvent();
                e.allday_event = d.allDay;
                e.startDate = Convert.ToString(d.start_date.Year + "-" + d.start_date.Month.ToString("00") + "-" + d.start_date.Day.ToString("00"));
                e.startTime = d.start_time;
                e.endDate = Convert.ToString(d.end_date.Year + "-" + d.end_date.Month.ToString("00") + "-" + d.end_date.Day.ToString("00"));
                e.endTime = d.end_time;
                e.message = d.message;
                e.sendmail = d.send_mail;
                e.sendmsg = d.send_message;
                e.sendnotify = d.send_notify;
                e.status_id = d.status_id;
                e.subject = d.subject;
                e.schedule_id = d.schedule_id;
                e.company_id = d.company_id;
                e.color = color;

                return e;
            }
            catch (Exception e)
            {
                // Null here means nothing was saved when the exception came before SaveChanges, or
                // the row exists but the result could not be built when it came after.
                ErrorHandler.ErrorLog(e.Message, "Data:schedulerManager:InsertEvent", username);
                return null;
            }
        }

        //delete event
        public bool DeleteEvent(string id, string Username)
        {
            try
            {
                // The event is matched by person and schedule id only; the company is not part of
                // this lookup.
                int p_id = this.ProfileManager.GetIDfromUsername(Username);
                int _id = Convert.ToInt32(id);
                // When no row matches, d is null; Remove then throws, and the catch logs it and
                // returns false.
                datetime_schedules d = db.datetime_schedules.Where(o => o.person_id == p_id && o.schedule_id == _id).FirstOrDefault();
                db.datetime_schedules.Remove(d);
                db.SaveChanges();
                // True means a row was found, removed and saved without an exception.
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:schedulerManager:DeleteEvent", Username);
                return false;
            }
        }

        //update event
        public scheduleEvent UpdateEvent(string id, string username, scheduleEvent dataString)
        {
            try
            {
                // Company, person and id must all match, as in GetEventByID, before anything is
                // changed.
                int CompanyID = CurrentProfile.LoginUser.company;
                int p_id = this.ProfileManager.GetIDfromUsername(username);
                int _id = Convert.ToInt32(id);

                datetime_schedules d = db.datetime_schedules.Where(o => o.person_id == p_id && o.schedule_id == _id && o.company_id == CompanyID ).FirstOrDefault();

                // No match returns null without writing, the same value a caught exception
                // produces.
                if (d != null)
                {
                    // Every editable field is overwritten from dataString, so a caller must send
                    // the full event rather than only the changed fields; a null subject, for
                    // example, is stored as null.
                    d.subject = dataString.subject;
                    d.message = dataString.message;
                    d.allDay = dataString.allday_event;
                    // End and start dates follow the same null rules as InsertEvent: end falls
                    // back to startDate, start to today.
                    d.end_date = dataString.endDate == null ? System.Convert.ToDateTime(dataString.startDate) : System.Convert.ToDateTime(dataString.endDate);
                    d.end_time = dataString.endTime;
                    d.send_mail = Convert.ToInt16(dataString.sendmail);
                    d.send_message = Convert.ToInt16(dataString.sendmsg);
                    d.send_notify = Convert.ToInt16(dataString.sendnotify);
                    d.start_date = dataString.startDate == null ? DateTime.Today : Convert.ToDateTime(dataString.startDate);
                    d.start_time = dataString.startTime;
                    // A status of 0 is stored as 1, as in InsertEvent.
                    d.status_id = Convert.ToInt16(dataString.status_id == 0 ? 1 : dataString.status_id);

                    // Nothing calls Add or Update here: d was loaded through the context, so its
                    // changes are tracked and SaveChanges writes them.
                    db.SaveChanges();

                    //Get status color
                    string color = db.datetime_schedule_status.Where(o => o.status_id == dataString.status_id).Select(o => o.status_color).FirstOrDefault();

                    // Built from the tracked entity after saving, so the caller sees the stored
                    // values rather than the raw input.
                    scheduleEvent e = new scheduleEvent();
                    e.allday_event = d.allDay;
                    e.startDate = Convert.ToString(d.start_date.Year + "-" + d.start_date.Month.ToString("00") + "-" + d.start_date.Day.ToString("00"));
                    e.startTime = d.start_time;
                    e.endDate = Convert.ToString(d.end_date.Year + "-" + d.end_date.Month.ToString("00") + "-" + d.end_date.Day.ToString("00"));
                    e.endTime = d.end_time;
                    e.message = d.message;
                    e.sendmail = d.send_mail;
                    e.sendmsg = d.send_message;
                    e.sendnotify = d.send_notify;
                    e.status_id = d.status_id;
                    e.subject = d.subject;
                    e.schedule_id = d.schedule_id;
                    e.color = color;

                    return e;
                }
                else { return null; }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:schedulerManager:UpdateEvent", username);
                return null;
            }
        }

        //update event date (drag n drop)
        public scheduleEvent UpdateDateEvent(string id, string username, scheduleEvent dataString)
        {
            try
            {
                // Matched like UpdateEvent, by company, person and id together.
                int CompanyID = CurrentProfile.LoginUser.company;
                int p_id = this.ProfileManager.GetIDfromUsername(username);
                int _id = Convert.ToInt32(id);
                datetime_schedules d = db.datetime_schedules.Where(o => o.person_id == p_id && o.schedule_id == _id && o.company_id == CompanyID ).FirstOrDefault();
                if (d != null)
                {
                    // Only the two dates change; times, subject, message, flags and status keep
                    // their stored values. End falls back to startDate when null, start to today.
                    d.end_date = dataString.endDate == null ? Convert.ToDateTime(dataString.startDate) : Convert.ToDateTime(dataString.endDate);
                    d.start_date = dataString.startDate == null ? DateTime.Today.Date : Convert.ToDateTime(dataString.startDate);

                    db.SaveChanges();

                    //Get status_id
                    var status_id = db.datetime_schedule_status.Where(o => o.status_color == dataString.color).Select(o => o.status_id).FirstOrDefault();

                    // Built from the saved row except for color, which is echoed from the request
                    // exactly as sent.
                    scheduleEvent e = new scheduleEvent();
                    e.allday_event = d.allDay;
                    e.endDate = Convert.ToString(d.end_date.Year + "-" + d.end_date.Month.ToString("00") + "-" + d.end_date.Day.ToString("00"));
                    e.endTime = d.end_time;
                    e.message = d.message;
                    e.sendmail = d.send_mail;
                    e.sendmsg = d.send_message;
                    e.sendnotify = d.send_notify;
                    e.startDate = Convert.ToString(d.start_date.Year + "-" + d.start_date.Month.ToString("00") + "-" + d.start_date.Day.ToString("00"));
                    e.startTime = d.start_time;
                    e.status_id = d.status_id;
                    e.subject = d.subject;
                    e.schedule_id = d.schedule_id;
                    e.color = dataString.color;

                    return e;
                }
                else { return null; }
            }
            catch (Exception e)
            {
                // Null means either no matching event or a caught exception; the dates are saved
                // only if SaveChanges completed.
                ErrorHandler.ErrorLog(e.Message, "Data:schedulerManager:UpdateDateEvent", username);
                return null;
            }
        }

        //get statuses
        public List<datetime_schedule_status> getStatuses()
        {
            try
            {
                // Every status row is returned, with no company or person filter; these rows
                // supply the colors and ids the event methods join on.
                var Statuses = from o in db.datetime_schedule_status select o;
                if (Statuses != null)
                {
                    return Statuses.ToList();
                }
                else { return null; }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:schedulerManager:getStatuses", "");
                return null;
            }
        }

        /// <summary>
        /// Gets a Schedule Based on the supplied ID
        /// </summary>
        /// <param name="schedule_id">The schedule id</param>
        /// <returns>The schedule based on the ID</returns>
        public Schedule GetSchedule(int schedule_id)
        {
            try
            {
                // A single-page extender whose only filter is schedule_id equals the given id;
                // GetExtender turns it into a query for PostgreSQL.
                PagingExtender pExtender = new PagingExtender { totalPages = 1, totalRows = 1, pageIndex = 0, pageSize = 10, filter = new List<FilterNode>(), sort = new List<SortNode>(), quickFilter = new List<FilterNode>() };
                pExtender.filter.Add(
                    new FilterNode
                    {
                        key = "schedule_id",
                        mark = "equals",
                        value = schedule_id.ToString()
                    }
                );
                // Only a placeholder; it is replaced by whatever Select returns.
                dynamic Schedules = new ExpandoObject();
                // Each call opens its own SQLExecute from ConnectionHelpers and disposes it when
                // the using block ends; the Entity Framework context is not involved.
                using (SQLExecute sqlExec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // In this class Select with false is assigned to lists and Select with true to
                    // single rows.
                    Schedules = sqlExec.Select<Schedule>(pExtender.GetExtender<Schedule>(dbType.postgreSQL), false);
                }
                // If Select returned something other than List<Schedule>, the as cast yields null
                // and FirstOrDefault throws, which the catch turns into null; an empty list also
                // gives null.
                return (Schedules as List<Schedule>).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:schedulerManager:GetSchedule", schedule_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Saves the schedule
        /// </summary>
        /// <param name="schedule">The schedule to Save</param>
        /// <param name="company_id">The company id</param>
        /// <param name="person_id">The person id</param>
        /// <param name="executor_path">The executor path</param>
        /// <param name="batch_size">The batch size</param>
        /// <returns></returns>
        public Schedule SaveSchedule(Schedule schedule, int company_id, int person_id, string executor_path, int batch_size, string language, string page_code)
        {
            try
            {
                // Failing validation returns the input unchanged rather than null, with nothing
                // written, so callers cannot tell a rejection from a success by a null check
                // alone.
                if (!ValidationHelpers.Validate(schedule, language, company_id, ValidationType.Schedule))
                {
                    return schedule;
                }
                Schedule sched = null;
                using (SQLExecute sqlExec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // UpSert receives person and company; its result carries the schedule_id the
                    // Windows task name is built from, which is why the row is saved before the
                    // task.
                    sched = SelmelinBaseEntity.UpSert<Schedule>(sqlExec, person_id, company_id, schedule, null);
                }

                // Without a positive id no task is registered and sched is returned as it is,
                // which may be null.
                if (sched != null && sched.schedule_id > 0)
                {
                    // A failed task registration returns null although the database row stays
                    // saved, since nothing here undoes the upsert.
                    if (!SaveScheduledTaskInWindows(sched, executor_path, batch_size))
                    {
                        return null;
                    }
                }

                return sched;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:schedulerManager:SaveSchedule", "");
                return null;
            }
        }

        /// <summary>
        /// Deletes a Schedule
        /// </summary>
        /// <param name="obj">The schedule</param>
        /// <returns>Int Success value</returns>
        public int DeleteSchedule(Schedule obj)
        {
            try
            {
                using (SQLExecute sqlExec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // A positive id means the row may have a Windows task, and that task is
                    // removed before the row. DeleteScheduledTaskInWindows catches its own errors
                    // and its result is not checked, so a missing task does not stop the row being
                    // deleted.
                    if (obj.schedule_id > 0)
                    {                       
                        DeleteScheduledTaskInWindows(obj);                
                    }
                    // Runs for every schedule, including one with an id of 0.
                    sqlExec.Delete<Schedule>(obj);
                }
                // 1 means the task step and the delete ran without an uncaught exception; 0 means
                // an exception was caught.
                return 1;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:schedulerManager:DeleteSchedule", "");
                return 0;
            }
        }

        /// <summary>
        /// Adds an action to a given Scheduled task
        /// </summary>
        /// <param name="schedule_id">The schedule id</param>
        /// <param name="action">The action</param>
        /// <returns>True if success, false if not.</returns>
        public bool AddActionToWindowsScheduledTask(int schedule_id, ExecAction action)
        {
            try
            {
                // Stays true; false comes only from the catch, so an id of 0 or a task that does
                // not exist still reports success.
                bool Success = true;

                if (schedule_id > 0)
                {
                    // The default TaskService connects to the local Task Scheduler; disposing it
                    // closes that connection.
                    using (TaskService ts = new TaskService())
                    {
                        // AllTasks searches every folder, and the task is found by the same name
                        // SaveScheduledTaskInWindows registers.
                        Task schedule_task = ts.RootFolder.AllTasks.FirstOrDefault(t => t.Name == string.Format("SELMELIN_Schedule_{0}", schedule_id));
                        if (schedule_task != null)
                        {
                            TaskDefinition td = schedule_task.Definition;
                            // An action with the same Id is removed first, so adding works as
                            // replace-by-Id rather than creating a second copy.
                            Microsoft.Win32.TaskScheduler.Action exisitng_action = td.Actions.FirstOrDefault(a => a.Id == action.Id);
                            if (exisitng_action != null)
                            {
                                td.Actions.Remove(exisitng_action);
                            }
                            td.Actions.Add(action);
                            // Changes to the definition are not persisted until RegisterChanges is
                            // called.
                            schedule_task.RegisterChanges();
                        }
                    }
                }

                return Success;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:schedulerManager:AddActionToWindowsScheduledTask", "");
                return false;
            }
        }

        /// <summary>
        /// Removes and Action from a given Scheduled task
        /// </summary>
        /// <param name="schedule_id">The schedule id</param>
        /// <param name="action_id">The action id</param>
        /// <returns>True if success, false if not.</returns>
        public bool RemoveActionFromWindowsScheduledTask(int schedule_id, string action_id)
        {
            try
            {
                // Stays true; false comes only from the catch, so an id of 0 or a missing task
                // still reports success.
                bool Success = true;

                if (schedule_id > 0)
                {
                    using (TaskService ts = new TaskService())
                    {
                        Task schedule_task = ts.RootFolder.AllTasks.FirstOrDefault(t => t.Name == string.Format("SELMELIN_Schedule_{0}", schedule_id));
                        if (schedule_task != null)
                        {
                            TaskDefinition td = schedule_task.Definition;
                            // Matched on action Id; when none matches, nothing is removed.
                            Microsoft.Win32.TaskScheduler.Action exisitng_action = td.Actions.FirstOrDefault(a => a.Id == action_id);
                            if (exisitng_action != null)
                            {
                                td.Actions.Remove(exisitng_action);
                            }                        
                            // Called even when nothing was removed, which re-registers the
                            // unchanged definition.
                            schedule_task.RegisterChanges();
                        }
                    }
                }

                return Success;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:schedulerManager:RemoveActionFromWindowsScheduledTask", "");
                return false;
            }
        }

        /// <summary>
        /// Saves a schedule in Windows
        /// </summary>
        /// <param name="schedule">The schedule</param>
        /// <returns>True if saved, false if not.</returns>
        private bool SaveScheduledTaskInWindows(Schedule schedule, string executor_path, int batch_size)
        {
            try
            {
                bool Success = true;

                using (TaskService ts = new TaskService())
                {
                    // A fresh definition is built on every save, so triggers of an existing task
                    // are never merged in; only its executable actions are carried over further
                    // down.
                    TaskDefinition td = ts.NewTask();

                    // The description carries the same string as the task name, for example
                    // "SELMELIN_Schedule_42" for schedule 42.
                    td.RegistrationInfo.Description = string.Format("SELMELIN_Schedule_{0}", schedule.schedule_id);

                    //Trigger
                    if (schedule.trigger_type == (int)ScheduleTriggerType.OneTime)
                    {
                        // A one-time trigger fires once at start_date.
                        var tt = new TimeTrigger() { StartBoundary = schedule.start_date, Enabled = true };

                        // The delay amount and its unit are combined: advanced_random_delay 15
                        // with unit MINS gives 15 minutes. A null amount counts as 0, and a unit
                        // outside the four cases leaves the delay at zero.
                        if (schedule.advanced_random_delay_active)
                        {
                            int delay = schedule.advanced_random_delay.HasValue ? schedule.advanced_random_delay.Value : 0;
                            TimeSpan tt_randomDelay = new TimeSpan(0, 0, 0);
                            switch ((ScheduleRandomDelayType)schedule.advanced_random_delay_type)
                            {
                                case ScheduleRandomDelayType.SECS: tt_randomDelay = tt_randomDelay.Add(new TimeSpan(0, 0, 0, delay)); break;
                                case ScheduleRandomDelayType.MINS: tt_randomDelay = tt_randomDelay.Add(new TimeSpan(0, 0, delay, 0)); break;
                                case ScheduleRandomDelayType.HOURS: tt_randomDelay = tt_randomDelay.Add(new TimeSpan(0, delay, 0, 0)); break;
                                case ScheduleRandomDelayType.DAYS: tt_randomDelay = tt_randomDelay.Add(new TimeSpan(delay, 0, 0, 0)); break;
                            }

                            tt.RandomDelay = tt_randomDelay;
                        }

                        // Repetition, time limit and expiry are applied the same way for every
                        // trigger type.
                        AddAdvancedSettingsToTrigger(tt, schedule);

                        td.Triggers.Add(tt);
                    }
                    else if (schedule.trigger_type == (int)ScheduleTriggerType.Daily)
                    {
                        // The constructor's interval of 1 is replaced by daily_recur_every_days,
                        // so a value of 3 runs every third day; the value is cast to short.
                        var dt = new DailyTrigger(1) { StartBoundary = schedule.start_date, Enabled = true, DaysInterval = (short)schedule.daily_recur_every_days };

                        if (schedule.advanced_random_delay_active)
                        {
                            int delay = schedule.advanced_random_delay.HasValue ? schedule.advanced_random_delay.Value : 0;
                            TimeSpan tt_randomDelay = new TimeSpan(0, 0, 0);
                            switch ((ScheduleRandomDelayType)schedule.advanced_random_delay_type)
                            {
                                case ScheduleRandomDelayType.SECS: tt_randomDelay = tt_randomDelay.Add(new TimeSpan(0, 0, 0, delay)); break;
                                case ScheduleRandomDelayType.MINS: tt_randomDelay = tt_randomDelay.Add(new TimeSpan(0, 0, delay, 0)); break;
                                case ScheduleRandomDelayType.HOURS: tt_randomDelay = tt_randomDelay.Add(new TimeSpan(0, delay, 0, 0)); break;
                                case ScheduleRandomDelayType.DAYS: tt_randomDelay = tt_randomDelay.Add(new TimeSpan(delay, 0, 0, 0)); break;
                            }

                            dt.RandomDelay = tt_randomDelay;
                        }

                        AddAdvancedSettingsToTrigger(dt, schedule);

                        td.Triggers.Add(dt);
                    }
                    else if (schedule.trigger_type == (int)ScheduleTriggerType.Weekly)
                    {
                        // The trigger is created with no day and a one-week interval, which
                        // WeeksInterval then overrides with weekly_recur_every_weeks.
                        var dt = new WeeklyTrigger(0, 1) { StartBoundary = schedule.start_date, Enabled = true, WeeksInterval = (short)schedule.weekly_recur_every_weeks };

                        // Days are matched by substring in the stored text, so "Monday,Friday"
                        // sets Monday and Friday; order, separators and other words have no
                        // effect.
                        if (schedule.weekly_recur_every_days_of_week.Contains("Monday"))
                        {
                            dt.DaysOfWeek = AddDay(dt.DaysOfWeek, DaysOfTheWeek.Monday);
                        }
                        if (schedule.weekly_recur_every_days_of_week.Contains("Tuesday"))
                        {
                            dt.DaysOfWeek = AddDay(dt.DaysOfWeek, DaysOfTheWeek.Tuesday);
                        }
                        if (schedule.weekly_recur_every_days_of_week.Contains("Wednesday"))
                        {
                            dt.DaysOfWeek = AddDay(dt.DaysOfWeek, DaysOfTheWeek.Wednesday);
                        }
                        if (schedule.weekly_recur_every_days_of_week.Contains("Thursday"))
                        {
                            dt.DaysOfWeek = AddDay(dt.DaysOfWeek, DaysOfTheWeek.Thursday);
                        }
                        if (schedule.weekly_recur_every_days_of_week.Contains("Friday"))
                        {
                            dt.DaysOfWeek = AddDay(dt.DaysOfWeek, DaysOfTheWeek.Friday);
                        }
                        if (schedule.weekly_recur_every_days_of_week.Contains("Saturday"))
                        {
                            dt.DaysOfWeek = AddDay(dt.DaysOfWeek, DaysOfTheWeek.Saturday);
                        }
                        if (schedule.weekly_recur_every_days_of_week.Contains("Sunday"))
                        {
                            dt.DaysOfWeek = AddDay(dt.DaysOfWeek, DaysOfTheWeek.Sunday);
                        }

                        // Same delay conversion as the one-time trigger.
                        if (schedule.advanced_random_delay_active)
                        {
                            int delay = schedule.advanced_random_delay.HasValue ? schedule.advanced_random_delay.Value : 0;
                            TimeSpan tt_randomDelay = new TimeSpan(0, 0, 0);
                            switch ((ScheduleRandomDelayType)schedule.advanced_random_delay_type)
                            {
                                case ScheduleRandomDelayType.SECS: tt_randomDelay = tt_randomDelay.Add(new TimeSpan(0, 0, 0, delay)); break;
                                case ScheduleRandomDelayType.MINS: tt_randomDelay = tt_randomDelay.Add(new TimeSpan(0, 0, delay, 0)); break;
                                case ScheduleRandomDelayType.HOURS: tt_randomDelay = tt_randomDelay.Add(new TimeSpan(0, delay, 0, 0)); break;
                                case ScheduleRandomDelayType.DAYS: tt_randomDelay = tt_randomDelay.Add(new TimeSpan(delay, 0, 0, 0)); break;
                            }

                            dt.RandomDelay = tt_randomDelay;
                        }

                        AddAdvancedSettingsToTrigger(dt, schedule);

                        td.Triggers.Add(dt);
                    }
                    else if (schedule.trigger_type == (int)ScheduleTriggerType.Monthly)
                    {
                        // Recurring picks numbered days of the month; OnOrdinal picks weekdays
                        // within chosen weeks. A monthly type matching neither adds no trigger.
                        if (schedule.monthly_recur_every_type == (int)ScheduleMonthlyType.Recurring)
                        {
                            // The trigger is created with no month.
                            var dt = new MonthlyTrigger(1, 0) { StartBoundary = schedule.start_date, Enabled = true };
                            
                            // Months are matched by substring like weekdays: "January,May" sets
                            // those two months.
                            if (schedule.monthly_recur_every_months.Contains("January"))
                            {
                                dt.MonthsOfYear = AddMonth(dt.MonthsOfYear, MonthsOfTheYear.January);
                            }
                            if (schedule.monthly_recur_every_months.Contains("February"))
                            {
                                dt.MonthsOfYear = AddMonth(dt.MonthsOfYear, MonthsOfTheYear.February);
                            }
                            if (schedule.monthly_recur_every_months.Contains("March"))
                            {
                                dt.MonthsOfYear = AddMonth(dt.MonthsOfYear, MonthsOfTheYear.March);
                            }
                            if (schedule.monthly_recur_every_months.Contains("April"))
                            {
                                dt.MonthsOfYear = AddMonth(dt.MonthsOfYear, MonthsOfTheYear.April);
                            }
                            if (schedule.monthly_recur_every_months.Contains("May"))
                            {
                                dt.MonthsOfYear = AddMonth(dt.MonthsOfYear, MonthsOfTheYear.May);
                            }
                            if (schedule.monthly_recur_every_months.Contains("June"))
                            {
                                dt.MonthsOfYear = AddMonth(dt.MonthsOfYear, MonthsOfTheYear.June);
                            }
                            if (schedule.monthly_recur_every_months.Contains("July"))
                            {
                                dt.MonthsOfYear = AddMonth(dt.MonthsOfYear, MonthsOfTheYear.July);
                            }
                            if (schedule.monthly_recur_every_months.Contains("August"))
                            {
                                dt.MonthsOfYear = AddMonth(dt.MonthsOfYear, MonthsOfTheYear.August);
                            }
                            if (schedule.monthly_recur_every_months.Contains("September"))
                            {
                                dt.MonthsOfYear = AddMonth(dt.MonthsOfYear, MonthsOfTheYear.September);
                            }
                            if (schedule.monthly_recur_every_months.Contains("October"))
                            {
                                dt.MonthsOfYear = AddMonth(dt.MonthsOfYear, MonthsOfTheYear.October);
                            }
                            if (schedule.monthly_recur_every_months.Contains("November"))
                            {
                                dt.MonthsOfYear = AddMonth(dt.MonthsOfYear, MonthsOfTheYear.November);
                            }
                            if (schedule.monthly_recur_every_months.Contains("December"))
                            {
                                dt.MonthsOfYear = AddMonth(dt.MonthsOfYear, MonthsOfTheYear.December);
                            }

                            // Only positive integers are kept; words such as "Last" and malformed
                            // parts are dropped, and TryParse accepts surrounding spaces. "1,
                            // 15,Last" gives days 1 and 15, and the check below adds the last day.
                            List<int> daysOfMonth = new List<int>();
                            foreach (string dayOfMonth in schedule.monthly_recur_every_days_of_week.Split(','))
                            {
                                int dom = 0;
                                if (int.TryParse(dayOfMonth, out dom))
                                {
                                    if (dom > 0)
                                    {
                                        daysOfMonth.Add(dom);
                                    }
                                }
                            }

                            // "Last" is read from the same text as a substring, independently of
                            // the numbered days.
                            if (schedule.monthly_recur_every_days_of_week.Contains("Last"))
                            {
                                dt.RunOnLastDayOfMonth = true;
                            }

                            // An empty list leaves the trigger with no numbered days, as when only
                            // "Last" was chosen.
                            dt.DaysOfMonth = daysOfMonth.ToArray();

                            if (schedule.advanced_random_delay_active)
                            {
                                int delay = schedule.advanced_random_delay.HasValue ? schedule.advanced_random_delay.Value : 0;
                                TimeSpan tt_randomDelay = new TimeSpan(0, 0, 0);
                                switch ((ScheduleRandomDelayType)schedule.advanced_random_delay_type)
                                {
                                    case ScheduleRandomDelayType.SECS: tt_randomDelay = tt_randomDelay.Add(new TimeSpan(0, 0, 0, delay)); break;
                                    case ScheduleRandomDelayType.MINS: tt_randomDelay = tt_randomDelay.Add(new TimeSpan(0, 0, delay, 0)); break;
                                    case ScheduleRandomDelayType.HOURS: tt_randomDelay = tt_randomDelay.Add(new TimeSpan(0, delay, 0, 0)); break;
                                    case ScheduleRandomDelayType.DAYS: tt_randomDelay = tt_randomDelay.Add(new TimeSpan(delay, 0, 0, 0)); break;
                                }

                                dt.RandomDelay = tt_randomDelay;
                            }

                            AddAdvancedSettingsToTrigger(dt, schedule);

                            td.Triggers.Add(dt);
                        }
                        else if (schedule.monthly_recur_every_type == (int)ScheduleMonthlyType.OnOrdinal)
                        {
                            // The trigger is created with no day, month or week.
                            var dt = new MonthlyDOWTrigger(0, 0, 0) { StartBoundary = schedule.start_date, Enabled = true };

                            if (schedule.monthly_recur_every_months.Contains("January"))
                            {
                                dt.MonthsOfYear = AddMonth(dt.MonthsOfYear, MonthsOfTheYear.January);
                            }
                            if (schedule.monthly_recur_every_months.Contains("February"))
                            {
                                dt.MonthsOfYear = AddMonth(dt.MonthsOfYear, MonthsOfTheYear.February);
                            }
                            if (schedule.monthly_recur_every_months.Contains("March"))
                            {
                                dt.MonthsOfYear = AddMonth(dt.MonthsOfYear, MonthsOfTheYear.March);
                            }
                            if (schedule.monthly_recur_every_months.Contains("April"))
                            {
                                dt.MonthsOfYear = AddMonth(dt.MonthsOfYear, MonthsOfTheYear.April);
                            }
                            if (schedule.monthly_recur_every_months.Contains("May"))
                            {
                                dt.MonthsOfYear = AddMonth(dt.MonthsOfYear, MonthsOfTheYear.May);
                            }
                            if (schedule.monthly_recur_every_months.Contains("June"))
                            {
                                dt.MonthsOfYear = AddMonth(dt.MonthsOfYear, MonthsOfTheYear.June);
                            }
                            if (schedule.monthly_recur_every_months.Contains("July"))
                            {
                                dt.MonthsOfYear = AddMonth(dt.MonthsOfYear, MonthsOfTheYear.July);
                            }
                            if (schedule.monthly_recur_every_months.Contains("August"))
                            {
                                dt.MonthsOfYear = AddMonth(dt.MonthsOfYear, MonthsOfTheYear.August);
                            }
                            if (schedule.monthly_recur_every_months.Contains("September"))
                            {
                                dt.MonthsOfYear = AddMonth(dt.MonthsOfYear, MonthsOfTheYear.September);
                            }
                            if (schedule.monthly_recur_every_months.Contains("October"))
                            {
                                dt.MonthsOfYear = AddMonth(dt.MonthsOfYear, MonthsOfTheYear.October);
                            }
                            if (schedule.monthly_recur_every_months.Contains("November"))
                            {
                                dt.MonthsOfYear = AddMonth(dt.MonthsOfYear, MonthsOfTheYear.November);
                            }
                            if (schedule.monthly_recur_every_months.Contains("December"))
                            {
                                dt.MonthsOfYear = AddMonth(dt.MonthsOfYear, MonthsOfTheYear.December);
                            }

                            // Weeks of the month are matched by substring: "First,Last" gives the
                            // first and last week.
                            if (schedule.monthly_recur_every_ordinal.Contains("First"))
                            {
                                dt.WeeksOfMonth = AddWeek(dt.WeeksOfMonth, WhichWeek.FirstWeek);
                            }
                            if (schedule.monthly_recur_every_ordinal.Contains("Second"))
                            {
                                dt.WeeksOfMonth = AddWeek(dt.WeeksOfMonth, WhichWeek.SecondWeek);
                            }
                            if (schedule.monthly_recur_every_ordinal.Contains("Third"))
                            {
                                dt.WeeksOfMonth = AddWeek(dt.WeeksOfMonth, WhichWeek.ThirdWeek);
                            }
                            if (schedule.monthly_recur_every_ordinal.Contains("Fourth"))
                            {
                                dt.WeeksOfMonth = AddWeek(dt.WeeksOfMonth, WhichWeek.FourthWeek);
                            }
                            if (schedule.monthly_recur_every_ordinal.Contains("Last"))
                            {
                                dt.WeeksOfMonth = AddWeek(dt.WeeksOfMonth, WhichWeek.LastWeek);
                            }

                            // Weekdays for the ordinal trigger come from their own field, not from
                            // weekly_recur_every_days_of_week.
                            if (schedule.monthly_recur_every_ordinal_days_of_week.Contains("Monday"))
                            {
                                dt.DaysOfWeek = AddDay(dt.DaysOfWeek, DaysOfTheWeek.Monday);
                            }
                            if (schedule.monthly_recur_every_ordinal_days_of_week.Contains("Tuesday"))
                            {
                                dt.DaysOfWeek = AddDay(dt.DaysOfWeek, DaysOfTheWeek.Tuesday);
                            }
                            if (schedule.monthly_recur_every_ordinal_days_of_week.Contains("Wednesday"))
                            {
                                dt.DaysOfWeek = AddDay(dt.DaysOfWeek, DaysOfTheWeek.Wednesday);
                            }
                            if (schedule.monthly_recur_every_ordinal_days_of_week.Contains("Thursday"))
                            {
                                dt.DaysOfWeek = AddDay(dt.DaysOfWeek, DaysOfTheWeek.Thursday);
                            }
                            if (schedule.monthly_recur_every_ordinal_days_of_week.Contains("Friday"))
                            {
                                dt.DaysOfWeek = AddDay(dt.DaysOfWeek, DaysOfTheWeek.Friday);
                            }
                            if (schedule.monthly_recur_every_ordinal_days_of_week.Contains("Saturday"))
                            {
                                dt.DaysOfWeek = AddDay(dt.DaysOfWeek, DaysOfTheWeek.Saturday);
                            }
                            if (schedule.monthly_recur_every_ordinal_days_of_week.Contains("Sunday"))
                            {
                                dt.DaysOfWeek = AddDay(dt.DaysOfWeek, DaysOfTheWeek.Sunday);
                            }

                            if (schedule.advanced_random_delay_active)
                            {
                                int delay = schedule.advanced_random_delay.HasValue ? schedule.advanced_random_delay.Value : 0;
                                TimeSpan tt_randomDelay = new TimeSpan(0, 0, 0);
                                switch ((ScheduleRandomDelayType)schedule.advanced_random_delay_type)
                                {
                                    case ScheduleRandomDelayType.SECS: tt_randomDelay = tt_randomDelay.Add(new TimeSpan(0, 0, 0, delay)); break;
                                    case ScheduleRandomDelayType.MINS: tt_randomDelay = tt_randomDelay.Add(new TimeSpan(0, 0, delay, 0)); break;
                                    case ScheduleRandomDelayType.HOURS: tt_randomDelay = tt_randomDelay.Add(new TimeSpan(0, delay, 0, 0)); break;
                                    case ScheduleRandomDelayType.DAYS: tt_randomDelay = tt_randomDelay.Add(new TimeSpan(delay, 0, 0, 0)); break;
                                }

                                dt.RandomDelay = tt_randomDelay;
                            }

                            AddAdvancedSettingsToTrigger(dt, schedule);

                            td.Triggers.Add(dt);
                        }
                    }
                    
                    // An existing task of the same name is looked up only to carry its other
                    // executable actions into the new definition.
                    Task task = ts.RootFolder.AllTasks.FirstOrDefault(t => t.Name == string.Format("SELMELIN_Schedule_{0}", schedule.schedule_id));
                    if (task != null)
                    {
                        // Copy across any existing actions not specified
                        foreach (var existing_action in task.Definition.Actions)
                        {
                            // Only Execute actions are carried over; actions of other types are
                            // left out of the new definition.
                            if (existing_action.ActionType == TaskActionType.Execute)
                            {
                                // An Execute action is an ExecAction, so the cast yields a value
                                // here.
                                var execAction = existing_action as ExecAction;
                                // The executor action of the last save is not copied: it is added again below.
                                if (execAction.Path == executor_path && execAction.Arguments == string.Format("{0} {1}", "f", 0))
                                {
                                    continue;
                                }
                                // Each copy keeps the original Id, so
                                // AddActionToWindowsScheduledTask and
                                // RemoveActionFromWindowsScheduledTask can still find it by that
                                // Id.
                                td.Actions.Add(new ExecAction(execAction.Path, execAction.Arguments) { Id = execAction.Id });
                            }
                        }
                    }

                    // Added after the carried-over actions, so the executor action comes last in
                    // the list.
                    td.Actions.Add(new ExecAction(executor_path, string.Format("{0} {1}", "f", 0)));

                    // Registering under the same name as an existing task replaces that task's
                    // definition, so saving a schedule twice leaves one task, not two. The name
                    // must stay "SELMELIN_Schedule_{id}" (for id 42, "SELMELIN_Schedule_42"),
                    // because every lookup and delete in this class builds the same string.
                    ts.RootFolder.RegisterTaskDefinition(string.Format("SELMELIN_Schedule_{0}", schedule.schedule_id), td);
                }

                return Success;
            }
            catch (Exception ex)
            {
                // Errors are logged under the tag CreateWindowsTasks rather than this method's
                // name, which matters when searching the log.
                ErrorHandler.ErrorLog(ex.Message, "Data:schedulerManager:CreateWindowsTasks", "");
                return false;
            }
        }

        /// <summary>
        /// Deletes a schedule in Windows
        /// </summary>
        /// <param name="schedule">The schedule</param>
        /// <returns>True if deleted, false if not</returns>
        private bool DeleteScheduledTaskInWindows(Schedule schedule)
        {
            try
            {
                // Stays true; false comes only from the catch.
                bool Success = true;

                using (TaskService ts = new TaskService())
                {
                    // The true argument makes a missing task raise an exception, so deleting a
                    // schedule that has no task logs an error and returns false.
                    ts.RootFolder.DeleteTask(string.Format("SELMELIN_Schedule_{0}", schedule.schedule_id), true);
                }

                return Success;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:schedulerManager:DeleteScheduledTaskInWindows", "");
                return false;
            }
        }

        /// <summary>
        /// Adds Advanced Settings To a trigger
        /// </summary>
        /// <param name="trigger">The trigger</param>
        /// <param name="schedule">The schedule</param>
        private void AddAdvancedSettingsToTrigger(Trigger trigger, Schedule schedule)
        {
            // Repetition reruns the task within each trigger occurrence: an interval of 30 MINS
            // with a duration of 2 HOURS gives a 30-minute interval over 2 hours. A null amount
            // counts as 0.
            if (schedule.advanced_repeat_every_active)
            {
                //Trigger interval
                int interval = schedule.advanced_repeat_every.HasValue ? schedule.advanced_repeat_every.Value : 0;
                TimeSpan tt_interval = new TimeSpan(0, 0, 0);
                // The interval unit is read as ScheduleRandomDelayType, the enum also used for the
                // random delay, so the stored value follows that enum's numbering; a unit outside
                // the four cases leaves the interval at zero.
                switch ((ScheduleRandomDelayType)schedule.advanced_repeat_every_type)
                {
                    case ScheduleRandomDelayType.SECS: tt_interval = tt_interval.Add(new TimeSpan(0, 0, 0, interval)); break;
                    case ScheduleRandomDelayType.MINS: tt_interval = tt_interval.Add(new TimeSpan(0, 0, interval, 0)); break;
                    case ScheduleRandomDelayType.HOURS: tt_interval = tt_interval.Add(new TimeSpan(0, interval, 0, 0)); break;
                    case ScheduleRandomDelayType.DAYS: tt_interval = tt_interval.Add(new TimeSpan(interval, 0, 0, 0)); break;
                }

                //Trigger Duration
                int duration = schedule.advanced_repeat_every_duration.HasValue ? schedule.advanced_repeat_every_duration.Value : 0;
                TimeSpan tt_duration = new TimeSpan(0, 0, 0);
                switch ((ScheduleDurationType)schedule.advanced_repeat_every_duration_type)
                {
                    case ScheduleDurationType.SECS: tt_duration = tt_duration.Add(new TimeSpan(0, 0, 0, duration)); break;
                    case ScheduleDurationType.MINS: tt_duration = tt_duration.Add(new TimeSpan(0, 0, duration, 0)); break;
                    case ScheduleDurationType.HOURS: tt_duration = tt_duration.Add(new TimeSpan(0, duration, 0, 0)); break;
                    case ScheduleDurationType.DAYS: tt_duration = tt_duration.Add(new TimeSpan(duration, 0, 0, 0)); break;
                    // INDEFINITELY becomes TimeSpan.MaxValue; it is added to a zero span, so the
                    // addition cannot overflow.
                    case ScheduleDurationType.INDEFINITELY: tt_duration = tt_duration.Add(TimeSpan.MaxValue); break;
                }

                // Interval and duration are set together, along with whether running instances
                // stop when the duration ends.
                trigger.Repetition.Interval = tt_interval;
                trigger.Repetition.Duration = tt_duration;
                trigger.Repetition.StopAtDurationEnd = schedule.advanced_repeat_every_stop_all_running;
            }

            // The limit accepts minutes, hours or days; any other unit value leaves it at zero.
            // Unlike the other amounts, advanced_stop_if_longer is used directly, without a null
            // check.
            if (schedule.advanced_stop_if_longer_active)
            {
                TimeSpan tt_limit = new TimeSpan(0, 0, 0);
                switch ((ScheduleStopType)schedule.advanced_stop_if_longer_type)
                {
                    case ScheduleStopType.MINS: tt_limit = tt_limit.Add(new TimeSpan(0, 0, schedule.advanced_stop_if_longer, 0)); break;
                    case ScheduleStopType.HOURS: tt_limit = tt_limit.Add(new TimeSpan(0, schedule.advanced_stop_if_longer, 0, 0)); break;
                    case ScheduleStopType.DAYS: tt_limit = tt_limit.Add(new TimeSpan(schedule.advanced_stop_if_longer, 0, 0, 0)); break;
                }

                trigger.ExecutionTimeLimit = tt_limit;
            }

            // The end boundary is set only when the flag is on and a date is present; an active
            // flag with no date leaves the trigger without an end.
            if (schedule.advanced_expire_date_active)
            {
                if (schedule.advanced_expire_date.HasValue)
                {
                    trigger.EndBoundary = schedule.advanced_expire_date.Value;
                }
            }
        }

        /// <summary>
        /// OR-ing into 0 already yields new_day, so both branches give existing | new_day: Monday
        /// then Friday gives Monday | Friday, and adding a day twice changes nothing.
        /// </summary>
        private DaysOfTheWeek AddDay(DaysOfTheWeek existing, DaysOfTheWeek new_day)
        {
            if (existing == 0)
            {
                existing = new_day;
            }
            else
            {
                existing = existing | new_day;
            }
            return existing;
        }

        /// <summary>
        /// Same flag combination for weeks of the month: FirstWeek then LastWeek gives both.
        /// </summary>
        private WhichWeek AddWeek(WhichWeek existing, WhichWeek new_week)
        {
            if (existing == 0)
            {
                existing = new_week;
            }
            else
            {
                existing = existing | new_week;
            }
            return existing;
        }

        /// <summary>
        /// Same flag combination for months of the year.
        /// </summary>
        private MonthsOfTheYear AddMonth(MonthsOfTheYear existing, MonthsOfTheYear new_month)
        {
            if (existing == 0)
            {
                existing = new_month;
            }
            else
            {
                existing = existing | new_month;
            }
            return existing;
        }


        //Delete Cron Schedule
        public bool DeleteCronSchedule(CompanyCronSchedule schedule)
        {
            try
            {
                // GetCronSchedule filters by the current company as well as the id, so a schedule
                // of another company is treated as missing and false is returned.
                CompanyCronSchedule existingSchedule = GetCronSchedule(schedule.schedule_id);
                if (existingSchedule == null)
                {
                    return false;
                }

                using (SQLExecute sqlExec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The row is deleted before the operation row is inserted, so if the delete
                    // throws, no operation is queued. Instead of contacting a scheduler, a
                    // QuartzTaskOperation row is written with operation deleteTrigger, this
                    // schedule id, job_id 0 and the requesting person and company from the
                    // profile.
                    sqlExec.Delete<CompanyCronSchedule>(existingSchedule);
                    //Inserting request
                    sqlExec.Insert(new QuartzTaskOperation
                    {
                        operation = "deleteTrigger",
                        trigger_id = existingSchedule.schedule_id,
                        requesting_user = CurrentProfile.LoginUser.person_id,
                        operation_result = string.Empty,
                        job_id = 0,
                        insert_date = DateTime.Now,
                        company_id = existingSchedule.company_id
                    });
                }
                // True means both the delete and the insert completed without an exception.
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:schedulerManager:DeleteCronSchedule", "");
                return false;
            }
        }

        //Insert Cron Schedule
        public SchedulerRequestResult SaveCronSchedule(CompanyCronSchedule schedule)
        {
            schedule.code.TrimEnd();
            // Set below when schedule_id is under 1; it decides which operation row, if any, is
            // queued after the upsert.
            bool isNewSchedule = false;

            try
            {
                DateTime dt1 = schedule.start_date;
                schedule.start_date.AddHours(-dt1.Hour);

                DateTime dt2 = schedule.start_date;
                schedule.start_date.AddMinutes(-dt2.Minute);

                DateTime dt3 = schedule.start_date;
                schedule.start_date.AddSeconds(-dt3.Second);

                // yearly_count is the number of DateTimes CronDateFunction returns for
                // cron_trigger and the dates built from start_date; an exception there is caught
                // and null returned before anything is written.
                schedule.yearly_count = SELMELIN.Utilities.CronDateFunction.GetDateTimesFromCronExpression(schedule.cron_trigger, schedule.start_date, schedule.start_date.AddDays(1), (schedule.start_date.AddDays(1)).AddYears(1), 10, 10, 20).Count();
                // Audit fields and company are overwritten from the profile, so a company_id sent
                // by the caller is ignored.
                schedule.last_update = DateTime.Now;
                schedule.last_user = CurrentProfile.LoginUser.person_id;
                schedule.company_id = CurrentProfile.LoginUser.company;

                // An id below 1 marks a new schedule, which also receives its creation user and
                // date here.
                if (schedule.schedule_id < 1)
                {
                    isNewSchedule = true;

                    schedule.create_user = CurrentProfile.LoginUser.person_id;
                    schedule.create_date = DateTime.Now;
                }

                using (SQLExecute sqlExec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Finds schedules of the current company whose code equals the trimmed code,
                    // so that a code names at most one schedule within a company.
                    QueryExtender pE = new PagingExtender
                    {
                        filter = new List<FilterNode>() { new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() }, new FilterNode() { key = "code", mark = "equals", value = schedule.code.Trim() } }
                    }.GetExtender<CompanyCronSchedule>(dbType.postgreSQL);

                    List<CompanyCronSchedule> existingSchedule = sqlExec.Select<CompanyCronSchedule>(pE, false); //retrieving existingSchedule with same code from DB

                    // Two or more matches, or a null result, reject the save with the same message
                    // as a clash.
                    if ((existingSchedule != null) && (existingSchedule.Count < 2)) //Checking existingSchedule with 1 or 0 objects coming from DB
                    {
                        // One match that is a different schedule is a clash: a new schedule with
                        // id 0 whose code belongs to schedule 7 is rejected, while saving schedule
                        // 7 with its own code passes.
                        if ((existingSchedule.Count == 1) && (existingSchedule.First().schedule_id != schedule.schedule_id))
                        {
                            return new SchedulerRequestResult(false, "Wrong insert of code.Please enter another.");
                        }
                        else
                        {
                            // UpSert inserts a new row or updates an existing one; its result is
                            // dynamic, so result.schedule_id is resolved at run time.
                            dynamic result = sqlExec.UpSert<CompanyCronSchedule>(schedule, null);

                            // The queued row's execute_on is the end date formatted as
                            // yyyy-MM-ddTHH:mm:ss. A new schedule without an end date queues
                            // nothing.
                            if (isNewSchedule && result != null && schedule.end_date.HasValue) //New schedule with an end date: its removal is requested for that date
                            {
                                sqlExec.Insert(new QuartzTaskOperation()
                                {
                                    trigger_id = result.schedule_id,
                                    execute_on = schedule.end_date.Value.ToString("yyyy-MM-ddTHH:mm:ss"),
                                    operation = "deleteTrigger",
                                    requesting_user = CurrentProfile.LoginUser.person_id,
                                    company_id = CurrentProfile.LoginUser.company
                                });
                            }
                            else if (!isNewSchedule && result != null) //Cron JobId may have been changed, so we are asking for an update in the scheduler
                            {
                                // Looks for an updateTrigger operation for this schedule in this
                                // company that is not yet executed; false.ToString() gives
                                // "False", the text the filter compares against.
                                QueryExtender pEOperation = new PagingExtender
                                {
                                    totalPages = 1,
                                    totalRows = 1,
                                    pageIndex = 0,
                                    pageSize = 10,
                                    filter = new List<FilterNode>()
                                    {
                                           new FilterNode{ key = "trigger_id", mark = "equals", value = schedule.schedule_id.ToString() },
                                            new FilterNode{ key = "operation_executed", mark = "equals", value = false.ToString() },
                                        new FilterNode() { key = "operation", mark = "equals", value = "updateTrigger" },
                                        new FilterNode{ key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() }
                                    },
                                    sort = new List<SortNode>(),
                                    quickFilter = new List<FilterNode>()
                                }.GetExtender<QuartzTaskOperation>(dbType.postgreSQL);

                                // Select with true returns a single operation row here, or null
                                // when none matched.
                                QuartzTaskOperation existingTaskOperation = sqlExec.Select<QuartzTaskOperation>(pEOperation, true);

                                // A new updateTrigger row is inserted only when none is pending,
                                // so repeated saves leave a single pending update instead of a
                                // growing queue.
                                if (existingTaskOperation == null) //Checking for existing task operations that could have not been completed
                                {
                                    existingTaskOperation = new QuartzTaskOperation();
                                    existingTaskOperation.trigger_id = result.schedule_id;
                                    existingTaskOperation.operation = "updateTrigger";
                                    existingTaskOperation.requesting_user = CurrentProfile.LoginUser.person_id;
                                    existingTaskOperation.company_id = CurrentProfile.LoginUser.company;
                                    sqlExec.Insert<QuartzTaskOperation>(existingTaskOperation);
                                }
                            }

                            // Success carries an empty message, rejections carry the code message,
                            // and null from the catch signals an exception.
                            return new SchedulerRequestResult(true, "");
                        }
                    }
                    else
                    {
                        return new SchedulerRequestResult(false, "Wrong insert of code.Please enter another.");
                    }
                }

              }
              catch (Exception ex)
              {
                  ErrorHandler.ErrorLog(ex.Message, "Data:schedulerManager:SaveCronSchedule", "");
                return null;
            }
        }

        //Get Cron Schedule
        public CompanyCronSchedule GetCronSchedule(int scheduleID)
        {
            try
            {
                // Filters by id and by the current company from the profile, which is how
                // DeleteCronSchedule stays within the caller's company.
                PagingExtender pExtender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                         new FilterNode() { key = "schedule_id", mark = "equals", value = scheduleID.ToString() }
                        ,new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (SQLExecute sqlExec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Select with true returns a single CompanyCronSchedule, returned straight
                    // from inside the using block; the connection is disposed on return.
                    return sqlExec.Select<CompanyCronSchedule>(pExtender.GetExtender<CompanyCronSchedule>(dbType.postgreSQL), true);
                }
            }
            catch (Exception ex)
            {
                // The requested id is logged with the message, and null is returned.
                ErrorHandler.ErrorLog(ex.Message, "Data:schedulerManager:GetCronSchedule", "Requested ID: " + scheduleID);
                return null;
            }
        }

        //Get Cron Schedules
        public List<CompanyCronSchedule> GetCronSchedulesByCompanyID(int companyID)
        {
            try
            {
                // Unlike GetCronSchedule, the company comes from the argument rather than the
                // profile, so the caller chooses which company is listed.
                PagingExtender pExtender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode() { key = "company_id", mark = "equals", value = companyID.ToString()} 
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                dynamic Schedules = new ExpandoObject();
                using (SQLExecute sqlExec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    Schedules = sqlExec.Select<CompanyCronSchedule>(pExtender.GetExtender<CompanyCronSchedule>(dbType.postgreSQL), false);
                }
                // The as cast gives null when Select returns anything other than
                // List<CompanyCronSchedule>, so null can mean either that or a caught exception.
                return Schedules as List<CompanyCronSchedule>;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:schedulerManager:GetCronSchedulesByCompanyID", "Company ID: " + companyID);
                return null;
            }
        }

    }
}
