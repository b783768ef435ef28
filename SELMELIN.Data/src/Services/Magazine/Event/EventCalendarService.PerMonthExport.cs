/*
 * Builds a per-month flight plan Excel export for tasks in a requested date range. It reads the
 * date filters, queries task rows page by page, and maps each row into a flat record. It then
 * folds recurring occurrences into one row per base action and store, with one text column per
 * calendar month in the data. If any step throws, it logs the message and returns an Excel file
 * built from an empty list instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SynoTo.Data;
using SELMELIN.Utilities;
using SELMELIN.POCOs;
using SELMELIN.Data.Repositories;
using System.Dynamic;
using SELMELIN.Utilities.Reporting;
using System.Globalization;

namespace SELMELIN.Data.Services.Magazine.Event
{
    public partial class EventCalendarService
    {
        #region Exports
        public byte[] FlightPlanExportPerMonth(PagingQuery request, int personID, int companyID, bool ManageAreaTasks)
        {
            // Both the start_date and due_date filters, and every store's yearly-count record
            // looked up later, must exist; a missing one throws and ends in the catch branch.
            try
            {
                SearchEngine repo = new SearchEngine(db);
                string whereClause = string.Empty;
                dynamic actionStores = new ExpandoObject();
                dynamic whereParams = new ExpandoObject();
                var start = request.filter.FirstOrDefault(f => f.key == "start_date").value;
                var end = request.filter.FirstOrDefault(f => f.key == "due_date").value;
                PrepareFlightPlanQueryFilters(request.filter, personID, companyID, ManageAreaTasks);
                // Rows come back in ascending category, task and start date order, which decides
                // which row of a recurring group is created first and later merged into.
                SynoTo.Data.PagingParams<string> paging = new SynoTo.Data.PagingParams<string>
                {
                    pageIndex = int.Parse(request.pageIndex),
                    pageSize = int.Parse(request.pageSize),
                    orderByColumns = new List<string> { "category_id", "task_action_id", "start_date" },
                    orderByDesc = false
                };
                if (request.filter.Count > 0)
                {
                    repo.FiltersAndWhere(ref whereParams, ref whereClause, request);
                    // The where clause is first built from all filters and then adjusted with the
                    // raw start and end values.
                    CustomizeWhereClause(start, end, ref whereClause);
                    actionStores = fpExportXlsRepo.GetData(whereParams, whereClause, pagingParams: paging);
                }
                else
                {
                    actionStores = fpExportXlsRepo.GetData(null, pagingParams: paging);
                }
                List<string> headers = new List<string>();

                List<int> storeIds = request.filter.First(x => x.key == "store_id").value.Split(',').Select(x => Convert.ToInt32(x)).ToList();
                List<ActionStoreExcel> actions = new List<ActionStoreExcel>(actionStores);

                List<FlightPlanPerMonthExportV1DbRecord> finlistActions = new List<FlightPlanPerMonthExportV1DbRecord>();
                finlistActions.AddRange(actions.Select(x=> new FlightPlanPerMonthExportV1DbRecord() { task_action_id = x.task_action_id, recurrence_schedule = x.recurrence_schedule, Store= x.Store, Category = x.Category, title = x.title, StoreID = x.store_id, base_schedule_action_id = x.base_schedule_action_id, start_date = x.start_date, due_date = x.due_date, last_recurrence_date = x.last_recurrence_date, date_iteration_type = x.date_iteration_type, cron_trigger = x.cron_trigger, yearly_count = x.yearly_count, company_id = x.company_id }).ToList());

                List<FlightPlanPerMonthExportV1DbRecord> yearlyCount = flightplanRepo.GetActions(companyID);

                List<DateTime> dates = new List<DateTime>();
                List<string> monthYearHeaders = new List<string>();

                Dictionary<string, List<string>> monthYearHeadersLang = new Dictionary<string, List<string>>();

                // Both start and due dates are gathered, so a month appears as a column if any
                // task starts or is due in it.
                dates.AddRange(finlistActions.Select(a=> a.start_date).Distinct().ToList());
                dates.AddRange(finlistActions.Select(a => a.due_date).Distinct().ToList());

                dates = dates.OrderBy(x=> x).ToList();

                // The same sorted dates are formatted twice: with the invariant culture to make
                // property keys, and with the current culture for the visible headers. For
                // example, 15 March 2023 gives "March - 2023", whose key becomes "march_2023".
                monthYearHeadersLang.Add("en",dates.Select(a => a.ToString("MMMM - yyyy", CultureInfo.InvariantCulture)).Distinct().ToList());
                monthYearHeadersLang.Add("el", dates.Select(a => a.ToString("MMMM - yyyy")).Distinct().ToList());

                headers = ConstructExcelHeaders(monthYearHeadersLang["el"]);
                List<dynamic> lstAction = new List<dynamic>();
                foreach (FlightPlanPerMonthExportV1DbRecord item in finlistActions)
                {
                    dynamic action = new ExpandoObject();
                    // The dictionary view aliases the expando, so keys added through d become
                    // properties of the row.
                    IDictionary<string, Object> d = (IDictionary<string, Object>)action;

                    // A nonzero base_schedule_action_id marks an occurrence of a recurring action,
                    // which is merged into an existing row for the same store where one exists.
                    if (item.base_schedule_action_id != 0)
                    {
                        // A match is first sought on the row of the base action itself, and then
                        // on a row already opened by another occurrence of the same base. Every
                        // row carries task_action_id, base_schedule_action_id and store_id, so
                        // these dynamic lookups resolve on any row.
                        dynamic actionExist = lstAction.FirstOrDefault(x => x.task_action_id == item.base_schedule_action_id && x.store_id == item.StoreID);
                        if (actionExist == null)
                            actionExist = lstAction.FirstOrDefault(x => x.base_schedule_action_id == item.base_schedule_action_id && x.store_id == item.StoreID);
                        if (actionExist != null)
                        {
                            // The fresh expando is dropped, and the occurrence's dates are
                            // appended to the matched row instead.
                            action = actionExist;
                            d = (IDictionary<string, Object>)action;

                            foreach (string month in monthYearHeadersLang["en"])
                            {
                                // The stored object plus the returned value is string
                                // concatenation. Any leading commas are then trimmed, so a first
                                // value of ",12,19" becomes "12,19".
                                d[month.Replace(" - ", "_").ToLower()] += ConstructMonthDates(item, month);
                                d[month.Replace(" - ", "_").ToLower()] = d[month.Replace(" - ", "_").ToLower()].ToString().TrimStart(',');
                            }
                        }
                        else
                        {
                            d.Add("task_action_id", item.task_action_id);
                            d.Add("team", item.Store);
                            d.Add("category", item.Category);
                            d.Add("title", item.title);

                            // The yearly total of a recurring group comes from the company-wide
                            // action list, keyed by base action and store, not from the occurrence
                            // itself.
                            var actionYearlyCount = yearlyCount.Where(x => x.task_action_id == item.base_schedule_action_id && x.StoreID == item.StoreID).FirstOrDefault();

                            d.Add("action_count_yearly_total", actionYearlyCount.yearly_count);

                            foreach (string month in monthYearHeadersLang["en"])
                            {
                                d.Add(month.Replace(" - ", "_").ToLower(), ConstructMonthDates(item, month));
                                d[month.Replace(" - ", "_").ToLower()] = d[month.Replace(" - ", "_").ToLower()].ToString().TrimStart(',');
                            }
                            // These two helper keys are added last so that later occurrences can
                            // find this row, and so that removing them leaves the column order
                            // intact.
                            d.Add("base_schedule_action_id", item.base_schedule_action_id);
                            d.Add("store_id", item.StoreID);
                            lstAction.Add(d);
                        }
                    }
                    else
                    {
                        d.Add("task_action_id", item.task_action_id);
                        d.Add("team", item.Store);
                        d.Add("category", item.Category);
                        d.Add("title", item.title);

                        // An action that is not recurring counts once per year. A recurring base
                        // action uses its own yearly_count.
                        if(item.recurrence_schedule != 0)
                            d.Add("action_count_yearly_total", item.yearly_count);
                        else
                            d.Add("action_count_yearly_total", 1);

                        foreach (string month in monthYearHeadersLang["en"])
                        {
                            d.Add(month.Replace(" - ", "_").ToLower(), ConstructMonthDates(item, month));
                            d[month.Replace(" - ", "_").ToLower()] = d[month.Replace(" - ", "_").ToLower()].ToString().TrimStart(',');
                        }
                        d.Add("base_schedule_action_id", item.base_schedule_action_id);
                        d.Add("store_id", item.StoreID);
                        lstAction.Add(d);
                    }
                }

                // The helper keys are stripped after all merging is done, so they never become
                // Excel columns.
                lstAction.ForEach(x =>
                {
                    IDictionary<string, Object> d = (IDictionary<string, Object>)x;

                    d.Remove("base_schedule_action_id");
                    d.Remove("store_id");
                });

                var excelReport = new ExcelReport<dynamic>();
                // The file name carries the current local date, for example "Plan_05-03-2024".
                return excelReport.ExportExcelWithDynamicProperties(lstAction, "Plan_" + DateTime.Now.ToString("dd-MM-yyyy"), headers,null, true, true,true);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksActionService:GetExportPerMonthFlightPlanV1", "");
                // Callers always receive file bytes, even on failure: here an empty sheet named
                // "Error".
                return new ExcelReport<Int32>().ExportExcel(new List<int>(), "Error");
            }
        }
        #endregion
    }
}
