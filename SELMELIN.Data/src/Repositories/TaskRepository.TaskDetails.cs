/*
 * Reads and changes company task records by building PostgreSQL text and running it through the
 * shared connection in `context.conn` or through inherited helpers such as ExecuteQuery, Find,
 * GetData and QueryContext. Dapper maps the rows to task POCOs and DTOs by column name. Most
 * methods format ids and filter fragments directly into the statement; GetTaskByUser and
 * GetAssigneesForTask bind Dapper parameters instead. Several writes are followed by a read-back
 * from a view: reassignment, comment insertion and eligible-assignee insertion each query the
 * matching view after changing rows. Comment and assignee DTOs then get `profile_picture_path`
 * filled through AssigneeThumbnailURL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Tasks;
using System.Data;
using System.Net.Mail;
using SynoTo.Data.Dapper;
using SELMELIN.Data.Repositories.Interfaces;
using Npgsql;
using static SELMELIN.POCOs.Enums;
using SELMELIN.Utilities;
using System.Web;
using SynoTo.Data;
using Newtonsoft.Json;

namespace SELMELIN.Data.Repositories
{
    public partial class TaskRepository : BTInfra.Data.Dapper.DapperRepository<SELMELIN.POCOs.Tasks.Task>, SELMELIN.Data.Repositories.Interfaces.ITaskRepository
    {
        /// <summary>
        /// Returns a page of team tasks whose status equals any of the three status arguments, in
        /// the given stores and company, and whose visible_from is earlier than now. An unused
        /// third status stays at its default 0 and is still compared. personsWhereStatement and
        /// where are placed after other conditions exactly as given, so a non-empty value must
        /// begin with a connective such as AND. orderBy and direction are written into both
        /// DISTINCT ON and ORDER BY.
        /// </summary>
        public List<SELMELIN.POCOs.Tasks.Task> GetAllTeamTasksCalendarByStatus(int person_id, int company_id, int status, int statusSecond, int currentFolder, string orderBy, string direction, List<int> storeIDs, string personsWhereStatement = "", int statusThird = 0, string where = "", int limit = 0, int offset = 0, bool AssignedByMe = false)
        {
            string sqlGetTeamTasks = string.Empty;
            // An empty store list returns an empty result without querying, since `in ()` would
            // not be valid SQL.
            string storeIDsposition = string.Join(",", storeIDs);
            if (storeIDs.Count == 0)
                return new List<SELMELIN.POCOs.Tasks.Task>();

            // If any requested status is 60 or AssignedByMe is set, the query omits the
            // `parent_task_id = 0` filter, so subtasks are included. Otherwise only top-level
            // tasks are returned. Apart from that clause, the two statements are identical.
            if (status == 60 || statusSecond == 60 || statusThird == 60 || AssignedByMe)
            {
                // The computed `sorting` column ranks status '40' first (0), then rows with is_new
                // set (1), then all others (2), ahead of the caller's order. The person join
                // matches either the actual assignee or an eligible assignee, and DISTINCT ON
                // folds those rows. Eligible assignees are joined only while dropbox_taken is
                // false. A limit of 0 or less becomes LIMIT ALL; limit 20 with offset 40 yields
                // rows 41 to 60.
                sqlGetTeamTasks = string.Format(" SELECT distinct on (company_task.task_id, {0},sorting) company_task.task_id,person.employee_code || ' ' || person.first_name || ' ' || person.last_name as person_description,company_task.*,coalesce(company_task_assignee.person_id,0) assignee_person_id,task_action_header.title as task_action_name,case WHEN company_task.status = '40' THEN 0 WHEN company_task.is_new = true THEN 1 ELSE 2 end as sorting FROM company_task_view company_task left join company_task_eligible_assignee on company_task.task_id = company_task_eligible_assignee.task_id and company_task.dropbox_taken = false left join company_task_assignee on company_task.task_id = company_task_assignee.task_id\r\n\t\t\t\t\t\t\t\t\t\tleft join company_task_assigee_manager ON company_task_assigee_manager.task_id = company_task.task_id JOIN sys_task_status on sys_task_status.status_id = company_task.status JOIN person on person.person_id = company_task_assignee.person_id or person.person_id = company_task_eligible_assignee.person_id\r\n\t\t\t\t\t\t\t\t\t\tLEFT JOIN task_action_header on task_action_header.task_action_id = company_task.task_action_header_id LEFT JOIN company_department on company_department.id = company_task.department LEFT JOIN task_action_category on task_action_category.id = task_action_header.category where company_task.visible_from < '{1}' {2} and company_task.store_id in ({3}) and company_task.company_id = {4} and (company_task.status = {5} or company_task.status = {6} or company_task.status = {7} ) {8} order by sorting, {9} {10} limit {11} offset {12}", orderBy, DateTime.Now.ToString("o"), personsWhereStatement, storeIDsposition, company_id, status, statusSecond, statusThird, where, orderBy, direction, limit <= 0 ? "ALL" : limit.ToString(), offset);
            }
            else
            {
                sqlGetTeamTasks = string.Format(" SELECT distinct on (company_task.task_id, {0},sorting) company_task.task_id,person.employee_code || ' ' || person.first_name || ' ' || person.last_name as person_description,company_task.*,coalesce(company_task_assignee.person_id,0) assignee_person_id,task_action_header.title as task_action_name,case WHEN company_task.status = '40' THEN 0 WHEN company_task.is_new = true THEN 1 ELSE 2 end as sorting FROM company_task_view company_task left join company_task_eligible_assignee on company_task.task_id = company_task_eligible_assignee.task_id and company_task.dropbox_taken = false left join company_task_assignee on company_task.task_id = company_task_assignee.task_id\r\n\t\t\t\t\t\t\t\t\t\tleft join company_task_assigee_manager ON company_task_assigee_manager.task_id = company_task.task_id JOIN sys_task_status on sys_task_status.status_id = company_task.status JOIN person on person.person_id = company_task_assignee.person_id or person.person_id = company_task_eligible_assignee.person_id\r\n\t\t\t\t\t\t\t\t\t\tLEFT JOIN task_action_header on task_action_header.task_action_id = company_task.task_action_header_id LEFT JOIN company_department on company_department.id = company_task.department LEFT JOIN task_action_category on task_action_category.id = task_action_header.category where company_task.parent_task_id = 0 and company_task.visible_from < '{1}' {2} and company_task.store_id in({3}) and company_task.company_id = {4} and (company_task.status = {5} or company_task.status = {6} or company_task.status = {7} ) {8} order by sorting, {9} {10} limit {11} offset {12}", orderBy, DateTime.Now.ToString("o"), personsWhereStatement, storeIDsposition, company_id, status, statusSecond, statusThird, where, orderBy, direction, limit <= 0 ? "ALL" : limit.ToString(), offset);
            }

            // assignee_person_id comes back as 0 through coalesce when the task has no assignee
            // row.
            return context.conn.Query<SELMELIN.POCOs.Tasks.Task>(sqlGetTeamTasks).ToList();
        }

        #region ChangeAssignee
        /// <summary>
        /// Replaces a task's eligible assignees with the supplied list and clears every actual
        /// assignee. It then returns the task's rows from the grouped_team_tasks view. The deletes
        /// run before the inserts, so the stored set ends up exactly as supplied. An empty list
        /// leaves the task with neither eligible assignees nor an assignee.
        /// </summary>
        public List<TeamTaskGroupedDTO> ReassignTaskToEligibleAssignees(List<SELMELIN.POCOs.Tasks.TaskEligibleAssignee> EAssignees, int task_id, LoginInfo LoginUser)

        {
            //first delete all elligible assignees and assignees for task
            ExecuteQuery(string.Format("DELETE FROM company_task_eligible_assignee WHERE task_id = {0};", task_id));
            // Actual assignees are removed as well as eligible ones, so the task has no single
            // owner after reassignment.
            ExecuteQuery(string.Format("DELETE FROM company_task_assignee WHERE task_id = {0};", task_id));

            //insert new elligble assignees from front
            foreach (var EAssignee in EAssignees)
            {
                // Each row is inserted as given, so task_id and company_id on the items must
                // already point at this task.
                elassigneed.Insert(EAssignee);
            }

            // Sets assignment_type to 20 and resets dropbox_taken to false.
            // GetAllTeamTasksCalendarByStatus joins eligible assignees only while that flag is
            // false, so this reset makes the new eligible assignees visible there again.
            ExecuteQuery(string.Format("UPDATE company_task SET assignment_type = {0}, dropbox_taken = false, last_user = {1} WHERE task_id = {2};", 20, LoginUser.person_id, task_id));

            // The view can return more than one row per task, so the result is a list.
            return context.conn.Query<SELMELIN.POCOs.Tasks.TeamTaskGroupedDTO>(string.Format("SELECT * FROM grouped_team_tasks WHERE task_id = {0};", task_id)).ToList();
        }
        #endregion ChangeAssignee

        /// <summary>
        /// Sets is_sent_to_gatekeeper to true. It does nothing else.
        /// </summary>
        public void SentTaskToGateKeeper(int task_id)
        {
            ExecuteQuery(string.Format("UPDATE company_task SET is_sent_to_gatekeeper = true WHERE task_id = {0};", task_id));
        }

        /// <summary>
        /// Returns true whenever ExecuteQuery returns, including when no task has that id.
        /// </summary>
        public bool DeletePersonalTask(int task_id)
        {
            ExecuteQuery(string.Format("DELETE FROM company_task WHERE task_id = {0};", task_id));
            return true;


        }

        /// <summary>
        /// When front_created is true, the argument is used as a task_id; otherwise it is matched
        /// against task_template_id. Several tasks can share a template, and LIMIT 1 without ORDER
        /// BY picks any one of them. Returns null when nothing matches.
        /// </summary>
        public string GetTitleOfTaskByTaskTemplateID(int task_template_id, bool front_created)
        {
            var sqlGetTaskTitle = string.Empty;

            if (front_created)
            {
                sqlGetTaskTitle = string.Format("SELECT title FROM company_task WHERE task_id = {0} LIMIT 1;", task_template_id);
            }
            else
            {
                sqlGetTaskTitle = string.Format("SELECT title FROM company_task WHERE task_template_id = {0} LIMIT 1;", task_template_id);
            }

            return context.conn.Query<string>(sqlGetTaskTitle).FirstOrDefault();

        }

        /// <summary>
        /// The integer type is stored both as type_id and as the enum member's name in type_name. A
        /// value that is not a defined member turns into its digits, so 7 becomes "7". The
        /// commenting person is recorded as person, creator and last user.
        /// </summary>
        public TaskCommentDTO InsertCommentToTask(int type, int task_id, string comment, int company_id, int person_id, bool IsFront = false)
        {
            var commenttype = (SELMELIN.POCOs.Enums.TaskCommentType)type;
            var insertedRecord = comments.Insert(new SELMELIN.POCOs.Tasks.TaskComment()
            {
                task_id = task_id,
                company_id = company_id,
                comment = comment,
                person_id = person_id,
                create_user = person_id,
                type_id = type,
                type_name = commenttype.ToString(),
                last_user = person_id
            });


            // Reads the inserted comment back from company_task_comment_full using the record_id
            // returned by Insert. If the view has no such row, the next line throws a
            // NullReferenceException.
            TaskCommentDTO result = context.conn.Query<TaskCommentDTO>("" +
                                                          " SELECT * FROM company_task_comment_full WHERE task_id = " + task_id + " AND record_id = " + insertedRecord.record_id
                                                          ).ToList().FirstOrDefault();
            result.profile_picture_path = AssigneeThumbnailURL(result.image_thumbnail, IsFront);

            return result;
        }

        /// <summary>
        /// Returns comment read results for the given tasks from the database function
        /// task_comment_user_read_result.
        /// </summary>
        public List<TaskNotDoAbleUserReadResult> GetCommentNotDoAbleByTaskID(List<int> IDs, int personID)
        {

            // The ids are joined into one text argument, so [5, 9] is passed as '5,9' and an empty
            // list as ''. The column definition list after `as` is needed because the function
            // returns untyped records.
            string[] lr = IDs.Select(n => n.ToString()).ToArray();

            string taskids = string.Join(",", lr);

            string query = string.Format(@"select *
											from task_comment_user_read_result({0},'{1}')as(task_id int,status int,comment_id int,read_id int);" 
                , personID, taskids);

            return QueryContext<TaskNotDoAbleUserReadResult>(query).ToList();
        }

        #region task detail
        /// <summary>
        /// Loads a task by id through Find and returns null unchanged when it does not exist.
        /// Otherwise ten child collections are filled with one query each.
        /// </summary>
        public SELMELIN.POCOs.Tasks.Task GetDataDeep(int header_id)
        {
            SELMELIN.POCOs.Tasks.Task Data = Find(header_id);

            if (Data == null)
            {
                return Data;
            }

            Data.Assignees = context.conn.Query<TaskAssignee>(" SELECT * FROM company_task_assignee WHERE task_id = " + header_id).ToList();
            Data.Comments = context.conn.Query<TaskComment>(" SELECT * FROM company_task_comment WHERE task_id = " + header_id).ToList();
            Data.FeedBacks = context.conn.Query<TaskFeedback>(" SELECT * FROM company_task_feedback WHERE task_id = " + header_id).ToList();
            Data.Followers = context.conn.Query<TaskFollower>(" SELECT * FROM company_task_follower WHERE task_id = " + header_id).ToList();
            // Support materials are keyed by the task's task_action_header_id rather than by the
            // task id, and deleted materials are left out.
            Data.Materials = context.conn.Query<TaskActionSupportMaterialView>(" SELECT * FROM task_action_support_material_view WHERE is_deleted = false and task_Action_header_id = " + Data.task_action_header_id).ToList();
            Data.Reviews = context.conn.Query<TaskReview>(" SELECT * FROM company_task_review WHERE task_id = " + header_id).ToList();
            Data.Reviewers = context.conn.Query<TaskReviewer>(" SELECT * FROM company_task_reviewer WHERE task_id = " + header_id).ToList();
            Data.RequiredFeedBacks = context.conn.Query<TaskRequiredFeedback>(" SELECT * FROM company_task_required_feedback WHERE task_id = " + header_id).ToList();
            Data.Histories = context.conn.Query<TaskHistory>(" SELECT * FROM company_task_history WHERE task_id = " + header_id).ToList();
            Data.ElligibleAssignees = context.conn.Query<TaskEligibleAssignee>(" SELECT * FROM company_task_eligible_assignee WHERE task_id = " + header_id).ToList();
            return Data;

        }

        /// <summary>
        /// If no task has that id, `task` is null and the assignment on the next line throws a
        /// NullReferenceException.
        /// </summary>
        public SELMELIN.POCOs.Tasks.Task GetTaskDetailsWithAssignee(int task_id)
        {
            SELMELIN.POCOs.Tasks.Task task = GetData(null, string.Format("task_id = {0}", task_id)).ToList().FirstOrDefault();

            task.Assignees = assignees.GetData(string.Format("task_id = {0}", task_id)).ToList();
            return task;
        }

        /// <summary>
        /// Deletes every assignee row of the task through the assignees repository's ExecuteQuery.
        /// </summary>
        public void RemoveAllTaskAssignees(int task_id)
        {
            assignees.ExecuteQuery(string.Format("DELETE FROM company_task_assignee WHERE task_id = {0}", task_id));
        }

        /// <summary>
        /// Deletes every eligible-assignee row of the task through the elassigneed repository's
        /// ExecuteQuery.
        /// </summary>
        public void RemoveAllTaskEligibleAssigness(int task_id)
        {
            elassigneed.ExecuteQuery(string.Format("DELETE FROM company_task_eligible_assignee WHERE task_id = {0}", task_id));
        }

        /// <summary>
        /// pids is a comma-separated list of person ids. For a non-zero task_id, each person is
        /// inserted as an eligible assignee and the rows are read back from
        /// company_task_eligible_assignee_full. For task_id 0, only person details are looked up
        /// and nothing is inserted. A part that is not numeric makes Convert.ToInt32 throw a
        /// FormatException.
        /// </summary>
        public List<TaskEligibleAssigneeDTO> GetTaskEligibleAssigneeDTOByPersonAndTaskID(string pids, int task_id, int company_id, bool IsFront = false)
        {
            if (task_id != 0)
            {
                foreach (var pid in pids.Split(','))
                {
                    TaskEligibleAssignee assignee = new TaskEligibleAssignee();
                    assignee.task_id = task_id;
                    assignee.person_id = Convert.ToInt32(pid);
                    assignee.company_id = company_id;
                    elassigneed.Insert(assignee);
                }
                // DISTINCT ON(person_id) returns one row per person even if the view holds several
                // for that person. pids is used here exactly as passed.
                var eligibleAssignees = context.conn.Query<TaskEligibleAssigneeDTO>("SELECT DISTINCT ON(person_id) * FROM company_task_eligible_assignee_full WHERE task_id = " + task_id + " AND person_id in(" + pids + ") AND company_id = " + company_id).ToList();
                if (eligibleAssignees != null && eligibleAssignees.Count > 0)
                    eligibleAssignees.ForEach(x => x.profile_picture_path = AssigneeThumbnailURL(x.image_thumbnail, IsFront));
                return eligibleAssignees;
            }
            else
            {
                // Parsing and re-joining normalises the list, so "3, 7" becomes "3,7".
                // Convert.ToInt32 accepts the surrounding spaces.
                string personIds = string.Join(",", pids.Split(',').Select(p => Convert.ToInt32(p)));

                // A person with several company roles yields one row with whichever role DISTINCT
                // ON keeps, since there is no ORDER BY. role_id is aliased to position_id to fill
                // that DTO property.
                var sql = string.Format(@"SELECT DISTINCT ON
	                                (person.person_id) person.person_id,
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
                            WHERE person.person_id in ({0}); ", personIds);




                var eligibleAssignees = context.conn.Query<TaskEligibleAssigneeDTO>(sql).ToList();

                if (eligibleAssignees != null && eligibleAssignees.Count > 0)
                    eligibleAssignees.ForEach(x => x.profile_picture_path = AssigneeThumbnailURL(x.image_thumbnail, IsFront));

                return eligibleAssignees;
            }
        }

        /// <summary>
        /// If no row matches the three ids, `result` is null and the next line throws a
        /// NullReferenceException.
        /// </summary>
        public TaskAssigneeDTO GetTaskAssigneeDTOByPersonAndTaskID(int personID, int taskID, int companyID, bool IsFront = false)
        {
            TaskAssigneeDTO result = context.conn.Query<TaskAssigneeDTO>(string.Format(" SELECT * FROM company_task_assignee_full WHERE task_id = {0} AND person_id = {1} AND company_id = {2};", taskID, personID, companyID)).FirstOrDefault();
            result.profile_picture_path = AssigneeThumbnailURL(result.image_thumbnail, IsFront);

            return result;
        }


        #endregion task detail

        /// <summary>
        /// With IsSubtask, task_id becomes a child of related_task_id; otherwise related_task_id
        /// becomes a child of task_id. For task 10 and related 4, the first case sets task 10's
        /// parent_task_id to 4 and the second sets task 4's to 10. Both branches return task_id's
        /// title and description, flagged to match, with related_task_id attached.
        /// </summary>
        public SELMELIN.POCOs.Tasks.RelatedTaskDTO InsertRelatedTask(int task_id, int related_task_id, bool IsSubtask, bool IsParentTask, int personID, int companyID)
        {
            SELMELIN.POCOs.Tasks.RelatedTaskDTO relatedTaskDTO = new SELMELIN.POCOs.Tasks.RelatedTaskDTO();

            if (IsSubtask)
            {
                ExecuteQuery(string.Format("update company_task set parent_task_id = {0}, last_update = utcnow(), last_user = {1} Where task_id = {2} and company_id = {3}; ", related_task_id, personID, task_id, companyID));
                relatedTaskDTO = context.conn.Query<SELMELIN.POCOs.Tasks.RelatedTaskDTO>(string.Format("SELECT company_task.task_id, company_task.title, company_task.description FROM company_task where task_id = {0};", task_id)).FirstOrDefault();
                relatedTaskDTO.is_subtask = true;
                relatedTaskDTO.is_parent = false;
            }
            else
            {
                ExecuteQuery(string.Format("update company_task set parent_task_id = {0}, last_update = utcnow(), last_user = {1} Where task_id = {2} and company_id = {3}; ", task_id, personID, related_task_id, companyID));
                relatedTaskDTO = context.conn.Query<SELMELIN.POCOs.Tasks.RelatedTaskDTO>(string.Format("SELECT company_task.task_id, company_task.title, company_task.description FROM company_task where task_id = {0};", task_id)).FirstOrDefault();
                relatedTaskDTO.is_subtask = false;
                relatedTaskDTO.is_parent = true;
            }
            relatedTaskDTO.related_task_id = related_task_id;

            return relatedTaskDTO;
        }

        /// <summary>
        /// Undoes InsertRelatedTask by setting the child's parent_task_id back to 0, the value
        /// other queries here treat as top-level. If is_subtask is set, task_id is the child; if
        /// is_parent is set, related_task_id is. With neither flag set, nothing is updated. task_id
        /// is returned in every case.
        /// </summary>
        public int RemoveRelatedTask(SELMELIN.POCOs.Tasks.RelatedTaskDTO relatedTask, int personID, int companyID)
        {
            if (relatedTask.is_subtask)
            {
                ExecuteQuery(string.Format("update company_task set parent_task_id = 0, last_update = utcnow(), last_user = {0} Where task_id = {1} and company_id = {2}; ", personID, relatedTask.task_id, companyID));
            }
            else if (relatedTask.is_parent)
            {
                ExecuteQuery(string.Format("update company_task set parent_task_id = 0, last_update = utcnow(), last_user = {0} Where task_id = {1} and company_id = {2}; ", personID, relatedTask.related_task_id, companyID));
            }

            return relatedTask.task_id;
        }


        /// <summary>
        /// Returns the assignees of the listed tasks, one row per task and person pair. Tasks whose
        /// parent is also in the list are skipped. For ids [1, 2], where task 2's parent is 1, only
        /// task 1's assignees come back. A subtask whose parent is not listed is kept.
        /// </summary>
        public List<SELMELIN.POCOs.Tasks.TaskAssignee> GetAssigneeIdByTaskID(List<int> listOfTaskIds)
        {
            List<SELMELIN.POCOs.Tasks.TaskAssignee> Result = new List<TaskAssignee>();
            string[] lr = listOfTaskIds.Select(n => n.ToString()).ToArray();

            string taskids = string.Join(",", lr);

            Result = context.conn.Query<SELMELIN.POCOs.Tasks.TaskAssignee>("select DISTINCT on (company_task_assignee.task_id,company_task_assignee.person_id) company_task_assignee.* from company_task_assignee " +
                                                                        " JOIN company_task on company_task.task_id = company_task_assignee.task_id" +
                                                                        " WHERE company_task_assignee.task_id in(" + taskids + ") AND (parent_task_id = 0 OR company_task.parent_task_id not in(" + taskids + "))").ToList();
            return Result;
        }

        /// <summary>
        /// Dapper binds the :person_id and :questionnaire_id placeholders from the anonymous
        /// object. DISTINCT ON keeps one row per task when a task has several assignee rows.
        /// </summary>
        public List<Task> GetTaskByUser(int person_id, int questionnaire_id)
        {
            return context.conn.Query<Task>(" SELECT distinct on(company_task.task_id) company_task.* FROM company_task join company_task_assignee on company_task_assignee.task_id = company_task.task_id WHERE person_id = :person_id and questionnaire_id = :questionnaire_id ", new { person_id, questionnaire_id }).ToList();
        }

        /// <summary>
        /// Returns each store id once across all tasks created from the task action in this
        /// company.
        /// </summary>
        public List<int> GetTasksStoresByTaskAction(int task_action_id, int companyID)
        {
            string sqlGetTasksPerTaskAction = string.Format("SELECT distinct store_id FROM company_task where task_action_header_id={0} AND company_id={1};", task_action_id, companyID);

            return QueryContext<int>(sqlGetTasksPerTaskAction).ToList();
        }
        /// <summary>
        /// Produces one row per task and assignee-role combination for the planner, so a task can
        /// repeat. LEFT JOINs keep unassigned tasks with null assignee columns. The inner join on
        /// company_stores drops tasks without a matching store, and tasks with status 70 are
        /// excluded.
        /// </summary>
        public List<SELMELIN.POCOs.Tasks.Task> GetTasksForPlannerByActionID(int task_action_id, int companyID)
        {
            string sqlGetTasksPerTaskAction = string.Format(@"SELECT
                                            	ta.person_id AS assignee_person_id,
                                            	p.employee_code || ' ' || p.first_name || ' ' || p.last_name AS full_name_of_assignee,
                                            	s.store_code || ' - ' || s.description as store_description,
                                            	r.description as task_assignee_role, 
                                            	t.*
                                               FROM company_task t
                                               JOIN company_stores s ON s.store_id = t.store_id
                                               LEFT JOIN company_task_assignee ta ON ta.task_id = t.task_id
                                               LEFT JOIN person p ON p.person_id = ta.person_id
                                               LEFT JOIN person_company_role pr ON pr.person_id = p.person_id
                                               LEFT JOIN company_role r ON r.role_id = pr.role_id
                                               WHERE t.task_action_header_id = {0} AND t.company_id = {1} AND t.status != {2};", task_action_id, companyID, 70);

            return QueryContext<SELMELIN.POCOs.Tasks.Task>(sqlGetTasksPerTaskAction).ToList();
        }

        /// <summary>
        /// A task id normally yields at most one store, but the result is still a list.
        /// </summary>
        public List<int> GetTasksStoreByTaskID(int task_id, int companyID)
        {
            string sqlGetStorePerTask = string.Format("SELECT distinct store_id FROM company_task where task_id={0} AND company_id={1};", task_id, companyID);

            return QueryContext<int>(sqlGetStorePerTask).ToList();
        }
        /// <summary>
        /// The same text is matched exactly against person_id and as a substring of first or last
        /// name. LIKE is case-sensitive in PostgreSQL. Searching "12" returns person 12 and anyone
        /// whose name contains "12".
        /// </summary>
        public List<TaskAssigneeDTO> GetAssigneesForTask(string param)
        {
            return context.conn.Query<TaskAssigneeDTO>("SELECT * FROM company_task_assignee_full WHERE person_id::text = :person_id OR first_name like '%' || :first_name || '%' OR last_name like '%' || :last_name || '%' ", new { person_id = param, first_name = param, last_name = param }).ToList();
        }
        /// <summary>
        /// History entries come back newest first by action_date.
        /// </summary>
        public List<TaskHistoryDTO> LoadTaskHistory(int task_id)
        {
            return context.conn.Query<TaskHistoryDTO>(string.Format("SELECT * FROM company_task_history_full WHERE task_id = {0} ORDER BY action_date DESC;", task_id)).ToList();
        }
        /// <summary>
        /// Tasks are filtered by task action only, with no company condition.
        /// </summary>
        public List<Task> GetUnresolvedTasksByTaskActionIDs(int task_action_id)
        {
            var Result = new List<Task>();

            // Unresolved task have status OPEN = 35, or IN PROGRESS = 40
            Result = context.conn.Query<Task>(string.Format("SELECT * FROM company_task WHERE task_action_header_id = {0} AND status IN ({1}, {2});", task_action_id, 40, 35)).ToList();

            return Result;
        }

        /// <summary>
        /// Returns every task created from the task action, whatever its status.
        /// </summary>
        public List<Task> GetTasksByTaskActionID(int task_action_id)
        {
            return context.conn.Query<Task>(string.Format("SELECT * FROM company_task WHERE task_action_header_id = {0};", task_action_id)).ToList();
        }

        /// <summary>
        /// Returns null when no task has that id.
        /// </summary>
        public string getTitleFromTaskID(int task_id)
        {
            return context.conn.Query<string>(string.Format("SELECT title FROM company_task WHERE task_id = {0};", task_id)).ToList().FirstOrDefault();
        }
    }
}
