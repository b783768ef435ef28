/*
 * Builds the conditions and data for the flight plan search. The no-filter entry point computes a
 * default date window and runs the paged search; if the chart comes back with no items and a
 * latest action exists, it runs the search again from that action's start date. The paged search
 * first reads the group_by, store and date values from the filter list.
 * PrepareFlightPlanQueryFilters then rewrites that list, and CustomizeWhereClause appends a
 * date-overlap condition before the repository is queried. The results build a gantt chart, and
 * the first chart entry's action id selects the detail record. Separate helpers build a
 * hand-written WHERE clause, resolve store target lists and format month dates and export headers.
 */
using BTInfra.Data;
using Microsoft.CSharp.RuntimeBinder;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Repositories.Classes.Magazine.Event;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using static SELMELIN.POCOs.Enums;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.Magazine.Event
{
    public partial class EventCalendarService
    {
        /// <summary>
        /// Returns a fragment only when start_date, formatted in invariant culture as full month
        /// name, " - " and four-digit year, equals date; otherwise it returns an empty string. Each
        /// fragment starts with a comma, so results for several actions can be concatenated.
        /// Example: start day 3 and due day 10 of the same month give ",3-10"; due day 2 of the
        /// next month gives ",3-2/&lt;month&gt;"; start and due on the same day give ",3".
        /// </summary>
        public string ConstructMonthDates(FlightPlanPerMonthExportV1DbRecord action, string date)
        {
            var dates = string.Empty;
            // Only start_date is compared, so an action that starts in an earlier month and runs
            // into this one yields an empty string.
            if (action.start_date.ToString("MMMM - yyyy", CultureInfo.InvariantCulture) == date)
            {
                // Branches go from the widest difference to the narrowest: a different year
                // appends the due month and year, a different month appends the due month only, a
                // different day gives a plain day range, and otherwise a single day is written.
                if (action.start_date.Year != action.due_date.Year)
                {
                    dates += "," + action.start_date.Day + "-" + action.due_date.Day + "/" + action.due_date.Month + "/" + action.due_date.Year;

                }
                else if (action.start_date.Month != action.due_date.Month)
                {
                    dates += "," + action.start_date.Day + "-" + action.due_date.Day + "/" + action.due_date.Month;
                }
                else if (action.start_date.Day != action.due_date.Day)
                {
                    dates += "," + (action.start_date.Day + "-" + action.due_date.Day);
                }
                else
                {
                    dates = dates + "," + (action.start_date.Day);
                }
            }
            return dates;
        }

        /// <summary>
        /// Puts five fixed column titles ahead of the caller's headers, which keep their order; a
        /// new list is returned and the input list is not changed.
        /// </summary>
        public List<string> ConstructExcelHeaders(List<string> headers)
        {
            List<string> calendarHeaders = new List<string>();

            calendarHeaders.Add("Αριθμός");
            calendarHeaders.Add("Κατάστημα");
            calendarHeaders.Add("Κατηγορία");
            calendarHeaders.Add("Τίτλος");
            calendarHeaders.Add("Συντηρήσεις ανά έτος");

            foreach (var header in headers)
            {
                calendarHeaders.Add(header);
            }
            return calendarHeaders;
        }


        /*
       * set up a where clause in order the filter to take place
       */
        public string ConstructWhereForFlightPlanFilters(FlightPlanViewModel filterObject, int personID, int companyID, TargetType tType, bool multipleStores, string multipleStoresFilterCommaSep)
        {
            // Every condition after the first is appended as " AND ...", so the store branch below
            // must run first to supply the leading WHERE.
            string whereClause = string.Empty;

            // In the multi-store case the comma-separated text is placed verbatim inside IN (...),
            // so it must hold one or more comma-separated integers, e.g. "4,7,9". Rows with
            // StoreID -1 also match, and only this branch compares header.company_id directly.
            if (multipleStores)
            {
                whereClause = string.Format(" WHERE ( header.\"StoreID\" in ({0}) OR header.\"StoreID\" = -1 ) AND header.company_id = {1} ",
                                              multipleStoresFilterCommaSep,
                                              companyID);
            }
            else
            {
                // A single store id matches that store plus rows with StoreID -1. filter_store_id
                // -1 instead limits rows to the store ids listed in company_stores for companyID.
                if (filterObject.filter_store_id != -1)
                {
                    whereClause = string.Format(" WHERE ( header.\"StoreID\" = {0} OR header.\"StoreID\" = -1 ) ", filterObject.filter_store_id.ToString());
                }
                else
                {
                    whereClause = string.Format(" WHERE ( header.\"StoreID\" in (select store_id from company_stores where company_id = {0}))",
                                                 companyID);

                }
            }

            // DateTime.MinValue means the filter date is unset. When both dates are set, four
            // alternatives match rows that lie inside the range, start in it, end in it or span
            // it. The start is written as a date only, while the end uses the round-trip "o"
            // format and keeps its time part.
            if (filterObject.filter_start_date > DateTime.MinValue && filterObject.filter_end_date > DateTime.MinValue)
            {
                whereClause = whereClause + string.Format(" AND ( ( HEADER.start_date >= '{0}' AND HEADER.due_date <= '{1}' ) " +
                                                              "OR ( HEADER.start_date BETWEEN '{0}' AND '{1}' ) " +
                                                              "OR ( HEADER.due_date BETWEEN '{0}' AND '{1}' ) " +
                                                              "OR ( HEADER.start_date <= '{0}' AND  HEADER.due_date >= '{1}' ) )",
                                                            filterObject.filter_start_date.ToString("yyyy-MM-dd"),
                                                            filterObject.filter_end_date.ToString("o"));



            }
            else
            {
                // With only one bound set, the range is open on the other side.
                if (filterObject.filter_start_date > DateTime.MinValue)
                {
                    whereClause = whereClause + string.Format(" AND HEADER.start_date >= '{0}'", filterObject.filter_start_date.ToString("yyyy-MM-dd"));
                }


                if (filterObject.filter_end_date > DateTime.MinValue)
                {
                    whereClause = whereClause + string.Format(" AND HEADER.due_date <= '{0}'", filterObject.filter_end_date.ToString("o"));
                }
            }

            // Single quotes in the action id text are doubled so the value stays inside the SQL
            // literal. The value is then matched against header.code as a suffix, a prefix, a
            // value padded by exactly one character on each side, or a substring.
            if (!string.IsNullOrWhiteSpace(filterObject.filter_action_id_comma_sep))
            {
                whereClause = whereClause + string.Format(" AND ( header.code LIKE '%{0}' OR header.code LIKE '{1}%' OR header.code LIKE '_{2}_' OR header.code LIKE '%{3}%' )",
                                                         filterObject.filter_action_id_comma_sep.Replace("'", "''"),
                                                         filterObject.filter_action_id_comma_sep.Replace("'", "''"),
                                                         filterObject.filter_action_id_comma_sep.Replace("'", "''"),
                                                         filterObject.filter_action_id_comma_sep.Replace("'", "''"));
            }

            #region TASK_ACTION FILTERS

            // lower() on the column and ToLower on the value make this a case-insensitive contains
            // match.
            if (!string.IsNullOrWhiteSpace(filterObject.filter_action_title))
            {
                whereClause = whereClause + string.Format(" AND ( lower(header.title) like '%{0}%' )", filterObject.filter_action_title.ToLower().Replace("'", "''"));
            }

            if (!string.IsNullOrWhiteSpace(filterObject.filter_action_description))
            {
                whereClause = whereClause + string.Format(" AND ( lower(header.description) like '%{0}%' )", filterObject.filter_action_description.ToLower().Replace("'", "''"));
            }

            // Department and category are appended as bare integers and only when greater than
            // zero, so 0 or a negative value means no filter.
            if (filterObject.filter_action_department_id > 0)
            {
                whereClause = whereClause + " AND header.department_action = " + filterObject.filter_action_department_id;
            }

            if (filterObject.filter_action_category_id > 0)
            {
                whereClause = whereClause + " AND header.category_action = " + filterObject.filter_action_category_id;
            }
            #endregion

            #region TASKS FILTERS


            if (!string.IsNullOrWhiteSpace(filterObject.filter_task_id_comma_sep))
            {
                // task_id is left-padded with zeros to eight digits before matching, so leading
                // zeros in the filter still match. Example: task 12 becomes "00000012", which the
                // suffix pattern matches for the input "0012".
                whereClause = whereClause + string.Format(" AND ( lpad(header.task_id::text, 8, '0'::text)  LIKE '%{0}' OR lpad(header.task_id::text, 8, '0'::text) LIKE '{0}%' OR lpad(header.task_id::text, 8, '0'::text) LIKE '_{0}_' OR lpad(header.task_id::text, 8, '0'::text) LIKE '%{0}%' )",
                                                        filterObject.filter_task_id_comma_sep.Replace("'", "''"));

            }

            if (!string.IsNullOrWhiteSpace(filterObject.filter_task_title))
            {
                whereClause = whereClause + string.Format(" AND ( lower(header.task_action_title) like '%{0}%')", filterObject.filter_task_title.ToLower().Replace("'", "''"));
            }

            if (!string.IsNullOrWhiteSpace(filterObject.filter_task_description))
            {
                whereClause = whereClause + string.Format(" AND ( lower(header.task_action_description) like '%{0}%' )", filterObject.filter_task_description.ToLower().Replace("'", "''"));
            }
            #endregion

            // AllFlightPlanActions adds nothing. Any value other than the two named cases also
            // adds nothing.
            if (filterObject.filter_appear_in_flight_plan != (int)AppearInFlightPlan.AllFlightPlanActions)
            {
                if (filterObject.filter_appear_in_flight_plan == (int)AppearInFlightPlan.FlightPlanActions)
                {
                    whereClause = whereClause + " AND header.show_in_flight_plan = true";

                }
                else if (filterObject.filter_appear_in_flight_plan == (int)AppearInFlightPlan.NonFlightPlanActions)
                {
                    whereClause = whereClause + " AND header.show_in_flight_plan = false";
                }
            }

            // Draft and Cancelled actions are excluded on every call, whatever the other filters
            // are.
            whereClause = whereClause + string.Format(" AND header.status not in ({0},{1})", (int)TaskActionStatus.Draft, (int)TaskActionStatus.Cancelled);
            return whereClause;


        }

        /**
        * helper method to return storeTargets based on Selection type. if 
        * area or group selection type the return the targets with a GetAreaStoresByID or GetStoresByGroup db Query
        */

        public List<int> GetStoreTargets(FlightPlanViewModel filterObject, TargetType tType, int personID, int companyID, ref bool multipleStores)
        {
            // An empty list is returned when nothing needs expanding: the Company type, or the
            // Store type with any store id other than -2. For Area and Group, filter_store_id is
            // passed on as the area or group id. multipleStores is only ever set to true here,
            // never reset, so the caller must initialise it.
            List<int> storesTargets = new List<int>();
            if (tType != TargetType.Store)
            {
                CompanyManager companyBl = new CompanyManager(db);
                switch (tType)
                {
                    case TargetType.Company:
                        break;
                    case TargetType.Area:
                        storesTargets = companyBl.getAreaStoresByID(filterObject.filter_store_id).Select(x => x.store_id).ToList();
                        multipleStores = true;
                        break;
                    case TargetType.Group:
                        storesTargets = companyBl.GetStoresByGroup(companyID, filterObject.filter_store_id);
                        multipleStores = true;
                        break;
                    default:
                        // Any TargetType other than the four handled values throws.
                        throw new ArgumentException("Targeted type is invalid");
                }
            }
            // can workers grab all actions (for all stores)
            else if (filterObject.filter_store_id == -2)
            {

                PersonManager personBL = new PersonManager(db);
                // Builds the list from the stores returned for this person and company.
                storesTargets = personBL.getWholeStores(personID, companyID).Select(x => x.store_id).ToList();
                multipleStores = true;

            }
            return storesTargets;

        }

        /**
         * method that search for actions
         * used when visiting the page without any filters
         * sets up a default range and makes a search based on that range
         * if nothing is found the range starts from the latest action
         * return the dates in order to be used from the calendar widget
         * startDate: today -31 and back to the first day of the week
         * endDate: today +36 and back to the first day of the week
         */
        public FlightPlanModel SearchFlightPlanActions(int companyID, int storeID, int personID, bool ManageAreaTasks, ref string filter_start_date, ref string filter_end_date)
        {

            PagingQuery request = new PagingQuery();
            request.filter = new List<FilterNode>();
            FlightPlanModel flightPlanModel = null;

            DateTime startDate;
            DateTime endDate;

            // The shift is based on today's weekday, not the weekday of the shifted dates.
            // Example: on a Wednesday (DayOfWeek 3) the window runs from 34 days before today to
            // 33 days after.
            startDate = DateTime.Today.AddDays(-31);
            startDate = startDate.AddDays(-(int)DateTime.Today.DayOfWeek);
            endDate = DateTime.Today.AddDays(36);
            endDate = endDate.AddDays(-(int)DateTime.Today.DayOfWeek);

            // PrepareFlightPlanQueryFilters removes the date and group_by nodes before the generic
            // filter engine sees them. The paged overload reads their values first. With
            // ManageAreaTasks, store_id is "-2" with operator "in", which is later expanded into
            // the person's stores.
            request.filter.Add(new FilterNode(startDate.ToString("yyyy-MM-dd"), "start_date", "equals", ""));
            request.filter.Add(new FilterNode(endDate.ToString("o"), "due_date", "equals", ""));
            request.filter.Add(new FilterNode(ManageAreaTasks ? "-2" : storeID.ToString(), "store_id", ManageAreaTasks ? "in" : "equals", ""));
            // group_by 2 is also the value the paged overload uses when the node is missing.
            request.filter.Add(new FilterNode("2", "group_by", "equals", ""));

            request.pageIndex = "1";
            request.pageSize = "10";

            // This call changes request.filter, because nodes are removed and company and status
            // nodes are added. That is why the retry below builds a fresh list instead of reusing
            // it.
            flightPlanModel = SearchFlightPlanActions(request, companyID, storeID, personID, ManageAreaTasks);

            // The fallback only runs when the default window produced no chart items.
            if (flightPlanModel.GanttChart.ganntChartItems.Count == 0)
            {
                // The fallback window starts at the latest action's start date. The end is moved
                // only when that action's due date is later than the default end.
                FlightPlanViewModel lastAction = GetFlightPlanViewModelWithLatestStartDate(storeID, companyID);

                if (lastAction != null)
                {
                    startDate = lastAction.start_date;

                    if (lastAction.due_date > endDate)
                    {
                        endDate = lastAction.due_date;
                    }

                    request.filter = new List<FilterNode>();
                    request.filter.Add(new FilterNode(startDate.ToString("yyyy-MM-dd"), "start_date", "equals", ""));
                    request.filter.Add(new FilterNode(endDate.ToString("o"), "due_date", "equals", ""));
                    request.filter.Add(new FilterNode(ManageAreaTasks ? "-2" : storeID.ToString(), "store_id", ManageAreaTasks ? "in" : "equals", ""));
                    request.filter.Add(new FilterNode("2", "group_by", "equals", ""));

                    flightPlanModel = SearchFlightPlanActions(request, companyID, storeID, personID, ManageAreaTasks);
                }
            }

            // The ref outputs return the window actually searched, in the same formats as the
            // filter nodes, so the calendar widget shows the matching range.
            filter_start_date = startDate.ToString("yyyy-MM-dd");
            filter_end_date = endDate.ToString("o");
            return flightPlanModel;
        }


        /**
        * method that search for actions
        * return the first action of the view record
        */
        public FlightPlanModel SearchFlightPlanActions(PagingQuery request, int companyID, int storeID, int personID, bool ManageAreaTasks)

        {
            FlightPlanModel flightPlanModel = new FlightPlanModel();

            // group_by defaults to 2 and target_status to 10 when their nodes are absent. The
            // store_id, start_date and due_date nodes must be present, because their values are
            // read without a null check.
            int group_by = request.filter.FirstOrDefault(x => x.key == "group_by") != null ? Convert.ToInt32(request.filter.FirstOrDefault(x => x.key == "group_by").value) : 2;
            int target_status = request.filter.FirstOrDefault(x => x.key == "target_status") != null ? Convert.ToInt32(request.filter.FirstOrDefault(x => x.key == "target_status").value) : 10;

            int filter_store_id = Convert.ToInt32(request.filter.FirstOrDefault(x => x.key == "store_id").value);

            string start_date = request.filter.FirstOrDefault(f => f.key == "start_date").value;
            string due_date = request.filter.FirstOrDefault(f => f.key == "due_date").value;

            // The dates are captured here because PrepareFlightPlanQueryFilters, called inside
            // SearchActions, removes those nodes from the list.
            List<FlightPlanViewModel> actions = SearchActions(request, companyID, storeID, personID, ManageAreaTasks, start_date, due_date);

            // A null result (SearchActions failed) or an empty result returns a model with no
            // chart and no detail.
            if (actions == null || actions.Count() == 0)
            {
                return flightPlanModel;
            }

            // The date strings are parsed with Convert.ToDateTime, which uses the current culture.
            // The yyyy-MM-dd and "o" formats produced above parse under it.
            flightPlanModel.GanttChart = GetGanttForSpecificActions(actions, group_by, filter_store_id, Convert.ToDateTime(start_date), Convert.ToDateTime(due_date), companyID, personID, 0, (TaskActionStatusTargetType)target_status, false);

            int taskActionID = 0;

            // The detail shown is that of the first chart item's first series. When that series
            // has sub-series, the first sub-series action is used instead. Otherwise taskActionID
            // stays 0.
            if (flightPlanModel.GanttChart.ganntChartItems != null && flightPlanModel.GanttChart.ganntChartItems.Count() > 0 && flightPlanModel.GanttChart.ganntChartItems[0].series[0] != null)
            {
                if (flightPlanModel.GanttChart.ganntChartItems[0].series != null && flightPlanModel.GanttChart.ganntChartItems[0].series.Count() > 0)
                {
                    if (flightPlanModel.GanttChart.ganntChartItems[0].series[0].sub_series != null && flightPlanModel.GanttChart.ganntChartItems[0].series[0].sub_series.Count() > 0)
                    {

                        taskActionID = flightPlanModel.GanttChart.ganntChartItems[0].series[0].sub_series[0].task_action_id;

                    }
                    else
                    {
                        taskActionID = flightPlanModel.GanttChart.ganntChartItems[0].series[0].task_action_id;
                    }
                }
            }

            // Details are requested even when taskActionID is still 0.
            flightPlanModel.ActionDetail = GetTaskActionDetails(taskActionID, 0, companyID, personID, storeID, filter_store_id);
            return flightPlanModel;
        }


        /**
        * Task action details
        * if  filter_store_id == -2 then extract stores from the person and call a special sp that will handle that cause
        */

        public FlightPlanViewModel GetTaskActionDetails(int task_action_id, int target_type, int companyID, int personID, int storeID, int filter_store_id)
        {
            FlightPlanViewModel details = null;

            // In the -2 case the store list comes from the logged-in profile's person and company,
            // not from the personID and companyID arguments; personID is still passed on. A null
            // store list becomes an empty list.
            if (filter_store_id == -2)
            {
                PersonManager pBl = new PersonManager(db);
                List<SELMELIN.POCOs.Company.CompanyStore> storesObj = pBl.getWholeStores(CurrentProfile.LoginUser.person_id, CurrentProfile.LoginUser.company);
                List<int> stores = new List<int>();
                if (storesObj != null)
                {
                    stores = storesObj.Select(s => s.store_id).ToList();
                }
                details = GetAreaFlightPlanActionDetails(task_action_id, stores, personID, true);
            }
            else
            {
                // Every other store id is passed through unchanged to the single-store lookup.
                details = GetFlightPlanActionDetails(task_action_id, target_type, companyID, personID, storeID, true, filter_store_id);
            }

            return details;
        }


        /**
         * search for actions with filters
         * if  filter_store_id == -1?  find stores from company 
         * if  filter_store_id == -2? and Manage Area Tasks find stores from par
         * if  flight plan view then get a date to date range
         */

        public List<FlightPlanViewModel> SearchActions(PagingQuery request, int companyID, int storeID, int personID, bool ManageAreaTasks, string start_date, string due_date)

        {



            // Any exception, including Int32.Parse failing on non-numeric paging fields, is
            // caught. Only its message is logged and null is returned, which the paged overload
            // checks for.
            try
            {
                SearchEngine sEngine = new SearchEngine(db);
                string filterClause = string.Empty;
                // FiltersAndWhere fills filterObject and filterClause through ref. The paging
                // parameters sort descending when sortOrder is empty or "DESC" and ascending for
                // any other value; the sort column defaults to task_action_id.
                dynamic filterObject = new ExpandoObject();

                //prepare the query conditions
                PrepareFlightPlanQueryFilters(request.filter, personID, companyID, ManageAreaTasks);


                //what we need to sort by
                PagingParams<string> pagingParams = new PagingParams<string>
                {
                    pageIndex = Int32.Parse(request.pageIndex),
                    pageSize = Int32.Parse(request.pageSize),
                    orderByColumns = new List<string> { request.SortFieldOr("task_action_id") },
                    orderByDesc = ((String.IsNullOrEmpty(request.sortOrder)) ? 1 : ((request.sortOrder == "DESC") ? 1 : 0)) != 0,
                };


                // if filters are found the process them
                dynamic result;
                if (request.filter.Count > 0)
                {
                    // The date condition is appended after the generic clause, using the values
                    // captured before their nodes were removed from the list.
                    sEngine.FiltersAndWhere(ref filterObject, ref filterClause, request);
                    CustomizeWhereClause(start_date, due_date, ref filterClause);
                    result = flightplanRepo.GetData(filterObject, filterClause, pagingParams: pagingParams);
                }
                else
                {
                    result = flightplanRepo.GetData(pagingParams: pagingParams).ToList();
                }

                // The dynamic repository result is converted to a typed list at run time through
                // the runtime binder.
                return new List<FlightPlanViewModel>(result);
            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksActionService:SearchActions", "");
                return null;
            }
        }


        /**
         * helper method to prepare the flightplan filters
         * set up default filters
         * assoc the keys with the corresponding db fields
         * find store ids if  filter_store_id == -1?  find stores from company 
         * if  filter_store_id == -2? and Manage Area Tasks find stores from par
         * if RadioButtonList boolean values like filter appear in flightplan
         */

        public void PrepareFlightPlanQueryFilters(List<FilterNode> filters, int personID, int companyID, bool ManageAreaTasks)
        {
            // These keys were already read by the caller before this call, so they are removed and
            // not turned into column conditions by the generic filter engine.
            filters.RemoveAll(x => x.key == "target_status"
                                || x.key == "group_by"
                                || x.key == "start_date"
                                || x.key == "due_date");

            // The company condition and the two status exclusions are added on every call, so
            // preparing the same list twice adds them twice.
            filters.Add(new FilterNode(Convert.ToString(companyID), "company_id", "equals", ""));
            filters.Add(new FilterNode("50", "status", "<>", ""));
            filters.Add(new FilterNode("10", "status", "<>", ""));

            // The integer value of store_selection_type selects the expansion. Area and Group
            // replace the store_id value with the matching ids joined by commas, e.g. "4,7,9". A
            // null lookup result leaves the original value in place. A store_id node is required
            // here.
            if (filters.Any(f => f.key == "store_selection_type"))
            {
                CompanyManager cBl = new CompanyManager(db);
                TargetType tType = (TargetType)Convert.ToInt32(filters.FirstOrDefault(f => f.key == "store_selection_type").value);

                switch (tType)
                {
                    case TargetType.Company:
                        break;
                    case TargetType.Area:
                        List<SELMELIN.POCOs.Company.CompanyStoreAreaStores> storesTargets = cBl.getAreaStoresByID(Convert.ToInt32(filters.FirstOrDefault(f => f.key == "store_id").value));

                        if (storesTargets == null)
                        {
                            break;
                        }

                        filters.FirstOrDefault(f => f.key == "store_id").value = string.Join(",", storesTargets.Select(a => a.store_id));

                        break;
                    case TargetType.Group:
                        List<int> stores = cBl.GetStoresByGroup(companyID, Convert.ToInt32(filters.FirstOrDefault(f => f.key == "store_id").value));

                        if (stores == null)
                        {
                            break;
                        }

                        filters.FirstOrDefault(f => f.key == "store_id").value = string.Join(",", stores);

                        break;
                    default:
                        // Any selection type other than Company, Area or Group throws.
                        throw new ArgumentException("Targeted type is invalid");
                }
            }
            else
            {
                // Without a selection type, "-1" becomes all company stores, and "-2" together
                // with ManageAreaTasks becomes the person's stores. When the lookup returns no
                // stores, the sentinel value stays in place.
                if (filters.FirstOrDefault(f => f.key == "store_id").value == "-1")
                {
                    CompanyManager companyBl = new CompanyManager(db);
                    List<SELMELIN.POCOs.Company.CompanyStore> storesObj = companyBl.getCompanyStoresByCompanyId(companyID);

                    if (storesObj.Count > 0)
                    {
                        filters.FirstOrDefault(f => f.key == "store_id").value = string.Join(",", storesObj.Select(s => s.store_id.ToString()));
                    }

                }
                else if (filters.FirstOrDefault(f => f.key == "store_id").value == "-2" & ManageAreaTasks == true)
                {

                    PersonManager personBL = new PersonManager(db);
                    List<SELMELIN.POCOs.Company.CompanyStore> storesObj = personBL.getWholeStores(personID, companyID);

                    if (storesObj.Count > 0)
                    {
                        filters.FirstOrDefault(f => f.key == "store_id").value = string.Join(",", storesObj.Select(s => s.store_id.ToString()));
                    }
                }
            }

            // The radio value for appearing in the flight plan is converted: 1 becomes "true", 2
            // becomes "false", and 3 removes the node so no condition is added. Any other number
            // is left as it is.
            if (filters.Any(f => f.key == "show_in_flight_plan"))
            {
                if (Convert.ToInt32(filters.FirstOrDefault(f => f.key == "show_in_flight_plan").value) != 3)
                {
                    if (Convert.ToInt32(filters.FirstOrDefault(f => f.key == "show_in_flight_plan").value) == 1)
                    {
                        filters.FirstOrDefault(f => f.key == "show_in_flight_plan").value = "true";
                    }
                    else if (Convert.ToInt32(filters.FirstOrDefault(f => f.key == "show_in_flight_plan").value) == 2)
                    {
                        filters.FirstOrDefault(f => f.key == "show_in_flight_plan").value = "false";
                    }
                }
                else
                {
                    filters.RemoveAll(x => x.key == "show_in_flight_plan");
                }
            }
        }




        /**
        * find dates based on the start and due dates from filters if they exist
        * set up default handling dates
        * where clause to make range n to n search selection (all actions in that range)
        *                 ___#__ range
        *        |______#______|_____| action 1
        *         |__#__|                action 2
        *                 |_____| action 3
        *                       |____| aciton 4
        *              |__--__| 
        */
        public void CustomizeWhereClause(string start_date, string due_date, ref string whereClause)
        {
            // A start or due value that cannot be parsed, including null, falls back to
            // DateTime.Now.
            DateTime tmpDate;
            DateTime tmpStartDate = DateTime.TryParse(start_date, out tmpDate) ? tmpDate : DateTime.Now;
            DateTime tmpEndDate = DateTime.TryParse(due_date, out tmpDate) ? tmpDate : DateTime.Now;

            // The columns are unqualified here. For actions whose start_date is not after their
            // due_date, the four alternatives together match exactly the actions that overlap the
            // range. Example: for the range day 10 to 20, an action from day 5 to 12 matches
            // through the due_date test, while one from day 5 to 8 matches none.
            whereClause += string.Format(@" AND (
                                                    ( start_date >= '{0}' AND due_date <= '{1}' ) 
                                                 OR ( start_date BETWEEN '{0}' AND '{1}' ) 
                                                 OR ( due_date BETWEEN '{0}' AND '{1}' ) 
                                                 OR ( start_date <= '{0}' AND  due_date >= '{1}' ) 
                                                ) ", tmpStartDate.ToString("yyyy-MM-dd"), tmpEndDate.ToString("o"));
        }

    }
}
