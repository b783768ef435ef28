/*
 * Builds the pieces of flight-plan and Excel-export queries and saves task actions together with
 * their tasks. Several methods turn filter objects or key/value paging filters into raw SQL WHERE
 * fragments and column lists. Literal text goes through EscapeSqlLiteral and id lists through
 * SanitizeIdList before being spliced in. GetStoreTargets is meant to run before the flight-plan
 * WHERE builders, because it sets the multipleStores flag and the store ids they take as a
 * comma-separated list. The save path writes the header first, then each task with its assignees
 * and reminders, and sends or schedules a notification per assignee.
 */
using BTInfra.Data.Dapper;
using SELMELIN.Data.Repositories;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using static SELMELIN.POCOs.Enums;
using RestSharp;
using System.Data;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Web;
using Task = SELMELIN.POCOs.Tasks.Task;

namespace SELMELIN.Data.Services
{
    public partial class MyTasksActionService
    {
        /// <summary>
        /// Returns a day-range label for the action only when its start date falls in the month
        /// named by date. That label is the English month name, " - " and a four-digit year, as
        /// formatted with the invariant culture. Otherwise it returns an empty string. A non-empty
        /// result always begins with a comma, so callers can join labels by concatenation. The due
        /// date's month is not checked against date.
        /// </summary>
        public string ConstructMonthDates(FlightPlanPerMonthExportV1DbRecord action, string date)
        {
            String result = String.Empty;

            // Only start_date decides the month. An action starting on day 28 and due on day 3 of
            // the next month still lands under the start month.
            if (action.start_date.ToString("MMMM - yyyy", CultureInfo.InvariantCulture) == date)
            {
                // The result shrinks as the dates share more parts. A different year gives
                // ",28-3/1/yyyy" with the due month and year. A different month in the same year
                // gives ",28-3/4". The same month with different days gives ",5-12". The same day
                // gives ",5".
                if (action.start_date.Year != action.due_date.Year)
                {
                    result = result + "," + action.start_date.Day.ToString() + "-" + action.due_date.Day.ToString() + "/" + action.due_date.Month.ToString() + "/" + action.due_date.Year.ToString();
                }
                else if (action.start_date.Month != action.due_date.Month)
                {
                    result = result + "," + action.start_date.Day.ToString() + "-" + action.due_date.Day.ToString() + "/" + action.due_date.Month.ToString();
                }
                else if (action.start_date.Day != action.due_date.Day)
                {
                    result = result + "," + action.start_date.Day.ToString() + "-" + action.due_date.Day.ToString();
                }
                else
                {
                    result = result + "," + action.start_date.Day.ToString();
                }
            }

            return result;
        }
        /// <summary>
        /// Returns a new list with five fixed leading column labels, then the caller's headers in
        /// their original order. The input list is not changed.
        /// </summary>
        public List<String> ConstructExcelHeaders(List<String> headers)
        {
            List<String> headerMonths = new List<String>();

            headerMonths.Add("Αριθμός");
            headerMonths.Add("Κατάστημα");
            headerMonths.Add("Κατηγορία");
            headerMonths.Add("Τίτλος");
            headerMonths.Add("Συντηρήσεις ανά έτος");

            foreach (var item in headers)
            {
                headerMonths.Add(item);
            }

            return headerMonths;
        }
        /// <summary>
        /// Works out which store ids a flight-plan query should cover. It sets multipleStores to
        /// true whenever it returns a list of several targets. It never sets multipleStores to
        /// false, so the caller's starting value stays when no branch sets it.
        /// </summary>
        public List<int> GetStoreTargets(FlightPlanViewModel filterObject, TargetType tType, int personID, int companyID, ref bool multipleStores)
        {
            List<int> result = new List<int>();
            if (tType != TargetType.Undefined)
            {
                CompanyManager cmanager = new CompanyManager(this.db);
                // For Store the result stays empty and the flag is untouched, so the WHERE
                // builders fall back to filter_store_id as a single store. For Area and Group,
                // filter_store_id is read as the area or group id rather than a store id.
                switch (tType)
                {
                    case TargetType.Store:
                        break;
                    case TargetType.Area:
                        result = cmanager.getAreaStoresByID(filterObject.filter_store_id).Select(x => x.store_id).ToList();
                        multipleStores = true;
                        break;
                    case TargetType.Group:
                        result = cmanager.GetStoresByGroup(companyID, filterObject.filter_store_id);
                        multipleStores = true;
                        break;
                    // Any other TargetType except Undefined raises ArgumentException.
                    default: throw new ArgumentException("Targeted type is invalid");
                }
            }
            else if (filterObject.filter_store_id == -2)
            {
                PersonManager pmanager = new PersonManager(this.db);
                result = pmanager.getWholeStores(personID, companyID).Select(x => x.store_id).ToList();
                multipleStores = true;
            }
            return result;
        }
        /// <summary>
        /// Builds a raw SQL WHERE clause for the flight-plan view whose columns include "StoreID",
        /// code and lpad-able task_id. Every later condition is appended with AND onto the store
        /// condition, so that condition must come first. personID and tType are not read here.
        /// </summary>
        public string ConstructWhereForFlightPlanFilters(FlightPlanViewModel filterObject, int personID, int companyID, TargetType tType, bool multipleStores, string multipleStoresFilterCommaSep)
        {
            String result = String.Empty;
            // Rows with StoreID -1 pass in both the multi-store and single-store branches. The
            // multi-store branch also pins company_id, because the id list alone does not carry a
            // company. A filter_store_id of -1 means all stores of the company, through a subquery
            // on company_stores.
            if (multipleStores)
            {
                result = String.Format(" WHERE ( header.\"StoreID\" in ({0}) OR header.\"StoreID\" = -1 ) AND header.company_id = {1} ", SanitizeIdList(multipleStoresFilterCommaSep), companyID);
            }
            else if (filterObject.filter_store_id != -1)
            {
                result = String.Format(" WHERE ( header.\"StoreID\" = {0} OR header.\"StoreID\" = -1 ) ", filterObject.filter_store_id.ToString());
            }
            else
            {
                result = String.Format(" WHERE ( header.\"StoreID\" in (select store_id from company_stores where company_id = {0}))", companyID);
            }


            // With both dates set, the four OR branches keep any row whose span overlaps the
            // filter window. They cover a row inside the window, a start inside it, a due date
            // inside it, or a row spanning the whole window. The start bound uses a plain date,
            // while the end bound uses the round-trip "o" format, which keeps the time of day.
            // DateTime.MinValue counts as unset.
            if (filterObject.filter_start_date > DateTime.MinValue && filterObject.filter_end_date > DateTime.MinValue)
            {
                result = result + String.Format(" AND ( ( HEADER.start_date >= '{0}' AND HEADER.due_date <= '{1}' ) OR ( HEADER.start_date BETWEEN '{0}' AND '{1}' ) OR ( HEADER.due_date BETWEEN '{0}' AND '{1}' ) OR ( HEADER.start_date <= '{0}' AND  HEADER.due_date >= '{1}' ) )", filterObject.filter_start_date.ToString("yyyy-MM-dd"), filterObject.filter_end_date.ToString("o"));
            }
            else
            {
                // With only one bound set, the condition is a one-sided limit: the start date is
                // at or after the filter start, or the due date is at or before the filter end.
                if (filterObject.filter_start_date > DateTime.MinValue)
                {
                    result = result + String.Format(" AND HEADER.start_date >= '{0}'", filterObject.filter_start_date.ToString("yyyy-MM-dd"));
                }
                if (filterObject.filter_end_date > DateTime.MinValue)
                {
                    result = result + String.Format(" AND HEADER.due_date <= '{0}'", filterObject.filter_end_date.ToString("o"));
                }
            }

            // The action-code text is matched by four LIKE patterns: ends with, starts with,
            // exactly one character on each side, and contains. Any code containing the text
            // therefore matches through the last pattern. Quotes are doubled first so the text
            // stays inside its literal. LIKE wildcards typed by the user are not escaped.
            if (!String.IsNullOrWhiteSpace(filterObject.filter_action_id_comma_sep))
            {
                string actionCode = EscapeSqlLiteral(filterObject.filter_action_id_comma_sep.ToString());
                result = result + String.Format(" AND ( header.code LIKE '%{0}' OR header.code LIKE '{1}%' OR header.code LIKE '_{2}_' OR header.code LIKE '%{3}%' )", actionCode, actionCode, actionCode, actionCode);
            }
            // Title and description searches lower-case both the column and the input, which gives
            // a case-insensitive substring match.
            if (!String.IsNullOrWhiteSpace(filterObject.filter_action_title))
            {
                result = result + String.Format(" AND ( lower(header.title) like '%{0}%' )", EscapeSqlLiteral(filterObject.filter_action_title.ToLower().ToString()));
            }
            if (!String.IsNullOrWhiteSpace(filterObject.filter_action_description))
            {
                result = result + String.Format(" AND ( lower(header.description) like '%{0}%' )", EscapeSqlLiteral(filterObject.filter_action_description.ToLower().ToString()));
            }
            // Department and category are integers appended unquoted. Zero or negative values mean
            // no filter.
            if (filterObject.filter_action_department_id > 0)
            {
                result = result + " AND header.department_action = " + filterObject.filter_action_department_id.ToString();
            }
            if (filterObject.filter_action_category_id > 0)
            {
                result = result + " AND header.category_action = " + filterObject.filter_action_category_id.ToString();
            }


            // task_id is left-padded with zeros to eight characters before matching. For example,
            // task 123 becomes "00000123", so a search for "0012" or "123" finds it.
            if (!String.IsNullOrWhiteSpace(filterObject.filter_task_id_comma_sep))
            {
                result = result + String.Format(" AND ( lpad(header.task_id::text, 8, '0'::text)  LIKE '%{0}' OR lpad(header.task_id::text, 8, '0'::text) LIKE '{0}%' OR lpad(header.task_id::text, 8, '0'::text) LIKE '_{0}_' OR lpad(header.task_id::text, 8, '0'::text) LIKE '%{0}%' )", EscapeSqlLiteral(filterObject.filter_task_id_comma_sep.ToString()));
            }
            if (!String.IsNullOrWhiteSpace(filterObject.filter_task_title))
            {
                result = result + String.Format(" AND ( lower(header.task_action_title) like '%{0}%')", EscapeSqlLiteral(filterObject.filter_task_title.ToLower().ToString()));
            }
            if (!String.IsNullOrWhiteSpace(filterObject.filter_task_description))
            {
                result = result + String.Format(" AND ( lower(header.task_action_description) like '%{0}%' )", EscapeSqlLiteral(filterObject.filter_task_description.ToLower().ToString()));
            }

            // Only the FlightPlanActions and NonFlightPlanActions values add a show_in_flight_plan
            // condition. AllFlightPlanActions, and any other value, leave it out.
            if (filterObject.filter_appear_in_flight_plan != (int)AppearInFlightPlan.AllFlightPlanActions)
            {
                if (filterObject.filter_appear_in_flight_plan == (int)AppearInFlightPlan.FlightPlanActions)
                {
                    result = result + " AND header.show_in_flight_plan = true";
                }
                else if (filterObject.filter_appear_in_flight_plan == (int)AppearInFlightPlan.NonFlightPlanActions)
                {
                    result = result + " AND header.show_in_flight_plan = false";
                }
            }
            // Draft and Cancelled actions are always excluded, whatever the other filters are.
            result = result + String.Format(" AND header.status not in ({0},{1})", (int)TaskActionStatus.Draft, (int)TaskActionStatus.Cancelled);

            return result;
        }
        /// <summary>
        /// Same filter logic as ConstructWhereForFlightPlanFilters, but for a source with different
        /// column names. Here store_id replaces "StoreID", action_code replaces code, and task_code
        /// is matched directly instead of a zero-padded task_id. A change to one builder's rules
        /// needs the same change in the other.
        /// </summary>
        public string ConstructWhereForFlightPlanFiltersBackEnd(FlightPlanViewModel filterObject, int personID, int companyID, TargetType tType, bool multipleStores, string multipleStoresFilterCommaSep)
        {
            String result = String.Empty;
            if (multipleStores)
            {
                // The id list goes through SanitizeIdList, so only integer entries reach the IN
                // list.
                result = String.Format(" WHERE ( header.store_id in ({0}) OR header.store_id = -1 ) AND header.company_id = {1} ", SanitizeIdList(multipleStoresFilterCommaSep), companyID);
            }
            else if (filterObject.filter_store_id != -1)
            {
                result = String.Format(" WHERE ( header.store_id = {0} OR header.store_id = -1 ) ", filterObject.filter_store_id.ToString());
            }
            else
            {
                result = String.Format(" WHERE ( header.store_id in (select store_id from company_stores where company_id = {0}))", companyID);
            }


            if (filterObject.filter_start_date > DateTime.MinValue && filterObject.filter_end_date > DateTime.MinValue)
            {
                result = result + String.Format(" AND ( ( HEADER.start_date >= '{0}' AND HEADER.due_date <= '{1}' ) OR ( HEADER.start_date BETWEEN '{0}' AND '{1}' ) OR ( HEADER.due_date BETWEEN '{0}' AND '{1}' ) OR ( HEADER.start_date <= '{0}' AND  HEADER.due_date >= '{1}' ) )", filterObject.filter_start_date.ToString("yyyy-MM-dd"), filterObject.filter_end_date.ToString("o"));
            }
            else
            {
                if (filterObject.filter_start_date > DateTime.MinValue)
                {
                    result = result + String.Format(" AND HEADER.start_date >= '{0}'", filterObject.filter_start_date.ToString("yyyy-MM-dd"));
                }
                if (filterObject.filter_end_date > DateTime.MinValue)
                {
                    result = result + String.Format(" AND HEADER.due_date <= '{0}'", filterObject.filter_end_date.ToString("o"));
                }
            }

            if (!String.IsNullOrWhiteSpace(filterObject.filter_action_id_comma_sep))
            {
                string actionCode = EscapeSqlLiteral(filterObject.filter_action_id_comma_sep.ToString());
                result = result + String.Format(" AND ( header.action_code LIKE '%{0}' OR header.action_code LIKE '{1}%' OR header.action_code LIKE '_{2}_' OR header.action_code LIKE '%{3}%' )", actionCode, actionCode, actionCode, actionCode);
            }
            if (!String.IsNullOrWhiteSpace(filterObject.filter_action_title))
            {
                result = result + String.Format(" AND ( lower(header.title) like '%{0}%' )", EscapeSqlLiteral(filterObject.filter_action_title.ToLower().ToString()));
            }
            if (!String.IsNullOrWhiteSpace(filterObject.filter_action_description))
            {
                result = result + String.Format(" AND ( lower(header.description) like '%{0}%' )", EscapeSqlLiteral(filterObject.filter_action_description.ToLower().ToString()));
            }
            if (filterObject.filter_action_department_id > 0)
            {
                result = result + " AND header.department_action = " + filterObject.filter_action_department_id.ToString();
            }
            if (filterObject.filter_action_category_id > 0)
            {
                result = result + " AND header.category_action = " + filterObject.filter_action_category_id.ToString();
            }


            if (!String.IsNullOrWhiteSpace(filterObject.filter_task_id_comma_sep))
            {
                // task_code is matched as stored, with no padding, using the same four LIKE shapes
                // as the action code.
                result = result + String.Format(" AND ( header.task_code  LIKE '%{0}' OR header.task_code LIKE '{0}%' OR header.task_code LIKE '_{0}_' OR header.task_code LIKE '%{0}%' )", EscapeSqlLiteral(filterObject.filter_task_id_comma_sep.ToString()));
            }
            if (!String.IsNullOrWhiteSpace(filterObject.filter_task_title))
            {
                result = result + String.Format(" AND ( lower(header.task_action_title) like '%{0}%')", EscapeSqlLiteral(filterObject.filter_task_title.ToLower().ToString()));
            }
            if (!String.IsNullOrWhiteSpace(filterObject.filter_task_description))
            {
                result = result + String.Format(" AND ( lower(header.task_action_description) like '%{0}%' )", EscapeSqlLiteral(filterObject.filter_task_description.ToLower().ToString()));
            }

            if (filterObject.filter_appear_in_flight_plan != (int)AppearInFlightPlan.AllFlightPlanActions)
            {
                if (filterObject.filter_appear_in_flight_plan == (int)AppearInFlightPlan.FlightPlanActions)
                {
                    result = result + " AND header.show_in_flight_plan = true";
                }
                else if (filterObject.filter_appear_in_flight_plan == (int)AppearInFlightPlan.NonFlightPlanActions)
                {
                    result = result + " AND header.show_in_flight_plan = false";
                }
            }
            result = result + String.Format(" AND header.status not in ({0},{1})", (int)TaskActionStatus.Draft, (int)TaskActionStatus.Cancelled);

            return result;
        }

