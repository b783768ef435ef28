/*
 * Builds the data for a flight-plan Gantt chart of task actions. SearchFlightPlanActions first
 * reads the grouping, target-status, store and date filters from a paging request. It fetches
 * matching rows through SearchActions, passes them to GetGanttForSpecificActions to set the chart
 * window and group its items, and then loads details for the first action shown. SearchActions
 * rewrites the shared filter list in place through PrepareFlightPlanQueryFilters and appends a
 * date-overlap condition to the generated where clause. GetStoreFlightPlanActions follows a
 * separate path and builds raw SQL conditions from a FlightPlanViewModel through
 * GetWhereClauseForFPActions.
 */
using BTInfra.Data;
using Dapper;
using log4net;
using Npgsql;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Repositories;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using static SELMELIN.POCOs.Enums;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services
{
    public partial class MyTasksActionService
    {
        /// <summary>
        /// This function will prepare all parameters for search actions that are going to be added to 
        /// flight-plan gantt chart.
        /// </summary>
        public FlightPlanModel SearchFlightPlanActions(PagingQuery request, int companyID, int storeID, int personID, bool ManageAreaTasks)
        {
            // The result starts with an empty GanttChart, so the early return for no rows still
            // gives callers a non-null chart.
            FlightPlanModel result = new FlightPlanModel { GanttChart = new GanttChart() };
            // When group_by is absent the grouping defaults to 2, and when target_status is absent
            // the status defaults to 10; both are compared against enum values later.
            int gr_by = (request.filter.FirstOrDefault(x => x.key == "group_by") != null) ? Convert.ToInt32(request.filter.FirstOrDefault(x => x.key == "group_by").value) : 2;
            int target_status = (request.filter.FirstOrDefault(x => x.key == "target_status") != null) ? Convert.ToInt32(request.filter.FirstOrDefault(x => x.key == "target_status").value) : 10;
            // These reads must come before SearchActions. PrepareFlightPlanQueryFilters removes
            // start_date and due_date from this same list and may replace store_id with a
            // comma-separated list. For example, "-2" is read here as -2 before it can become
            // "3,7,9".
            int filter_store_id = Convert.ToInt32(request.filter.FirstOrDefault(x => x.key == "store_id").value);
            string filter_start_date = request.filter.FirstOrDefault(f => f.key == "start_date").value;
            string filter_due_date = request.filter.FirstOrDefault(f => f.key == "due_date").value;
            // SearchActions returns null when any exception is caught, so null and an empty list
            // both lead to the early return below.
            List<FlightPlanViewModel> ViewModel = SearchActions(request, companyID, storeID, personID, ManageAreaTasks, filter_start_date, filter_due_date);

            if (ViewModel == null || ViewModel.Count() == 0)
                return result;

            // Convert.ToDateTime turns a null string into DateTime.MinValue, which
            // GetGanttForSpecificActions treats as "no bound". The store selection type is passed
            // as 0 and isFront as false.
            result.GanttChart = GetGanttForSpecificActions(ViewModel, gr_by, filter_store_id, Convert.ToDateTime(filter_start_date), Convert.ToDateTime(filter_due_date), companyID, personID, 0, (TaskActionStatusTargetType)target_status, false);
            int detail_action_id = 0;
            // The detail pane shows the first series of the first chart item. If that series has
            // sub-series, the first sub-series' action is chosen instead. When the chart is empty,
            // detail_action_id stays 0.
            if (result.GanttChart.ganntChartItems != null && result.GanttChart.ganntChartItems.Count() > 0 && result.GanttChart.ganntChartItems[0].series[0] != null &&
                result.GanttChart.ganntChartItems[0].series != null && result.GanttChart.ganntChartItems[0].series.Count() > 0)
            {
                if (result.GanttChart.ganntChartItems[0].series[0].sub_series != null && result.GanttChart.ganntChartItems[0].series[0].sub_series.Count() > 0)
                {
                    detail_action_id = result.GanttChart.ganntChartItems[0].series[0].sub_series[0].task_action_id;
                }
                else
                {
                    detail_action_id = result.GanttChart.ganntChartItems[0].series[0].task_action_id;
                }

            }
            // Details are always requested with target type 0; filter_store_id alone decides
            // between the area path and the single-store path.
            result.ActionDetail = GetTaskActionDetails(detail_action_id, 0, companyID, personID, storeID, filter_store_id);
            return result;
        }


        public FlightPlanViewModel GetTaskActionDetails(int task_action_id, int target_type, int companyID, int personID, int storeID, int filter_store_id)
        {
            FlightPlanViewModel result = null;
            // A value of -2 selects the multiple-store mode, the same marker that
            // PrepareFlightPlanQueryFilters expands into the person's stores.
            if (filter_store_id == -2)
            {
                PersonManager personManager = new PersonManager(db);
                // The store list is taken for the logged-in user held in CurrentProfile, not for
                // the personID and companyID arguments. A null result leaves an empty id list.
                List<CompanyStore> MultipleStores = personManager.getWholeStores(CurrentProfile.LoginUser.person_id, CurrentProfile.LoginUser.company);
                List<int> MultipleStoresIds = new List<int>();
                if (MultipleStores != null)
                {
                    MultipleStoresIds = MultipleStores.Select(s => s.store_id).ToList();
                }
                result = GetAreaFlightPlanActionDetails(task_action_id, MultipleStoresIds, personID, true);
            }
            else
            {
                // Every other filter value, including -1 and real store ids, is passed through
                // unchanged together with storeID.
                result = GetFlightPlanActionDetails(task_action_id, target_type, companyID, personID, storeID, true, filter_store_id);
            }
            return result;
        }

        /// <summary>
        /// This function will search Flight Plan defined actions.
        /// </summary>
        public List<FlightPlanViewModel> SearchActions(PagingQuery request, int companyID, int storeID, int personID, bool ManageAreaTasks, string start_date, string due_date)
        {
            // Any exception, including a non-numeric page index or size or an invalid store
            // selection type, is logged and turned into null.
            try
            {
                SearchEngine se = new SearchEngine(db);

                string whereClause = string.Empty;
                dynamic projJSON = new ExpandoObject();

                // Mutates request.filter in place. After this call the list holds at least the
                // company node and the two status-exclusion nodes, plus any store-id expansion.
                PrepareFlightPlanQueryFilters(request.filter, personID, companyID, ManageAreaTasks);
                // Sorting is descending when sortOrder is empty or exactly "DESC"; any other text,
                // including lowercase "desc", sorts ascending.
                PagingParams<string> pagingParams = new PagingParams<string>
                {
                    pageIndex = int.Parse(request.pageIndex),
                    pageSize = int.Parse(request.pageSize),
                    orderByColumns = new List<string> { FlightPlanSortColumn(request.sortField) },
                    orderByDesc = string.IsNullOrEmpty(request.sortOrder) || request.sortOrder == "DESC"
                };

                dynamic resultList;
                if (request.filter.Count > 0)
                {
                    // FiltersAndWhere builds projJSON and the where text from the prepared
                    // filters. CustomizeWhereClause then appends text beginning with " AND", which
                    // extends that condition.
                    se.FiltersAndWhere(ref projJSON, ref whereClause, request);
                    CustomizeWhereClause(start_date, due_date, ref whereClause);
                    resultList = flightplanRepo.GetData(projJSON, whereClause, pagingParams: pagingParams);
                }
                else
                {
                    resultList = flightplanRepo.GetData(pagingParams: pagingParams).ToList();
                }

                // Copies the dynamic repository result into a typed list for the Gantt builder.
                return new List<FlightPlanViewModel>(resultList);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksActionService:SearchActions", "");
                return null;
            }
        }

        /// <summary>
        /// Accepts sortField only when it matches a public property name of FlightPlanViewModel,
        /// ignoring case, and returns it with its original casing. For example, "Start_Date" is
        /// returned as given, while an unknown or empty field falls back to task_action_id.
        /// </summary>
        private static string FlightPlanSortColumn(string sortField)
        {
            if (!string.IsNullOrEmpty(sortField) && typeof(FlightPlanViewModel).GetProperties().Any(p => string.Equals(p.Name, sortField, StringComparison.OrdinalIgnoreCase)))
                return sortField;
            return "task_action_id";
        }

        /// <summary>
        /// Turns UI filter nodes into repository filters. It removes keys that are handled
        /// elsewhere and adds a company equality. It excludes PendingApproval and Draft through two
        /// "&lt;&gt;" nodes and expands store selections into comma-separated store ids. Finally it
        /// maps show_in_flight_plan codes to boolean text.
        /// </summary>
        public void PrepareFlightPlanQueryFilters(List<FilterNode> filters, int personID, int companyID, bool ManageAreaTasks)
        {
            //Remove invalid parameters
            filters.RemoveAll(x => x.key == "target_status" || x.key == "group_by" || x.key == "start_date" || x.key == "due_date");
            //add company id is default value;
            filters.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));

            //add filtering property
            filters.Add(new FilterNode(Convert.ToInt32(TaskActionStatus.PendingApproval).ToString(), "status", "<>", ""));
            filters.Add(new FilterNode(Convert.ToInt32(TaskActionStatus.Draft).ToString(), "status", "<>", ""));
            //exception for Store ID parmater. If Company Level is selected we have to get all stores Ids.
            if (filters.Any(f => f.key == "store_selection_type"))
            {
                // With store_selection_type present, store_id holds an area or group id. Store
                // keeps it as it is, and any type other than Store, Area or Group throws, which
                // SearchActions catches.
                CompanyManager cm = new CompanyManager(db);
                //getting multiple stores if area_type is region or group
                //This will get all the stores under selected region or group. Flight plan tasks should be also filtered by these stores
                switch ((TargetType)Convert.ToInt32(filters.FirstOrDefault(f => f.key == "store_selection_type").value))
                {
                    case TargetType.Store:
                        break;
                    case TargetType.Area:
                        // The area id is replaced by the ids of that area's stores; a null lookup
                        // leaves the original id in place.
                        List<CompanyStoreAreaStores> store_region_stores = cm.getAreaStoresByID(Convert.ToInt32(filters.FirstOrDefault(f => f.key == "store_id").value));
                        if (store_region_stores != null)
                            filters.FirstOrDefault(f => f.key == "store_id").value = String.Join(",", store_region_stores.Select(a => a.store_id));
                        break;
                    case TargetType.Group:
                        // The group id is replaced by the ids of the group's stores within this
                        // company; a null lookup leaves it unchanged.
                        List<int> store_ids = cm.GetStoresByGroup(companyID, Convert.ToInt32(filters.FirstOrDefault(f => f.key == "store_id").value));
                        if (store_ids != null)
                            filters.FirstOrDefault(f => f.key == "store_id").value = String.Join(",", store_ids);
                        break;
                    default:
                        throw new ArgumentException("Targeted type is invalid");                        
                }
            }
            //if store id is -1 (World Wide) then get all stores
            else if (filters.FirstOrDefault(f => f.key == "store_id").value == "-1")
            {
                CompanyManager cm = new CompanyManager(db);
                // -1 is expanded to every store of the company. When the company has no stores,
                // store_id stays "-1".
                List<CompanyStore> stores = cm.getCompanyStoresByCompanyId(companyID);
                if (stores.Count > 0)
                {
                    filters.FirstOrDefault(f => f.key == "store_id").value = String.Join(",", stores.Select(s => s.store_id.ToString()));
                }
            }
            //Search with multiple stores by personID if store tree provides this option (Personal, Global)
            //Global stores will only be applied if the person has any stores.
            else if (filters.FirstOrDefault(f => f.key == "store_id").value == "-2" & ManageAreaTasks)

            {
                PersonManager pm = new PersonManager(db);
                // -2 is expanded only when ManageAreaTasks is true; otherwise, or when the person
                // has no stores, store_id keeps "-2".
                List<CompanyStore> MultipleStores = pm.getWholeStores(personID, companyID);
                if (MultipleStores.Count > 0)
                {
                    filters.FirstOrDefault(f => f.key == "store_id").value = String.Join(",", MultipleStores.Select(s => s.store_id.ToString()));
                }
            }

            // Code 1 becomes "true" and code 2 becomes "false". Code 3, or a missing key, removes
            // the node so both kinds are returned. Any other number is left as it is.
            if (filters.Any(f => f.key == "show_in_flight_plan") && Convert.ToInt32(filters.FirstOrDefault(f => f.key == "show_in_flight_plan").value) != 3)
            {
                if (Convert.ToInt32(filters.FirstOrDefault(f => f.key == "show_in_flight_plan").value) == 1)
                    filters.FirstOrDefault(f => f.key == "show_in_flight_plan").value = "true";
                else if (Convert.ToInt32(filters.FirstOrDefault(f => f.key == "show_in_flight_plan").value) == 2)
                    filters.FirstOrDefault(f => f.key == "show_in_flight_plan").value = "false";
            }
            else
                filters.RemoveAll(x => x.key == "show_in_flight_plan");            
        }


        /// <summary>
        /// Parses both bounds and uses DateTime.Now for any bound that is missing or unparsable.
        /// The start is formatted as a date only ("yyyy-MM-dd"), while the end uses the round-trip
        /// "o" format with time of day.
        /// </summary>
        public void CustomizeWhereClause(string start_date, string due_date, ref string whereClause)
        {
            DateTime fromDate;
            DateTime fdate;
            if (DateTime.TryParse(start_date, out fromDate))
            {
                fdate = fromDate;
            }
            else
            {
                fdate = DateTime.Now;
            }

            DateTime tdate;
            // fromDate is reused as the out variable for the due date; tdate receives the parsed
            // due date.
            if (DateTime.TryParse(due_date, out fromDate))
            {
                tdate = fromDate;
            }
            else
            {
                tdate = DateTime.Now;
            }
            // The four OR'd tests together match any action whose start-to-due range overlaps the
            // window. They cover a range fully inside it, one starting inside, one ending inside,
            // and one spanning the whole window.
            whereClause += String.Format(@" AND (
                                                    ( start_date >= '{0}' AND due_date <= '{1}' ) 
                                                 OR ( start_date BETWEEN '{0}' AND '{1}' ) 
                                                 OR ( due_date BETWEEN '{0}' AND '{1}' ) 
                                                 OR ( start_date <= '{0}' AND  due_date >= '{1}' ) 
                                                ) ", fdate.ToString("yyyy-MM-dd"), tdate.ToString("o"));
    }

    /// <summary>
    /// This method is going to build the GanttChart objec with some validation
    /// It'll check if the date range filtered contains all action's start and due date.
    /// If didn' then set the filter start date and due date as ganntchart start date and due date respectively.
    /// Othewise get min and max dates returned from the actions.
    /// </summary>
    public GanttChart GetGanttForSpecificActions(List<FlightPlanViewModel> fpActions, int filter_grouping_type,int store_id, DateTime filterStart, DateTime filterEnd, int CompanyID, int PersonID, int filter_store_selection_type, TaskActionStatusTargetType filter_action_status_target_type, bool isFront = false)
        {
            // The chart window starts at the actions' earliest start and latest due date.
            // filterRange is the day count between the filter bounds, using the action bound for a
            // missing side, and is 0 when neither bound is set. Above 60 days, the set filter
            // bounds replace the window. Below 60, the set bounds are widened toward 60 days, with
            // the odd day going to the start. For example, a range of 45 leaves 15 days short, so
            // the start moves back 8 days and the end forward 7. Exactly 60, or no bounds, keeps
            // the action dates.
            GanttChart GanttChart = new GanttChart();
            if (fpActions != null && fpActions.Count > 0)
            {
                GanttChart.StartDate = fpActions.Min(r => r.start_date);
                GanttChart.EndDate = fpActions.Max(r => r.due_date);

                int filterRange = 0;
                if (filterStart > DateTime.MinValue && filterEnd > DateTime.MinValue)
                {
                    filterRange = (filterEnd - filterStart).Days;
                }
                else if (filterStart > DateTime.MinValue)
                {
                    // With only a start bound, the range is measured to the latest action due
                    // date. If it is under 60 days, only the start is pushed back, because the end
                    // bound is unset.
                    filterRange = (GanttChart.EndDate - filterStart).Days;
                }
                else if (filterEnd > DateTime.MinValue)
                {
                    filterRange = (filterEnd - GanttChart.StartDate).Days;
                }
                
                if (filterRange > 60)
                { 
                    if (filterStart > DateTime.MinValue)
                        GanttChart.StartDate = filterStart;
                    if (filterEnd > DateTime.MinValue)
                        GanttChart.EndDate = filterEnd;
                }
                else if (filterRange < 60)
                {
                    if (filterStart > DateTime.MinValue)
                    {
                        GanttChart.StartDate = filterStart.AddDays(-((((60 - filterRange) / 2) + (60 - filterRange) % 2)));
                    }
                    if (filterEnd > DateTime.MinValue)
                    {
                        GanttChart.EndDate = filterEnd.AddDays(((60 - filterRange) / 2));
                    }
                }
            }


            

            // Category grouping is used both for GROUP_BY_CATEGORY and for any value other than
            // GROUP_BY_DEPARTMENT, including the default of 2 when its enum value differs.
            if (filter_grouping_type == (int)TypeOfGroupingOption.GROUP_BY_CATEGORY)
            {
                GanttChart.ganntChartItems = GroupGanttChartItemsByCategory(fpActions, store_id, CompanyID, PersonID, filter_store_selection_type, filter_action_status_target_type, isFront);
            }
            else if (filter_grouping_type == (int)TypeOfGroupingOption.GROUP_BY_DEPARTMENT)
            {
                GanttChart.ganntChartItems = GroupGanttChartItemsByDepartment(fpActions, store_id, CompanyID, PersonID, filter_store_selection_type, filter_action_status_target_type, isFront);
            }
            else
            {
                GanttChart.ganntChartItems = GroupGanttChartItemsByCategory(fpActions, store_id, CompanyID, PersonID, filter_store_selection_type, filter_action_status_target_type, isFront);
            }
            return GanttChart;
        }

        /// <summary>
        /// Builds a raw SQL condition from the filter object. Each optional filter adds an AND
        /// term, and the company and status exclusions are always appended.
        /// </summary>
        public string GetWhereClauseForFPActions(FlightPlanViewModel filterObject, bool multipleStores, int companyID, string multipleStoresFilter)
        {
            string result = string.Empty;

            // The store term is chosen in this order: the caller's comma-separated list when
            // multipleStores is set, an equality for a specific store id, or, for -1, a subquery
            // over every company store.
            if (multipleStores)
            {
                result = String.Format(" ( store_id in ({0}) ) ", multipleStoresFilter);
            }
            else if (filterObject.filter_store_id != -1)
            {
                result = String.Format(" ( store_id = {0} )", filterObject.filter_store_id);
            }
            else
            {
                result = String.Format(@"( store_id in (select store_id
															from company_stores
															where company_id = {0}))", companyID);
            }

            // With both bounds set, this uses the same four-way overlap test as
            // CustomizeWhereClause. With one bound only, it requires either the start on or after
            // it or the due date on or before it.
            if (filterObject.filter_start_date > DateTime.MinValue && filterObject.filter_end_date > DateTime.MinValue)
            {
                result += String.Format(" AND ( ( start_date >= '{0}' AND due_date <= '{1}' ) OR ( start_date BETWEEN '{0}' AND '{1}' ) OR ( due_date BETWEEN '{0}' AND '{1}' ) OR ( start_date <= '{0}' AND  due_date >= '{1}' ) )", filterObject.filter_start_date.ToString("yyyy-MM-dd"), filterObject.filter_end_date.ToString("o"));
            }
            else
            {
                if (filterObject.filter_start_date > DateTime.MinValue)
                {
                    result += String.Format(" AND start_date >= '{0}'", filterObject.filter_start_date.ToString("yyyy-MM-dd"));
                }
                if (filterObject.filter_end_date > DateTime.MinValue)
                {
                    result += String.Format(" AND due_date <= '{0}'", filterObject.filter_end_date.ToString("o"));
                }
            }


            //Search in action
            if (!string.IsNullOrWhiteSpace(filterObject.filter_action_id_comma_sep))
            {
                // Single quotes are doubled so the text stays inside its SQL literal. The four
                // LIKE patterns match a code that ends with, starts with or contains the text, or
                // that has exactly one character on each side of it.
                string actionCode = filterObject.filter_action_id_comma_sep.ToString().Replace("'", "''");
                result += String.Format(" AND ( action_code LIKE '%{0}' OR action_code LIKE '{1}%' OR action_code LIKE '_{2}_' OR action_code LIKE '%{3}%' )"
                                                    , actionCode
                                                    , actionCode
                                                    , actionCode
                                                    , actionCode);
            }

            if (!string.IsNullOrWhiteSpace(filterObject.filter_action_description))
            {
                // The search text is lowercased and matched as a substring of the lowercased
                // description or action title.
                result += String.Format(" AND ( lower(description) like '%{0}%' OR lower(action_title) like '%{0}%' )", filterObject.filter_action_description.ToLower().ToString().Replace("'", "''"));
            }

            // Department and category ids filter only when positive; 0 or a negative value means
            // no filter.
            if (filterObject.filter_action_department_id > 0)
            {
                result += " AND department_id = " + filterObject.filter_action_department_id.ToString();
            }
            if (filterObject.filter_action_category_id > 0)
            {
                result += " AND category_id = " + filterObject.filter_action_category_id.ToString();
            }
            //Search in task
            if (!string.IsNullOrWhiteSpace(filterObject.filter_task_id_comma_sep))
            {
                string taskCode = filterObject.filter_task_id_comma_sep.ToString().Replace("'", "''");
                result += String.Format(" AND ( task_code LIKE '%{0}' OR task_code LIKE '{1}%' OR task_code LIKE '_{2}_' OR task_code LIKE '%{3}%' )"
                                                    , taskCode
                                                    , taskCode
                                                    , taskCode
                                                    , taskCode);
            }

            if (!string.IsNullOrWhiteSpace(filterObject.filter_task_description))
            {
                result += String.Format(" AND ( lower(task_action_description) like '%{0}%' OR lower(task_action_title) like '%{0}%')", filterObject.filter_task_description.ToLower().ToString().Replace("'", "''"));
            }

            if (filterObject.filter_task_department_id > 0)
            {
                result += " AND task_action_department = " + filterObject.filter_task_department_id.ToString();
            }

            // AllFlightPlanActions adds no term, and so does any value other than
            // FlightPlanActions or NonFlightPlanActions.
            if (filterObject.filter_appear_in_flight_plan != (int)AppearInFlightPlan.AllFlightPlanActions)
            {
                if (filterObject.filter_appear_in_flight_plan == (int)AppearInFlightPlan.FlightPlanActions)
                {
                    result += " AND show_in_flight_plan = true";
                }
                else if (filterObject.filter_appear_in_flight_plan == (int)AppearInFlightPlan.NonFlightPlanActions)
                {
                    result += " AND show_in_flight_plan = false";
                }
            }


            // These terms mirror the company filter and the PendingApproval and Draft exclusions
            // that PrepareFlightPlanQueryFilters adds on the other search path.
            result += " AND company_id= " + companyID;
            result += string.Format(" AND status not in ({0},{1})", Convert.ToInt32(TaskActionStatus.PendingApproval),Convert.ToInt32(TaskActionStatus.Draft));

            return result;
        }

        public List<FlightPlanViewModel> GetStoreFlightPlanActions(FlightPlanViewModel filterObject, int companyID, int personID=0, TargetType tType = 0, bool IsFirstSearch = false)
        {
            try
            {
                string storesWherecond = "";
                bool muliple_stores = false;

                // A defined target type takes priority over the -1 and -2 markers. Store falls
                // through to the single-store term in GetWhereClauseForFPActions, while Area and
                // Group resolve their store lists.
                if (tType != TargetType.Undefined)
                {
                    CompanyManager cm = new CompanyManager(db);
                    switch (tType)
                    {
                        case TargetType.Store:
                            break;
                        case TargetType.Area:
                            List<CompanyStoreAreaStores> store_region_stores = cm.getAreaStoresByID(filterObject.filter_store_id);
                            if (store_region_stores != null)
                                storesWherecond = String.Join(",", store_region_stores.Select(a => a.store_id));
                            // Multiple-store mode is set even when the lookup returned null, in
                            // which case the list text stays empty.
                            muliple_stores = true;
                            break;
                        case TargetType.Group:
                            List<int> store_ids = cm.GetStoresByGroup(companyID, filterObject.filter_store_id);
                            if (store_ids != null)
                                storesWherecond = String.Join(",", store_ids);
                            muliple_stores = true;
                            break;
                        default:
                            throw new ArgumentException("Targeted type is invalid");                            
                    }
                }
                else if(personID > 0 && filterObject.filter_store_id == -1)
                {
                    // For a known person and store id -1, every company store is listed, and
                    // multiple-store mode is set even when the company has none.
                    CompanyManager cm = new CompanyManager(db);
                    List<CompanyStore> stores = cm.getCompanyStoresByCompanyId(companyID);
                    if (stores.Count > 0)
                    {
                        storesWherecond = String.Join(",", stores.Select(s => s.store_id.ToString()));
                    }
                    muliple_stores = true;
                }
                else if (personID > 0 && filterObject.filter_store_id == -2)
                {
                    // For a known person and -2, the person's stores are listed. When personID is
                    // 0, both markers reach GetWhereClauseForFPActions unchanged: -1 uses its
                    // company subquery and -2 becomes an equality.
                    PersonManager pm = new PersonManager(db);
                    List<CompanyStore> MultipleStores = pm.getWholeStores(personID, companyID);
                    if (MultipleStores.Count > 0)
                    {
                        storesWherecond = String.Join(",", MultipleStores.Select(s => s.store_id.ToString()));
                    }
                    muliple_stores = true;
                }

                // Any exception, including an invalid target type, is logged under this method's
                // name and turned into null.
                string whereCond = GetWhereClauseForFPActions(filterObject, muliple_stores, companyID, storesWherecond);
                var getData = flightplanRepo.GetActionsByFilters(whereCond);
                return getData.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksActionService:GetStoreFlightPlanActions", "");
                return null;
            }

        }

        /// <summary>
        /// get the action with the earliest start date of the store
        /// </summary>
        public FlightPlanViewModel GetFlightPlanViewModelWithLatestStartDate(int store_id, int company_id)
        {
            // Delegates to the repository's EarliestStartDateOfActionByStore for the given store
            // and company. Any exception is logged and turned into null.
            try
            {
                return flightplanRepo.EarliestStartDateOfActionByStore(store_id, company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksActionService:GetFlightPlanViewModelWithLatestStartDate", "");
                return null;
            }
        }
    }



}
