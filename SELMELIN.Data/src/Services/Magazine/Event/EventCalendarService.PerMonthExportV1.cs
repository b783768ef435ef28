/*
 * Builds an Excel workbook of per-month action schedules. It loads the filtered report rows and
 * the company's actions, then derives month columns from the rows' start and due dates. Rows that
 * carry a base schedule action id are merged into one dynamic record per base action and store;
 * the rest each get their own record. Helper keys used for that matching are removed before
 * export. Any exception is logged, and a workbook named "Error" built from an empty list is
 * returned instead.
 */
using System.Collections.Generic;
using SELMELIN.POCOs;
using Dapper;
using System;
using System.Linq;
using Microsoft.AspNet.Identity;
using SELMELIN.Data.Repositories;
using System.Collections;
using SELMELIN.Utilities.Reporting;
using static SELMELIN.POCOs.Enums;
using log4net;
using Newtonsoft.Json;
using System.Security.Claims;
using Microsoft.AspNet.Identity.EntityFramework;
using RestSharp;
using Newtonsoft.Json.Linq;
using System.IO.Compression;
using System.Dynamic;
using System.Globalization;

namespace SELMELIN.Data.Services.Magazine.Event
{
    public partial class EventCalendarService
    {

         public byte[] GetExportPerMonthFlightPlanV1(FlightPlanViewModel filterObject, int personID, int companyID, TargetType tType = POCOs.Enums.TargetType.Undefined)
        {
            try
            {


                List<string> lstColumns = new List<string>();
                //Get Store Targets
                bool isAllStoresSelected = false;
                // GetStoreTargets sets isAllStoresSelected through ref, so the flag is only
                // meaningful after this call. The target ids are joined comma-separated for the
                // WHERE builder.
                List<int> StoreTargets = GetStoreTargets(filterObject, tType, personID, companyID, ref isAllStoresSelected);
                string strWhereCondition = ConstructWhereForFlightPlanFilters(filterObject, personID, companyID, tType, isAllStoresSelected, string.Join(",", StoreTargets));

                List<FlightPlanPerMonthExportV1DbRecord> flightPlanPerMonthReport = flightplanRepo.GetPerMonthReportFlightPlanV1Records(strWhereCondition);
                List<FlightPlanPerMonthExportV1DbRecord> flightplanactions = flightplanRepo.GetActions(companyID);

                List<DateTime> dates = new List<DateTime>();
                List<string> excelColumns = new List<string>();

                Dictionary<string, List<string>> excelColumnsPerLoggedCulture = new Dictionary<string, List<string>>();

                // Start dates and due dates both feed the month set, so a month holding only a due
                // date still gets a column.
                dates.AddRange(flightPlanPerMonthReport.Select(a => a.start_date).Distinct().ToList());

                dates.AddRange(flightPlanPerMonthReport.Select(a => a.due_date).Distinct().ToList());
                dates = dates.OrderBy(x => x).ToList();

                List<string> columns = dates.Select(a => a.ToString("MMMM - yyyy", CultureInfo.InvariantCulture)).Distinct().ToList();

                // The "en" list uses invariant month names to produce stable record keys. For
                // example, "March - yyyy" becomes the key "march_yyyy" once " - " is replaced by
                // "_" and the text is lower-cased.
                excelColumnsPerLoggedCulture.Add("en", dates.Select(a => a.ToString("MMMM - yyyy", CultureInfo.InvariantCulture)).Distinct().ToList());
                // The "el" list formats the same ordered dates with the current culture. It is
                // used only for the visible headers.
                excelColumnsPerLoggedCulture.Add("el", dates.Select(a => a.ToString("MMMM - yyyy")).Distinct().ToList());


                // Headers come from the culture-formatted names, while record keys below always
                // use the invariant names.
                lstColumns = ConstructExcelHeaders(excelColumnsPerLoggedCulture["el"]);


                List<dynamic> result = new List<dynamic>();
                foreach (var item in flightPlanPerMonthReport)
                {
                    dynamic expando = new ExpandoObject();
                    IDictionary<string, Object> record = expando as IDictionary<string, Object>;

                    // A nonzero base schedule action id marks the row as belonging to a base
                    // action. Such rows are folded into an existing record for that action and
                    // store when one exists.
                    if (item.base_schedule_action_id != 0)
                    {


                        // First looks for the record built from the base action's own row, whose
                        // task_action_id equals this base id, for the same store.
                        var resultObj = result.FirstOrDefault(x => x.task_action_id == item.base_schedule_action_id && x.store_id == item.StoreID);

                        if (resultObj != null)
                        {
                            expando = resultObj;
                            record = (IDictionary<string, Object>)expando;

                            foreach (var col in excelColumnsPerLoggedCulture["en"])
                            {
                                // Appends this row's dates for the month to the existing cell
                                // text. Leading commas are trimmed so a cell that was empty does
                                // not start with a separator.
                                record[col.Replace(" - ", "_").ToLower()] += ConstructMonthDates(item, col);
                                record[col.Replace(" - ", "_").ToLower()] = record[col.Replace(" - ", "_").ToLower()].ToString().TrimStart(',');
                            }
                        }
                        else
                        {
                            // Otherwise looks for a record created by an earlier row sharing the
                            // same base action and store.
                            resultObj = result.FirstOrDefault(x => x.base_schedule_action_id == item.base_schedule_action_id && x.store_id == item.StoreID);

                            if (resultObj != null)
                            {
                                expando = resultObj;
                                record = (IDictionary<string, Object>)expando;

                                foreach (var col in excelColumnsPerLoggedCulture["en"])
                                {
                                    record[col.Replace(" - ", "_").ToLower()] += ConstructMonthDates(item, col);
                                    record[col.Replace(" - ", "_").ToLower()] = record[col.Replace(" - ", "_").ToLower()].ToString().TrimStart(',');


                                }
                            }
                            else
                            {
                                record.Add("task_action_id", item.task_action_id);
                                record.Add("team", item.Store);
                                record.Add("category", item.Category);
                                record.Add("title", item.title);


                                // The yearly total comes from the company action list, matched on
                                // the base action id and store rather than on this row.
                                var test = flightplanactions.Where(x => x.task_action_id == item.base_schedule_action_id && x.StoreID == item.StoreID).FirstOrDefault();
                                record.Add("action_count_yearly_total", test.yearly_count);

                                foreach (var col in excelColumnsPerLoggedCulture["en"])
                                {
                                    record.Add(col.Replace(" - ", "_").ToLower(), ConstructMonthDates(item, col));
                                    record[col.Replace(" - ", "_").ToLower()] = record[col.Replace(" - ", "_").ToLower()].ToString().TrimStart(',');

                                }
                                // These two keys exist only so the lookups above can find this
                                // record. They are stripped after the loop.
                                record.Add("base_schedule_action_id", item.base_schedule_action_id);
                                record.Add("store_id", item.StoreID);
                                result.Add(expando);
                            }
                        }
                    }
                    else
                    {

                        record.Add("task_action_id", item.task_action_id);
                        record.Add("team", item.Store);
                        record.Add("category", item.Category);
                        record.Add("title", item.title);

                        // Rows with no recurrence schedule count as a single occurrence for the
                        // year.
                        if (item.recurrence_schedule != 0)
                        {
                            record.Add("action_count_yearly_total", item.yearly_count);
                        }
                        else
                        {
                            record.Add("action_count_yearly_total", 1);
                        }

                        foreach (var col in excelColumnsPerLoggedCulture["en"])
                        {
                            record.Add(col.Replace(" - ", "_").ToLower(), ConstructMonthDates(item, col));
                            record[col.Replace(" - ", "_").ToLower()] = record[col.Replace(" - ", "_").ToLower()].ToString().TrimStart(',');

                        }
                        record.Add("base_schedule_action_id", item.base_schedule_action_id);
                        record.Add("store_id", item.StoreID);
                        result.Add(expando);

                    }





                }
                // Helper keys are removed only after every row is merged, because the lookups
                // depend on them until then.
                result.ForEach(x =>
                {
                    IDictionary<string, Object> record = x as IDictionary<string, Object>;

                    record.Remove("base_schedule_action_id");
                    record.Remove("store_id");
                });



                ExcelReport<dynamic> excelReport = new ExcelReport<dynamic>();
                // The file name carries the current date in dd-MM-yyyy form.
                return excelReport.ExportExcelWithDynamicProperties(result, "Plan_" + DateTime.Now.ToString("dd-MM-yyyy"), lstColumns, null, true, true, true);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksActionService:GetExportPerMonthFlightPlanV1", "");
                // On failure the caller still receives workbook bytes instead of an exception.
                return new ExcelReport<int>().ExportExcel(new List<int>(), "Error", false, null);
            }
        }
        }
}
