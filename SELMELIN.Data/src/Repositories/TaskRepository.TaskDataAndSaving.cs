/*
 * Loads a task with its related rows, clones a task from a template, saves a task with its child
 * rows, moves a deadline and deletes a task with its nested items. GetTaskDataInfo reads the main
 * row from company_task_back_full and then fills review roles, assignees, comments, materials,
 * feedback, subtasks and the parent task with separate queries on the shared context.conn.
 * GetTaskTemplate reads an existing task, resets its identity fields, optionally copies assignees
 * and material file bytes, and passes the result to SaveTaskDTOWithDetails. SaveTaskDTOWithDetails
 * first removes assignee data that no longer fits the store or assignment type, then inserts or
 * updates inside one transaction, writing child rows through the sibling repositories. It closes
 * the connection when done.
 */
using SynoTo.Data;
using Dapper;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories
{

    public partial class TaskRepository : BTInfra.Data.Dapper.DapperRepository<POCOs.Tasks.Task>, ITaskRepository
    {
        /// <summary>
        /// Get All the data for a Specific Task using it's id (Eager Loading from other Tables)
        /// </summary>
        /// <param name="IsFront">is it for a front logic or for back office logic</param>
        /// <param name="taskID"></param>
        /// <returns></returns>
        public POCOs.Tasks.TaskDTO GetTaskDataInfo(int taskID, bool IsFront = false)
        {

            // With IsFront the row is returned only if its finalize_date is at or after now, or it
            // has no action header (task_action_header_id = 0). Otherwise the empty string adds no
            // condition, so back-office callers also see tasks whose date has passed.
            var isfronttask = IsFront ? " and (A.finalize_date >= now() OR A.task_action_header_id = 0) " : "";

            // FirstOrDefault yields null when no row matches the id or the front filter excludes
            // it. That null is returned unchanged below, so callers must check for it.
            POCOs.Tasks.TaskDTO Task = context.conn.Query<POCOs.Tasks.TaskDTO>(@"SELECT A.*, q.title AS questionnaire_title FROM company_task_back_full A
                                                                           LEFT JOIN questionnaire q ON q.questionnaire_id = A.questionnaire_id
                                                                           WHERE A.task_id = " + taskID + " " + isfronttask + "; ").ToList().FirstOrDefault();
            // These collect the child tasks and the parent task separately before both are
            // appended to Task.RelatedTasks.
            List<POCOs.Tasks.RelatedTaskDTO> SelectedRelatedTasks = new List<POCOs.Tasks.RelatedTaskDTO>();
            List<POCOs.Tasks.RelatedTaskDTO> SelectedRelatedTasksParents = new List<POCOs.Tasks.RelatedTaskDTO>();
            // default(DateTime) is 0001-01-01 00:00. It serves as the marker for an unset date
            // when the nullable date fields are cleaned at the end.
            DateTime datetimeDefault = new DateTime();

            try
            {
                // The early return happens before any child query, so a missing or filtered task
                // costs only the one query.
                if (Task == null)
                {
                    return Task;
                }
                // GET Review Data just a single row , not Eager Loading
                if (Task.requires_review == true)
                {

                    // string_agg joins the reviewer role ids of the task's action header into one
                    // text, e.g. roles 3 and 7 give "3,7". If the header has no reviewers,
                    // PostgreSQL returns a single NULL, so review_roles becomes null.
                    Task.review_roles = context.conn.Query<string>("SELECT string_agg((task_action_reviewer.role_id)::text, ','::text) FROM task_action_reviewer WHERE task_action_id = " + Task.task_action_header_id + ";").ToList().FirstOrDefault();
                }
                // Initialised here so the subtask and parent branches can AddRange into it without
                // a null check.
                Task.RelatedTasks = new List<POCOs.Tasks.RelatedTaskDTO>();

                // LIMIT 1 keeps at most one row, so Assignees holds only the single direct
                // assignee even if more rows exist.
                Task.Assignees = context.conn.Query<POCOs.Tasks.TaskAssigneeDTO>("SELECT * FROM company_task_assignee_full WHERE task_id = " + taskID + " LIMIT 1;").ToList();
                // Soft-deleted comments (is_deleted=true) are left out.
                Task.Comments = context.conn.Query<POCOs.Tasks.TaskCommentDTO>("SELECT * FROM company_task_comment_full WHERE task_id = " + taskID + " AND is_deleted=false;").ToList();
                // A UNION of two sources with the same column shape. The first gives the task's
                // own files, with task_action_id 0 and is_action_material false. The second gives
                // the action header's support files, with task_id 0 and is_action_material true.
                // Those are kept when smart attach is off, or when it is on but the view reports
                // the literal no-info text. UNION drops duplicate rows, and the save path later
                // skips rows flagged as action materials.
                Task.Materials = context.conn.Query<POCOs.Tasks.TaskMaterial>("SELECT company_task_material.material_id,"
                                + " company_task_material.task_id,"
                                + " 0 AS task_action_id,"
                                + " company_task_material.file_name, "
                                + " company_task_material.file_extension,"
                                + " is_action_overview,"
                                + " FALSE AS is_action_material "
                                + " FROM company_task_material "
                                + " WHERE company_task_material.task_id = " + taskID
                                + " UNION "
                                + " SELECT "
                                + " task_action_support_material_view.record_id AS material_id,"
                                + " 0 AS task_id, "
                                + " task_action_support_material_view.task_action_header_id AS task_action_id,"
                                + "  task_action_support_material_view.file_name, "
                                + "  task_action_support_material_view.file_extension,"
                                + " FALSE AS is_action_overview,"
                                + " TRUE AS is_action_material"
                                + " FROM task_action_support_material_view"
                                + " WHERE (task_action_support_material_view.smart_attach_materials = false"
                                + " OR ("
                                + " task_action_support_material_view.smart_attach_info = 'No Smart Attach info detected!'"
                                + " AND task_action_support_material_view.smart_attach_materials = true))"
                                + " AND task_action_support_material_view.task_action_header_id = " + Task.task_action_header_id + ";").ToList();
                // History is not loaded here; callers get an empty list, not null.
                Task.Histories = new List<TaskHistoryDTO>();
                // DISTINCT ON(person_id) keeps one row per person, so someone listed several times
                // for the task appears once.
                Task.ElligibleAssignees = context.conn.Query<POCOs.Tasks.TaskEligibleAssigneeDTO>("SELECT DISTINCT ON(person_id) * FROM company_task_eligible_assignee_full WHERE task_id = " + taskID + "; ").ToList();
                // Only feedback rows not marked deleted are returned.
                Task.FeedBacks = context.conn.Query<POCOs.Tasks.TaskFeedback>("SELECT * FROM company_task_feedback WHERE is_deleted = false AND task_id = " + taskID + "; ").ToList();
                Task.RequiredFeedBacks = context.conn.Query<POCOs.Tasks.TaskRequiredFeedback>(" SELECT * FROM company_task_required_feedback WHERE task_id = " + taskID + "; ").ToList();

                #region Massage of the thumbnail Images for each relevant User

                // Each raw thumbnail becomes a displayable string through AssigneeThumbnailURL: an
                // inline base64 image, or the default avatar path when the bytes are null.
                if (Task.Assignees.Count > 0) // Prepare Image for Assignees
                {
                    Task.Assignees.ForEach(x => x.profile_picture_path = AssigneeThumbnailURL(x.image_thumbnail, IsFront));
                }
                if (Task.ElligibleAssignees.Count > 0) //// Prepare Image for Elegible Assignees
                {
                    Task.ElligibleAssignees.ForEach(x => x.profile_picture_path = AssigneeThumbnailURL(x.image_thumbnail, IsFront));
                }
                if (Task.Comments.Count > 0) //// Prepare Image for Comment Owners
                {
                    Task.Comments.ForEach(x => x.profile_picture_path = AssigneeThumbnailURL(x.image_thumbnail, IsFront));
                }

                #endregion

                // PreLoad the SubTasks if any... only 1 Level is Allowed in Current Version ( 23 - 06 - 2020 )
                SelectedRelatedTasks = context.conn.Query<POCOs.Tasks.RelatedTaskDTO>("SELECT company_task.task_id,"
                                                    + "company_task.title,"
                                                    + "company_task.description,"
                                                    + "company_task.store_id,"
                                                    + "company_task_assignee.person_id AS assignee_id "
                                                    + " FROM company_task"
                                                    + " LEFT JOIN company_task_assignee ON company_task_assignee.task_id = company_task.task_id"
                                                    + " WHERE parent_task_id = " + taskID + ";").ToList();
                // Subtasks are the rows whose parent_task_id equals this task. The LEFT JOIN to
                // company_task_assignee returns one row per assignee, so a subtask with two
                // assignees appears twice, and one with none gets the default assignee_id.
                if (SelectedRelatedTasks.Count > 0)
                {
                    SelectedRelatedTasks.ForEach(x => x.is_subtask = true);
                    SelectedRelatedTasks.ForEach(x => x.related_task_id = taskID);
                    Task.RelatedTasks.AddRange(SelectedRelatedTasks);
                    // has_subtasks is set only when at least one child row came back.
                    Task.has_subtasks = true;

                }


                // Only 1 Level is Allowed in Current Version ( 23 - 06 - 2020 )
                if (Task.parent_task_id != 0)
                {
                    // parent_task_id 0 marks a top-level task, so the parent is fetched only for a
                    // child. The same LEFT JOIN can return the parent once per assignee.
                    SelectedRelatedTasksParents = context.conn.Query<POCOs.Tasks.RelatedTaskDTO>("SELECT company_task.task_id,"
                                                    + " company_task.title,"
                                                    + " company_task.description,"
                                                    + " company_task.store_id,"
                                                    + " company_task_assignee.person_id AS assignee_id"
                                                    + " FROM company_task"
                                                    + " LEFT JOIN company_task_assignee ON company_task_assignee.task_id = company_task.task_id"
                                                    + " WHERE company_task.task_id = " + Task.parent_task_id + ";").ToList();
                    if (SelectedRelatedTasksParents.Count > 0)
                    {
                        // Parent entries are flagged is_parent, so clients can tell them from the
                        // is_subtask entries in the same RelatedTasks list.
                        SelectedRelatedTasksParents.ForEach(x => x.is_parent = true);
                        SelectedRelatedTasksParents.ForEach(x => x.related_task_id = taskID);
                        Task.RelatedTasks.AddRange(SelectedRelatedTasksParents);
                    }
                }


                // After both branches, every related entry, child or parent, carries
                // related_task_id equal to taskID.
                if (Task.RelatedTasks != null && Task.RelatedTasks.Count > 0)
                {
                    Task.RelatedTasks.ForEach(x => x.related_task_id = taskID);
                }


                // A date read as 0001-01-01 is treated as unset and becomes null, so clients see
                // no date instead of year one. The same rule applies to start_date and deadline.
                if (Task.visible_from == datetimeDefault)
                {
                    Task.visible_from = null;
                }
                if (Task.start_date == datetimeDefault)
                {
                    Task.start_date = null;
                }
                if (Task.deadline == datetimeDefault)
                {
                    Task.deadline = null;
                }
            }
            catch (Exception e)
            {
                // `throw;` rethrows the original exception with its stack, so callers see the
                // failing query's error.
                string s = e.Message;
                throw;
            }

            return Task;
        }
        /// <summary>
        /// Clones the task taskTemplate.TaskID under taskTemplate.ActionID as a new task. Assignees
        /// are copied only with AssignmentFlag and materials only with MaterialFlag. The clone is
        /// saved and the saved DTO returned.
        /// </summary>
        public POCOs.Tasks.TaskDTO GetTaskTemplate(POCOs.Tasks.TaskTemplateInput taskTemplate, int person_id, int company_id)
        {
            // The new instance is replaced at once by the query result. If TaskID matches no row,
            // Task is null and the first assignment below throws NullReferenceException, so TaskID
            // must exist.
            POCOs.Tasks.TaskDTO Task = new POCOs.Tasks.TaskDTO();
            // Get Initial Task Stub
            Task = context.conn.Query<POCOs.Tasks.TaskDTO>("SELECT * FROM company_task_back_full where task_id = " + taskTemplate.TaskID + "; ").ToList().FirstOrDefault();

            #region Defaults for "Reset Template"
            // task_id 0 sends SaveTaskDTOWithDetails down its unsaved path, which prunes in-memory
            // lists instead of deleting rows. The insert there runs only if Task.State is
            // State.Added, which this method does not set.
            Task.task_action_header_id = taskTemplate.ActionID;
            Task.task_action_header_title = taskTemplate.ActionTitle;
            Task.task_id = 0;
            Task.parent_task_id = 0;
            Task.completion_number = 0;
            Task.dropbox_taken = false;
            Task.status = 10; // TASK_NOTSTARTED
            #endregion

            #region Attach the Relevant Entities according to the Assignment Flag
            if (taskTemplate.AssignmentFlag == true)
            {
                // A Direct task copies its single assignee (LIMIT 1). A DropBox task copies its
                // eligible list instead, and any other assignment type copies no people.
                if (Task.assignment_type == (int)POCOs.Enums.TaskAssignmentType.Direct) // Single Assignee
                {
                    Task.Assignees = context.conn.Query<POCOs.Tasks.TaskAssigneeDTO>("SELECT * FROM company_task_assignee_full WHERE task_id = " + taskTemplate.TaskID + " LIMIT 1;").ToList();
                    Task.Assignees.ForEach(x =>
                    {
                        // task_id and record_id are zeroed so the save inserts fresh rows linked
                        // to the new task. The thumbnail is rendered without IsFront, so the
                        // default argument applies.
                        x.task_id = 0;
                        x.record_id = 0;
                        x.profile_picture_path = AssigneeThumbnailURL(x.image_thumbnail);
                    });
                }
                else if (Task.assignment_type == (int)POCOs.Enums.TaskAssignmentType.DropBox) // Multiple Assignee
                {
                    // Plain DISTINCT removes only fully identical rows. Unlike DISTINCT
                    // ON(person_id) in GetTaskDataInfo, it can keep one person twice if other
                    // columns differ.
                    Task.ElligibleAssignees = context.conn.Query<POCOs.Tasks.TaskEligibleAssigneeDTO>("SELECT DISTINCT * FROM company_task_eligible_assignee_full WHERE task_id = " + taskTemplate.TaskID + "; ").ToList();
                    Task.ElligibleAssignees.ForEach(x =>
                    {
                        x.task_id = 0;
                        x.record_id = 0;
                        x.profile_picture_path = AssigneeThumbnailURL(x.image_thumbnail);
                    });
                }
            }

            #endregion

            #region Extra Workaround for Required Feedback , as it currently dows not comply ( or Load) from the Main View
            // completion_type 1 is the same value SaveTaskDTOWithDetails checks before writing
            // required-feedback rows. Loading them only for that case keeps the copy consistent
            // with what the save will insert.
            if (Task.completion_type == 1)
            {
                Task.RequiredFeedBacks = context.conn.Query<POCOs.Tasks.TaskRequiredFeedback>(" SELECT * FROM company_task_required_feedback WHERE task_id = " + taskTemplate.TaskID + "; ").ToList();
            }
            #endregion

            #region Attach Material Files
            if (taskTemplate.MaterialFlag == true)
            {
                // The action materials come from taskTemplate.ActionID, the new action, not the
                // template's own header. They are filtered only by smart_attach_materials=false,
                // which is narrower than the condition in GetTaskDataInfo.
                Task.Materials = context.conn.Query<POCOs.Tasks.TaskMaterial>("SELECT company_task_material.material_id, company_task_material.task_id, 0 AS task_action_id, "
                                + " company_task_material.file_name, "
                                + " company_task_material.file_extension, "
                                + " is_action_overview, "
                                + " FALSE AS is_action_material FROM company_task_material WHERE company_task_material.task_id = " + taskTemplate.TaskID
                                + " UNION "
                                + " SELECT"
                                + " task_action_support_material_view.record_id AS material_id,"
                                + " 0 AS task_id,"
                                + " task_action_support_material_view.task_action_header_id AS task_action_id,"
                                + " task_action_support_material_view.file_name, "
                                + " task_action_support_material_view.file_extension,"
                                + " FALSE AS is_action_overview,"
                                + " TRUE AS is_action_material"
                                + " FROM task_action_support_material_view WHERE task_action_support_material_view.smart_attach_materials=false AND task_action_support_material_view.task_action_header_id = " + taskTemplate.ActionID + ";").ToList();

                // One ReturningMaterial is reused as a temporary holder for each file's bytes
                // within the loop.
                ReturningMaterial Rm = new ReturningMaterial();

                Task.Materials.ForEach(x =>
                {
                    // The bytes must be fetched while material_id still holds the source id. It is
                    // zeroed two lines later, after which the lookup would use 0.
                    Rm.file_data = materialsFiles.ReturnFileData(x.material_id);
                    x.file_data = Rm.file_data;
                    x.task_id = 0;
                    x.material_id = 0;
                });
            }
            #endregion

            // The returned DTO is the same object, now carrying the new task_id and the new record
            // ids of inserted child rows.
            Task = SaveTaskDTOWithDetails(Task, person_id, company_id);

            return Task;
        }

        /// <summary>
        ///     Represent Image as <data:image/png;base64> , addition for better OOP + Web Client Capacity
        /// </summary>
        /// <param name="IsFront"></param>
        /// <param name="imageBytes"></param>
        /// <returns></returns>
        string AssigneeThumbnailURL(byte[] imageBytes, bool IsFront = false)
        {
            // Null bytes give the relative default avatar path. Otherwise the bytes are wrapped in
            // a data URI labelled PNG whatever their real format, e.g. bytes 1,2,3 give
            // "data:image/png;base64,AQID".
            if (imageBytes == null)
            {
                return "/Images/empty_avatar_icon.jpg";
            }

            return "data:image/png;base64," + Convert.ToBase64String(imageBytes);
        }


        /// <summary>
        /// Compares the stored task with the incoming store and assignment type and deletes stored
        /// assignee rows that would no longer match. It runs only for an existing task, before
        /// SaveTaskDTOWithDetails opens its transaction.
        /// </summary>
        private void CheckForStoreAndAssignmentType(int task_id, int store_id, int assignment_type)
        {

            // If task_id matches no row, taskToUpdate is null and the next line throws, so the
            // task must exist. The two lists are snapshots read before any removal below.
            POCOs.Tasks.TaskDTO taskToUpdate = context.conn.Query<POCOs.Tasks.TaskDTO>("SELECT * FROM company_task_back_full where task_id = " + task_id + "; ").ToList().FirstOrDefault();
            taskToUpdate.Assignees = context.conn.Query<POCOs.Tasks.TaskAssigneeDTO>("SELECT * FROM company_task_assignee_full WHERE task_id = " + task_id + "; ").ToList();
            taskToUpdate.ElligibleAssignees = context.conn.Query<POCOs.Tasks.TaskEligibleAssigneeDTO>("SELECT DISTINCT * FROM company_task_eligible_assignee_full WHERE task_id = " + task_id + "; ").ToList();

            // When the status is anything other than 10, nothing is removed.
            if (taskToUpdate.status == 10) //Only at this state it is allowed to change the Store
            {
                // A store change drops the people tied to the old store. Direct tasks lose their
                // assignees, DropBox tasks their eligible assignees, and other types keep both.
                if (store_id != taskToUpdate.store_id) //changing store id ... delete existing assignees or elegible assignee
                {
                    if (taskToUpdate.assignment_type == (int)POCOs.Enums.TaskAssignmentType.Direct)
                    {
                        if (taskToUpdate.Assignees.Count > 0)
                        {
                            RemoveAllTaskAssignees(task_id);
                        }
                    }
                    else if (taskToUpdate.assignment_type == (int)POCOs.Enums.TaskAssignmentType.DropBox)
                    {
                        if (taskToUpdate.ElligibleAssignees.Count > 0)
                        {
                            RemoveAllTaskEligibleAssigness(task_id);
                        }
                    }
                }
                // A type change drops the list the new type will not use. For example, stored
                // DropBox with incoming Direct deletes the eligible rows. Because the lists are
                // snapshots, a store change plus a switch away from Direct can call
                // RemoveAllTaskAssignees twice.
                if (taskToUpdate.assignment_type != assignment_type) // Changing assignment type (from Single to Multiple etc)
                {
                    if (assignment_type == (int)POCOs.Enums.TaskAssignmentType.Direct) // from multiple to single 
                    {
                        if (taskToUpdate.ElligibleAssignees.Count > 0)
                        {
                            RemoveAllTaskEligibleAssigness(task_id);
                        }
                    }
                    else // From Single to Multiple
                    {
                        if (taskToUpdate.Assignees.Count > 0)
                        {
                            RemoveAllTaskAssignees(task_id);
                        }
                    }
                }
            }

        }
        /// <summary>
        /// For a task with no id yet, only the in-memory lists are pruned. A Direct task keeps only
        /// Assignees and a DropBox task only ElligibleAssignees, so the save inserts just the
        /// matching list. The list that is checked must not be null, since Count is read on it.
        /// </summary>
        private void CheckForStoreAndAssignmentTypeUnsavedTask(ref POCOs.Tasks.TaskDTO taskDTO)
        {
            if (taskDTO.assignment_type == (int)POCOs.Enums.TaskAssignmentType.Direct)
            {
                if (taskDTO.ElligibleAssignees.Count > 0)
                {
                    taskDTO.ElligibleAssignees.Clear();
                }
            }
            else if (taskDTO.assignment_type == (int)POCOs.Enums.TaskAssignmentType.DropBox)
            {
                if (taskDTO.Assignees.Count > 0)
                {
                    taskDTO.Assignees.Clear();
                }
            }
        }
        public POCOs.Tasks.TaskAssigneeDTO GetAssigneeBytTaskID(int taskID)
        {
            // Returns the first assignee row for the task, or null if none exists.
            return context.conn.Query<POCOs.Tasks.TaskAssigneeDTO>("SELECT * FROM company_task_assignee_full WHERE task_id = " + taskID + "; ").ToList().FirstOrDefault();
        }
        public POCOs.Tasks.TaskAssigneeDTO GetAssigneeForNotificationByTaskID(int taskID, int companyID)
        {
            // Only the listed columns are read and image_thumbnail is not among them, so the
            // result carries no picture. The company filter returns null for a task of another
            // company.
            return context.conn.Query<POCOs.Tasks.TaskAssigneeDTO>("SELECT record_id, task_id, person_id, store_id, first_name, last_name, employee_code, create_date, last_update, last_user, company_id, position_id, code, description FROM company_task_assignee_full WHERE task_id = " + taskID + " AND company_id = " + companyID + "; ").ToList().FirstOrDefault();
        }
        /// <summary>
        /// Builds an assignee from the person tables rather than from an existing assignment, e.g.
        /// to preview someone before assigning. The LEFT JOINs give one row per company role, and
        /// FirstOrDefault keeps the first.
        /// </summary>
        public POCOs.Tasks.TaskAssigneeDTO GetAssigneeFromPersonID(int person_id, int task_id, bool IsFront = false)
        {
            var query = @"SELECT
                                                person.person_id,
                                                person.first_name,
                                                person.last_name,
                                                person.employee_code,
                                                person_image.image_thumbnail,
                                                company_role.role_id AS position_id,
                                                company_role.code,
                                                company_role.description
                                        FROM person
                                        LEFT JOIN person_company_role ON person_company_role.person_id = person.person_id
                                        LEFT JOIN person_image ON person_image.person_id = person.person_id
                                        LEFT JOIN company_role ON person_company_role.role_id = company_role.role_id
                                        WHERE person.person_id = " + person_id + @";";


            // An unknown person_id gives null here and the next line throws, so the person must
            // exist.
            TaskAssigneeDTO Assignee = context.conn.Query<POCOs.Tasks.TaskAssigneeDTO>(query).ToList().FirstOrDefault();

            Assignee.profile_picture_path = AssigneeThumbnailURL(Assignee.image_thumbnail, IsFront);
            // The query selects no task_id, so the caller's value is attached here.
            Assignee.task_id = task_id;
            return Assignee;
        }
        /// <summary>
        /// Saves a task DTO and its children and returns the same DTO with generated ids.
        /// State.Added inserts the task and all child lists. State.Modified updates the task row
        /// and only rebuilds required feedback. Any other state writes nothing but still commits.
        /// </summary>
        public POCOs.Tasks.TaskDTO SaveTaskDTOWithDetails(POCOs.Tasks.TaskDTO taskDTO, int person_id, int company_id)
        {
            // The entity is built from the DTO before the assignee pruning, so it reflects the
            // incoming values; company_id is overwritten from the parameter inside the
            // transaction.
            POCOs.Tasks.Task Task = new POCOs.Tasks.Task(taskDTO);
            POCOs.Tasks.Task TaskWithCorrectID = new POCOs.Tasks.Task();

            if (taskDTO.task_id != 0) // Cover Task Reset , where the assignment type can be changed paralelly
            {
                CheckForStoreAndAssignmentType(taskDTO.task_id, taskDTO.store_id, taskDTO.assignment_type);
            }
            else
            {
                CheckForStoreAndAssignmentTypeUnsavedTask(ref taskDTO); // Safety Net for the Unsaved Task
            }


            // BeginTransaction requires an open connection, which EnsureOpenConnection provides.
            EnsureOpenConnection();

            using (var transaction = context.conn.BeginTransaction())
            {
                try
                {
                    Task.company_id = company_id;

                    if (taskDTO.State == State.Added)
                    {
                        Task.is_new = true;
                        // Insert returns the entity with its generated task_id. That id is copied
                        // back to the DTO so every child row below references the new task.
                        TaskWithCorrectID = Insert(Task);

                        taskDTO.task_id = TaskWithCorrectID.task_id;


                        ///Save All the Required Feedback Material Types        
                        if (taskDTO.completion_type == 1) // Required feedback eason
                        {
                            // Each requested file type becomes one row with min_required_count 1.
                            // The row takes company_id from the DTO, not from the company_id
                            // parameter. The generated record_id is written back onto the DTO
                            // entry.
                            foreach (var Rf in taskDTO.RequiredFeedBacks)
                            {
                                TaskRequiredFeedback ReqvFeedBack = new TaskRequiredFeedback();
                                ReqvFeedBack.task_id = taskDTO.task_id;
                                ReqvFeedBack.company_id = taskDTO.company_id;
                                ReqvFeedBack.file_type = Rf.file_type;
                                ReqvFeedBack.min_required_count = 1;
                                ReqvFeedBack.create_user = person_id;
                                ReqvFeedBack.last_user = person_id;
                                TaskRequiredFeedback TrF = requiredfeedbacks.Insert(ReqvFeedBack);
                                Rf.record_id = TrF.record_id;
                            }
                        }

                        #region Add Multiple Assignees to the New Task ( Multiple Assignees )
                        // Each assignee takes the task's store and company. record_id is zeroed so
                        // the insert assigns a new id, which is then written back. A null list is
                        // skipped.
                        if (taskDTO.Assignees != null)
                        {
                            foreach (var A in taskDTO.Assignees)
                            {
                                A.task_id = taskDTO.task_id;
                                A.company_id = company_id;
                                A.store_id = taskDTO.store_id;
                                A.record_id = 0;
                                TaskAssignee TaskAss = assignees.Insert(new TaskAssignee(A));
                                A.record_id = TaskAss.record_id;
                            }
                        }

                        #endregion

                        #region Add Multiple Eligible Assignees to the New Task ( Single Assignee )
                        // Eligible assignees follow the same pattern through the elassigneed
                        // repository.
                        if (taskDTO.ElligibleAssignees != null)
                        {
                            foreach (var A in taskDTO.ElligibleAssignees)
                            {
                                A.task_id = taskDTO.task_id;
                                A.company_id = company_id;
                                A.store_id = taskDTO.store_id;
                                A.record_id = 0;
                                TaskEligibleAssignee TaskEligAss = elassigneed.Insert(new TaskEligibleAssignee(A));
                                A.record_id = TaskEligAss.record_id;
                            }
                        }

                        #endregion

                        #region Add Multiple Task Materials to the New Task
                        if (taskDTO.Materials != null)
                        {
                            foreach (var M in taskDTO.Materials)
                            {
                                // Only the task's own files are stored; action materials belong to
                                // the action header and are skipped. The metadata row is inserted
                                // first, because its generated material_id is the key under which
                                // InsertFile stores the bytes.
                                if (M.is_action_material == false) // Don't do anything for the Action Materials... Just skip
                                {
                                    M.task_id = taskDTO.task_id;
                                    M.company_id = company_id;
                                    M.material_id = 0;

                                    TaskMaterial TaskMat = materials.Insert(M);
                                    M.material_id = TaskMat.material_id;

                                    ReturningMaterial RM = new ReturningMaterial();
                                    RM.material_id = M.material_id;
                                    RM.file_data = M.file_data;
                                    materialsFiles.InsertFile(RM);
                                }
                            }
                        }
                        #endregion

                    }
                    else if (taskDTO.State == State.Modified)
                    {
                        // Only the task row and required feedback change on this path; assignees
                        // and materials in the DTO are not written.
                        TaskWithCorrectID = Update(Task);

                        if (taskDTO.completion_type == 1) // Required feedback Reason
                        {
                            // Old rows are deleted only when the incoming list is non-empty. With
                            // completion_type 1 and an empty list, nothing is deleted or inserted
                            // and the stored rows remain. RequiredFeedBacks must not be null,
                            // since Count is read.
                            if (taskDTO.RequiredFeedBacks.Count > 0) // Just do some cleaning
                            {
                                requiredfeedbacks.DeleteAllRequiredFeedbackTypes(taskDTO.task_id); //Bulk Cleaning of the Existing Material Types
                            }

                            foreach (var Rf in taskDTO.RequiredFeedBacks)
                            {
                                TaskRequiredFeedback ReqvFeedBack = new TaskRequiredFeedback();
                                ReqvFeedBack.task_id = taskDTO.task_id;
                                ReqvFeedBack.company_id = taskDTO.company_id;
                                ReqvFeedBack.file_type = Rf.file_type;
                                ReqvFeedBack.min_required_count = 1;
                                ReqvFeedBack.create_user = person_id;
                                ReqvFeedBack.last_user = person_id;
                                requiredfeedbacks.Insert(ReqvFeedBack);
                            }
                        }
                        else                                        //  Just do some cleaning if any
                        {
                            // When the task no longer requires feedback, stored rows are removed
                            // only if the incoming list still holds entries.
                            if (taskDTO.RequiredFeedBacks.Count > 0) // Just do some cleaning
                            {
                                requiredfeedbacks.DeleteAllRequiredFeedbackTypes(taskDTO.task_id); //Bulk Cleaning of the Existing Material Types
                            }
                        }
                    }

                    transaction.Commit();
                }
                catch (Exception e)
                {
                    // The transaction is rolled back and the exception is thrown again, so callers
                    // see the failure.
                    transaction.Rollback();
                    throw e;
                }
                finally
                {
                    // The connection is closed after every save, successful or not.
                    this.context.conn.Close();
                }

            }

            return taskDTO;
        }


        /// <summary>
        /// Moves a task's deadline and returns its list-item summary. The date is written in
        /// round-trip ("o") format. The update is limited to rows of the given company, while the
        /// follow-up read is filtered by task_id only.
        /// </summary>
        public POCOs.StoreTaskListItemDetails ChangeEndDateOfExistingTask(int task_id, DateTime new_end_date, int person_id,
                                                                                          int companyID)
        {
            this.ExecuteQuery($"update company_task set deadline = '{new_end_date.ToString("o")}', last_update= utcnow(), last_user = {person_id} where company_id = {companyID} and task_id = {task_id}");
            // The read excludes status 70, so such a task yields null even after its deadline is
            // updated. task_code pads the id to 8 digits, e.g. 123 becomes "00000123". The
            // assignee join can return several rows, of which the first is kept.
            return context.conn.Query<POCOs.StoreTaskListItemDetails>(" SELECT\r\n\t                                       company_task.task_id,\r\n                                           lpad(company_task.task_id::text, 8, '0'::text) AS task_code,\r\n                                           company_task.title as task_title,\r\n                                           company_task.parent_task_id,\r\n\t                                       company_task.store_id,\r\n\t                                       company_store_area_stores.store_area_id as area_id,\r\n                                           company_task_assignee.person_id as assignee_id,\r\n                                           company_task.task_action_header_id,\r\n                                           company_task.deadline as end_date\r\n                                           FROM\r\n\t                                        company_task\r\n                                           LEFT JOIN company_store_area_stores ON company_task.store_id = company_store_area_stores.store_id\r\n                                           LEFT JOIN company_task_assignee ON company_task_assignee.task_id = company_task.task_id\r\n                                           WHERE company_task.status != 70\r\n                                           AND company_task.task_id = " + task_id + ";").ToList().FirstOrDefault();

        }


        /// <summary>
        /// Acts only when the entity's State is Deleted, and does nothing otherwise. The task row
        /// is deleted first, then each nested collection item through its own repository. Every
        /// collection must be non-null, since each is enumerated directly.
        /// </summary>
        public void DeleteDataDeepTransaction(POCOs.Tasks.Task taskTodelete)
        {
            POCOs.Tasks.Task Task = new POCOs.Tasks.Task();
            if (taskTodelete.State == State.Deleted)
            {
                this.Delete(taskTodelete);

                /******************
                 * Iterate ALl the Nested Items
                 **************/

                foreach (var ent in taskTodelete.Comments)
                {
                    this.comments.Delete(ent);
                }

                foreach (var ent in taskTodelete.Assignees)
                {
                    this.assignees.Delete(ent);
                }

                foreach (var ent in taskTodelete.FeedBacks)
                {
                    this.feedbacks.Delete(ent);
                }


                foreach (var ent in taskTodelete.Followers)
                {
                    this.followers.Delete(ent);
                }

                foreach (var ent in taskTodelete.Reviews)
                {
                    this.reviews.Delete(ent);
                }

                foreach (var ent in taskTodelete.Reviewers)
                {
                    this.reviewers.Delete(ent);
                }

                foreach (var ent in taskTodelete.ElligibleAssignees)
                {
                    this.elassigneed.Delete(ent);
                }


                foreach (var ent in taskTodelete.Histories)
                {
                    this.histories.Delete(ent);
                }

                foreach (var ent in taskTodelete.RequiredFeedBacks)
                {
                    this.requiredfeedbacks.Delete(ent);
                }
            }
        }
    }
}
