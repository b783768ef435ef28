/*
 * Task queries and status changes for the partial TaskRepository, mostly on the company_task
 * table: listing a person's tasks, building a grouped team view, managing assignees, and keeping a
 * parent task's status and completion in step with its subtasks. Parent tasks and subtasks are
 * linked by parent_task_id, where 0 marks a top-level task. Most methods read rows with Dapper on
 * base.context.conn, then write changes back as SQL text through ExecuteQuery. The assignees,
 * elassigneed, managerAssignees and histories members are used for assignee rows and start/stop
 * logging. The subtask helpers work on the parent of the task id they are given, so callers pass
 * the subtask whose change should spread upward.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using static SELMELIN.POCOs.Enums;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.Data.Repositories.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs.Tasks;
using Dapper;

namespace SELMELIN.Data.Repositories
{
    public partial class TaskRepository : DapperRepository<POCOs.Tasks.Task>, ITaskRepository
    {
        /// <summary>
        /// Builds one grouped team view. The main entry is the grouped_team_tasks row whose
        /// task_action_task_id equals task_id, and the list holds the rows whose parent_task_id
        /// equals task_id. Both are limited to the given stores, task action and company. Statuses
        /// is not used in SQL; it only goes to the role-based grouping step.
        /// </summary>
        public TeamTaskGroupedViewFullDTO GetGroupedTeamTaskViewFullDTOByTitleAndAction(int task_id, int action_id, int company_id, List<int> storeIDs, List<int> Statuses)
        {
            TeamTaskGroupedViewFullDTO result = new TeamTaskGroupedViewFullDTO();
            PersonManager personManager = new PersonManager(this.db);
            // Store ids are joined into a comma list for the SQL IN clause, so ids 3, 7 and 9
            // become "3,7,9".
            string conString = string.Join(",", storeIDs);
            string sql_main_task = string.Format(@"SELECT
                                                    *
                                                FROM
	                                                grouped_team_tasks root_task
                                                WHERE
	                                                root_task.task_action_task_id = {0}
                                                AND root_task.store_id in ( {1} )
                                                AND root_task.task_action_id = {2}
                                                AND root_task.company_id = {3};", task_id, conString, action_id, company_id);
            string sql_subtask = string.Format(@"SELECT
                                                    *
                                                FROM
	                                                grouped_team_tasks root_task
                                                WHERE
	                                                root_task.parent_task_id = {0}
                                                AND root_task.store_id in ( {1} )
                                                AND root_task.task_action_id = {2}
                                                AND root_task.company_id = {3};", task_id, conString, action_id, company_id);


            // FirstOrDefault leaves TaskViewDTO null when no main row matches, and the Materials
            // step below checks for that.
            result.TaskViewDTO = base.context.conn.Query<TeamTaskGroupedDTO>(sql_main_task).ToList().FirstOrDefault();
            result.ListTaskViewDTO = base.context.conn.Query<TeamTaskGroupedDTO>(sql_subtask).ToList();
            // Collects each distinct (task_action_task_id, task_action_id) pair among the subtask
            // rows. Two rows with the same pair produce one tuple, and Distinct compares Tuple
            // values by content. The grouping call then receives these pairs.
            var tuples = result.ListTaskViewDTO.Select(x => new Tuple<int, int>(x.task_action_task_id, x.task_action_id)).Distinct().ToList();
            result.ListTaskViewDTO = GroupTeamTasksBasedOnAssigneeRoles(result.ListTaskViewDTO, Statuses, tuples);
            // Materials load only when a main row exists. Kept materials either are not
            // smart-attached, or are smart-attached but carry the "No Smart Attach info detected!"
            // info text. Each gets a task_id of 0 and is flagged as action material, not overview.
            if (result.TaskViewDTO != null)
                result.TaskViewDTO.Materials = base.context.conn.Query<TaskActionSupportMaterialView>(string.Format(@"SELECT record_id, task_action_header_id, 0 as task_id, file_name, file_extension, is_deleted, false AS is_action_overview, true AS is_action_material FROM task_action_support_material_view WHERE (task_action_support_material_view.smart_attach_materials = false OR ( task_action_support_material_view.smart_attach_info = 'No Smart Attach info detected!' AND task_action_support_material_view.smart_attach_materials = true)) AND task_action_header_id = {0};", action_id)).ToList();

            // After grouping, a grouped row has its image blanked. A single row gets its person
            // image from PersonManager, which replaces the list entry with the row it returns.
            for (int i = 0; i < result.ListTaskViewDTO.Count; i++)
            {
                if (result.ListTaskViewDTO[i].is_task_grouped)
                {
                    result.ListTaskViewDTO[i].image = string.Empty;
                }
                else
                {
                    result.ListTaskViewDTO[i] = personManager.GetPersonImageOfNotGroupedTask(result.ListTaskViewDTO[i]);
                }
            }
            return result;
        }


        /// <summary>
        /// Marks a task as opened by stamping first_time_openned with the local time in ISO 8601
        /// round-trip form and clearing is_new. In GetAllTasksByStatus, is_new rows sort at 1, so
        /// this moves the task out of that sort bucket.
        /// </summary>
        public void SetTaskToOld(int taskID)
        {
            this.ExecuteQuery("update company_task set first_time_openned = '" + DateTime.Now.ToString("o") + "', is_new = false where task_id = " + taskID);
        }

        /// <summary>
        /// Adds an assignee row, then loads the task. If the task is a subtask (parent_task_id not
        /// 0), its has_different_assignee flag is set. Find must return a task for the id, because
        /// its parent_task_id is read without a null check.
        /// </summary>
        public void InsertAssignees(TaskAssignee assignee)
        {
            assignees.Insert(assignee);
            var task = Find(assignee.task_id);
            if (task.parent_task_id != 0)
            {
                ExecuteQuery(string.Format(@"UPDATE company_task SET has_different_assignee = true WHERE task_id = {0};", assignee.task_id));
            }

        }
        /// <summary>
        /// Sets the parent task of the given subtask to started and logs the start.
        /// </summary>
        /// <param name="task"> the subtask </param>
        /// <param name="personID"> id of the person </param>
        /// <param name="companyID"> id of the company </param>
        public void StartTaskStatusIfSubTasksAreStarted(Task task, int personID, int companyID)
        {
            // Loads the parent of the given subtask. If the subtask has no matching parent row,
            // nothing is updated or logged.
            var parentTask = context.conn.Query<Task>(string.Format(@"SELECT company_task.* FROM company_task WHERE task_id = {0};", task.parent_task_id)).ToList().FirstOrDefault();
            if (parentTask != null)
            {
                // A parent stored as Resolved at 100 percent is reopened. Its completion_number is
                // reset to the average over all of its children. For example, children at 100, 50
                // and 0 give 150 / 3 = 50.
                if (parentTask.completion_number == 100 && parentTask.status == (int)TaskStatus.Resolved)
                {
                    // The children are read from the database, so the average uses their stored
                    // values. The given subtask counts too if its stored parent_task_id points at
                    // this parent.
                    var siblingTasks = context.conn.Query<Task>(@"SELECT * FROM company_task where parent_task_id = :parent_task_id ", new { parent_task_id = parentTask.task_id }).ToList();
                    ExecuteQuery("update company_task set status = " + (int)TaskStatus.InProgress + ", completion_number = " + siblingTasks.Sum(t => t.completion_number) / siblingTasks.Count + " , last_update = utcnow(), last_user = " + personID  + " where company_id = " + companyID + " and task_id = " + parentTask.task_id);
                }
                else
                {
                    // Any other parent is simply moved to InProgress, and its completion_number is
                    // left as it was.
                    ExecuteQuery("update company_task set status = " + (int)TaskStatus.InProgress + ", last_update = utcnow(), last_user = " + personID + " where task_id = " + parentTask.task_id + " and company_id = " + companyID);
                }
                // The start is logged against the parent in both branches, after its status has
                // been written.
                histories.LogStartStopAction(parentTask.task_id, MyTasksEvent.StartTask, personID, companyID);
            }
        }

        /// <summary>
        /// Checks if all the subtasks are no longer started and sets the parent task status to stopped accordingly.
        /// </summary>
        /// <param name="task_id"> id of the task </param>
        /// <param name="company_id"> id of the company </param>
        /// <param name="person_id"> id of the person </param>
        public void StopTaskIfAllSubtasksAreStopped(int task_id, int company_id, int person_id)
        {
            // Loads the task by id. A task that does not exist would fail on the next line, so
            // callers must pass an existing id.
            var task = context.conn.Query<POCOs.Tasks.Task>(string.Format(@"SELECT company_task.* FROM company_task  where task_id = {0};", task_id)).ToList().FirstOrDefault();

            // Only subtasks affect a parent. A top-level task (parent_task_id 0) leaves everything
            // unchanged.
            if (task.parent_task_id != 0)
            {
                // Counts the siblings, this task included, that are still InProgress. The parent
                // is moved only when this count reaches zero.
                var subTasks = context.conn.Query<Task>(string.Format(@"SELECT company_task.* FROM company_task where parent_task_id = {0} and status = {1}; ", task.parent_task_id, (int)TaskStatus.InProgress)).ToList();
                if (subTasks.Count == 0)
                {
                    // With no child in progress, the parent drops back to Assigned, and a StopTask
                    // event is logged for it with the given person and company.
                    ExecuteQuery(string.Format(@"UPDATE company_task SET status = {0}, last_update = utcnow(), last_user = {1} where task_id = {2} and company_id = {3};", (int)TaskStatus.Assigned, person_id, task.parent_task_id, company_id));
                    histories.LogStartStopAction(task.parent_task_id, MyTasksEvent.StopTask, person_id, company_id);
                }
            }
        }

        /// <summary>
        /// First-come claim of a dropbox task. It returns false when the task is missing or already
        /// has dropbox_taken set. Otherwise it marks the task taken and makes the caller an
        /// assignee, and also a manager assignee when IsManager is true.
        /// </summary>
        public bool TakeTask(int person_id, int company_id, int task_id, bool IsManager)
        {
            var item = context.conn.Query<Task>(@" SELECT company_task.* FROM company_task  where task_id =:task_id", new { task_id }).ToList().FirstOrDefault();
            // dropbox_taken is read from the row loaded just above. The flag is set before the
            // assignee rows are inserted.
            if (item != null && !item.dropbox_taken)
            {
                this.ExecuteQuery("update company_task set dropbox_taken = true, last_update = utcnow(), last_user = " + person_id + " where company_id = " + company_id + " and task_id = " + task_id);

                // The assignee is built with State Added, but it is inserted only after the
                // manager row has been handled.
                TaskAssignee newAssignee = new TaskAssignee()
                {
                    task_id = task_id,
                    person_id = person_id,
                    company_id = company_id,
                    State = BTInfra.Data.State.Added
                };

                if (IsManager)
                {
                    // A manager who takes the task also gets a TaskManagerAssignee row. It is
                    // stamped with local time, and the taker is both creator and last user.
                    TaskManagerAssignee newManagerAssignee = new TaskManagerAssignee()
                    {
                        person_id = person_id,
                        task_id = task_id,
                        create_date = DateTime.Now,
                        last_date = DateTime.Now,
                        create_user = person_id,
                        last_user = person_id,
                        company_id = company_id
                    };
                    // Inserted before the ordinary assignee row. Both inserts happen only on the
                    // success path.
                    managerAssignees.Insert(newManagerAssignee);
                }

                // Every successful take, manager or not, ends with an ordinary assignee row for
                // the person.
                assignees.Insert(newAssignee);
                
                return true;
            }
            else
            {
                //task already taken
                return false;
            }

        }


        /// <summary>
        /// updates the bootleg task into a real task
        /// </summary>
        public TaskDTO PublishTask(TaskDTO insertedTask)
        {
            // The DTO is marked taken and given a UTC release date before it is copied into a
            // Task. The update therefore stores both values.
            insertedTask.dropbox_taken = true;
            insertedTask.release_date = DateTime.UtcNow;
            // The Task copy is built from the DTO. Only the fields that its constructor copies
            // reach the update.
            var test = new POCOs.Tasks.Task(insertedTask);

            // The row returned by Update is kept in test but not returned. The caller gets back
            // its own DTO with the two fields set here.
            test = this.Update(test);
            return insertedTask;
        }


        /// <summary>
        /// Returns the person id of an assignee of the given task's parent. It returns -1 when the
        /// task is top-level or the parent has no assignee.
        /// </summary>
        public int GetAssigneeIDForParentTask(int task_id)
        {
            var task = Find(task_id);
            if (task.parent_task_id != 0)
            {
                // GetData is given no order argument. When the parent has several assignees, the
                // first row returned is the one used.
                var assignee = assignees.GetData("task_id = " + task.parent_task_id, null).FirstOrDefault();
                if (assignee != null)
                {
                    return assignee.person_id;
                }
                else
                {
                    return -1;
                }
            }
            return -1;
        }


        /// <summary>
        /// Recalculates a parent's completion_number as the average over its children, unless the
        /// parent is already Resolved. Two children at 100 and 40 give 140 / 2 = 70.
        /// </summary>
        public void ChangeTaskCompletionNumberBySubTask(int task_id, int personID, int companyID)
        {

            // The task is loaded so its parent_task_id can be read. A missing task would fail on
            // the next line.
            var task = context.conn.Query<Task>(@" SELECT company_task.* FROM company_task  where task_id =:task_id", new { task_id }).FirstOrDefault();
            var parentTask = context.conn.Query<Task>(@" SELECT company_task.* FROM company_task  where task_id =:task_id", new { task_id = task.parent_task_id }).FirstOrDefault();

            // A missing parent (for example a top-level task, whose parent_task_id is 0) or a
            // Resolved parent is left as it is.
            if (parentTask != null && parentTask.status != (int)TaskStatus.Resolved)
            {
                // The query selects every child of the parent, including the task passed in when
                // its stored parent matches. That keeps the divisor on the next line at least 1 in
                // that case.
                var siblingTasks = context.conn.Query<Task>(@" SELECT company_task.* FROM company_task  where parent_task_id = :task_id  ", new { task_id = parentTask.task_id }).ToList();
                ExecuteQuery("update company_task set completion_number = " + siblingTasks.Sum(t => t.completion_number) / siblingTasks.Count + ", last_update = utcnow(), last_user = " + personID + " where task_id = " + parentTask.task_id + " and company_id = " + companyID);
            }
        }


        /// <summary>
        /// Keeps the parent's status in line with its children after one of them changes. A parent
        /// that is not Resolved becomes Resolved when all children are Resolved. A Resolved parent
        /// goes back to InProgress when any child is InProgress.
        /// </summary>
        public void ResolveTaskStatusIfSubTasksAreResolved(int task_id, int person_id, int company_id)
        {
            var task = context.conn.Query<Task>(@" SELECT company_task.* FROM company_task  where task_id =:task_id", new { task_id }).FirstOrDefault();

            var parentTask = context.conn.Query<Task>(@" SELECT company_task.* FROM company_task  where task_id =:task_id", new { task_id = task.parent_task_id }).FirstOrDefault();

            if (parentTask != null)
            {
                var siblingTasks = context.conn.Query<Task>(@" SELECT company_task.* FROM company_task  where parent_task_id = :task_id  ", new { task_id = parentTask.task_id }).ToList();

                // The branch is chosen by the parent's current status, so each call moves the
                // parent in one direction only.
                if (parentTask.status != (int)TaskStatus.Resolved)
                {
                    // "No child that is not Resolved" means all children are Resolved. An empty
                    // sibling list would also pass this check.
                    if (!siblingTasks.Any(x => x.status != (int)TaskStatus.Resolved))
                    {
                        // Resolving sets completion to 100 and stamps completion_date.
                        // SetTaskToOld then clears is_new, and a StopTask event is logged for the
                        // parent.
                        ExecuteQuery("update company_task set completion_number = 100, completion_date = utcnow(), status = " + (int)TaskStatus.Resolved + " where task_id = " + parentTask.task_id);
                        SetTaskToOld(parentTask.task_id);
                        histories.LogStartStopAction(parentTask.task_id, MyTasksEvent.StopTask, person_id, company_id);
                    }
                }
                else
                {
                    // A Resolved parent reopens only when some child is actually InProgress.
                    // Children that are, for example, Assigned leave it Resolved.
                    if (siblingTasks.Any(x => x.status == (int)TaskStatus.InProgress))
                    {
                        // Reopening sets only the status. completion_number stays at 100 until
                        // another method recalculates it.
                        ExecuteQuery("update company_task set status = " + (int)TaskStatus.InProgress + " where task_id = " + parentTask.task_id);
                        histories.LogStartStopAction(parentTask.task_id, MyTasksEvent.StartTask, person_id, company_id);
                    }
                }
            }
        }

        /// <summary>
        /// remove a normal assignee from a dropboxtask
        /// </summary>
        public void RemoveNormalAssignee(TaskAssigneeDTO assignee, bool IsFront = false)
        {
            // The deletion is described by the record id, task, company and person copied from the
            // DTO. The assignees member decides which of these fields select the row.
            assignees.Delete(new TaskAssignee()
            {
                record_id = assignee.record_id,
                task_id = assignee.task_id,
                company_id = assignee.company_id,
                person_id = assignee.person_id
            });
        }

        /// <summary>
        /// Deletes the eligible-assignee row described by the DTO and returns the DTO's own
        /// record_id, not a value read back from the database.
        /// </summary>
        public int RemoveEligibleAssignee(TaskEligibleAssigneeDTO eligibleAssignee)
        {
            elassigneed.Delete(new TaskEligibleAssignee()
            {
                record_id = eligibleAssignee.record_id,
                task_id = eligibleAssignee.task_id,
                person_id = eligibleAssignee.person_id,
                company_id = eligibleAssignee.company_id
            });

            return eligibleAssignee.record_id;
        }

        /// <summary>
        /// Replaces all assignees of a task with the given eligible person. It then returns that
        /// person's full assignee view row with profile_picture_path filled in.
        /// </summary>
        public TaskAssigneeDTO ReassignEligibleAssignee(TaskEligibleAssigneeDTO eligibleAssignee, bool IsFront = false)
        {
            //First DELETE all originally assigned people
            var results = context.conn.Query<TaskAssigneeDTO>(@" SELECT * FROM company_task_assignee_full WHERE task_id = :task_id ", new { task_id = eligibleAssignee.task_id }).ToList();

            // Existing assignees are removed only when the full view shows at least one for the
            // task. The single new assignee is then inserted, so the task ends with exactly that
            // person assigned.
            if (results.Count > 0)
            {
                this.RemoveAllTaskAssignees(eligibleAssignee.task_id);
            }

            // Despite the variable name, this holds the inserted assignee row. Its task, company
            // and person ids are used to read the full view row back.
            var task = assignees.Insert(new TaskAssignee()
            {
                task_id = eligibleAssignee.task_id,
                person_id = eligibleAssignee.person_id,
                company_id = eligibleAssignee.company_id
            });

            var returnResult = context.conn.Query<TaskAssigneeDTO>(@" SELECT * FROM company_task_assignee_full WHERE task_id = :task_id AND company_id = :company_id AND person_id = :person_id", new { task_id = task.task_id, company_id = task.company_id, person_id = task.person_id }).ToList().FirstOrDefault();
            // The thumbnail URL is built from the view row's image_thumbnail, with IsFront passed
            // through. The lookup on the line above must find a row, or this line fails.
            returnResult.profile_picture_path = this.AssigneeThumbnailURL(returnResult.image_thumbnail, IsFront);

            return returnResult;
        }

        /// <summary>
        /// Creates all task objects for a specific person in a company
        /// </summary>
        /// <param name="person_id">The person's id</param>
        /// <param name="company_id">The company's id where to get the tasks from</param>
        public List<Task> GetAllTasksByStatus(int person_id, int company_id, int status, int statusSecond, string orderBy, string direction, List<int> storeIDs, int statusThird = 0, string where = "", int reviewStatus = 0, int limit = 0, int offset = 0)
        {
            // Returns the person's tasks in the given stores and statuses as the union of three
            // queries. The first covers top-level tasks assigned to the person, the second dropbox
            // tasks where they are an eligible assignee, and the third subtasks selected by two
            // assignee subqueries on the person.
            PersonManager personManager = new PersonManager(this.db);

            string conString = string.Join(",", storeIDs);
            // An empty store list returns an empty list before any SQL is built into a query,
            // since no store can match.
            if (storeIDs.Count == 0)
                return new List<Task>();

            // NOT DROPBOX 
            string sql =
                                                   $@"SELECT DISTINCT ON (company_task.task_id,deadline,sorting) 
                                                         company_task.task_id,
	                                                     company_task.*, task_action_header.title AS task_action_name,
	                                                     CASE
		                                                    WHEN company_task.is_pinned THEN - 2
                                                            WHEN company_task.status = '60' THEN - 1
                                                            WHEN company_task.status = '{(int)TaskStatus.InProgress}' THEN 0
                                                            WHEN company_task.is_new = TRUE THEN 1
                                                            ELSE 2
                                                        END AS sorting,
														cs.description as store_description,
                                                        '' as roles_description
                                                        FROM
	                                                        company_task
														JOIN company_stores cs on company_task.store_id = cs.store_id
                                                        LEFT JOIN company_task_assignee ON company_task.task_id = company_task_assignee.task_id
                                                        LEFT JOIN task_action_header ON task_action_header.task_action_id = company_task.task_action_header_id
                                                        LEFT JOIN task_action_category ON task_action_category. ID = task_action_header.category
                                                        LEFT JOIN company_department ON company_department. ID = company_task.department
                                                        WHERE
	                                                        company_task.visible_from < '{DateTime.Now.ToString("o")}'
                                                        AND company_task.store_id in ({conString})
                                                        AND company_task_assignee.person_id = {person_id}
                                                        AND company_task.company_id = {company_id}
                                                        AND (
	                                                        company_task.status = {status}
	                                                        OR company_task.status = {statusSecond}
	                                                        OR company_task.status = {statusThird}
	                                                        OR company_task.status = {reviewStatus}
                                                        )
                                                        AND parent_task_id = 0
                                                        AND (task_action_header.finalize_date >=  now() OR company_task.task_action_header_id = 0)
                                                        {where}";
            // NOT DROPBOX END 

            // DROPBOX 
            string sql_dropbox =
                                                   $@"SELECT DISTINCT ON (company_task.task_id,deadline,sorting) 
                                                           company_task.task_id,
	                                                       company_task.*, 
                                                           task_action_header.title AS task_action_name,
	                                                       CASE
		                                                        WHEN company_task.is_pinned THEN - 2
                                                                WHEN company_task.status = '60' THEN - 1
                                                                WHEN company_task.status = '{(int)TaskStatus.InProgress}' THEN 0
                                                                WHEN company_task.is_new = TRUE THEN 1
                                                                ELSE 2
                                                           END AS sorting,
														   cs.description as store_description,
		                                                   dropbox_task_roles.roles_description
                                                           FROM
	                                                            company_task
														   JOIN company_stores cs on company_task.store_id = cs.store_id
                                                           JOIN (SELECT DISTINCT data_table.task_id, string_agg(data_table.role_description, ', ') AS roles_description FROM (SELECT DISTINCT ON (
							                                               company_task.task_id,
							                                               company_role.role_id) company_task.task_id,
							                                               company_role.role_id,
							                                               company_role.description AS role_description
					                                               FROM
							                                               company_task
					                                               INNER JOIN company_task_eligible_assignee ON company_task_eligible_assignee.task_id = company_task.task_id
					                                               INNER JOIN company_store_users ON company_task_eligible_assignee.person_id = company_store_users.user_id
					                                               INNER JOIN company_role ON company_store_users.role_id = company_role.role_id
					                                               WHERE company_task.dropbox_taken = FALSE
					                                               GROUP BY company_task.task_id, company_role.role_id, company_role.description
					                                               ORDER BY company_task.task_id) data_table
					                                               GROUP BY data_table.task_id) dropbox_task_roles ON company_task.task_id = dropbox_task_roles.task_id
                                                           LEFT JOIN company_task_eligible_assignee ON company_task.task_id = company_task_eligible_assignee.task_id
                                                           LEFT JOIN task_action_header ON task_action_header.task_action_id = company_task.task_action_header_id
                                                           LEFT JOIN task_action_category ON task_action_category. ID = task_action_header.category
                                                           LEFT JOIN company_department ON company_department. ID = company_task.department
                                                           WHERE
	                                                           company_task.visible_from < '{DateTime.Now.ToString("o")}'
                                                           AND company_task.store_id in ({conString})
                                                           AND company_task_eligible_assignee.person_id = {person_id}
                                                           AND company_task.company_id = {company_id}
                                                           AND (
	                                                           company_task.status = {status}
	                                                           OR company_task.status = {statusSecond}
	                                                           OR company_task.status = {statusThird}
	                                                           OR company_task.status = {reviewStatus}
                                                           )
                                                           AND parent_task_id = 0 
                                                           AND (task_action_header.finalize_date >=  now() OR company_task.task_action_header_id = 0)
                                                           {where}";
            // DROPBOX END

            // SUBTASK 
            string sql_subtask =
                                                   $@"SELECT DISTINCT ON (company_task.task_id,deadline,sorting) 
                                                                    company_task.task_id,
	                                                                company_task.*, task_action_header.title AS task_action_name,
	                                                                CASE
		                                                                WHEN company_task.is_pinned THEN - 2
                                                                        WHEN company_task.status = '60' THEN - 1
                                                                        WHEN company_task.status = '{(int)TaskStatus.InProgress}' THEN 0
                                                                        WHEN company_task.is_new = TRUE THEN 1
                                                                        ELSE 2
                                                                    END AS sorting,
															        cs.description as store_description,
                                                                    '' as roles_description
                                                                    FROM
	                                                                    company_task
															        JOIN company_stores cs on company_task.store_id = cs.store_id
                                                                    LEFT JOIN company_task_assignee ON company_task.task_id = company_task_assignee.task_id
                                                                    LEFT JOIN task_action_header ON task_action_header.task_action_id = company_task.task_action_header_id
                                                                    LEFT JOIN task_action_category ON task_action_category. ID = task_action_header.category
                                                                    LEFT JOIN company_department ON company_department. ID = company_task.department
                                                                    WHERE
	                                                                    company_task.visible_from < '{DateTime.Now.ToString("o")}'
                                                                    AND company_task.store_id in ({conString})
                                                                    AND company_task.company_id = {company_id}
                                                                    AND (
	                                                                    company_task.status = {status}
	                                                                    OR company_task.status = {statusSecond}
	                                                                    OR company_task.status = {statusThird}
	                                                                    OR company_task.status = {reviewStatus}
                                                                    )
                                                                    AND parent_task_id != 0
                                                                    AND company_task_assignee.person_id IN (
	                                                                    SELECT
		                                                                    subassignees.person_id
	                                                                    FROM
		                                                                    company_task_assignee subassignees
	                                                                    WHERE
		                                                                    subassignees.task_id = task_id
	                                                                    AND subassignees.person_id = {person_id}
                                                                    )
                                                                    AND company_task_assignee.person_id NOT IN (
	                                                                    SELECT
		                                                                    subassignees.person_id
	                                                                    FROM
		                                                                    company_task_assignee subassignees
	                                                                    WHERE
		                                                                    subassignees.task_id = parent_task_id
	                                                                    AND subassignees.person_id = {person_id}
                                                                    ) 
                                                                    AND (task_action_header.finalize_date >=  now() OR company_task.task_action_header_id = 0)
                                                                    {where}";
            // SUBTASK END

            string sql_to_send = string.Format(" SELECT * FROM ( {0} UNION {1} UNION {2} ) task_results ORDER BY sorting, {3} {4} LIMIT {5} OFFSET {6};", sql, sql_dropbox, sql_subtask, orderBy, direction, ((limit <= 0) ? "ALL" : limit.ToString()), offset);
            // The union has the shape SELECT * FROM (top-level UNION dropbox UNION subtask). UNION
            // drops identical rows. Results sort by the sorting bucket first: pinned -2, status
            // '60' -1, InProgress 0, new 1, all others 2. Then they sort by the caller's orderBy
            // and direction. A limit of 0 or less becomes LIMIT ALL, so offset 20 with limit 0
            // returns every row after the first 20. In every branch, visible_from must be before
            // now. The finalize_date check keeps tasks whose action has not passed its finalize
            // date, or that have no action (header id 0). With the default statusThird and
            // reviewStatus of 0, status 0 also matches.
            var sqlans = context.conn.Query<Task>(sql_to_send).ToList();
            // PersonManager fills in the creators' full names. The list it returns replaces the
            // queried list as the result.
            sqlans = personManager.GetTasksCreateUserFullNames(sqlans);
            return sqlans;
        }
    }
}
