/*
 * Stores task action headers in task_action_header and manages their child rows (tasks and
 * subtasks with roles, allowed file types and reminders, targets, selected tree nodes, watchers,
 * reviewers, re-assigners and support materials) through child repositories built in the
 * constructors. GetDataDeep loads a header and then fills each child list. SaveDataDeepTransaction
 * walks the same graph by each object's State after beginning a transaction on the context
 * connection. GetRequestedTemplate copies chosen parts of one action into another by reading them,
 * rewriting their keys and saving them through SaveDataDeepTransaction. The remaining methods run
 * hand-built SQL through the base QueryContext and ExecuteQuery helpers for lookups, exports,
 * reports, date shifts and logging.
 */
using System.Collections.Generic;
using BTInfra.Data.Dapper;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs;
using System.Linq;
using BTInfra.Data;
using System.Data;
using System;
using Dapper;
using System.Text.RegularExpressions;
using System.Text;
using System.Globalization;
using static SELMELIN.POCOs.Enums;
using C1.C1Excel;
using SELMELIN.Utilities;
using SELMELIN.Data.Entity;

namespace SELMELIN.Data.Repositories
{
    /// <summary>
    /// Repository for TaskAction headers. The overridden SQL properties below supply the base
    /// DapperRepository with its statements, and the public child repository fields handle the
    /// related tables.
    /// </summary>
    public class TaskActionRepository : DapperRepository<TaskAction>, ITaskActionRepository
    {
        #region dependencies
        /// <summary>
        /// Child repositories are public, so callers can reach the related tables directly.
        /// taskActionTaskRepo also exposes the role, allowed file type and reminder repositories
        /// that SaveDataDeepTransaction uses for per-task rows.
        /// </summary>
        public TaskActionTaskRepository taskActionTaskRepo;
        public TaskActionTaskRoleRepository taskActionTaskRoleRepo;
        public TaskActionSupportMaterialRepository taskActionSupportMaterialRepo;
        public TaskActionTargetRepository taskActionTargetRepositoryRepo;
        public TaskActionSelectedTargetNodeRepository selectedTargetsNodeRepo;
        public TaskActionWatcherRepository watchersRepo;
        public TaskActionReviewerRepository reviewersRepo;
        public TaskActionReAssignerRepository reassignerRepo;
        /// <summary>
        /// Entity Framework context that is passed to PersonManager in
        /// GetPersonsFromCompanyRolesGroupedWithRoles. Only the two constructors that take an
        /// ApplicationDbContext set it; with the connection-string-only constructor it stays null.
        /// </summary>
        private ApplicationDbContext db { get; set; }
        #endregion

        #region constructors
        /// <summary>
        /// Builds every child repository from the same connection string and provider. The task
        /// repository is keyed on task_id and all the others on record_id, and each key column has
        /// to match its child table.
        /// </summary>
        public TaskActionRepository(
            string connstr,
            string providerName,
            string keyColumn,
            ApplicationDbContext dbCtx)
            : base(connstr, providerName, keyColumn)
        {
            taskActionTaskRepo = new TaskActionTaskRepository(connstr, providerName, "task_id");
            taskActionTaskRoleRepo = new TaskActionTaskRoleRepository(connstr, providerName, "record_id");
            taskActionSupportMaterialRepo = new TaskActionSupportMaterialRepository(connstr, providerName, "record_id");
            taskActionTargetRepositoryRepo = new TaskActionTargetRepository(connstr, providerName, "record_id");
            selectedTargetsNodeRepo = new TaskActionSelectedTargetNodeRepository(connstr, providerName, "record_id");
            watchersRepo = new TaskActionWatcherRepository(connstr, providerName, "record_id");
            reviewersRepo = new TaskActionReviewerRepository(connstr, providerName, "record_id");
            reassignerRepo = new TaskActionReAssignerRepository(connstr, providerName, "record_id");
            db = dbCtx;
        }
        /// <summary>
        /// Same wiring as the connection-string constructor, except that every child repository
        /// receives this same DapperContext instance.
        /// </summary>
        public TaskActionRepository(
            DapperContext ctx,
            string keyColumn,
            ApplicationDbContext dbCtx)
            : base(ctx, keyColumn)
        {
            taskActionTaskRepo = new TaskActionTaskRepository(ctx, "task_id");
            taskActionTaskRoleRepo = new TaskActionTaskRoleRepository(ctx, "record_id");
            taskActionSupportMaterialRepo = new TaskActionSupportMaterialRepository(ctx, "record_id");
            taskActionTargetRepositoryRepo = new TaskActionTargetRepository(ctx, "record_id");
            selectedTargetsNodeRepo = new TaskActionSelectedTargetNodeRepository(ctx, "record_id");
            watchersRepo = new TaskActionWatcherRepository(ctx, "record_id");
            reviewersRepo = new TaskActionReviewerRepository(ctx, "record_id");
            reassignerRepo = new TaskActionReAssignerRepository(ctx, "record_id");
            db = dbCtx;
        }

        /// <summary>
        /// Connection-string constructor without an ApplicationDbContext. Because db is never
        /// assigned here, GetPersonsFromCompanyRolesGroupedWithRoles hands null to PersonManager
        /// when the repository is built this way.
        /// </summary>
        public TaskActionRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
            taskActionTaskRepo = new TaskActionTaskRepository(connstr, providerName, "task_id");
            taskActionTaskRoleRepo = new TaskActionTaskRoleRepository(connstr, providerName, "record_id");
            taskActionSupportMaterialRepo = new TaskActionSupportMaterialRepository(connstr, providerName, "record_id");
            taskActionTargetRepositoryRepo = new TaskActionTargetRepository(connstr, providerName, "record_id");
            selectedTargetsNodeRepo = new TaskActionSelectedTargetNodeRepository(connstr, providerName, "record_id");
            watchersRepo = new TaskActionWatcherRepository(connstr, providerName, "record_id");
            reviewersRepo = new TaskActionReviewerRepository(connstr, providerName, "record_id");
            reassignerRepo = new TaskActionReAssignerRepository(connstr, providerName, "record_id");

        }
        #endregion

        #region custom sql queries
        /// <summary>
        /// select sql
        /// </summary>
        public override string selectSql
        {
            get
            {
                // Column list used for header reads. The {where} and {orderby} tokens stay in the
                // text as placeholders, which is why the GetData calls in this class pass bare
                // conditions such as "status = 3" without a WHERE keyword.
                return @"SELECT task_action_id, title, description, priority, department, category,
							status, start_date, due_date, finalize_date, smart_attach_materials, is_recurring,
							recurrence_schedule, review_tasks_completion, create_date, create_user,
							last_update, last_user, company_id, show_in_flight_plan, task_distribution_date,
                            last_recurrence_date, base_schedule_action_id, iteration_number, planned_publish_date, date_iteration_type, reward_id
						FROM task_action_header {where} {orderby}";
            }
        }
        /// <summary>
        /// count sql
        /// </summary>
        public override string countSql
        {
            get
            {
                // Counts the rows with exactly one task_action_id, so any positive result means
                // that header exists.
                return @" SELECT count(task_action_id) FROM task_action_header WHERE task_action_id = :task_action_id ";

            }
        }

        /// <summary>
        /// insert sql
        /// </summary>
        public override string insertSql
        {
            get
            {
                // create_date and last_update come from now() in the database rather than from the
                // object. RETURNING hands back the stored row, including the generated
                // task_action_id, which SaveDataDeepTransaction copies into every child after the
                // header Insert.
                return @"   INSERT INTO task_action_header( title, description, priority, department, category, status, start_date, due_date, finalize_date, smart_attach_materials, is_recurring, recurrence_schedule, last_recurrence_date, review_tasks_completion, create_date, create_user, last_update, last_user, company_id,show_in_flight_plan, task_distribution_date, base_schedule_action_id, iteration_number, planned_publish_date, date_iteration_type, reward_id)
                            VALUES (:title,:description,:priority,:department,:category,:status,:start_date,:due_date,:finalize_date,:smart_attach_materials,:is_recurring,:recurrence_schedule,:last_recurrence_date,:review_tasks_completion,now(),:create_user,now(),:last_user,:company_id,:show_in_flight_plan, :task_distribution_date, :base_schedule_action_id, :iteration_number, :planned_publish_date, :date_iteration_type, :reward_id)
                            RETURNING task_action_id,title, description, priority, department, category, status, start_date, due_date, finalize_date, smart_attach_materials, is_recurring, recurrence_schedule, last_recurrence_date, review_tasks_completion, create_date, create_user, last_update, last_user, company_id,show_in_flight_plan, task_distribution_date, base_schedule_action_id, iteration_number, planned_publish_date, date_iteration_type, reward_id
                             ";
            }
        }
        /// <summary>
        /// update sql
        /// </summary>
        public override string updateSql
        {
            get
            {
                // create_date and create_user are not in the SET list, so updates keep the
                // original creation audit values. last_update is always reset with now(), whatever
                // the object holds.
                return @"UPDATE task_action_header
							SET title=:title,
								description=:description,
								priority=:priority,
								department=:department,
								category=:category,
								status=:status,
								start_date=:start_date,
								due_date=:due_date,
                                finalize_date=:finalize_date,
								smart_attach_materials=:smart_attach_materials,
								is_recurring=:is_recurring,
								recurrence_schedule=:recurrence_schedule,
                                last_recurrence_date =:last_recurrence_date,
								review_tasks_completion=:review_tasks_completion,
								last_update=now(),
								last_user=:last_user,
								company_id=:company_id,
								show_in_flight_plan=:show_in_flight_plan,
                                task_distribution_date=:task_distribution_date,
                                base_schedule_action_id=:base_schedule_action_id,
                                iteration_number=:iteration_number,
                                planned_publish_date=:planned_publish_date,
                                date_iteration_type=:date_iteration_type,
                                reward_id=:reward_id
							WHERE task_action_id = :task_action_id
							RETURNING task_action_id,title, description, priority, department, category, status, start_date, due_date, finalize_date, smart_attach_materials, is_recurring, recurrence_schedule, last_recurrence_date, review_tasks_completion, create_date, create_user, last_update, last_user, company_id,show_in_flight_plan,task_distribution_date,date_iteration_type";
            }
        }
        /// <summary>
        /// delete sql
        /// </summary>
        public override string deleteSql
        {
            get
            {
                // Hard delete of the header row. DeleteTaskAction further down instead sets
                // is_deleted and keeps the row.
                return @"
                    DELETE FROM task_action_header WHERE task_action_id = :task_action_id
                ";
            }
        }
        #endregion

