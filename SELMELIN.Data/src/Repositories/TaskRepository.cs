/*
 * Stores and reads tasks through Dapper, and exposes one child repository per related table
 * (assignees, feedback, materials, history and others) as public fields built in each constructor.
 * The SQL strings in the SQLs region feed the base repository's insert, select, count, update and
 * delete. The other methods build SQL text with the values formatted in. They change pinning,
 * parent links, time and status directly, and soft-delete feedback, resetting the task once none
 * is left. The two detail builders load subtasks first, then the main task, and return early when
 * the main task is not found, so callers can get a partly filled result.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Data.SqlClient;
using System.Data.Common;
using System.Collections.Generic;
using Dapper;
using BTInfra.Data;
using BTInfra.Data.Dapper;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using SELMELIN.POCOs.Tasks;
using SELMELIN.Data.Entity;

namespace SELMELIN.Data.Repositories
{
    public partial class TaskRepository : DapperRepository<SELMELIN.POCOs.Tasks.Task>, ITaskRepository
    {
        /// <summary>
        /// Child repositories, one per related table, all created in the constructors. Most are
        /// keyed on record_id; feedbacks use feedback_id, reviews use review_id, and materials and
        /// material files use material_id.
        /// </summary>
        public TaskManagerAssigneeRepository managerAssignees;
        public TaskAssigneeRepository assignees;
        public TaskCommentRepository comments;
        public TaskFeedbackRepository feedbacks;
        public TaskFollowerRepository followers;
        public TaskReminderRepository reminders;
        public TaskReviewerRepository reviewers;
        public TaskReviewRepository reviews;
        public TaskMaterialRepository materials;
        public TaskMaterialFileRepository materialsFiles;
        public TaskHistoryRepository histories;
        public TaskRequiredFeedbackRepository requiredfeedbacks;
        public TaskEligibleAssigneewRepository elassigneed;
        public TaskPendingMaterialRepository pendingMaterials;
        /// <summary>
        /// Used only to build the PersonManager that adds images and materials to task lists in the
        /// two detail builders.
        /// </summary>
        private ApplicationDbContext db { get; set; }

        /// <summary>
        /// Every child repository shares the main connection string except materialsFiles, which
        /// gets the separate files connection and provider.
        /// </summary>
        public TaskRepository(string connstr, string providerName, string dbFilesConnString, string dbFilesProvider, string keyColumn, ApplicationDbContext dbCtx)
            : base(connstr, providerName, keyColumn)
        {
            assignees = new TaskAssigneeRepository(connstr, providerName, "record_id");
            comments = new TaskCommentRepository(connstr, providerName, "record_id");
            feedbacks = new TaskFeedbackRepository(connstr, providerName, "feedback_id");
            followers = new TaskFollowerRepository(connstr, providerName, "record_id");
            reviewers = new TaskReviewerRepository(connstr, providerName, "record_id");
            reviews = new TaskReviewRepository(connstr, providerName, "review_id");
            materials = new TaskMaterialRepository(connstr, providerName, "material_id");
            // Material file content goes to a different database here, so removing a material
            // touches two connections (see RemoveTaskMaterialFromComapnyTask).
            materialsFiles = new TaskMaterialFileRepository(dbFilesConnString, dbFilesProvider, "material_id");
            histories = new TaskHistoryRepository(connstr, providerName, "record_id");
            reminders = new TaskReminderRepository(connstr, providerName, "record_id");
            requiredfeedbacks = new TaskRequiredFeedbackRepository(connstr, providerName, "record_id");
            elassigneed = new TaskEligibleAssigneewRepository(connstr, providerName, "record_id");
            managerAssignees = new TaskManagerAssigneeRepository(connstr, providerName, "record_id");
            pendingMaterials = new TaskPendingMaterialRepository(connstr, providerName, "record_id");
            db = dbCtx;
        }

        /// <summary>
        /// All child repositories share the same DapperContext instance as this repository, so they
        /// use the same connection object.
        /// </summary>
        public TaskRepository(DapperContext ctx, string keyColumn, ApplicationDbContext dbCtx)
            : base(ctx, keyColumn)
        {
            assignees = new TaskAssigneeRepository(ctx, "record_id");
            comments = new TaskCommentRepository(ctx, "record_id");
            feedbacks = new TaskFeedbackRepository(ctx, "feedback_id");
            followers = new TaskFollowerRepository(ctx, "record_id");
            reviewers = new TaskReviewerRepository(ctx, "record_id");
            reviews = new TaskReviewRepository(ctx, "review_id");
            materials = new TaskMaterialRepository(ctx, "material_id");
            materialsFiles = new TaskMaterialFileRepository(ctx, "material_id");
            histories = new TaskHistoryRepository(ctx, "record_id");
            reminders = new TaskReminderRepository(ctx, "record_id");
            requiredfeedbacks = new TaskRequiredFeedbackRepository(ctx, "record_id");
            elassigneed = new TaskEligibleAssigneewRepository(ctx, "record_id");
            managerAssignees = new TaskManagerAssigneeRepository(ctx, "record_id");
            pendingMaterials = new TaskPendingMaterialRepository(ctx, "record_id");
            db = dbCtx;
        }

        /// <summary>
        /// This overload takes no ApplicationDbContext and does not assign db. Material files use
        /// the main connection string here rather than a separate files connection.
        /// </summary>
        public TaskRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
            assignees = new TaskAssigneeRepository(connstr, providerName, "record_id");
            comments = new TaskCommentRepository(connstr, providerName, "record_id");
            feedbacks = new TaskFeedbackRepository(connstr, providerName, "feedback_id");
            followers = new TaskFollowerRepository(connstr, providerName, "record_id");
            managerAssignees = new TaskManagerAssigneeRepository(connstr, providerName, "record_id");
            materials = new TaskMaterialRepository(connstr, providerName, "material_id");
            reviewers = new TaskReviewerRepository(connstr, providerName, "record_id");
            reviews = new TaskReviewRepository(connstr, providerName, "review_id");
            materialsFiles = new TaskMaterialFileRepository(connstr, providerName, "material_id");
            histories = new TaskHistoryRepository(connstr, providerName, "record_id");
            reminders = new TaskReminderRepository(connstr, providerName, "record_id");
            requiredfeedbacks = new TaskRequiredFeedbackRepository(connstr, providerName, "record_id");
            elassigneed = new TaskEligibleAssigneewRepository(connstr, providerName, "record_id");
            pendingMaterials = new TaskPendingMaterialRepository(connstr, providerName, "record_id");
        }

        #region SQLs
        /// <summary>
        /// Selects from company_task_view rather than the table, so the listed columns can include
        /// view-only fields. The {where} token stands in for the filter clause.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @" SELECT is_personal_task,file_uploaded,questionnaire_id,task_action_header_id,is_new,required_file_type,completion_type,allow_subtask_creation,allow_main_reassignment,task_id,completion_number,parent_task_id,title,description,limitations,status,assignment_type,priority,tags,start_date,deadline,release_date,create_user,last_update,last_user,company_id,visible_from,store_id,estimated_time,task_template_id,requires_review,user_actual_time,is_sent_to_gatekeeper,dropbox_taken,task_type,store_description,created_by_answer_id,base_task_template_id,is_pinned,allow_completion_steping
							FROM company_task_view {where}  ";
            }
        }

        /// <summary>
        /// Counts rows of the company_task table, not the view that selectSql reads. A filter used
        /// for both must name only columns that exist in company_task.
        /// </summary>
        public override string countSql
        {
            get
            {
                return " SELECT count(*) FROM company_task {where}";
            }
        }

        /// <summary>
        /// Timestamps are set by the database: create_date and last_update both come from utcnow().
        /// The RETURNING list gives back the generated task_id. file_uploaded, questionnaire_id,
        /// is_new and required_file_type are written but not returned, so an inserted object read
        /// back from this statement lacks them.
        /// </summary>
        public override string insertSql
        {
            get
            {
                return @"   INSERT INTO company_task(is_personal_task,file_uploaded,questionnaire_id,task_action_header_id,is_new,parent_task_id,title,description,limitations,status,assignment_type,priority,tags,start_date,deadline,release_date,create_date,create_user,last_update,last_user,company_id,visible_from,department,store_id,estimated_time,task_template_id,completion_type,required_file_type,requires_review,user_actual_time,allow_main_reassignment,allow_subtask_creation,is_sent_to_gatekeeper,task_type,created_by_answer_id,is_pinned,allow_completion_steping,base_task_template_id)
                            VALUES (:is_personal_task,:file_uploaded,:questionnaire_id,:task_action_header_id,:is_new,:parent_task_id,:title,:description,:limitations,:status,:assignment_type,:priority,:tags,:start_date,:deadline,:release_date,utcnow(),:create_user,utcnow(),:last_user,:company_id,:visible_from,:department,:store_id,:estimated_time,:task_template_id,:completion_type,:required_file_type,:requires_review,:user_actual_time,:allow_main_reassignment,:allow_subtask_creation,:is_sent_to_gatekeeper,:task_type,:created_by_answer_id,:is_pinned,:allow_completion_steping,:base_task_template_id)
                            RETURNING is_personal_task,task_action_header_id,parent_task_id,task_id,title,description,limitations,status,assignment_type,priority,tags,start_date,deadline,release_date,create_date,create_user,last_update,last_user,company_id,visible_from,department,store_id,estimated_time,task_template_id,completion_type,user_actual_time,requires_review,allow_main_reassignment,allow_subtask_creation,is_sent_to_gatekeeper,task_type,created_by_answer_id,base_task_template_id,is_pinned,allow_completion_steping
                             ";
            }
        }

        /// <summary>
        /// An update through this statement leaves is_personal_task, file_uploaded,
        /// questionnaire_id, is_new, completion_number, create_date and create_user unchanged.
        /// Those fields are changed only by the dedicated methods below. The row is matched on
        /// task_id alone.
        /// </summary>
        public override string updateSql
        {
            get
            {
                return @"UPDATE company_task SET task_action_header_id=:task_action_header_id,parent_task_id=:parent_task_id,title =:title,description =:description,limitations =:limitations,status =:status,assignment_type =:assignment_type,priority =:priority,tags=:tags,start_date=:start_date,deadline=:deadline,release_date=:release_date,last_update =utcnow(),last_user =:last_user ,company_id =:company_id, store_id = :store_id, visible_from = :visible_from, department = :department, estimated_time=:estimated_time, task_template_id =:task_template_id, completion_type = :completion_type, required_file_type = :required_file_type, requires_review = :requires_review, user_actual_time = :user_actual_time, allow_subtask_creation = :allow_subtask_creation, allow_main_reassignment = :allow_main_reassignment, is_sent_to_gatekeeper = :is_sent_to_gatekeeper, task_type= :task_type ,created_by_answer_id = :created_by_answer_id, base_task_template_id = :base_task_template_id, is_pinned=:is_pinned, allow_completion_steping=:allow_completion_steping WHERE task_id = :task_id";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"
                    DELETE FROM company_task WHERE task_id = :task_id
                ";
            }
        }
        #endregion


        /// <summary>
        /// Formats the bool into the SQL as True or False, which PostgreSQL accepts as boolean
        /// literals. It also stamps last_update and last_user with the given person.
        /// </summary>
        public void SetTaskPinnedStatus(int task_id, int person_id, bool is_pinned)
        {
            ExecuteQuery(string.Format("UPDATE company_task SET is_pinned = {0}, last_update = utcnow(), last_user = {1} WHERE task_id = {2};", is_pinned, person_id, task_id));
        }

        /// <summary>
        /// Creates a new task from the DTO and links it to the existing related task. With
        /// is_subtask set, the new task's parent is related_task_id. With is_parent set, the
        /// existing task is re-parented under the new one. Both flags can apply together. For
        /// example, related_task_id 7 with is_parent set and a new id of 42 makes task 7's
        /// parent_task_id 42.
        /// </summary>
        public RelatedTaskDTO InsertNonExistedRelatedTask(SELMELIN.POCOs.Tasks.RelatedTaskDTO relatedTask, int personID)
        {
            SELMELIN.POCOs.Tasks.Task task = new SELMELIN.POCOs.Tasks.Task();
            SELMELIN.POCOs.Tasks.Task generatedTask = new SELMELIN.POCOs.Tasks.Task();
            task.store_id = relatedTask.store_id;
            task.title = relatedTask.title;
            task.description = relatedTask.description;
            // Priority, status, completion type and empty limitations and tags are fixed here.
            // Only store, title, description and parent come from the DTO.
            task.priority = 10;
            task.status = 10;
            task.limitations = string.Empty;
            task.tags = string.Empty;
            // The three dates are DateTime.MinValue rather than null, so the row gets that value
            // in visible_from, start_date and deadline.
            task.visible_from = default(DateTime);
            task.start_date = default(DateTime);
            task.deadline = default(DateTime);
            task.completion_type = (int)Enums.CompletionType.MarkAsCompleted;

            // A parent_task_id of 0 marks a top-level task. The detail builders find subtasks by
            // matching parent_task_id to a task id.
            if (relatedTask.is_subtask)
            {
                task.parent_task_id = relatedTask.related_task_id;
            }
            else
            {
                task.parent_task_id = 0;
            }

            // The insert must run first, because the task_id it returns is needed both for the
            // result and for the re-parenting below.
            generatedTask = Insert(task);
            SELMELIN.POCOs.Tasks.RelatedTaskDTO generatedRelatedTask = new RelatedTaskDTO();

            generatedRelatedTask.title = generatedTask.title;
            generatedRelatedTask.task_id = generatedTask.task_id;
            generatedRelatedTask.related_task_id = relatedTask.related_task_id;
            generatedRelatedTask.description = generatedTask.description;
            generatedRelatedTask.is_subtask = relatedTask.is_subtask;
            generatedRelatedTask.is_parent = relatedTask.is_parent;

            // The relation update runs only after the insert. Note the argument order: the new
            // task id becomes the parent value written onto the related task's row.
            if (generatedRelatedTask.is_parent)
            {
                UpdateTaskRelation(generatedRelatedTask.task_id, generatedRelatedTask.related_task_id, personID);
            }

            return generatedRelatedTask;

        }

        /// <summary>
        /// Writes task_id as the parent_task_id of the row whose id is related_task_id, and records
        /// personID as last_user. The first argument is therefore the new parent, not the row being
        /// changed.
        /// </summary>
        public void UpdateTaskRelation(int task_id, int related_task_id, int personID)
        {

            ExecuteQuery(string.Format("UPDATE company_task SET parent_task_id = {0} , last_update = utcnow(), last_user = {1} WHERE task_id = {2}", task_id, personID, related_task_id));
        }

        /// <summary>
        /// Overwrites user_actual_time with the given minutes rather than adding to it. Returns the
        /// input value whether or not a row matched.
        /// </summary>
        public int UpdateActualTimeOfTask(int task_id, int minutes)
        {
            string updateSql = string.Format("UPDATE company_task SET user_actual_time = {0} WHERE task_id = {1}", minutes, task_id);
            ExecuteQuery(updateSql);
            return minutes;
        }

        /// <summary>
        /// Soft-deletes one feedback record and then checks whether the task still has any live
        /// feedback. Returns the feedback_id taken from the input, not a value read back from the
        /// database.
        /// </summary>
        public int RemoveCompanyTaskFeedback(TaskFeedback taskFeedback, int personID)
        {
            // The row is matched on both feedback_id and task_id, so a feedback id paired with the
            // wrong task changes nothing.
            feedbacks.ExecuteQuery(string.Format("update company_task_feedback set is_deleted = true , last_update = utcnow(), last_user = {0} where feedback_id = {1} and task_id = {2};", personID, taskFeedback.feedback_id, taskFeedback.task_id));

            // This check must run after the soft delete, or the feedback just removed would still
            // be counted. It runs on this repository's connection, while the delete ran through
            // the feedbacks repository.
            if (context.conn.Query<int>(string.Format(" SELECT feedback_id from company_task_feedback WHERE is_deleted = false AND task_id = {0};", taskFeedback.task_id)).ToList().Count == 0)
            {
                // With no live feedback left, the task returns to Assigned, file_uploaded is
                // cleared and completion_number is set to 90.
                ExecuteQuery(string.Format("UPDATE company_task SET status = {0}, completion_number = 90, file_uploaded = false, last_user = {1}, last_update = utcnow() WHERE task_id = {2}", (int)Enums.TaskStatus.Assigned, personID, taskFeedback.task_id));
            }

            return taskFeedback.feedback_id;
        }

        /// <summary>
        /// Always clears file_uploaded. The task is also reset to Assigned with completion_number
        /// 90, but only when no undeleted feedback remains.
        /// </summary>
        public void RefreshTaskFileStatusAfterFileRemoval(int task_id, int person_id)
        {
            // The filter is passed as raw SQL text without the WHERE keyword. Only feedback with
            // is_deleted = false counts.
            int feedbackCount = feedbacks.GetTotalCount($"task_id = {task_id} AND is_deleted = false");
            string updateSql = string.Empty;

            // For example, a task with two live feedback files keeps its status and completion
            // number; only file_uploaded changes. A task with none is reset.
            if (feedbackCount == 0)
            {
                updateSql = string.Format("UPDATE company_task SET file_uploaded = false, completion_number = 90, status = {0}, last_update = utcnow(), last_user = {1} WHERE task_id = {2};", (int)Enums.TaskStatus.Assigned, person_id, task_id);
            }
            else
            {
                updateSql = string.Format("UPDATE company_task SET file_uploaded = false, last_update = utcnow(), last_user = {0} WHERE task_id = {1};", person_id, task_id);
            }
            ExecuteQuery(updateSql);
        }

        /// <summary>
        /// Removes the material row for this task, then the stored file row with the same
        /// material_id. Returns the material id it was given.
        /// </summary>
        public int RemoveTaskMaterialFromComapnyTask(int materialID, int taskID)
        {
            materials.Delete(new SELMELIN.POCOs.Tasks.TaskMaterial { material_id = materialID, task_id = taskID });
            // The file row is matched on material_id only. The task id is not part of this delete.
            materialsFiles.Delete(new SELMELIN.POCOs.Tasks.TaskMaterial { material_id = materialID });
            return materialID;
        }

        /// <summary>
        /// The where argument is appended after store_id = n, so it must be empty or begin with a
        /// connector such as AND. The join to company_task is what supplies store_id.
        /// </summary>
        public List<TaskHistory> GetHistoryByStoreId(int store_id, string where)
        {
            string query = string.Format(" SELECT * from company_task_history join company_task on company_task.task_id = company_task_history.task_id where store_id = {0} {1};", store_id, where);
            return context.conn.Query<TaskHistory>(query).ToList();
        }

        /// <summary>
        /// The where argument goes straight after WHERE, so it must be a complete condition; an
        /// empty string leaves WHERE with nothing after it. Each history action becomes one event
        /// whose start and end are both the action date.
        /// </summary>
        public List<CalendarEvent> GetCalendarEvents(string where, bool isPersonal)
        {
            string sql = string.Empty;
            // The two queries differ only in their text columns. The team view puts the person's
            // full name before the action code in title and uses the name alone as title_hover.
            // The personal view uses the action code for both.
            if (!isPersonal)
            {
                // The avatar falls back to a fixed image path when the person has no thumbnail
                // row, because the LEFT JOIN yields null and coalesce picks the second value.
                sql = string.Format(@"SELECT
                                                	person.first_name || ' ' || person.last_name || ' ' || sys_mytask_action_type.code as title,
                                                	company_task.task_id as id,
                                                	coalesce('data:image/png;base64,' || encode(person_image.image_thumbnail,'base64'),'/Images/empty_avatar_icon.jpg'),
                                                	'#039be5' color ,
                                                company_task_history.action_date as start,
                                                company_task_history.action_date as end,
                                                person.first_name || ' ' || person.last_name AS title_hover
                                                FROM
                                                	company_task_history
                                                JOIN company_task ON company_task.task_id = company_task_history.task_id
                                                JOIN person ON person.person_id = company_task_history.person_id
                                                LEFT JOIN person_image ON person_image.person_id = person.person_id
                                                join sys_mytask_action_type on sys_mytask_action_type.action_id = company_task_history.action_type
                                                where {0};", where);
            }
            else
            {
                sql = string.Format(@"SELECT
                                                	sys_mytask_action_type.code  as title,
                                                	company_task.task_id as id,
                                                	coalesce('data:image/png;base64,' || encode(person_image.image_thumbnail,'base64'),'/Images/empty_avatar_icon.jpg'),
                                                	'#039be5' color ,
                                                company_task_history.action_date as start,
                                                company_task_history.action_date as end,
                                                sys_mytask_action_type.code  AS title_hover
                                                FROM
                                                	company_task_history
                                                JOIN company_task ON company_task.task_id = company_task_history.task_id
                                                JOIN person ON person.person_id = company_task_history.person_id
                                                LEFT JOIN person_image ON person_image.person_id = person.person_id
                                                join sys_mytask_action_type on sys_mytask_action_type.action_id = company_task_history.action_type
                                                where {0};", where);
            }
            // Runs through QueryContext, while most other methods in this class call
            // context.conn.Query directly.
            return QueryContext<CalendarEvent>(sql).ToList();
        }

        /// <summary>
        /// Builds a task's detail view for one person. It loads the subtasks released before now,
        /// then the main task, which must be visible and either assigned to the person or open to
        /// them as an eligible assignee. Then it adds materials, feedback, review roles and actual
        /// time. When the main task is not found, the result keeps the subtask list, TaskViewDTO
        /// stays null and review_roles is not set.
        /// </summary>
        public TaskViewFullDTO GetTaskViewFullDTOByTaskID(int taskID, int company_id, int person_id)
        {
            TaskViewFullDTO taskViewFullDTO = new TaskViewFullDTO();
            PersonManager personManager = new PersonManager(db);
            bool requireReviewer = false;

            // The joins to assignees, eligible assignees and feedback can give several rows per
            // subtask. DISTINCT ON task_id keeps one row each. The release cutoff is the server's
            // local time in round-trip format.
            string sqlQuery = string.Concat(" SELECT distinct on (company_task_view.task_id) company_task_view.task_id,coalesce(company_task_feedback.feedback_id, 0) feedback_id,coalesce(company_task_feedback.file_name, '') feedback_filename,company_task_view.*,coalesce(company_task_assignee.person_id,0) assignee_person_id,coalesce(company_task_eligible_assignee.person_id,0) ",
                "FROM company_task_view left join company_task_eligible_assignee on company_task_view.task_id = company_task_eligible_assignee.task_id and coalesce(company_task_eligible_assignee.person_id,0) > 0 ",
                "left  join company_task_assignee on company_task_view.task_id = company_task_assignee.task_id and coalesce(company_task_assignee.person_id,0) > 0  left join company_task_feedback on company_task_feedback.task_id = company_task_view.task_id ",
                "where parent_task_id = ", taskID,
                " and company_task_view.release_date < '", DateTime.Now.ToString("o"),
                "' and company_task_view.company_id = ", company_id);

            taskViewFullDTO.ListTaskViewDTO = context.conn.Query<SELMELIN.POCOs.Tasks.Task>(sqlQuery).ToList();

            // The person filter matches either the eligible-assignee or the assignee join. Several
            // joined rows can match, and FirstOrDefault keeps the first.
            taskViewFullDTO.TaskViewDTO = context.conn.Query<SELMELIN.POCOs.Tasks.Task>(string.Concat(" SELECT company_task_view.*,task_action_header.title task_action_name, task_action_header.description task_action_description FROM company_task_view left join task_action_header on company_task_view.task_action_header_id = task_action_header.task_action_id left join company_task_eligible_assignee on company_task_view.task_id = company_task_eligible_assignee.task_id left join company_task_assignee on company_task_view.task_id = company_task_assignee.task_id where company_task_view.task_id = ", taskID, " and company_task_view.visible_from < '", DateTime.Now.ToString("o"), "' and (company_task_eligible_assignee.person_id = ", person_id, " or company_task_assignee.person_id = ", person_id, ") and company_task_view.company_id = ", company_id)).ToList().FirstOrDefault();
            // The early return skips all later steps, so callers must check TaskViewDTO for null
            // before using the rest.
            if (taskViewFullDTO.TaskViewDTO == null) return taskViewFullDTO;
            // Merges the action's support materials with the task's own materials. Action
            // materials are included when smart attach is off, or when it is on but the info field
            // holds the fixed no-info text. UNION drops rows that are identical in every column.
            taskViewFullDTO.TaskViewDTO.Materials = context.conn.Query<TaskActionSupportMaterialView>(string.Format("SELECT record_id, task_action_header_id, 0 as task_id, file_name, file_extension, is_deleted, false AS is_action_overview, true AS is_action_material FROM task_action_support_material_view WHERE (task_action_support_material_view.smart_attach_materials = false OR ( task_action_support_material_view.smart_attach_info = 'No Smart Attach info detected!' AND task_action_support_material_view.smart_attach_materials = true)) AND task_action_header_id = {0} UNION SELECT material_id AS record_id, 0 as task_action_header_id, task_id, file_name, file_extension, false AS is_deleted, is_action_overview, false AS is_action_material FROM company_task_material WHERE task_id = {1};", taskViewFullDTO.TaskViewDTO.task_action_header_id, taskID)).ToList();
            if (taskViewFullDTO.ListTaskViewDTO.Count > 0)
            {
                // A review is needed if the main task or any one subtask requires it.
                requireReviewer = taskViewFullDTO.TaskViewDTO.requires_review || taskViewFullDTO.ListTaskViewDTO.Any(x => x.requires_review);
                foreach (SELMELIN.POCOs.Tasks.Task item in taskViewFullDTO.ListTaskViewDTO)
                {
                    // Feedback files are loaded only for subtasks whose completion_type is 1;
                    // every other subtask gets an empty list, never null.
                    if (item.completion_type == 1)
                    {
                        item.FeedBacks = context.conn.Query<TaskFeedback>(string.Format("SELECT feedback_id, task_id, person_id, file_extension, file_name FROM company_task_feedback WHERE is_deleted = false and task_id = {0}; ", item.task_id)).ToList();
                    }
                    else
                    {
                        item.FeedBacks = new List<TaskFeedback>();
                    }

                    // assignee_person_id is 0 when a subtask has no assignee, so unassigned
                    // subtasks are also flagged. For example, with person_id 12 a subtask assigned
                    // to 12 stays unflagged, while one assigned to 30 or to no one is flagged.
                    if (item.assignee_person_id != person_id) item.has_different_assignee = true;
                }
            }
            else
            {
                requireReviewer = taskViewFullDTO.TaskViewDTO.requires_review;
            }

            // review_roles becomes the comma-joined role list from the main task's action. It is
            // an empty string when no review is required.
            if (requireReviewer)
            {
                taskViewFullDTO.review_roles = GetTaskReviewRolesFromActionID(taskViewFullDTO.TaskViewDTO.task_action_header_id);
            }
            else
            {
                taskViewFullDTO.review_roles = string.Empty;
            }

            taskViewFullDTO.TaskViewDTO.FeedBacks = context.conn.Query<TaskFeedback>(string.Format(" SELECT feedback_id, task_id, person_id, file_extension, file_name FROM company_task_feedback WHERE is_deleted = false and task_id = {0}; ", taskID)).ToList();
            // With no subtasks, the main task itself goes into the list, so the image and material
            // lookup below still covers it.
            if (taskViewFullDTO.ListTaskViewDTO != null && taskViewFullDTO.ListTaskViewDTO.Count == 0)
            {
                taskViewFullDTO.is_not_subtask = true;
                taskViewFullDTO.ListTaskViewDTO.Add(taskViewFullDTO.TaskViewDTO);
            }
            else
            {
                // With subtasks, the main task's calculated_actual_time is replaced by the sum
                // over its direct subtasks in the view.
                taskViewFullDTO.TaskViewDTO.calculated_actual_time = context.conn.Query<int>(string.Format("SELECT SUM(calculated_actual_time) FROM company_task_view WHERE parent_task_id = {0};", taskID)).ToList().FirstOrDefault();
            }

            // The list is replaced by what PersonManager returns, so any later change must be made
            // on the returned list.
            taskViewFullDTO.ListTaskViewDTO = personManager.GetPersonImagesAndMaterialsOfTasks(taskViewFullDTO.ListTaskViewDTO);
            return taskViewFullDTO;
        }

        /// <summary>
        /// Returns the action's reviewer role ids joined with commas, for example "3,5" for roles 3
        /// and 5. With no reviewer rows, string_agg yields SQL NULL, so the result is null.
        /// </summary>
        public string GetTaskReviewRolesFromActionID(int action_id)
        {
            return context.conn.Query<string>(string.Format("SELECT string_agg((task_action_reviewer.role_id)::text, ','::text) FROM task_action_reviewer WHERE task_action_id = {0};", action_id)).ToList().FirstOrDefault();
        }

        /// <summary>
        /// The team version of the detail view. It picks subtasks by store instead of by the
        /// viewing person, and the main task needs only to be visible and in the company. It
        /// computes no review roles, no different-assignee flag and no summed actual time.
        /// </summary>
        public TaskViewFullDTO GetTeamTaskViewFullDTOByTaskID(int taskID, int company_id, int person_id, int store_id)
        {
            TaskViewFullDTO taskViewFullDTO = new TaskViewFullDTO();

            // Unlike the personal version, this query has no eligible-assignee join. The assignee
            // id falls back to 0 when a subtask has no assignee.
            string sqlQuery = string.Format(@"SELECT distinct on (company_task_view.task_id) company_task_view.task_id,
											coalesce(company_task_feedback.feedback_id, 0) feedback_id,
											coalesce(company_task_feedback.file_name, '') feedback_filename,
											company_task_view.*,
											coalesce(company_task_assignee.person_id,0) assignee_person_id
											FROM company_task_view
											LEFT JOIN company_task_assignee ON company_task_view.task_id = company_task_assignee.task_id
											LEFT JOIN company_task_feedback ON company_task_feedback.task_id = company_task_view.task_id
											WHERE parent_task_id = {0}
											AND company_task_view.release_date < '{1}'
											AND company_task_view.store_id = {2}
											AND company_task_view.company_id ={3};", taskID, DateTime.Now.ToString("o"), store_id, company_id);



            taskViewFullDTO.ListTaskViewDTO = context.conn.Query<SELMELIN.POCOs.Tasks.Task>(sqlQuery).ToList();

            // Neither the eligible-assignee join nor the assignee join filters rows here. They can
            // repeat the main task, and FirstOrDefault below keeps the first row.
            sqlQuery = string.Format(@"SELECT company_task_view.*,
										task_action_header.title task_action_name,
                                        task_action_header.description task_action_description,
										coalesce(company_task_assignee.person_id,0) assignee_person_id
										FROM company_task_view
										LEFT join task_action_header ON company_task_view.task_action_header_id = task_action_header.task_action_id
										LEFT join company_task_eligible_assignee ON company_task_view.task_id = company_task_eligible_assignee.task_id
										LEFT join company_task_assignee ON company_task_view.task_id = company_task_assignee.task_id
										WHERE company_task_view.task_id = {0} AND company_task_view.visible_from < '{1}'
										AND company_task_view.company_id ={2};", taskID, DateTime.Now.ToString("o"), company_id);

            taskViewFullDTO.TaskViewDTO = context.conn.Query<SELMELIN.POCOs.Tasks.Task>(sqlQuery).ToList().FirstOrDefault();
            // As in the personal version, a missing main task returns the DTO with only the
            // subtask list filled.
            if (taskViewFullDTO.TaskViewDTO == null) return taskViewFullDTO;

            // The same material union as the personal version, keyed on the main task's action
            // header and on the task id.
            sqlQuery = string.Format("SELECT record_id, task_action_header_id, 0 as task_id, file_name, file_extension, is_deleted, false AS is_action_overview, true AS is_action_material FROM task_action_support_material_view WHERE (task_action_support_material_view.smart_attach_materials = false OR ( task_action_support_material_view.smart_attach_info = 'No Smart Attach info detected!' AND task_action_support_material_view.smart_attach_materials = true)) AND task_action_header_id = {0} UNION SELECT material_id AS record_id, 0 as task_action_header_id, task_id, file_name, file_extension, false AS is_deleted, is_action_overview, false AS is_action_material FROM company_task_material WHERE task_id = {1};", taskViewFullDTO.TaskViewDTO.task_action_header_id, taskID);

            taskViewFullDTO.TaskViewDTO.Materials = context.conn.Query<TaskActionSupportMaterialView>(sqlQuery).ToList();

            // Feedback per subtask follows the same rule as the personal version: loaded for
            // completion_type 1, otherwise an empty list.
            if (taskViewFullDTO.ListTaskViewDTO != null && taskViewFullDTO.ListTaskViewDTO.Count == 0)
            {
                taskViewFullDTO.is_not_subtask = true;
                taskViewFullDTO.ListTaskViewDTO.Add(taskViewFullDTO.TaskViewDTO);
            }
            else if (taskViewFullDTO.ListTaskViewDTO != null && taskViewFullDTO.ListTaskViewDTO.Count > 0)
            {
                foreach (SELMELIN.POCOs.Tasks.Task taskViewCurr in taskViewFullDTO.ListTaskViewDTO)
                {
                    if (taskViewCurr.completion_type == 1)
                    {
                        taskViewCurr.FeedBacks = context.conn.Query<TaskFeedback>(string.Format("SELECT feedback_id, task_id, person_id, file_extension, file_name FROM company_task_feedback WHERE is_deleted = false and task_id = {0}; ", taskViewCurr.task_id)).ToList();
                    }
                    else
                    {
                        taskViewCurr.FeedBacks = new List<TaskFeedback>();
                    }
                }
            } //IF any Subtasks.

            // Images and materials are added after the subtask feedback is loaded, and before the
            // main task's own feedback is set below.
            PersonManager personManager = new PersonManager(db);
            taskViewFullDTO.ListTaskViewDTO = personManager.GetPersonImagesAndMaterialsOfTasks(taskViewFullDTO.ListTaskViewDTO);

            // Selects every feedback column for the main task, while the subtask queries select
            // only five.
            taskViewFullDTO.TaskViewDTO.FeedBacks = context.conn.Query<TaskFeedback>(" SELECT * FROM company_task_feedback WHERE is_deleted = false and task_id = " + taskID).ToList();

            return taskViewFullDTO;
        }

    }
}
