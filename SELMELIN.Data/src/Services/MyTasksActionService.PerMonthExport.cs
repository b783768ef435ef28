/*
 * Builds a per-month flight-plan workbook. The request's filters and date range become a query for
 * action rows, and each row is copied into an export record. Every action then becomes a dynamic
 * row with one column for each calendar month in which some fetched action starts or is due.
 * Occurrences that share a base schedule action within one store are folded into a single row,
 * with their month values joined. Helper keys used for that folding are removed only after all
 * rows are built, and the rows go to the Excel reporter; any exception is logged and replaced by a
 * small error workbook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SELMELIN.Data.Services
{
    public partial class MyTasksActionService
    {
        /// <summary>
        /// Returns workbook bytes in every case. request.filter needs start_date, due_date and
        /// store_id entries, because a missing one raises an exception that ends in the catch block
        /// instead of reaching the caller.
        /// </summary>
        public byte[] FlightPlanExportPerMonth(PagingQuery request, int personID, int companyID, bool ManageAreaTasks)
        {
            try
            {
                var seachEngine = new SearchEngine(db);
                string sqlQuery = string.Empty;

                dynamic records = new System.Dynamic.ExpandoObject(); ;
                dynamic records2 = new System.Dynamic.ExpandoObject();

                // CUSTOMIZATION: READ THE REQUESTED DATE RANGE
                string customDateFromRangeStart = request.filter.FirstOrDefault(f => f.key == "start_date").value;
                // Both values are read before PrepareFlightPlanQueryFilters runs; if a key is
                // absent, FirstOrDefault returns null and the .value access throws.
                string customDateFromRangeEnd = request.filter.FirstOrDefault(f => f.key == "due_date").value;
                // END OF CUSTOMIZATION

                //prepare the filters for the final step
                PrepareFlightPlanQueryFilters(request.filter, personID, companyID, ManageAreaTasks);

                // Define data grid parameters
                BTInfra.Data.PagingParams<string> pagingParams = new BTInfra.Data.PagingParams<string>
                {
                    pageIndex = int.Parse(request.pageIndex),
                    pageSize = int.Parse(request.pageSize),
                    orderByColumns = new List<string> { "category_id", "task_action_id", "start_date" },
                    orderByDesc = false
                };

                // if filters exist; then query with these params, else don't even query, because would get all rows
                if (request.filter.Count > 0)
                {
                    //first update or where clause
                    // creates the query based on incomming filters
                    seachEngine.FiltersAndWhere(ref records2, ref sqlQuery, request);

                    // CUSTOMIZATION:
                    // QUERY NEEDS TO FIND ACTIONS THAT WILL OCCUR BETWEEN A SPECIFIC BETWEEN RANGE 
                    CustomizeWhereClause(customDateFromRangeStart, customDateFromRangeEnd, ref sqlQuery);

                    // CustomizeWhereClause receives sqlQuery after FiltersAndWhere has written to
                    // it, so the date-range condition builds on the clause made from the incoming
                    // filters.
                    records = fpExportXlsRepo.GetData(records2, sqlQuery, pagingParams: pagingParams);
                }
                else
                {
                    records = fpExportXlsRepo.GetData(null, pagingParams);
                }

                // CUSTOMIZATION: < EXTRA STEP TO GET THE LIST OF ACTIONS THAT ASSOSICIATE THE YEARLY TOTAL COUNT OF TASKS
                List<string> excelHeaders = new List<string>();
                // Splits the comma-separated store_id value and converts each part with
                // Convert.ToInt32, so "4,7" becomes [4, 7]; First throws when there is no store_id
                // filter.
                List<int> storeIds = new List<int>(((from x in (from f in request.filter where f.key == "store_id" select f).First().value.Split(',') select Convert.ToInt32(x))).ToList());

                // The dynamic result of GetData goes into the List constructor, so at runtime it
                // must enumerate as ActionStoreExcel items, or the binder throws into the catch
                // block.
                List<POCOs.ActionStoreExcel> dbRecords = new List<POCOs.ActionStoreExcel>(records);

                List<POCOs.FlightPlanPerMonthExportV1DbRecord> flightPlanActionExcelModelList = new List<POCOs.FlightPlanPerMonthExportV1DbRecord>();

                // Field-for-field copy, except that store_id becomes StoreID, the value used later
                // to match series rows within a store.
                flightPlanActionExcelModelList.AddRange((from x in dbRecords
                              select new POCOs.FlightPlanPerMonthExportV1DbRecord()
                              {
                                  task_action_id = x.task_action_id,
                                  recurrence_schedule = x.recurrence_schedule,
                                  Store = x.Store,
                                  Category = x.Category,
                                  title = x.title,
                                  StoreID = x.store_id,
                                  base_schedule_action_id = x.base_schedule_action_id,
                                  start_date = x.start_date,
                                  due_date = x.due_date,
                                  last_recurrence_date = x.last_recurrence_date,
                                  date_iteration_type = x.date_iteration_type,
                                  cron_trigger = x.cron_trigger,
                                  yearly_count = x.yearly_count,
                                  company_id = x.company_id
                              }
                              ).ToList());
                // Yearly totals for the whole company; they are looked up by base action id and
                // store when a series row is first created.
                var countDbRecords = flightplanRepo.GetActions(companyID);

                List<DateTime> fpStartDates = new List<DateTime>();
                List<string> rangeDates = new List<string>();
                var dictionaryOfDates = new Dictionary<string, List<string>>();

                // Start and due dates are both gathered, so a month gets a column only if some
                // action starts or is due in it. An action running from 10 January to 5 March adds
                // January and March but no February column.
                fpStartDates.AddRange((from a in flightPlanActionExcelModelList
                                       select a.start_date).Distinct().ToList());

                fpStartDates.AddRange((from a in flightPlanActionExcelModelList
                                       select a.due_date).Distinct().ToList());
                // The raw dates are sorted before formatting, which keeps month columns
                // chronological; sorting the formatted strings would order them alphabetically.
                fpStartDates = fpStartDates.OrderBy(x => x).ToList();


                var languageMonthDates = (from a in fpStartDates
                                          select a.ToString("MMMM - yyyy", System.Globalization.CultureInfo.InvariantCulture))
                                                .Distinct().ToList();

                // The "en" list uses invariant month names, so a date in March 2024 gives "March -
                // 2024"; these strings are the source of the row keys.
                dictionaryOfDates.Add("en", (from a in fpStartDates
                                             select a.ToString("MMMM - yyyy", System.Globalization.CultureInfo.InvariantCulture))
                                                .Distinct().ToList());
                // The "el" list formats the same sorted dates with the current thread culture and
                // becomes the month headers, while the row keys stay invariant.
                dictionaryOfDates.Add("el", (from a in fpStartDates
                                             select a.ToString("MMMM - yyyy"))
                                                .Distinct().ToList());

                excelHeaders = ConstructExcelHeaders(dictionaryOfDates["el"]);
                List<dynamic> flightPlanPerMonthDynamicModel = new List<dynamic>();

                // Each fetched action either creates a new row or merges its month values into an
                // existing one; rows keep the order in which they were first created.
                foreach (var action in flightPlanActionExcelModelList)
                {
                    dynamic entry = new System.Dynamic.ExpandoObject();
                    var entryDictionary = (IDictionary<string, object>)entry;

                    // A nonzero base_schedule_action_id marks an occurrence of a series; zero
                    // sends the action to the standalone branch below.
                    if (action.base_schedule_action_id != 0)
                    {
                        // First looks for a row created by the base action itself, then for a row
                        // created by an earlier occurrence of the same base. Both matches require
                        // the same store, so a series in two stores yields two rows. The dynamic
                        // member access works because every row in the list still carries
                        // task_action_id, base_schedule_action_id and store_id.
                        var item = flightPlanPerMonthDynamicModel.FirstOrDefault(x => x.task_action_id == action.base_schedule_action_id && x.store_id == action.StoreID)
                                ?? flightPlanPerMonthDynamicModel.FirstOrDefault(x => x.base_schedule_action_id == action.base_schedule_action_id && x.store_id == action.StoreID);
                        if (item != null)
                        {
                            // entry now points to the row already in the list, so the writes below
                            // change that row in place and it is not added again.
                            entry = item;
                            entryDictionary = (IDictionary<string, object>)entry;

                            foreach (var item2 in dictionaryOfDates["en"])
                            {
                                // The key turns "March - 2024" into "march_2024". The existing
                                // text for that month is followed by the text ConstructMonthDates
                                // returns for this action.
                                entryDictionary[item2.Replace(" - ", "_").ToLower()] = entryDictionary[item2.Replace(" - ", "_").ToLower()] + ConstructMonthDates(action, item2);
                                // Any commas at the start of the joined text are stripped, as can
                                // happen when the row's earlier value for that month was empty.
                                entryDictionary[item2.Replace(" - ", "_").ToLower()] = entryDictionary[item2.Replace(" - ", "_").ToLower()].ToString().TrimStart(',');
                            }
                        }
                        else
                        {
                            entryDictionary.Add("task_action_id", action.task_action_id);
                            entryDictionary.Add("team", action.Store);
                            entryDictionary.Add("category", action.Category);
                            entryDictionary.Add("title", action.title);

                            // here we get the yearly total count of the base action
                            var customYearCount = (from a in countDbRecords
                                                   where (a.task_action_id == action.base_schedule_action_id && a.StoreID == action.StoreID)
                                                   select a).FirstOrDefault();

                            // customYearCount is the company-wide record for the base action in
                            // this store; if there is none, FirstOrDefault yields null and this
                            // access throws into the catch block.
                            entryDictionary.Add("action_count_yearly_total", customYearCount.yearly_count);
                            foreach (var item2 in dictionaryOfDates["en"])
                            {
                                // Add is used here because the row is new; each month key gets
                                // this action's text for that month, with leading commas trimmed.
                                entryDictionary.Add(item2.Replace(" - ", "_").ToLower(), ConstructMonthDates(action, item2));
                                entryDictionary[item2.Replace(" - ", "_").ToLower()] = entryDictionary[item2.Replace(" - ", "_").ToLower()].ToString().TrimStart(',');
                            }
                            entryDictionary.Add("base_schedule_action_id", action.base_schedule_action_id);
                            entryDictionary.Add("store_id", action.StoreID);
                            flightPlanPerMonthDynamicModel.Add(entry);
                        }
                    }
                    else
                    {
                        entryDictionary.Add("task_action_id", action.task_action_id);
                        entryDictionary.Add("team", action.Store);
                        entryDictionary.Add("category", action.Category);
                        entryDictionary.Add("title", action.title);

                        // CUSTOMIZATION 2
                        if (action.recurrence_schedule != 0) // if it is not a one time task
                        {
                            // get the designated count of the action
                            entryDictionary.Add("action_count_yearly_total", action.yearly_count);
                        }
                        else
                        {
                            // meaning it is an one time task so total count is one
                            entryDictionary.Add("action_count_yearly_total", 1); // the total count of the action is ONE
                        }

                        // Same per-month fill as a new series row; a standalone action always gets
                        // its own row and is never merged.
                        foreach (var item2 in dictionaryOfDates["en"])
                        {
                            entryDictionary.Add(item2.Replace(" - ", "_").ToLower(), ConstructMonthDates(action, item2));
                            entryDictionary[item2.Replace(" - ", "_").ToLower()] = entryDictionary[item2.Replace(" - ", "_").ToLower()].ToString().TrimStart(',');
                        }
                        entryDictionary.Add("base_schedule_action_id", action.base_schedule_action_id);
                        entryDictionary.Add("store_id", action.StoreID);

                        flightPlanPerMonthDynamicModel.Add(entry);
                    }
                }

                // This must run after every action is processed, because the matching above reads
                // base_schedule_action_id and store_id from the rows. Removing them leaves only
                // the columns meant for the sheet.
                flightPlanPerMonthDynamicModel.ForEach(x =>
                {
                    var tempEntryDictionary = (IDictionary<string, object>)x;
                    tempEntryDictionary.Remove("base_schedule_action_id");
                    tempEntryDictionary.Remove("store_id");
                });

                // CUSTOMIZATION: >
                var excelReport = new SELMELIN.Utilities.Reporting.ExcelReport<object>();
                // The file name is "Plan_" followed by the server's current date as
                // day-month-year.
                return excelReport.ExportExcelWithDynamicProperties(flightPlanPerMonthDynamicModel,
                                                                    "Plan_" + DateTime.Now.ToString("dd-MM-yyyy"),
                                                                    excelHeaders,
                                                                    null, // can be null
                                                                    true,
                                                                    true,
                                                                    true);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, under a fixed location string.
                ErrorHandler.ErrorLog(ex.Message,
                    "SELMELIN.Data.Services:MyTasksActionService:GetExportPerMonthFlightPlanV1",
                    "");

                // On failure, callers receive a workbook built from an empty list under the name
                // "Error" instead of an exception.
                return new SELMELIN.Utilities.Reporting.ExcelReport<int> { }
                            .ExportExcel(new List<int>(), "Error", false, null);
            }
        }
    }
}
