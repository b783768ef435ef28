/*
 * Builds a per-month Excel export of flight-plan actions for one person and company. Store targets
 * and filters become a where clause, the matching records are loaded, and one column is made per
 * distinct month-year found in their start and due dates. Records that share a base schedule
 * action and store are merged into a single row with dates gathered per month. Other records get a
 * row each. The finished rows go to the Excel report builder.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq;

namespace SELMELIN.Data.Services
{
    public partial class MyTasksActionService
    {
        public byte[] GetExportPerMonthFlightPlanV1(POCOs.FlightPlanViewModel filterObject, int personID, int companyID, POCOs.Enums.TargetType tType = POCOs.Enums.TargetType.Store)
        {
            try
            {
                var excelHeaders = new List<string>();
                var distinctStore = false;

                // GetStoreTargets sets distinctStore through the ref argument, so the where-clause
                // call has to come after it. The chosen store IDs are passed on as a
                // comma-separated list.
                List<int> storeIDs = GetStoreTargets(filterObject, tType, personID, companyID, ref distinctStore);

                var whereClause = ConstructWhereForFlightPlanFilters(filterObject, personID, companyID, tType, distinctStore, string.Join(",", storeIDs));

                var flightplanRecords = flightplanRepo.GetPerMonthReportFlightPlanV1Records(whereClause);
                // These per-company action records are read only to look up the yearly total for
                // merged recurring rows.
                List<POCOs.FlightPlanPerMonthExportV1DbRecord> actionsRecords = flightplanRepo.GetActions(companyID);
                var dates = new List<DateTime>();
                var headers = new List<string>();
                var cultureHeaders = new Dictionary<string, List<string>>();
                // Both start and due dates are collected and sorted, so the month columns follow
                // calendar order. A month that holds neither date gets no column.
                dates.AddRange(flightplanRecords.Select(x => x.start_date).Distinct().ToList());
                dates.AddRange(flightplanRecords.Select(x => x.due_date).Distinct().ToList());
                dates = dates.OrderBy(x => x).ToList();
                dates.Select(a => a.ToString("MMMM - yyyy", CultureInfo.InvariantCulture)).Distinct().ToList();
                // The invariant English names are turned into row keys in the loops below, e.g.
                // "May - yyyy" becomes "may_yyyy", so the keys do not depend on the server
                // culture.
                cultureHeaders.Add("en", dates.Select(a => a.ToString("MMMM - yyyy", CultureInfo.InvariantCulture)).Distinct().ToList());
                // The same sorted dates are formatted in the current culture, and this list
                // supplies the visible headers through ConstructExcelHeaders.
                cultureHeaders.Add("el", dates.Select(a => a.ToString("MMMM - yyyy")).Distinct().ToList());
                excelHeaders = ConstructExcelHeaders(cultureHeaders["el"]);

                List<dynamic> actionsList = new List<dynamic>();
                foreach (var item in flightplanRecords)
                {
                    dynamic expandoObj = new ExpandoObject();
                    var expandoDict = (IDictionary<string, object>)expandoObj;
                    // A nonzero base_schedule_action_id marks a record of a recurring schedule.
                    // All such records for the same store are folded into one row.
                    if (item.base_schedule_action_id != 0)
                    {
                        // A row is matched first when its own task_action_id is the base schedule
                        // id, and otherwise when it has the same base schedule id. Both checks
                        // also require the same store.
                        var exist = actionsList.FirstOrDefault(x => x.task_action_id == item.base_schedule_action_id && x.store_id == item.StoreID);
                        if (exist == null)
                            exist = actionsList.FirstOrDefault(x => x.base_schedule_action_id == item.base_schedule_action_id && x.store_id == item.StoreID);
                        if (exist != null)
                        {
                            expandoObj = exist;
                            expandoDict = (IDictionary<string, object>)expandoObj;
                            foreach (var col in cultureHeaders["en"])
                            {
                                // The month text from ConstructMonthDates is appended to the text
                                // already in the cell, and any leading commas are then trimmed.
                                expandoDict[col.Replace(" - ", "_").ToLower()] = expandoDict[col.Replace(" - ", "_").ToLower()] + ConstructMonthDates(item, col);
                                expandoDict[col.Replace(" - ", "_").ToLower()] = expandoDict[col.Replace(" - ", "_").ToLower()].ToString().TrimStart(',');
                            }
                        }
                        else
                        {
                            expandoDict.Add("task_action_id", item.task_action_id);
                            expandoDict.Add("team", item.Store);
                            expandoDict.Add("category", item.Category);
                            expandoDict.Add("title", item.title);
                            // The yearly total comes from actionsRecords and not from the record
                            // itself. It is found by base schedule id and store.
                            var yearlyCount = actionsRecords.Where(x => x.task_action_id == item.base_schedule_action_id && x.StoreID == item.StoreID).FirstOrDefault();
                            expandoDict.Add("action_count_yearly_total", yearlyCount.yearly_count);

                            foreach (var col in cultureHeaders["en"])
                            {
                                expandoDict.Add(col.Replace(" - ", "_").ToLower(), ConstructMonthDates(item, col));
                                expandoDict[col.Replace(" - ", "_").ToLower()] = expandoDict[col.Replace(" - ", "_").ToLower()].ToString().TrimStart(',');
                            }

                            expandoDict.Add("base_schedule_action_id", item.base_schedule_action_id);
                            expandoDict.Add("store_id", item.StoreID);
                            actionsList.Add(expandoObj);
                        }
                    }
                    else
                    {
                        expandoDict.Add("task_action_id", item.task_action_id);
                        expandoDict.Add("team", item.Store);
                        expandoDict.Add("category", item.Category);
                        expandoDict.Add("title", item.title);
                        // For a one-off record, a zero recurrence_schedule gives a yearly total of
                        // 1. Otherwise the record's own yearly_count is used.
                        if (item.recurrence_schedule != 0)
                            expandoDict.Add("action_count_yearly_total", item.yearly_count);
                        else
                            expandoDict.Add("action_count_yearly_total", 1);


                        foreach (var col in cultureHeaders["en"])
                        {
                            expandoDict.Add(col.Replace(" - ", "_").ToLower(), ConstructMonthDates(item, col));
                            expandoDict[col.Replace(" - ", "_").ToLower()] = expandoDict[col.Replace(" - ", "_").ToLower()].ToString().TrimStart(',');
                        }

                        expandoDict.Add("base_schedule_action_id", item.base_schedule_action_id);
                        expandoDict.Add("store_id", item.StoreID);

                        actionsList.Add(expandoObj);
                    }
                }
                // base_schedule_action_id and store_id were needed for matching rows during the
                // loop. They are removed afterwards so they do not show up as export columns.
                actionsList.ForEach(x =>
                {
                    var dict = ((IDictionary<string, object>)x);
                    dict.Remove("base_schedule_action_id");
                    dict.Remove("store_id");
                });
                var export = new SELMELIN.Utilities.Reporting.ExcelReport<object>();
                // The file name gets the current local date as a suffix.
                return export.ExportExcelWithDynamicProperties(actionsList, "Plan_" + DateTime.Now.ToString("dd-MM-yyyy"), excelHeaders, null, true, true, true);
            }
            catch (Exception ex)
            {
                // After the error is logged, the caller receives an empty workbook named "Error"
                // instead of an exception.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksActionService:GetExportPerMonthFlightPlanV1");
                return new SELMELIN.Utilities.Reporting.ExcelReport<int>().ExportExcel(new List<int>(), "Error", false);
            }
        }

    }


}
