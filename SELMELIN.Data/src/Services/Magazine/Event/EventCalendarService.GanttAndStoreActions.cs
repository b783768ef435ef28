/*
 * Builds the data behind a flight-plan Gantt chart and fetches the actions that feed it.
 * GetStoreFlightPlanActions works out which stores to query from the target type or person, then
 * passes them to GetWhereClauseForFPActions. That method puts together a raw SQL WHERE fragment
 * from the filter fields, and the repository runs it. GetGanttForSpecificActions takes the
 * resulting action list, works out the chart's date window from the actions and the filter dates,
 * and groups the items. The repository-backed methods log any exception and return null rather
 * than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs;

namespace SELMELIN.Data.Services.Magazine.Event
{
    public partial class EventCalendarService
    {
        public GanttChart GetGanttForSpecificActions(List<FlightPlanViewModel> fpActions, int filter_grouping_type, int store_id, DateTime filterStart, DateTime filterEnd, int CompanyID, int PersonID, int filter_store_selection_type, SELMELIN.POCOs.Enums.TaskActionStatusTargetType filter_action_status_target_type, bool isFront = false)
        {
            // If fpActions is null or empty, the chart keeps its default start and end dates, but
            // the grouping below is still called with that same list.
            GanttChart returnObject = new GanttChart();

            if (fpActions != null && fpActions.Count > 0)
            {
                returnObject.StartDate = fpActions.Min(r => r.start_date);
                returnObject.EndDate = fpActions.Max(r => r.due_date);

                int filteredDays = 0;

                if (filterStart > DateTime.MinValue && filterEnd > DateTime.MinValue)
                {
                    // .Days counts whole days only, so a partial day is dropped, and the result is
                    // negative when the end comes before the start. A negative count goes to the
                    // widening branch and pads the range even more.
                    filteredDays = (filterEnd - filterStart).Days;
                }
                else if (filterStart > DateTime.MinValue)
                {
                    // With only one filter date set, the range is measured from that date to the
                    // far edge of the actions' own span.
                    filteredDays = (returnObject.EndDate - filterStart).Days;
                }
                else if (filterEnd > DateTime.MinValue)
                {
                    filteredDays = (filterEnd - returnObject.StartDate).Days;
                }

                // Ranges longer than 60 days use the filter dates that are set. Shorter ranges are
                // widened toward a 60-day window around the filter. A range of exactly 60 keeps
                // the span of the actions.
                if (filteredDays > 60)
                {
                    if (filterStart > DateTime.MinValue)
                    {
                        returnObject.StartDate = filterStart;
                    }

                    if (filterEnd > DateTime.MinValue)
                    {
                        returnObject.EndDate = filterEnd;
                    }
                }
                else if (filteredDays < 60)
                {
                    if (filterStart > DateTime.MinValue)
                    {
                        // Worked example: if filteredDays is 25, the padding is 35 days. The start
                        // moves back 35/2 + 35%2 = 18 days and the end moves forward 35/2 = 17
                        // days, so an odd padding puts the extra day before the range. If no
                        // filter date is set, filteredDays stays 0 and neither date is changed.
                        returnObject.StartDate = filterStart.AddDays(-((60 - filteredDays) / 2 + (60 - filteredDays) % 2));
                    }

                    if (filterEnd > DateTime.MinValue)
                    {
                        returnObject.EndDate = filterEnd.AddDays((60 - filteredDays) / 2);
                    }
                }
                

            }

            // A grouping type of 1 groups by category and 2 groups by department. Any other value
            // falls back to category.
            if (filter_grouping_type == 1)
            {
                returnObject.ganntChartItems = GroupGanttChartItemsByCategory(fpActions, store_id, CompanyID, PersonID, filter_store_selection_type, filter_action_status_target_type, isFront);
            }
            else if (filter_grouping_type == 2)
            {
                returnObject.ganntChartItems = GroupGanttChartItemsByDepartment(fpActions, store_id, CompanyID, PersonID, filter_store_selection_type, filter_action_status_target_type, isFront);
            }
            else
            {
                returnObject.ganntChartItems = GroupGanttChartItemsByCategory(fpActions, store_id, CompanyID, PersonID, filter_store_selection_type, filter_action_status_target_type, isFront);
            }
            

            return returnObject;
        }

        public string GetWhereClauseForFPActions(FlightPlanViewModel filterObject, bool multipleStores, int companyID, string multipleStoresFilter)
        {
            // The store condition always comes first and has no leading AND, so every later
            // condition can simply append " AND ...".
            string wherePart = string.Empty;

            if (multipleStores)
            {
                // multipleStoresFilter is put into the IN list as given, so it must already be a
                // comma-separated list of numeric store ids.
                wherePart = $" ( store_id in ({multipleStoresFilter}) ) ";
            }
            else if (filterObject.filter_store_id != -1)
            {
                wherePart = $" ( store_id = {filterObject.filter_store_id} )";
            }
            else
            {
                // A store id of -1 without a multi-store list means every store of the company,
                // found through a subquery on company_stores.
                wherePart = $@"( store_id in (select store_id
																from company_stores
																where company_id = {companyID}))";
            }

            if (filterObject.filter_start_date > DateTime.MinValue && filterObject.filter_end_date > DateTime.MinValue)
            {
                // The four OR'd cases keep any action whose span overlaps the filter range: lies
                // inside it, starts inside it, ends inside it, or covers it. Start dates are
                // written date-only, while end dates use the round-trip "o" format, which keeps
                // the time of day.
                wherePart += $@" AND ( ( start_date >= '{filterObject.filter_start_date.ToString("yyyy-MM-dd")}' AND due_date <= '{filterObject.filter_end_date.ToString("o")}' ) OR ( start_date BETWEEN '{filterObject.filter_start_date.ToString("yyyy-MM-dd")}' AND '{filterObject.filter_end_date.ToString("o")}' ) OR ( due_date BETWEEN '{filterObject.filter_start_date.ToString("yyyy-MM-dd")}' AND '{filterObject.filter_end_date.ToString("o")}' ) OR ( start_date <= '{filterObject.filter_start_date.ToString("yyyy-MM-dd")}' AND  due_date >= '{filterObject.filter_end_date.ToString("o")}' ) )";
            }
            else
            {
                // With only one filter date, the condition is one-sided: actions must start on or
                // after the start date, or be due on or before the end date.
                if (filterObject.filter_start_date > DateTime.MinValue)
                {
                    wherePart += $@" AND start_date >= '{filterObject.filter_start_date.ToString("yyyy-MM-dd")}'";
                }

                if (filterObject.filter_end_date > DateTime.MinValue)
                {
                    wherePart += $@" AND due_date <= '{filterObject.filter_end_date.ToString("o")}'";
                }
            }

            if (!string.IsNullOrWhiteSpace(filterObject.filter_action_id_comma_sep))
            {
                // The text is quote-escaped and matched as a substring of action_code. In the
                // pattern with '_' on each side, each '_' stands for exactly one character.
                wherePart += $@" AND ( action_code LIKE '%{EscapeSqlLiteral(filterObject.filter_action_id_comma_sep.ToString())}' OR action_code LIKE '{EscapeSqlLiteral(filterObject.filter_action_id_comma_sep.ToString())}%' OR action_code LIKE '_{EscapeSqlLiteral(filterObject.filter_action_id_comma_sep.ToString())}_' OR action_code LIKE '%{EscapeSqlLiteral(filterObject.filter_action_id_comma_sep.ToString())}%' )";
            }

            if (!string.IsNullOrWhiteSpace(filterObject.filter_action_description))
            {
                // Both sides are lowercased, so the match on description or title ignores case.
                wherePart += $@" AND ( lower(description) like '%{EscapeSqlLiteral(filterObject.filter_action_description.ToLower().ToString())}%' OR lower(action_title) like '%{EscapeSqlLiteral(filterObject.filter_action_description.ToLower().ToString())}%' )";
            }

            // Department and category filters apply only for ids above zero, so 0 or a negative id
            // means no filter.
            if (filterObject.filter_action_department_id > 0)
            {
                wherePart += " AND department_id = " + filterObject.filter_action_department_id.ToString();
            }

            if (filterObject.filter_action_category_id > 0)
            {
                wherePart += " AND category_id = " + filterObject.filter_action_category_id.ToString();
            }

            if (!string.IsNullOrWhiteSpace(filterObject.filter_task_id_comma_sep))
            {
                wherePart += $@" AND ( task_code LIKE '%{EscapeSqlLiteral(filterObject.filter_task_id_comma_sep.ToString())}' OR task_code LIKE '{EscapeSqlLiteral(filterObject.filter_task_id_comma_sep.ToString())}%' OR task_code LIKE '_{EscapeSqlLiteral(filterObject.filter_task_id_comma_sep.ToString())}_' OR task_code LIKE '%{EscapeSqlLiteral(filterObject.filter_task_id_comma_sep.ToString())}%' )";
            }

            if (!string.IsNullOrWhiteSpace(filterObject.filter_task_description))
            {
                wherePart += $@" AND ( lower(task_action_description) like '%{EscapeSqlLiteral(filterObject.filter_task_description.ToLower().ToString())}%' OR lower(task_action_title) like '%{EscapeSqlLiteral(filterObject.filter_task_description.ToLower().ToString())}%')";
            }

            if (filterObject.filter_task_department_id > 0)
            {
                wherePart += " AND task_action_department = " + filterObject.filter_task_department_id.ToString();
            }

            // Filter values that match neither specific option add no condition, just like the
            // all-actions value.
            if (filterObject.filter_appear_in_flight_plan != (int)Enums.AppearInFlightPlan.AllFlightPlanActions)
            {
                // All/Yes/No
                if (filterObject.filter_appear_in_flight_plan == (int)Enums.AppearInFlightPlan.FlightPlanActions)
                {
                    wherePart += " AND show_in_flight_plan = true";
                }
                else if (filterObject.filter_appear_in_flight_plan == (int)Enums.AppearInFlightPlan.NonFlightPlanActions)
                {
                    wherePart += " AND show_in_flight_plan = false";
                }
            }

            // The company id and the exclusion of statuses 50 and 10 are appended in every case,
            // whatever the other filters are.
            wherePart += " AND company_id= " + companyID;
            wherePart += $" AND status not in ({50},{10})";

            return wherePart;
        }

        public List<FlightPlanViewModel> GetStoreFlightPlanActions(FlightPlanViewModel filterObject, int companyID, int personID = 0, POCOs.Enums.TargetType tType = POCOs.Enums.TargetType.Undefined, bool IsFirstSearch = false)
        {
            try
            {
                string filteredStores = "";
                bool anyMultiStores = false;

                // For a Store target the switch leaves anyMultiStores false, so the single
                // filter_store_id condition is used. For Area and Group, filter_store_id is read
                // as the area or group id instead.
                if (tType != POCOs.Enums.TargetType.Undefined)
                {
                    CompanyManager cm = new CompanyManager(db);


                    switch (tType)
                    {
                        case POCOs.Enums.TargetType.Store:
                            break;

                        case POCOs.Enums.TargetType.Area:
                            var stores = cm.getAreaStoresByID(filterObject.filter_store_id);
                            if (stores != null)
                            {
                                filteredStores = string.Join(",", stores.Select(a => a.store_id));
                            }

                            anyMultiStores = true;

                            break;

                        case POCOs.Enums.TargetType.Group:
                            var groupStores = cm.GetStoresByGroup(companyID, filterObject.filter_store_id);
                            if (groupStores != null)
                            {
                                filteredStores = string.Join(",", groupStores);
                            }

                            anyMultiStores = true;

                            break;

                        default:
                            // This exception is caught by the handler below, so an unknown target
                            // type ends with a logged error and a null result.
                            throw new ArgumentException("Targeted type is invalid");

                    }
                }
                else if (personID > 0 && filterObject.filter_store_id == -1)
                {
                    var cmc = new CompanyManager(db);
                    var storesByCompany = cmc.getCompanyStoresByCompanyId(companyID);

                    if (storesByCompany.Count > 0)
                    {
                        filteredStores = string.Join(",", storesByCompany.Select(s => s.store_id.ToString()));
                    }

                    anyMultiStores = true;
                }
                else if (personID > 0 && filterObject.filter_store_id == -2)
                {
                    var mngrOversees = new PersonManager(db);
                    var tmp = mngrOversees.getWholeStores(personID, companyID);

                    if (tmp.Count > 0)
                    {
                        filteredStores = string.Join(",", tmp.Select(s => s.store_id.ToString()));
                    }

                    anyMultiStores = true;
                }

               

                string whereClause = GetWhereClauseForFPActions(filterObject, anyMultiStores, companyID, filteredStores);

                // The whole WHERE fragment is handed to the repository as a string. Every filter
                // value must already be in it, escaped where needed.
                return flightplanRepo.GetActionsByFilters(whereClause).ToList();

           
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksActionService:GetStoreFlightPlanActions", "");
                // Callers get null on any failure, not an empty list. GetGanttForSpecificActions
                // skips its date calculation for a null list.
                return null;
            }
        }

        public FlightPlanViewModel GetFlightPlanViewModelWithLatestStartDate(int store_id, int company_id)
        {
            try
            {
                // Returns whatever the repository gives for this store and company. Any exception
                // is logged and turned into null.
                return flightplanRepo.EarliestStartDateOfActionByStore(store_id, company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksActionService:GetFlightPlanViewModelWithLatestStartDate", "");
                return null;
            }
        }

        /// <summary>
        /// Doubles each single quote, which is how SQL writes a quote inside a quoted literal, so
        /// the text does not end the literal early. A null value is returned as null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
