/*
 * Stores task action tasks and builds their trees. The SQL templates handle single rows keyed by
 * task_id, and the read methods attach each task's allowed file types, reminders and, for
 * top-level tasks, roles through three child repositories created on the same connection string or
 * context. GetByTaskActionID loads the tasks whose parent_task_id is 0, and GetSubtasksByTaskID
 * descends recursively through parent_task_id, so a whole hierarchy comes back in one call at the
 * cost of several queries per task. Two further methods list the questionnaires that a task
 * action's tasks point to through completion_object_id.
 */
using SELMELIN.POCOs;
using System.Collections.Generic;
using System.Linq;
using SynoTo.Data.Dapper;
using Npgsql;

namespace SELMELIN.Data.Repositories
{
    public class TaskActionTaskRepository : DapperRepository<TaskActionTask>
    {
        /// <summary>
        /// Child repositories used only to fill related lists; each is keyed on record_id, whatever
        /// key column this repository was given.
        /// </summary>
        public TaskActionTaskAllowedFileRepository taskAllowedFilesRepo;
        public TaskActionTaskRoleRepository                 taskPvrRolesRepo;
        public TaskActionTaskReminderRepository taskReminderRepo;

        public TaskActionTaskRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
            // Built with the same connection string and provider, so the children reach the same
            // database as the task rows.
            taskAllowedFilesRepo = new TaskActionTaskAllowedFileRepository(connstr, providerName, "record_id");
            taskPvrRolesRepo = new TaskActionTaskRoleRepository(connstr, providerName, "record_id");
            taskReminderRepo = new TaskActionTaskReminderRepository(connstr, providerName, "record_id");


        }