        /// <summary>
        /// Picks the extra SELECT columns for an Excel export from the numeric "folder" filter. If
        /// several folder entries exist, the last one wins.
        /// </summary>
        public string ConstructColumnsForExcelFilters(PagingQuery Paging)
        {
            string result = "";

            int folder = 0;

            // Convert.ToInt32 throws on a non-numeric folder value.
            Paging.filter.ForEach(y =>
            {

                if (y.key == "folder"){folder = Convert.ToInt32( y.value);}

            });

            // Folders 10 and 70 produce the same columns. Any folder without a case, including the
            // default 0, returns an empty string, so the caller's SELECT must cope with no extra
            // columns.
            switch (folder)
            {
                case 10:
                    {
                        result = " status.description as status_description, header.start_date, header.due_date ";
                        break;
                    }
                case 20:
                    {
                        result = " status.description as status_description, header.start_date, header.due_date, header.request_approval_date ";
                        break;
                    }
                case 25:
                    {
                        // Folders 25 and 30 read from an approval alias and have no status
                        // description, so the query using them needs that join.
                        result = " header.start_date, header.due_date, approval.approval_user, approval.rejection_comment ";
                        break;
                    }
                case 30:
                    {
                        result = " header.start_date, header.due_date, approval.approval_user, header.completion_percentage ";
                        break;
                    }
                case 50:
                    {
                        result = " status.description as status_description, header.start_date, header.due_date, header.cancelled_by ";
                        break;
                    }
                case 70:
                    {
                        result = " status.description as status_description, header.start_date, header.due_date ";
                        break;
                    }


            }




            return result;
        }
        /// <summary>
        /// Turns the paging key/value filters into a WHERE clause for the Excel export. It starts
        /// from " where true " so that every condition can be appended with a leading "and", even
        /// when none applies. Unknown keys are ignored, and a repeated key keeps its last value.
        /// </summary>
        public string ConstructWhereForExcelFilters(PagingQuery Paging)
        {
            string result = " where true ";

            string is_selected = ""; string code = ""; string title = ""; string start_date = ""; string due_date = ""; int priority = 0; int category = 0; int department = 0; int folder = 0; int company_id = 0;

            Paging.filter.ForEach(y => {

                if (y.key == "is_selected"){is_selected = y.value;}
                if (y.key == "code") { code = y.value; }
                if (y.key == "code") { code = y.value; }
                if (y.key == "title") { title = y.value; }
                if (y.key == "start_date") { start_date = y.value; }
                if (y.key == "due_date") { due_date = y.value; }
                // The integer keys go through Convert.ToInt32, which throws on non-numeric text. A
                // value of 0 is treated as absent.
                if (y.key == "priority") { priority =Convert.ToInt32( y.value); }
                if (y.key == "category") { category = Convert.ToInt32(y.value); }
                if (y.key == "department") { department = Convert.ToInt32(y.value); }
                if (y.key == "folder") { folder = Convert.ToInt32(y.value); }
                if (y.key == "company_id") { company_id = Convert.ToInt32(y.value); }
                
            });

            // is_selected holds a comma-separated list of task_action_id values. Non-integer
            // entries are dropped before it is placed inside IN.
            if (!string.IsNullOrWhiteSpace(is_selected)) { result = result + " and header.task_action_id in (" + SanitizeIdList(is_selected) + ") "; }
            // Code and title are plain case-sensitive substring matches. The dates are compared as
            // the raw strings sent by the client, after quote doubling.
            if (!string.IsNullOrWhiteSpace(code)) { result = result + " and header.code like '%"+EscapeSqlLiteral(code)+"%' "; }
            if (!string.IsNullOrWhiteSpace(title)) { result = result + " and header.title like '%" + EscapeSqlLiteral(title) + "%' "; }
            if (!string.IsNullOrWhiteSpace(start_date)) { result = result + " and header.start_date >= '"+ EscapeSqlLiteral(start_date) + "' "; }
            if (!string.IsNullOrWhiteSpace(due_date)) { result = result + " and header.due_date <= '" + EscapeSqlLiteral(due_date) + "' "; }
            // Priority is compared as a quoted literal, unlike the other integer filters.
            if (priority!=0) { result = result + " and header.priority = '" + priority + "' "; }
            if (category!=0) { result = result + " and header.category = " + category + " "; }
            if (department != 0) { result = result + " and header.department = " + department + " "; }
            // The folder number is used directly as the status value to filter on.
            if (folder != 0) { result = result + " and header.status = " + folder + " "; }
            if (company_id != 0) { result = result + " and header.company_id = " + company_id + " "; }
            

            return result;
        }

