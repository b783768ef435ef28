/*
 * Holds task queries for the API and attachment screens. They update a quick response, abort an
 * action's open tasks, and read visit-log and supportive-material data. They also assemble the
 * full task view with its subtasks, feedback, review roles and times. Most methods build SQL text
 * by string formatting and run it through QueryContext or Dapper on context.conn; only
 * UpdateQuickResponse binds parameters. GetTaskViewFullDTOByTaskIDApi runs its queries in a fixed
 * order, because later steps read the parent row and the subtask list that earlier steps filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BTInfra;
using BTInfra.Data.Dapper;
using Dapper;
using System.Data.SqlClient;
using Npgsql;
using NpgsqlTypes;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs;
using System.Dynamic;
using SELMELIN.Utilities;
using System.Data.Entity;
using SELMELIN.Data.Entity;
using static SELMELIN.POCOs.Enums;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.Tasks;

namespace SELMELIN.Data.Repositories
{
    public partial class TaskRepository : DapperRepository<SELMELIN.POCOs.Tasks.Task>, ITaskRepository
    {
        /// <summary>
        /// Update quick response (coming from generic api only!)
        /// </summary>
        /// <returns>update status</returns>
        public bool UpdateQuickResponse(CompanyTaskUserResponse data, int personID, int companyID)
        {
            //the values are bound as named parameters
            string sql = @"UPDATE company_task
									SET quick_response=:response,
										last_update=utcnow(),
										last_user=:last_user
									WHERE task_id=:task_id AND company_id=:company_id;";

            // The filter on both task_id and company_id means a task id from another company
            // changes nothing. Execute's affected-row count is discarded, so the method returns
            // true even when no row matched.
            context.conn.Execute(sql, new { response = data.response, last_user = personID, task_id = data.task_id, company_id = companyID });
            return true;
        }


        /// <summary>
        /// Close the tasks that have been produced from specific action id if the person is terminated.
        /// </summary>
        /// <param name="task_action_id">header id of an action</param>
        /// <param name="companyID">company id</param>
        /// <param name="personID">person id</param>
        /// <returns>a list with the updated tasks</returns>
        public List<SELMELIN.POCOs.Tasks.Task> CloseTasksBecauseOfTermination(int task_action_id, int companyID, int personID)
        {
            // For every task of the action header in the company whose status is not NotDoable or
            // Resolved, sets the status to Aborted, clears is_new and stamps the editor. RETURNING
            // * maps the changed rows into Task objects. Example: with tasks in states Resolved,
            // Aborted and one other open state, the Resolved task is left alone and the other two
            // come back with status Aborted.
            string sql =  string.Format(@"
                                          Update company_task SET
                                          last_update = utcnow(),
                                          last_user = {0},
                                          status = {1},
                                          is_new = false
                                          WHERE task_action_header_id = {2} AND company_id = {3} AND status NOT IN ({4},{5}) RETURNING *;
                                       ", personID, (int)TaskStatus.Aborted, task_action_id, companyID, (int)TaskStatus.NotDoable,(int)TaskStatus.Resolved);

            return QueryContext<SELMELIN.POCOs.Tasks.Task>(sql).ToList();
        }


        /// <summary>
        /// Gets the tasks overview for visit log tasks only.
        /// </summary>
        public List<VisitLogDTO> GetVisitLogTasksOverview(VisitLogModel data, int companyID)
        {

            // Calls the set-returning function company_task_visit_log with the person id, both
            // dates in round-trip ISO 8601 format as quoted literals, and the company id. This
            // method adds no filter of its own.
            string sql = string.Format(@"
                                          SELECT * FROM company_task_visit_log({0},'{1}','{2}',{3});
                                       ", data.person_id, data.start_date.ToString("o"), data.end_date.ToString("o"), companyID);

            return QueryContext<VisitLogDTO>(sql).ToList();
        }

        /// <summary>
        /// has supportive material for task
        /// </summary>
        public Boolean HasSupportiveMaterial(int task_id, int companyID)
        {
            string sql = string.Format(@"SELECT count(*) FROM company_task_material WHERE task_id={0} and company_id={1};", task_id, companyID);
            // count(*) always yields one row; FirstOrDefault would give 0 if none came back. Any
            // count above zero means true.
            return (QueryContext<int>(sql).FirstOrDefault()) > 0;
        }

        /// <summary>
        /// Gets the attachment.
        /// </summary>
        /// <param name="task_id">The task identifier.</param>
        /// <param name="companyID">The company identifier.</param>
        /// <returns></returns>
        public List<FileDTO> getAttachment(long task_id, int companyID)
        {
            List<FileDTO> lstObjFileResult = new List<FileDTO>();
            // material_id is aliased to record_id so that it maps onto
            // TaskActionSupportMaterial.record_id. file_data is selected, but only the name and id
            // are copied into the result.
            string strSqlQ = string.Format(@"SELECT file_data,file_name,material_id as record_id
                            FROM company_task_material WHERE company_id={0}  AND task_id = {1}
                            ", companyID, task_id);
            List<TaskActionSupportMaterial> fileData = QueryContext<TaskActionSupportMaterial>(strSqlQ).ToList();
            // With no rows the method returns the empty list created above, never null.
            if (fileData != null && fileData.Count > 0)
            {
                foreach (var item in fileData)
                {
                    // This method always sets is_action_material=false, and
                    // getAttachmentByHeaderid always sets it to true, matching the table each
                    // record id was read from.
                    lstObjFileResult.Add(new FileDTO
                    {
                        file_name = item.file_name,
                        record_id = item.record_id,
                        attachmentUrl = "http://roollstore.example/api/MyTasksApi/GetSupportiveMaterial?record_id=" + item.record_id + "&is_action_material=false"
                    });
                }
            }
            return lstObjFileResult;
        }

        /// <summary>
        /// Gets the attachment by header identifier.
        /// </summary>
        /// <param name="task_action_header_id">The task action header identifier.</param>
        /// <param name="companyID">The company identifier.</param>
        /// <returns></returns>
        public List<FileDTO> getAttachmentByHeaderid(long task_action_header_id, int companyID)
        {
            List<FileDTO> lstObjFileResult = new List<FileDTO>();
            // Reads the action-level material of one header and skips soft-deleted rows; the
            // company_task_material query in getAttachment has no such filter.
            string strSqlQ = string.Format(@"SELECT file_data,file_name,record_id
                            FROM task_action_support_material WHERE company_id={0} AND is_deleted=false AND task_action_header_id = {1}
                            ", companyID, task_action_header_id);
            List<TaskActionSupportMaterial> fileData = QueryContext<TaskActionSupportMaterial>(strSqlQ).ToList();
            if (fileData != null && fileData.Count > 0)
            {
                foreach (var item in fileData)
                {
                    lstObjFileResult.Add(new FileDTO
                    {
                        file_name = item.file_name,
                        record_id = item.record_id,
                        attachmentUrl = "http://roollstore.example/api/MyTasksApi/GetSupportiveMaterial?record_id=" + item.record_id + "&is_action_material=true"
                    });
                }
            }      
            return lstObjFileResult;
        }

        /// <summary>
        /// The task_action_id argument is matched against company_department.id. Returns an empty
        /// DepartmentDto when the id is zero or negative and null when no row matches. When the
        /// query throws, it logs the error and returns null.
        /// </summary>
        public DepartmentDto GetDepartment(int task_action_id, int companyID)
        {
            try
            {
                DepartmentDto deprtment = new DepartmentDto();
                if (task_action_id > 0)
                {
                    String condition = "Select description from company_department WHERE id =" + task_action_id + " and company_id =" + companyID;

                    condition = condition ?? "";
                    deprtment = QueryContext<DepartmentDto>(condition).FirstOrDefault();

                }
                return deprtment;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:TaskRepository:GetTaskdetails", "task_action_id: " + task_action_id);
                return null;
            }
        }

        /// <summary>
        /// The id is matched against company_task.task_id within the company. Results mirror
        /// GetDepartment: an empty StatusDTO for ids at or below zero, and null for no match or on
        /// error.
        /// </summary>
        public StatusDTO GetStatusByTaskId(int task_action_id, int companyID)
        {
            try
            {
                StatusDTO status = new StatusDTO();
                if (task_action_id > 0)
                {
                    String condition = "Select status from Company_task where task_id =" + task_action_id + " and company_id =" + companyID;

                    condition = condition ?? "";
                    status = QueryContext<StatusDTO>(condition).FirstOrDefault();


                }
                return status;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:TaskRepository:GetTaskdetails", "task_action_id: " + task_action_id);
                return null;
            }
        }

        /// <summary>
        /// Builds one task's full view for a person: its subtasks, its own row, feedback files,
        /// review roles, summed time and person images. The parent row is returned only when the
        /// person is an eligible assignee or the assignee.
        /// </summary>
        public TaskViewFullDTO GetTaskViewFullDTOByTaskIDApi(int taskID, int company_id, int person_id)
        {
            TaskViewFullDTO dto = new TaskViewFullDTO();
            PersonManager perManag = new PersonManager(db);

            // Loads the subtasks of taskID that were released before now. The left joins to
            // assignees and feedback can give several rows per subtask, and DISTINCT ON task_id
            // keeps one of them. Missing assignees and feedback become 0 or '' through coalesce.
            // "Now" is the application server's local clock in round-trip format.
            dto.ListTaskViewDTO = context.conn.Query<SELMELIN.POCOs.Tasks.Task>(@" SELECT distinct on (company_task_view.task_id) company_task_view.task_id,coalesce(company_task_feedback.feedback_id, 0) feedback_id,coalesce(company_task_feedback.file_name, '') feedback_filename,company_task_view.*,coalesce(company_task_assignee.person_id,0) assignee_person_id,coalesce(company_task_eligible_assignee.person_id,0), company_task_view.store_id FROM company_task_view left join company_task_eligible_assignee on company_task_view.task_id = company_task_eligible_assignee.task_id and coalesce(company_task_eligible_assignee.person_id,0) > 0 left  join company_task_assignee on company_task_view.task_id = company_task_assignee.task_id and coalesce(company_task_assignee.person_id,0) > 0  left join company_task_feedback on company_task_feedback.task_id = company_task_view.task_id where parent_task_id = " + taskID + " and company_task_view.release_date < '" + DateTime.Now.ToString("o") + "' and company_task_view.company_id = " + company_id + "").ToList();

            // Loads the task itself when visible_from is before now and the person appears as
            // eligible assignee or assignee. The joins can repeat the row, so only the first is
            // kept; null means this person cannot see the task.
            dto.TaskViewDTO = context.conn.Query<SELMELIN.POCOs.Tasks.Task>(" SELECT company_task_view.*,task_action_header.title task_action_name, task_action_header.description task_action_description FROM company_task_view left join task_action_header on company_task_view.task_action_header_id = task_action_header.task_action_id left join company_task_eligible_assignee on company_task_view.task_id = company_task_eligible_assignee.task_id left join company_task_assignee on company_task_view.task_id = company_task_assignee.task_id where company_task_view.task_id = " + taskID + " and company_task_view.visible_from < '" + DateTime.Now.ToString("o") + "' and (company_task_eligible_assignee.person_id = " + person_id + " or company_task_assignee.person_id = " + person_id + ") and company_task_view.company_id = " + company_id + "").ToList().FirstOrDefault();
           
            Boolean review = false;

            if (dto.ListTaskViewDTO.Count > 0)
            {
                // When subtasks exist, a review is needed if the parent or any one of the subtasks
                // requires it.
                review = (dto.TaskViewDTO != null && dto.TaskViewDTO.requires_review) || dto.ListTaskViewDTO.Any(x => x.requires_review);
                foreach (SELMELIN.POCOs.Tasks.Task t in dto.ListTaskViewDTO)
                {
                    // Only MarkAsCompleted subtasks get their non-deleted feedback loaded; the
                    // others get an empty list, so FeedBacks is never null on a subtask.
                    if (t.completion_type == (int)CompletionType.MarkAsCompleted)
                    {
                        t.FeedBacks = context.conn.Query<TaskFeedback>(string.Format(@"SELECT feedback_id, task_id, person_id, file_extension, file_name FROM company_task_feedback WHERE is_deleted = false and task_id = {0}; ",t.task_id)).ToList();
                    }
                    else
                    {
                        t.FeedBacks = new List<TaskFeedback>();
                    }

                    //If different assignee
                    if (t.assignee_person_id != person_id)
                    {
                        // Any subtask whose assignee differs from the caller is flagged. This
                        // includes a subtask with no assignee, whose coalesced assignee_person_id
                        // is 0.
                        t.has_different_assignee = true;
                    }
                }
            }
            else
            {
                // Without subtasks, review follows the parent alone and is false when the parent
                // row was not found.
                review = dto != null && dto.TaskViewDTO != null ? dto.TaskViewDTO.requires_review : false;
            }

            if (review && dto.TaskViewDTO != null)
            {
                // Review roles are read through the parent's action header. In the other case the
                // value is an empty string, never null.
                dto.review_roles = GetTaskReviewRolesFromActionID(dto.TaskViewDTO.task_action_header_id);
            }
            else
            {
                dto.review_roles = string.Empty;
            }

            if (dto.TaskViewDTO != null)
            {
                // Parent feedback is loaded before the parent may be added to the subtask list
                // below. The same object is added, so that list entry carries the feedback too.
                dto.TaskViewDTO.FeedBacks = context.conn.Query<TaskFeedback>(string.Format(@" SELECT feedback_id, task_id, person_id, file_extension, file_name FROM company_task_feedback WHERE is_deleted = false and task_id = {0}; ",taskID)).ToList(); 
            }
            
            //if the task is new and has "no-subtask" mode on, then we should add the parent to the subtask list
            if (dto.ListTaskViewDTO != null && dto.ListTaskViewDTO.Count == 0)
            {
                // is_not_subtask is set even when the parent row is null, in which case the
                // returned list stays empty.
                dto.is_not_subtask = true;
                if (dto.TaskViewDTO != null)
                {
                    dto.ListTaskViewDTO.Add(dto.TaskViewDTO);
                }
            }
            else if (dto.TaskViewDTO != null) //if the task has subtasks
            {
                // With subtasks, the parent's calculated_actual_time is the sum over every subtask
                // of taskID, with no release-date filter, unlike the subtask list. Example:
                // subtasks of 30 and 45 give 75.
                dto.TaskViewDTO.calculated_actual_time = context.conn.Query<Int32>(string.Format(@"SELECT SUM(calculated_actual_time) FROM company_task_view WHERE parent_task_id = {0};", taskID)).ToList().FirstOrDefault();
            }

            // Passes the list through PersonManager and keeps the list it returns in place of the
            // one built above.
            dto.ListTaskViewDTO = perManag.GetPersonImagesAndMaterialsOfTasks(dto.ListTaskViewDTO);

            return dto;
        }
    }
}
