/*
 * Builds Gantt chart items grouped by category from flight plan rows. For each distinct task
 * action it sums the total, completed and overdue task counts over the rows that match the store
 * scope, then picks a status color. The store scope comes from store_id and
 * filter_store_selection_type; when store_id is -2 and a person is given, it is the person's store
 * list from PersonManager. Each action that passes the status filter goes to AddToGanttChart,
 * together with the shared result list and any item already named after its category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic;
using System.Threading.Tasks;
using SELMELIN.POCOs;
using SELMELIN.Utilities;

using SELMELIN.Data.Entity;




using SELMELIN.POCOs.Tasks;


using COMPANY = SELMELIN.POCOs.Company;


using CORP = SELMELIN.Data.Entity;


namespace SELMELIN.Data.Services.Magazine.Event
{
    public partial class EventCalendarService
    {
        /// <summary>
        /// Only the store lookup for store_id -2 uses personID and companyID. An empty fpActions
        /// never enters the loop, so the method returns an empty list.
        /// </summary>
        private List<GanttChartItem> GroupGanttChartItemsByCategory(
            List<FlightPlanViewModel> fpActions,
            int store_id,
            int companyID,
            int personID,
            int filter_store_selection_type,
            POCOs.Enums.TaskActionStatusTargetType filter_action_status_target_type, bool isFront = false)
        {
            List<GanttChartItem> items = new List<GanttChartItem>();

            // Several rows can share a task_action_id, for example one per store. The loop visits
            // each id once and sums the counts of its rows.
            var categories = fpActions.Select(x => x.task_action_id).Distinct().ToList();

            // This list stays empty unless the -2 lookup below finds stores. An empty list makes
            // every -2 sum zero.
            var multipleStoresFilter = new List<int>();

            CompanyManager CmpMan = new CompanyManager(db);

            // The person's store list is loaded only when both conditions hold. If store_id is -2
            // and personID is 0 or less, the filter stays empty.
            if (personID > 0 && store_id == -2)
            {
                PersonManager PrsnMan = new PersonManager(db);
                var storeList = PrsnMan.getWholeStores(personID, companyID);
                if (storeList.Count > 0)
                    multipleStoresFilter = storeList.Select(s => s.store_id).ToList();
            }

            foreach (var ActionID in categories)
            {
                // Only the first row for the action decides which branch below applies, and it
                // supplies the title and category. The other rows only add to the counts.
                var SelectedAction = fpActions.Where(y => y.task_action_id == ActionID).First();

                // The lookup runs before this action is handed to AddToGanttChart. It is null when
                // no item in the list yet has this category description as its name.
                var catgoryChartItem = items.FirstOrDefault(x => x.name == SelectedAction.category_description);
                bool isOverdue = false, isCompleted = false;
                var tasks = new List<POCOs.Tasks.Task>();
                var tasksCount = 0;
                var completedTasksCount = 0;
                var overdueTasksCount = 0;
                // The first row has store_id -1 and the scope is not -2. Every row of the action
                // counts, with no store filter.
                if (SelectedAction.store_id == -1 && store_id != -2)
                {
                    tasksCount = fpActions.Where(y => y.task_action_id == ActionID).Sum(x => x.total_store_tasks);
                    
                    completedTasksCount = fpActions.Where(y => y.task_action_id == ActionID).Sum(x => x.completed_store_tasks);
                    overdueTasksCount = fpActions.Where(y => y.task_action_id == ActionID).Sum(x => x.overdue_store_tasks);
                }
                else if (SelectedAction.store_id == -1 && store_id == -2)
                {
                    // With the -2 scope, only rows whose store_id is in the person's list count.
                    // Example: two rows for stores 5 and 8 with totals 3 and 4, and a list of {5},
                    // give tasksCount 3.
                    tasksCount = fpActions.Where(y => y.task_action_id == ActionID && multipleStoresFilter.Contains(y.store_id)).Sum(x => x.total_store_tasks);
                    
                    completedTasksCount = fpActions.Where(y => y.task_action_id == ActionID && multipleStoresFilter.Contains(y.store_id)).Sum(x => x.completed_store_tasks);
                    overdueTasksCount = fpActions.Where(y => y.task_action_id == ActionID && multipleStoresFilter.Contains(y.store_id)).Sum(x => x.overdue_store_tasks);
                }
                else if (SelectedAction.store_id != -1 && store_id == -2)
                {
                    tasksCount = fpActions.Where(y => y.task_action_id == ActionID && multipleStoresFilter.Contains(y.store_id)).Sum(x => x.total_store_tasks); ;
                    
                    completedTasksCount = fpActions.Where(y => y.task_action_id == ActionID && multipleStoresFilter.Contains(y.store_id)).Sum(x => x.completed_store_tasks);
                    overdueTasksCount = fpActions.Where(y => y.task_action_id == ActionID && multipleStoresFilter.Contains(y.store_id)).Sum(x => x.overdue_store_tasks);
                }
                else if (SelectedAction.store_id != -1 && store_id != -2 && store_id != -1)
                {
                    // The store_id argument is compared with the row's store_id, area_id or
                    // group_id, depending on the selection type. Value 2 and any unknown value
                    // behave like 3.
                    switch (filter_store_selection_type)
                    {
                        case 3: //  <option value="3">This Store or its related Areas and Groups</option>
                            tasksCount = fpActions.Where(y => y.task_action_id == ActionID && y.store_id == store_id).Sum(x => x.total_store_tasks); ;
                            
                            completedTasksCount = fpActions.Where(y => y.task_action_id == ActionID && y.store_id == store_id).Sum(x => x.completed_store_tasks);
                            overdueTasksCount = fpActions.Where(y => y.task_action_id == ActionID && y.store_id == store_id).Sum(x => x.overdue_store_tasks);
                            break;
                        case 4: //<option value="4">This Area and its Stores</option>
                            tasksCount = fpActions.Where(y => y.task_action_id == ActionID && y.area_id == store_id).Sum(x => x.total_store_tasks); ;
                            
                            completedTasksCount = fpActions.Where(y => y.task_action_id == ActionID && y.area_id == store_id).Sum(x => x.completed_store_tasks);
                            overdueTasksCount = fpActions.Where(y => y.task_action_id == ActionID && y.area_id == store_id).Sum(x => x.overdue_store_tasks);
                            break;
                        case 5: //<option value="5">This Group and its Stores</option>
                            tasksCount = fpActions.Where(y => y.task_action_id == ActionID && y.group_id == store_id).Sum(x => x.total_store_tasks); ;
                            
                            completedTasksCount = fpActions.Where(y => y.task_action_id == ActionID && y.group_id == store_id).Sum(x => x.completed_store_tasks);
                            overdueTasksCount = fpActions.Where(y => y.task_action_id == ActionID && y.group_id == store_id).Sum(x => x.overdue_store_tasks);
                            break;
                        default: //<option value="2">This Store Only</option>
                            tasksCount = fpActions.Where(y => y.task_action_id == ActionID && y.store_id == store_id).Sum(x => x.total_store_tasks); ;
                            completedTasksCount = fpActions.Where(y => y.task_action_id == ActionID && y.store_id == store_id).Sum(x => x.completed_store_tasks);
                            overdueTasksCount = fpActions.Where(y => y.task_action_id == ActionID && y.store_id == store_id).Sum(x => x.overdue_store_tasks);
                            break;
                    }

                }
                else if (SelectedAction.store_id != -1 && store_id != -2 && store_id == -1)
                {
                    // With store_id -1, every row of the action counts, whatever store its first
                    // row names.
                    tasksCount = fpActions.Where(y => y.task_action_id == ActionID).Sum(x => x.total_store_tasks); ;
                    
                    completedTasksCount = fpActions.Where(y => y.task_action_id == ActionID).Sum(x => x.completed_store_tasks);
                    overdueTasksCount = fpActions.Where(y => y.task_action_id == ActionID).Sum(x => x.overdue_store_tasks);
                }

                // Overdue is checked before completion. Example: 10 tasks, 10 completed and 1
                // overdue give both flags true, and the overdue color wins. Zero tasks give 0 ==
                // 0, so isCompleted is true.
                isOverdue = overdueTasksCount > 0;
                isCompleted = tasksCount == completedTasksCount;

                string action_title = string.Empty;
                string bgcolor = string.Empty;

                // The title is the same in all three branches; only the background color depends
                // on status, in the order overdue, then completed, then in progress.
                if (isOverdue)
                {
                    action_title = SelectedAction.action_title;
                    bgcolor = "#e53935";
                }
                else if (isCompleted)
                {
                    action_title = SelectedAction.action_title;
                    bgcolor = "#7cb342";
                }
                else
                {
                    action_title = SelectedAction.action_title;
                    bgcolor = "#0277BD";
                }

                // InProgress keeps only actions that are neither overdue nor complete. An action
                // that is both passes the Overdue filter and the Complete filter. All and any
                // unlisted value add every action.
                switch ((int)filter_action_status_target_type)
                {
                    case (int)POCOs.Enums.TaskActionStatusTargetType.All:
                        AddToGanttChart(items, catgoryChartItem, SelectedAction, action_title, bgcolor);
                        break;
                    case (int)POCOs.Enums.TaskActionStatusTargetType.InProgress:
                        if (!isOverdue && !isCompleted)
                        {
                            AddToGanttChart(items, catgoryChartItem, SelectedAction, action_title, bgcolor);
                        }
                        break;
                    case (int)POCOs.Enums.TaskActionStatusTargetType.Overdue:
                        if (isOverdue)
                        {
                            AddToGanttChart(items, catgoryChartItem, SelectedAction, action_title, bgcolor);
                        }
                        break;
                    case (int)POCOs.Enums.TaskActionStatusTargetType.Complete:
                        if (isCompleted)
                        {
                            AddToGanttChart(items, catgoryChartItem, SelectedAction, action_title, bgcolor);
                        }
                        break;
                    default:
                        AddToGanttChart(items, catgoryChartItem, SelectedAction, action_title, bgcolor);
                        break;
                }
            }

            // The list holds whatever the AddToGanttChart calls put into it, across all the
            // actions that passed the filter.
            return items;
        }
    }
}