        public TaskActionTaskRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
            // Passing the caller's DapperContext lets the child reads run through the same context
            // as this repository.
            taskAllowedFilesRepo = new TaskActionTaskAllowedFileRepository(ctx, "record_id");
            taskPvrRolesRepo = new TaskActionTaskRoleRepository(ctx, "record_id");
            taskReminderRepo = new TaskActionTaskReminderRepository(ctx, "record_id");
        }

        public override string selectSql
        {
            get
            {
                return @" SELECT task_id,title,description,parent_task_id,weight,estimated_time,completion_type,create_date,create_user,last_update,last_user,company_id,task_action_id,start_date,due_date,visible_from,allow_reassignment,allow_subtask_creation,priority,completion_object_id,requires_review,task_type,allow_completion_steping
                        FROM task_action_task {where} {orderby}  ";
            }
        }
        public override string countSql
        {
            get
            {
                return @" SELECT count(task_id)
                        FROM task_action_task {where} {orderby} ";
            }
        }
        public override string insertSql
        {
            get
            {
                // Both timestamps come from the database clock; the entity's create_date and
                // last_update properties are not used on insert.
                return @"   INSERT INTO task_action_task(title,description,parent_task_id,weight,estimated_time,completion_type,create_date,create_user,last_update,last_user,company_id,task_action_id,start_date,due_date,visible_from,allow_reassignment,allow_subtask_creation,priority,completion_object_id,requires_review,task_type,allow_completion_steping)
                            VALUES (:title,:description,:parent_task_id,:weight,:estimated_time,:completion_type,now(),:create_user,now(),:last_user,:company_id,:task_action_id,:start_date,:due_date,:visible_from,:allow_reassignment,:allow_subtask_creation,:priority,:completion_object_id,:requires_review,:task_type,:allow_completion_steping)
                            RETURNING task_id,title,description,parent_task_id,weight,estimated_time,completion_type,now(),create_user,now(),last_user,company_id,task_action_id,start_date,due_date,visible_from,allow_reassignment,allow_subtask_creation,priority,completion_object_id,requires_review,task_type,allow_completion_steping
                             ";
            }
        }
        public override string updateSql
        {
            get
            {
                // create_date and create_user stay as inserted, and the row is matched on task_id,
                // so the entity must carry its task_id.
                return @"
                        UPDATE task_action_task
                        SET
                        title  =:title,
                        description  =:description,
                        parent_task_id  =:parent_task_id,
                        weight  =:weight,
                        estimated_time  =:estimated_time,
                        completion_type  =:completion_type,
                        last_update  =now(),
                        last_user  =:last_user,
                        company_id  =:company_id,
                        task_action_id  =:task_action_id,
						start_date =:start_date,
						due_date =:due_date,
						visible_from =:visible_from,
						allow_reassignment=:allow_reassignment,
						allow_subtask_creation=:allow_subtask_creation,
						priority=:priority,
						completion_object_id=:completion_object_id,
                        requires_review=:requires_review,
						task_type =:task_type,
                        allow_completion_steping=:allow_completion_steping
                        WHERE task_id = :task_id
						RETURNING task_id,title,description,parent_task_id,weight,estimated_time,completion_type,create_date,create_user,last_update,last_user,company_id,task_action_id,start_date,due_date,visible_from,allow_reassignment,allow_subtask_creation,priority,completion_object_id,requires_review,allow_completion_steping
                    ";
            }
        }
        public override string deleteSql
        {
            get
            {
                return @"
                    DELETE FROM task_action_task WHERE task_id = :task_id
                ";
            }
        }


        public TaskActionTask GetDataDeep(int taskID)
        {
            // Only allowed file types and reminders are attached here; unlike GetByTaskActionID,
            // subtasks and roles are not loaded.
            TaskActionTask obj = Find(taskID);
            obj.allowed_file_types = taskAllowedFilesRepo.GetData("task_action_task_id=" + taskID.ToString(), null).ToList();
            // This reminder filter has no company_id condition, while the filters in the tree
            // loaders add one.
            obj.Reminders = taskReminderRepo.GetTaskActionRemindersList("task_action_task_id=" + taskID);
            return obj;


        }
        public List<TaskActionTask> GetByTaskActionID(int taskActionID,int CompanyID)
        {
         
            // Results are ordered by create_date ascending, so sibling tasks come back in creation
            // order.
            SynoTo.Data.PagingParams<string> prms = new SynoTo.Data.PagingParams<string>();
            prms.pageIndex = 1;
            prms.pageSize = 1;
            prms.orderByColumns.Add("create_date");
            prms.orderByDesc = false;

            // parent_task_id = 0 marks a top-level task; child tasks are found afterwards by
            // GetSubtasksByTaskID.
            List<TaskActionTask> lst = GetData("parent_task_id = 0 AND task_action_id=" + taskActionID.ToString() + " AND company_id = " + CompanyID, prms).ToList();
            if (lst != null && lst.Count > 0)
            {
                lst.ForEach((TaskActionTask t) =>
                {
                    // Roles are loaded only for these top-level tasks; subtasks get their own
                    // subtasks, file types and reminders, but no roles.
                    t.subtasks = GetSubtasksByTaskID(t.task_id, CompanyID);
                    t.allowed_file_types = taskAllowedFilesRepo.GetData("task_action_task_id=" + t.task_id.ToString(), null).ToList();
                    t.Reminders = taskReminderRepo.GetTaskActionRemindersList("task_action_task_id = " + t.task_id.ToString() + " AND company_id = " + CompanyID.ToString());
                    t.Roles = taskPvrRolesRepo.GetData("task_action_task_id=" + t.task_id.ToString(), null).ToList();
                      

                });
            }

            return lst;
        }
        /// <summary>
        /// Returns the direct children of taskID in the company, each already filled with its own
        /// descendants, and recursion stops at tasks with no children. The parent_task_id links
        /// must form a tree, because a loop back to an ancestor would recurse without end. For
        /// example, a root with one child and no grandchildren costs four queries: one child query
        /// for the root, then, for the child, one empty child query, one file type query and one
        /// reminder query.
        /// </summary>
        public List<TaskActionTask> GetSubtasksByTaskID(int taskID, int CompanyID)
        {
          
            SynoTo.Data.PagingParams<string> prms = new SynoTo.Data.PagingParams<string>();
            prms.pageIndex = 1;
            prms.pageSize = 1;
            prms.orderByColumns.Add("create_date");
            prms.orderByDesc = false;

            List<TaskActionTask> lst = GetData("parent_task_id = " + taskID.ToString() + " AND company_id = " + CompanyID.ToString(), prms).ToList();
            if (lst != null && lst.Count > 0)
            {
                lst.ForEach((TaskActionTask t) =>
                {
                    // Recurses before the other lists are loaded, so deeper levels are filled
                    // first.
                    t.subtasks = GetSubtasksByTaskID(t.task_id, CompanyID);
                    t.allowed_file_types = taskAllowedFilesRepo.GetData("task_action_task_id=" + t.task_id.ToString(), null).ToList();
                    t.Reminders = taskReminderRepo.GetTaskActionRemindersList("task_action_task_id = " + t.task_id.ToString() + " AND company_id = " + CompanyID.ToString());
               



                });
            }

            return lst;
        }

        public List<Generic_ListItem> GetRelatedQuestionnaireMeta(int taskActionID, int companyID, POCOs.Enums.QuestionnaireType type)
        {
            // Picks the questionnaires used as completion objects by any task of the task action
            // in the company, with used_for fixed at 2 and questionnaire_type set to the enum's
            // integer value; the aliases id and description let the rows map onto
            // Generic_ListItem.
            string strSQL = string.Format(@"SELECT questionnaire_id AS id, title AS description
											FROM questionnaire
											WHERE questionnaire_id IN ( SELECT completion_object_id FROM task_action_task WHERE task_action_id = {0} AND company_id={1} )
                                            AND used_for = {2} AND questionnaire_type = {3};", taskActionID, companyID, "2",(int)type);

            return QueryContext<Generic_ListItem>(strSQL).ToList();
        }

        public List<TaskActionTaskQuestionnairesMeta> GetTaskBuildTasksQuestionnairesMeta(int taskActionID, int companyID, POCOs.Enums.QuestionnaireType type)
        {
            // Starts empty, so a task action with no matching questionnaires yields an empty list
            // rather than null.
            List<TaskActionTaskQuestionnairesMeta> rslt = new List<TaskActionTaskQuestionnairesMeta>();
            List<Generic_ListItem> lst = null;


            lst = GetRelatedQuestionnaireMeta(taskActionID, companyID,type);

            if(lst!=null && lst.Count > 0)
            {
                lst.ForEach((Generic_ListItem m ) =>
                {
                    // Renames the fields for the caller: id becomes value and description becomes
                    // text.
                    rslt.Add(new TaskActionTaskQuestionnairesMeta() { value = m.id, text = m.description });

                });
            }



            return rslt;
        }

    }
}
