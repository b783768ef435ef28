/*
 * Saves tasks together with their child records, and moves tasks between status values by running
 * SQL updates directly on company_task. The two SaveDataDeepTransaction overloads write one task
 * or a list of tasks inside a single transaction. Each object's State decides whether it is
 * inserted or updated, and the child collections follow the task row. The status methods (start,
 * stop, completion, review, cancel, can or cannot be done) run one or more UPDATE statements, and
 * several then pass the task to a sub-task helper such as ChangeTaskCompletionNumberBySubTask. The
 * remaining methods read single columns or lists by task id, search people and roles for
 * targeting, and store task and pending materials. Most statements go through this repository's
 * own connection, which both save methods close when they finish. A few methods open a separate
 * SQLExecute connection from the shared connection info.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.Tasks;
using BTInfra.Data;
using BTInfra.Data.Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Data.SqlClient;
using SELMELIN.Data.Repositories.Interfaces;
using Binarytree.Data;
using Dapper;
using Binarytree.Data.Configuration;
using SELMELIN.POCOs.Notifications;
using System.Web;
using Npgsql;
using SELMELIN.Utilities;
using static SELMELIN.POCOs.Enums;
using Microsoft.AspNet.Identity.EntityFramework;
using SELMELIN.Data.Repositories.Classes;

namespace SELMELIN.Data.Repositories
{
    using Notification = SELMELIN.POCOs.Notifications.Notification;
    public partial class TaskRepository : DapperRepository<POCOs.Tasks.Task>, ITaskRepository
    {

        /// <summary>
        /// Saves one task and its eight child collections as a unit and returns the same object,
        /// whose children now carry the task's task_id. The task's State picks the path. NEW
        /// inserts everything and UPDATED updates the task, then inserts or updates each child by
        /// its own State. Any other State writes nothing, but the transaction still commits and the
        /// connection is still closed.
        /// </summary>
        public POCOs.Tasks.Task SaveDataDeepTransaction(POCOs.Tasks.Task taskToSave)
        {

            // The connection is opened here because the finally block below closes it at the end
            // of every call, so an earlier save always leaves it closed.
            this.EnsureOpenConnection();
            using (var transaction = this.context.conn.BeginTransaction())
            {
                try
                {
                    // On this path every child is inserted whatever its own State says, since the
                    // task has just been created.
                    if (taskToSave.State == State.NEW)
                    {
                        // The task row is written before any child so that taskToSave.task_id,
                        // which each child copies below, holds whatever value the Insert call
                        // leaves on the task.
                        this.Insert(taskToSave);

                        // A null collection is skipped. An empty one runs the loop zero times, so
                        // both cases write no child rows.
                        if (taskToSave.Comments != null)
                        {
                            foreach (POCOs.Tasks.TaskComment comment in taskToSave.Comments)
                            {
                                comment.task_id = taskToSave.task_id;
                                // The child's key is reset to 0 before the insert so that a key
                                // value carried in by the caller is not written. The same reset is
                                // done in every collection loop below.
                                comment.record_id = 0;
                                comments.Insert(comment);
                            }
                        }
                        if (taskToSave.Assignees != null)
                        {
                            foreach (POCOs.Tasks.TaskAssignee assignee in taskToSave.Assignees)
                            {
                                assignee.task_id = taskToSave.task_id;
                                assignee.record_id = 0;
                                assignees.Insert(assignee);
                            }
                        }

                        if (taskToSave.Followers != null)
                        {
                            foreach (POCOs.Tasks.TaskFollower follower in taskToSave.Followers)
                            {
                                follower.task_id = taskToSave.task_id;
                                follower.record_id = 0;
                                followers.Insert(follower);
                            }
                        }

                        if (taskToSave.Reviews != null)
                        {
                            foreach (POCOs.Tasks.TaskReview review in taskToSave.Reviews)
                            {
                                review.task_id = taskToSave.task_id;
                                // Reviews are keyed by review_id instead of record_id, so that is
                                // the field reset here. The UPDATED branch resets it the same way.
                                review.review_id = 0;
                                reviews.Insert(review);

                            }
                        }
                        if (taskToSave.Reviewers != null)
                        {
                            foreach (POCOs.Tasks.TaskReviewer reviewer in taskToSave.Reviewers)
                            {
                                reviewer.task_id = taskToSave.task_id;
                                reviewer.record_id = 0;
                                reviewers.Insert(reviewer);
                            }
                        }
                        // Histories come after reviewers on this path. The UPDATED branch writes
                        // them last, after eligible assignees.
                        if (taskToSave.Histories != null)
                        {
                            foreach (POCOs.Tasks.TaskHistory history in taskToSave.Histories)
                            {
                                history.task_id = taskToSave.task_id;
                                history.record_id = 0;
                                histories.Insert(history);
                            }
                        }
                        if (taskToSave.RequiredFeedBacks != null)
                        {
                            foreach (POCOs.Tasks.TaskRequiredFeedback requiredfeedback in taskToSave.RequiredFeedBacks)
                            {
                                requiredfeedback.task_id = taskToSave.task_id;
                                requiredfeedback.record_id = 0;
                                requiredfeedbacks.Insert(requiredfeedback);
                            }
                        }
                        // Eligible assignees are the last collection written for a new task and go
                        // through the elassigneed repository.
                        if (taskToSave.ElligibleAssignees != null)
                        {
                            foreach (POCOs.Tasks.TaskEligibleAssignee elassignee in taskToSave.ElligibleAssignees)
                            {
                                elassignee.task_id = taskToSave.task_id;
                                elassignee.record_id = 0;
                                elassigneed.Insert(elassignee);
                            }
                        }
                    }
                    else if (taskToSave.State == State.UPDATED)
                    {
                        // The task row is updated first, and then each child is sorted by its own
                        // State.
                        this.Update(taskToSave);
                        if (taskToSave.Comments != null)
                        {
                            foreach (POCOs.Tasks.TaskComment comment in taskToSave.Comments)
                            {
                                comment.task_id = taskToSave.task_id;
                                // A child whose State is neither NEW nor UPDATED still gets
                                // task_id set on the object, but nothing is written for it.
                                if (comment.State == State.NEW)
                                {
                                    comment.record_id = 0;
                                    comments.Insert(comment);
                                }
                                else if (comment.State == State.UPDATED)
                                {
                                    comments.Update(comment);
                                }
                            }
                        }
                        if (taskToSave.Assignees != null)
                        {
                            foreach (POCOs.Tasks.TaskAssignee assignee in taskToSave.Assignees)
                            {
                                assignee.task_id = taskToSave.task_id;
                                // A new child on an existing task gets the same key reset and
                                // insert as on the NEW path.
                                if (assignee.State == State.NEW)
                                {
                                    assignee.record_id = 0;
                                    assignees.Insert(assignee);
                                }
                                else if (assignee.State == State.UPDATED)
                                {
                                    assignees.Update(assignee);
                                }
                            }
                        }
                        if (taskToSave.Followers != null)
                        {

                            foreach (POCOs.Tasks.TaskFollower follower in taskToSave.Followers)
                            {
                                follower.task_id = taskToSave.task_id;
                                if (follower.State == State.NEW)
                                {
                                    follower.record_id = 0;
                                    followers.Insert(follower);
                                }
                                else if (follower.State == State.UPDATED)
                                {
                                    followers.Update(follower);
                                }
                            }
                        }
                        // On this path reviewers are written before reviews, the opposite of the
                        // NEW branch. Each collection goes through its own repository, so the
                        // order changes only the sequence of statements.
                        if (taskToSave.Reviewers != null)
                        {

                            foreach (POCOs.Tasks.TaskReviewer reviewer in taskToSave.Reviewers)
                            {
                                reviewer.task_id = taskToSave.task_id;
                                if (reviewer.State == State.NEW)
                                {
                                    reviewer.record_id = 0;
                                    reviewers.Insert(reviewer);
                                }
                                else if (reviewer.State == State.UPDATED)
                                {
                                    reviewers.Update(reviewer);
                                }
                            }
                        }
                        if (taskToSave.Reviews != null)
                        {

                            foreach (POCOs.Tasks.TaskReview review in taskToSave.Reviews)
                            {
                                review.task_id = taskToSave.task_id;
                                if (review.State == State.NEW)
                                {
                                    review.review_id = 0;
                                    reviews.Insert(review);
                                }
                                else if (review.State == State.UPDATED)
                                {
                                    reviews.Update(review);
                                }
                            }
                        }
                        if (taskToSave.RequiredFeedBacks != null)
                        {
                            foreach (POCOs.Tasks.TaskRequiredFeedback requiredfeedback in taskToSave.RequiredFeedBacks)
                            {
                                requiredfeedback.task_id = taskToSave.task_id;
                                if (requiredfeedback.State == State.NEW)
                                {
                                    requiredfeedback.record_id = 0;
                                    requiredfeedbacks.Insert(requiredfeedback);
                                }
                                else if (requiredfeedback.State == State.UPDATED)
                                {
                                    requiredfeedbacks.Update(requiredfeedback);
                                }
                            }
                        }
                        if (taskToSave.ElligibleAssignees != null)
                        {
                            foreach (POCOs.Tasks.TaskEligibleAssignee elassignee in taskToSave.ElligibleAssignees)
                            {
                                elassignee.task_id = taskToSave.task_id;
                                if (elassignee.State == State.NEW)
                                {
                                    elassignee.record_id = 0;
                                    elassigneed.Insert(elassignee);
                                }
                                else if (elassignee.State == State.UPDATED)
                                {
                                    elassigneed.Update(elassignee);

                                }
                            }
                        }
                        // Histories are handled last here, so every other child of an updated task
                        // is already written before any history row.
                        if (taskToSave.Histories != null)
                        {
                            foreach (POCOs.Tasks.TaskHistory history in taskToSave.Histories)
                            {
                                history.task_id = taskToSave.task_id;
                                if (history.State == State.NEW)
                                {
                                    history.record_id = 0;
                                    histories.Insert(history);
                                }
                                else if (history.State == State.UPDATED)
                                {
                                    histories.Update(history);
                                }
                            }
                        }
                    }
                    // Commit is reached only when every insert and update above returned without
                    // throwing.
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    // Any exception rolls the transaction back and is thrown again, so a failed
                    // save surfaces to the caller instead of returning the task.
                    transaction.Rollback();
                    throw ex;
                }
                finally
                {
                    // Runs on success and on failure alike, leaving this.context.conn closed for
                    // whichever repository call comes next.
                    this.context.conn.Close();
                }
            }
            // The returned object is the one passed in, so keys and task_id values set during the
            // save are visible on it and on its children.
            return taskToSave;
        }


        /// <summary>
        /// Batch form of the same save. Tasks are processed in list order inside one transaction,
        /// so a failure on any task rolls back the writes for the whole list. An empty list commits
        /// an empty transaction and is returned as is. A null list throws inside the try, which
        /// rolls back and rethrows.
        /// </summary>
        public List<POCOs.Tasks.Task> SaveDataDeepTransaction(List<POCOs.Tasks.Task> taskListToSave)
        {
            this.EnsureOpenConnection();
            using (var transaction = this.context.conn.BeginTransaction())
            {
                try
                {
                    // Each task keeps its own branch choice, so one list may mix NEW, UPDATED and
                    // unchanged tasks; unchanged ones are passed over.
                    foreach (POCOs.Tasks.Task taskToSave in taskListToSave)
                    {
                        if (taskToSave.State == State.NEW)
                        {
                            // As in the single-task overload, the children read task_id only after
                            // this insert has run.
                            this.Insert(taskToSave);

                            if (taskToSave.Comments != null)
                            {
                                foreach (POCOs.Tasks.TaskComment comment in taskToSave.Comments)
                                {
                                    comment.task_id = taskToSave.task_id;
                                    comment.record_id = 0;
                                    comments.Insert(comment);
                                }
                            }
                            if (taskToSave.Assignees != null)
                            {
                                foreach (POCOs.Tasks.TaskAssignee assignee in taskToSave.Assignees)
                                {
                                    assignee.task_id = taskToSave.task_id;
                                    assignee.record_id = 0;
                                    assignees.Insert(assignee);
                                }
                            }

                            if (taskToSave.Followers != null)
                            {
                                foreach (POCOs.Tasks.TaskFollower follower in taskToSave.Followers)
                                {
                                    follower.task_id = taskToSave.task_id;
                                    follower.record_id = 0;
                                    followers.Insert(follower);
                                }
                            }

                            if (taskToSave.Reviews != null)
                            {
                                foreach (POCOs.Tasks.TaskReview review in taskToSave.Reviews)
                                {
                                    review.task_id = taskToSave.task_id;
                                    review.review_id = 0;
                                    reviews.Insert(review);

                                }
                            }
                            if (taskToSave.Reviewers != null)
                            {
                                foreach (POCOs.Tasks.TaskReviewer reviewer in taskToSave.Reviewers)
                                {
                                    reviewer.task_id = taskToSave.task_id;
                                    reviewer.record_id = 0;
                                    reviewers.Insert(reviewer);
                                }
                            }
                            if (taskToSave.Histories != null)
                            {
                                foreach (POCOs.Tasks.TaskHistory history in taskToSave.Histories)
                                {
                                    history.task_id = taskToSave.task_id;
                                    history.record_id = 0;
                                    histories.Insert(history);
                                }
                            }
                            if (taskToSave.RequiredFeedBacks != null)
                            {
                                foreach (POCOs.Tasks.TaskRequiredFeedback requiredfeedback in taskToSave.RequiredFeedBacks)
                                {
                                    requiredfeedback.task_id = taskToSave.task_id;
                                    requiredfeedback.record_id = 0;
                                    requiredfeedbacks.Insert(requiredfeedback);
                                }
                            }
                            if (taskToSave.ElligibleAssignees != null)
                            {
                                foreach (POCOs.Tasks.TaskEligibleAssignee elassignee in taskToSave.ElligibleAssignees)
                                {
                                    elassignee.task_id = taskToSave.task_id;
                                    elassignee.record_id = 0;
                                    elassigneed.Insert(elassignee);
                                }
                            }
                        }
                        else if (taskToSave.State == State.UPDATED)
                        {
                            // The child handling below matches the single-task overload, including
                            // reviewers before reviews and histories last.
                            this.Update(taskToSave);
                            if (taskToSave.Comments != null)
                            {
                                foreach (POCOs.Tasks.TaskComment comment in taskToSave.Comments)
                                {
                                    comment.task_id = taskToSave.task_id;
                                    if (comment.State == State.NEW)
                                    {
                                        comment.record_id = 0;
                                        comments.Insert(comment);
                                    }
                                    else if (comment.State == State.UPDATED)
                                    {
                                        comments.Update(comment);
                                    }
                                }
                            }
                            if (taskToSave.Assignees != null)
                            {
                                foreach (POCOs.Tasks.TaskAssignee assignee in taskToSave.Assignees)
                                {
                                    assignee.task_id = taskToSave.task_id;
                                    if (assignee.State == State.NEW)
                                    {
                                        assignee.record_id = 0;
                                        assignees.Insert(assignee);
                                    }
                                    else if (assignee.State == State.UPDATED)
                                    {
                                        assignees.Update(assignee);
                                    }
                                }
                            }
                            if (taskToSave.Followers != null)
                            {

                                foreach (POCOs.Tasks.TaskFollower follower in taskToSave.Followers)
                                {
                                    follower.task_id = taskToSave.task_id;
                                    if (follower.State == State.NEW)
                                    {
                                        follower.record_id = 0;
                                        followers.Insert(follower);
                                    }
                                    else if (follower.State == State.UPDATED)
                                    {
                                        followers.Update(follower);
                                    }
                                }
                            }
                            if (taskToSave.Reviewers != null)
                            {

                                foreach (POCOs.Tasks.TaskReviewer reviewer in taskToSave.Reviewers)
                                {
                                    reviewer.task_id = taskToSave.task_id;
                                    if (reviewer.State == State.NEW)
                                    {
                                        reviewer.record_id = 0;
                                        reviewers.Insert(reviewer);
                                    }
                                    else if (reviewer.State == State.UPDATED)
                                    {
                                        reviewers.Update(reviewer);
                                    }
                                }
                            }
                            if (taskToSave.Reviews != null)
                            {

                                foreach (POCOs.Tasks.TaskReview review in taskToSave.Reviews)
                                {
                                    review.task_id = taskToSave.task_id;
                                    if (review.State == State.NEW)
                                    {
                                        review.review_id = 0;
                                        reviews.Insert(review);
                                    }
                                    else if (review.State == State.UPDATED)
                                    {
                                        reviews.Update(review);
                                    }
                                }
                            }
                            if (taskToSave.RequiredFeedBacks != null)
                            {
                                foreach (POCOs.Tasks.TaskRequiredFeedback requiredfeedback in taskToSave.RequiredFeedBacks)
                                {
                                    requiredfeedback.task_id = taskToSave.task_id;
                                    if (requiredfeedback.State == State.NEW)
                                    {
                                        requiredfeedback.record_id = 0;
                                        requiredfeedbacks.Insert(requiredfeedback);
                                    }
                                    else if (requiredfeedback.State == State.UPDATED)
                                    {
                                        requiredfeedbacks.Update(requiredfeedback);
                                    }
                                }
                            }
                            if (taskToSave.ElligibleAssignees != null)
                            {
                                foreach (POCOs.Tasks.TaskEligibleAssignee elassignee in taskToSave.ElligibleAssignees)
                                {
                                    elassignee.task_id = taskToSave.task_id;
                                    if (elassignee.State == State.NEW)
                                    {
                                        elassignee.record_id = 0;
                                        elassigneed.Insert(elassignee);
                                    }
                                    else if (elassignee.State == State.UPDATED)
                                    {
                                        elassigneed.Update(elassignee);

                                    }
                                }
                            }
                            if (taskToSave.Histories != null)
                            {
                                foreach (POCOs.Tasks.TaskHistory history in taskToSave.Histories)
                                {
                                    history.task_id = taskToSave.task_id;
                                    if (history.State == State.NEW)
                                    {
                                        history.record_id = 0;
                                        histories.Insert(history);
                                    }
                                    else if (history.State == State.UPDATED)
                                    {
                                        histories.Update(history);
                                    }
                                }
                            }
                        }
                    }
                    // One commit covers every task in the list; there is no partial commit per
                    // task.
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    // The original exception is thrown again after the rollback, so the caller
                    // sees why the batch failed.
                    throw ex;
                }
                finally
                {
                    // The connection ends closed here too, the same as in the single-task
                    // overload.
                    this.context.conn.Close();
                }
            }
            // The same list instance is returned, with each task and child carrying the keys set
            // during the save.
            return taskListToSave;
        }

        /// <summary>
        /// Builds a detail result from fixed values chosen by taskID, without querying the
        /// database. ID 1 yields one image material and one task. ID 2 yields a spreadsheet
        /// material and a task holding one subtask with task_id 3.
        /// </summary>
        public SearchTaskDetails GetTaskDetailDTO(int taskID, int companyID)
        {
            // Both lists are created before the switch, so an ID that matches no case returns two
            // empty lists rather than nulls.
            SearchTaskDetails taskDetailDTO = new SearchTaskDetails() { SupportMaterials = new List<POCOs.TaskActionSupportMaterialView>(), Tasks = new List<POCOs.Tasks.TaskDetailDTO>() };
            switch (taskID)
            {
                case 1:
                    taskDetailDTO.SupportMaterials.Add(new POCOs.TaskActionSupportMaterialView() { file_extension = ".jpg", file_name = "Example Store Entrance", record_id = 1});
                    taskDetailDTO.Tasks.Add(new POCOs.Tasks.TaskDetailDTO() { task_id = 1, title = "Clean up the Store", description = "<p style='color:green;'>Green text</p>" });
                    break;
                case 2:
                    taskDetailDTO.SupportMaterials.Add(new POCOs.TaskActionSupportMaterialView() { file_extension = ".xlsx", file_name = "ReportTemplateExcel", record_id = 2 });
                    // The subtask sits inside the Subtasks list of task 2 rather than in Tasks, so
                    // Tasks holds a single entry for either ID.
                    taskDetailDTO.Tasks.Add(new POCOs.Tasks.TaskDetailDTO() { task_id = 2, title = "Report Sales June 2017", description = "<p style='color:blue;'>Blue text</p>", Subtasks = new List<POCOs.Tasks.TaskDetailDTO>() { new POCOs.Tasks.TaskDetailDTO() { title = "Subtask 1", description = "<h1>Header</h1><br><hr><p style='background-color:grey;color:white;'>Format example</p>", task_id = 3 } } });
                    break;
            }
            return taskDetailDTO;
        }

        public List<POCOs.Tasks.TaskMaterial> GetAllSupportiveMaterialOfTask(int task_id)
        {
            // task_id is an int, so the concatenated filter can only ever contain a number. Every
            // column of every material row for that task is returned.
            var q = this.QueryContext<POCOs.Tasks.TaskMaterial>("SELECT * FROM company_task_material WHERE company_task_material.task_id = " + task_id + ";");
            return q.ToList();
        }

        public void CancelSendingTaskToGateKeeper(LoginInfo LoginUser, int task_id)
        {
            // Withdraws the task from the gatekeeper and puts it back to Assigned. The company
            // filter limits the change to the login user's company.
            string query = $"UPDATE company_task SET is_sent_to_gatekeeper = false, status = {(int)TaskStatus.Assigned}, last_user = {LoginUser.person_id}, last_update = utcnow() WHERE task_id = {task_id} AND company_id = {LoginUser.company};";
            // The status becomes Assigned whatever it was before, and last_user and last_update
            // record who made the change and when.
            this.ExecuteQuery(query);
        }

        /// <summary>
        /// Moves a task to InProgress and records the person. The branch is chosen from
        /// selectedTask's status and completion_number as the caller supplies them, since no row is
        /// read here.
        /// </summary>
        public void StartTask(int companyID, POCOs.Tasks.Task selectedTask, int personID)
        {
            // When a resolved or under-review task is restarted at 100%, completion drops to 90 so
            // it no longer counts as finished. In every other case only the status moves to
            // InProgress.
            if (selectedTask.status == (int)TaskStatus.Resolved || selectedTask.status == (int)TaskStatus.PendingReview)
                if (selectedTask.completion_number == 100)
                    this.ExecuteQuery("update company_task set status = " + (int)TaskStatus.InProgress + ", completion_number = 90, last_update = utcnow(), last_user = " + personID + " where company_id = " + companyID + " and task_id = " + selectedTask.task_id);
                else
                    this.ExecuteQuery("update company_task set status = " + (int)TaskStatus.InProgress + ", last_update = utcnow(), last_user = " + personID + " where company_id = " + companyID + " and task_id = " + selectedTask.task_id);
            else
                this.ExecuteQuery("update company_task set status = " + (int)TaskStatus.InProgress + ", last_update = utcnow(), last_user = " + personID + " where company_id = " + companyID + " and task_id = " + selectedTask.task_id);
            // Runs after the update in every branch, and receives the caller's object, whose
            // fields were not reloaded from the row.
            StartTaskStatusIfSubTasksAreStarted(selectedTask, personID, companyID);
        }

        /// <summary>
        /// Sets the completion value directly without considering review.
        /// </summary>
        public void UpdateTaskCompletionBack(int task_id, int completion_number, int personID, int companyID)
        {
            // Reaching 100 resolves the task and stamps completion_date. Any other value sets the
            // task back to InProgress without a completion date.
            if (completion_number == 100)
            {
                // SetTaskToOld runs before the resolving update, and only on the 100 path.
                SetTaskToOld(task_id);
                this.ExecuteQuery("update company_task set completion_date = utcnow(), completion_number = " + completion_number + ", status = " + (int)TaskStatus.Resolved + ", last_update = utcnow(), last_user = " + personID + "  where task_id = " + task_id + " and company_id = " + companyID);
            }
            else
                this.ExecuteQuery("update company_task set completion_number = " + completion_number + ", status = " + (int)TaskStatus.InProgress + ", last_update = utcnow(), last_user = " + personID + "  where task_id = " + task_id + " and company_id = " + companyID);
            // Called on both paths, after the row already holds its new completion value.
            ChangeTaskCompletionNumberBySubTask(task_id, personID, companyID);
        }

        /// <summary>
        /// Applies a completion value in two steps. The first update always stores the completion
        /// and possibly a new status. At exactly 100 a second update then chooses between
        /// PendingReview and Resolved.
        /// </summary>
        public void UpdateTaskCompletion(int task_id, int completion_number, bool RequiresReview, int personID, int companyID, bool IsIncrease, bool IsManager, bool IsUserReviewer)
        {
            // The stored row is loaded only to read its current status for the condition below.
            POCOs.Tasks.Task task = this.Find(task_id);
            string query = string.Empty;
            //If complete 90 and wasnt complete before, change state to Started, if was a manger or review and users has become 100%, there is no need for the states
            if ((!IsIncrease && completion_number == 90) || task.status == (int)TaskStatus.Assigned)
                query = "update company_task set completion_number = " + completion_number + ", status = " + (int)TaskStatus.InProgress + ", last_update = utcnow(), last_user = " + personID + " where task_id = " + task_id + " and company_id = " + companyID;
            else //just update the completion, we dont need to  change the status, a manager might be working on the same task as a user
                query = "update company_task set completion_number = " + completion_number + ", last_update = utcnow(), last_user = " + personID + " where task_id = " + task_id + " and company_id = " + companyID;

            // This update always runs, so at 100 the completion is already stored before the
            // status is decided below.
            this.ExecuteQuery(query);

            // At 100 the task goes to PendingReview only when review is required and the caller
            // is neither a manager nor a reviewer. Managers and reviewers resolve it directly.
            if (completion_number == 100)
            {
                // For example, a plain user on a task with RequiresReview true leaves it
                // PendingReview with no completion_date. The same call with IsManager true
                // resolves it and stamps the date.
                if (RequiresReview && !IsManager && !IsUserReviewer)
                    this.ExecuteQuery("update company_task set status = " + (int)TaskStatus.PendingReview + ", last_update = utcnow(), last_user = " + personID + "  where task_id = " + task_id + " and company_id = " + companyID);
                else
                {
                    this.ExecuteQuery("update company_task set completion_date = utcnow(), status = " + (int)TaskStatus.Resolved + ", last_update = utcnow(), last_user = " + personID + "  where task_id = " + task_id + " and company_id = " + companyID);
                    // Resolution is written first, then SetTaskToOld, then the sub-task resolution
                    // helper, all in that order.
                    SetTaskToOld(task_id);
                    ResolveTaskStatusIfSubTasksAreResolved(task_id, personID, companyID);
                }

            }
            else
            {
                // Below 100 only the completion helper runs; the resolution helper is never called
                // on this path.
                ChangeTaskCompletionNumberBySubTask(task_id, personID, companyID);
            }
        }

        public void StopTask(int task_id, int companyID, int personID)
        {
            // Stopping returns the task to Assigned, and the stop is then passed on to related
            // tasks.
            this.ExecuteQuery("update company_task set status = " + (int)TaskStatus.Assigned + ", last_update = utcnow(), last_user = " + personID + " where company_id = " + companyID + " and task_id = " + task_id);
            // The helper receives ids only and runs after the row is already Assigned.
            StopTaskIfAllSubtasksAreStopped(task_id, companyID, personID);
        }

        public void CannotBeDone(int task_id, int companyID, int personID)
        {
            // Only the status changes. completion_number and completion_date keep their values,
            // and no sub-task helper is called.
            this.ExecuteQuery("update company_task set status = " + (int)TaskStatus.NotDoable + ", last_update = utcnow(), last_user = " + personID + " where company_id = " + companyID + " and task_id = " + task_id);
        }
        /*Can be done will go back into Initial state*/
        public void CanBeDone(int task_id, int companyID, int personID)
        {
            // The row is loaded only to read is_sent_to_gatekeeper, which picks the update
            // statement below.
            POCOs.Tasks.Task task = this.Find(task_id);
            // Both branches return the task to Assigned. When it had been sent to the gatekeeper,
            // that flag is also cleared, so the task is no longer sent.
            if (!task.is_sent_to_gatekeeper)
            {
                this.ExecuteQuery($"update company_task set status = {(int)TaskStatus.Assigned}, last_update = utcnow(), last_user = {personID} where company_id = {companyID} and task_id = {task_id};");
            }
            else
            {
                this.ExecuteQuery($"update company_task set status = {(int)TaskStatus.Assigned}, last_update = utcnow(), last_user = {personID}, is_sent_to_gatekeeper = false where company_id = {companyID} and task_id = {task_id};");
            }
        }

        /// <summary>
        /// Marks a task as complete and awaiting review, then recalculates the parent's completion
        /// from all of its children.
        /// </summary>
        public void RequestReviewForTask(int task_id, int company_id, int personID)
        {
            // Dapper opens this.context.conn for the call when it is closed. When no row matches,
            // theTask is null and the method changes nothing.
            POCOs.Tasks.Task theTask = this.context.conn.Query<POCOs.Tasks.Task>($"SELECT * FROM company_task WHERE task_id = {task_id};").ToList().FirstOrDefault();

            if(theTask != null)
            {
                // Sets PendingReview and completion 100 whatever the earlier values were.
                this.ExecuteQuery("update company_task set status = " + (int)TaskStatus.PendingReview + ", completion_number = 100, last_update = utcnow(), last_user = " + personID + " where company_id = " + company_id + " and task_id = " + task_id);

                // A parent_task_id of 0 marks a top-level task, which has no parent to
                // recalculate.
                if (theTask.parent_task_id != 0)
                {
                    POCOs.Tasks.Task parentTask = this.context.conn.Query<POCOs.Tasks.Task>($"SELECT * FROM company_task WHERE task_id = {theTask.parent_task_id};").ToList().FirstOrDefault();
                    // The children are read after this task's update, so the task itself is
                    // counted at 100 in the average below.
                    List<POCOs.Tasks.Task> childTasks = this.context.conn.Query<POCOs.Tasks.Task>($"SELECT * FROM company_task WHERE parent_task_id = {theTask.parent_task_id};").ToList();

                    // The parent's completion is the integer average of its children's completion,
                    // and the parent becomes InProgress. For example, children at 100, 50 and 50 give
                    // 200 / 3 = 66, because the remainder is dropped.
                    this.ExecuteQuery("update company_task set status = " + (int)TaskStatus.InProgress + ", completion_number = " + (childTasks.Sum(t => t.completion_number) / childTasks.Count()) + ", last_update = utcnow(), last_user = " + personID + " where company_id = " + company_id + " and task_id = " + parentTask.task_id);
                }
            }
        }

        public POCOs.Tasks.Task CancelTask(int task_id, int companyID, int personID)
        {
            // Only the status changes; the other fields of the row keep their values.
            this.ExecuteQuery("update company_task set status = " + (int)TaskStatus.Cancelled + ", last_update = utcnow(), last_user = " + personID + " where company_id = " + companyID + " and task_id = " + task_id);
            // The row is reloaded after the update with the same task and company filter, so a
            // task outside the company gives null.
            return this.GetData("task_id=" + task_id + " and company_id=" + companyID).FirstOrDefault();
        }

        public void DeleteAssigneeInTask(POCOs.Tasks.TaskAssignee assignee)
        {
            // Only task_id is read from the argument, so every assignee row of that task is
            // deleted, not only this assignee's row.
            this.ExecuteQuery("delete from company_task_assignee where task_id = " + assignee.task_id);
        }

        public void updateTaskStatus(int companyID, int task_id, int personID)
        {
            // Resolves without any check: completion 100 and completion_date set to now. Unlike
            // UpdateTaskCompletion it calls neither SetTaskToOld nor a sub-task helper.
            this.ExecuteQuery("update company_task set completion_date = utcnow(), status = " + (int)TaskStatus.Resolved + ",completion_number = 100, last_update = utcnow(), last_user = " + personID + " where company_id = " + companyID + " and task_id = " + task_id);
        }

        /// <summary>
        /// Stores the platform name on the task and then on the task action header linked to it.
        /// </summary>
        public void updatePlatformOfTask(int companyID, int task_id, int personID, string platformname)
        {
            // Single quotes are doubled so the name can sit inside the single-quoted SQL literals
            // below; for example, O'Neil is written as O''Neil.
            platformname = platformname?.Replace("'", "''");
            this.ExecuteQuery("update company_task set platformname = '" + platformname + "' where company_id = " + companyID + " and task_id = " + task_id);
            int idForStep = 0;
            // This lookup uses a separate SQLExecute connection, which is disposed when the block
            // ends, rather than this.context.conn.
            using (SQLExecute execute = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
            {
                string query = string.Format(@"select task_action_header_id from company_task where task_id =" + task_id, companyID);
                // With no matching row FirstOrDefault yields 0, and the header update below then
                // targets task_action_id 0.
                idForStep = execute.Query<int>(query).FirstOrDefault();
            }
            // Must run after the lookup, because the header is found through the task's
            // task_action_header_id.
            this.ExecuteQuery("update task_action_header set platformname = '" + platformname + "' where task_action_id = " + idForStep);
        }

        public void updateFileUploadedStatus(int companyID, int task_id, int personID, bool fileUploaded = true)
        {
            // bool.ToString() gives True or False, which goes into the SQL as an unquoted boolean
            // keyword.
            this.ExecuteQuery("update company_task set file_uploaded = " + fileUploaded.ToString() + ", last_update = utcnow(), last_user = " + personID + " where company_id = " + companyID + " and task_id = " + task_id);
        }


        /// <summary>
        /// Finds people and roles of one company whose text contains the search term, returned as
        /// value and text pairs for choosing task targets.
        /// </summary>
        public List<POCOs.TaskBuildTargetDTO> SearchTaskUserTargets(string param, int companyID)
        {
            try
            {
                // A null term returns an empty list, while an error below returns null, so callers
                // must handle both.
                if (param == null)
                    return new List<POCOs.TaskBuildTargetDTO>();

                // Quotes are doubled before the term is placed inside the LIKE literals.
                param = param.Replace("'", "''");
                // The first SELECT matches company people by username or employee code and
                // prefixes their id with u_. The second matches company roles by description and
                // prefixes the id with r_, so the value tells the caller which kind was picked.
                // Both sides are lowercased, so "Ann" finds "ANNA". % and _ in the term act as
                // LIKE wildcards, and UNION drops duplicate rows.
                string query =
              $"select 'u_'||u.person_id as value, u.employee_code|| '-' || u.username as text FROM person u INNER JOIN company_people r ON u.person_id = r.person_id WHERE company_id = {companyID.ToString()} AND (lower(username) like '%{param.ToLower()}%' or lower(employee_code) like '%{param.ToLower()}%')\r\n                                              UNION\r\n                                              select 'r_'||role_id as value, description as text from company_role where company_id = {companyID.ToString()} AND lower(description) like '%{param.ToLower()}%'";

                using (SQLExecute execute = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // For example, person 42 with code E7 and username ann comes back as value
                    // u_42 and text E7-ann.
                    return execute.Query<POCOs.TaskBuildTargetDTO>(query);
                }
            }
            catch (Exception ex)
            {
                // The error is logged with the search term and not rethrown.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchTaskUserTargets", "Search Parameter: " + param);
                return null;
            }
        }

        /// <summary>
        /// Starts every task GetTaskByUser returns for this person and questionnaire; if none
        /// match, nothing is updated.
        /// </summary>
        public void StartQuestionnaireAsATask(int questionnaire_id, int person_id, int companyID)
        {
            foreach (POCOs.Tasks.Task questionnaireAsTask in GetTaskByUser(person_id, questionnaire_id))
            {
                // Unlike StartTask, completion is always set to 90 here, whatever the task's
                // previous status or value.
                this.ExecuteQuery("update company_task set status = " + (int)TaskStatus.InProgress + ", last_update = utcnow(), completion_number = 90, last_user = " + person_id + " where task_id = " + questionnaireAsTask.task_id + " and company_id = " + companyID);
                // Each task is passed to the helper right after its own update, before the next
                // task is started.
                StartTaskStatusIfSubTasksAreStarted(questionnaireAsTask, person_id, companyID);
            }
        }

        public void CompleteQuestionnaireAsATask(int questionnaire_id, int person_id, int companyID)
        {
            foreach (POCOs.Tasks.Task questionnaireAsTask in GetTaskByUser(person_id, questionnaire_id))
            {
                // SetTaskToOld runs only for tasks still flagged is_new, and before the resolving
                // update.
                if (questionnaireAsTask.is_new)
                    SetTaskToOld(questionnaireAsTask.task_id);
                // Resolves with completion 100 and completion_date now, the same as
                // updateTaskStatus but filtered by the loop's task.
                this.ExecuteQuery("update company_task set completion_date = utcnow(), status = " + (int)TaskStatus.Resolved + ",completion_number = 100, last_update = utcnow(), last_user = " + person_id + " where task_id = " + questionnaireAsTask.task_id + " and company_id = " + companyID);
                // Sub-task resolution runs for each task once that task's row is resolved.
                ResolveTaskStatusIfSubTasksAreResolved(questionnaireAsTask.task_id, person_id, companyID);
            }
        }

        public List<Notification> CheckIfNotificationWasSend(int task_id, int company_id, int assignee)
        {
            // Only notifications of type MyTasks_EmailTaskReminder count, matched on task, company
            // and target person together.
            string sql = $@"select * from company_user_notification where related_object_id = {task_id} and company_id = {company_id} and type = {(int)NotificationType.MyTasks_EmailTaskReminder} and target_id = {assignee}";
            List<Notification> notifications = new List<Notification>();
            using (SQLExecute execute = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
            {
                // An empty list means no reminder was recorded for this task and person.
                notifications = execute.Query<Notification>(sql).ToList();
            }
            return notifications;
        }

        public List<int> GetEligibleAssigneesFromTaskID(int task_id)
        {
            string query = $@"SELECT person_id FROM company_task_eligible_assignee WHERE task_id = {task_id};";
            // There is no ORDER BY, so the person ids come back in no fixed order, and an empty
            // list means none are recorded.
            return this.context.conn.Query<int>(query).ToList();
        }

        #region IntoSelmelinMethods

        /// <summary>
        /// Gets the questionnaire required to complete the task.
        /// </summary>
        /// <param name="taskID">ID of the task used</param>
        /// <param name="companyID">Company ID check for security reasons - data fetched should belong to the specified company</param>
        /// <returns> a questionnaireID of the task used</returns>
        public int GetQuestionnaireIDRequiredForTaskCompletion(int taskID, int companyID)
        {
            string query = $@"SELECT questionnaire_id FROM company_task WHERE task_id = {taskID} AND company_id={companyID};";
            
            // FirstOrDefault yields 0 when no row matches the task within this company.
            return QueryContext<int>(query).FirstOrDefault();
        }

        public int GetStoreIDByTaskID(int taskID, int companyID)
        {
            string query = $@"SELECT store_id FROM company_task WHERE task_id = {taskID} AND company_id={companyID};";

            // Returns 0 when the task is not found in the company.
            return QueryContext<int>(query).FirstOrDefault();
        }

        public int GetBackTaskIdByFrontTaskId(int taskID, int companyID)
        {
            string query = $@"SELECT task_template_id FROM company_task WHERE task_id = {taskID} AND company_id={companyID};";

            // Reads task_template_id for the task, with 0 when no row matches.
            return QueryContext<int>(query).FirstOrDefault();
        }

        public int GetQuestionnaireAnswerIDByTaskID(int taskID, int companyID)
        {
            // Only the newest revision counts: rows are sorted by revision_number descending and
            // LIMIT 1 keeps the first, so revisions 1, 2 and 3 yield the answer of revision 3.
            string query = $@"SELECT questionnaire_answer_id FROM questionnaire_answer
											WHERE answer_for_company_task_id = {taskID} AND company_id = {companyID}
											ORDER BY revision_number DESC LIMIT 1;";

            return QueryContext<int>(query).FirstOrDefault();
        }

        public void UpdateQuestionnaireAnswerPersonOnReassignment(int oldPersonID, int newPersonID, int taskID)
        {
            // Every revision of the task's answers owned by the old person moves to the new one,
            // and answers by other people keep their owner.
            string query = $@"UPDATE questionnaire_answer
											SET person_id = {newPersonID}
											WHERE person_id = {oldPersonID} AND answer_for_company_task_id = {taskID};";
            ExecuteQuery(query);
        }

        public TaskMaterial insertNewTaskMaterial(TaskMaterial taskMaterial)
        {
            // Returns whatever the materials repository's Insert returns for the new row.
            return materials.Insert(taskMaterial);
        }

        public List<TaskPendingMaterial> fetchPendingMaterials(string MaterialIDs)
        {
            // The id string is rebuilt by ToNumericIdList before it goes into the IN list, so only
            // parsed numbers reach the filter.
            return pendingMaterials.GetData($"record_id IN ({ToNumericIdList(MaterialIDs)})").ToList();
        }

        private static string ToNumericIdList(string ids)
        {
            // Splits on commas, trims and parses each part as a long in the invariant culture,
            // then joins them back. For example, " 12, 7,003" becomes "12,7,3" and "-5" stays
            // "-5". An empty part as in "1,,2", a non-number or a value beyond the long range
            // throws before any query runs. A null string throws on Split.
            return string.Join(",", ids.Split(',')
                .Select(s => long.Parse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)));
        }

        public TaskPendingMaterial insertPendingMaterial(TaskPendingMaterial pendingMaterial)
        {
            // Returns whatever the pending materials repository's Insert returns.
            return pendingMaterials.Insert(pendingMaterial);
        }

        public void deleteSelectedPendingMaterials(string MaterialIDs)
        {
            // The ids get the same normalisation as in fetchPendingMaterials, so one invalid id
            // throws before anything is deleted.
            pendingMaterials.DeletePendingTaskMaterials(ToNumericIdList(MaterialIDs));
        }
        #endregion
    }
}
