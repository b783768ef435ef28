/*
 * Builds team-task lists for display by loading flattened rows from grouped_team_tasks and
 * collapsing them into one entry per task/action pair, each carrying per-assignee-role statistics.
 * GetAllGroupedTeamTasksByStatus and GetFrontEndCreatedAggregatedTask each query rows with Dapper
 * and collect the distinct (task_action_task_id, task_action_id) pairs. They pass both to
 * GroupTeamTasksBasedOnAssigneeRoles, then fill in creator names or person images through
 * PersonManager, depending on whether each entry ended up grouped. The grouping step modifies and
 * returns row objects taken from its input list, so the fields it sets (is_task_grouped,
 * front_end_created, roles_description, AssigneeRoleStatistics) decide what the later enrichment
 * loop does. The status list passed in decides both which row represents a pair and which rows
 * count as completed for each role.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SynoTo.Data.Dapper;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs.Tasks;
using Task = SELMELIN.POCOs.Tasks.Task;
using Dapper;
using System;

namespace SELMELIN.Data.Repositories
{
    public partial class TaskRepository : BTInfra.Data.Dapper.DapperRepository<Task>, ITaskRepository
    {

        /// <summary>
        /// Turns flattened rows into one representative row per (task_action_task_id,
        /// task_action_id) pair, where Item1 is the task id and Item2 the action id. An Item2 of 0
        /// takes a separate path that also looks at rows linked through base_task_template_id.
        /// statuses lists the status values that select the representative and that count as
        /// completed; rows with other statuses still count toward role totals.
        /// </summary>
        public List<TeamTaskGroupedDTO> GroupTeamTasksBasedOnAssigneeRoles(List<TeamTaskGroupedDTO> teamTasks,
            List<int> statuses, List<Tuple<int, int>> taskActionIDs)
        {
            // Entries are appended in taskActionIDs order. Nothing is added for a pair without a
            // representative, for an Item2 == 0 pair whose type is neither Direct nor DropBox, or
            // for a Direct one with a non-zero base_task_template_id.
            var returningList = new List<TeamTaskGroupedDTO>();
            TeamTaskGroupedDTO groupedTask = null;
            foreach (var taskActionRelation in taskActionIDs)
            {
                if (taskActionRelation.Item2 == 0)
                {
                    // && binds tighter than ||, so this takes the first row of the task that
                    // either has a listed status or has base_task_template_id 0, whichever comes
                    // first in teamTasks order.
                    groupedTask = teamTasks.Where(x =>
                        x.task_action_task_id == taskActionRelation.Item1 &&
                        statuses.Any(y => y == x.status) ||
                        (x.task_action_task_id == taskActionRelation.Item1 && x.base_task_template_id == 0)).FirstOrDefault();

                    // No representative row means nothing is emitted for this pair.
                    if (groupedTask == null)
                        continue;

                    if (groupedTask.assignment_type == (int)POCOs.Enums.TaskAssignmentType.Direct)
                    {
                        // Only template-free Direct tasks are emitted here; a Direct
                        // representative with a non-zero base_task_template_id adds nothing.
                        if (groupedTask.base_task_template_id == 0)
                        {
                            // Collects the rows whose base_task_template_id equals this task id,
                            // plus the task's own rows that have no action id, so role counts span
                            // both sets.
                            var assigneeRoles = teamTasks.Where(y => y.base_task_template_id == taskActionRelation.Item1
                            || y.task_action_task_id == taskActionRelation.Item1 && y.task_action_id == 0
                            )
                                .Select(x =>
                                new TaskAssigneeRole
                                {
                                    task_id = x.task_action_task_id,
                                    task_action_id = x.task_action_id,
                                    status = x.status,
                                    role_id = x.task_assignee_role_id,
                                    role_description = x.task_assignee_role_description
                                }).ToList();

                            groupedTask.AssigneeRoleStatistics = new List<TaskAssigneeRoleStatistics>();
                            // Maps each role_id to the statuses of its rows. For example, rows
                            // (role 5, status 2), (role 5, status 3) and (role 0, status 2) become
                            // {5: [2, 3], 0: [2]}.
                            var assigneeRolesDict = assigneeRoles.GroupBy(x => x.role_id).ToDictionary(g => g.Key, g => g.Select(y => y.status).ToList());
                            foreach (var pair in assigneeRolesDict)
                            {
                                // Role id 0 produces no statistics entry. Worked example with
                                // statuses [3] and role 5 mapped to [2, 3]: the role total is 2
                                // and its completed count is 1.
                                if (pair.Key != 0)
                                {
                                    // number of tasks for each task assignee role
                                    int number_role_tasks = pair.Value.Count;

                                    // number of completed tasks for each task assignee role
                                    int number_role_completed_tasks = pair.Value.Count(x => statuses.Any(y => y == x));

                                    // First assigned role for certain action per task 
                                    var firstAssignedRole = assigneeRoles.Where(x => x.role_id == pair.Key).First<TaskAssigneeRole>();

                                    if (groupedTask.AssigneeRoleStatistics == null)
                                    {
                                        groupedTask.AssigneeRoleStatistics = new List<TaskAssigneeRoleStatistics>();
                                        groupedTask.AssigneeRoleStatistics.Add(new TaskAssigneeRoleStatistics
                                        {
                                            task_id = taskActionRelation.Item1,
                                            role_id = pair.Key,
                                            role_total_tasks = number_role_tasks,
                                            role_completed_tasks = number_role_completed_tasks,
                                            task_assignee_role = firstAssignedRole.role_description
                                        });
                                    }
                                    else
                                    {
                                        groupedTask.AssigneeRoleStatistics.Add(new TaskAssigneeRoleStatistics
                                        {
                                            task_id = taskActionRelation.Item1,
                                            role_id = pair.Key,
                                            role_total_tasks = number_role_tasks,
                                            role_completed_tasks = number_role_completed_tasks,
                                            task_assignee_role = firstAssignedRole.role_description
                                        });
                                    }
                                }
                            }
                            // An entry is grouped when it has two or more roles, or a single role
                            // with more than one row. A single role with a single row, or no roles
                            // at all, leaves it ungrouped; for example, one role with total 2
                            // gives true and one role with total 1 gives false.
                            if (groupedTask.AssigneeRoleStatistics.Count > 1)
                                groupedTask.is_task_grouped = true;
                            else if (groupedTask.AssigneeRoleStatistics.Count == 1)
                            {
                                if (groupedTask.AssigneeRoleStatistics[0].role_total_tasks == 1)
                                    groupedTask.is_task_grouped = false;
                                else
                                    groupedTask.is_task_grouped = true;
                            }
                            else
                                groupedTask.is_task_grouped = false;

                            // The image is cleared for every entry emitted on this path, whether
                            // grouped or not.
                            groupedTask.image = string.Empty;
                            returningList.Add(groupedTask);
                        }
                    }
                    else if (groupedTask.assignment_type == (int)POCOs.Enums.TaskAssignmentType.DropBox)
                    {
                        // For DropBox, the listed roles are the distinct (role_id, description)
                        // pairs on this task's rows with the same action id (0 here). Distinct
                        // works because Tuple compares by value.
                        var distinctRoleFullInfo = teamTasks.Where(y => y.task_action_id == taskActionRelation.Item2 && y.task_action_task_id == taskActionRelation.Item1)
                            .Select(x => new Tuple<int, string>(x.task_assignee_role_id, x.task_assignee_role_description)).Distinct().ToList();

                        // Descriptions are joined in first-seen order, e.g. "Cashier, Manager".
                        // Two different role ids that share a description both appear.
                        var concatenatedRoleDescription = string.Join(", ", distinctRoleFullInfo.Select(x => x.Item2).ToArray());

                        groupedTask.roles_description = concatenatedRoleDescription;

                        groupedTask.AssigneeRoleStatistics = new List<TaskAssigneeRoleStatistics>();
                        // DropBox entries are never grouped and carry an empty statistics list
                        // rather than null.
                        groupedTask.is_task_grouped = false;
                        returningList.Add(groupedTask);
                    }
                }
                else
                {
                    // With a real action id, the representative must match both ids and have a
                    // listed status. There is no fallback, so a pair whose rows all have other
                    // statuses is skipped.
                    groupedTask = teamTasks.Where(x => x.task_action_id == taskActionRelation.Item2 && x.task_action_task_id == taskActionRelation.Item1 && statuses.Any(y => y == x.status)).FirstOrDefault();

                    if (groupedTask == null)
                        continue;

                    // DropBox handling is the same as on the Item2 == 0 path: joined role
                    // descriptions, no statistics, never grouped.
                    if (groupedTask.assignment_type == (int)POCOs.Enums.TaskAssignmentType.DropBox)
                    {
                        var distinctRoleFullInfo = teamTasks.Where(y => y.task_action_id == taskActionRelation.Item2 && y.task_action_task_id == taskActionRelation.Item1)
                            .Select(x => new Tuple<int, string>(x.task_assignee_role_id, x.task_assignee_role_description)).Distinct().ToList();

                        var concatenatedRoleDescription = string.Join(", ", distinctRoleFullInfo.Select(x => x.Item2).ToArray());

                        groupedTask.roles_description = concatenatedRoleDescription;
                        groupedTask.is_task_grouped = false;
                        groupedTask.AssigneeRoleStatistics = new List<TaskAssigneeRoleStatistics>();
                        returningList.Add(groupedTask);
                    }
                    else
                    {
                        // Any non-DropBox assignment type, not only Direct, gets role statistics
                        // here. They are built only from rows of this exact task/action pair.
                        var assigneeRoles = teamTasks.Where(y => y.task_action_task_id == taskActionRelation.Item1
                            && y.task_action_id == taskActionRelation.Item2)
                                .Select(x =>
                                new TaskAssigneeRole
                                {
                                    task_id = x.task_action_task_id,
                                    task_action_id = x.task_action_id,
                                    status = x.status,
                                    role_id = x.task_assignee_role_id,
                                    role_description = x.task_assignee_role_description
                                }).ToList();

                        var assigneeRolesDict = assigneeRoles.GroupBy(x => x.role_id).ToDictionary(g => g.Key, g => g.Select(y => y.status).ToList());

                        // Statistics already on the row are kept and appended to, whereas the
                        // Item2 == 0 path replaces them with a new list.
                        if (groupedTask.AssigneeRoleStatistics == null)
                            groupedTask.AssigneeRoleStatistics = new List<TaskAssigneeRoleStatistics>();

                        foreach (var pair in assigneeRolesDict)
                        {
                            // Per-role counting works as on the template path; the role's
                            // description comes from its first row in teamTasks order.
                            if (pair.Key != 0)
                            {
                                // number of tasks for each task assignee role
                                int number_role_tasks = pair.Value.Count;

                                // number of completed tasks for each task assignee role
                                int number_role_completed_tasks = pair.Value.Count(x => statuses.Any(y => y == x));

                                // First assigned role for certain action per task 
                                var firstAssignedRole = assigneeRoles.Where(x => x.role_id == pair.Key && x.task_id == taskActionRelation.Item1).First<TaskAssigneeRole>();

                                if (groupedTask.AssigneeRoleStatistics == null)
                                {
                                    groupedTask.AssigneeRoleStatistics = new List<TaskAssigneeRoleStatistics>();
                                    groupedTask.AssigneeRoleStatistics.Add(new TaskAssigneeRoleStatistics
                                    {
                                        task_id = taskActionRelation.Item1,
                                        role_id = pair.Key,
                                        role_total_tasks = number_role_tasks,
                                        role_completed_tasks = number_role_completed_tasks,
                                        task_assignee_role = firstAssignedRole.role_description
                                    });
                                }
                                else
                                {
                                    groupedTask.AssigneeRoleStatistics.Add(new TaskAssigneeRoleStatistics
                                    {
                                        task_id = taskActionRelation.Item1,
                                        role_id = pair.Key,
                                        role_total_tasks = number_role_tasks,
                                        role_completed_tasks = number_role_completed_tasks,
                                        task_assignee_role = firstAssignedRole.role_description
                                    });
                                }
                            }
                        }
                        // The grouping rule is the same as above: more than one role, or one role
                        // with several rows.
                        if (groupedTask.AssigneeRoleStatistics.Count > 1)
                            groupedTask.is_task_grouped = true;
                        else if (groupedTask.AssigneeRoleStatistics.Count == 1)
                        {
                            if (groupedTask.AssigneeRoleStatistics[0].role_total_tasks == 1)
                                groupedTask.is_task_grouped = false;
                            else
                                groupedTask.is_task_grouped = true;
                        }
                        else
                            groupedTask.is_task_grouped = false;

                        returningList.Add(groupedTask);
                    }
                }
            }

            // Drops entries whose representative status is not listed unless they are grouped.
            // This affects template-free rows chosen by the base_task_template_id fallback, which
            // may carry any status.
            returningList = returningList.Where(y => statuses.Any(g => g == y.status) ||
                     y.is_task_grouped
                     ).ToList();

            returningList.ForEach(x =>
            {
                // front_end_created is set only for grouped entries, to true when the entry has no
                // action id; ungrouped entries keep their loaded value.
                if (x.is_task_grouped)
                    x.front_end_created = x.task_action_id == 0;
            });

            // The returned entries are the same objects as in teamTasks, now modified.
            return returningList;
        }

        /// <summary>
        /// Returns one page of grouped team tasks for a company and a set of stores, filtered by up
        /// to three status values. A paged inner query selects distinct task ids, and the outer
        /// query loads every row of those tasks; grouping and person enrichment then run over them.
        /// where is appended as given to both the inner and outer conditions, and orderBy names the
        /// sort column in both.
        /// </summary>
        public List<TeamTaskGroupedDTO> GetAllGroupedTeamTasksByStatus(int person_id, int company_id, int status, int statusSecond, int currentFolder, string orderBy, string direction, List<int> storeIDs, string personsWhereStatement = "", int statusThird = 0, string where = "", int limit = 0, int offset = 0, bool AssignedByMe = false)
        {
            // orderBy goes straight into the SQL as a column name. Null, or anything not shaped
            // like an identifier (a letter or underscore followed by letters, digits or
            // underscores), is rejected with ArgumentException.
            if (orderBy == null || !Regex.IsMatch(orderBy, "^[A-Za-z_][A-Za-z0-9_]*$"))
                throw new ArgumentException("Invalid sort column.", "orderBy");
            // direction becomes exactly "DESC" for any casing of desc, with or without surrounding
            // whitespace, and "ASC" for everything else, including null.
            direction = string.Equals((direction ?? string.Empty).Trim(), "DESC", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";

            string statusConditions = string.Empty;

            // A single PersonManager over the same db serves every creator-name and image lookup
            // in the loop below.
            PersonManager personManager = new PersonManager(db);

            // Zero marks an unused status argument, so statuses keeps only the non-zero ones in
            // argument order. For example, (20, 0, 30) gives [20, 30] and the SQL list "20,30".
            List<int> statuses = new List<int>();

            if (status != 0)
                statuses.Add(status);
            if (statusSecond != 0)
                statuses.Add(statusSecond);
            if (statusThird != 0)
                statuses.Add(statusThird);

            var statusesStr = string.Join(",", statuses.Select(n => n.ToString()).ToArray());

            // storeIDs become a comma-separated list for IN, e.g. [4, 7] gives "4,7".
            var storeIDsConcatenated = string.Join<int>(",", storeIDs);

            // A status of 60 in any of the three arguments, or AssignedByMe, selects the inner
            // query without the parent_task_id = 0 condition. Otherwise only rows with
            // parent_task_id 0 decide which tasks make the page.
            if ((status == 60 || statusSecond == 60 || statusThird == 60) || AssignedByMe)
            {
                // DISTINCT ON is PostgreSQL syntax. Rows with no action but a template id are
                // reported under their base_task_template_id, so they share a page slot with that
                // task id. Only rows visible before the current local time, written in the
                // sortable "s" format, and with a listed status pick the page. LIMIT is ALL when
                // limit <= 0. OFFSET is offset * 20 regardless of limit, so offset 3 skips 60
                // rows.
                statusConditions = string.Format(@"SELECT DISTINCT ON (A.task_action_task_id,A.{0}) * FROM(
                                                        SELECT 
						                                    CASE 
						                                    	WHEN grouped_team_tasks.task_action_id = 0 AND grouped_team_tasks.base_task_template_id <> 0 THEN grouped_team_tasks.base_task_template_id
						                                    	ELSE grouped_team_tasks.task_action_task_id 
						                                    END AS task_action_task_id,                                                 	        
                                                            grouped_team_tasks.{0}
                                                        FROM
                                                          grouped_team_tasks LEFT JOIN company_task_assigee_manager ON company_task_assigee_manager.task_id = grouped_team_tasks.task_id
                                                        WHERE
                                                         (  grouped_team_tasks.visible_from < '{1}'
                                                            AND grouped_team_tasks.store_id in ( {2} )
                                                            AND grouped_team_tasks.company_id = {3}
                                                            AND grouped_team_tasks.status IN ({4})
		                                                 	  AND (
		                                                 	  	    CASE 
		                                                 	  	    	WHEN grouped_team_tasks.task_action_id <> 0 THEN TRUE
         	  	    	                                                WHEN grouped_team_tasks.task_action_id = 0 AND grouped_team_tasks.base_task_template_id = 0 THEN TRUE
						                                                WHEN grouped_team_tasks.task_action_id = 0 AND grouped_team_tasks.base_task_template_id <> 0 THEN TRUE
         	  	    	                                                ELSE FALSE
		                                                 	  	    END
		                                                 	      )
                                                           )
                                                           {5}
                                                     ) A
                                                     ORDER BY
                                                         A.{6} {7}
	                                                LIMIT {8} OFFSET {9}",
            orderBy, DateTime.Now.ToString("s"),
            storeIDsConcatenated, company_id, statusesStr, where, orderBy, direction, limit <= 0 ? "ALL" : limit.ToString(), offset * 20);
            }

            else
            {
                // Same as the branch above plus the parent_task_id = 0 condition; its selected
                // column reaches the same orderBy value through placeholder {6}.
                statusConditions = string.Format(@"SELECT DISTINCT ON (A.task_action_task_id,A.{0}) * FROM(
                                                        SELECT
						                                    CASE 
						                                    	WHEN grouped_team_tasks.task_action_id = 0 AND grouped_team_tasks.base_task_template_id <> 0 THEN grouped_team_tasks.base_task_template_id
						                                    	ELSE grouped_team_tasks.task_action_task_id 
						                                    END AS task_action_task_id,   
                                                 	        grouped_team_tasks.{6}
                                                        FROM
                                                          grouped_team_tasks LEFT JOIN company_task_assigee_manager ON company_task_assigee_manager.task_id = grouped_team_tasks.task_id
                                                        WHERE
                                                         (  grouped_team_tasks.parent_task_id = 0
                                                            AND grouped_team_tasks.visible_from < '{1}'
                                                            AND grouped_team_tasks.store_id in ( {2} )
                                                            AND grouped_team_tasks.company_id = {3}
                                                            AND grouped_team_tasks.status IN ({4})
		                                                 	  AND (
		                                                 	  	    CASE 
		                                                 	  	    	WHEN grouped_team_tasks.task_action_id <> 0 THEN TRUE
         	  	    	                                                WHEN grouped_team_tasks.task_action_id = 0 AND grouped_team_tasks.base_task_template_id = 0 THEN TRUE
						                                                WHEN grouped_team_tasks.task_action_id = 0 AND grouped_team_tasks.base_task_template_id <> 0 THEN TRUE
         	  	    	                                                ELSE FALSE
		                                                 	  	    END
		                                                 	      )
                                                           )
                                                           {5}
                                                    ) A
                                                     ORDER BY
                                                         A.{6} {7}
	                                                LIMIT {8} OFFSET {9}",
            orderBy, DateTime.Now.ToString("s"),
            storeIDsConcatenated, company_id, statusesStr, where, orderBy, direction, limit <= 0 ? "ALL" : limit.ToString(), offset * 20);
            }

            // Reloads every row of the page's task ids, mapping template-based rows through
            // base_task_template_id in the same way. It keeps any status except 50, so the
            // grouping can count rows outside the requested statuses. Paging is not applied again
            // here, so a single task can contribute many rows.
            var newQuery = string.Format(@"WITH unique_task_ids AS ( {0} )
                                                SELECT * FROM grouped_team_tasks LEFT JOIN company_task_assigee_manager ON company_task_assigee_manager.task_id = grouped_team_tasks.task_id
                                                WHERE ( 
                                                CASE
			                                         WHEN grouped_team_tasks.task_action_id = 0 AND grouped_team_tasks.base_task_template_id <> 0 THEN grouped_team_tasks.base_task_template_id IN ( SELECT task_action_task_id FROM unique_task_ids )
			                                         ELSE grouped_team_tasks.task_action_task_id IN ( SELECT task_action_task_id FROM unique_task_ids )
		                                         END
                                                AND grouped_team_tasks.visible_from < '{1}'
                                                AND grouped_team_tasks.store_id in ( {2} )
                                                AND grouped_team_tasks.company_id = {3}
                                                AND grouped_team_tasks.status != {4} )
                                                {5}
                                                ORDER BY
	                                                grouped_team_tasks.{6} {7};",
            statusConditions, DateTime.Now.ToString("s"),
            storeIDsConcatenated, company_id,
            50,
            where, orderBy, direction);

            // Rows arrive in the outer ORDER BY order, which decides which row FirstOrDefault
            // picks as a representative during grouping.
            List<TeamTaskGroupedDTO> filteredTeamTasks = base.context.conn.Query<TeamTaskGroupedDTO>(newQuery).ToList();

            // The distinct pairs rely on Tuple value equality; each pair becomes one candidate
            // entry.
            List<Tuple<int, int>> taskActionIDsTuples = filteredTeamTasks.Select(x => new Tuple<int, int>(x.task_action_task_id, x.task_action_id)).Distinct().ToList();

            filteredTeamTasks = GroupTeamTasksBasedOnAssigneeRoles(filteredTeamTasks, statuses, taskActionIDsTuples);

            // Enrichment follows the flags set by grouping. Grouped entries show no single person,
            // untaken DropBox entries show their creator, and all other entries are replaced by
            // PersonManager's result.
            for (int i = 0; i < filteredTeamTasks.Count; i++)
            {
                if (filteredTeamTasks[i].is_task_grouped)
                {
                    filteredTeamTasks[i].image = string.Empty;
                    filteredTeamTasks[i].person_description = string.Empty;

                    // The creator's name is looked up only for grouped entries that have no action
                    // id (front_end_created).
                    if (filteredTeamTasks[i].front_end_created == true)
                        filteredTeamTasks[i].full_name_of_create_user = personManager.GetFullNameOfTaskCreator(filteredTeamTasks[i].create_user);
                }
                else
                {
                    // An untaken DropBox task has no assignee to show, so only the creator's name
                    // is filled in.
                    if (filteredTeamTasks[i].assignment_type == (int)SELMELIN.POCOs.Enums.TaskAssignmentType.DropBox && !filteredTeamTasks[i].dropbox_taken)
                    {
                        filteredTeamTasks[i].full_name_of_create_user = personManager.GetFullNameOfTaskCreator(filteredTeamTasks[i].create_user);
                        filteredTeamTasks[i].person_description = string.Empty;
                        filteredTeamTasks[i].image = string.Empty;
                    }
                    else
                    {
                        // The returned object replaces the list element, so whatever PersonManager
                        // returns is what the caller receives.
                        filteredTeamTasks[i] = personManager.GetPersonImageOfNotGroupedTask(filteredTeamTasks[i]);
                    }
                }
            }
            return filteredTeamTasks;
        }

        /// <summary>
        /// Loads every grouped_team_tasks row for the given task ids and runs the same grouping and
        /// enrichment, with InProgress as the only listed status.
        /// </summary>
        public List<TeamTaskGroupedDTO> GetFrontEndCreatedAggregatedTask(List<int> taskIds)
        {
            PersonManager personManager = new PersonManager(db);
            var statuses = new List<int>();

            // With only InProgress listed, representatives must be InProgress (or template-free
            // when Item2 is 0), and each role's completed count counts its InProgress rows.
            statuses.Add((int)SELMELIN.POCOs.Enums.TaskStatus.InProgress);

            // Task ids are joined into the IN list, e.g. [12, 15] gives "12,15". No status, store
            // or visibility filter applies here, so rows with status 50 are included too.
            var dt = base.context.conn.Query<TeamTaskGroupedDTO>(string.Format(@"SELECT * FROM grouped_team_tasks WHERE task_action_task_id IN ({0});", String.Join<int>(",", taskIds.ToArray<int>()))).ToList();

            // Distinct pairs come from value equality of Tuple, as in the paged query.
            List<Tuple<int, int>> taskActionIDs = dt.Select(x => new Tuple<int, int>(x.task_action_task_id, x.task_action_id)).Distinct().ToList();

            dt = GroupTeamTasksBasedOnAssigneeRoles(dt, statuses, taskActionIDs);

            // Enrichment is the same as in GetAllGroupedTeamTasksByStatus: grouped entries are
            // cleared, untaken DropBox entries get the creator's name, and the rest are replaced
            // by PersonManager's result.
            for (int i = 0; i < dt.Count; i++)
            {
                if (dt[i].is_task_grouped)
                {
                    dt[i].image = string.Empty;
                    dt[i].person_description = string.Empty;

                    if (dt[i].front_end_created == true)
                        dt[i].full_name_of_create_user = personManager.GetFullNameOfTaskCreator(dt[i].create_user);
                }
                else
                {
                    if (dt[i].assignment_type == (int)SELMELIN.POCOs.Enums.TaskAssignmentType.DropBox && !dt[i].dropbox_taken)
                    {
                        dt[i].full_name_of_create_user = personManager.GetFullNameOfTaskCreator(dt[i].create_user);
                        dt[i].person_description = string.Empty;
                        dt[i].image = string.Empty;
                    }
                    else
                    {
                        dt[i] = personManager.GetPersonImageOfNotGroupedTask(dt[i]);
                    }
                }
            }
            // Entries come back in grouping order, which follows the order of the first row of
            // each pair in the query result.
            return dt;
        }

    }
}