        #region custom methods
        /// <summary>
        /// Get List of UserIDs Associated with TaskAction
        /// </summary>
        /// <param name="action_id"></param>
        /// <returns></returns>
        public List<int> GetNotitifiedUsersByActionID(int action_id)
        {
            // The same id fills every {0} slot. UNION removes duplicates both across and within
            // the three sources, so a person who requested approval and also watches the action is
            // returned once.
            string sql = String.Format("SELECT person_id FROM task_action_request_approval WHERE task_action_id = {0} UNION SELECT approval_user FROM task_action_approval WHERE task_action_id = {0} UNION SELECT person_id FROM task_action_watcher WHERE task_action_id = {0};", action_id);
            return QueryContext<int>(sql).ToList();
        }

        /// <summary>
        /// Copies parts of action template.ActionID into action template.CurrentActionID, and each
        /// flag selects one part. Copied child rows get the new action id and record_id 0 so they
        /// are written as new rows. The graph is saved with SaveDataDeepTransaction, and support
        /// materials are copied afterwards because they need the saved header id.
        /// </summary>
        public TaskAction GetRequestedTemplate(ActionTemplateInput template, LoginInfo LoginUser)
        {
            TaskAction taskAction = new TaskAction();
            if (template.ActionInfoFlag)
            {
                // With ActionInfoFlag the whole source header is reused, including its title and
                // dates, and only its id and status change. Every child list is reset, so nothing
                // from the source is carried over except what the later flags add.
                taskAction = Find(template.ActionID);
                taskAction.task_action_id = template.CurrentActionID;
                taskAction.status = (int)TaskActionStatus.Draft;
                taskAction.Tasks = new List<TaskActionTask>();
                taskAction.Targets = new List<TaskActionTarget>();
                taskAction.SelectedTreeNodes = new List<TaskActionSelectedTargetNode>();
                taskAction.Watchers = new List<TaskActionWatcher>();
                taskAction.Reviewers = new List<TaskActionReviewer>();
                taskAction.ReAssigners = new List<TaskActionReAssigner>();
                taskAction.SupportMaterial = new List<TaskActionSupportMaterialView>();
                // Targets are copied only in this branch, so they depend on ActionInfoFlag and not
                // on AssignmentFlag.
                taskAction.Targets = taskActionTargetRepositoryRepo.GetData("task_action_id = " + template.ActionID).ToList();
                taskAction.Targets.ForEach(x => { x.task_action_id = template.CurrentActionID; x.record_id = 0; });
            }
            else
            {
                // Without ActionInfoFlag, only the source id and title are read, to build a
                // placeholder title. For source id 42 titled Weekly check the result is "New
                // Template of 00000042 - Weekly check", because D8 pads the id to eight digits.
                TaskAction taskActionTemp = Find(template.ActionID);
                taskAction.task_action_id = template.CurrentActionID;
                taskAction.title = string.Format("New Template of {0} - {1}", taskActionTemp.task_action_id.ToString("D8"), taskActionTemp.title);
                taskAction.description = string.Empty;
                taskAction.status = (int)TaskActionStatus.Draft;
                taskAction.Tasks = new List<TaskActionTask>();
                taskAction.Targets = new List<TaskActionTarget>();
                taskAction.SelectedTreeNodes = new List<TaskActionSelectedTargetNode>();
                taskAction.Watchers = new List<TaskActionWatcher>();
                taskAction.Reviewers = new List<TaskActionReviewer>();
                taskAction.ReAssigners = new List<TaskActionReAssigner>();
                taskAction.SupportMaterial = new List<TaskActionSupportMaterialView>();
            }
            if (template.TaskInfoFlag)
            {
                taskAction.Tasks = taskActionTaskRepo.GetByTaskActionID(template.ActionID, LoginUser.company);
                // Copied tasks and subtasks get distinct negative temporary ids, counting down
                // from -1 in visiting order. This lets each subtask's parent_task_id point at its
                // parent's temporary id rather than at the source task. A task with two subtasks
                // followed by another task yields -1 for the first task, -2 and -3 for its
                // subtasks (parent -1), and -4 for the next task.
                int tempTaskID = -1;
                foreach (var task in taskAction.Tasks)
                {
                    task.completion_object_id = 0;
                    task.task_action_id = template.CurrentActionID;
                    task.task_id = tempTaskID;
                    tempTaskID--;
                    foreach (var subtask in task.subtasks)
                    {
                        subtask.completion_object_id = 0;
                        subtask.task_action_id = template.CurrentActionID;
                        subtask.parent_task_id = task.task_id;
                        subtask.task_id = tempTaskID;
                        tempTaskID--;
                    }
                }
            }
            if (template.AssignmentFlag)
            {
                // Selected tree nodes depend on AssignmentFlag, and record_id 0 makes them new
                // rows for the new action.
                taskAction.SelectedTreeNodes = selectedTargetsNodeRepo.GetData("task_action_id = " + template.ActionID).ToList();
                taskAction.SelectedTreeNodes.ForEach(x => { x.task_action_id = template.CurrentActionID; x.record_id = 0; });
            }
            if (template.AdvancedFlag)
            {
                // AdvancedFlag copies watchers, reviewers and re-assigners. Each one is re-pointed
                // at the new action and has its record_id cleared.
                taskAction.Watchers = watchersRepo.GetData("task_action_id = " + template.ActionID).ToList();
                taskAction.Watchers.ForEach(x => { x.task_action_id = template.CurrentActionID; x.record_id = 0; });
                taskAction.Reviewers = reviewersRepo.GetData("task_action_id= " + template.ActionID).ToList();
                taskAction.Reviewers.ForEach(x => { x.task_action_id = template.CurrentActionID; x.record_id = 0; });
                taskAction.ReAssigners = reassignerRepo.GetData("task_action_id= " + template.ActionID).ToList();
                taskAction.ReAssigners.ForEach(x => { x.task_action_id = template.CurrentActionID; x.record_id = 0; });
            }
            // Sets the header's State and audit fields from its id and the logged-in user before
            // saving. SaveDataDeepTransaction branches on that State, so this call decides whether
            // the header is inserted or updated.
            taskAction.setHeaderStateAccordingToHeaderID(LoginUser.person_id);
            taskAction.setAuditFields(LoginUser.person_id, LoginUser.company);
            // keepDbConnectionOpen is false, so the connection is closed after the save. The
            // returned object carries the saved header's task_action_id, which the material copy
            // below uses.
            taskAction = SaveDataDeepTransaction(taskAction, false, taskAction.company_id);

            if (template.MaterialFlag)
            {
                taskAction.SupportMaterial = new List<TaskActionSupportMaterialView>();
                TaskActionSupportMaterial temp = new TaskActionSupportMaterial();
                // Support materials are matched on task_action_header_id rather than
                // task_action_id. Each one is inserted on its own, outside the save transaction,
                // with the new header id and record_id 0. The returned list holds views built from
                // the inserted rows.
                List<TaskActionSupportMaterial> supportMaterials = taskActionSupportMaterialRepo.GetData(string.Format("task_action_header_id = {0}", template.ActionID)).ToList();
                foreach (TaskActionSupportMaterial material in supportMaterials)
                {
                    material.task_action_header_id = taskAction.task_action_id;
                    material.record_id = 0;
                    temp = taskActionSupportMaterialRepo.Insert(material);
                    taskAction.SupportMaterial.Add(new TaskActionSupportMaterialView(temp));
                }
            }
            if (template.AdvancedFlag)
            {
                // Re-assigners are read back from the database for the new action, so the returned
                // list holds the stored rows instead of the in-memory copies with record_id 0.
                taskAction.ReAssigners = reassignerRepo.GetData("task_action_id= " + taskAction.task_action_id).ToList();
            }
            return taskAction;
        }

        /// <summary>
        /// Returns null when Find finds no header. Otherwise each child list is filled by its own
        /// query: tasks are loaded with the header's company_id, and support materials through the
        /// view-shaped DTO method.
        /// </summary>
        public TaskAction GetDataDeep(int taskActionID)
        {
            TaskAction taskAction = Find(taskActionID);
            if (taskAction == null)
                return taskAction;
            taskAction.Tasks = taskActionTaskRepo.GetByTaskActionID(taskActionID, taskAction.company_id);
            taskAction.SupportMaterial = taskActionSupportMaterialRepo.GetViewDataForTaskBuildDTO(taskAction.task_action_id).ToList();
            taskAction.Targets = taskActionTargetRepositoryRepo.GetData("task_action_id = " + taskActionID).ToList();
            taskAction.SelectedTreeNodes = selectedTargetsNodeRepo.GetData("task_action_id = " + taskActionID).ToList();
            taskAction.Watchers = watchersRepo.GetData("task_action_id = " + taskActionID).ToList();
            taskAction.Reviewers = reviewersRepo.GetData("task_action_id= " + taskActionID).ToList();
            taskAction.ReAssigners = reassignerRepo.GetData("task_action_id= " + taskActionID).ToList();
            return taskAction;
        }