        /// <summary>
        /// Doubles each single quote so the text can sit inside a SQL string literal. For example,
        /// it's becomes it''s. Null is returned unchanged.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Keeps only the comma-separated entries that parse as integers, trimmed, and rejoins them
        /// with commas. For example, " 4, x,7" becomes "4,7". If no entry parses, the result is
        /// empty. value must not be null, because Split is called on it.
        /// </summary>
        private static string SanitizeIdList(string value)
        {
            int id;
            return String.Join(",", value.Split(',').Select(x => x.Trim()).Where(x => int.TryParse(x, out id)));
        }

        /// <summary>
        /// Saves the action header, then inserts each task in list order together with its
        /// assignees, manager assignees, eligible assignees, reminders and required feedbacks. It
        /// returns the header as SaveDataDeepTransaction gave it back. The order of actionTasks
        /// matters, because each subtask is linked to the nearest top-level task before it.
        /// </summary>
        public TaskAction SaveTaskActionWithDistributedTasks(TaskAction data, List<Task> actionTasks, int personID, int companyID)
        {
            // New repositories are created over a fresh DapperContext for this save, apart from
            // reminders and required feedbacks, which go through the class-level taskRepo.
            DapperContext context = new DapperContext(dbconnstr, dbprovider);
            TaskActionRepository tbRepo = new TaskActionRepository(context, "task_action_id", db);
            TaskRepository tRepo = new TaskRepository(context, "task_id", db);
            TaskAssigneeRepository taRepo = new TaskAssigneeRepository(context, "record_id");
            TaskEligibleAssigneewRepository teaRepo = new TaskEligibleAssigneewRepository(context, "record_id");

            // Header state and audit fields are set before saving, so the stored record carries
            // them.
            data.setHeaderStateAccordingToHeaderID(personID);

            //system info audit
            data.setAuditFields(personID, companyID);


            data = tbRepo.SaveDataDeepTransaction(data, true, companyID);
            // Holds the id of the last inserted top-level task. A subtask that comes before any
            // top-level task gets parent 0.
            int parentIDforChildren = 0;
            foreach (Task ttask in actionTasks)
            {
                if (!ttask.is_not_subtask)
                {
                    ttask.parent_task_id = parentIDforChildren;
                }

                // The lines below read ttask.task_id after this insert to link children and
                // notifications, so each task must be inserted before its related rows.
                tRepo.Insert(ttask);

                if (ttask.is_not_subtask)
                {
                    parentIDforChildren = ttask.task_id;
                }

                if (ttask.Assignees != null)
                {
                    foreach (var item in ttask.Assignees)
                    {
                        item.task_id = ttask.task_id;
                        taRepo.Insert(item);
                        // visible_from must have a value here, since .Value is read for every
                        // assignee. A start time in the future schedules the notification for that
                        // time, while a past or present one sends it now. Subtasks never notify.
                        if (ttask.visible_from.Value > DateTime.Now)
                        {

                            if (ttask.is_not_subtask)
                            {
                                StoreFutureNotificationForTask(personID, ttask.task_id, ttask.title, item.person_id, companyID, ttask.assignment_type, ttask.visible_from.Value);
                            }
                        }
                        else
                        {
                            if (ttask.is_not_subtask)
                            {
                                SendForNewTaskNotificationToAssignee(personID, ttask.task_id, ttask.title, item.person_id, companyID, ttask.assignment_type);
                            }
                        }
                    }
                }
                if (ttask.ManagerAssignees != null)
                {
                    foreach (var item in ttask.ManagerAssignees)
                    {
                        item.task_id = ttask.task_id;
                        tRepo.managerAssignees.Insert(item);
                    }
                }
                // Eligible assignees are notified with the same rules as direct assignees, so a
                // person who is in both lists is notified twice.
                if (ttask.ElligibleAssignees != null)
                {
                    foreach (var item in ttask.ElligibleAssignees)
                    {
                        item.task_id = ttask.task_id;
                        teaRepo.Insert(item);

                        if (ttask.visible_from.Value > DateTime.Now)
                        {
                            if (ttask.is_not_subtask)
                            {
                                StoreFutureNotificationForTask(personID, ttask.task_id, ttask.title, item.person_id, companyID, ttask.assignment_type, ttask.visible_from.Value);
                            }
                        }
                        else
                        {
                            if (ttask.is_not_subtask)
                            {
                                SendForNewTaskNotificationToAssignee(personID, ttask.task_id, ttask.title, item.person_id, companyID, ttask.assignment_type);
                            }
                        }
                    }
                }
                if (ttask.Reminders != null)
                {
                    foreach (var item in ttask.Reminders)
                    {
                        item.task_id = ttask.task_id;
                        taskRepo.reminders.Insert(item);
                    }
                }
                if (ttask.RequiredFeedBacks != null)
                {
                    foreach (var item in ttask.RequiredFeedBacks)
                    {
                        item.task_id = ttask.task_id;
                        taskRepo.requiredfeedbacks.Insert(item);
                    }
                }
            }
            return data;
        }
        /// <summary>
        /// Sends an immediate new-task notification whose title and body combine the task code and
        /// title. Only the Direct and DropBox assignment types send anything, and every other type
        /// is skipped silently. Any exception is logged and swallowed, so a failed notification
        /// does not stop the caller's save loop.
        /// </summary>
        public void SendForNewTaskNotificationToAssignee(int create_user, int taskID, string task_title, int targetID, int companyID, int assignment_type)
        {
            try
            {
                String task_code = String.Empty;

                task_code = GetTaskCode(taskID);

                switch (assignment_type)
                {
                    case (int)TaskAssignmentType.Direct:
                        ns.DispatchNotification(create_user, targetID, taskID, NotificationType.MyTasks_NewTask, companyID, "New Task " + task_code + " " + task_title, task_code + " - " + task_title);
                        break;
                    case (int)TaskAssignmentType.DropBox:
                        ns.DispatchNotification(create_user, targetID, taskID, NotificationType.MyTasks_NewDropboxTask, companyID, "New Dropbox Task " + task_code + " " + task_title, task_code + " - " + task_title);
                        break;
                    default: break;
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksActionService:SendNotificationToAssignee", "Task ID : " + taskID);
            }
        }
        /// <summary>
        /// Schedules a new-task notification for a single person at visibleFromDate. Unlike the
        /// immediate version, any assignment type other than DropBox falls back to the Direct
        /// message and type. Exceptions are logged and swallowed.
        /// </summary>
        public void StoreFutureNotificationForTask(int create_user, int taskID, string task_title, int target_id, int companyID, int assignment_type, DateTime visibleFromDate)
        {
            try
            {
                String task_code = String.Empty;

                task_code = GetTaskCode(taskID);

                // The target type list holds only Person, which matches the single target_id
                // passed in.
                int[] targetTypeID = { (int)NotifyTarget.Person };

                switch (assignment_type)
                {
                    case (int)TaskAssignmentType.Direct:
                        ns.DispatchFutureNotification(create_user, target_id, taskID, (int)NotificationType.MyTasks_NewTask, companyID, visibleFromDate, "New Task " + task_code + " " + task_title, task_code + " - " + task_title, (int)NotifyTarget.Person, targetTypeID);
                        break;
                    case (int)TaskAssignmentType.DropBox:
                        ns.DispatchFutureNotification(create_user, target_id, taskID, (int)NotificationType.MyTasks_NewDropboxTask, companyID, visibleFromDate, "New Dropbox Task " + task_code + " " + task_title, task_code + " - " + task_title, (int)NotifyTarget.Person, targetTypeID);
                        break;
                    default:
                        ns.DispatchFutureNotification(create_user, target_id, taskID, (int)NotificationType.MyTasks_NewTask, companyID, visibleFromDate, "New Task " + task_code + " " + task_title, task_code + " - " + task_title, (int)NotifyTarget.Person, targetTypeID);
                        break;
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksActionService:StoreFutureNotificationForTask", "Task ID : " + taskID);
            }
        }

        /// <summary>
        /// Delegates the delete to taskBuildRepo. On any exception it logs the task id and returns
        /// null, so callers must treat null as failure.
        /// </summary>
        public TaskActionTask DeleteTaskActionTask(TaskActionTask tat)
        {
            try
            {
                return this.taskBuildRepo.DeleteTaskActionTask(tat);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksActionService:DeleteTaskActionTask", "Task Action Task : " + tat.task_id);
                return null;
            }
        }
        /// <summary>
        /// Ids below 1 return null without touching the repository. getDeep selects GetDataDeep,
        /// which loads related data, instead of a plain Find. Errors are logged and also return
        /// null.
        /// </summary>
        public TaskAction GetTaskAction(int taskActionID, bool getDeep = false)
        {
            try
            {
                if (taskActionID < 1) return null;

                if (getDeep)
                {
                    return this.taskBuildRepo.GetDataDeep(taskActionID);
                }
                return this.taskBuildRepo.Find(taskActionID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksActionService:GetTaskAction", "taskActionID: " + taskActionID + " |getDeep: " + getDeep.ToString());
                return null;
            }
        }
        /// <summary>
        /// Loads a template action header and builds its display metadata. Each show flag is true
        /// only when the header has a positive id or a non-empty list for that part. Any failure,
        /// including a null header, is logged and yields null.
        /// </summary>
        public TaskActionDTO LoadActionForTemplate(ActionTemplateInput template, LoginInfo LoginUser, string IncludeCustomRolesForAllRoles)
        {
            try
            {
                TaskActionDTO result = new TaskActionDTO();

                result.Header = this.taskBuildRepo.GetRequestedTemplate(template, LoginUser);

                //FIlter data
                bool showDepartment = result.Header.department > 0;
                bool showTargets = result.Header.Targets != null && result.Header.Targets.Count > 0;
                bool showCategory = result.Header.category > 0;
                bool showSchedule = result.Header.recurrence_schedule > 0;
                bool showReviewers = result.Header.Reviewers != null && result.Header.Reviewers.Count > 0;

                bool showReAssigners = result.Header.ReAssigners != null && result.Header.ReAssigners.Count > 0;

                // When every role code in the comma-separated setting is present among the
                // reassigners, the first entry for each code is removed and an "All Roles" entry
                // with role_id -1 is put at the front. For example, a setting of "A,B" with
                // reassigners A, B and C leaves "All Roles" and C. If any code is missing, the
                // list is left as it was.
                if (showReAssigners && !String.IsNullOrWhiteSpace(IncludeCustomRolesForAllRoles) && IncludeCustomRolesForAllRoles.Split(',').All(x => result.Header.ReAssigners.Any(y => y.role_code == x)))
                {
                    IncludeCustomRolesForAllRoles.Split(',').ToList().ForEach(x =>
                    {
                        result.Header.ReAssigners.Remove(result.Header.ReAssigners.Where(y => y.role_code == x).FirstOrDefault());
                    });
                    result.Header.ReAssigners.Insert(0, new TaskActionReAssigner() { role_id = -1, description = "All Roles" });
                }


                // Header metadata is looked up by the template's ActionID, while the questionnaire
                // metadata uses the loaded header's task_action_id.
                result.HeaderMeta = this.GetTaskBuildHeaderMeta(template.ActionID, showDepartment, showTargets, showCategory, showSchedule, showReviewers, showReAssigners, !String.IsNullOrWhiteSpace(IncludeCustomRolesForAllRoles));

                result.HeaderMeta.questionnairesMeta = this.GetTaskBuildTasksQuestionnairesMeta(result.Header.task_action_id, LoginUser.company, QuestionnaireType.Simple);

                result.HeaderMeta.questionnairesTeamPVRMeta = this.GetTaskBuildTasksQuestionnairesMeta(result.Header.task_action_id, LoginUser.company, QuestionnaireType.TeamPVR);

                return result;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksActionService:LoadActionForTemplate", "taskActionID: " + template.ActionID);
                return null;
            }
        }


        /// <summary>
        /// Same shaping as LoadActionForTemplate, but for a stored action by id and with no
        /// try/catch. GetTaskAction returns null for ids below 1 or on error, and the header is
        /// then dereferenced, so callers must pass the id of an existing action.
        /// </summary>
        public TaskActionDTO GetTaskActionDTO(int taskActionID, int companyID, string IncludeCustomRolesForAllRoles)
        {
            TaskActionDTO result = new TaskActionDTO();
            result.Header = this.GetTaskAction(taskActionID, true);

            //FIlter data
            bool showDepartment = result.Header.department > 0;
            bool showTargets = result.Header.Targets != null && result.Header.Targets.Count > 0;
            bool showCategory = result.Header.category > 0;
            bool showSchedule = result.Header.recurrence_schedule > 0;
            bool showReviewers = result.Header.Reviewers != null && result.Header.Reviewers.Count > 0;

            bool showReAssigners = result.Header.ReAssigners != null && result.Header.ReAssigners.Count > 0;

            if (showReAssigners && !String.IsNullOrWhiteSpace(IncludeCustomRolesForAllRoles) && IncludeCustomRolesForAllRoles.Split(',').All(x => result.Header.ReAssigners.Any(y => y.role_code == x)))
            {
                IncludeCustomRolesForAllRoles.Split(',').ToList().ForEach(x =>
                {
                    result.Header.ReAssigners.Remove(result.Header.ReAssigners.Where(y => y.role_code == x).FirstOrDefault());
                });
                result.Header.ReAssigners.Insert(0, new TaskActionReAssigner() { role_id = -1, description = "All Roles" });
            }


            result.HeaderMeta = this.GetTaskBuildHeaderMeta(taskActionID, showDepartment, showTargets, showCategory, showSchedule, showReviewers, showReAssigners, !String.IsNullOrWhiteSpace(IncludeCustomRolesForAllRoles));

            result.HeaderMeta.questionnairesMeta = this.GetTaskBuildTasksQuestionnairesMeta(result.Header.task_action_id, companyID, QuestionnaireType.Simple);

            result.HeaderMeta.questionnairesTeamPVRMeta = this.GetTaskBuildTasksQuestionnairesMeta(result.Header.task_action_id, companyID, QuestionnaireType.TeamPVR);

            return result;
        }
        public Dictionary<string, List<TaskActionAssignmentSelectedDTO>> GetTaskActionAssignment(int taskActionID, int companyID)
        {
            return this.taskActionDetailsRepo.GetTaskActionAssignment(taskActionID, companyID);
        }
        public TaskActionEligibleTargetsTree GetEligibleMyTasksTargetsTree(int companyID, int depth = 0)
        {
            return taskBuildRepo.GetEligibleMyTasksTargetsTree(companyID, depth);
        }
        /// <summary>
        /// Reads the whole upload into memory, ContentLength bytes, and stores it as support
        /// material for the action, with the create and last user both set to personID. It returns
        /// the record from Insert, or null after logging any error.
        /// </summary>
        public TaskActionSupportMaterial UploadSupportMaterial(int taskActionID, HttpPostedFile file, int personID, int companyID)
        {
            try
            {
                byte[] sm_data;

                using (var binaryReader = new System.IO.BinaryReader(file.InputStream))
                {
                    sm_data = binaryReader.ReadBytes(file.ContentLength);
                }

                TaskActionSupportMaterial newSm = new TaskActionSupportMaterial();
                newSm.task_action_header_id = taskActionID;
                newSm.file_data = sm_data;
                newSm.file_name = file.FileName;
                // The extension is stored without its dot, so "plan.xlsx" gives "xlsx". A name
                // with no extension gives an empty string.
                newSm.file_extension = System.IO.Path.GetExtension(file.FileName).TrimStart('.');
                newSm.company_id = companyID;
                newSm.create_user = personID;
                newSm.last_user = personID;
                newSm.is_deleted = false;

                TaskActionSupportMaterial result = newSm;

                // The smart-attach info is built before the insert, from the file name and
                // whatever record_id the new object holds at that point.
                result.smart_attach_info = MaterialSmartAttachInfo(result.file_name, result.record_id);

                newSm = tasupportMaterialRepo.Insert(result);

                return newSm;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksActionService:UploadSupportMaterial", "taskActionID: " + taskActionID);
                return null;
            }
        }
        /// <summary>
        /// Allows an import only when no support material under this header has exactly the same
        /// file name. The header id and name are passed as bound parameters, not spliced into the
        /// SQL.
        /// </summary>
        public ValidSupportMaterialImportResponse AllowMaterialImportToHeader(int taskActionID, String fileName)
        {
            string where = "task_action_header_id = :headerID AND file_name = :fileName";

            var mat_exist = tasupportMaterialRepo.GetData(new { headerID = taskActionID, fileName = fileName }, where);
            var mat_exist_list = mat_exist.ToList();

            if (mat_exist_list.Count == 0)
            {
                return new ValidSupportMaterialImportResponse(true);
            }
            return new ValidSupportMaterialImportResponse(false, "A file with the same name already exists!");
        }
        /// <summary>
        /// Delegates to taskBuildRepo and returns its result unchanged.
        /// </summary>
        public bool DeleteTaskAction(int actionID, int personID, int companyID)
        {
            return taskBuildRepo.DeleteTaskAction(actionID, personID, companyID);
        }
    }
}
