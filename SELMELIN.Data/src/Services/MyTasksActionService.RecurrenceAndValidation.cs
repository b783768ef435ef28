/*
 * Holds task-action service operations for store statistics, recurring-schedule extension, publish
 * validation and the flight-plan calendar search. The recurrence methods find the master action,
 * meaning the action itself when it has no base or else its base, read its cron trigger and the
 * latest start date among it and its generated copies, and create new dates only after that date.
 * CalculateReccurenceDates only previews the dates. ExtendActionRecurrence clones, saves and
 * publishes one draft per date and then stamps the master's last recurrence date.
 * ValidateTaskAction returns false instead of throwing. The calendar search retries with a window
 * taken from the store's latest action when the default window finds nothing.
 */
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using System;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Repositories;
using System.Linq;
using BTInfra.Data;
using SELMELIN.POCOs.Tasks;
using Binarytree.Data;
using System.Threading;
using System.Web;
using System.Security.Principal;
using SELMELIN.Data.Services;
using System.Data;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Linq.Dynamic;
using System.ComponentModel.DataAnnotations;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services
{
    public partial class MyTasksActionService
    {
        /// <summary>
        /// Returns up to three percentages in the order not doable, done, overdue, taken from the
        /// first statistics row for this action and store. Each ratio is rounded to two decimals
        /// before it is scaled, so 1 not doable out of 3 gives 0.333, then 0.33, then about 33.
        /// </summary>
        public List<double> getStoreStatsForSendingEmails(TaskAction task, int store_id) {
            var companyTasksStatistics = new List<CompanyTasksStatistics> { };
            companyTasksStatistics = GetStoreStats(task.task_action_id, store_id);
            var results = new List<double>{};
            try
            {
                results.Add(Math.Round((double)companyTasksStatistics[0].notdoable_tasks / companyTasksStatistics[0].sum_tasks, 2) * 100);
                results.Add(Math.Round((double)companyTasksStatistics[0].done_tasks / companyTasksStatistics[0].sum_tasks, 2) * 100);
                results.Add(Math.Round((double)companyTasksStatistics[0].overdue_tasks / companyTasksStatistics[0].sum_tasks, 2) * 100);
            }
            catch (DivideByZeroException ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Daemon", "Task Action has no tasks");
            }
            return results;
        }

        /// <summary>
        /// Passes only the action id on, so the percentage covers the whole action rather than one
        /// store.
        /// </summary>
        public double getNotDoableTasksPercentForSendingEmails(TaskAction task) {
            return GetNotDoableTasksPercentage(task.task_action_id);
        }

        /// <summary>
        /// Delegates to the repository with both ids unchanged.
        /// </summary>
        public TaskActionOverviewExtendRecHelper GetExtendRecHelperData(int taskActionID, int companyID)
        {
            return taskBuildRepo.GetExtendRecHelperData(taskActionID, companyID);
        }
               
        /// <summary>
        /// Previews the extra occurrence dates that extending to newEndReccDate would add, without
        /// writing anything. It returns null when the master, its cron trigger or any start date is
        /// missing.
        /// </summary>
        public List<TAOERRecalcHelperPublishInfo> CalculateReccurenceDates(int actionID, DateTime newEndReccDate) { 
            try
            {
                var output = new List<TAOERRecalcHelperPublishInfo>();
                // Resolves the master id: actionID itself when its base_schedule_action_id is 0,
                // otherwise the action that actionID points to as its base.
                var query = $@"SELECT task_action_id
											FROM task_action_header
											WHERE (task_action_id={actionID} AND base_schedule_action_id=0) OR task_action_id=(SELECT base_schedule_action_id FROM task_action_header WHERE task_action_id={actionID})";
                var taskActID = taskBuildRepo.QueryContext<int>(query).FirstOrDefault();

                var masterTaskAction = GetTaskAction(taskActID, true);
                // Takes the schedule of either actionID or its base, keeping the highest
                // recurrence_schedule value when both rows match.
                query = $@"SELECT cron_trigger FROM company_cron_schedule WHERE schedule_id=(
												SELECT recurrence_schedule
												FROM task_action_header
												WHERE task_action_id = {actionID} OR  task_action_id = (SELECT base_schedule_action_id FROM task_action_header WHERE task_action_id = {actionID})
												ORDER BY 1 DESC LIMIT 1);";
                string cron = taskBuildRepo.QueryContext<string>(query).FirstOrDefault();

                // The latest start among the master and all its generated copies marks where
                // existing occurrences end.
                query = $@"SELECT max(start_date)
                                        FROM task_action_header WHERE task_action_id = {taskActID} OR
                                        base_schedule_action_id = {taskActID};";
                var latestStartDate = taskBuildRepo.QueryContext<DateTime>(query).FirstOrDefault();

                // A default DateTime means the max query found no start date.
                if (masterTaskAction == null || string.IsNullOrEmpty(cron) || latestStartDate == default(DateTime))
                {
                    return null;
                }

                // Each generated entry carries an iteration number as Key and a start, due and
                // publish date as Value. Only starts strictly after the latest existing start are
                // kept, so occurrences that already exist are not offered again.
                foreach (var newReccurenceDate in CronDateFunction.GetDateTimesFromCronExpression(cron, masterTaskAction.start_date.Value, masterTaskAction.due_date.Value, newEndReccDate, masterTaskAction.date_iteration_type).Where(p => p.Value.Item1 > latestStartDate))
                {
                    // Only the start and due dates go into the preview; the publish date is
                    // dropped.
                    output.Add(new TAOERRecalcHelperPublishInfo(newReccurenceDate.Value.Item1, newReccurenceDate.Value.Item2));
                }

                return output;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksActionService:CalculateReccurenceDates");
                // The error is logged and then rethrown, so callers see the exception and not a
                // null result.
                throw ex;
            }
        }

        /// <summary>
        /// Creates and publishes one new action for each cron date after the latest existing
        /// occurrence, up to endRecurrenceDate. It returns false only when the master, cron or
        /// start date is missing, and true after the master's last_recurrence_date is updated.
        /// </summary>
        public bool ExtendActionRecurrence(int taskActionID, DateTime endRecurrenceDate, int personID, int companyID,string excluded_stores, string includeCustomRolesForAllRoles, bool NotifyUsersOnPublish = true)
        {
            bool result;
            try
            {
                // Resolves the master id the same way as CalculateReccurenceDates, so both methods
                // produce the same date list for the same input.
                var query = $@"SELECT task_action_id
											FROM task_action_header
											WHERE (task_action_id={taskActionID} AND base_schedule_action_id=0) OR task_action_id=(SELECT base_schedule_action_id FROM task_action_header WHERE task_action_id={taskActionID})";
                var taskActID = taskBuildRepo.QueryContext<int>(query).FirstOrDefault();

                var masterTaskAction = GetTaskAction(taskActID, true);
                query = $@"SELECT cron_trigger FROM company_cron_schedule WHERE schedule_id=(
												SELECT recurrence_schedule
												FROM task_action_header
												WHERE task_action_id = {taskActionID} OR  task_action_id = (SELECT base_schedule_action_id FROM task_action_header WHERE task_action_id = {taskActionID})
												ORDER BY 1 DESC LIMIT 1);";
                string cron = taskBuildRepo.QueryContext<string>(query).FirstOrDefault();

                query = $@"SELECT max(start_date)
                                        FROM task_action_header WHERE task_action_id = {taskActID} OR
                                        base_schedule_action_id = {taskActID};";
                var latestCurrentStartDate = taskBuildRepo.QueryContext<DateTime>(query).FirstOrDefault();

                // Nothing is created or updated on this path, and last_recurrence_date stays as it
                // was.
                if (masterTaskAction == null || string.IsNullOrEmpty(cron) || latestCurrentStartDate == default(DateTime))
                {
                    return false;
                }

                foreach (var newReccurenceDate in CronDateFunction.GetDateTimesFromCronExpression(cron, masterTaskAction.start_date.Value, masterTaskAction.due_date.Value, endRecurrenceDate, masterTaskAction.date_iteration_type).Where(p => p.Value.Item1 > latestCurrentStartDate))
                {
                    //Copy data
                    var newTaskAction = Utilities.ObjectCloner.Clone(masterTaskAction);

                    //Reset some properties
                    newTaskAction.task_distribution_date = null;
                    // A zero id makes the clone a new action when it is saved, instead of
                    // overwriting the master.
                    newTaskAction.task_action_id = 0;
                    // Copies are plain drafts and not recurring themselves, so they do not start
                    // schedules of their own.
                    newTaskAction.is_recurring = false;
                    newTaskAction.recurrence_schedule = 0;
                    newTaskAction.status = (int)Enums.TaskActionStatus.Draft;
                    newTaskAction.iteration_number = newReccurenceDate.Key;
                    // Links the copy to the master. This link is what the latest-start query uses
                    // to find existing occurrences on the next extension.
                    newTaskAction.base_schedule_action_id = masterTaskAction.task_action_id;
                    foreach (var task in newTaskAction.Tasks)
                    {
                        // Task dates keep their offset from the action's dates. Visible and start
                        // dates are measured from the action start, due dates from the action due.
                        // For example, a master starting 1 March with a task starting 3 March
                        // gives a task start of 3 April for a 1 April occurrence.
                        task.visible_from = newReccurenceDate.Value.Item1.Add(task.visible_from.Value - newTaskAction.start_date.Value);
                        task.start_date = newReccurenceDate.Value.Item1.Add(task.start_date.Value - newTaskAction.start_date.Value);
                        task.due_date = newReccurenceDate.Value.Item2.Add(task.due_date.Value - newTaskAction.due_date.Value);

                        foreach (var subtask in task.subtasks)
                        {
                            subtask.visible_from = newReccurenceDate.Value.Item1.Add(subtask.visible_from.Value - newTaskAction.start_date.Value);
                            subtask.start_date = newReccurenceDate.Value.Item1.Add(subtask.start_date.Value - newTaskAction.start_date.Value);
                            subtask.due_date = newReccurenceDate.Value.Item2.Add(subtask.due_date.Value - newTaskAction.due_date.Value);
                        }
                    }
                    // The action's own dates must be overwritten only after the task loop, because
                    // the offsets above are measured from the cloned master dates still held here.
                    newTaskAction.start_date = newReccurenceDate.Value.Item1;
                    newTaskAction.due_date = newReccurenceDate.Value.Item2;
                    newTaskAction.planned_publish_date = newReccurenceDate.Value.Item3;


                    // The saved action returned here, not the clone, is what gets published.
                    newTaskAction = SaveTaskAction(newTaskAction, personID, companyID, includeCustomRolesForAllRoles);
                 
                    Thread.Sleep(300);
            
                    // Publishes each copy straight away with the caller's store exclusions and
                    // notification choice, so copies do not stay as drafts.
                    newTaskAction = PublishTaskAction(newTaskAction, personID, companyID,excluded_stores,false,false,"", NotifyUsersOnPublish);
                }

                // Only the date part of endRecurrenceDate is stored, on the master row and not on
                // the copies.
                query = $@"UPDATE task_action_header
								SET last_recurrence_date= to_date('{endRecurrenceDate.ToString("yyyy-MM-dd")}','YYYY-MM-DD')
								WHERE task_action_id={taskActID};";
                taskBuildRepo.ExecuteQuery(query);
                result = true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksActionService:ExtendActionRecurrence");
                throw ex;
            }
            return result;
        }

        #region Validations
        /// <summary>
        /// Returns false on the first rule that fails. For Draft-type checks only the title is
        /// required; every other rule applies only when valType is Publish.
        /// </summary>
        public bool ValidateTaskAction(TaskAction data, ValidationType valType)
        {
            try
            {

                if (string.IsNullOrWhiteSpace(data.title))
                {
                    return false;
                }

                // If the validation is done for Publish
                if (valType == ValidationType.Publish)
                {
                    // Priority, department and category must each be set to a non-zero value.
                    if (new[] { data.priority, data.department, data.category }.Any(x => x == 0))
                    {
                        return false;
                    }

                    // The action must have both dates, start no earlier than today, and start
                    // strictly before due.
                    if (data.start_date == null || data.due_date == null || data.start_date <= DateTime.MinValue || data.due_date <= DateTime.MinValue || data.start_date.Value.Date < DateTime.Now.Date
                        || data.start_date >= data.due_date)
                    {
                        return false;
                    }

                    // Compared by date only, the action's span must cover every task and subtask.
                    // If there are no tasks, Min throws and the catch returns false.
                    if (data.start_date.Value.Date > data.Tasks.Min(x => x.start_date.Value.Date))
                        return false;
                    // The subtask checks run only when some task has subtasks, because Min and Max
                    // over an empty sequence would throw.
                    if (data.Tasks.Any(x => x.subtasks.Count > 0) && data.start_date.Value.Date > data.Tasks.SelectMany(x => x.subtasks.Select(y => y.start_date.Value.Date)).Min())
                        return false;

                    if (data.due_date.Value.Date < data.Tasks.Max(x => x.due_date.Value.Date))
                        return false;
                    if (data.Tasks.Any(x => x.subtasks.Count > 0) && data.due_date.Value.Date < data.Tasks.SelectMany(x => x.subtasks.Select(y => y.due_date.Value.Date)).Max())
                        return false;

                    // Each task and subtask needs all three dates, a visible date no earlier than
                    // today, a start no earlier than visible, and a due strictly after start.
                    if (data.Tasks.Any(x => (x.visible_from == null || x.start_date == null || x.due_date == null || (x.visible_from.Value.Date < DateTime.Now.Date) || (x.start_date < x.visible_from) || (x.due_date <= x.start_date) ||
                        (x.subtasks.Any(y => (y.visible_from == null || y.start_date == null || y.due_date == null || (y.visible_from.Value.Date < DateTime.Now.Date) || (y.start_date < y.visible_from) || (y.due_date <= y.start_date)))))))
                    {
                        return false;
                    }

                    // At least one target is always needed. Reassigners are needed only if some
                    // task allows reassignment, and reviewers only if some task requires review.
                    if (data.Targets.Count() == 0 || ((data.Tasks.Any(x => x.allow_reassignment) && data.ReAssigners.Count() == 0) || data.Tasks.Any(x => x.requires_review) && data.Reviewers.Count() == 0))
                    {
                        return false;
                    }

                    // Each task and subtask needs a title, a non-zero estimated time and a
                    // completion type other than NONE. File uploads also need allowed file types,
                    // and questionnaire or wayfinding-upload types need a completion object id.
                    if (data.Tasks.Any(x => !(!string.IsNullOrWhiteSpace(x.title) && x.estimated_time != 0 && x.completion_type != (int)Enums.CompletionType.NONE &&
                        (x.completion_type != (int)Enums.CompletionType.FileUpload || x.allowed_file_types.Count() != 0) && (x.completion_type != (int)Enums.CompletionType.QuestionnaireSubmission || x.completion_object_id != 0) &&
                        (x.completion_type != (int)Enums.CompletionType.FILE_UPLOAD_WAYFINDING || x.completion_object_id != 0)) ||
                    x.subtasks.Any(y => !(!string.IsNullOrWhiteSpace(y.title) && y.estimated_time != 0 && y.completion_type != (int)Enums.CompletionType.NONE &&
                (y.completion_type != (int)Enums.CompletionType.FileUpload || y.allowed_file_types.Count() != 0) && (y.completion_type != (int)Enums.CompletionType.QuestionnaireSubmission || y.completion_object_id != 0) &&
                        (y.completion_type != (int)Enums.CompletionType.FILE_UPLOAD_WAYFINDING || y.completion_object_id != 0)))
                ))
                    {
                        return false;
                    }
                    if (data.SelectedTreeNodes.Count == 0)
                    {
                        return false;
                    }
                    
                    // If any of the tasks has a questionnaire, none of the selected roles may have permission to disable questionnaires.
                    if (data.Tasks.Any(x => x.completion_type == (int)Enums.CompletionType.QuestionnaireSubmission || x.subtasks.Any(y => y.completion_type == (int)Enums.CompletionType.QuestionnaireSubmission)))
                    {
                        // Roles are looked up for the logged-in user's company, not for any
                        // company carried by data.
                        listManager lstMangr = new listManager(db);
                        var RoleQuestDisablePermArray = lstMangr.GetRolesWithQuestionnaireDisablePermission(CurrentProfile.LoginUser.company);
                        // Nodes marked deleted are ignored, so removing such a role from the
                        // selection lets validation pass. This branch returns directly, so it is
                        // the last Publish check.
                        if (data.SelectedTreeNodes.Any(x => RoleQuestDisablePermArray.Select(r => r.id).Contains(x.role_id) && x.State != BTInfra.Data.State.Deleted))
                            return false;
                        else
                            return true;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing date read through .Value, is logged with the
                // action id and validation type, and is reported as a failed validation.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksActionService:ValidateTaskAction", "taskActionID: " + data.task_action_id + " |ValidationType: " + valType.ToString());
                return false;
            }
        }
        #endregion

        #region MyTasks_Calendar_New

        /// <summary>
        /// Builds the default calendar request and runs the paged search. When the search finds no
        /// Gantt items, it retries with a window based on the store's latest action. The ref
        /// parameters return the window that was actually used.
        /// </summary>
        public FlightPlanModel SearchFlightPlanActions(int companyID, int storeID, int personID, bool ManageAreaTasks, ref string filter_start_date, ref string filter_end_date)
        {
            PagingQuery request = new PagingQuery();
            request.filter = new List<FilterNode>();
            FlightPlanModel flgPlanModel = null;

            DateTime defaultCalStartDate, defaultCalEndDate;

            // The window runs from 31 days before today to 36 days after it, and both ends are
            // pulled back by today's weekday number, with Sunday as 0. On a Wednesday that gives
            // 34 days back and 33 days ahead.
            defaultCalStartDate = DateTime.Today.AddDays(-31).AddDays(-(int)DateTime.Today.DayOfWeek);
            defaultCalEndDate = DateTime.Today.AddDays(31 + 5).AddDays(-(int)DateTime.Today.DayOfWeek);

            // The start is sent as a plain date and the end as a round-trip timestamp, and the out
            // values below use the same two formats.
            request.filter.Add(new FilterNode(defaultCalStartDate.ToString("yyyy-MM-dd"), "start_date", "equals", ""));
            request.filter.Add(new FilterNode(defaultCalEndDate.ToString("o"), "due_date", "equals", ""));
            // In area mode the store filter becomes "-2" with an "in" operator; otherwise it
            // matches the single store id.
            request.filter.Add(new FilterNode(ManageAreaTasks == true ? "-2" : storeID.ToString(), "store_id", ManageAreaTasks == true ? "in" : "equals", ""));
            request.filter.Add(new FilterNode("2", "group_by", "equals", ""));
            request.pageIndex = "1";
            request.pageSize = "10";

            flgPlanModel = SearchFlightPlanActions(request, companyID, storeID, personID, ManageAreaTasks);

            if (flgPlanModel.GanttChart.ganntChartItems.Count == 0)
            {
                // If no such model exists, the empty first result and the default window are kept.
                var model = GetFlightPlanViewModelWithLatestStartDate(storeID, companyID);
                if (model != null)
                {
                    // The retry window starts at the latest action's start, which may fall outside
                    // the default range. The end is only ever widened, never shortened.
                    defaultCalStartDate = model.start_date;
                    if (model.due_date > defaultCalEndDate)
                        defaultCalEndDate = model.due_date;

                    // Only the filters are rebuilt; the page index and page size from the first
                    // request still apply.
                    request.filter = new List<FilterNode>();
                    request.filter.Add(new FilterNode(defaultCalStartDate.ToString("yyyy-MM-dd"), "start_date", "equals", ""));
                    request.filter.Add(new FilterNode(defaultCalEndDate.ToString("o"), "due_date", "equals", ""));
                    request.filter.Add(new FilterNode(ManageAreaTasks == true ? "-2" : storeID.ToString(), "store_id", ManageAreaTasks == true ? "in" : "equals", ""));
                    request.filter.Add(new FilterNode("2", "group_by", "equals", ""));

                    flgPlanModel = SearchFlightPlanActions(request, companyID, storeID, personID, ManageAreaTasks);
                }
            }

            // Reports whichever window produced the returned model, so the caller's calendar
            // matches the data.
            filter_start_date = defaultCalStartDate.ToString("yyyy-MM-dd");
            filter_end_date = defaultCalEndDate.ToString("o");

            return flgPlanModel;
        }
        #endregion
    }
}