        /// <summary>
        /// Does anything only when the header's State is Deleted. It deletes the header row first
        /// and then each task and target in the lists; watchers, reviewers, re-assigners, tree
        /// nodes and materials are not touched here. In any other State the call does nothing.
        /// </summary>
        public void DeleteDataDeepTransaction(TaskAction taskBuildToSave)
        {
            if (taskBuildToSave.State == State.Deleted)
            {
                Delete(taskBuildToSave);
                foreach (var item in taskBuildToSave.Tasks)
                {
                    taskActionTaskRepo.Delete(item);
                }
                foreach (var item in taskBuildToSave.Targets)
                {
                    taskActionTargetRepositoryRepo.Delete(item);
                }
            }
        }
        /// <summary>
        /// Writes a TaskAction graph according to each object's State. An Added header is inserted,
        /// and its Added tasks, targets, nodes, watchers, reviewers and re-assigners are then
        /// inserted under the new id. A Modified header is updated, and each child item is
        /// inserted, updated or deleted by its own State. A header in any other State commits
        /// without writing. Deleted children are removed from the in-memory lists, so the returned
        /// object matches what was stored.
        /// </summary>
        public TaskAction SaveDataDeepTransaction(TaskAction taskBuildToSave, bool keepDbConnectionOpen = false, int company_id = 0)
        {
            // The transaction is begun on context.conn, so that connection has to be open first.
            EnsureOpenConnection();
            // The using block disposes the transaction whether it was committed or rolled back
            // before the rethrow.
            using (IDbTransaction transaction = context.conn.BeginTransaction())
            {
                try
                {
                    if (taskBuildToSave.State == State.Added)
                    {
                        // The header is inserted before any child because every child copies
                        // taskBuildToSave.task_action_id, which must hold the new header's id by
                        // then.
                        Insert(taskBuildToSave);
                        foreach (var tbt in taskBuildToSave.Tasks)
                        {
                            // A task with subtasks has its estimated_time replaced by the sum of
                            // its subtasks' times; for example, subtasks of 15 and 30 give 45. A
                            // task without subtasks keeps its own value. The sum is taken before
                            // the insert, so the stored row holds it.
                            if (tbt.subtasks != null && tbt.subtasks.Count > 0)
                            {
                                tbt.estimated_time = tbt.subtasks.Sum(t => t.estimated_time);
                            }
                            if (tbt.State == State.Added)
                            {
                                tbt.task_action_id = taskBuildToSave.task_action_id;
                                // task_id is zeroed before the insert so that a temporary id, such
                                // as the negative ids from GetRequestedTemplate, is not written.
                                // The roles, file types, reminders and subtasks below then read
                                // tbt.task_id as their parent key.
                                tbt.task_id = 0;
                                taskActionTaskRepo.Insert(tbt);

                                if (tbt.Roles != null && tbt.Roles.Count > 0)
                                {
                                    tbt.Roles.ForEach(role =>
                                    {
                                        // Each role is tied to the just-written task and action,
                                        // then inserted, updated or deleted by its own State;
                                        // roles in any other State are left alone. Deleted roles
                                        // stay in the list, while deleted file types and reminders
                                        // are removed.
                                        role.task_action_task_id = tbt.task_id;
                                        role.task_action_id = tbt.task_action_id;
                                        switch (role.State)
                                        {
                                            case State.Added:
                                                taskActionTaskRepo.taskPvrRolesRepo.Insert(role);
                                                break;
                                            case State.Modified:
                                                taskActionTaskRepo.taskPvrRolesRepo.Update(role);
                                                break;
                                            case State.Deleted:
                                                taskActionTaskRepo.taskPvrRolesRepo.Delete(role);
                                                break;
                                        }
                                    });
                                }
                                if (tbt.allowed_file_types != null && tbt.allowed_file_types.Count > 0)
                                {
                                    tbt.allowed_file_types.ForEach(ft =>
                                    {
                                        // Allowed file types are keyed only by the task id. After
                                        // the per-item writes, Deleted entries are removed from
                                        // the list so the returned task no longer shows them.
                                        ft.task_action_task_id = tbt.task_id;
                                        switch (ft.State)
                                        {
                                            case State.Added:
                                                taskActionTaskRepo.taskAllowedFilesRepo.Insert(ft);
                                                break;
                                            case State.Modified:
                                                taskActionTaskRepo.taskAllowedFilesRepo.Update(ft);
                                                break;
                                            case State.Deleted:
                                                taskActionTaskRepo.taskAllowedFilesRepo.Delete(ft);
                                                break;
                                        }
                                    });
                                    //Remove Deleted Items from List
                                    tbt.allowed_file_types.RemoveAll(ft => ft.State == State.Deleted);
                                }
                                if (tbt.Reminders != null && tbt.Reminders.Count > 0)
                                {
                                    tbt.Reminders.ForEach(ft =>
                                    {
                                        // A reminder that already carries a task id and an action
                                        // id above zero is forced to Added. This way reminders
                                        // copied from another task are inserted for this one
                                        // instead of being skipped or updated in place.
                                        if (ft.task_action_task_id > 0 && ft.task_action_id > 0)
                                            ft.State = State.Added;
                                        ft.task_action_task_id = tbt.task_id;
                                        ft.task_action_id = tbt.task_action_id;
                                        // Reminder rules: an Added reminder is inserted only when
                                        // is_selected. A Modified reminder with a stored record_id
                                        // is deleted when deselected and updated when selected,
                                        // and is skipped when record_id is 0. A Deleted reminder
                                        // is deleted only when is_selected.
                                        switch (ft.State)
                                        {
                                            case State.Added:
                                                if (ft.is_selected)
                                                    taskActionTaskRepo.taskReminderRepo.InsertTaskActionTaskReminder(ft);
                                                break;
                                            case State.Modified:
                                                if (!ft.is_selected && ft.record_id != 0)
                                                {
                                                    taskActionTaskRepo.taskReminderRepo.DeleteTaskActionTaskReminder(ft);
                                                }
                                                else if (ft.is_selected && ft.record_id != 0)
                                                {
                                                    taskActionTaskRepo.taskReminderRepo.UpdateTaskActionTaskReminder(ft);
                                                }
                                                break;
                                            case State.Deleted:
                                                if (ft.is_selected)
                                                    taskActionTaskRepo.taskReminderRepo.DeleteTaskActionTaskReminder(ft);
                                                break;
                                        }
                                    });
                                    //Remove Deleted Items from List
                                    tbt.Reminders.RemoveAll(ft => ft.State == State.Deleted);
                                }
                                if (tbt.subtasks != null && tbt.subtasks.Count > 0)
                                {
                                    tbt.subtasks.ForEach(t =>
                                    {
                                        // Only Added subtasks are inserted, using the parent's new
                                        // task_id, the action id and the company_id argument.
                                        // Their file types and reminders are processed whatever
                                        // the subtask's State, keyed by t.task_id.
                                        if (t.State == State.Added)
                                        {
                                            t.parent_task_id = tbt.task_id;
                                            t.task_action_id = tbt.task_action_id;
                                            t.task_id = 0;
                                            t.company_id = company_id;
                                            taskActionTaskRepo.Insert(t);
                                        }
                                        if (t.allowed_file_types != null && t.allowed_file_types.Count > 0)
                                        {
                                            t.allowed_file_types.ForEach(ft =>
                                            {
                                                ft.task_action_task_id = t.task_id;
                                                switch (ft.State)
                                                {
                                                    case State.Added:
                                                        taskActionTaskRepo.taskAllowedFilesRepo.Insert(ft);
                                                        break;
                                                    case State.Modified:
                                                        taskActionTaskRepo.taskAllowedFilesRepo.Update(ft);
                                                        break;
                                                    case State.Deleted:
                                                        taskActionTaskRepo.taskAllowedFilesRepo.Delete(ft);
                                                        break;
                                                }
                                            });
                                            //Remove Deleted Items from List
                                            t.allowed_file_types.RemoveAll(ft => ft.State == State.Deleted);
                                        }
                                        if (t.Reminders != null && t.Reminders.Count > 0)
                                        {
                                            t.Reminders.ForEach(str =>
                                            {
                                                // Subtask reminders follow the same per-State rules
                                                // as the task reminders above, keyed by the
                                                // subtask's id and action.
                                                str.task_action_task_id = t.task_id;
                                                str.task_action_id = t.task_action_id;
                                                switch (str.State)
                                                {
                                                    case State.Added:
                                                        if (str.is_selected)
                                                            taskActionTaskRepo.taskReminderRepo.InsertTaskActionTaskReminder(str);
                                                        break;
                                                    case State.Modified:
                                                        if (!str.is_selected && str.record_id != 0)
                                                        {
                                                            taskActionTaskRepo.taskReminderRepo.DeleteTaskActionTaskReminder(str);
                                                        }
                                                        else if (str.is_selected && str.record_id != 0)
                                                        {
                                                            taskActionTaskRepo.taskReminderRepo.UpdateTaskActionTaskReminder(str);
                                                        }
                                                        break;
                                                    case State.Deleted:
                                                        if (str.is_selected)
                                                            taskActionTaskRepo.taskReminderRepo.DeleteTaskActionTaskReminder(str);
                                                        break;
                                                }
                                            });
                                            //Remove Deleted Items from List
                                            t.Reminders.RemoveAll(str => str.State == State.Deleted);
                                        }
                                    });
                                }
                            }
                        }
                        // For a new header, targets, selected nodes, watchers, reviewers and
                        // re-assigners are inserted only when their own State is Added, each with
                        // the header id and record_id 0. Items in other states are skipped.
                        foreach (var tbt in taskBuildToSave.Targets)
                        {
                            if (tbt.State == State.Added)
                            {
                                tbt.task_action_id = taskBuildToSave.task_action_id;
                                tbt.record_id = 0;
                                taskActionTargetRepositoryRepo.Insert(tbt);
                            }
                        }
                        foreach (var tbt in taskBuildToSave.SelectedTreeNodes)
                        {
                            if (tbt.State == State.Added)
                            {
                                tbt.task_action_id = taskBuildToSave.task_action_id;
                                tbt.record_id = 0;
                                selectedTargetsNodeRepo.Insert(tbt);
                            }
                        }
                        foreach (var w in taskBuildToSave.Watchers)
                        {
                            if (w.State == State.Added)
                            {
                                w.task_action_id = taskBuildToSave.task_action_id;
                                w.record_id = 0;
                                // The watcher's description is set aside and written back after
                                // Insert, so the caller still sees the text it put on the object
                                // after the repository call.
                                String description = w.description;
                                watchersRepo.Insert(w);
                                if (w != null)
                                {
                                    w.description = description;
                                }
                            }
                        }

                        foreach (var r in taskBuildToSave.Reviewers)
                        {
                            if (r.State == State.Added)
                            {
                                r.task_action_id = taskBuildToSave.task_action_id;
                                r.record_id = 0;
                                reviewersRepo.Insert(r);
                            }
                        }
                        foreach (var r in taskBuildToSave.ReAssigners)
                        {
                            if (r.State == State.Added)
                            {
                                r.task_action_id = taskBuildToSave.task_action_id;
                                r.record_id = 0;
                                reassignerRepo.Insert(r);
                            }
                        }
                    }
                    else if (taskBuildToSave.State == State.Modified)
                    {
                        // For a modified header, the header row is updated first. Every task is
                        // then handled by its State, and the task's child lists are walked
                        // afterwards whatever that State is.
                        Update(taskBuildToSave);
                        foreach (var tbt in taskBuildToSave.Tasks)
                        {
                            if (tbt.subtasks != null && tbt.subtasks.Count > 0)
                            {
                                tbt.estimated_time = tbt.subtasks.Sum(t => t.estimated_time);
                            }
                            // Every task, including new ones, is pointed at this header before the
                            // switch. A task in a State not listed gets no write of its own, but
                            // its roles, file types, reminders and subtasks are still processed.
                            tbt.task_action_id = taskBuildToSave.task_action_id;
                            switch (tbt.State)
                            {
                                case State.Added:
                                    taskActionTaskRepo.Insert(tbt);
                                    break;
                                case State.Modified:
                                    taskActionTaskRepo.Update(tbt);
                                    break;
                                case State.Deleted:
                                    taskActionTaskRepo.Delete(tbt);
                                    break;
                            }
                            if (tbt.Roles != null && tbt.Roles.Count > 0)
                            {
                                tbt.Roles.ForEach(role =>
                                {
                                    role.task_action_task_id = tbt.task_id;
                                    role.task_action_id = tbt.task_action_id;
                                    switch (role.State)
                                    {
                                        case State.Added:
                                            taskActionTaskRepo.taskPvrRolesRepo.Insert(role);
                                            break;
                                        case State.Modified:
                                            taskActionTaskRepo.taskPvrRolesRepo.Update(role);
                                            break;
                                        case State.Deleted:
                                            taskActionTaskRepo.taskPvrRolesRepo.Delete(role);
                                            break;
                                    }
                                });
                            }
                            if (tbt.allowed_file_types != null && tbt.allowed_file_types.Count > 0)
                            {
                                tbt.allowed_file_types.ForEach(ft =>
                                {
                                    ft.task_action_task_id = tbt.task_id;
                                    switch (ft.State)
                                    {
                                        case State.Added:
                                            taskActionTaskRepo.taskAllowedFilesRepo.Insert(ft);
                                            break;
                                        case State.Modified:
                                            taskActionTaskRepo.taskAllowedFilesRepo.Update(ft);
                                            break;
                                        case State.Deleted:
                                            taskActionTaskRepo.taskAllowedFilesRepo.Delete(ft);
                                            break;
                                    }
                                });
                                //Remove Deleted Items from List
                                tbt.allowed_file_types.RemoveAll(ft => ft.State == State.Deleted);
                            }
                            if (tbt.Reminders != null && tbt.Reminders.Count > 0)
                            {
                                tbt.Reminders.ForEach(ft =>
                                {
                                    // In this branch, a reminder with both ids above zero is
                                    // forced to Modified. A stored reminder therefore goes through
                                    // the record_id check below and is updated or deleted
                                    // according to is_selected, rather than inserted again.
                                    if (ft.task_action_task_id > 0 && ft.task_action_id > 0)
                                        ft.State = State.Modified;
                                    ft.task_action_task_id = tbt.task_id;
                                    ft.task_action_id = tbt.task_action_id;
                                    switch (ft.State)
                                    {
                                        case State.Added:
                                            if (ft.is_selected)
                                                taskActionTaskRepo.taskReminderRepo.InsertTaskActionTaskReminder(ft);
                                            break;
                                        case State.Modified:
                                            if (!ft.is_selected && ft.record_id != 0)
                                            {
                                                taskActionTaskRepo.taskReminderRepo.DeleteTaskActionTaskReminder(ft);
                                            }
                                            else if (ft.is_selected && ft.record_id != 0)
                                            {
                                                taskActionTaskRepo.taskReminderRepo.UpdateTaskActionTaskReminder(ft);
                                            }
                                            break;
                                        case State.Deleted:
                                            if (ft.is_selected)
                                                taskActionTaskRepo.taskReminderRepo.DeleteTaskActionTaskReminder(ft);
                                            break;
                                    }
                                });
                                //Remove Deleted Items from List
                                tbt.Reminders.RemoveAll(ft => ft.State == State.Deleted);
                            }
                            if (tbt.subtasks != null && tbt.subtasks.Count > 0)
                            {
                                tbt.subtasks.ForEach(t =>
                                {
                                    // Subtasks of every State are re-pointed at the parent task
                                    // and action here, then inserted, updated or deleted by their
                                    // own State. In this branch task_id is not zeroed and
                                    // company_id is not set before the insert.
                                    t.parent_task_id = tbt.task_id;
                                    t.task_action_id = tbt.task_action_id;
                                    switch (t.State)
                                    {
                                        case State.Added:
                                            taskActionTaskRepo.Insert(t);
                                            break;
                                        case State.Modified:
                                            taskActionTaskRepo.Update(t);
                                            break;
                                        case State.Deleted:
                                            taskActionTaskRepo.Delete(t);
                                            break;
                                    }
                                    if (t.allowed_file_types != null && t.allowed_file_types.Count > 0)
                                    {
                                        t.allowed_file_types.ForEach(ft =>
                                        {
                                            ft.task_action_task_id = t.task_id;
                                            switch (ft.State)
                                            {
                                                case State.Added:
                                                    taskActionTaskRepo.taskAllowedFilesRepo.Insert(ft);
                                                    break;
                                                case State.Modified:
                                                    taskActionTaskRepo.taskAllowedFilesRepo.Update(ft);
                                                    break;
                                                case State.Deleted:
                                                    taskActionTaskRepo.taskAllowedFilesRepo.Delete(ft);
                                                    break;
                                            }
                                        });
                                        //Remove Deleted Items from List
                                        t.allowed_file_types.RemoveAll(ft => ft.State == State.Deleted);
                                    }
                                    if (t.Reminders != null && t.Reminders.Count > 0)
                                    {
                                        t.Reminders.ForEach(str =>
                                        {
                                            // Subtask reminders that carry both ids are forced to
                                            // Modified in the same way as task reminders in this
                                            // branch.
                                            if (str.task_action_task_id > 0 && str.task_action_id > 0)
                                                str.State = State.Modified;
                                            str.task_action_task_id = t.task_id;
                                            str.task_action_id = t.task_action_id;
                                            switch (str.State)
                                            {
                                                case State.Added:
                                                    if (str.is_selected)
                                                        taskActionTaskRepo.taskReminderRepo.InsertTaskActionTaskReminder(str);
                                                    break;
                                                case State.Modified:
                                                    if (!str.is_selected && str.record_id != 0)
                                                    {
                                                        taskActionTaskRepo.taskReminderRepo.DeleteTaskActionTaskReminder(str);
                                                    }
                                                    else if (str.is_selected && str.record_id != 0)
                                                    {
                                                        taskActionTaskRepo.taskReminderRepo.UpdateTaskActionTaskReminder(str);
                                                    }
                                                    break;
                                                case State.Deleted:
                                                    if (str.is_selected)
                                                        taskActionTaskRepo.taskReminderRepo.DeleteTaskActionTaskReminder(str);
                                                    break;
                                            }
                                        });
                                        //Remove Deleted Items from List
                                        t.Reminders.RemoveAll(str => str.State == State.Deleted);
                                    }
                                });
                            }
                        }
                        // Targets are only inserted or deleted, so a Modified target is not
                        // written. Deleted ones are then dropped from the list.
                        if (taskBuildToSave.Targets != null && taskBuildToSave.Targets.Count > 0)
                        {
                            taskBuildToSave.Targets.ForEach(t =>
                            {
                                t.task_action_id = taskBuildToSave.task_action_id;
                                switch (t.State)
                                {
                                    case State.Added:
                                        taskActionTargetRepositoryRepo.Insert(t);
                                        break;
                                    case State.Deleted:
                                        taskActionTargetRepositoryRepo.Delete(t);
                                        break;
                                }
                            });
                            //Remove Deleted Items from List
                            if (taskBuildToSave.Targets.Count(t => t.State == State.Deleted) > 0)
                            {
                                taskBuildToSave.Targets.RemoveAll(t => t.State == State.Deleted);
                            }
                        }

                        // Selected tree nodes handle Added, Modified and Deleted. Deleted nodes
                        // are removed from the list after the writes.
                        if (taskBuildToSave.SelectedTreeNodes != null && taskBuildToSave.SelectedTreeNodes.Count > 0)
                        {
                            taskBuildToSave.SelectedTreeNodes.ForEach(n =>
                            {
                                n.task_action_id = taskBuildToSave.task_action_id;
                                switch (n.State)
                                {
                                    case State.Added:
                                        selectedTargetsNodeRepo.Insert(n);
                                        break;
                                    case State.Modified:
                                        selectedTargetsNodeRepo.Update(n);
                                        break;
                                    case State.Deleted:
                                        selectedTargetsNodeRepo.Delete(n);
                                        break;
                                }
                            });
                            //Remove Deleted Items from List
                            if (taskBuildToSave.SelectedTreeNodes != null && taskBuildToSave.SelectedTreeNodes.Any(n => n.State == State.Deleted))
                            {
                                taskBuildToSave.SelectedTreeNodes.RemoveAll(n => n.State == State.Deleted);
                            }
                        }

                        if (taskBuildToSave.Watchers != null && taskBuildToSave.Watchers.Count > 0)
                        {
                            taskBuildToSave.Watchers.ForEach(w =>
                            {
                                w.task_action_id = taskBuildToSave.task_action_id;
                                // Watchers handle all three States and use the same description
                                // save-and-restore around the repository call as in the Added
                                // branch.
                                String description = w.description;
                                switch (w.State)
                                {
                                    case State.Added:
                                        watchersRepo.Insert(w);
                                        break;
                                    case State.Modified:
                                        watchersRepo.Update(w);
                                        break;
                                    case State.Deleted:
                                        watchersRepo.Delete(w);
                                        break;
                                }
                                if (w != null)
                                {
                                    w.description = description;
                                }
                            });
                            //Remove Deleted Items from List
                            if (taskBuildToSave.Watchers != null && taskBuildToSave.Watchers.Any(w => w.State == State.Deleted))
                            {
                                taskBuildToSave.Watchers.RemoveAll(w => w.State == State.Deleted);
                            }
                        }

                        if (taskBuildToSave.Reviewers != null && taskBuildToSave.Reviewers.Count > 0)
                        {
                            // Reviewers are only inserted or deleted, and Deleted entries are
                            // removed from the list afterwards.
                            taskBuildToSave.Reviewers.ForEach(r =>
                            {
                                r.task_action_id = taskBuildToSave.task_action_id;
                                switch (r.State)
                                {
                                    case State.Added:
                                        reviewersRepo.Insert(r);
                                        break;
                                    case State.Deleted:
                                        reviewersRepo.Delete(r);
                                        break;
                                }
                            });
                            //Remove Deleted Items from List
                            if (taskBuildToSave.Reviewers.Count(r => r.State == State.Deleted) > 0)
                            {
                                taskBuildToSave.Reviewers.RemoveAll(r => r.State == State.Deleted);
                            }
                        }
                        if (taskBuildToSave.ReAssigners != null && taskBuildToSave.ReAssigners.Count > 0)
                        {
                            // Re-assigners, like reviewers, are only inserted or deleted, and
                            // Deleted entries are removed from the list afterwards.
                            taskBuildToSave.ReAssigners.ForEach(r =>
                            {
                                r.task_action_id = taskBuildToSave.task_action_id;
                                switch (r.State)
                                {
                                    case State.Added:
                                        reassignerRepo.Insert(r);
                                        break;
                                    case State.Deleted:
                                        reassignerRepo.Delete(r);
                                        break;
                                }
                            });
                            //Remove Deleted Items from List
                            if (taskBuildToSave.ReAssigners.Count(r => r.State == State.Deleted) > 0)
                            {
                                taskBuildToSave.ReAssigners.RemoveAll(r => r.State == State.Deleted);
                            }
                        }
                    }
                    // Commit runs only after every branch above has finished without throwing. The
                    // catch rolls back and rethrows, so the caller sees the failure.
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    throw ex;
                }
                finally
                {
                    // With keepDbConnectionOpen false the connection is closed even after a
                    // failure, so the next call has to open it again.
                    if (!keepDbConnectionOpen)
                        context.conn.Close();
                }
            }
            return taskBuildToSave;
        }
        /// <summary>
        /// Builds a four-level tree of area, store, role and person from one company's
        /// eligible_mytasks_targets rows. Lookup dictionaries give each id its description, code
        /// and child ids. A nested Select then builds nodes whose value is the comma-joined path
        /// "area,store,role,person", with 0 for each level below the node. For area 3, store 12,
        /// role 5 and person 77 the values are "3,0,0,0", "3,12,0,0", "3,12,5,0" and "3,12,5,77".
        /// An empty result gives a tree with no nodes.
        /// </summary>
        public TaskActionEligibleTargetsTree GetEligibleMyTasksTargetsTree(int companyID, int depth = 0)
        {
            TaskActionEligibleTargetsTree tree = new TaskActionEligibleTargetsTree
            {
                nodes = new List<TaskActionEligibleTargetsTreeNode>()
            };
            string sql = string.Format(@"SELECT store_area_id, store_area_code, store_area_description, store_id, store_code, store_description, person_id, person_code, person_description, attribute_ids, role_id, role_code, role_description, store_group_ids, company_id
							FROM eligible_mytasks_targets WHERE company_id={0}", companyID);
            var eligibleTargets = QueryContext<TaskBuildEligibleTargetView>(sql).ToList();
            var area_description = new Dictionary<int, string>();
            var area_code = new Dictionary<int, string>();
            var area_stores = new Dictionary<int, HashSet<int>>();
            var store_description = new Dictionary<int, string>();
            var store_code = new Dictionary<int, string>();
            var store_groups = new Dictionary<int, string>();
            var store_roles = new Dictionary<int, HashSet<int>>();
            var role_description = new Dictionary<int, string>();
            var role_code = new Dictionary<int, string>();
            var role_persons = new Dictionary<int, HashSet<int>>();
            var person_description = new Dictionary<int, string>();
            var person_code = new Dictionary<int, string>();
            if (eligibleTargets != null && eligibleTargets.Count > 0)
            {
                // Distinct compares whole tuples, so each area id must come with a single
                // description and code. Two different descriptions for one id would produce two
                // tuples, and Dictionary.Add would throw on the repeated key. The same holds for
                // stores, roles and persons below.
                foreach (var area in eligibleTargets.Select(t => new Tuple<int, string, string>(t.store_area_id, t.store_area_description, t.store_area_code)).Distinct())
                {
                    // store areas
                    area_description.Add(area.Item1, area.Item2);
                    area_code.Add(area.Item1, area.Item3);
                    // The HashSet keeps each store id once per area, even though the view returns
                    // one row per person.
                    area_stores.Add(area.Item1, new HashSet<int>(eligibleTargets.Where(t => t.store_area_id == area.Item1).Select(t => t.store_id)));
                }
                foreach (var store in eligibleTargets.Select(t => new Tuple<int, string, string, string>(t.store_id, t.store_description, t.store_code, t.store_group_ids)).Distinct())
                {
                    store_description.Add(store.Item1, store.Item2);
                    store_code.Add(store.Item1, store.Item3);
                    store_groups.Add(store.Item1, store.Item4);
                    // roles in store
                    store_roles.Add(store.Item1, new HashSet<int>(eligibleTargets.Where(t => t.store_id == store.Item1).Select(t => t.role_id)));
                }
                // Roles are collected across all stores, so role_persons lists every person who
                // holds the role anywhere in the company. For that reason the tree below filters
                // persons by both store and role rather than reading role_persons.
                foreach (var role in eligibleTargets.Select(t => new Tuple<int, string, string>(t.role_id, t.role_description, t.role_code)).Distinct())
                {
                    role_description.Add(role.Item1, role.Item2);
                    role_code.Add(role.Item1, role.Item3);
                    // persons in roles
                    role_persons.Add(role.Item1, new HashSet<int>(eligibleTargets.Where(t => t.role_id == role.Item1).Select(t => t.person_id)));
                }
                foreach (var person in eligibleTargets.Select(t => new Tuple<int, string, string>(t.person_id, t.person_description, t.person_code)).Distinct())
                {
                    person_description.Add(person.Item1, person.Item2);
                    person_code.Add(person.Item1, person.Item3);
                }

                foreach (var area in area_stores)
                {
                    // Area, store and role nodes pass true as the first flag and carry their
                    // children, while person leaves pass false and null children. Nodes at store
                    // level and below carry the store's store_group_ids, area nodes carry an empty
                    // string, and only person leaves carry attribute_ids.
                    tree.nodes.Add(new TaskActionEligibleTargetsTreeNode(area_description[area.Key], area.Key.ToString() + ",0,0,0", area_code[area.Key], true, false,
                        area.Value.Select(sid => new TaskActionEligibleTargetsTreeNode(store_description[sid], area.Key.ToString() + "," + sid.ToString() + ",0,0", store_code[sid], true, false,
                            store_roles[sid].Select(rid => new TaskActionEligibleTargetsTreeNode(role_description[rid], area.Key.ToString() + "," + sid.ToString() + "," + rid.ToString() + ",0", role_code[rid], true, false,
                                eligibleTargets.Where(t => t.store_id == sid && t.role_id == rid).Select(t => new TaskActionEligibleTargetsTreeNode(person_description[t.person_id], area.Key.ToString() + "," + sid.ToString() + "," + rid.ToString() + "," + t.person_id.ToString(), person_code[t.person_id], false, false, null, area.Key, sid, rid, t.person_id, t.attribute_ids, store_groups[sid])).ToList(),
                                area.Key, sid, rid, 0, "", store_groups[sid])).ToList(),
                            area.Key, sid, 0, 0, "", store_groups[sid])).ToList(),
                        area.Key, 0, 0, 0, "", ""));
                }
            }
            return tree;
        }
        #endregion

        #region Flurent Methods

        /// <summary>
        /// Loads display data for one header with one query per flag that is set. It throws when a
        /// requested piece is missing, so the caller never receives a meta object with that part
        /// empty. Department, category and schedule are single lookups; reviewers, re-assigners and
        /// targets are lists that must not be empty.
        /// </summary>
        public TaskActionMeta GetTaskBuildHeaderMeta(int taskActionID,
               bool departmentExpected,
               bool targetsExpected,
               bool categoryExpected,
               bool expectSchedule,
               bool expectReview,
               bool expectReAssigners,
               bool expectCustomAllRoles)
        {
            // 0 is rejected up front because every query below selects by this id.
            if (taskActionID == 0)
                throw new Exception("taskActionID can not be 0.");

            TaskActionMeta taskActionMeta = new TaskActionMeta();
            string sql = string.Empty;

            if (departmentExpected)
            {
                sql = string.Format("select id,description from company_department where id= (select department from task_action_header where task_action_id={0});", taskActionID);
                // Each lookup goes through a subquery on the header. A header without a
                // department, or with an id missing from company_department, yields no row and so
                // the exception.
                TaskDepartmentDTO departmentData = QueryContext<TaskDepartmentDTO>(sql).FirstOrDefault();
                if (departmentData == null)
                    throw new Exception("Department data expected.");
                taskActionMeta.department = departmentData;
            }

            if (categoryExpected)
            {
                sql = string.Format("select id,description from task_action_category where id= (select category from task_action_header where task_action_id={0});", taskActionID);
                TaskCategoryDTO categoryData = QueryContext<TaskCategoryDTO>(sql).FirstOrDefault();
                if (categoryData == null)
                    throw new Exception("Category data expected.");
                taskActionMeta.category = categoryData;
            }

            if (expectSchedule)
            {
                sql = string.Format("select schedule_id as id, title as description from company_cron_schedule where schedule_id = (select recurrence_schedule from task_action_header where task_action_id={0});", taskActionID);
                TaskScheduleDTO scheduleData = QueryContext<TaskScheduleDTO>(sql).FirstOrDefault();
                if (scheduleData == null)
                    throw new Exception("Schedule data expected.");
                taskActionMeta.schedule = scheduleData;
            }

            if (expectReview)
            {
                // Reviewer options use role_id as value and the view's description as text.
                sql = string.Format("select role_id as value, description as text from task_action_reviewer_view where task_action_id = {0};", taskActionID);
                List<TaskReviewerDTO> reviewersData = QueryContext<TaskReviewerDTO>(sql).ToList();
                if (reviewersData == null || reviewersData.Count == 0)
                    throw new Exception("Reviewer data expected.");
                taskActionMeta.reviewersDTO = reviewersData;
            }

            if (expectReAssigners)
            {
                // Each re-assigner value is "role_id - category_id", and its text appends the
                // category description unless that description is empty. For example, role 4 with
                // category 2 gives value "4 - 2".
                sql = string.Format(@"SELECT
	                                        role_id || ' - ' || category_id AS VALUE ,
	                                        CASE
                                            WHEN category_description = '' THEN
	                                            description
                                            ELSE
	                                        description || ' - ' || category_description
                                            END AS text
                                        FROM
	                                        task_action_re_assigner_view
                                        WHERE
	                                        task_action_id = {0};", taskActionID);
                // The emptiness check runs before the optional "All Roles" entry (value "-1 - 0")
                // is put first, so that entry never masks a missing re-assigner list.
                List<TaskReAssignerDTO> reAssignersData = QueryContext<TaskReAssignerDTO>(sql).ToList();
                if (reAssignersData == null || reAssignersData.Count == 0)
                    throw new Exception("Re-Assignemnt data expected.");
                //Add Custom Option
                if (expectCustomAllRoles)
                    reAssignersData.Insert(0, new TaskReAssignerDTO
                    {
                        value = "-1 - 0",
                        text = "All Roles"
                    });
                taskActionMeta.reassignersDTO = reAssignersData;
            }

            if (targetsExpected)
            {
                sql = string.Format("select target_type_id,target_id,target from task_action_target_view where task_action_id={0};", taskActionID);
                List<TaskBuildTargetDTO> targets = new List<TaskBuildTargetDTO>();
                List<TaskActionTargetView> targetEntities = QueryContext<TaskActionTargetView>(sql).ToList();
                if (targetEntities == null || targetEntities.Count == 0)
                    throw new Exception("Targets data expected.");

                // Each target value is a type prefix plus target_id: type 1 gives u_, 2 gives r_,
                // 3 gives s_, 4 gives a_ and 5 gives g_, so type 3 with id 12 becomes "s_12". A
                // target_id of -1 is shown as "All Stores".
                string tmpVal = string.Empty;
                targetEntities.ForEach(t =>
                {
                    switch (t.target_type_id)
                    {
                        case 1:
                            tmpVal = "u_";
                            break;
                        case 2:
                            tmpVal = "r_";
                            break;
                        case 3:
                            tmpVal = "s_";
                            break;
                        case 4:
                            tmpVal = "a_";
                            break;
                        case 5:
                            tmpVal = "g_";
                            break;
                        default:
                            break;
                    }
                    targets.Add(new TaskBuildTargetDTO
                    {
                        text = t.target_id == -1 ? "All Stores" : t.target,
                        value = tmpVal + t.target_id
                    });
                });
                taskActionMeta.targetsDTO = targets;
            }
            return taskActionMeta;
        }

        /// <summary>
        /// Fecth a smart attach info for an specific material. Returns null on failure.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public string MaterialSmartAttachInfo(string fileName, int recordID)
        {
            // Takes a code from the last underscore-separated part of the file name and looks it
            // up. A leading u searches person by employee_code, t searches company_stores by
            // lower-cased store_code, and a searches company_store_area by area_code. For
            // "plan_t0042.pdf" the last part is "t0042.pdf" and the match is "t0042", so the
            // operation is "t" and the value "0042". Zero rows give a not-found text, one row
            // gives that row, and several rows give a multiple-found text.
            try
            {
                string hashRegex = @"(u\d+|r\d+|t\d+|a\d+)";
                string value = string.Empty;
                string sql = string.Empty;
                string operation = string.Empty;
                string defVal = @"No Smart Attach info detected!";
                Regex reg = new Regex(hashRegex);
                // Only the last segment is searched, so a code earlier in the name is ignored, and
                // the first regex match in that segment wins. If nothing matches, the default "No
                // Smart Attach info detected!" text is returned.
                Match match = reg.Match(fileName.Split('_')[fileName.Split('_').Length - 1]);
                if (match.Success)
                {
                    // The first character selects the lookup and the rest is the code. Single
                    // quotes are doubled because the code is placed inside a quoted SQL literal.
                    value = match.Value.Substring(1).Replace("'", "''").ToLower();
                    operation = match.Value.Substring(0, 1);
                    switch (operation)
                    {
                        case "u":
                            sql = string.Format("select p.employee_code || ' - ' || p.first_name || ' ' || p.last_name from person p where p.employee_code = '{0}';", value);
                            break;
                        case "t":
                            sql = string.Format("select store_code ||' - '|| description  from company_stores where lower(store_code) = '{0}';", value);
                            break;
                        case "a":
                            sql = string.Format("select area_code || ' - ' || description from company_store_area where area_code = '{0}';", value);
                            break;
                        default:
                            break;
                    }
                    List<string> results = QueryContext<string>(sql).ToList();
                    if (results != null)
                    {
                        if (results.Count == 0)
                        {
                            switch (operation)
                            {
                                case "u":
                                    defVal = "No User found with Employee Code: " + value;
                                    break;
                                case "t":
                                    defVal = "No Store found with Code: " + value;
                                    break;
                                case "a":
                                    defVal = "No Store Area found with Code: " + value;
                                    break;
                                default:
                                    break;
                            }
                        }
                        if (results.Count == 1)
                        {
                            defVal = results[0];
                        }
                        else if (results.Count > 1)
                        {
                            switch (operation)
                            {
                                case "u":
                                    defVal = "Multiple Users found with Employee Code: " + value;
                                    break;
                                case "t":
                                    defVal = "Multiple Stores found with Code: " + value;
                                    break;
                                case "a":
                                    defVal = "Multiple Store Areas found with Code: " + value;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    else
                    {
                        defVal = "Smart Attach info not available.";
                    }
                }
                return defVal;
            }
            catch (Exception ex)
            {
                // The exception is logged with the record id and file name, and null is returned
                // instead of rethrowing. Callers therefore have to handle null as well as the
                // message strings.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksService:MaterialSmartAttachInfo", "RecordID: " + recordID + " |FileName: " + fileName);
                return null;
            }
        }
        public List<TaskAction> GetTaskActionsByStatus(TaskStatus status)
        {
            // Filters headers by the numeric value of a TaskStatus, passed as a bare condition to
            // GetData.
            return base.GetData("status=" + (int)status).ToList();
        }
        public List<TaskAction> GetTaskActionsForDistribution()
        {
            // Selects headers whose id appears in task_action_pending_distribution.
            return base.GetData("task_action_id in (select task_action_id from task_action_pending_distribution)").ToList();
        }
        public List<TaskAction> GetCandidateForClosingTaskActions()
        {
            // Returns every header whose status equals the Published value.
            return base.GetData("status = " + (int)TaskActionStatus.Published + " OR status = " + (int)TaskActionStatus.Published).ToList();
        }
        public List<TaskAction> GetTaskActionsQueued()
        {
            // Queued headers, matched by the numeric value of TaskActionStatus.Queued.
            return base.GetData("status = " + (int)TaskActionStatus.Queued).ToList();
        }
        public List<TaskActionSelectedTargetNode> GetSelectedTargetsNodesByTaskActionID(int taskActionID)
        {
            return selectedTargetsNodeRepo.GetData("task_action_id = " + taskActionID).ToList();
        }
        /// <summary>
        /// A subtask (parent_task_id not 0) is deleted through the task repository alone. A
        /// top-level task is deleted together with its listed subtasks in one statement: subtasks 8
        /// and 9 under task 7 give "DELETE FROM task_action_task WHERE task_id = 8 OR task_id = 9
        /// OR task_id = 7;". With a null or empty subtask list, only the task's own row is deleted.
        /// The argument is returned unchanged.
        /// </summary>
        public TaskActionTask DeleteTaskActionTask(TaskActionTask tat)
        {
            string ids = string.Empty;
            string sql = string.Empty;
            if (tat.parent_task_id != 0)
            {
                taskActionTaskRepo.Delete(tat);
            }
            else
            {
                if (tat.subtasks != null)
                {
                    if (tat.subtasks.Count > 0)
                    {
                        // string.Join places " OR task_id = " between the subtask ids, and the
                        // parent's own id is appended last.
                        ids = string.Join(" OR task_id = ", tat.subtasks.Select(item => item.task_id));
                        ids += " OR task_id = " + tat.task_id;
                        sql = string.Format("DELETE FROM task_action_task WHERE task_id = {0};", ids);
                    }
                    else
                    { sql = string.Format("DELETE FROM task_action_task WHERE task_id = {0};", tat.task_id); }
                }
                else
                { sql = string.Format("DELETE FROM task_action_task WHERE task_id = {0};", tat.task_id); }
                taskActionTaskRepo.ExecuteQuery(sql);
            }
            return tat;
        }
        /// <summary>
        /// Sets the header's status to the Cancelled value and records person_id in cancelled_by,
        /// then sets every company_task row of that header to the same status. The object passed in
        /// is returned without its status being changed.
        /// </summary>
        public TaskAction CancelTaskAction(TaskAction task, int person_id)
        {
            taskActionTaskRepo.ExecuteQuery(@"update task_action_header set status = " + (int)TaskStatus.Cancelled + ", cancelled_by = " + person_id + " where task_action_id = " + task.task_action_id);
            taskActionTaskRepo.ExecuteQuery(@"update company_task set status = " + (int)TaskStatus.Cancelled + " where task_action_header_id = " + task.task_action_id);
            return task;
        }

        /// <summary>
        /// Writes a request-approval row with the current UTC time as a quoted literal in the
        /// round-trip "o" format, which keeps the fractional seconds and the UTC marker.
        /// </summary>
        public void InsertRequestApprovalLog(int taskActionID, int personID, int companyID)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO task_action_request_approval(task_action_id, person_id, request_approval_date, company_id) VALUES (");
            sql.Append(taskActionID + ", ");
            sql.Append(personID + ", ");
            sql.AppendFormat("'{0}', ", DateTime.UtcNow.ToString("o"));
            sql.Append(companyID + " )");
            base.ExecuteQuery(sql.ToString());
        }

        /// <summary>
        /// Chooses the roles by which PersonManager groups users. Without a task, RoleIDs is passed
        /// through. For a task with a header, that header's re-assigners for the company decide:
        /// roles paired with a non-zero category go into reAssigningTupleList and are taken out of
        /// the plain role list. Re-assigners (5,0), (6,2) and (7,0) give tuples [(6,2)] and the
        /// list "5, 7". A task with header id 0 falls back to RoleIDs.
        /// </summary>
        public MultipleOptgroupOption GetPersonsFromCompanyRolesGroupedWithRoles(POCOs.Tasks.Task selectedTask, int store_id, int company_id, string RoleIDs)
        {
            PersonManager pm = new PersonManager(db);

            List<int> companyRoles = new List<int>();

            string sql = string.Empty;

            List<Tuple<int, int>> reAssigningTupleList = new List<Tuple<int, int>>();
            List<int> removedRoles = new List<int>();

            // With no task, RoleIDs is used as given and no role/category pairs are sent.
            if (selectedTask == null)
            {
                sql = RoleIDs;
                return pm.GetGroupedUsersFromCompanyRoles(sql, reAssigningTupleList, store_id, company_id);
            }

            if (selectedTask.task_action_header_id != 0)
            {
                List<TaskActionReAssigner> reAssigners = reassignerRepo.GetData("task_action_id = " + selectedTask.task_action_header_id + " AND company_id = " + company_id).ToList();
                if (reAssigners.Any(x => x.category_id != 0))
                {
                    reAssigningTupleList.AddRange(reAssigners.Select(x => new Tuple<int, int>(x.role_id, x.category_id)).Where(x => x.Item2 != 0));
                    removedRoles.AddRange(reAssigningTupleList.Select(x => x.Item1));
                    companyRoles.AddRange(reAssigners.Select(x => x.role_id).Where(x => x != 0));
                    // List.Remove drops only the first match, once per tuple, so a role listed
                    // more than once keeps its remaining copies.
                    removedRoles.ForEach(x => { companyRoles.Remove(x); });
                }
                else
                {
                    companyRoles.AddRange(reAssigners.Select(x => x.role_id).Where(x => x != 0));
                }

                // Despite its name, sql holds a comma-separated role id list, not a statement. If
                // no re-assigner has a non-zero role, it is empty.
                sql = string.Join(", ", companyRoles);
            }
            else
            {
                sql = RoleIDs;
            }

            return pm.GetGroupedUsersFromCompanyRoles(sql, reAssigningTupleList, store_id, company_id);
        }
        /// <summary>
        /// ActionStores must really be a List&lt;ActionStoreExcel&gt;, because the dynamic value is
        /// converted on assignment and any other runtime type fails there. Rows are limited to the
        /// listed action ids and, when storeID is above zero, to that one store. An empty list
        /// returns an empty result without querying.
        /// </summary>
        public dynamic LoadTaskActionsForExcel(dynamic ActionStores, int storeID = 0)
        {
            // Build LookUp
            List<ActionStoreExcel> ActionStoreData = ActionStores;
            if (ActionStoreData.Count == 0)
                return new List<POCOs.Tasks.TaskStoreActionExcel>();
            string whereClause = "WHERE header.task_action_header_id IN ( " + string.Join(", ", ActionStoreData.Select(x => x.task_action_id.ToString()).ToArray()) + " )";
            if (storeID > 0)
                whereClause += " AND store_id=" + storeID;
            // Timestamps are shifted from UTC into the zone named in the query.
            // completed_as_overdue is 'True' when completion came after DueDate, an empty string
            // when there is no completion, and 'False' otherwise. response_time is whole hours
            // plus minutes from StartDate to completion; 1 day 3 hours 20 minutes gives "27h 20m".
            string sql = String.Format(@"SELECT ""TaskCode"",""TaskTitle"",""Status"",""AssignmentType"",""Priority"",""Department"",""StartDate"",""DueDate"",
                            company_id,task_action_header_id,""ParentTaskCode"",parent_task_id,""Assignee"",""CompletionNumber"",""EstimatedTime"",""CompletionType"",""VisibleFromDate"",
                            ""RequiredFileTypes"",calculated_actual_time,""ActualTime"",""Action"",""Store"",store_id,last_update at time zone 'utc' at time zone 'CETDST' as last_update,""quick_response"",
                            (CASE WHEN completion_date is not null AND ""DueDate"" < (completion_date at time zone 'utc' at time zone 'CETDST') THEN 'True' when completion_date is null then '' else 'False' END) as completed_as_overdue, completion_date at time zone 'utc' at time zone 'CETDST' as completion_date,
                            ""marked_cannot_be_done_once"",
                            ((to_char((completion_date at time zone 'utc' at time zone 'CETDST') - ""StartDate"", 'DD')::INTEGER * 24) + to_char((completion_date at time zone 'utc' at time zone 'CETDST') - ""StartDate"", 'HH24')::INTEGER) || 'h ' || to_char((completion_date at time zone 'utc' at time zone 'CETDST') - ""StartDate"", 'MI') || 'm' as response_time
                                                    FROM company_task_action_store_data_view header
                                                {0}"
                                                , whereClause);
            return QueryContext<POCOs.Tasks.TaskStoreActionExcel>(sql).ToList();
        }
        /// <summary>
        /// Uses the same action-id filter as the other overload, but restricted to every store in
        /// storeIDs. Its select list leaves out the overdue, completion and response time columns.
        /// </summary>
        public dynamic LoadTaskActionsForExcel(dynamic ActionStores, List<int> storeIDs)
        {
            // Build LookUp
            List<ActionStoreExcel> ActionStoreData = ActionStores;
            if (ActionStoreData.Count == 0)
                return new List<POCOs.Tasks.TaskStoreActionExcel>();
            string whereClause = "WHERE header.task_action_header_id IN ( " + string.Join(", ", ActionStoreData.Select(x => x.task_action_id.ToString()).ToArray()) + " )";

            // Store ids are joined without spaces into an IN list; for example, 3 and 8 give " AND
            // store_id in(3,8)".
            whereClause += " AND store_id in(" + string.Join(",", storeIDs) + ")";
            string sql = String.Format(@"SELECT ""TaskCode"",""TaskTitle"",""Status"",""AssignmentType"",""Priority"",""Department"",""StartDate"",""DueDate"",
                            company_id,task_action_header_id,""ParentTaskCode"",parent_task_id,""Assignee"",""CompletionNumber"",""EstimatedTime"",""CompletionType"",""VisibleFromDate"",
                            ""RequiredFileTypes"",calculated_actual_time,""ActualTime"",""Action"",""Store"",store_id,last_update at time zone 'utc' at time zone 'CETDST' as last_update,""quick_response"",
                            ""marked_cannot_be_done_once""
                                                    FROM company_task_action_store_data_view header
                                                {0}"
                                                , whereClause);
            return QueryContext<POCOs.Tasks.TaskStoreActionExcel>(sql).ToList();
        }
        public dynamic LoadActionsForExcel(string WhereClause)
        {
            // WhereClause is inserted verbatim between the joins and GROUP BY, so it must start
            // with WHERE or be empty, and may refer to the aliases header, person, action_history
            // or ht. terminate_info is built with ||, which in PostgreSQL yields NULL when the
            // action has no terminate record. action_history is a comma list of every history type
            // description recorded for the action.
            string sql = String.Format(@"SELECT DISTINCT header.* ,
			                                                'Terminated by ' || person.employee_code || '  ' || person.first_name || '  ' || person.last_name AS terminate_info,
                                                            (SELECT string_agg(ht.type_description::text, ',')
				                                                FROM company_task_action_history h LEFT JOIN company_task_action_history_types ht on ht.type_id = h.action_type
				                                                WHERE h.task_action_id = header.task_action_id) AS action_history
                                                FROM task_action_store_data_view header
                                                LEFT JOIN company_task_action_terminate_history ON company_task_action_terminate_history.task_action_id = header.task_action_id
                                                LEFT JOIN person ON person.person_id = company_task_action_terminate_history.person_id
                                                LEFT JOIN company_task_action_history action_history ON action_history.task_action_id = header.task_action_id
                                                LEFT JOIN company_task_action_history_types ht on ht.type_id = action_history.action_type
                                                {0}
                                                GROUP BY header.task_action_id,header.code,header.title,header.description,header.department_action,header.category_action,
                                                header.start_date,header.due_date,header.status,header.priority,header.show_in_flight_plan,header.base_schedule_action_id,header.recurrence_schedule,
                                                header.last_recurrence_date,header.date_iteration_type,header.cron_trigger,header.yearly_count,header.""Department"",header.""Category"",header.""StoreID"",
                                                header.company_id,header.""Store"",header.""StoreStatisticsTotalTasks"",header.""StoreStatisticsEstimatedWorkhoursTotal"",header.""StoreStatisticsCompletedTasks"",header.""StoreStatisticsNotDoableTasks"",
                                                header.""StoreStatisticsLateTasks"",header.""StoreStatisticsPctCompleted"",header.store_last_update,header.store_start_date,person.employee_code,person.first_name,person.last_name
                                                ORDER BY
	                                                header.task_action_id DESC", WhereClause);
            return QueryContext<ActionStoreExcel>(sql).ToList();
        }
        public dynamic LoadFlightPlanActionsForExcelBackEnd(string WhereClause)
        {
            // DISTINCT ON keeps one row per action and store pair. Otherwise the query mirrors
            // LoadActionsForExcel against flight_plan_actions_export_view, with the task columns
            // added to the grouping.
            string sql = String.Format(@"SELECT DISTINCT ON (header.task_action_id, header.store_id) header.* ,
			                                                'Terminated by ' || person.employee_code || '  ' || person.first_name || '  ' || person.last_name AS terminate_info,
                                                            (SELECT string_agg(ht.type_description::text, ',')
				                                                FROM company_task_action_history h LEFT JOIN company_task_action_history_types ht on ht.type_id = h.action_type
				                                                WHERE h.task_action_id = header.task_action_id) AS action_history
                                                FROM flight_plan_actions_export_view header
                                                LEFT JOIN company_task_action_terminate_history ON company_task_action_terminate_history.task_action_id = header.task_action_id
                                                LEFT JOIN person ON person.person_id = company_task_action_terminate_history.person_id
                                                LEFT JOIN company_task_action_history action_history ON action_history.task_action_id = header.task_action_id
                                                LEFT JOIN company_task_action_history_types ht on ht.type_id = action_history.action_type
                                                {0}
                                                GROUP BY header.task_action_id,header.action_code,header.title,header.description,header.department_id,header.""Department"",header.category_id,header.""Category"",
                                                header.start_date,header.due_date,header.status,header.priority,header.show_in_flight_plan,header.base_schedule_action_id,header.recurrence_schedule,
                                                header.last_recurrence_date,header.date_iteration_type,header.cron_trigger,header.yearly_count,header.store_id,
                                                header.company_id,header.""Store"",header.""StoreStatisticsTotalTasks"",header.""StoreStatisticsEstimatedWorkhoursTotal"",header.""StoreStatisticsCompletedTasks"",header.""StoreStatisticsNotDoableTasks"",
                                                header.""StoreStatisticsLateTasks"",header.""StoreStatisticsPctCompleted"",header.store_last_update,header.store_start_date,person.employee_code,person.first_name,person.last_name,
                                                header.task_id,header.task_code,header.task_action_title,header.task_action_description
                                                ORDER BY
	                                                header.task_action_id DESC", WhereClause);
            return QueryContext<ActionStoreExcel>(sql).ToList();
        }
        public List<object> LoadActionReportData(int action_id, int companyID)
        {
            // For each store, aggregates one entry per template task of the action as
            // "taskid_done/total". done counts that store's company_task rows for the template
            // with status 70, and total counts all of them; top-level tasks and subtasks are
            // counted separately by parent_task_id. Template task 31 with 4 of 5 done gives
            // "31_4/5". The CTE limits the counted rows to this action and company.
            string sql = String.Format(@"
                WITH task_completed_num AS (
                	SELECT * FROM company_task WHERE task_action_header_id = {0} AND company_id = {1}
                )
                SELECT DISTINCT ON (s.store_code)
                	s.store_code || ' ' || s.description AS store_description,
                	string_agg (DISTINCT CAST (
                				CASE
                					WHEN tat.parent_task_id = 0 THEN (tat.task_id || '_' || ( SELECT COUNT(*) FROM task_completed_num WHERE status = 70 AND parent_task_id = 0 AND task_template_id = tat.task_id AND store_id = t.store_id )|| '/' || ( SELECT COUNT(*) FROM task_completed_num WHERE parent_task_id = 0 AND task_template_id = tat.task_id AND store_id = t.store_id ))::TEXT
                					ELSE (tat.task_id || '_' || (SELECT COUNT(*) FROM task_completed_num WHERE status = 70 AND parent_task_id <> 0 AND task_template_id = tat.task_id AND store_id = t.store_id)|| '/' || (SELECT COUNT(*) FROM task_completed_num WHERE parent_task_id <> 0 AND task_template_id = tat.task_id AND store_id = t.store_id ))::TEXT
                				END AS VARCHAR),',') AS task_template_ids_with_stats
                FROM task_action_header th
                JOIN company_task t ON t.task_action_header_id = th.task_action_id
                JOIN task_action_task tat ON tat.task_id = t.task_template_id
                JOIN company_stores s ON s.store_id = t.store_id
                WHERE th.task_action_id = {0} AND th.company_id = {1}
                GROUP BY s.store_code,s.description
                ORDER BY s.store_code ASC;", action_id, companyID);
            return QueryContext<object>(sql).ToList();
        }
        /// <summary>
        /// Only the first element is read, and its action, questionnaire and company ids drive one
        /// update, so an empty list throws from First(). The questionnaire is set to Published, and
        /// its end_date is copied from the header's finalize_date.
        /// </summary>
        public void SetQuestionnairesAsPublishedForAction(List<TaskActionTask> data)
        {
            string sql = String.Empty;
            int taskActionID = data.First().task_action_id;
            int questionnaireID = data.First().completion_object_id;
            int companyID = data.First().company_id;
            sql = string.Format(@"UPDATE questionnaire 
									SET status = {0},
									end_date = ( select finalize_date from task_action_header where task_action_id = {1}) 
									WHERE questionnaire_id = {2} AND company_id = {3};", (int)QuestionnaireStatusDescr.Published, taskActionID, questionnaireID, companyID);
            base.ExecuteQuery(sql);
        }
        /// <summary>
        /// Moves an action's dates by whole days. The start shift is the new start minus the stored
        /// start. The end shift compares the new end date, pushed to 23:59:59, with the stored due
        /// date. Both casts to int drop any fractional day. A stored start at midnight of day D
        /// moved to D+3 gives 3; a stored due at 23:59:59 of day E with end_date at midnight of E+2
        /// gives 2.
        /// </summary>
        public bool UpdateTaskActionDates(POCOs.Tasks.TaskActionUpdateDatesRequest data, int personID, int companyID)
        {
            // default(DateTime) is treated as a missing input date.
            if (data.start_date == default(DateTime) || data.end_date == default(DateTime))
            {
                throw new ApplicationException("Invalid parameters at TaskActionREpository:UpdateTaskActionDates");
            }

            TaskAction taskActionHeader = base.Find(data.task_action_id);
            if (taskActionHeader.start_date == null || taskActionHeader.start_date == default(DateTime) || taskActionHeader.due_date == null || taskActionHeader.due_date == default(DateTime))
            {
                throw new ApplicationException("Invalid parameters on TaskActionHeader at TaskActionREpository:UpdateTaskActionDates");
            }

            TimeSpan? startDifference = data.start_date - taskActionHeader.start_date;

            DateTime endDateTemp = data.end_date;
            // Adding 23:59:59 turns the midnight end_date into the last second of that day. A due
            // date stored at the last second of a day then differs from it by a whole number of
            // days.
            endDateTemp = endDateTemp.AddHours(23);
            endDateTemp = endDateTemp.AddMinutes(59);
            endDateTemp = endDateTemp.AddSeconds(59);

            TimeSpan? dueDifference = endDateTemp - taskActionHeader.due_date;
            if (startDifference == null || dueDifference == null)
                throw new ApplicationException("Operation should not continue, TaskActionRepository:UpdateTaskActionDates");
            var startDayDiff = (int)startDifference.Value.TotalDays;
            var endDayDiff = (int)dueDifference.Value.TotalDays;
            string taskSqlVisibleFrom = string.Format(@"UPDATE company_task
													SET visible_from = visible_from + interval '{1} days',
														last_update = now(),
														last_user={2}
													WHERE task_action_header_id = {0};", data.task_action_id, startDayDiff, personID);
            string taskSqlStart = string.Format(@"UPDATE company_task
													SET start_date = start_date + interval '{1} days',
														last_update = now(),
														last_user={2}
													WHERE task_action_header_id = {0};", data.task_action_id, startDayDiff, personID);
            string taskSqlDeadline = string.Format(@"UPDATE company_task
													SET deadline = deadline + interval '{1} days',
														last_update = now(),
														last_user={2}
													WHERE task_action_header_id = {0};", data.task_action_id, endDayDiff, personID);
            //Update Headers
            base.EnsureOpenConnection();
            using (IDbTransaction transaction = context.conn.BeginTransaction())
            {
                try
                {
                    // A zero shift skips its statements entirely. A start shift moves the tasks'
                    // visible_from and start_date and the header's start_date; an end shift moves
                    // the task deadlines and the header's due_date.
                    if (startDayDiff != 0)
                    {
                        base.ExecuteQuery(taskSqlVisibleFrom);
                        base.ExecuteQuery(taskSqlStart);
                        base.ExecuteQuery(string.Format(@"UPDATE task_action_header
														SET start_date=start_date + interval '{1} days',
														last_update = now(),
														last_user={2}
														WHERE task_action_id = {0};", data.task_action_id, startDayDiff, personID));
                    }
                    if (endDayDiff != 0)
                    {
                        base.ExecuteQuery(taskSqlDeadline);
                        base.ExecuteQuery(string.Format(@"UPDATE task_action_header
														SET due_date=due_date + interval '{1} days',
														last_update = now(),
														last_user={2}
														WHERE task_action_id = {0};", data.task_action_id, endDayDiff, personID));
                    }

                    transaction.Commit();
                }
                catch
                {
                    // Any failure rolls back and returns false instead of throwing, so callers
                    // only see the bool.
                    transaction.Rollback();
                    return false;
                }
            }
            return true;
        }
        public bool IsTaskActionPublished(int actionID, int companyID)
        {
            string sql = String.Format(@"SELECT status FROM task_action_header
											WHERE task_action_id={0} AND company_id={1};", actionID, companyID);
            // FirstOrDefault gives 0 when no header matches the id and company, so a missing
            // action reports as not published unless 0 is the Published value.
            int taskActionStatus = QueryContext<int>(sql).FirstOrDefault();
            return taskActionStatus == (int)TaskActionStatus.Published || taskActionStatus == (int)TaskActionStatus.Published;
        }
        public bool DeleteTaskAction(int actionID, int personID, int companyID)
        {
            // Soft delete: the row is kept with is_deleted set. RETURNING yields the id only when
            // a row for that id and company was updated, so 0 from FirstOrDefault means nothing
            // matched and the method returns false.
            string sql = String.Format(@"UPDATE task_action_header
											SET last_update = now(),
												last_user = {2},
												is_deleted=true
											WHERE task_action_id = {0} AND company_id = {1}
											RETURNING task_action_id;", actionID, companyID, personID);
            int updated = QueryContext<int>(sql).FirstOrDefault();
            return updated > 0;
        }
        public TaskDepartmentDTO GetTaskActionDepartment(int taskActionID)
        {
            // Returns null when the header has no matching department row.
            string sql = string.Format(@"select id,description from company_department where id= (select department from task_action_header where task_action_id={0});", taskActionID);
            return QueryContext<TaskDepartmentDTO>(sql).FirstOrDefault();
        }

        public List<TaskActionWatcher> GetTaskActionWatchersFromActions(string action_ids)
        {
            // Splits on commas, drops empty entries and parses each trimmed part with the
            // invariant culture, so " 4, 9,,12" becomes 4, 9 and 12 and the filter "IN ( 4,9,12)".
            // The Select is lazy, so a non-numeric entry throws FormatException only when
            // string.Join enumerates it.
            IEnumerable<int> ids = (action_ids ?? string.Empty)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => int.Parse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture));
            return watchersRepo.GetData("task_action_id IN ( " + string.Join(",", ids) + ")").ToList();
        }
        public List<TaskActionWatcher> GetTaskActionWatchersFromSpecificAction(int action_id)
        {
            // Watchers of one action, selected by its id.
            return watchersRepo.GetData("task_action_id = " + action_id.ToString()).ToList();
        }
        public TaskActionWatcher UpdateTaskActionWatcher(TaskActionWatcher watcher)
        {
            // Passes the watcher straight to the watcher repository's Update and returns its
            // result.
            return watchersRepo.Update(watcher);
        }

        /// <summary>
        /// Combines two queries. The first reads the recurrence end date and schedule description
        /// from the base of the recurrence: the action itself when its base_schedule_action_id is
        /// 0, otherwise the header named by that field. The second takes the latest start and due
        /// dates among the action and the headers whose base is this action. The first query must
        /// return a row, because its result is written to directly below.
        /// </summary>
        public POCOs.Tasks.TaskActionOverviewExtendRecHelper GetExtendRecHelperData(int taskActionID, int companyID)
        {
            //Get Actual Values
            string sql = string.Format(@"
							SELECT last_recurrence_date AS current_end_recurrence,
									ccs.code||' - '||ccs.description AS current_schedule_description
							FROM task_action_header ah
							JOIN company_cron_schedule ccs ON ccs.schedule_id = ah.recurrence_schedule
							WHERE ah.company_id={1} AND ((ah.task_action_id = {0} AND ah.base_schedule_action_id=0)
							    OR ah.task_action_id = (SELECT  base_schedule_action_id FROM task_action_header WHERE task_action_id = {0}));", taskActionID, companyID);
            POCOs.Tasks.TaskActionOverviewExtendRecHelper helper = base.QueryContext<POCOs.Tasks.TaskActionOverviewExtendRecHelper>(sql).FirstOrDefault();
            //Get Planned Values
            //for scheduled tasks that are already recurring
            sql = string.Format(@"
							 SELECT max(start_date) as current_planned_last_publish_start,max(due_date) as current_planned_last_publish_end
								FROM task_action_header
								WHERE company_id={0} AND (task_action_id = {1} OR base_schedule_action_id = {1});"
                , companyID, taskActionID);
            // An aggregate without GROUP BY always returns one row, so helperDates is set even
            // when nothing matches; in that case both dates are null.
            POCOs.Tasks.TAOERHelper helperDates = base.QueryContext<POCOs.Tasks.TAOERHelper>(sql).FirstOrDefault();
            helper.current_planned_last_publish_start = helperDates.current_planned_last_publish_start;
            helper.current_planned_last_publish_end = helperDates.current_planned_last_publish_end;
            return helper;
        }

        public int GetActionOverviewNumOfTasks(int id)
        {
            // Counts the company_task rows created for the header, whatever their status.
            string sql = String.Format(@"select count(*) from company_task where task_action_header_id = {0};", id);
            return QueryContext<int>(sql).FirstOrDefault();

        }

        #region Log
        public void LogTerminateTaskAction(int taskActionID, int personID, int companyID)
        {
            // The insert goes through QueryContext rather than ExecuteQuery, and action_date is
            // set by now() in the database.
            string sql = string.Format(@"INSERT INTO company_task_action_terminate_history(person_id,task_action_id,action_date,company_id)
                                           VALUES ({0},{1},now(),{2});", personID, taskActionID, companyID);
            base.QueryContext(sql);
        }
        public void LogTaskActionHistory(int taskActionID, TaskActionHistory action_type, int personID, int companyID, string extras = "")
        {
            // extras is placed inside a quoted literal, so null becomes an empty string and single
            // quotes are doubled; "it's" is sent as "it''s" and stored as "it's".
            string sql = string.Format(@"INSERT INTO company_task_action_history(person_id,task_action_id,action_date,action_type,extras,company_id)
                                           VALUES ({0},{1},now(),{2},'{3}',{4});", personID, taskActionID, (int)action_type, (extras ?? string.Empty).Replace("'", "''"), companyID);
            base.QueryContext(sql);
        }
        #endregion
        #endregion

    }
}
