/*
 * Builds Gantt chart rows, grouped by category, from flight-plan action rows. Each distinct action
 * gets its total, completed and overdue store-task counts summed over the rows picked by the
 * current store filter. Those counts set the action's status and colour. The action is then passed
 * to AddToGanttChart, together with any result row already named after its category, if the
 * action-status filter lets it through. When store_id is -2 and a person is given, only stores
 * returned by PersonManager.getWholeStores are counted.
 */
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.Tasks;
using Dapper;
using DataAnnotationsExtensions;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Transactions;
using BarcodeLib;
using SELMELIN.Utilities;
using System.Data.SqlClient;
using System.Dynamic;
using System.Threading.Tasks;
using C1.C1Excel;
using System.Data;
using System.Data.Common;

namespace SELMELIN.Data.Services
{
    // Gantt Chart Related
    public partial class MyTasksActionService
    {
        /// <summary>
        /// store_id sets the scope: -2 is a multi-store selection and -1 is all stores. Other
        /// values are matched as a store, area or group ID, as filter_store_selection_type says.
        /// </summary>
        private List<GanttChartItem> GroupGanttChartItemsByCategory(List<FlightPlanViewModel> fpActions, int store_id, int companyID, int personID, int filter_store_selection_type, Enums.TaskActionStatusTargetType filter_action_status_target_type, bool isFront = false /* '-2' means multiple store selection */)
        {
            List<GanttChartItem> result = new List<GanttChartItem>();
            // Stays empty unless store_id is -2 and personID is positive. With an empty list, both
            // -2 branches sum to zero, so total equals completed (0 == 0) and the action counts as
            // completed.
            List<int> multipleStoresFilter = new List<int>();

            CompanyManager cm = new CompanyManager(db);

            if (personID > 0 && store_id == -2)
            {

                PersonManager pm = new PersonManager(db);
                var employee = pm.getWholeStores(personID, companyID);

                if (employee.Count > 0)
                {
                    // Only the store_id of each returned entry is kept, for the Contains checks in
                    // the -2 branches.
                    multipleStoresFilter = employee.Select(s => s.store_id).ToList();
                }
            }

            // fpActions can hold several rows per action, one per store for example. Distinct
            // makes each action be summed and added once.
            foreach (int ActionID in fpActions.Select(x => x.task_action_id).Distinct().ToList())
            {
                // The first row supplies the title and category description. The counts come from
                // summing every matching row below.
                FlightPlanViewModel SelectedAction = fpActions.Where(y => y.task_action_id == ActionID).First();
                // Null when no row for this category is in result yet. The lookup runs before this
                // action is added, so it reflects only earlier actions.
                GanttChartItem FoundGanttChartItem = result.FirstOrDefault(x => x.name == SelectedAction.category_description);

                bool isOverdue = false;
                bool isCompleted = false;

                int getTotalStoreTasks = 0;
                int getCompletedStoreTasks = 0;
                int getOverdueStoreTasks = 0;

                // If this is Company Task (the selected store is -1)
                if (SelectedAction.store_id == -1 && store_id != -2) //IF Store Type = Company Task and Current View Store !=("All Stores")
                {
                    // Company task outside a multi-store view: rows of the action are summed
                    // whatever store they belong to.
                    getTotalStoreTasks = fpActions.Where(y => y.task_action_id == ActionID).Sum(x => x.total_store_tasks);
                    getCompletedStoreTasks = fpActions.Where(y => y.task_action_id == ActionID).Sum(x => x.completed_store_tasks);
                    getOverdueStoreTasks = fpActions.Where(y => y.task_action_id == ActionID).Sum(x => x.overdue_store_tasks);
                }
                else if (SelectedAction.store_id == -1 && store_id == -2)
                {
                    // Company task in a multi-store view: only rows whose store_id is in the
                    // person's store list count.
                    getTotalStoreTasks = fpActions.Where(y => y.task_action_id == ActionID && multipleStoresFilter.Contains(y.store_id)).Sum(x => x.total_store_tasks);
                    getCompletedStoreTasks = fpActions.Where(y => y.task_action_id == ActionID && multipleStoresFilter.Contains(y.store_id)).Sum(x => x.completed_store_tasks);
                    getOverdueStoreTasks = fpActions.Where(y => y.task_action_id == ActionID && multipleStoresFilter.Contains(y.store_id)).Sum(x => x.overdue_store_tasks);

                    
                }  
                else if (SelectedAction.store_id != -1 && store_id == -2) //If current filter is "multipleStoresFilter" for whole selected stores
                {
                    // Store task in a multi-store view: restricted to the same store list as the
                    // company-task case.
                    getTotalStoreTasks = fpActions.Where(y => y.task_action_id == ActionID && multipleStoresFilter.Contains(y.store_id)).Sum(x => x.total_store_tasks);
                    getCompletedStoreTasks = fpActions.Where(y => y.task_action_id == ActionID && multipleStoresFilter.Contains(y.store_id)).Sum(x => x.completed_store_tasks);
                    getOverdueStoreTasks = fpActions.Where(y => y.task_action_id == ActionID && multipleStoresFilter.Contains(y.store_id)).Sum(x => x.overdue_store_tasks);
                }
                else if (SelectedAction.store_id != -1 && store_id != -2 && store_id != -1)
                {
                    // Here store_id is neither -1 nor -2, and is compared with store_id, area_id
                    // or group_id by selection type. For example, type 4 with store_id 7 sums the
                    // rows whose area_id is 7.
                    switch (filter_store_selection_type)
                    {
                        // view by store
                        case 3:
                            getTotalStoreTasks = fpActions.Where(y => y.task_action_id == ActionID && y.store_id == store_id).Sum(x => x.total_store_tasks);
                            getCompletedStoreTasks = fpActions.Where(y => y.task_action_id == ActionID && y.store_id == store_id).Sum(x => x.completed_store_tasks);
                            getOverdueStoreTasks = fpActions.Where(y => y.task_action_id == ActionID && y.store_id == store_id).Sum(x => x.overdue_store_tasks);
                            break;
                        // view by area
                        case 4:
                            getTotalStoreTasks = fpActions.Where(y => y.task_action_id == ActionID && y.area_id == store_id).Sum(x => x.total_store_tasks);
                            getCompletedStoreTasks = fpActions.Where(y => y.task_action_id == ActionID && y.area_id == store_id).Sum(x => x.completed_store_tasks);
                            getOverdueStoreTasks = fpActions.Where(y => y.task_action_id == ActionID && y.area_id == store_id).Sum(x => x.overdue_store_tasks);
                            break;
                        // view by group
                        case 5:
                            getTotalStoreTasks = fpActions.Where(y => y.task_action_id == ActionID && y.group_id == store_id).Sum(x => x.total_store_tasks);
                            getCompletedStoreTasks = fpActions.Where(y => y.task_action_id == ActionID && y.group_id == store_id).Sum(x => x.completed_store_tasks);
                            getOverdueStoreTasks = fpActions.Where(y => y.task_action_id == ActionID && y.group_id == store_id).Sum(x => x.overdue_store_tasks);
                            break;
                        // default : view by store
                        default:
                            getTotalStoreTasks = fpActions.Where(y => y.task_action_id == ActionID && y.store_id == store_id).Sum(x => x.total_store_tasks);
                            getCompletedStoreTasks = fpActions.Where(y => y.task_action_id == ActionID && y.store_id == store_id).Sum(x => x.completed_store_tasks);
                            getOverdueStoreTasks = fpActions.Where(y => y.task_action_id == ActionID && y.store_id == store_id).Sum(x => x.overdue_store_tasks);
                            break;
                    }
                }
                else if (SelectedAction.store_id != -1 && store_id != -2 && store_id == -1)
                {
                    // Store task with store_id -1: all rows of the action are summed. If no branch
                    // matched, all three counts stay 0.
                    getTotalStoreTasks = fpActions.Where(y => y.task_action_id == ActionID).Sum(x => x.total_store_tasks);
                    getCompletedStoreTasks = fpActions.Where(y => y.task_action_id == ActionID).Sum(x => x.completed_store_tasks);
                    getOverdueStoreTasks = fpActions.Where(y => y.task_action_id == ActionID).Sum(x => x.overdue_store_tasks);
                }
                
                // Overdue is checked first, so it decides the colour over completed. Total 5,
                // completed 5, overdue 1 is red. Total 4, completed 4, overdue 0 is green. Total
                // 4, completed 2, overdue 0 is blue.
                isOverdue = getOverdueStoreTasks > 0;
                isCompleted = (getTotalStoreTasks == getCompletedStoreTasks);
                // The action title is the label in every branch; only the colour differs.
                string TaskStatus = string.Empty;
                string TaskColor = string.Empty;

                if (isOverdue)
                {
                    TaskStatus = SelectedAction.action_title; TaskColor = "#e53935";
                }
                else if (isCompleted)
                {
                    TaskStatus = SelectedAction.action_title; TaskColor = "#7cb342";
                }
                else
                {
                    TaskStatus = SelectedAction.action_title; TaskColor = "#0277BD";
                }

                // 10 and any unknown value add every action. 20 adds only actions that are neither
                // overdue nor completed, 30 only overdue ones, 40 only completed ones.
                switch ((int)filter_action_status_target_type)
                {
                    case 10: AddToGanttChart(result, FoundGanttChartItem, SelectedAction, TaskStatus, TaskColor); break;

                    case 20:
                        if (!isOverdue && !isCompleted) AddToGanttChart(result, FoundGanttChartItem, SelectedAction, TaskStatus, TaskColor); break;
                    case 30:
                        if (isOverdue) AddToGanttChart(result, FoundGanttChartItem, SelectedAction, TaskStatus, TaskColor); break;
                    case 40:
                        // An action can be both overdue and completed, for example total 3,
                        // completed 3, overdue 1. It passes both 30 and 40 and is coloured red.
                        if (isCompleted) AddToGanttChart(result, FoundGanttChartItem, SelectedAction, TaskStatus, TaskColor); break;

                    default: AddToGanttChart(result, FoundGanttChartItem, SelectedAction, TaskStatus, TaskColor); break;
                }
            }
            // Empty when fpActions is empty or the status filter turns down every action.
            return result;
        }
    }
}
