/*
 * Lists a company's tasks across a set of stores that match up to three status values, as one page
 * of rows sorted by a caller-chosen column. The method first checks the sort inputs, then picks
 * one of eight PostgreSQL queries. The choice depends on whether status 60 or AssignedByMe is in
 * play, whether a task_id is given and, for that case, on frontCreated and on whether the stored
 * task has a parent. The rows are mapped to Task with Dapper, then trimmed of child tasks whose
 * parent also came back. The result is finally passed through PersonManager before it is returned.
 */
using BTInfra.Data;
using BTInfra.Data.Dapper;
using Dapper;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELMELIN.Data.Repositories
{
    public partial class TaskRepository : DapperRepository<Task>, ITaskRepository
    {

        /// <summary>
        /// Returns an empty list when storeIDs is empty. A limit of 0 or less means no row cap, and
        /// offset is always applied. personsWhereStatement and where are pasted into the WHERE
        /// clause as raw text, so a non-empty value must be a complete condition that begins with a
        /// connector such as "and". The three status slots are ORed. Because statusThird defaults
        /// to 0, rows whose status is 0 also match unless the caller passes something else.
        /// </summary>
        public List<Task> GetAllTeamTasksByStatus(int person_id, int company_id, int status, int statusSecond, int currentFolder, string orderBy, string direction, List<int> storeIDs, int task_id, string personsWhereStatement = "", int statusThird = 0, string where = "", int limit = 0, int offset = 0, bool frontCreated = false, bool AssignedByMe = false)
        {
            // orderBy is placed unquoted in both DISTINCT ON and ORDER BY, so only a bare
            // identifier or one dotted pair gets through. For example, "company_task.task_id"
            // passes, while "task_id desc" fails on the space and null fails before the match;
            // both throw ArgumentException.
            if (orderBy == null || !Regex.IsMatch(orderBy, @"^[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)?$"))
                throw new System.ArgumentException("Invalid sort column.", "orderBy");
            // The direction is reduced to exactly two keywords: " desc " trims and matches
            // case-insensitively to "DESC", and null, empty or any other text becomes "ASC".
            direction = string.Equals((direction ?? string.Empty).Trim(), "DESC", System.StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";
            string sqlstr = string.Empty;
            List<Task> tasks = new List<Task>();
            // Gives the text for the SQL IN list; for example, store IDs 3 and 7 become "3,7".
            string storeIDsstr = string.Join(",", storeIDs);
            // Leaving early keeps the query from being built with an empty "IN ()", which
            // PostgreSQL rejects as a syntax error.
            if (storeIDs.Count == 0)
                return tasks;
            // In this branch, none of the queries restrict company_task.parent_task_id. Subtasks
            // can therefore come back next to their parents, and the loop after the query decides
            // which of them stay.
            if ((status == 60 || statusSecond == 60 || statusThird == 60) || AssignedByMe)
            {
                // A task_id of 0 means no task or template filter is added, so every matching task
                // in the listed stores is a candidate.
                if (task_id == 0)
                {
                    // The joins to eligible assignees, assignees and person can yield several rows
                    // per task, and DISTINCT ON keeps one row for each (task_id, sort column,
                    // sorting) combination. The person join is an inner join on either assignee
                    // table, so a task with no matching person row drops out. An eligible assignee
                    // only counts while dropbox_taken is false. The sorting column puts status
                    // '40' first (0), then new tasks (1), then the rest (2). A new task with
                    // status '40' gets 0 because the first WHEN wins. Tasks need an unexpired
                    // action header or none at all (header id 0), and visible_from must be earlier
                    // than the current local time in ISO 8601 round-trip text.
                    sqlstr = string.Format(@" SELECT distinct on (company_task.task_id, {0},sorting) 
                                                company_task.task_id,
                                                person.employee_code || ' ' || person.first_name || ' ' || person.last_name as person_description,
                                                company_task.*,
                                                coalesce(company_task_assignee.person_id,0) assignee_person_id,
                                                task_action_header.title as task_action_name,
                                                case WHEN company_task.status = '40' THEN 0 WHEN company_task.is_new = true THEN 1 ELSE 2 end as sorting, 
                                                cs.description as store_description 
                                             FROM company_task 
                                             left join company_task_eligible_assignee on company_task.task_id = company_task_eligible_assignee.task_id and company_task.dropbox_taken = false 
                                             left join company_task_assignee on company_task.task_id = company_task_assignee.task_id 
                                             left join company_task_assigee_manager ON company_task_assigee_manager.task_id = company_task.task_id 
                                             JOIN sys_task_status on sys_task_status.status_id = company_task.status 
                                             JOIN person on person.person_id = company_task_assignee.person_id or person.person_id = company_task_eligible_assignee.person_id 
                                             LEFT JOIN task_action_header on task_action_header.task_action_id = company_task.task_action_header_id 
                                             LEFT JOIN company_department on company_department.id = company_task.department 
                                             LEFT JOIN task_action_category on task_action_category.id = task_action_header.category 
                                             JOIN company_stores cs on cs.store_id = company_task.store_id 
                                             where (task_action_header.finalize_date >=  now() OR company_task.task_action_header_id = 0) and company_task.visible_from < '{1}' {2} and company_task.store_id IN ({3}) and company_task.company_id = {4} 
                                                    and (company_task.status = {5} or company_task.status = {6} or company_task.status = {7} ) {8} 
                                             order by sorting, {9} {10} limit {11} offset {12}", orderBy, System.DateTime.Now.ToString("o"), personsWhereStatement, storeIDsstr, company_id, status, statusSecond, statusThird, where, orderBy, direction, limit <= 0 ? "ALL" : limit.ToString(), offset);
                }
                else
                {
                    // With frontCreated, task_id is read as a task id. Rows match when they are
                    // that task or when their base_task_template_id points at it.
                    if (frontCreated)
                    {
                        // Same select list and joins as the other queries. Unlike the non-front
                        // queries, this one has no finalize_date condition, so tasks under an
                        // expired action header are still listed.
                        sqlstr = string.Format(@" SELECT distinct on (company_task.task_id, {0},sorting) 
                                                    company_task.task_id,
                                                    person.employee_code || ' ' || person.first_name || ' ' || person.last_name as person_description,
                                                    company_task.*,coalesce(company_task_assignee.person_id,0) assignee_person_id,
                                                    task_action_header.title as task_action_name,
                                                    case WHEN company_task.status = '40' THEN 0 WHEN company_task.is_new = true THEN 1 ELSE 2 end as sorting, 
                                                    cs.description as store_description 
                                                 FROM company_task 
                                                 left join company_task_eligible_assignee on company_task.task_id = company_task_eligible_assignee.task_id and company_task.dropbox_taken = false 
                                                 left join company_task_assignee on company_task.task_id = company_task_assignee.task_id 
                                                 left join company_task_assigee_manager ON company_task_assigee_manager.task_id = company_task.task_id 
                                                 JOIN sys_task_status on sys_task_status.status_id = company_task.status 
                                                 JOIN person on person.person_id = company_task_assignee.person_id or person.person_id = company_task_eligible_assignee.person_id 
                                                 LEFT JOIN task_action_header on task_action_header.task_action_id = company_task.task_action_header_id LEFT 
                                                 JOIN company_department on company_department.id = company_task.department 
                                                 LEFT JOIN task_action_category on task_action_category.id = task_action_header.category 
                                                 JOIN company_stores cs on cs.store_id = company_task.store_id where company_task.visible_from < '{1}' {2} and company_task.store_id IN ({3}) and company_task.company_id = {4} and (company_task.base_task_template_id = {5} OR company_task.task_id = {5}) and (company_task.status = {6} or company_task.status = {7} or company_task.status = {8} ) {9} order by sorting, {10} {11} limit {12} offset {13}", orderBy, System.DateTime.Now.ToString("o"), personsWhereStatement, storeIDsstr, company_id, task_id, status, statusSecond, statusThird, where, orderBy, direction, limit <= 0 ? "ALL" : limit.ToString(), offset);
                    }
                    else
                    {
                        // Without frontCreated, task_id is read as a template id, and only rows
                        // whose task_template_id equals it are returned. The finalize_date
                        // condition is kept here.
                        sqlstr = string.Format(@" SELECT distinct on (company_task.task_id, {0},sorting) 
                                                company_task.task_id,
                                                person.employee_code || ' ' || person.first_name || ' ' || person.last_name as person_description,
                                                company_task.*,coalesce(company_task_assignee.person_id,0) assignee_person_id,
                                                task_action_header.title as task_action_name,
                                                case WHEN company_task.status = '40' THEN 0 WHEN company_task.is_new = true THEN 1 ELSE 2 end as sorting,
                                                cs.description as store_description 
                                             FROM company_task 
                                             left join company_task_eligible_assignee on company_task.task_id = company_task_eligible_assignee.task_id and company_task.dropbox_taken = false 
                                             left join company_task_assignee on company_task.task_id = company_task_assignee.task_id 
                                             left join company_task_assigee_manager ON company_task_assigee_manager.task_id = company_task.task_id 
                                             JOIN sys_task_status on sys_task_status.status_id = company_task.status 
                                             JOIN person on person.person_id = company_task_assignee.person_id or person.person_id = company_task_eligible_assignee.person_id 
                                             LEFT JOIN task_action_header on task_action_header.task_action_id = company_task.task_action_header_id 
                                             LEFT JOIN company_department on company_department.id = company_task.department 
                                             LEFT JOIN task_action_category on task_action_category.id = task_action_header.category 
                                             JOIN company_stores cs on cs.store_id = company_task.store_id 
                                             where (task_action_header.finalize_date >=  now() OR company_task.task_action_header_id = 0) and company_task.visible_from < '{1}' {2} and company_task.store_id IN ({3}) 
                                                    and company_task.company_id = {4} and company_task.task_template_id = {5} and (company_task.status = {6} or company_task.status = {7} or company_task.status = {8} ) {9} 
                                             order by sorting, {10} {11} limit {12} offset {13}", orderBy, System.DateTime.Now.ToString("o"), personsWhereStatement, storeIDsstr, company_id, task_id, status, statusSecond, statusThird, where, orderBy, direction, limit <= 0 ? "ALL" : limit.ToString(), offset);
                    }
                }
            }
            else
            {
                // Outside the status 60 / AssignedByMe case with no task given, parent_task_id = 0
                // limits the list to top-level tasks.
                if (task_id == 0)
                {
                    // Same joins, DISTINCT ON and sorting as the other queries. The extra
                    // parent_task_id = 0 condition means child tasks never reach the removal loop
                    // from this query.
                    sqlstr = string.Format(@" SELECT distinct on (company_task.task_id, {0},sorting) 
                                                company_task.task_id,person.employee_code || ' ' || person.first_name || ' ' || person.last_name as person_description,
                                                company_task.*,
                                                coalesce(company_task_assignee.person_id,0) assignee_person_id,
                                                task_action_header.title as task_action_name,
                                                case WHEN company_task.status = '40' THEN 0 WHEN company_task.is_new = true THEN 1 ELSE 2 end as sorting,
                                                cs.description as store_description 
                                             FROM company_task 
                                             left join company_task_eligible_assignee on company_task.task_id = company_task_eligible_assignee.task_id and company_task.dropbox_taken = false 
                                             left join company_task_assignee on company_task.task_id = company_task_assignee.task_id 
                                             left join company_task_assigee_manager ON company_task_assigee_manager.task_id = company_task.task_id 
                                             JOIN sys_task_status on sys_task_status.status_id = company_task.status 
                                             JOIN person on person.person_id = company_task_assignee.person_id or person.person_id = company_task_eligible_assignee.person_id 
                                             LEFT JOIN task_action_header on task_action_header.task_action_id = company_task.task_action_header_id 
                                             LEFT JOIN company_department on company_department.id = company_task.department 
                                             LEFT JOIN task_action_category on task_action_category.id = task_action_header.category 
                                             JOIN company_stores cs on cs.store_id = company_task.store_id 
                                             where (task_action_header.finalize_date >=  now() OR company_task.task_action_header_id = 0) and company_task.parent_task_id = 0 and company_task.visible_from < '{1}' {2} and company_task.store_id IN ({3}) 
                                                    and company_task.company_id = {4} and (company_task.status = {5} or company_task.status = {6} or company_task.status = {7} ) {8} 
                                             order by sorting, {9} {10} limit {11} offset {12}", orderBy, System.DateTime.Now.ToString("o"), personsWhereStatement, storeIDsstr, company_id, status, statusSecond, statusThird, where, orderBy, direction, limit <= 0 ? "ALL" : limit.ToString(), offset);
                }
                else
                {
                    // Builds a filter text for GetData: with frontCreated it matches on task_id,
                    // otherwise on task_template_id. For example, task_id 42 gives "task_id = 42"
                    // or "task_template_id = 42".
                    string taskstr = (frontCreated) ? "task_id = " + task_id : "task_template_id = " + task_id;
                    // First throws InvalidOperationException when GetData returns no rows. Only
                    // the first row is inspected, even when a template id matches several tasks.
                    var tempTasks = GetData(taskstr).ToList().First();
                    // When the looked-up task is itself a child, the queries below do not add
                    // parent_task_id = 0. Otherwise, in the else branch, they add it so only
                    // top-level tasks are listed.
                    if (tempTasks.parent_task_id != 0)
                    {
                        // frontCreated again switches task_id between a task id (with base
                        // template match) and a template id.
                        if (frontCreated)
                        {
                            // This query is the same as the frontCreated query in the status 60
                            // branch. It matches the task or anything based on it and leaves out
                            // the finalize_date condition.
                            sqlstr = string.Format(@" SELECT distinct on (company_task.task_id, {0},sorting) 
                                                        company_task.task_id,
                                                        person.employee_code || ' ' || person.first_name || ' ' || person.last_name as person_description,
                                                        company_task.*,coalesce(company_task_assignee.person_id,0) assignee_person_id,
                                                        task_action_header.title as task_action_name,
                                                        case WHEN company_task.status = '40' THEN 0 WHEN company_task.is_new = true THEN 1 ELSE 2 end as sorting, 
                                                        cs.description as store_description 
                                                     FROM company_task 
                                                     left join company_task_eligible_assignee on company_task.task_id = company_task_eligible_assignee.task_id and company_task.dropbox_taken = false 
                                                     left join company_task_assignee on company_task.task_id = company_task_assignee.task_id 
                                                     left join company_task_assigee_manager ON company_task_assigee_manager.task_id = company_task.task_id
                                                     JOIN sys_task_status on sys_task_status.status_id = company_task.status 
                                                     JOIN person on person.person_id = company_task_assignee.person_id or person.person_id = company_task_eligible_assignee.person_id 
                                                     LEFT JOIN task_action_header on task_action_header.task_action_id = company_task.task_action_header_id 
                                                     LEFT JOIN company_department on company_department.id = company_task.department 
                                                     LEFT JOIN task_action_category on task_action_category.id = task_action_header.category 
                                                     JOIN company_stores cs on cs.store_id = company_task.store_id where company_task.visible_from < '{1}' {2} and company_task.store_id IN ({3}) and company_task.company_id = {4} and (company_task.base_task_template_id = {5} OR company_task.task_id = {5}) and (company_task.status = {6} or company_task.status = {7} or company_task.status = {8} ) {9} order by sorting, {10} {11} limit {12} offset {13}", orderBy, System.DateTime.Now.ToString("o"), personsWhereStatement, storeIDsstr, company_id, task_id, status, statusSecond, statusThird, where, orderBy, direction, limit <= 0 ? "ALL" : limit.ToString(), offset);
                        }
                        else
                        {
                            // Matches on task_template_id and keeps the finalize_date condition.
                            // There is no parent filter because the looked-up task has a parent.
                            sqlstr = string.Format(@" SELECT distinct on (company_task.task_id, {0},sorting) company_task.task_id,
                                                    person.employee_code || ' ' || person.first_name || ' ' || person.last_name as person_description,
                                                    company_task.*,
                                                    coalesce(company_task_assignee.person_id,0) assignee_person_id,
                                                    task_action_header.title as task_action_name,
                                                    case WHEN company_task.status = '40' THEN 0 WHEN company_task.is_new = true THEN 1 ELSE 2 end as sorting, 
                                                    cs.description as store_description 
                                                 FROM company_task 
                                                 left join company_task_eligible_assignee on company_task.task_id = company_task_eligible_assignee.task_id and company_task.dropbox_taken = false 
                                                 left join company_task_assignee on company_task.task_id = company_task_assignee.task_id 
                                                 left join company_task_assigee_manager ON company_task_assigee_manager.task_id = company_task.task_id 
                                                 JOIN sys_task_status on sys_task_status.status_id = company_task.status 
                                                 JOIN person on person.person_id = company_task_assignee.person_id or person.person_id = company_task_eligible_assignee.person_id 
                                                 LEFT JOIN task_action_header on task_action_header.task_action_id = company_task.task_action_header_id 
                                                 LEFT JOIN company_department on company_department.id = company_task.department 
                                                 LEFT JOIN task_action_category on task_action_category.id = task_action_header.category 
                                                 JOIN company_stores cs on cs.store_id = company_task.store_id 
                                                 where (task_action_header.finalize_date >=  now() OR company_task.task_action_header_id = 0) and company_task.visible_from < '{1}' {2} and company_task.store_id IN ({3}) and company_task.company_id = {4} 
                                                        and company_task.task_template_id = {5} and (company_task.status = {6} or company_task.status = {7} or company_task.status = {8} ) {9} 
                                                 order by sorting, {10} {11} limit {12} offset {13}", orderBy, System.DateTime.Now.ToString("o"), personsWhereStatement, storeIDsstr, company_id, task_id, status, statusSecond, statusThird, where, orderBy, direction, limit <= 0 ? "ALL" : limit.ToString(), offset);
                        }
                    }
                    else
                    {
                        // Reached when the looked-up task is top-level, so both queries below add
                        // parent_task_id = 0.
                        if (frontCreated)
                        {
                            // Top-level rows only, matched on the task id or its base template id.
                            // Like the other frontCreated queries, it has no finalize_date
                            // condition.
                            sqlstr = string.Format(@" SELECT distinct on (company_task.task_id, {0},sorting) company_task.task_id,
                                                        person.employee_code || ' ' || person.first_name || ' ' || person.last_name as person_description,
                                                        company_task.*,coalesce(company_task_assignee.person_id,0) assignee_person_id,
                                                        task_action_header.title as task_action_name,
                                                        case WHEN company_task.status = '40' THEN 0 WHEN company_task.is_new = true THEN 1 ELSE 2 end as sorting, 
                                                        cs.description as store_description 
                                                     FROM company_task 
                                                     left join company_task_eligible_assignee on company_task.task_id = company_task_eligible_assignee.task_id and company_task.dropbox_taken = false 
                                                     left join company_task_assignee on company_task.task_id = company_task_assignee.task_id left 
                                                     join company_task_assigee_manager ON company_task_assigee_manager.task_id = company_task.task_id 
                                                     JOIN sys_task_status on sys_task_status.status_id = company_task.status 
                                                     JOIN person on person.person_id = company_task_assignee.person_id or person.person_id = company_task_eligible_assignee.person_id 
                                                     LEFT JOIN task_action_header on task_action_header.task_action_id = company_task.task_action_header_id 
                                                     LEFT JOIN company_department on company_department.id = company_task.department 
                                                     LEFT JOIN task_action_category on task_action_category.id = task_action_header.category 
                                                     JOIN company_stores cs on cs.store_id = company_task.store_id where company_task.parent_task_id = 0 and company_task.visible_from < '{1}' {2} and company_task.store_id IN ({3}) and company_task.company_id = {4} and (company_task.base_task_template_id = {5} OR company_task.task_id = {5}) and (company_task.status = {6} or company_task.status = {7} or company_task.status = {8} ) {9} order by sorting, {10} {11} limit {12} offset {13}", orderBy, System.DateTime.Now.ToString("o"), personsWhereStatement, storeIDsstr, company_id, task_id, status, statusSecond, statusThird, where, orderBy, direction, limit <= 0 ? "ALL" : limit.ToString(), offset);
                        }
                        else
                        {
                            // Top-level rows with the given task_template_id, restricted to
                            // unexpired or header-less tasks.
                            sqlstr = string.Format(@" SELECT distinct on (company_task.task_id, {0},sorting) company_task.task_id,
                                                    person.employee_code || ' ' || person.first_name || ' ' || person.last_name as person_description,
                                                    company_task.*,coalesce(company_task_assignee.person_id,0) assignee_person_id,
                                                    task_action_header.title as task_action_name,
                                                    case WHEN company_task.status = '40' THEN 0 WHEN company_task.is_new = true THEN 1 ELSE 2 end as sorting, 
                                                    cs.description as store_description 
                                                 FROM company_task left join company_task_eligible_assignee on company_task.task_id = company_task_eligible_assignee.task_id and company_task.dropbox_taken = false 
                                                 left join company_task_assignee on company_task.task_id = company_task_assignee.task_id 
                                                 left join company_task_assigee_manager ON company_task_assigee_manager.task_id = company_task.task_id 
                                                 JOIN sys_task_status on sys_task_status.status_id = company_task.status 
                                                 JOIN person on person.person_id = company_task_assignee.person_id or person.person_id = company_task_eligible_assignee.person_id 
                                                 LEFT JOIN task_action_header on task_action_header.task_action_id = company_task.task_action_header_id 
                                                 LEFT JOIN company_department on company_department.id = company_task.department 
                                                 LEFT JOIN task_action_category on task_action_category.id = task_action_header.category 
                                                 JOIN company_stores cs on cs.store_id = company_task.store_id 
                                                 where (task_action_header.finalize_date >=  now() OR company_task.task_action_header_id = 0) and company_task.parent_task_id = 0 and company_task.visible_from < '{1}' {2} and company_task.store_id IN ({3}) 
                                                        and company_task.company_id = {4} and company_task.task_template_id = {5} and (company_task.status = {6} or company_task.status = {7} or company_task.status = {8} ) {9} 
                                                 order by sorting, {10} {11} limit {12} offset {13}", orderBy, System.DateTime.Now.ToString("o"), personsWhereStatement, storeIDsstr, company_id, task_id, status, statusSecond, statusThird, where, orderBy, direction, limit <= 0 ? "ALL" : limit.ToString(), offset);
                        }
                    }

                }
            }
            // Dapper maps each result column to the Task property of the same name. This makes the
            // aliases person_description, assignee_person_id, task_action_name, sorting and
            // store_description the link between the SQL and the entity.
            tasks = Dapper.SqlMapper.Query<Task>(context.conn, sqlstr).ToList();
            // Paging was already applied in SQL, so this loop can shrink a page below limit. It
            // walks the list by index because items are removed in place.
            for (int i = 0; i < tasks.Count; i++)
            {
                // A task is dropped when its parent is also in the list, unless its status is 60.
                // The check runs against the list as it shrinks. With ids 1 (parent 0), 2 (parent
                // 1) and 3 (parent 2), none of status 60, task 2 is removed first, and task 3 is
                // then kept because its parent 2 is already gone.
                if (tasks.Any(x => x.task_id == tasks[i].parent_task_id) && tasks[i].status != 60)
                {
                    // Removing at i shifts the following items down one slot. The decrement makes
                    // the next pass look at slot i again, so the item that moved into it is not
                    // skipped.
                    tasks.RemoveAt(i);
                    i--;
                }
            }
            // PersonManager is built on db, which is a separate member from context, whose
            // connection ran the query above.
            PersonManager pm = new PersonManager(db);
            // The list returned by GetPersonImagesAndMaterialsOfTasks replaces the filtered list
            // and is what the caller receives.
            tasks = pm.GetPersonImagesAndMaterialsOfTasks(tasks);
            return tasks;
        }
    }
}
