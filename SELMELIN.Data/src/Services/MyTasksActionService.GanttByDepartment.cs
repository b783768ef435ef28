/*
 * Turns flight-plan action rows into Gantt chart items, one per department, with each action
 * colored by its task counts and optionally filtered by status. GroupGanttChartItemsByDepartment
 * walks the distinct action ids and sums store task counts over the rows picked by the
 * store-selection arguments. It then picks a red, green or blue color and passes each kept action
 * to AddToGanttChart, together with the department item already built, if there is one.
 * AddToGanttChart either creates the department item or adds to its series, nesting iterations
 * that share a base_schedule_action_id under one parent series. The list being built is the only
 * state the two methods share, and each call depends on the items that earlier calls added.
 */
using Dapper;
using log4net;
using Npgsql;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using static SELMELIN.POCOs.Enums;
using SELMELIN.POCOs.Tasks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SELMELIN.Data.Services
{
    public partial class MyTasksActionService
    {
        /// <summary>
        /// Returns one item per distinct department_description, in the order departments are first
        /// met. A store_id of -2 means the person's whole store list. A store_id of -1, when the
        /// first row's store_id is not -1, means every row of the action. Any other store_id is
        /// matched against the store, area or group id, according to filter_store_selection_type.
        /// </summary>
        private List<GanttChartItem> GroupGanttChartItemsByDepartment(List<FlightPlanViewModel> fpActions, int store_id, int companyID, int personID, int filter_store_selection_type, TaskActionStatusTargetType filter_action_status_target_type, bool isFront = false)
        {
            List<GanttChartItem> ganttChartItems = new List<GanttChartItem>();

            List<int> multipleStoresFilter = new List<int>();

            CompanyManager cm = new CompanyManager(db);

            // The store list is loaded only when a person is given and store_id is -2. With
            // store_id -2 and no person the list stays empty, so the filtered sums below come to
            // zero, and zero total equals zero completed, which colors the action green.
            if (personID > 0 && store_id == -2)
            {
                PersonManager pc = new PersonManager(db);
                List<CompanyStore> storesDDL = pc.getWholeStores(personID, companyID);

                if (storesDDL.Count > 0)
                {
                    multipleStoresFilter = storesDDL.Select(s => s.store_id).ToList();
                }
            }

            // Each action id is handled once, although several rows (one per store) can share it.
            // The first row supplies the department, title, dates and the store_id that picks the
            // branch below.
            foreach (var ActionID in fpActions.Select(x => x.task_action_id).Distinct().ToList())
            {
                var SelectedAction = fpActions.Where(y => y.task_action_id == ActionID).First();

                // Looked up before AddToGanttChart runs, so a department met in an earlier
                // iteration gets the new bar instead of a second item. Departments are matched by
                // their description text alone.
                var match = ganttChartItems.FirstOrDefault(x => x.name == SelectedAction.department_description);

                bool hasAnActionWithOverDue = false;
                bool hasAnActionWithNoOverDue = false;
                int totalTasks = 0;
                int totalCompletedTasks = 0;
                int totalOverDueTasks = 0;

                // When the first row's store_id is -1 and there is no store list, all rows of the
                // action are summed whatever filter_store_selection_type is. For example, store_id
                // 7 with type 3 still sums every store.
                if (SelectedAction.store_id == -1 && store_id != -2)
                {
                    totalTasks = fpActions.Where(y => y.task_action_id == ActionID).Sum(x => x.total_store_tasks);
                    totalCompletedTasks = fpActions.Where(y => y.task_action_id == ActionID).Sum(x => x.completed_store_tasks);
                    totalOverDueTasks = fpActions.Where(y => y.task_action_id == ActionID).Sum(x => x.overdue_store_tasks);
                }
                else if (SelectedAction.store_id == -1 && store_id == -2)
                {
                    // With store_id -2 the sums keep only rows whose store is in the person's
                    // list. This branch and the next compute the same thing, so with -2 the first
                    // row's store_id makes no difference.
                    totalTasks = fpActions.Where(y => y.task_action_id == ActionID && multipleStoresFilter.Contains(y.store_id)).Sum(x => x.total_store_tasks);
                    totalCompletedTasks = fpActions.Where(y => y.task_action_id == ActionID && multipleStoresFilter.Contains(y.store_id)).Sum(x => x.completed_store_tasks);
                    totalOverDueTasks = fpActions.Where(y => y.task_action_id == ActionID && multipleStoresFilter.Contains(y.store_id)).Sum(x => x.overdue_store_tasks);
                }
                else if (SelectedAction.store_id != -1 && store_id == -2)
                {
                    totalTasks = fpActions.Where(y => y.task_action_id == ActionID && multipleStoresFilter.Contains(y.store_id)).Sum(x => x.total_store_tasks);
                    totalCompletedTasks = fpActions.Where(y => y.task_action_id == ActionID && multipleStoresFilter.Contains(y.store_id)).Sum(x => x.completed_store_tasks);
                    totalOverDueTasks = fpActions.Where(y => y.task_action_id == ActionID && multipleStoresFilter.Contains(y.store_id)).Sum(x => x.overdue_store_tasks);
                }
                else
                {
                    // Here store_id is neither -2 nor -1, so it names a single store, area or
                    // group.
                    if (SelectedAction.store_id != -1 && store_id != -2 && store_id != -1)
                    {
                        // Type 4 compares area_id and type 5 compares group_id with store_id, so
                        // in those modes store_id carries an area or group id. Type 3 and every
                        // other value compare the row's store_id.
                        switch (filter_store_selection_type)
                        {
                            case 3:
                                totalTasks = fpActions.Where(y => y.task_action_id == ActionID && y.store_id == store_id).Sum(x => x.total_store_tasks);
                                totalCompletedTasks = fpActions.Where(y => y.task_action_id == ActionID && y.store_id == store_id).Sum(x => x.completed_store_tasks);
                                totalOverDueTasks = fpActions.Where(y => y.task_action_id == ActionID && y.store_id == store_id).Sum(x => x.overdue_store_tasks);
                                break;
                            case 4:
                                totalTasks = fpActions.Where(y => y.task_action_id == ActionID && y.area_id == store_id).Sum(x => x.total_store_tasks);
                                totalCompletedTasks = fpActions.Where(y => y.task_action_id == ActionID && y.area_id == store_id).Sum(x => x.completed_store_tasks);
                                totalOverDueTasks = fpActions.Where(y => y.task_action_id == ActionID && y.area_id == store_id).Sum(x => x.overdue_store_tasks);
                                break;
                            case 5:
                                totalTasks = fpActions.Where(y => y.task_action_id == ActionID && y.group_id == store_id).Sum(x => x.total_store_tasks);
                                totalCompletedTasks = fpActions.Where(y => y.task_action_id == ActionID && y.group_id == store_id).Sum(x => x.completed_store_tasks);
                                totalOverDueTasks = fpActions.Where(y => y.task_action_id == ActionID && y.group_id == store_id).Sum(x => x.overdue_store_tasks);
                                break;
                            default:
                                totalTasks = fpActions.Where(y => y.task_action_id == ActionID && y.store_id == store_id).Sum(x => x.total_store_tasks);
                                totalCompletedTasks = fpActions.Where(y => y.task_action_id == ActionID && y.store_id == store_id).Sum(x => x.completed_store_tasks);
                                totalOverDueTasks = fpActions.Where(y => y.task_action_id == ActionID && y.store_id == store_id).Sum(x => x.overdue_store_tasks);
                                break;
                        }

                    }
                    else if (SelectedAction.store_id != -1 && store_id != -2 && store_id == -1)
                    {
                        // A store_id of -1 sums the action over all of its rows, the same as the
                        // first branch.
                        totalTasks = fpActions.Where(y => y.task_action_id == ActionID).Sum(x => x.total_store_tasks);
                        totalCompletedTasks = fpActions.Where(y => y.task_action_id == ActionID).Sum(x => x.completed_store_tasks);
                        totalOverDueTasks = fpActions.Where(y => y.task_action_id == ActionID).Sum(x => x.overdue_store_tasks);
                    }
                }

                // Both flags can be true together. For example, 10 tasks, 10 completed and 2
                // overdue sets both, and red wins below because overdue is tested first. An action
                // with 0 tasks counts as completed, since 0 equals 0.
                hasAnActionWithOverDue = totalOverDueTasks > 0;
                hasAnActionWithNoOverDue = totalTasks == totalCompletedTasks;

                string bar_title = string.Empty;
                string bar_color = string.Empty;

                // The title is the action title in all three cases; only the color differs: red
                // for any overdue task, else green when every task is completed, else blue.
                if (hasAnActionWithOverDue)
                {
                    bar_title = SelectedAction.action_title;
                    bar_color = "#e53935"; // RED
                }
                else if (hasAnActionWithNoOverDue)
                {
                    bar_title = SelectedAction.action_title;
                    bar_color = "#7cb342"; // GREEN
                }
                else
                {
                    bar_title = SelectedAction.action_title;
                    bar_color = "#0277BD"; // BLUE
                }

                // Filters on the enum's numeric value. 10 and unlisted values keep every action,
                // 20 keeps only blue ones and 30 keeps only red ones. 40 keeps any action whose
                // totals match, which includes one colored red because it also has overdue tasks.
                switch ((int)filter_action_status_target_type)
                {
                    case 10:
                        AddToGanttChart(ganttChartItems, match, SelectedAction, bar_title, bar_color);
                        break;
                    case 20:
                        if (!hasAnActionWithOverDue && !hasAnActionWithNoOverDue)
                        {
                            AddToGanttChart(ganttChartItems, match, SelectedAction, bar_title, bar_color);
                        }

                        break;
                    case 30:
                        if (hasAnActionWithOverDue)
                        {
                            AddToGanttChart(ganttChartItems, match, SelectedAction, bar_title, bar_color);
                        }

                        break;
                    case 40:
                        if (hasAnActionWithNoOverDue)
                        {
                            AddToGanttChart(ganttChartItems, match, SelectedAction, bar_title, bar_color);
                        }

                        break;
                    default:
                        AddToGanttChart(ganttChartItems, match, SelectedAction, bar_title, bar_color);
                        break;
                }
            }

            // Filtered-out actions never reach AddToGanttChart, so a department whose actions are
            // all filtered out gets no item.
            return ganttChartItems;
        }

        /// <summary>
        /// Adds one action as a bar. When match is null a new department item is created and
        /// appended to GanttChartItems. Otherwise match is expected to be that department's item
        /// already in the list, and only its series is changed.
        /// </summary>
        public void AddToGanttChart(List<GanttChartItem> GanttChartItems, GanttChartItem match, FlightPlanViewModel SelectedAction, string title_name, string bar_color)
        {
            if (match != null)
            {
                ItemSeriesDetails matchedSeries = null;

                // A nonzero base_schedule_action_id marks an iteration of a scheduled action.
                // Iterations sharing that base id are gathered under one parent series whose
                // task_action_id is the base id.
                if (SelectedAction.base_schedule_action_id != 0)
                {
                    // First looks for a parent: a group built earlier with task_action_id set to
                    // the base id, or the base action's own flat bar, which carries that same
                    // task_action_id.
                    matchedSeries = match.series.FirstOrDefault(x => x.task_action_id == SelectedAction.base_schedule_action_id);

                    if (matchedSeries != null && matchedSeries.sub_series != null)
                    {
                        // An existing group simply gets one more child. Children carry store id,
                        // dates, color and action id, but no name. Dates use the M/dd/yyyy pattern
                        // (month without leading zero, two-digit day, four-digit year), and .NET
                        // swaps the slash for the current culture's date separator.
                        matchedSeries.sub_series.Add(new ItemSeriesDetails()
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
                        // Reached when no series has the base id, or when one does but is a flat
                        // bar without sub_series. Remove runs before the null check;
                        // List<T>.Remove returns false instead of throwing when the item isn't
                        // found.
                        var parentSerie = matchedSeries;
                        match.series.Remove(matchedSeries);

                        if (parentSerie != null)
                        {
                            // The flat bar is replaced by a group named after the current action
                            // title. The group holds a copy of the old bar followed by the new
                            // one, and the copy drops the old bar's name, task_id, base id and
                            // iteration_number.
                            match.series.Add(new ItemSeriesDetails()
                            {
                                name = SelectedAction.action_title,
                                task_action_id = SelectedAction.base_schedule_action_id,
                                sub_series = new List<ItemSeriesDetails>()
                                    {
                                        new ItemSeriesDetails()    {
                                            id = parentSerie.id,
                                            start = parentSerie.start,
                                            end = parentSerie.end,
                                            task_action_id = parentSerie.task_action_id,
                                            color = parentSerie.color
                                        },
                                        new ItemSeriesDetails() {
                                            id = SelectedAction.store_id,
                                            start = SelectedAction.start_date.ToString("M/dd/yyyy"),
                                            end = SelectedAction.due_date.ToString("M/dd/yyyy"),
                                            task_action_id = SelectedAction.task_action_id,
                                            color = bar_color
                                        }
                                    }
                            });
                        }
                        else
                        {
                            // No series has the base id, so this looks for a flat bar of an
                            // earlier iteration, which records the shared base id in
                            // base_schedule_action_id. For example, action 11 (base 10) is added
                            // flat; action 12 (base 10) finds it here, and the two become a group
                            // with task_action_id 10; action 13 (base 10) then finds that group at
                            // the first lookup.
                            var parentSerie1 =   match.series.FirstOrDefault(x => x.base_schedule_action_id == SelectedAction.base_schedule_action_id);

                            if (parentSerie1 != null && parentSerie1.sub_series != null)
                            {
                                // The found series is already a group, so the new iteration
                                // becomes one more child.
                                parentSerie1.sub_series.Add(new ItemSeriesDetails()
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
                                // Same replacement as above: the earlier iteration's flat bar is
                                // removed, then re-added as the first child of a new group.
                                match.series.Remove(parentSerie1);

                                if (parentSerie1 != null)
                                {
                                    match.series.Add(new ItemSeriesDetails()
                                    {
                                        name = SelectedAction.action_title,
                                        task_action_id = SelectedAction.base_schedule_action_id,
                                        sub_series = new List<ItemSeriesDetails>()
                                    {
                                        new ItemSeriesDetails()    {
                                            id = parentSerie1.id,
                                            start = parentSerie1.start,
                                            end = parentSerie1.end,
                                            task_action_id = parentSerie1.task_action_id,
                                            color = parentSerie1.color
                                        },
                                        new ItemSeriesDetails() {
                                            id = SelectedAction.store_id,
                                            start = SelectedAction.start_date.ToString("M/dd/yyyy"),
                                            end = SelectedAction.due_date.ToString("M/dd/yyyy"),
                                            task_action_id = SelectedAction.task_action_id,
                                            color = bar_color
                                        }
                                    }
                                    });
                                }
                                else
                                {
                                    // This is the first iteration of its base in this department,
                                    // and no base bar exists yet. It is added flat and keeps
                                    // base_schedule_action_id, so that a later iteration can find
                                    // it at the lookup above.
                                    match.series.Add(new ItemSeriesDetails()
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
                    // A plain action is appended as a flat bar. A later iteration whose base id
                    // equals this bar's task_action_id will turn it into a group at the first
                    // lookup.
                    match.series.Add(new ItemSeriesDetails()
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
                // Named by department_description, so the lookup in
                // GroupGanttChartItemsByDepartment finds this item for later actions of the same
                // department.
                GanttChartItem newGItem = new GanttChartItem()
                {
                    name = SelectedAction.department_description,
                    series = new List<ItemSeriesDetails>()
                };

                // An iteration that opens a department starts a group at once, even with a single
                // child. In an existing department it would first be added as a flat bar instead.
                if (SelectedAction.base_schedule_action_id != 0)
                {
                    newGItem.series.Add(new ItemSeriesDetails()
                    {
                        name = SelectedAction.action_title,
                        task_action_id = SelectedAction.base_schedule_action_id,
                        sub_series = new List<ItemSeriesDetails>() {
                            new ItemSeriesDetails() {
                                id = SelectedAction.store_id,
                                start = SelectedAction.start_date.ToString("M/dd/yyyy"),
                                end = SelectedAction.due_date.ToString("M/dd/yyyy"),
                                color = bar_color,
                                task_action_id = SelectedAction.task_action_id
                            }
                        }
                    });
                }
                else
                {
                    newGItem.series.Add(new ItemSeriesDetails()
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

                // Appended only here, so departments appear in the order their first kept action
                // was met.
                GanttChartItems.Add(newGItem);
            }
        }
    }
}
