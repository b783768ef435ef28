/*
 * Builds Gantt chart data from flight-plan action rows, one chart item per department description.
 * For each distinct action, GroupGanttChartItemsByDepartment sums that action's task counts over
 * the rows that the store filter selects, picks a bar colour from those totals, applies the status
 * filter and passes the bar to AddToGanttChart. AddToGanttChart adds the bar to the department's
 * item, creating the item if needed. Bars that share a base schedule action are nested under one
 * parent bar. The item list passed between the two methods is the only shared state, and it is
 * filled in place, in the order actions first appear.
 */
using static SELMELIN.POCOs.Enums;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.Tasks;
using Dapper;
using Microsoft.AspNet.Identity.EntityFramework;
using Newtonsoft.Json;
using SELMELIN.Data.Entity;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace SELMELIN.Data.Services.Magazine.Event
{
    public partial class EventCalendarService
    {
        /// <summary>
        /// Returns one GanttChartItem per department that has at least one bar passing the status
        /// filter. The store_id sentinels drive the counting. A value of -2 restricts the sums to
        /// the person's stores. A value of -1 sums every row of the action. Any other value is
        /// matched against store, area or group according to filter_store_selection_type. The
        /// store_id, area_id and group_id of each row are compared directly against that one value.
        /// </summary>
        private List<GanttChartItem> GroupGanttChartItemsByDepartment(List<FlightPlanViewModel> fpActions,
            int store_id, int companyID, int personID, int filter_store_selection_type,
            TaskActionStatusTargetType filter_action_status_target_type, bool isFront = false)
        {
            List<GanttChartItem> GanttChartItems = new List<GanttChartItem>();
            List<int> multipleStoresFilter = new List<int>();
            CompanyManager cManager = new CompanyManager(db);

            // Only the -2 scope uses this list. If personID is 0 or less, or the person has no
            // stores, the list stays empty. A -2 filter then sums nothing, so the totals are 0 of
            // 0, which counts as complete and draws a green bar.
            if (personID > 0 && store_id == -2)
            {
                PersonManager pManager = new PersonManager(db);
                List<CompanyStore> storesRelated = pManager.getWholeStores(personID, companyID);
                if (storesRelated.Count > 0)
                {
                    multipleStoresFilter = storesRelated.Select(s => s.store_id).ToList();
                }
            }
            // Each action is handled once, even when fpActions holds one row per store for it. The
            // first row supplies the title, dates and department, and all of the action's rows
            // feed the sums.
            List<int> actionIDs = fpActions.Select(x => x.task_action_id).Distinct().ToList();
            foreach (int ActionID in actionIDs)
            {
                int totalDeptStoresTasks = 0;
                int totalDeptStoresTasksCompleted = 0;
                int totalDeptOverdueStoresTasks = 0;

                FlightPlanViewModel SelectedAction = fpActions.Where(y => y.task_action_id == ActionID).First();

                // The lookup is repeated on every pass, so a department item created by an earlier
                // action is found here. A null match tells AddToGanttChart to create the
                // department item.
                var match = GanttChartItems.FirstOrDefault(x => x.name == SelectedAction.department_description);


                bool isAllTasksCompleted = false;
                bool isAllTasksOverdue = false;

                // A store_id of -1 on the action's first row takes a shorter path. It only tells
                // -2 apart from everything else, so specific store, area and group filters are not
                // applied to such actions.
                if (SelectedAction.store_id == -1)
                {
                    if(store_id != -2)
                    {
                        totalDeptStoresTasks = fpActions.Where(y => y.task_action_id == ActionID).Sum(x => x.total_store_tasks);
                        totalDeptStoresTasksCompleted = fpActions.Where(y => y.task_action_id == ActionID).Sum(x => x.completed_store_tasks);
                        totalDeptOverdueStoresTasks = fpActions.Where(y => y.task_action_id == ActionID).Sum(x => x.overdue_store_tasks);
                    }
                    else if(store_id == -2)
                    {
                        // Worked example: the person's stores are [1], and action 10 has rows for
                        // store 1 (3 tasks, 3 done) and store 2 (2 tasks, 1 done). Only store 1
                        // counts, giving 3 of 3 done.
                        totalDeptStoresTasks = fpActions.Where(y => y.task_action_id == ActionID && multipleStoresFilter.Contains(y.store_id)).Sum(x => x.total_store_tasks);
                        totalDeptStoresTasksCompleted = fpActions.Where(y => y.task_action_id == ActionID && multipleStoresFilter.Contains(y.store_id)).Sum(x => x.completed_store_tasks);
                        totalDeptOverdueStoresTasks = fpActions.Where(y => y.task_action_id == ActionID && multipleStoresFilter.Contains(y.store_id)).Sum(x => x.overdue_store_tasks);
                    }
                }
                else
                {
                    if (store_id != -2 && store_id != -1)
                    {
                        // Case 4 compares against area_id and case 5 against group_id. Case 3 and
                        // every other value compare against store_id, so the default behaves the
                        // same as case 3.
                        switch (filter_store_selection_type)
                        {
                            case 3:
                                totalDeptStoresTasks = fpActions.Where(y => y.task_action_id == ActionID && y.store_id == store_id).Sum(x => x.total_store_tasks);
                                totalDeptStoresTasksCompleted = fpActions.Where(y => y.task_action_id == ActionID && y.store_id == store_id).Sum(x => x.completed_store_tasks);
                                totalDeptOverdueStoresTasks = fpActions.Where(y => y.task_action_id == ActionID && y.store_id == store_id).Sum(x => x.overdue_store_tasks);
                                break;
                            case 4:
                                totalDeptStoresTasks = fpActions.Where(y => y.task_action_id == ActionID && y.area_id == store_id).Sum(x => x.total_store_tasks);
                                totalDeptStoresTasksCompleted = fpActions.Where(y => y.task_action_id == ActionID && y.area_id == store_id).Sum(x => x.completed_store_tasks);
                                totalDeptOverdueStoresTasks = fpActions.Where(y => y.task_action_id == ActionID && y.area_id == store_id).Sum(x => x.overdue_store_tasks);
                                break;
                            case 5:
                                totalDeptStoresTasks = fpActions.Where(y => y.task_action_id == ActionID && y.group_id == store_id).Sum(x => x.total_store_tasks);
                                totalDeptStoresTasksCompleted = fpActions.Where(y => y.task_action_id == ActionID && y.group_id == store_id).Sum(x => x.completed_store_tasks);
                                totalDeptOverdueStoresTasks = fpActions.Where(y => y.task_action_id == ActionID && y.group_id == store_id).Sum(x => x.overdue_store_tasks);
                                break;
                            default:
                                totalDeptStoresTasks = fpActions.Where(y => y.task_action_id == ActionID && y.store_id == store_id).Sum(x => x.total_store_tasks);
                                totalDeptStoresTasksCompleted = fpActions.Where(y => y.task_action_id == ActionID && y.store_id == store_id).Sum(x => x.completed_store_tasks);
                                totalDeptOverdueStoresTasks = fpActions.Where(y => y.task_action_id == ActionID && y.store_id == store_id).Sum(x => x.overdue_store_tasks);
                                break;
                        }


                    }
                    else if (store_id != -2 && store_id == -1)
                    {

                        // The -1 scope sums every row of the action. With the rows from the
                        // earlier example, that gives 5 tasks and 4 completed.
                        totalDeptStoresTasks = fpActions.Where(y => y.task_action_id == ActionID).Sum(x => x.total_store_tasks);
                        totalDeptStoresTasksCompleted = fpActions.Where(y => y.task_action_id == ActionID).Sum(x => x.completed_store_tasks);
                        totalDeptOverdueStoresTasks = fpActions.Where(y => y.task_action_id == ActionID).Sum(x => x.overdue_store_tasks);
                    }
                    else if (store_id == -2)
                    {
                        totalDeptStoresTasks = fpActions.Where(y => y.task_action_id == ActionID && multipleStoresFilter.Contains(y.store_id)).Sum(x => x.total_store_tasks);
                        totalDeptStoresTasksCompleted = fpActions.Where(y => y.task_action_id == ActionID && multipleStoresFilter.Contains(y.store_id)).Sum(x => x.completed_store_tasks);
                        totalDeptOverdueStoresTasks = fpActions.Where(y => y.task_action_id == ActionID && multipleStoresFilter.Contains(y.store_id)).Sum(x => x.overdue_store_tasks);
                    }
                }
                // A single overdue task across the summed rows is enough to set this flag. It
                // takes priority over completion in both the colour and the status filter.
                isAllTasksOverdue = totalDeptOverdueStoresTasks > 0;
                // Equality of the two sums decides completion. Zero summed rows also count as
                // complete, because 0 equals 0.
                isAllTasksCompleted = totalDeptStoresTasks == totalDeptStoresTasksCompleted;

                string title_name = string.Empty;
                string bar_color = string.Empty;

                // The title is the action title on all three branches, so only the colour depends
                // on status. Red is used when any task is overdue, green when all are complete,
                // and blue otherwise. With 5 tasks, 4 completed and none overdue, the bar is blue.
                if (isAllTasksOverdue)
                {
                    title_name = SelectedAction.action_title;
                    bar_color = "#e53935";
                }
                else if (isAllTasksCompleted)
                {
                    title_name = SelectedAction.action_title;
                    bar_color = "#7cb342";
                }
                else
                {
                    title_name = SelectedAction.action_title;
                    bar_color = "#0277BD";
                }

                // The status filter uses the same two flags as the colour. InProgress keeps only blue
                // bars, Overdue only red ones and Complete only green ones. All, and any value not
                // listed, keeps every bar.
                switch ((int)filter_action_status_target_type)
                {
                    case (int)TaskActionStatusTargetType.All:
                        AddToGanttChart(GanttChartItems, match, SelectedAction, title_name,
                            bar_color);
                        break;
                    case (int)TaskActionStatusTargetType.InProgress:
                        if (!isAllTasksOverdue && !isAllTasksCompleted)
                        {
                            AddToGanttChart(GanttChartItems, match, SelectedAction, title_name,
                                bar_color);
                        }
                        break;
                    case (int)TaskActionStatusTargetType.Overdue:
                        if (isAllTasksOverdue)
                        {
                            AddToGanttChart(GanttChartItems, match, SelectedAction, title_name,
                                bar_color);
                        }
                        break;
                    case (int)TaskActionStatusTargetType.Complete:
                        if (isAllTasksCompleted)
                        {
                            AddToGanttChart(GanttChartItems, match, SelectedAction, title_name,
                                bar_color);
                        }
                        break;
                    default:
                        AddToGanttChart(GanttChartItems, match, SelectedAction, title_name,
                            bar_color);
                        break;
                }
            }

            // Departments appear in the order their first action passed the status filter. A
            // department whose actions were all filtered out gets no item at all.
            return GanttChartItems;
        }
        /// <summary>
        /// The match argument must be the item in GanttChartItems whose name equals the action's
        /// department description, or null if there is none. With a null match, a new item is
        /// appended to the list. Otherwise the match's series is changed in place. Dates are
        /// written with the "M/dd/yyyy" custom format, in which .NET replaces "/" with the current
        /// culture's date separator.
        /// </summary>
        public void AddToGanttChart(List<GanttChartItem> GanttChartItems, GanttChartItem match,
               FlightPlanViewModel SelectedAction, string title_name, string bar_color)
        {
            if (match != null)
            {
                ItemSeriesDetails parentMatch = null;
                // A non-zero base_schedule_action_id makes the action an iteration of a base
                // action. Its bar is grouped with the other bars that share that base id.
                if (SelectedAction.base_schedule_action_id != 0)
                {
                    // A parent bar carries the base id as its own task_action_id. This lookup
                    // therefore finds either an existing group or a flat bar for the base action
                    // itself.
                    parentMatch = match.series.FirstOrDefault(x => x.task_action_id == SelectedAction.base_schedule_action_id);
                    if (parentMatch != null && parentMatch.sub_series != null)
                    {
                        // Sub-series entries keep only the store id, dates, action id and colour.
                        // They have no name, task id or iteration number.
                        parentMatch.sub_series.Add(new ItemSeriesDetails
                        {
                            id = SelectedAction.store_id,
                            start = SelectedAction.start_date.ToString("M/dd/yyyy"),
                            end = SelectedAction.due_date.ToString("M/dd/yyyy"),
                            task_action_id = SelectedAction.task_action_id,
                            color = bar_color
                        });
                    }
                    else
                    {
                        var itemOldData = parentMatch;
                        // The flat bar is removed and replaced by a group that is appended at the
                        // end, so it moves to the last position in the department's series.
                        // Removing a null item from a List returns false and changes nothing.
                        match.series.Remove(parentMatch);
                        if (itemOldData != null)
                        {

                            // A flat bar found by task_action_id is turned into a group holding a
                            // copy of the old bar and the new one. The group takes the new
                            // action's title as its name.
                            match.series.Add(new ItemSeriesDetails
                            {
                                name = SelectedAction.action_title,
                                task_action_id = SelectedAction.base_schedule_action_id,
                                sub_series = new List<ItemSeriesDetails> { new ItemSeriesDetails { id = itemOldData.id,
                                start = itemOldData.start,
                                end = itemOldData.end,
                                task_action_id = itemOldData.task_action_id,
                                color = itemOldData.color} ,
                                new ItemSeriesDetails {
                                id = SelectedAction.store_id,
                                start = SelectedAction.start_date.ToString("M/dd/yyyy"),
                                end = SelectedAction.due_date.ToString("M/dd/yyyy"),
                                task_action_id = SelectedAction.task_action_id,
                                color = bar_color }}
                            });
                        }
                        else
                        {
                            // No bar has the base id as its task_action_id, so this looks for a
                            // flat bar of a sibling iteration. Such a bar records the shared base
                            // id in base_schedule_action_id.
                            itemOldData = match.series.FirstOrDefault(x => x.base_schedule_action_id == SelectedAction.base_schedule_action_id);
                            // This test is reached only when the sibling found by base id already
                            // has sub-series. Flat bars built in this file never get one, so in
                            // practice the else branch merges them.
                            if (itemOldData != null && itemOldData.sub_series != null)
                            {
                                itemOldData.sub_series.Add(new ItemSeriesDetails
                                {
                                    id = SelectedAction.store_id,
                                    start = SelectedAction.start_date.ToString("M/dd/yyyy"),
                                    end = SelectedAction.due_date.ToString("M/dd/yyyy"),
                                    task_action_id = SelectedAction.task_action_id,
                                    color = bar_color
                                });
                            }
                            else
                            {
                                // When a sibling is found, it is removed and rebuilt as a group at
                                // the end of the series. The group's task_action_id is the base
                                // id, so the next iteration of the same base is found by the first
                                // lookup and simply appended.
                                match.series.Remove(itemOldData);
                                if (itemOldData != null)
                                {
                                    // Worked example: iteration 21 of base 20 is already a flat
                                    // bar when iteration 22 arrives. The flat bar for 21 becomes a
                                    // group with task_action_id 20, holding sub-bars 21 and 22.
                                    match.series.Add(new ItemSeriesDetails
                                    {
                                        name = SelectedAction.action_title,
                                        task_action_id = SelectedAction.base_schedule_action_id,
                                        sub_series = new List<ItemSeriesDetails> { new ItemSeriesDetails { id = itemOldData.id,
                                        start = itemOldData.start,
                                        end = itemOldData.end,
                                        task_action_id = itemOldData.task_action_id,
                                        color = itemOldData.color} ,
                                        new ItemSeriesDetails {
                                        id = SelectedAction.store_id,
                                        start = SelectedAction.start_date.ToString("M/dd/yyyy"),
                                        end = SelectedAction.due_date.ToString("M/dd/yyyy"),
                                        task_action_id = SelectedAction.task_action_id,
                                        color = bar_color }}
                                    });
                                }
                                else
                                {
                                    // The first iteration of a base in an existing department
                                    // stays a flat bar that keeps base_schedule_action_id. A later
                                    // sibling is merged with it through the lookup above.
                                    match.series.Add(new ItemSeriesDetails
                                    {
                                        id = SelectedAction.store_id,
                                        name = title_name,
                                        start = SelectedAction.start_date.ToString("M/dd/yyyy"),
                                        end = SelectedAction.due_date.ToString("M/dd/yyyy"),
                                        color = bar_color,
                                        task_action_id = SelectedAction.task_action_id,
                                        task_id = SelectedAction.task_id,
                                        base_schedule_action_id = SelectedAction.base_schedule_action_id,
                                        iteration_number = SelectedAction.iteration_number
                                    });
                                }

                            }
                        }
                    }
                }
                else
                {
                    // An action without a base id is always a flat bar. It is added even if a
                    // group for the same task_action_id already exists.
                    match.series.Add(new ItemSeriesDetails
                    {
                        id = SelectedAction.store_id,
                        name = title_name,
                        start = SelectedAction.start_date.ToString("M/dd/yyyy"),
                        end = SelectedAction.due_date.ToString("M/dd/yyyy"),
                        color = bar_color,
                        task_action_id = SelectedAction.task_action_id,
                        task_id = SelectedAction.task_id,
                        base_schedule_action_id = SelectedAction.base_schedule_action_id,
                        iteration_number = SelectedAction.iteration_number
                    });
                }

            }
            else
            {
                // The item name is the department description, which is also the key that
                // GroupGanttChartItemsByDepartment uses to find it on later actions.
                GanttChartItem newGanttChartItem = new GanttChartItem
                {
                    name = SelectedAction.department_description,
                    series = new List<ItemSeriesDetails>()
                };
                // In a new department, an iteration starts straight away as a group with a single
                // sub-bar. Later iterations of the same base find it by task_action_id and append
                // to it.
                if (SelectedAction.base_schedule_action_id != 0)
                {
                    newGanttChartItem.series.Add(new ItemSeriesDetails
                    {
                        name = SelectedAction.action_title,
                        task_action_id = SelectedAction.base_schedule_action_id,
                        sub_series = new List<ItemSeriesDetails>() { new ItemSeriesDetails {
                                id = SelectedAction.store_id,
                                start = SelectedAction.start_date.ToString("M/dd/yyyy"),
                                end = SelectedAction.due_date.ToString("M/dd/yyyy"),
                                task_action_id = SelectedAction.task_action_id,
                               color = bar_color } }
                    });
                }
                else
                {
                    newGanttChartItem.series.Add(new ItemSeriesDetails
                    {
                        id = SelectedAction.store_id,
                        name = title_name,
                        start = SelectedAction.start_date.ToString("M/dd/yyyy"),
                        end = SelectedAction.due_date.ToString("M/dd/yyyy"),
                        color = bar_color,
                        task_action_id = SelectedAction.task_action_id,
                        task_id = SelectedAction.task_id,
                        base_schedule_action_id = SelectedAction.base_schedule_action_id,
                        iteration_number = SelectedAction.iteration_number
                    });
                }

                // The item is added only after its first bar is in place, so no department item in
                // the list has an empty series.
                GanttChartItems.Add(newGanttChartItem);
            }
        }
    }
}
