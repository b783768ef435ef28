/*
 * Builds Excel workbooks as byte arrays for three reports: an action report with one column per
 * task and subtask, a monthly visit log, and a two-sheet flight plan export. Each export method
 * catches any exception, logs its message and returns a workbook built from an empty list titled
 * "Error" instead of throwing. The visit log export runs its helpers in a fixed order: set the
 * month range, load rows, sum the targets, list the month's days, flatten rows into per-day keys,
 * write them, then strip those keys before the final export. Those helpers rely on the same
 * per-day key format: a prefix plus day, full invariant-culture month name and year, joined by
 * underscores in lower case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SELMELIN.Data.Repositories;
using SELMELIN.Utilities;
using SELMELIN.Utilities.Reporting;
using SELMELIN.POCOs;

namespace SELMELIN.Data.Services
{
    /// <summary>
    /// Making Available all the task services here
    /// </summary>
    /// <remarks>
    /// Service class, is class that implements business logic and calls at the end
    /// the repository for data operations
    /// </remarks>
    public partial class MyTasksActionService
    {
        /// <summary>
        /// Export action Report
        /// </summary>
        /// <param name="action_id"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public byte[] ExportActionXlsReport(int action_id, int companyID)
        {
            try
            {
                var excelHeaderDynamicColumns = new List<string>();
                // Loads the action's task rows for this company. Parents and children both come
                // from this single list.
                var task_actio_tasks_data = this.taskActionTaskBuildRepo.GetData($" task_action_id = {action_id} AND company_id = {companyID}").ToList();
                var result_data = this.taskBuildRepo.LoadActionReportData(action_id,companyID);
                var excelSheetDynamicDataCellColumns = new Dictionary<int, POCOs.TaskActionTask>();
                // Column 1 holds the store name, so task columns are keyed from 2. The key minus
                // one later names the row property, so key 2 becomes "Task_1".
                int column_number = 2;
                int main_counter = 0;
                int sub_counter = 0;
                excelHeaderDynamicColumns.Add("Stores");
                main_counter = 1;
                // Only tasks with parent_task_id 0 start a group, and each is followed right away
                // by its own children. This keeps header order and column keys in step. For
                // example, parent A with children a1 and a2, then parent B, gives headers
                // "Stores", "1) A", "1.1) a1", "1.2) a2", "2) B" and keys 2, 3, 4, 5.
                foreach (var parent_task in task_actio_tasks_data.Where(x => x.parent_task_id == 0))
                {
                    excelHeaderDynamicColumns.Add($"{main_counter}) {parent_task.title}");
                    excelSheetDynamicDataCellColumns.Add(column_number, parent_task);
                    column_number += 1;
                    if (task_actio_tasks_data.Any(x => x.parent_task_id == parent_task.task_id))
                    {
                        // Child numbering restarts at 1 under each parent.
                        sub_counter = 1;
                        foreach (var child in task_actio_tasks_data.Where(x => x.parent_task_id == parent_task.task_id))
                        {
                            excelHeaderDynamicColumns.Add($"{main_counter}.{sub_counter}) {child.title}");
                            excelSheetDynamicDataCellColumns.Add(column_number, child);
                            sub_counter += 1;
                            column_number += 1;
                        }
                    }
                    main_counter += 1;
                }

                // Each report row is handled as a dictionary of named values. Its
                // "task_template_ids_with_stats" field is a comma list of id_value pairs.
                foreach(var element_one in result_data)
                {
                    var one_row_props = (IDictionary<string, Object>)element_one;
                    var colum_task = one_row_props["task_template_ids_with_stats"].ToString().Split(',');

                    foreach (var task in excelSheetDynamicDataCellColumns.OrderBy(x => x.Key))
                    {                        
                        // Takes the part after the first underscore from the pair whose id matches
                        // the column's task. For "12_3,15_0", task 15 gives "0". A missing pair
                        // makes First throw, and a non-numeric id makes int.Parse throw; both end
                        // in the Error workbook.
                        var result_value = colum_task.First(x => int.Parse(x.Split('_')[0]) == task.Value.task_id).ToString().Split('_')[1];
                        // Adding a name the row already has throws, so the row must not already
                        // carry Task_ fields.
                        one_row_props.Add("Task_" + (task.Key -1), result_value);
                    }
                    // The raw pair list is dropped so only the store and Task_ fields reach the
                    // sheet.
                    one_row_props.Remove("task_template_ids_with_stats");
                }
                var controller = new SELMELIN.Utilities.Reporting.ExcelReport<dynamic>();
                // The header list built above is passed in, and the current date goes into the
                // sheet title.
                return controller.ExportExcelWithDynamicProperties(result_data, $"Action Report {DateTime.Now.ToString("dd-MM-yyyy")}", excelHeaderDynamicColumns);
            } catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:MyTasksActionService:ExportActionXlsReport", $"Task Action ID: {action_id}");
                return new ExcelReport<int>().ExportExcel(new List<int>(), "Error");
            }
        }
        /// <summary>
        /// Export Visit Log report to Excel
        /// </summary>
        /// <param name="data"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public byte[] ExportVisitLogXlsReport(POCOs.Tasks.VisitLogModel data, int companyID, string TemplatePath, string rootUrl = "")
        {
            try
            {
                var resultData = new List<dynamic>();
                var VisitLogData = new List<POCOs.Tasks.VisitLogDTO>();
                var VisitLogSumData = (POCOs.Tasks.VisitLogSum)null;
                var dates = new List<DateTime>();
                var controller = new SELMELIN.Utilities.Reporting.ExcelReport<dynamic>();
                var ValuesWithCellStyles = new Dictionary<string, Dictionary<string, string>>();
                // The same row offset is passed to the template loader and added to the row count
                // for the footer. With 10 rows, the footer row argument is 13.
                int rowIndexAction = 3;
                if (!string.IsNullOrWhiteSpace(TemplatePath))
                {
                    // The template is used only when a path is given, and it is resolved under the
                    // application's root folder.
                    controller.LoadExistingExcelFile(System.Web.HttpRuntime.AppDomainAppPath + TemplatePath, rowIndexAction);
                }

                // Overwrites start_date and end_date on the caller's model with the bounds of the
                // chosen month. Later steps depend on those bounds.
                data = ComputeFilterDatesRange(data);
                VisitLogData =  taskRepo.GetVisitLogTasksOverview(data, companyID);
                foreach(var itemLog in VisitLogData)
                {
                    //generate url if task has supportive material
                    if (taskRepo.HasSupportiveMaterial(itemLog.task_id, companyID))
                    {
                        itemLog.url = rootUrl + "?task_id=" + itemLog.task_id;
                    }
                }

                // When there is no data the sum, the dates and the footer are all skipped. The
                // export is then built from an empty list.
                if (VisitLogData.Count > 0)
                {
                    VisitLogSumData = ComputeSumVisitLogData(VisitLogData);
                    ComptuteVisitLogExcelHeaderDates(data, dates);
                    resultData = TransformVisitLogExportData(VisitLogData, dates, ValuesWithCellStyles);
                    // Passes column 4, the footer row and the three totals, including the
                    // preformatted percentage text.
                    controller.ConstructDataFooterCustom(4, resultData.Count() + rowIndexAction, VisitLogSumData.sum_visit_target, VisitLogSumData.sum_actual_visit_target, VisitLogSumData.sum_actual_visit_target_perc);

                    controller.WriteDynamicPropToExcelCustom(resultData, dates, VisitLogSumData.sum_visit_target, 6, 3);

                    // The per-day keys were needed only by the custom writer. Removing them leaves
                    // just the fixed fields for the final export.
                    RemoveVisitLogDynamicProperties(resultData, dates);
                }
                // No header list is given here; the map of cell text to style goes along with the
                // rows.
                return controller.ExportExcelWithDynamicProperties(resultData, $"ΕΠΙΣΚΕΨΕΙΣ {DateTime.Now.ToString("dd-MM-yyyy")}", null, ValuesWithCellStyles);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:MyTasksActionService:ExportVisitLogXlsReport", "");
                return new ExcelReport<int>().ExportExcel(new List<int>(), "Error");
            }
        }

        /// <summary>
        /// Mutates and returns the same model instance. An out-of-range month or year makes
        /// DaysInMonth throw. For February of a leap year, end_date becomes the 29th at midnight.
        /// </summary>
        public POCOs.Tasks.VisitLogModel ComputeFilterDatesRange(POCOs.Tasks.VisitLogModel data)
        {
            var response = data;

            int days_number = DateTime.DaysInMonth(response.year, response.month);
            response.start_date = new DateTime(
                response.year,
                response.month,
                1);
            response.end_date = new DateTime(
                response.year,
                response.month,
                days_number);
            return response;
        }
        /// <summary>
        /// Appends to the caller's list, one entry per day from start to end inclusive, so a 30-day
        /// month adds 30 dates. Both bounds are at midnight, so the last day is included.
        /// </summary>
        public void ComptuteVisitLogExcelHeaderDates(POCOs.Tasks.VisitLogModel data,
            List<DateTime> dates)
        {
            DateTime lastDate = default(DateTime);
            DateTime startDate = data.start_date;
            lastDate = data.end_date;

            for (var date = startDate; date <= lastDate; date = date.AddDays(1))
            {
                dates.Add(date);
            }
        }
        /// <summary>
        /// Flattens each visit row into an expando with fixed fields plus four keys per day of the
        /// month. It also records styles for the store, location and person text.
        /// </summary>
        public List<dynamic> TransformVisitLogExportData(List<POCOs.Tasks.VisitLogDTO> data, List<DateTime> dates, Dictionary<string, Dictionary<string, string>> ValuesWithCellStyles)
        {
            List<dynamic> result = new List<dynamic>();
            dynamic helperObj = new System.Dynamic.ExpandoObject();
            IDictionary<string, Object> propDict = null;
            // This single style dictionary is shared by every map entry, so changing it would
            // restyle every cell.
            Dictionary<string, string> cellStyle = new Dictionary<string, string>() { { "BackColor", "198,217,240" }, { "SetBorderColor", "0,0,0" },{ "BorderBottom", "3" },
                    { "BorderRight", "3" },
                    { "BorderTop", "3" },
                    { "BorderLeft", "3" } };

            // Numbers the rows from 1 in list order.
            int row_index = 1;

            data.ForEach(x =>
            {
                helperObj = new System.Dynamic.ExpandoObject();
                propDict = (IDictionary<string, Object>)helperObj;
                propDict.Add("row_index", row_index);
                propDict.Add("store_description", x.store_description);
                propDict.Add("location_descr", x.location_descr);
                propDict.Add("person_name", x.person_name);
                propDict.Add("actual_visit_target", x.actual_visit_target);
                propDict.Add("actual_time_target", x.actual_time_target);
                propDict.Add("store_id", x.store_id);

                // Every row gets empty comment, in, out and url keys for every day. This way all
                // rows share one property set whichever day they fall on.
                dates.ForEach(c =>
                {
                    propDict.Add("comments_" + c.ToString("dd - MMMM - yyyy", System.Globalization.CultureInfo.InvariantCulture).Replace(" - ", "_").ToLower(), "");
                    propDict.Add("in_" + c.ToString("dd - MMMM - yyyy", System.Globalization.CultureInfo.InvariantCulture).Replace(" - ", "_").ToLower(), "");
                    propDict.Add("out_" + c.ToString("dd - MMMM - yyyy", System.Globalization.CultureInfo.InvariantCulture).Replace(" - ", "_").ToLower(), "");
                    propDict.Add("url_" + c.ToString("dd - MMMM - yyyy", System.Globalization.CultureInfo.InvariantCulture).Replace(" - ", "_").ToLower(), ""); //placeholder for url
                });
                // Fills only the keys for the visit's own day: the comment text, the start and end
                // times as H:mm, and the url. If start falls outside the listed days, the indexer
                // adds new keys rather than filling existing ones.
                propDict["comments_" + x.start.ToString("dd - MMMM - yyyy", System.Globalization.CultureInfo.InvariantCulture).Replace(" - ", "_").ToLower()] = x.quick_response;
                propDict["in_" + x.start.ToString("dd - MMMM - yyyy", System.Globalization.CultureInfo.InvariantCulture).Replace(" - ", "_").ToLower()] = x.start.ToString("H:mm");
                propDict["out_" + x.start.ToString("dd - MMMM - yyyy", System.Globalization.CultureInfo.InvariantCulture).Replace(" - ", "_").ToLower()] = x.end.ToString("H:mm");
                propDict["url_" + x.start.ToString("dd - MMMM - yyyy", System.Globalization.CultureInfo.InvariantCulture).Replace(" - ", "_").ToLower()] = x.url;


                //--- reformat some properties for excel
                if(!ValuesWithCellStyles.ContainsKey(propDict["store_description"].ToString()))
                {
                    ValuesWithCellStyles.Add(propDict["store_description"].ToString(), cellStyle);
                }
                if (!ValuesWithCellStyles.ContainsKey(propDict["location_descr"].ToString()))
                {
                    ValuesWithCellStyles.Add(propDict["location_descr"].ToString(), cellStyle);
                }
                if (!ValuesWithCellStyles.ContainsKey(propDict["person_name"].ToString()))
                {
                    ValuesWithCellStyles.Add(propDict["person_name"].ToString(), cellStyle);
                }

                result.Add(propDict);
                row_index++;
            });
            // store_id is removed from every row before the list is returned.
            result.ForEach(x => ((IDictionary<string, Object>)x).Remove("store_id"));
            return result;
        }

        public POCOs.Tasks.VisitLogSum ComputeSumVisitLogData(List<POCOs.Tasks.VisitLogDTO> VisitLogData)
        {
            var result = new POCOs.Tasks.VisitLogSum();
            // Distinct by store keeps the first row for each store. That way a store visited
            // several times counts its target once, and the same applies to the actual count
            // below.
            result.sum_visit_target = VisitLogData.DistinctBy(s => s.store_id).Select(x => x.visit_target).Sum();
            result.sum_actual_visit_target = VisitLogData.DistinctBy(s => s.store_id).Select(x => x.actual_visit_target).Sum();
            
            // The result is rounded to 2 decimals, for example 7 / 9 * 100 gives "77.78%". A total
            // target of zero leaves it empty.
            result.sum_actual_visit_target_perc = result.sum_visit_target == 0 ? "" : Math.Round((result.sum_actual_visit_target / result.sum_visit_target * 100), 2).ToString() + "%";
            return result;
        }
        /// <summary>
        /// Removes the four per-day keys for each listed date from every row. Absent keys are just
        /// skipped, but keys added for days outside the list stay.
        /// </summary>
        public void RemoveVisitLogDynamicProperties(List<dynamic> resultData, List<DateTime> dates)
        {
            IDictionary<string, Object> propDict = null;
            resultData.ForEach(x => {
                propDict = (IDictionary<string, Object>)x;
                dates.ForEach(d =>
                {
                    propDict.Remove("comments_" + d.ToString("dd - MMMM - yyyy", System.Globalization.CultureInfo.InvariantCulture).Replace(" - ", "_").ToLower());
                    propDict.Remove("in_" + d.ToString("dd - MMMM - yyyy", System.Globalization.CultureInfo.InvariantCulture).Replace(" - ", "_").ToLower());
                    propDict.Remove("out_" + d.ToString("dd - MMMM - yyyy", System.Globalization.CultureInfo.InvariantCulture).Replace(" - ", "_").ToLower());
                    propDict.Remove("url_" + d.ToString("dd - MMMM - yyyy", System.Globalization.CultureInfo.InvariantCulture).Replace(" - ", "_").ToLower());
                });
            });
        }
        /// <summary>
        /// Export Action With Excel Per User Store (and/or)
        /// </summary>
        /// <param name="LoginUser">the currently logged in user</param>
        /// <param name="filterObject">the filter model for flight plan</param>
        /// <param name="tType">the target type (ready, shift, in progress) not required to be send from UI
        /// because it is determined in the backend</param>
        /// <returns></returns>
        public byte[] GetExportForFlightPlanActions(LoginInfo LoginUser,
            POCOs.FlightPlanViewModel filterObject,
            POCOs.Enums.TargetType tType = POCOs.Enums.TargetType.NotInitialized)
        {
            try
            {
                // GetStoreTargets sets this flag through ref. It decides both the where clause and
                // which task loader runs.
                var applyStoreFilters = false;
                var allowedStoreIDs = GetStoreTargets(filterObject, tType, LoginUser.person_id, LoginUser.company,
                    ref applyStoreFilters);
                // The allowed store IDs are joined with commas for the where clause.
                var SQLsqlWhereClause = ConstructWhereForFlightPlanFiltersBackEnd(
                    filterObject,
                    LoginUser.person_id,
                    LoginUser.company,
                    tType,
                    applyStoreFilters,
                    string.Join(",", allowedStoreIDs));
                var data = this.taskBuildRepo.LoadFlightPlanActionsForExcelBackEnd(SQLsqlWhereClause);
                dynamic linqData = new System.Dynamic.ExpandoObject();
                // An allowed store list takes precedence. Otherwise filter_store_id limits the
                // tasks to one store, and -1 leaves them unfiltered.
                if(applyStoreFilters)
                {
                    linqData = this.taskBuildRepo.LoadTaskActionsForExcel(data, allowedStoreIDs);
                } else if (filterObject.filter_store_id != -1)
                {
                    linqData = this.taskBuildRepo.LoadTaskActionsForExcel(data, filterObject.filter_store_id);
                } else
                {
                    linqData = this.taskBuildRepo.LoadTaskActionsForExcel(data);
                }

                // Maps each sheet name to its rows, an empty header list and the row type.
                var dataDictionary = new Dictionary<string,
                    Tuple<object, List<string>, Type>>();
                dataDictionary.Add("Actions With Store Data", new Tuple<object, List<string>, Type>
                    (data, new List<string>(), typeof(POCOs.ActionStoreExcel)));

                dataDictionary.Add("Tasks", new Tuple<object, List<string>, Type>
                    (linqData, new List<string>(), typeof(POCOs.Tasks.TaskStoreActionExcel)));

                var controller = new SELMELIN.Utilities.Reporting.ExcelReport<POCOs.ActionFullExcel>();
                return controller
                    .ExportExcelWithMultipleSheets(dataDictionary);
            }
            catch (Exception e)
            {
                // Only the exception message is logged, without the filter details.
                ErrorHandler.ErrorLog(
                    e.Message,
                    "SELMELIN.Data.Services:MyTasksActionService:GetExportForFlightPlanActions",
                    "");
                return new ExcelReport<int>().ExportExcel(new List<int>(), "Error");
            }
        }
    }
}
