/*
 * Builds flight-plan action views for a task action by asking the task-action-details repository
 * for the summary, comments, not-doable tasks, overdue tasks and per-store completion, over one
 * store or a set of stores. It also serves paged "load more" requests for those three lists, and
 * exports filtered task actions to a two-sheet Excel workbook. The lookup and export methods log
 * any exception through ErrorHandler instead of rethrowing. The three lazy loaders call the
 * repository directly with no handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Repositories;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Tasks;
using SELMELIN.Utilities.Reporting;
using SELMELIN.Utilities;
using System.Dynamic;
using SELMELIN.POCOs.Company;
using System.Data.SqlClient;
using Dapper;
using Npgsql;
using Newtonsoft.Json;


namespace SELMELIN.Data.Services
{
    public partial class MyTasksActionService
    {
        public FlightPlanViewModel GetFlightPlanActionDetails(int task_action_id, int target_type, int companyID, int requestingPerson = 0, int store_id = 0, bool IsFront = false, int selected_store_id = 0)
        {
            try
            {
                int store_target = 0;
                // A store_id of -1 or 0 falls back to selected_store_id, so store_id=0 with
                // selected_store_id=17 targets store 17.
                store_target = store_id == -1 || store_id == 0 ? selected_store_id : store_id;
                List<int> storeIDs = new List<int>();

                var _compManager = new CompanyManager(db);

                // The target type decides which stores feed the summary: 3 is one store, 4 expands
                // an area's stores and 5 expands a group's stores for the company. Any other value
                // is treated like a single store.
                switch (target_type)
                {
                    // Store
                    case 3:
                        storeIDs.Add(store_target);
                        break;
                    // Area
                    case 4:
                        var areaStores = _compManager.getAreaStoresByID(store_target);
                        // If the area lookup returns null, storeIDs stays an empty list.
                        if (areaStores != null)
                        {
                            storeIDs = areaStores.Select(a => a.store_id).ToList();
                        }
                        break;
                    // District
                    case 5:
                        storeIDs = _compManager.GetStoresByGroup(companyID, store_target);
                        break;

                    default:
                        storeIDs.Add(store_target);
                        break;
                }

                var model = taskActDetailsRepo.TaskActionDetailsRepositoryNewArea(task_action_id, storeIDs);

                // With no summary row, an empty model with zeroed statistics is returned instead
                // of null, so callers can still show the lists below.
                if (model == null)
                {
                    model = new FlightPlanViewModel();
                    model.store_statistics_completed_tasks_count = 0;
                    model.store_statistics_total_tasks_count = 0;
                    model.store_statistics_estimated_workhours_per_day = 0;
                    model.store_statistics_estimated_workhours_total = 0;
                }

                // Unlike the summary, these three lists are scoped to store_target alone and not
                // to the expanded storeIDs.
                model.ActionStoreCommentsList = taskActDetailsRepo.TaskActionDetailsRepositoryComments(task_action_id, store_target, IsFront, requestingPerson).ToList();
                model.ActionStoreNotDoableList = taskActDetailsRepo.TaskActionDetailsRepositoryNotDoableTasks(requestingPerson, task_action_id, store_target, IsFront).ToList();
                // Only the first page of overdue tasks is loaded here: limit 10, offset 0.
                // LoadMoreComments with CommentType 3 fetches the pages after it.
                model.ActionStoreOverDoList = taskActDetailsRepo.TaskActionDetailsRepositoryDelayedTasks(task_action_id, store_target, IsFront, 10, 0).ToList();

                // Completion is requested for a one-element list holding store_target.
                model.FPActionDetailsStoresCompletion = taskActDetailsRepo.GetFPActionDetailsStoresCompletion(task_action_id, new List<int> { store_target });
                
                return model;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksActionService:GetFlightPlanActionDetails", "Task Action ID: " + task_action_id);
                return null;
            }
        }
        /// <summary>
        /// The area variant of the lookup above. The caller supplies the store list, and every
        /// section, including comments, not-doable tasks and overdue tasks, uses the area
        /// repository calls over all of those stores.
        /// </summary>
        public FlightPlanViewModel GetAreaFlightPlanActionDetails(int task_action_id, List<int> storeIDs, int requestingPerson = 0, bool IsFront = false)
        {
            try
            {
                    var model = taskActDetailsRepo.TaskActionDetailsRepositoryNewArea(task_action_id, storeIDs);

                    model.ActionStoreCommentsList = taskActDetailsRepo.TaskActionDetailsRepositoryAreaComments(task_action_id, storeIDs, IsFront, requestingPerson).ToList();
                    model.ActionStoreNotDoableList = taskActDetailsRepo.TaskActionDetailsRepositoryAreaNotDoableTasks(requestingPerson, task_action_id, storeIDs, IsFront).ToList();
                    model.ActionStoreOverDoList = taskActDetailsRepo.TaskActionDetailsRepositoryAreaDelayedTasks(task_action_id, storeIDs, IsFront, 10, 0).ToList();
                    model.FPActionDetailsStoresCompletion = taskActDetailsRepo.GetFPActionDetailsStoresCompletion(task_action_id, storeIDs);
                    return model;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksActionService:GetFlightPlanActionDetails", "Task Action ID: " + task_action_id);
                return null;
            }
        }

        /// <summary>
        /// Returns the next page of 10 items for one list, chosen by CommentType: 1 is comments, 2
        /// is not-doable tasks, 3 is overdue tasks. num_of_contents is the number already shown and
        /// becomes the offset, so 20 returns items 21 to 30. Any other CommentType returns null.
        /// </summary>
        public List<FPActionDetailsObject> LoadMoreComments(int requestingPerson, int num_of_contents, int task_action_id, int store_id, int CommentType, bool IsFront = false)
        {
            try
            {
                List<FPActionDetailsObject> lstFPActionDetailsObject = null;

                if (CommentType == 1)
                {
                    lstFPActionDetailsObject = taskActDetailsRepo.TaskActionDetailsRepositoryCommentsLazy(task_action_id, requestingPerson, store_id, num_of_contents, 10, true);
                }
                else if (CommentType == 2)
                {
                    lstFPActionDetailsObject = taskActDetailsRepo.TaskActionDetailsRepositoryNotDoableTasksLazy(requestingPerson, task_action_id, store_id, num_of_contents, 10, true);
                }
                else if (CommentType == 3)
                {
                    // The delayed-task call takes limit before offset, the reverse of the lazy
                    // calls above it.
                    lstFPActionDetailsObject = taskActDetailsRepo.TaskActionDetailsRepositoryDelayedTasks(task_action_id, store_id, true, 10, num_of_contents);
                }
                return lstFPActionDetailsObject;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksActionService:LoadMoreComments", "Comment Type: " + CommentType);
                return null;
            }
        }

        /// <summary>
        /// The lazy loaders pass false for the repository flag where LoadMoreComments passes true.
        /// The paging values pass through as given.
        /// </summary>
        public List<FPActionDetailsObject> LoadMoreNotDoableLazy(int taskActID, int requestingPerson = 0, int storeID = 0, int offset = 0, int limit = 10)
        {
            return taskActDetailsRepo.TaskActionDetailsRepositoryNotDoableTasksLazy(requestingPerson, taskActID, storeID, offset, limit, false);
        }

        public List<FPActionDetailsObject> LoadMoreCommentsLazy(int taskActID, int requestingPerson = 0, int storeID = 0, int offset = 0, int limit = 10)
        {
            return taskActDetailsRepo.TaskActionDetailsRepositoryCommentsLazy(taskActID, requestingPerson, storeID, offset, limit, false);
        }
        
        public List<FPActionDetailsObject> LoadMoreOverdueLazy(int taskActID, int requestingPerson = 0, int storeID = 0, int offset = 0, int limit = 10)
        {
            // Arguments are reordered for the delayed-task signature (store, flag, limit, offset).
            // requestingPerson is not passed on.
            return taskActDetailsRepo.TaskActionDetailsRepositoryDelayedTasks(taskActID, storeID, false, limit, offset);
        }

        /// <summary>
        /// FlightPlan Export
        /// </summary>
        public byte[] FlightPlanExport(PagingQuery request, int personID, int companyID, bool ManageAreaTasks)
        {
            try
            {
                SearchEngine se = new SearchEngine(db);
                string sb = string.Empty;

                // Returned data from query
                dynamic catsExp = new ExpandoObject();
                dynamic resultsExp = new ExpandoObject();

                dynamic dynamicParameters = new ExpandoObject();

                // Both date filters are read before PrepareFlightPlanQueryFilters is called, so
                // later code uses the values as they stood before that call. A missing key makes
                // FirstOrDefault return null, and the .value access then throws into the catch.
                string startDateRaw = request.filter.FirstOrDefault(f => f.key == "start_date").value;
                string endDateRaw = request.filter.FirstOrDefault(f => f.key == "due_date").value;

                
                PrepareFlightPlanQueryFilters(request.filter, personID, companyID, ManageAreaTasks);
                    

                // Paging strings are parsed with Int32.Parse. The sort column defaults to
                // task_action_id. The order is descending when sortOrder is empty or "DESC" and
                // ascending for any other value.
                BTInfra.Data.PagingParams<string> pagingParams = new BTInfra.Data.PagingParams<string>()
                {
                    pageIndex = Int32.Parse(request.pageIndex),
                    pageSize = Int32.Parse(request.pageSize),
                    orderByColumns = new List<string> { request.SortFieldOr("task_action_id") },
                    orderByDesc = (string.IsNullOrEmpty(request.sortOrder) ? 1 : (request.sortOrder == "DESC" ? 1 : 0)) == 1
                };

                
                if (request.filter.Count > 0)
                {
                    // SearchEngine fills the WHERE text and its parameters through ref.
                    // CustomizeWhereClause then adjusts that text using the raw date values,
                    // before the query runs.
                    se.FiltersAndWhere(ref dynamicParameters, ref sb, request);
                    CustomizeWhereClause(startDateRaw, endDateRaw, ref sb);
                    catsExp = Enumerable.ToList(fpExportXlsRepo.GetData(dynamicParameters, sb, pagingParams: pagingParams));
                }                
                else
                {
                    // With no filters the query runs with a null WHERE clause.
                    catsExp = fpExportXlsRepo.GetData((string)null, pagingParams);
                }

                
                // The store_id filter is a comma-separated list, such as "3,7", which becomes [3,
                // 7]. First throws if that filter is absent, and a non-numeric entry throws in
                // Convert.ToInt32.
                var storeIDs = new List<int>(request.filter.First(x => x.key == "store_id").value.Split(',').Select(x => Convert.ToInt32(x)).ToList());
                

                // Several stores use the list overload, even if one of them is -1. A single store
                // other than -1, such as [5], uses the single-store overload. [-1] loads task data
                // without a store restriction.
                if (storeIDs.Count > 1)
                {
                    resultsExp = taskBuildRepo.LoadTaskActionsForExcel(catsExp, storeIDs);
                }
                else if (!storeIDs.Any(x => x == -1))
                {
                    resultsExp = taskBuildRepo.LoadTaskActionsForExcel(catsExp, storeIDs.FirstOrDefault());
                }
                else
                {
                    resultsExp = taskBuildRepo.LoadTaskActionsForExcel(catsExp);
                }                                

                // Each sheet maps its name to a tuple of its rows, an empty column list and the
                // row type.
                Dictionary<string, Tuple<object, List<string>, Type>> sheets = new Dictionary<string, Tuple<object, List<string>, Type>>();
                

                sheets.Add("Actions With Store Data", new Tuple<object, List<string>, Type>(catsExp, new List<string>(), typeof(ActionStoreExcel))); // send dynamic list on new tuple sheet1
                sheets.Add("Tasks", new Tuple<object, List<string>, Type>(resultsExp, new List<string>(), typeof(TaskStoreActionExcel))); // send dynamic list on new tuple sheet2

                return new ExcelReport<ActionFullExcel>().ExportExcelWithMultipleSheets(sheets, true);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksActionService:FlightPlanExport", "");
                // On failure the caller still receives workbook bytes, built from an empty list
                // under the name "Error", rather than null.
                return new ExcelReport<int>().ExportExcel(new List<int>(), "Error", false, null);
            }
        }
    }
}
