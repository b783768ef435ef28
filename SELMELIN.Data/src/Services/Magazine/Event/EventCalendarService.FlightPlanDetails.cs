/*
 * Builds flight-plan action details and an Excel export of task actions from the task-action
 * repositories. GetFlightPlanActionDetails turns a target type into a list of stores and loads
 * aggregate statistics for them. It then attaches comment, not-doable, overdue and completion
 * lists for the selected store only. GetAreaFlightPlanActionDetails does the same for a list of
 * stores supplied by the caller. The LoadMore methods page further entries through the same
 * repository, and FlightPlanExport writes filtered actions and their tasks to a two-sheet
 * workbook.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using SELMELIN.Data.Repositories;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.Tasks;
using SELMELIN.Data.Entity;
using SynoTo.Data;
using SELMELIN.Utilities.Reporting;
using SELMELIN.Utilities;

namespace SELMELIN.Data.Services.Magazine.Event
{
    public partial class EventCalendarService
    {
        public FlightPlanViewModel GetFlightPlanActionDetails(int task_action_id, int target_type, int companyID, int requestingPerson = 0, int store_id = 0, bool IsFront=false, int selected_store_id = 0)
        {
            try
            {
                // A store_id of -1 or 0 falls back to selected_store_id. For example, store_id 0
                // with selected_store_id 7 gives 7, while store_id 5 gives 5 whatever
                // selected_store_id is.
                int SelectedStore = store_id == -1 || store_id == 0 ? selected_store_id : store_id;
                FlightPlanViewModel actionDetails;
                List<int> storeIDs = new List<int>();
                CompanyManager companyManager = new CompanyManager(db);
                // target_type decides how SelectedStore is read: as a single store, as an area
                // whose stores are looked up, or as a group. Any other value is treated as a
                // single store.
                switch (target_type)
                {
                    case (int)Enums.TargetType.Store:
                        storeIDs.Add(SelectedStore);
                        break;
                    case (int)Enums.TargetType.Area:
                        var AllareaIDs = companyManager.getAreaStoresByID(SelectedStore);
                        // If the area lookup returns null, storeIDs stays empty and the statistics
                        // query below receives an empty list.
                        if (AllareaIDs != null)
                        {
                            storeIDs = AllareaIDs.Select(a => a.store_id).ToList();
                        }
                        break;
                    case (int)Enums.TargetType.Group:
                        storeIDs = companyManager.GetStoresByGroup(companyID, SelectedStore);
                        break;
                    default:
                        storeIDs.Add(SelectedStore);
                        break;
                }

                // Statistics use the expanded store list, but every list attached below is scoped
                // to SelectedStore alone, even for area or group targets.
                actionDetails = taskActDetailsRepo.TaskActionDetailsRepositoryNewArea(task_action_id, storeIDs);

                // With no statistics row, an empty model with zeroed counters is created so the
                // list assignments below have an object to fill.
                if (actionDetails == null) {
                    actionDetails = new POCOs.FlightPlanViewModel();
                    actionDetails.store_statistics_completed_tasks_count = 0;
                    actionDetails.store_statistics_total_tasks_count = 0;
                    actionDetails.store_statistics_estimated_workhours_per_day = 0;
                    actionDetails.store_statistics_estimated_workhours_total = 0;
                }

                actionDetails.ActionStoreCommentsList = taskActDetailsRepo.TaskActionDetailsRepositoryComments(task_action_id, SelectedStore, IsFront, requestingPerson).ToList();
                actionDetails.ActionStoreNotDoableList = taskActDetailsRepo.TaskActionDetailsRepositoryNotDoableTasks(requestingPerson, task_action_id, SelectedStore, IsFront).ToList();
                actionDetails.ActionStoreOverDoList = taskActDetailsRepo.TaskActionDetailsRepositoryDelayedTasks(task_action_id, SelectedStore, IsFront).ToList();
                // Completion is requested for a one-element list holding only the selected store.
                actionDetails.FPActionDetailsStoresCompletion = taskActDetailsRepo.GetFPActionDetailsStoresCompletion(task_action_id, new List<int>() { SelectedStore });
                return actionDetails;
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorLog(exc.Message, "SELMELIN.Data.Services:MyTasksActionService:GetFlightPlanActionDetails", "Task Action ID: " + task_action_id);
                // Callers receive null on any exception and must check for it; the message and
                // task action id go to the error log.
                return null;
            }
        }

        public FlightPlanViewModel GetAreaFlightPlanActionDetails(int task_action_id, List<int> storeIDs, int requestingPerson = 0, bool IsFront = false)
        {
            try {
                // There is no empty-model fallback here. If this returns null, the next assignment
                // throws, and the catch below returns null.
                var actionDetails = taskActDetailsRepo.TaskActionDetailsRepositoryNewArea(task_action_id, storeIDs);
                actionDetails.ActionStoreCommentsList = taskActDetailsRepo.TaskActionDetailsRepositoryAreaComments(task_action_id, storeIDs, IsFront, requestingPerson).ToList();
                actionDetails.ActionStoreNotDoableList = taskActDetailsRepo.TaskActionDetailsRepositoryAreaNotDoableTasks(requestingPerson, task_action_id, storeIDs, IsFront).ToList();
                actionDetails.ActionStoreOverDoList = taskActDetailsRepo.TaskActionDetailsRepositoryAreaDelayedTasks(task_action_id, storeIDs, IsFront).ToList();
                actionDetails.FPActionDetailsStoresCompletion = taskActDetailsRepo.GetFPActionDetailsStoresCompletion(task_action_id, storeIDs);
                return actionDetails;
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorLog(exc.Message, "SELMELIN.Data.Services:MyTasksActionService:GetFlightPlanActionDetails", "Task Action ID: " + task_action_id);
                return null;
            }
        }

        /// <summary>
        /// CommentType 1 loads comments, 2 loads not-doable tasks and 3 loads delayed tasks. Any
        /// other value returns null without logging. num_of_contents is the offset and the page
        /// size is fixed at 10.
        /// </summary>
        public List<FPActionDetailsObject> LoadMoreComments(int requestingPerson, int num_of_contents, int task_action_id, int store_id, int CommentType, bool IsFront = false)
        {
            try
            {
                List<FPActionDetailsObject> list = null;
                if (CommentType == 1)
                {
                    list = taskActDetailsRepo.TaskActionDetailsRepositoryCommentsLazy(task_action_id, requestingPerson, store_id, num_of_contents, 10, true);
                }
                else if (CommentType == 2)
                {
                    list = taskActDetailsRepo.TaskActionDetailsRepositoryNotDoableTasksLazy(requestingPerson, task_action_id, store_id, num_of_contents, 10, true);
                }
                else if (CommentType == 3)
                {
                    // The delayed-tasks query takes limit before offset, the reverse of the two
                    // lazy calls above. Here 10 is the limit and num_of_contents the offset.
                    list = taskActDetailsRepo.TaskActionDetailsRepositoryDelayedTasks(task_action_id, store_id, true, 10, num_of_contents);
                }
                return list;
            }
            catch (Exception exc) {
                ErrorHandler.ErrorLog(exc.Message, "SELMELIN.Data.Services:MyTasksActionService:LoadMoreComments", "Comment Type: " + CommentType);
                return null;
            }
        }

        /// <summary>
        /// These lazy variants pass false as the final flag where LoadMoreComments passes true.
        /// They have no try/catch, so repository exceptions reach the caller.
        /// </summary>
        public List<FPActionDetailsObject> LoadMoreNotDoableLazy(int taskActID, int requestingPerson = 0, int storeID = 0, int offset = 0, int limit = 10) {
            return taskActDetailsRepo.TaskActionDetailsRepositoryNotDoableTasksLazy(requestingPerson, taskActID, storeID, offset, limit, false);
        }

        public List<FPActionDetailsObject> LoadMoreCommentsLazy(int taskActID, int requestingPerson = 0, int storeID = 0, int offset = 0, int limit = 10) {
            return taskActDetailsRepo.TaskActionDetailsRepositoryCommentsLazy(taskActID, requestingPerson, storeID, offset, limit, false);
        }

        public List<FPActionDetailsObject> LoadMoreOverdueLazy(int taskActID, int requestingPerson = 0, int storeID = 0, int offset = 0, int limit = 10) {
            // requestingPerson is accepted but not passed to the delayed-tasks query.
            return taskActDetailsRepo.TaskActionDetailsRepositoryDelayedTasks(taskActID, storeID, false, limit, offset);
        }

        public byte[] FlightPlanExport(PagingQuery request, int personID, int companyID, bool ManageAreaTasks) {

            try {
                SearchEngine searchEngine = new SearchEngine(db);
                var wherescope = string.Empty;
                dynamic flightPlanActions = new System.Dynamic.ExpandoObject();
                dynamic flightPlanExport = new System.Dynamic.ExpandoObject();
                dynamic where = new System.Dynamic.ExpandoObject();

                // If the start_date or due_date filter is absent, FirstOrDefault yields null and
                // reading value throws. The catch then returns the error workbook.
                string startDate = request.filter.FirstOrDefault(f => f.key == "start_date").value;
                string endDate = request.filter.FirstOrDefault(f => f.key == "due_date").value;

                //build FlightPlan specific filters
                PrepareFlightPlanQueryFilters(request.filter, personID, companyID, ManageAreaTasks);

                //setup important pagination information
                PagingParams<string> pagingParams = new PagingParams<string>()
                {
                    pageIndex = int.Parse(request.pageIndex),
                    pageSize = int.Parse(request.pageSize),
                    orderByColumns = new List<string>() { request.SortFieldOr("task_action_id") },
                    orderByDesc = String.IsNullOrEmpty(request.sortOrder) || request.sortOrder == "DESC" ? true : false
                };

                //Load FlightPlan Actions
                if (request.filter.Count > 0)
                {
                    // FiltersAndWhere fills where and wherescope by reference.
                    // CustomizeWhereClause must run after it because it edits the scope string it
                    // produced, using the two dates.
                    searchEngine.FiltersAndWhere(ref where, ref wherescope, request);
                    CustomizeWhereClause(startDate, endDate, ref wherescope);
                    flightPlanActions = fpExportXlsRepo.GetData(where, wherescope, pagingParams: pagingParams);
                }
                else {
                    flightPlanActions = fpExportXlsRepo.GetData(where: null, pagingParams: pagingParams);
                }

                // The store_id filter holds a comma-separated list, so "3,8" becomes [3, 8]. A
                // part that is not an integer makes Convert.ToInt32 throw.
                List<int> storeID = new List<int>(request.filter.First(x => x.key == "store_id").value.Split(',').ToList().Select(x => Convert.ToInt32(x)));

                // More than one store uses the list overload, so "3,-1" still goes there. A single
                // store other than -1 uses the single-store overload. A lone -1 calls the overload
                // that takes no store argument.
                if(storeID.Count > 1)
                    flightPlanExport = taskBuildRepo.LoadTaskActionsForExcel(flightPlanActions, storeID);
                else if(!storeID.Any(x => x == -1))
                    flightPlanExport = taskBuildRepo.LoadTaskActionsForExcel(flightPlanActions, storeID.FirstOrDefault());
                else
                    flightPlanExport = taskBuildRepo.LoadTaskActionsForExcel(flightPlanActions);
                


                // Each entry maps a sheet name to its data, an empty column list and the row type
                // that shapes the sheet.
                Dictionary<string, Tuple<object, List<string>, Type>> dataSheets = new Dictionary<string, Tuple<object, List<string>, Type>>();
                dataSheets.Add("Actions With Store Data", new Tuple<object, List<string>, Type>(flightPlanActions, new List<string>(), typeof(ActionStoreExcel)));
                // The Tasks sheet takes the task rows built from the action rows above, so both
                // sheets describe the same filtered actions.
                dataSheets.Add("Tasks", new Tuple<object, List<string>, Type>(flightPlanExport, new List<string>(), typeof(TaskStoreActionExcel)));

                return new ExcelReport<POCOs.ActionFullExcel>().ExportExcelWithMultipleSheets(dataSheets, true);
            }
            catch(Exception exc)
            {
                ErrorHandler.ErrorLog(exc.Message, "SELMELIN.Data.Services:MyTasksActionService:FlightPlanExport", "");
                // On failure the method still returns bytes, a workbook built from an empty list
                // named "Error", so callers never receive null from the export.
                return new ExcelReport<int>().ExportExcel(new List<int>(), "Error");
            }
        }
    }
}
