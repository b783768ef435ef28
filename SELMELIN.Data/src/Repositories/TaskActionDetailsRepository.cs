/*
 * Reads progress data for task actions from a PostgreSQL database through the Dapper base
 * repository and maps the rows into DTOs. Each query is built as SQL text. LoadTaskActionOverview
 * fetches header-level counts and percentages, then calls LoadAreasStoresTasks.
 * LoadAreasStoresTasks queries task rows and, depending on its tab argument, loads comment,
 * not-doable and overdue lists. It then nests everything into an area → store → task → subtask
 * tree with roll-up flags. The other public methods each run one standalone query for a
 * store-scoped, area-scoped or paged list, or for a statistic. Two private helpers post-process
 * rows: one turns thumbnail bytes into an image URL, the other formats how long ago a deadline
 * passed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using SynoTo.Data.Dapper;
using Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Tasks;

namespace SELMELIN.Data.Repositories
{
    /// <summary>
    /// A read-only repository over task actions. The select, insert, update and delete SQL
    /// overrides throw, so only countSql and the query methods below produce SQL. The class is
    /// typed on FlightPlanViewModel, but most methods call QueryContext with other row types, and
    /// Dapper maps columns by name into each DTO.
    /// </summary>
    public class TaskActionDetailsRepository : DapperRepository<FlightPlanViewModel>
    {

        /// <summary>
        /// Forwards the connection string, provider name and key column unchanged to the Dapper
        /// base repository.
        /// </summary>
        public TaskActionDetailsRepository(string connstr, string providerName, string keyColumn) :
            base(connstr, providerName, keyColumn)
        {}

        /// <summary>
        /// Builds the repository on an existing DapperContext instead of a connection string;
        /// keyColumn is passed through to the base.
        /// </summary>
        public TaskActionDetailsRepository(DapperContext ctx, string keyColumn) :
            base(ctx, keyColumn)
        {}

        /// <summary>
        /// Throws NotSupportedException on access, so any path that reads selectSql fails for this
        /// repository instead of running a default select.
        /// </summary>
        public override string selectSql => throw new NotSupportedException();

        /// <summary>
        /// A plain verbatim string, not an interpolated one, so {where} is returned as literal
        /// text. The query counts store_flightplan_view rows by task_action_id.
        /// </summary>
        public override string countSql => @"SELECT count (task_action_id) FROM store_flightplan_view {where}";

        /// <summary>
        /// Like selectSql, this property and the update and delete overrides throw on access,
        /// keeping the repository read-only.
        /// </summary>
        public override string insertSql => throw new NotSupportedException();

        public override string updateSql => throw new NotSupportedException();

        public override string deleteSql => throw new NotSupportedException();

        /// <summary>
        /// Returns the header summary for one task action, with counts, percentages and the
        /// area/store/task tree, using requestingPerson's read records. Both ids are formatted
        /// straight into the SQL text. requestingPerson defaults to 0, and that 0 is matched
        /// literally against user_read.person_id.
        /// </summary>
        public TaskActionOverviewDTO LoadTaskActionOverview(int task_action_id, int requestingPerson = 0)
        {
            var TaskActionOverviewDTO = new TaskActionOverviewDTO();

            // notCountables holds the tasks of this action that are the parent of some task. They
            // are left out of the task counts, the completion figures and the overdue total.
            // Completion is countable tasks with completion_number 100 divided by countable tasks,
            // times 100, cast to integer: 2 of 3 gives 66.67, which the cast rounds to 67. With 0
            // countable tasks the else branch returns 0 instead of dividing by zero. The overdue
            // total needs a past deadline, a status above 30 that is not 50, 70 or 80, and a task
            // outside notCountables.
            var sql = $@"
										WITH notCountables AS (
											select task_id
											from company_task task
											where task.task_action_header_id = {task_action_id}
											AND task.task_id IN ( SELECT company_task_1.parent_task_id
                                                                FROM company_task company_task_1)
										)
										select action.start_date action_task_start_date,
										 action.due_date action_task_end_date,
										 action.task_action_id,
										 action.title,
										 action.description,
                                             action.status,
										 action.department AS department_id,
										 department.description AS department_description,
										 COUNT ( case when task.task_id NOT IN (select task_id from notCountables) then 1 end) AS num_of_tasks,
                                        case
										when ( COUNT(case when task.task_id NOT IN (select task_id from notCountables) then 1 end)) > 0 THEN ((1.0 * (COUNT ( CASE WHEN  task.completion_number = 100 AND task.task_id NOT IN (select task_id from notCountables) THEN 1 END )))/(1.0 * (COUNT(case when task.task_id NOT IN (select task_id from notCountables) then 1 end)))*100)::integer
                                                    else 0 end as action_pct_completed,
										 COUNT ( CASE WHEN  task.completion_number = 100 AND task.task_id NOT IN (select task_id from notCountables) THEN 1 END ) AS num_of_completed_tasks,
										 SUM(CASE WHEN task.parent_task_id = 0 THEN task.estimated_time ELSE 0 END ) AS estimated_workhours_total,
										 ( select count(*) from company_task_comment where (type_id = 30 OR type_id=20 ) AND task_id in ( select task_id from company_task where task_action_header_id = {task_action_id}  )) as total_comments_count,
										 ( select count(*) from company_task where task_action_header_id = {task_action_id} AND status=55 ) as total_not_doable_count,
										 ( select count(*) from company_task where task_action_header_id = {task_action_id} AND deadline < now() AND status != 70 AND status != 50 AND status > 30 AND status != 80 AND task_id NOT IN (SELECT notcountables.task_id FROM notcountables) ) as total_overdue_count,
                                         ( SELECT COUNT(*) FROM ( SELECT task_comment.record_id
                                                                                            FROM company_task_comment task_comment
                                                                                            LEFT JOIN company_task ON company_task.task_id = task_comment.task_id
                                                                                			LEFT JOIN task_action_header ACTION ON ACTION .task_action_id = company_task.task_action_header_id
                                                                                            WHERE ACTION.task_action_id = {task_action_id} AND task_comment.type_id = 30
                                                                                            EXCEPT ( SELECT	user_read.comment_id
                                                                                                     FROM company_task_comment_user_read user_read
                                                                                                     LEFT JOIN company_task_comment ON user_read.comment_id = company_task_comment.record_id WHERE user_read.person_id = {requestingPerson} AND company_task_comment.record_id = user_read.comment_id )
                                                                                                   ) as total_read_comments
                                                                                          )as total_unread_comments,
                                         ( SELECT COUNT(*) FROM ( (SELECT DISTINCT ON(company_task.task_id)
                                                                                                task_comment.record_id
                                                                                            FROM company_task_comment task_comment
                                                                                            LEFT JOIN company_task ON company_task.task_id = task_comment.task_id
                                                                                			LEFT JOIN task_action_header ACTION ON ACTION .task_action_id = company_task.task_action_header_id
                                                                                            WHERE ACTION.task_action_id = {task_action_id} AND task_comment.type_id = 10 AND company_task.status = 55
                                                                                            AND task_comment.is_deleted = FALSE
                                                                                    		ORDER BY company_task.task_id DESC,task_comment.record_id DESC)
                                                                                            EXCEPT ( SELECT	user_read.comment_id
                                                                                                     FROM company_task_comment_user_read user_read
                                                                                                     LEFT JOIN company_task_comment ON user_read.comment_id = company_task_comment.record_id
                                                                                                     LEFT JOIN company_task ON company_task.task_id = company_task_comment.task_id
                                                                                                        WHERE user_read.person_id = {requestingPerson} AND company_task.status = 55 AND company_task_comment.record_id = user_read.comment_id AND company_task_comment.is_deleted = FALSE)
                                                                                                   ) as total_read_not_do_able
                                                                                          )as total_unread_not_do_able,
											 base_schedule_action_id,
											 recurrence_schedule,
											 iteration_number
											 FROM task_action_header action
											 LEFT JOIN company_department department ON department.id = action.department
											 LEFT JOIN company_task task ON task.task_action_header_id = action.task_action_id
											 WHERE action.task_action_id = {task_action_id}
											 GROUP BY action.task_action_id, department.description;";

            // The LEFT JOIN to company_task gives one row per task, and GROUP BY collapses them
            // back to one header row. estimated_workhours_total sums estimated_time only over
            // tasks with parent_task_id 0. total_unread_comments takes the record ids of type 30
            // comments in this action and removes, via EXCEPT, those requestingPerson has read.
            // total_unread_not_do_able first uses DISTINCT ON to keep the highest record_id per
            // task among undeleted type 10 comments on status 55 tasks. It therefore counts tasks
            // whose latest such comment is unread, not every unread comment.
            TaskActionOverviewDTO = QueryContext<TaskActionOverviewDTO>(sql).FirstOrDefault();
            // Precondition: the header row must exist. When nothing matches, FirstOrDefault
            // returns null and this line dereferences it. The tree is loaded with empty filters
            // and tab -1, so the comment, not-doable and overdue lists are all fetched.
            TaskActionOverviewDTO.AreasStoresTasks = this.LoadAreasStoresTasks(task_action_id, requestingPerson);
            return TaskActionOverviewDTO;
        }

        /// <summary>
        /// Builds the area → store → task → subtask tree for one action. where is appended inside
        /// the tasks CTE after its WHERE clause, so it must be empty or start with AND.
        /// whereForCommentsAndNotDoable goes to the comment and not-doable loaders. tab chooses
        /// which side lists are loaded: -1 loads all three, 1 comments, 2 not-doable, 3 overdue,
        /// and any other value loads none.
        /// </summary>
        public List<AreaStoresTasks> LoadAreasStoresTasks(int task_action_id, int requestingPerson, string where = "", string whereForCommentsAndNotDoable = "", int tab = -1)
        {
            var areasStoresTasks = new List<AreaStoresTasks>();
            // The side lists start empty, so when a tab skips a loader they can still be filtered
            // below without null checks.
            var TaskComments = new List<FPActionDetailsObject>();
            var NotDoAbleTasksList = new List<FPActionDetailsObject>();
            var OverdueTasksList = new List<FPActionDetailsObject>();

            // Returns one row per combination of task, area membership, feedback row and assignee.
            // A task in a store that belongs to two areas, or with two assignees, therefore comes
            // back more than once. The inner joins drop tasks whose store has no area link or no
            // company_stores row. image_thumbnail is selected as NULL, so AssigneeThumbnailURL
            // gives the placeholder path for every task in the tree.
            List<StoreTaskListItemDetails> StoreTaskListItemDetailsArray = QueryContext<StoreTaskListItemDetails>($@"WITH tasks AS(
                                                                                            SELECT* FROM company_task WHERE task_action_header_id = {task_action_id} {where}
                                                                                        )
                                                                                        SELECT
                                                                                            company_store_area.store_area_id AS area_id,
                                                                                            company_store_area.description AS area_description,
                                                                                            tasks.store_id,
                                                                                            company_stores.store_code,
                                                                                            company_stores.description AS store_description,
                                                                                            tasks.parent_task_id,
                                                                                            CASE WHEN parent_task.title IS NULL THEN '' ELSE parent_task.title END AS parent_task_title,
                                                                                         tasks.task_id,
                                                                                            tasks.title AS task_title,
                                                                                            tasks.completion_number AS company_task_percentage_number,
                                                                                            tasks.status AS company_task_status,
                                                                                            person.first_name AS assignee_first_name,
                                                                                            person.last_name AS assignee_last_name,
                                                                                            person.employee_code AS assignee_code,
                                                                                            person.person_id AS assignee_id,
                                                                                            NULL AS image_thumbnail,
                                                                                            company_role.description AS assignee_role_description,
                                                                                            tasks.task_action_header_id,
                                                                                            tasks.file_uploaded,
                                                                                            COALESCE(company_task_feedback.feedback_id, 0) AS feedback_id,
                                                                                        COALESCE (company_task_feedback.file_name, '' :: CHARACTER VARYING) AS file_name,
                                                                                        tasks.start_date,
                                                                                            tasks.deadline AS end_date,
                                                                                            tasks.priority,
                                                                                            tasks.task_type,
                                                                                            tasks.quick_response,
                                                                                            tasks.completion_type,
                                                                                            tasks.completion_date
                                                                                        FROM tasks
                                                                                        JOIN company_store_area_stores ON company_store_area_stores.store_id = tasks.store_id
                                                                                        JOIN company_store_area ON company_store_area.store_area_id = company_store_area_stores.store_area_id
                                                                                        JOIN company_stores ON tasks.store_id = company_stores.store_id
                                                                                        LEFT JOIN company_task_feedback ON company_task_feedback.task_id = tasks.task_id
                                                                                        LEFT JOIN company_task parent_task ON parent_task.task_id = tasks.parent_task_id
                                                                                        LEFT JOIN company_task_assignee ON company_task_assignee.task_id = tasks.task_id
                                                                                        LEFT JOIN person ON person.person_id = company_task_assignee.person_id
                                                                                        LEFT JOIN company_store_users ON company_store_users.user_id = person.person_id AND tasks.store_id = company_store_users.store_id
                                                                                        LEFT JOIN company_role ON company_role.role_id = company_store_users.role_id").ToList();

            // With tab -1 every list is loaded; a specific tab loads only its own list and leaves
            // the other two empty.
            if (tab == -1 || tab == 1)
            {
                TaskComments = GetTaskActionDetailsRepositoryCommentsByTaskActionID(requestingPerson, task_action_id, whereForCommentsAndNotDoable);
            }

            if (tab == -1 || tab == 2)
            {
                // The comments loader and this loader receive the same filter string, and each
                // splices it into its SQL in its own way.
                NotDoAbleTasksList = GetTaskActionDetailsRepositoryNotDoableTasksByTaskActionID(requestingPerson, task_action_id, whereForCommentsAndNotDoable);
            }

            if (tab == -1 || tab == 3)
            {
                // The overdue loader takes no filter and no requestingPerson, so
                // whereForCommentsAndNotDoable does not narrow this list.
                OverdueTasksList = GetTaskActionDetailsRepositoryDelayedTasksByTaskActionID(task_action_id);
            }

            // These lookups are keyed by id. Each area id maps to a description and a set of store
            // ids. Each store id maps to a description, a code and a set of top-level task ids.
            // Each task id maps to one representative row. The HashSets absorb the duplicate ids
            // that the joins produce.
            var areasDescriptions = new Dictionary<int, String>();
            var areasDictionary = new Dictionary<int, HashSet<int>>();

            var storesDescriptions = new Dictionary<int, String>();
            var storesCodes = new Dictionary<int, String>();
            var stores = new Dictionary<int, HashSet<int>>();

            var tasks = new Dictionary<int, StoreTaskListItemDetails>();

            // With no rows all lookups stay empty, and the method returns an empty list.
            if (StoreTaskListItemDetailsArray != null && StoreTaskListItemDetailsArray.Count > 0)
            {
                // Tuple equality is structural, so Distinct yields one pair per (area id,
                // description). Add throws if one area id ever came back with two different
                // descriptions. Each area's set collects every store id that appeared with it.
                foreach (var area in StoreTaskListItemDetailsArray.Select(t => new Tuple<int, String>(t.area_id, t.area_description)).Distinct())
                {
                    areasDescriptions.Add(area.Item1, area.Item2);
                    areasDictionary.Add(area.Item1, new HashSet<int>(StoreTaskListItemDetailsArray
                                                                    .Where(t => t.area_id == area.Item1)
                                                                    .Select(t => t.store_id)));
                }

                // A store maps only to tasks with parent_task_id 0; subtasks are attached later
                // through their parent. For example, tasks 5 (parent 0), 6 (parent 5) and 7
                // (parent 0) in store 2 give stores[2] = {5, 7}. A store listed under two areas
                // appears under both.
                foreach (var store in StoreTaskListItemDetailsArray.Select(t => new Tuple<int, String, String>(t.store_id, t.store_description, t.store_code)).Distinct())
                {
                    storesDescriptions.Add(store.Item1, store.Item2);
                    storesCodes.Add(store.Item1, store.Item3);
                    stores.Add(store.Item1, new HashSet<int>(StoreTaskListItemDetailsArray
                                                            .Where(t => t.store_id == store.Item1 && t.parent_task_id==0)
                                                            .Select(t => t.task_id)));
                }

                // The query selects no task_code column, so Dapper leaves that property unset and
                // these pairs differ only by task_id. When the joins repeat a task, the first row
                // is kept and later assignee or feedback rows for that task are dropped.
                foreach (var task in StoreTaskListItemDetailsArray.Select(t => new Tuple<int, String>(t.task_id, t.task_code)).Distinct())
                {
                    tasks.Add(task.Item1, StoreTaskListItemDetailsArray
                                             .Where(t => t.task_id == task.Item1)
                                             .FirstOrDefault());
                }
            }

            // Builds the nested DTOs from the lookups, with every flag constructed false. Each
            // top-level task gets its side-list entries matched by task_id. Its subTasks list
            // holds every task whose parent_task_id equals its id. Subtasks are given null for
            // their own subTasks, so the tree stops at one level, and deeper descendants do not
            // appear.
            foreach (KeyValuePair<int, HashSet<int>> item in areasDictionary)
            {
                areasStoresTasks.Add(new AreaStoresTasks
                                    (
                                        item.Key,
                                        areasDescriptions[item.Key],
                                        false,
                                        false,
                                        false,
                                        item.Value.Select(sid => new StoreTasksListItem(

                                            sid,
                                            storesCodes[sid],
                                            storesDescriptions[sid],
                                            false,
                                            false,
                                            false,
                                            stores[sid].Select(tid => new TaskListItemDetails(

                                                                tasks[tid].assignee_id,
                                                                tasks[tid].assignee_first_name,
                                                                tasks[tid].assignee_last_name,
                                                                tasks[tid].assignee_code,
                                                                tasks[tid].assignee_role_description,
                                                                AssigneeThumbnailURL(tasks[tid].image_thumbnail),
                                                                tasks[tid].task_id,
                                                                tasks[tid].parent_task_id,
                                                                tasks[tid].task_title,
                                                                tasks[tid].company_task_status,
                                                                tasks[tid].company_task_percentage_number,
                                                                tasks[tid].file_uploaded,
                                                                tasks[tid].feedback_id,
                                                                tasks[tid].file_name,
                                                                false,
                                                                false,
                                                                false,
                                                                tasks[tid].task_type,
                                                                tasks[tid].quick_response,
                                                                tasks[tid].completion_type,
                                                                TaskComments.Where(x => x.task_id == tasks[tid].task_id).ToList(),
                                                                NotDoAbleTasksList.Where(n => n.task_id == tasks[tid].task_id).ToList(),
                                                                OverdueTasksList.Where(n => n.task_id == tasks[tid].task_id).ToList(),
                                                                tasks.Where(x => x.Value.parent_task_id == tid).Select(st => new TaskListItemDetails(
                                                                    tasks[st.Key].assignee_id,
                                                                    tasks[st.Key].assignee_first_name,
                                                                    tasks[st.Key].assignee_last_name,
                                                                    tasks[st.Key].assignee_code,
                                                                    tasks[st.Key].assignee_role_description,
                                                                    AssigneeThumbnailURL(tasks[st.Key].image_thumbnail),
                                                                    tasks[st.Key].task_id,
                                                                    tasks[st.Key].parent_task_id,
                                                                    tasks[st.Key].task_title,
                                                                    tasks[st.Key].company_task_status,
                                                                    tasks[st.Key].company_task_percentage_number,
                                                                    tasks[st.Key].file_uploaded,
                                                                    tasks[st.Key].feedback_id,
                                                                    tasks[st.Key].file_name,
                                                                    false,
                                                                    false,
                                                                    false,
                                                                    tasks[st.Key].task_type,
                                                                    tasks[st.Key].quick_response,
                                                                    tasks[st.Key].completion_type,
                                                                    TaskComments.Where(x => x.task_id == tasks[st.Key].task_id).ToList(),
                                                                    NotDoAbleTasksList.Where(n => n.task_id == tasks[st.Key].task_id).ToList(),
                                                                    OverdueTasksList.Where(n => n.task_id == tasks[st.Key].task_id).ToList(),
                                                                    null
                                                                )).ToList()
                                                                )).ToList()
                                        )).ToList()
                                    )
                ); ;
            }

            // Flags are computed top down. An area flag is true when any task or subtask in it has
            // entries in that list. Store flags are computed only for areas with some flag set,
            // and task flags only for stores with some flag set; elsewhere they keep the
            // constructor's false. Task-level flags look only at subtasks, never at the task's own
            // lists.
            areasStoresTasks.ForEach(area =>
                                     {
                                         area.hasAreaComments =
                                             area.storeTasksList.Any(s =>
                                                 s.storeTasks.Any(t => t.SimpleComments.Count > 0 || t.subTasks.Any(st => st.SimpleComments.Count > 0)));

                                         area.hasAreaNotDoAbleTasks =
                                             area.storeTasksList.Any(
                                                 x => x.storeTasks.Any(
                                                     y => y.NotDoAbleTasks.Count > 0 || y.subTasks.Any(st => st.NotDoAbleTasks.Count > 0)
                                                     )
                                                 );

                                         area.hasAreaOverdueTasks =
                                             area.storeTasksList.Any(
                                                 x => x.storeTasks.Any(
                                                     y => y.OverdueTasks.Count > 0 || y.subTasks.Any(st => st.OverdueTasks.Count > 0)
                                                     )
                                                 );

                                         // An area with nothing flagged would give false for every
                                         // store and task anyway, so its nested Any scans are
                                         // skipped.
                                         if(area.hasAreaComments || area.hasAreaNotDoAbleTasks || area.hasAreaOverdueTasks)
                                         {
                                             area.storeTasksList.ForEach(store =>
                                                                         {
                                                                             store.hasStoreComments =
                                                                                 store.storeTasks.Any(t => t.SimpleComments.Count > 0 || t.subTasks.Any(st => st.SimpleComments.Count > 0));
                                                                             store.hasStoreNotDoAbleTasks =
                                                                            store.storeTasks.Any(
                                                                                t => t.NotDoAbleTasks.Count > 0 || t.subTasks.Any(st => st.NotDoAbleTasks.Count > 0)
                                                                                );

                                                                             store.hasStoreOverdueTasks =
                                                                                 store.storeTasks.Any(
                                                                                     t => t.OverdueTasks.Count > 0 || t.subTasks.Any(st => st.OverdueTasks.Count > 0)
                                                                                     );

                                                                             if (store.hasStoreComments || store.hasStoreNotDoAbleTasks || store.hasStoreOverdueTasks)
                                                                             {
                                                                                 store.storeTasks.ForEach(task =>
                                                                                                          {
                                                                                                              task.hasSubTaskComments =
                                                                                                                  task.subTasks.Any(st => st.SimpleComments.Count > 0);

                                                                                                              task.hasSubTaskNotDoAble =
                                                                                                                  task.subTasks.Any(st => st.NotDoAbleTasks.Count > 0);

                                                                                                              task.hasSubTaskOverdue =
                                                                                                                  task.subTasks.Any(st => st.OverdueTasks.Count > 0);
                                                                                                          });
                                                                             }
                                                                         });
                                         }

                                     });

            return areasStoresTasks;
        }

        /// <summary>
        /// Delegates to the database function tasks_action_flightplan_overview. Both ints are
        /// formatted into the call, and store_id 0 is passed as-is for the function to handle. The
        /// result columns map onto FlightPlanViewModel by name.
        /// </summary>
        public List<FlightPlanViewModel> TaskActionDetailsRepositoryNew(int task_action_id, int store_id = 0)
        {
            string query = $"select * from tasks_action_flightplan_overview({task_action_id},{store_id});";
            return base.QueryContext<FlightPlanViewModel>(query).ToList();
        }

        public FlightPlanViewModel TaskActionDetailsRepositoryNewArea(int task_action_id, List<int> storeIDs)
        {
            // The triple braces build a PostgreSQL array literal: {{ and }} emit literal braces
            // around the joined ids. For example, storeIDs [4, 7] becomes '{4,7}', and an empty
            // list becomes '{}'. Only the first row is returned, or null when the function yields
            // none.
            string query = $"select * from tasks_action_area_flightplan_overview({task_action_id},'{{{String.Join(",", storeIDs)}}}');";
            return base.QueryContext<FlightPlanViewModel>(query).FirstOrDefault();
        }

        /// <summary>
        /// Returns at most 10 rows from tasks_action_overview_comments. There is no ORDER BY here,
        /// so which ten come back depends on the function's output order. Each row's
        /// profile_picture is filled from its thumbnail bytes.
        /// </summary>
        public List<FPActionDetailsObject> TaskActionDetailsRepositoryComments(int task_action_id, int store_id = 0, bool IsFront = false, int requestingPerson = 0)
        {
            var sql = $@"select *
											from tasks_action_overview_comments({task_action_id},{store_id},{requestingPerson})
											LIMIT 10;";
            var TaskCommentsList = QueryContext<FPActionDetailsObject>(sql).ToList();
            if (TaskCommentsList != null)
            {
                TaskCommentsList.ForEach(
                   x =>
                   {
                       x.profile_picture = AssigneeThumbnailURL(x.image_thumbnail, IsFront);
                   });
            }
            return TaskCommentsList;
        }

        /// <summary>
        /// The area variant of the comments method above. The store ids are passed as a PostgreSQL
        /// array literal, built as in TaskActionDetailsRepositoryNewArea, and the result is again
        /// capped at 10 rows.
        /// </summary>
        public List<FPActionDetailsObject> TaskActionDetailsRepositoryAreaComments(int task_action_id, List<int> storeIDs, bool IsFront = false, int requestingPerson = 0)
        {
            var sql = $@"select *
											from tasks_action_overview_area_comments({task_action_id},'{{{String.Join(",", storeIDs)}}}',{requestingPerson})
											LIMIT 10;";
            var TaskCommentsList = QueryContext<FPActionDetailsObject>(sql).ToList();
            if (TaskCommentsList != null)
            {
                TaskCommentsList.ForEach(
                   x =>
                   {
                       x.profile_picture = AssigneeThumbnailURL(x.image_thumbnail, IsFront);
                   });
            }
            return TaskCommentsList;
        }

        /// <summary>
        /// Loads comments of type 30 or 20 on every task of the action, one row per comment, for
        /// the comments tab of LoadAreasStoresTasks. whereForCommentsAndNotDoable is appended after
        /// the derived table A. It must therefore be empty or a full 'where ...' clause over A's
        /// columns.
        /// </summary>
        public List<FPActionDetailsObject> GetTaskActionDetailsRepositoryCommentsByTaskActionID(int requestingPerson, int task_action_id, string whereForCommentsAndNotDoable)
        {
            // string_agg joins the commenter's role descriptions in this company with ' - ', so
            // two roles give 'A - B'. GROUP BY collapses the role join back to one row per
            // comment. is_read is true when requestingPerson has at least one read record for that
            // comment.
            var sql = $@"select A.* from(
                                           SELECT comment.record_id as comment_id,
		                                   task.task_id,
		                                   comment.comment,
                                           task.task_action_header_id,
		                                   task.title as task_title,
                                           p.person_id,
		                                   p.first_name,
		                                   p.last_name,
                                     	   p.employee_code,
		                                   string_agg(cr.description , ' - ')::character varying as role_descr,
                                           (SELECT CASE WHEN count(*)>0 THEN TRUE ELSE FALSE END FROM company_task_comment_user_read WHERE comment_id = comment.record_id AND person_id={requestingPerson}) as is_read,
		                                   comment.create_date as comment_create_date
	                                       FROM company_task_comment comment
	                                       JOIN company_task task ON comment.task_id = task.task_id AND comment.company_id = task.company_id
	                                       JOIN person p ON comment.person_id = p.person_id
 	                                       LEFT JOIN person_company_role pcr ON pcr.person_id = p.person_id AND pcr.company_id = comment.company_id
	                                       LEFT JOIN company_role cr ON cr.role_id = pcr.role_id AND cr.company_id = pcr.company_id
	                                       WHERE (comment.type_id=30 OR comment.type_id=20)
                                           AND task.task_action_header_id= {task_action_id}
	                                       GROUP BY comment.record_id,task.task_action_header_id,task.task_id,task.title,p.person_id,p.first_name,p.last_name,p.employee_code
	                                       ORDER BY comment_id ASC) A
                                        {whereForCommentsAndNotDoable} ;";
            var TaskCommentsList = QueryContext<FPActionDetailsObject>(sql).ToList();
            if (TaskCommentsList != null)
            {
                TaskCommentsList.ForEach(
                   x =>
                   {
                       x.profile_picture = AssigneeThumbnailURL(x.image_thumbnail);
                   });
            }

            return TaskCommentsList;
        }

        /// <summary>
        /// Returns a paged list of overdue tasks for the action, optionally for one store. A task
        /// qualifies when its deadline has passed, its status is not 70, and it is not a parent in
        /// notCountables. The person join matches either the assignee or an eligible assignee, so a
        /// task yields one row per matched person. LIMIT and OFFSET therefore page over those rows,
        /// not over tasks.
        /// </summary>
        public List<FPActionDetailsObject> TaskActionDetailsRepositoryDelayedTasks(int task_action_id, int store_id = 0, bool IsFront = false, int limit = 10, int offset = 0)
        {
            var sql = $@"
                                        WITH notCountables AS (
											select task_id
											from company_task task
											where task.task_action_header_id = {task_action_id}
											AND task.task_id IN ( SELECT company_task_1.parent_task_id
                                                                FROM company_task company_task_1)
										)
                                        SELECT task.task_action_header_id,
											task.task_id,
											task.title as task_title,
											task.deadline as due_date,
											p.first_name AS first_name,
											p.last_name AS last_name,
											pi.image_thumbnail,
											p.employee_code,
											string_agg(cr.description,' - ') as role_descr
										FROM company_task task
                                        LEFT JOIN company_task_eligible_assignee eassignee ON task.task_id = eassignee.task_id
										LEFT JOIN company_task_assignee assignee on task.task_id = assignee.task_id AND task.company_id = assignee.company_id
										LEFT JOIN person p ON p.person_id = assignee.person_id OR p.person_id = eassignee.person_id
										LEFT JOIN person_image pi ON pi.person_id = p.person_id
										LEFT JOIN company_store_users csu on csu.user_id = p.person_id AND task.store_id = csu.store_id
										LEFT JOIN company_role cr on csu.role_id = cr.role_id
										WHERE task.task_action_header_id = {task_action_id} AND task.status!=70 AND task.deadline < now() AND task.task_id NOT IN (SELECT notCountables.task_id FROM notCountables) [storeHolder]
										GROUP BY task.task_action_header_id,task.task_id,task.title,task.deadline,p.first_name,p.last_name,pi.image_thumbnail,p.employee_code
										ORDER BY task.task_id desc
										LIMIT {limit} OFFSET {offset};";

            // [storeHolder] is a plain-text token replaced after interpolation. store_id 5 adds
            // 'AND task.store_id =5' to the WHERE clause. 0 or a negative id leaves a blank, which
            // returns every store.
            if (store_id > 0)
            {
                sql = sql.Replace("[storeHolder]", "AND task.store_id =" + store_id);
            }
            else
            {
                sql = sql.Replace("[storeHolder]", " ");
            }

            var TaskDelayedList = QueryContext<FPActionDetailsObject>(sql).ToList();
            if (TaskDelayedList != null)
            {
                TaskDelayedList.ForEach(
                   x =>
                   {
                       x.profile_picture = AssigneeThumbnailURL(x.image_thumbnail, IsFront);
                       // time_delay is computed in .NET from the returned deadline, not in SQL.
                       x.time_delay = GetTimeDelay(x.due_date);
                   });
            }
            return TaskDelayedList;
        }

        /// <summary>
        /// The area variant of the delayed-task list. Unlike the store version, it uses inner joins
        /// to assignee, person, store user and role. Tasks with no assignee, or whose assignee has
        /// no role in that store, are therefore left out. storeIDs must hold at least one id,
        /// because an empty list renders 'in ()', which PostgreSQL rejects.
        /// </summary>
        public List<FPActionDetailsObject> TaskActionDetailsRepositoryAreaDelayedTasks(int task_action_id, List<int> storeIDs, bool IsFront = false, int limit = 10, int offset = 0)
        {
            var sql = $@"
                                        WITH notCountables AS (
											select task_id
											from company_task task
											where task.task_action_header_id = {task_action_id}
											AND task.task_id IN ( SELECT company_task_1.parent_task_id
                                                                FROM company_task company_task_1)
										)
                                        SELECT task.task_action_header_id,
											task.task_id,
											task.title as task_title,
											task.deadline as due_date,
											p.first_name AS first_name,
											p.last_name AS last_name,
											pi.image_thumbnail,
											p.employee_code,
											string_agg(cr.description,' - ') as role_descr
										FROM company_task task
										JOIN company_task_assignee assignee on task.task_id = assignee.task_id AND task.company_id = assignee.company_id
										JOIN person p ON p.person_id = assignee.person_id
										LEFT JOIN person_image pi ON pi.person_id = p.person_id
										JOIN company_store_users csu on csu.user_id = p.person_id AND task.store_id = csu.store_id
										JOIN company_role cr on csu.role_id = cr.role_id
										WHERE task.task_action_header_id = {task_action_id} AND task.status!=70 AND task.deadline < now() AND task.task_id NOT IN (SELECT notCountables.task_id FROM notCountables) AND task.store_id in ({String.Join(",", storeIDs)})
										GROUP BY task.task_action_header_id,task.task_id,task.title,task.deadline,p.first_name,p.last_name,pi.image_thumbnail,p.employee_code
										ORDER BY task.task_id desc
										LIMIT {limit} OFFSET {offset};";


            var TaskDelayedList = QueryContext<FPActionDetailsObject>(sql).ToList();
            if (TaskDelayedList != null)
            {
                TaskDelayedList.ForEach(
                   x =>
                   {
                       x.profile_picture = AssigneeThumbnailURL(x.image_thumbnail, IsFront);
                       x.time_delay = GetTimeDelay(x.due_date);
                   });
            }
            return TaskDelayedList;
        }

        /// <summary>
        /// The unpaged overdue list used by LoadAreasStoresTasks for tab 3. It also excludes status
        /// 50 and groups by person_id, so each direct assignee of a task gives its own row. A task
        /// with no assignee still appears once, with null person columns.
        /// </summary>
        public List<FPActionDetailsObject> GetTaskActionDetailsRepositoryDelayedTasksByTaskActionID(int task_action_id)
        {
            var sql = $@"
                                        WITH notCountables AS (
											select task_id
											from company_task task
											where task.task_action_header_id = {task_action_id}
											AND task.task_id IN ( SELECT company_task_1.parent_task_id
	                                                            FROM company_task company_task_1)
										)
                                        SELECT task.task_action_header_id,
											task.task_id,
											task.title as task_title,
											task.deadline as due_date,
                                            p.person_id,
											p.first_name AS first_name,
											p.last_name AS last_name,
											p.employee_code,
											string_agg(cr.description,' - ') as role_descr
										FROM company_task task
                                        LEFT JOIN company_task_eligible_assignee eassignee ON task.task_id = eassignee.task_id AND task.company_id = eassignee.company_id
										LEFT JOIN company_task_assignee assignee on task.task_id = assignee.task_id AND task.company_id = assignee.company_id
										LEFT JOIN person p ON p.person_id = assignee.person_id
										LEFT JOIN company_store_users csu on csu.user_id = p.person_id AND task.store_id = csu.store_id
										LEFT JOIN company_role cr on csu.role_id = cr.role_id
										WHERE task.task_action_header_id = {task_action_id} AND task.status!=70 AND task.status!=50 AND task.deadline < now() AND task.task_id NOT IN (SELECT notCountables.task_id FROM notCountables)
										GROUP BY task.task_action_header_id,task.task_id,task.title,task.deadline,p.person_id,p.first_name,p.last_name,p.employee_code
										ORDER BY task.task_id desc;";

            var TaskDelayedList = QueryContext<FPActionDetailsObject>(sql).ToList();
            if (TaskDelayedList != null)
            {
                TaskDelayedList.ForEach(
                   x =>
                   {
                       x.profile_picture = AssigneeThumbnailURL(x.image_thumbnail);
                       // The tree attaches these rows to tasks by task_id, so a task with two
                       // assignees shows two overdue entries.
                       x.time_delay = GetTimeDelay(x.due_date);
                   });
            }
            return TaskDelayedList;
        }

        /// <summary>
        /// Returns up to 10 rows from the tasks_cannot_be_done function for requestingPerson,
        /// filtered to this action and optionally to one store. create_date is exposed again as
        /// comment_create_date to fill that DTO property. In PostgreSQL, ORDER BY is_read puts
        /// false before true, so unread rows come first, each group ordered newest comment_id
        /// first.
        /// </summary>
        public List<FPActionDetailsObject> TaskActionDetailsRepositoryNotDoableTasks(int requestingPerson, int task_action_id, int store_id = 0, bool IsFront = false)
        {
            var sql = string.Empty;

            sql = $@"SELECT *,create_date comment_create_date
			FROM tasks_cannot_be_done({requestingPerson})
			WHERE task_action_id = {task_action_id}
			[storeHolder]
			ORDER BY is_read ,comment_id DESC
			LIMIT 10;";

            if (store_id > 0)
            {
                // A store_id of 0 or below removes the placeholder instead, so every store of the
                // action is returned.
                sql = sql.Replace("[storeHolder]", " AND store_id =" + store_id + "");
            }
            else
            {
                sql = sql.Replace("[storeHolder]", "");
            }

            var TaskNotDoableList = QueryContext<FPActionDetailsObject>(sql).ToList();
            if (TaskNotDoableList != null && TaskNotDoableList.Count > 0)
            {
                TaskNotDoableList.ForEach(
                   x =>
                   {
                       x.profile_picture = AssigneeThumbnailURL(x.image_thumbnail, IsFront);
                   });
            }
            return TaskNotDoableList;
        }

        /// <summary>
        /// The area variant with the same unread-first ordering and 10-row cap. storeIDs must not
        /// be empty, because an empty list renders 'in ()'.
        /// </summary>
        public List<FPActionDetailsObject> TaskActionDetailsRepositoryAreaNotDoableTasks(int requestingPerson, int task_action_id, List<int> storeIDs, bool IsFront = false)
        {
            var sql = string.Empty;

            sql = $@"SELECT *,create_date comment_create_date
			FROM tasks_cannot_be_done({requestingPerson})
			WHERE task_action_id = {task_action_id}
			AND store_id in ({String.Join(",", storeIDs)})
			ORDER BY is_read ,comment_id DESC
			LIMIT 10;";

            var TaskNotDoableList = QueryContext<FPActionDetailsObject>(sql).ToList();
            if (TaskNotDoableList != null && TaskNotDoableList.Count > 0)
            {
                TaskNotDoableList.ForEach(
                   x =>
                   {
                       x.profile_picture = AssigneeThumbnailURL(x.image_thumbnail, IsFront);
                   });
            }
            return TaskNotDoableList;
        }

        /// <summary>
        /// The not-doable list used by LoadAreasStoresTasks for tab 2. For each status 55 task of
        /// the action, row_number ordered by create_date descending keeps only the newest type 10
        /// comment. It returns that comment's author, role and read state for requestingPerson. The
        /// extra rows from the assignee and role joins are cut by the same rownum=1 filter. Unlike
        /// the other loaders, this one leaves profile_picture unset.
        /// </summary>
        public List<FPActionDetailsObject> GetTaskActionDetailsRepositoryNotDoableTasksByTaskActionID(int requestingPerson, int task_action_id, string whereForCommentsAndNotDoable)
        {
            // The filter is rewritten because this query already has WHERE rownum=1.
            // String.Replace is case-sensitive and replaces every occurrence, so 'where status =
            // 55' becomes 'and status = 55'. The filter must therefore use a lowercase where. An
            // empty filter adds nothing.
            var sql = $@"SELECT * FROM
                                        (
                                        SELECT
                                        company_task.task_id,
                                                    company_task.title AS task_title,
                                                    person.person_id,
                                                    person.employee_code,
                                                    person.first_name,
                                                    person.last_name,
                                                    company_role.description AS role_descr,
                                                    company_task_comment.comment,
                                                    company_task.deadline AS due_date,
                                                    task_action_header.task_action_id,
                                                    company_task.store_id,
                                                    company_task.status,
                                                    company_task_comment.record_id AS comment_id,
                                                    company_task_comment.create_date AS comment_create_date,
                                                    row_number() OVER (PARTITION BY company_task.task_id ORDER BY company_task_comment.create_date DESC) AS rownum,
                                        	    case when ( select count(*) from company_task_comment_user_read where company_task_comment_user_read.comment_id = company_task_comment.record_id AND company_task_comment_user_read.person_id={requestingPerson} ) > 0 THEN true ELSE false END as is_read
                                                   FROM task_action_header
                                              JOIN company_task ON task_action_header.task_action_id = company_task.task_action_header_id
                                           LEFT JOIN company_task_assignee ON company_task_assignee.task_id = company_task.task_id
                                           JOIN company_task_comment ON company_task_comment.task_id = company_task.task_id
                                           JOIN person ON person.person_id = company_task_comment.person_id
                                           JOIN person_company_role ON person_company_role.person_id = person.person_id
                                           LEFT JOIN company_role ON company_role.role_id = person_company_role.role_id
                                          WHERE company_task_comment.type_id = 10 AND company_task.status = 55 AND task_action_header.task_action_id = {task_action_id}
                                        ) A
            WHERE rownum=1
            {whereForCommentsAndNotDoable.Replace("where", "and")}
			ORDER BY comment_id ASC;";

            return QueryContext<FPActionDetailsObject>(sql).ToList();
        }

        /// <summary>
        /// A paged version of TaskActionDetailsRepositoryNotDoableTasks with caller-supplied limit
        /// and offset, and without the comment_create_date alias. It keeps the same unread-first
        /// ordering, so offset 10 with limit 10 returns rows 11 to 20 of that order.
        /// </summary>
        public List<FPActionDetailsObject> TaskActionDetailsRepositoryNotDoableTasksLazy(int requestingPerson, int task_action_id, int storeID = 0, int offset = 0, int limit = 10, bool IsFront = false)
        {
            var sql = $@"SELECT *
											FROM tasks_cannot_be_done({requestingPerson})
											WHERE task_action_id = {task_action_id}
                                            [storeHolder]
											ORDER BY is_read ,comment_id DESC
											LIMIT {limit} OFFSET {offset};";

            if (storeID > 0)
            {
                sql = sql.Replace("[storeHolder]", " AND store_id =" + storeID + "");
            }
            else
            {
                sql = sql.Replace("[storeHolder]", "");
            }

            var TaskNotDoableList = QueryContext<FPActionDetailsObject>(sql).ToList();
            if (TaskNotDoableList != null && TaskNotDoableList.Count > 0)
            {
                TaskNotDoableList.ForEach(
                   x =>
                   {
                       x.profile_picture = AssigneeThumbnailURL(x.image_thumbnail, IsFront);
                   });
            }
            return TaskNotDoableList;
        }

        /// <summary>
        /// Paged comments from tasks_action_overview_comments, with storeID passed straight to the
        /// function. Rows are ordered unread first, then newest comment_id, so offset 20 with limit
        /// 10 returns rows 21 to 30.
        /// </summary>
        public List<FPActionDetailsObject> TaskActionDetailsRepositoryCommentsLazy(int task_action_id, int requestingPerson, int storeID = 0, int offset = 0, int limit = 10, bool IsFront = false)
        {
            var sql = $@"SELECT *
											FROM tasks_action_overview_comments({task_action_id},{storeID},{requestingPerson})
											ORDER BY is_read ,comment_id DESC
											LIMIT {limit} OFFSET {offset};";
            var TaskCommentsList = QueryContext<FPActionDetailsObject>(sql).ToList();
            if (TaskCommentsList != null && TaskCommentsList.Count > 0)
            {
                TaskCommentsList.ForEach(
                   x =>
                   {
                       x.profile_picture = AssigneeThumbnailURL(x.image_thumbnail, IsFront);
                   });
            }
            return TaskCommentsList;
        }

        /// <summary>
        /// Counts the action's tasks four ways: status 55, status 70, deadline at or before now
        /// with status not 70, and in total. The outer SELECT DISTINCT over company_task repeats
        /// the same tuple of counts once per company_task row and collapses them to one. The list
        /// therefore has one element, or none when company_task is empty. Unlike the header
        /// overview, parent tasks are counted here.
        /// </summary>
        public List<CompanyTasksStatistics> GetStats(int task_action_header_id)
        {
            var CompanyTasksStatisticsList = new List<CompanyTasksStatistics>();
            var sql = $@"SELECT distinct
                            ( select count(*) from company_task where task_action_header_id = {task_action_header_id} AND status = 55 ) as notdoable_tasks,
                            ( select count(*) from company_task where task_action_header_id = {task_action_header_id} AND status = 70 ) as done_tasks,
                            ( select count(*) from company_task where task_action_header_id = {task_action_header_id} AND deadline <= now() AND status != 70 ) as overdue_tasks,
                            ( select count(*) from company_task where task_action_header_id = {task_action_header_id}) as sum_tasks
                            FROM company_task";
            return QueryContext<CompanyTasksStatistics>(sql).ToList();

        }

        /// <summary>
        /// The same four counts restricted to one store. store_id 0 is not special here and matches
        /// only tasks whose store_id is 0.
        /// </summary>
        public List<CompanyTasksStatistics> GetStoreStats(int task_action_header_id, int store_id)
        {
            var CompanyTasksStatisticsList = new List<CompanyTasksStatistics>();
            var sql = $@"SELECT distinct
                            ( select count(*) from company_task where task_action_header_id = {task_action_header_id} AND status = 55 AND store_id = {store_id}) as notdoable_tasks,
                            ( select count(*) from company_task where task_action_header_id = {task_action_header_id} AND status = 70 AND store_id = {store_id}) as done_tasks,
                            ( select count(*) from company_task where task_action_header_id = {task_action_header_id} AND deadline <= now() AND status != 70 AND store_id = {store_id}) as overdue_tasks,
                            ( select count(*) from company_task where task_action_header_id = {task_action_header_id} AND store_id = {store_id}) as sum_tasks
                            FROM company_task
                            ";
            return QueryContext<CompanyTasksStatistics>(sql).ToList();

        }

        /// <summary>
        /// Returns three header totals without loading the task tree. The unread not-doable count
        /// counts every type 10 comment on status 55 tasks, including deleted ones and several per
        /// task. total_unread_not_do_able in LoadTaskActionOverview counts only each task's latest
        /// undeleted comment. This overdue count keeps parent tasks and statuses up to 30 and
        /// status 80, which the header overview leaves out. Selecting FROM task_action_header gives
        /// one row when the action exists; otherwise FirstOrDefault returns null.
        /// </summary>
        public TaskActionTaskOverviewDetail GetTaskActionTaskTotalCounts(int task_action_id, int requestingPerson)
        {
            var sql = $@"SELECT
                                            ( select count(*) from company_task where task_action_header_id = {task_action_id} AND status=55 ) as total_not_doable_count,
                                            ( SELECT COUNT(*) FROM ( SELECT task_comment.record_id
                                                                     FROM company_task_comment task_comment
                                                                     LEFT JOIN company_task ON company_task.task_id = task_comment.task_id
                                            			                   LEFT JOIN task_action_header ACTION ON ACTION .task_action_id = company_task.task_action_header_id
                                                                     WHERE ACTION.task_action_id = {task_action_id} AND task_comment.type_id = 10 AND company_task.status = 55
                                                                     EXCEPT ( SELECT	user_read.comment_id
                                                                     FROM company_task_comment_user_read user_read
                                                                     LEFT JOIN company_task_comment ON user_read.comment_id = company_task_comment.record_id WHERE user_read.person_id = {requestingPerson} AND company_task_comment.record_id = user_read.comment_id )
                                                                     ) as total_read_not_do_able
                                            )as total_unread_not_do_able,
                                            ( select count(*) from company_task where task_action_header_id = {task_action_id} AND deadline < now() AND status != 70 AND status != 50 ) as total_overdue_count
                                            FROM
                                            task_action_header
                                            WHERE task_action_header.task_action_id = {task_action_id};";

            return QueryContext<TaskActionTaskOverviewDetail>(sql).FirstOrDefault();
        }

        /// <summary>
        /// Turns raw thumbnail bytes into a string usable as an image source. Null gives the
        /// placeholder path, the same for either IsFront value. Otherwise the bytes are
        /// Base64-encoded into a data URI labelled image/png, whatever their real format. For
        /// example, bytes 0x01 0x02 0x03 encode to 'AQID', giving 'data:image/png;base64,AQID'.
        /// </summary>
        private string AssigneeThumbnailURL(byte[] imageBytes, bool IsFront = false)
        {
            if (imageBytes == null)
            {
                if (!IsFront)
                {
                    return "/Images/empty_avatar_icon.jpg";
                }
                else
                {
                    return "/Images/empty_avatar_icon.jpg";
                }
            }
            var base64ImageRepresentation = Convert.ToBase64String(imageBytes);
            return "data:image/png;base64," + base64ImageRepresentation;
        }

        /// <summary>
        /// Formats how far now lies past due_date, using the days, hours and minutes components of
        /// the TimeSpan. For example, 1 day 5 hours 30 minutes 40 seconds gives '1d 5h 30m', with
        /// the seconds dropped. A due_date in the future gives negative parts such as '0d -2h -5m'.
        /// </summary>
        private string GetTimeDelay(DateTime due_date)
        {
            var delay = DateTime.UtcNow - due_date;
            return $"{delay.Days}d {delay.Hours}h {delay.Minutes}m";
        }

        /// <summary>
        /// Returns the average completion_number per store for the given stores, rounded to a whole
        /// number and sorted highest first. Tasks at 100, 50 and 0 give 150/3 = 50; tasks at 100, 0
        /// and 0 give 33.33, rounded to 33. The ::decimal cast stops PostgreSQL from truncating
        /// with integer division. storeIDs must not be empty, because an empty list renders 'in
        /// ()'.
        /// </summary>
        public List<FPActionDetailsStoreCompletion> GetFPActionDetailsStoresCompletion(int taskActionID, List<int> storeIDs)
        {
            String query = $@"	SELECT ct.store_id,
											cs.description store_description,
											ROUND((SUM(ct.completion_number)::decimal/COUNT(ct.task_id))) completion_pct
											FROM company_task ct
											JOIN company_stores cs ON ct.store_id = cs.store_id
											WHERE task_action_header_id={taskActionID} AND cs.store_id in ({String.Join(",", storeIDs)})
											GROUP BY ct.store_id,cs.description
											ORDER BY completion_pct DESC;";
            return base.QueryContext<FPActionDetailsStoreCompletion>(query).ToList();
        }

        /// <summary>
        /// Returns the target nodes selected for an action, grouped by store_description. Each key
        /// lists the eligible_mytasks_targets rows, plus assignment_type, whose person and store
        /// appear in task_action_target_node for this action and company.
        /// </summary>
        public Dictionary<string, List<TaskActionAssignmentSelectedDTO>> GetTaskActionAssignment(int taskActionID, int companyID)
        {
            Dictionary<string, List<TaskActionAssignmentSelectedDTO>> result = new Dictionary<string, List<TaskActionAssignmentSelectedDTO>>();
            List<TaskActionAssignmentSelectedDTO> targetNodeSelected = null;
            List<string> areasDescriptionList = new List<string>();
            string query = $@"SELECT 
                                           	b.*,
                                           a.assignment_type
                                           FROM task_action_target_node a
                                           JOIN eligible_mytasks_targets b ON b.person_id = a.person_id AND a.store_id = b.store_id
                                           WHERE a.task_action_id={taskActionID} AND b.company_id={companyID} ORDER BY b.store_description ASC;";

            targetNodeSelected = base.QueryContext<TaskActionAssignmentSelectedDTO>(query).ToList();

            // The distinct store descriptions become the dictionary keys. Dictionary.Add throws on
            // a null key, so every matched row needs a store_description.
            areasDescriptionList.AddRange(targetNodeSelected.Select(x => x.store_description).Distinct());

            areasDescriptionList.ForEach(
                x =>
                {
                    // The new List holds the matching row objects, so each key gets its own list
                    // while the DTOs themselves are shared with targetNodeSelected.
                    result.Add(x, new List<TaskActionAssignmentSelectedDTO>(from y in targetNodeSelected where y.store_description == x select y));
                });


            return result;
        }
    }
}
