/*
 * Implements the task action build workflow: importing assignee targets from Excel, preparing the
 * create/edit task view model, moving finalize dates, and running approval requests, approvals and
 * rejections. It also serves supporting materials, loads actions for distribution or queuing, sets
 * watcher mail flags, and gathers email recipients and statistics. Most methods read or write a
 * task action header through taskBuildRepo and record each approval decision as a row through
 * personApprovalRepo. Approving in two steps needs PrepareToApproveTaskAction first, to load the
 * header and record the approval, and then ApproveTaskAction to queue it and send mail. Most
 * methods catch every exception, log it through ErrorHandler with the class and method name, and
 * return null, false or a "Fail" result instead of throwing.
 */
using SynoTo.Data.Repositories;
using SELMELIN.Data.Data_POCOS.MyTasks;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Messaging;
using SELMELIN.Data.Repositories;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.Tasks;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using C1.C1Excel;
using SynoTo.Data;
using SELMELIN.POCOs.Profile;
using static SELMELIN.POCOs.Enums;


namespace SELMELIN.Data.Services
{
    public partial class MyTasksActionService
    {
        /// <summary>
        /// Reads employee codes from an uploaded workbook and turns them into person ids for the
        /// given company. Sheet N is read only in column N, so the first sheet uses column 0, the
        /// second column 1, and so on. Every row of that column must hold a value; otherwise the
        /// result carries per-row messages and no person ids.
        /// </summary>
        public TaskActionAssigneeTargetsExcelResult ImportAssigneeTargetsExcel(HttpPostedFile excelFile, int companyID)
        {
            try
            {
                TaskActionAssigneeTargetsExcelResult result = new TaskActionAssigneeTargetsExcelResult();
                // Workbook object from the C1Excel library, filled from the request stream below
                // according to the file extension.
                C1XLBook asigneesTargetExcel = new C1XLBook();
                Stream excelFileStream = excelFile.InputStream;
                PersonManager personManager = new PersonManager(db);
                List<string> employeeCodes = new List<string>();

                // EndsWith here is case-sensitive, so a name such as "A.XLSX" matches neither
                // branch and takes the fail branch.
                if (excelFile.FileName.EndsWith(".xlsx"))
                {
                    asigneesTargetExcel.Load(excelFileStream, FileFormat.OpenXml);
                }
                else if (excelFile.FileName.EndsWith(".xls"))
                {
                    asigneesTargetExcel.Load(excelFileStream);
                }
                else
                {
                    // Any extension other than .xlsx or .xls returns at once, before the stream is
                    // read.
                    TaskActionAssigneeTargetsExcelResult failResult = new TaskActionAssigneeTargetsExcelResult
                    {
                        response = "Fail",
                        message = "Required file type: Excel"
                    };

                    result = failResult;

                    return failResult;
                }

                if (asigneesTargetExcel.Sheets.Count > 0)
                {
                    // Column index advances once per sheet, at the end of the sheet loop, which
                    // pairs each sheet with its own column.
                    int columnStartIndex = 0;
                    foreach (XLSheet sheet in asigneesTargetExcel.Sheets)
                    {
                        // Despite its name, this holds the sheet's row count, which bounds the row
                        // loop.
                        int column_count = sheet.Rows.Count;
                        for (int rowIndex = 0; rowIndex < column_count; rowIndex++)
                        {
                            // A missing cell and a cell with a null value both add the same
                            // message; rowIndex is zero-based, so the first row reports "line:0".
                            if (sheet.GetCell(rowIndex, columnStartIndex) == null)
                            {
                                result.row_messages.Add("Empty field at line:"+rowIndex.ToString());
                                continue;
                            }
                            else if (sheet[rowIndex, columnStartIndex].Value == null)
                            {
                                result.row_messages.Add("Empty field at line:" + rowIndex.ToString());
                                continue;
                            }
                            else
                            {
                                // Codes are kept as text from whatever type the cell holds, so a
                                // numeric cell 1234 becomes "1234".
                                employeeCodes.Add(sheet[rowIndex, columnStartIndex].Value.ToString());
                            }
                        }
                        columnStartIndex++;
                    }
                }

                // Only an error-free pass resolves persons: duplicate codes are removed first, and
                // excludeOut is set on the person lookup. The result then holds only the ids of
                // the persons returned.
                if (result.row_messages.Count() == 0)
                {
                    TaskActionAssigneeTargetsExcelResult SuccessResult = new TaskActionAssigneeTargetsExcelResult
                    {
                        response = "Success",
                        responseResult = personManager.GetPersonsByEmployeeCodes(employeeCodes.Distinct().ToList(), companyID, excludeOut: true)
                                               .Select(x => x.person_id)
                                               .ToList()
                    };

                    result = SuccessResult;

                    return SuccessResult;
                }

                // Reached when at least one row message exists; response and message stay unset
                // and row_messages lists each empty cell.
                return result;
                
            }
            catch (Exception ex)
            {
                // Any exception, including a stream the C1 reader cannot parse, ends up here and
                // yields a "Server Error" failure.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:" + this.GetType().Name + ":" + MethodBase.GetCurrentMethod().Name, "");
                return new TaskActionAssigneeTargetsExcelResult
                {
                    response = "Fail",
                    message = "Server Error"
                };
            }
        }

        /// <summary>
        /// Passes the action id straight to the build repository and returns its count.
        /// </summary>
        public int GetActionOverviewNumOfTasks(int id)
        {
            return taskBuildRepo.GetActionOverviewNumOfTasks(id);
        }

        /// <summary>
        /// Builds the view model for the create/edit task page; keyid 0 means a new, empty task,
        /// while any other value loads that task and works out what the current user may see and
        /// do.
        /// </summary>
        public MyTasksCreateEditTaskVM prepareMyCreateEditTaskVM(int keyid, PageConfig pageConfig)
        {
            var userData = CurrentProfile.LoginUser;
            var show = true;
            var canEdit = true;
            var isMe = false;
            var isMyTask = false;
            var isEligible = false;
            var storeInfo = compManager.getCompanyStoreByID(userData.store);
            TaskDTO tasko = null;
            var isMineParentTask = false;
            // For an existing task, CanEdit comes only from the ManageTeamTasks permission in the
            // user's role permissions; a new task keeps canEdit true.
            if (keyid != 0)
            {
                tasko = tasksService.GetTaskInfoDetails(keyid, true);
                canEdit = authManager.UserHasPermission(ModulePermission.SelmelinStore_MyTasks_ManageTeamTasks, PermissionType.Enabled, userData.PersonRolePermissions);
                // For direct assignment, the first assignee alone decides isMe; other assignees in
                // the list are not checked.
                if (tasko.assignment_type == (int)TaskAssignmentType.Direct)
                {
                    if (tasko.Assignees != null && tasko.Assignees.Count > 0)
                    {
                        isMyTask = tasko.is_personal_task;
                        isMe = userData.person_id == tasko.Assignees[0].person_id;
                    }
                }
                else if (tasko.assignment_type == (int)TaskAssignmentType.DropBox)
                {
                    // An untaken drop box task has no real assignee yet, so the user can only be
                    // eligible. Once taken, it is judged like a direct task by its first assignee.
                    if (tasko.dropbox_taken == false)
                    {
                        if (tasko.ElligibleAssignees != null && tasko.ElligibleAssignees.Count > 0)
                            isEligible = tasko.ElligibleAssignees.Any(x => x.person_id == userData.person_id);
                    }
                    else
                    {
                        if (tasko.Assignees != null && tasko.Assignees.Count > 0)
                        {
                            isMyTask = tasko.is_personal_task;
                            isMe = userData.person_id == tasko.Assignees[0].person_id;
                        }
                    }
                }
                // Compares the parent task's assignee with the current user, so a parent task
                // owner can see actions on the child.
                var parentAssigneeId = tasksService.CheckIfParentTaskAssigned(keyid);
                isMineParentTask = parentAssigneeId == userData.person_id;
            }
            else
            {
                // New tasks start with empty collections so the page can bind to them without null
                // checks, default to direct assignment, and take the user's own store.
                tasko = new TaskDTO
                {
                    title = "",
                    description = "",
                    Assignees = new List<TaskAssigneeDTO>(),
                    Materials = new List<TaskMaterial>(),
                    Histories = new List<TaskHistoryDTO>(),
                    Comments = new List<TaskCommentDTO>(),
                    ElligibleAssignees = new List<TaskEligibleAssigneeDTO>(),
                    FeedBacks = new List<TaskFeedback>(),
                    RelatedTasks = new List<RelatedTaskDTO>(),
                    RequiredFeedBacks = new List<TaskRequiredFeedback>(),
                    assignment_type = (int)TaskAssignmentType.Direct,
                    store_id = userData.store,
                    store_code = userData.storecode,
                    store_description = storeInfo.description
                };
            }

            PersonDTO user = personManager.GetPersonDTOByID(userData.person_id, userData.company);
            // Same ManageTeamTasks permission as canEdit, but checked through the overload that
            // takes person and company ids instead of the loaded role permissions.
            var canBeReassigned = authManager.UserHasPermission(ModulePermission.SelmelinStore_MyTasks_ManageTeamTasks, PermissionType.Enabled, userData.person_id, userData.company, -1, true, false);
            // Actions are shown to the assignee, to editors, to the parent task's assignee, and to
            // eligible users while a drop box task is still untaken. For example, an eligible user
            // sees them until someone takes the task and then no longer does.
            var viewActions = isMe || canEdit || isMineParentTask || (isEligible && tasko.dropbox_taken == false);
            var reassignTaskEnable = authManager.UserHasPermission(ModulePermission.SelmelinStore_ReAssignTask, PermissionType.Enabled, userData.PersonRolePermissions);
            // Assignee lists come from the task's store, not the user's, so editing a task from
            // another store offers that store's people.
            var users = listManager.AvailableAssigneesFromTeam(tasko.store_id, userData.company);
            var storeusers = listManager.TodayWorkingStoreUsers(tasko.store_id, userData.company);
            var departmentOptions = listManager.SearchCompanyDepartments(userData.company);

            var rolesOptions = listManager.SearchReassignmentRoles(userData.company);

            // Reassignment candidates are resolved from the company's reassignment roles for this
            // task and store and fill AvailableAssigneesForReassign.
            var personsFromRoles = GetPersonsFromCompanyRoles(tasko.task_id, tasko.store_id, userData.company, rolesOptions);

            var myTasksApprovalRequestSTM = new MyTasksCreateEditTaskVM
            {
                pageConfig = pageConfig,
                IsEdit = show,
                CanEdit = canEdit,
                IsPersonalTask = isMyTask,
                IsTaskAssignee = isMe,
                ViewActions = viewActions,
                ManageTasksEnable = canBeReassigned,
                ReassignTasksEnable = reassignTaskEnable,
                AvailableAssigneesForReassign = personsFromRoles,
                AvailableAssignees = users,
                departmentOptions = departmentOptions,
                IsParentTaskAssignee = isMineParentTask,
                TodayWorkingStoreUsers = storeusers,
                CurrentUserDTO = user,
                TaskDTO = tasko,
                Keyid = keyid,
            };

            return myTasksApprovalRequestSTM;
        }

        /// <summary>
        /// Moves the finalize date of a task action and of the questionnaires and answers tied to
        /// its root tasks; returns false if anything throws, including when no action matches the
        /// id and company.
        /// </summary>
        public bool ChangeFinalizeDateMultipleTask(int actionID, DateTime new_finalize_date, int person_id, int companyID)
        {
            try
            {
                // FirstOrDefault gives null for an unknown id, and the switch on its status then
                // throws into the catch, returning false.
                var task_action = taskBuildRepo.GetData($"task_action_id={actionID} and company_id={companyID}").FirstOrDefault();
                // parent_task_id = 0 selects only the action's top-level tasks; their
                // questionnaires are updated further down.
                var related_traction_action_tasks = taskActionTaskBuildRepo.GetData($"parent_task_id = 0 AND task_action_id={actionID} AND company_id = {companyID}").ToList();
                // Only tasks in the Reclassified status are loaded; they are reset only when the
                // action was already published.
                var related_tasks = taskRepo.GetData($"task_action_header_id = {actionID} AND company_id = {companyID} AND status = {(int)TaskStatus.Reclassified}").ToList();
                List<Questionnaire> related_Qs;

                // Open and Overdue only take the new date. Published also reopens the action, and
                // any other status leaves the header unchanged while questionnaires are still
                // updated.
                switch (task_action.status)
                {
                    case (int)TaskActionStatus.Open:
                    case (int)TaskActionStatus.Overdue:
                        task_action.finalize_date = new_finalize_date;
                        taskBuildRepo.Update(task_action);
                        break;
                    case (int)TaskActionStatus.Published:
                        task_action.finalize_date = new_finalize_date;
                        // A published action re-enters the schedule by its due date. For example,
                        // a due date of yesterday makes it Overdue, and a due date of next week
                        // makes it Open.
                        if (task_action.due_date < DateTime.Now)
                        {
                            task_action.status = (int)TaskActionStatus.Overdue;
                        }
                        else if (task_action.due_date >= DateTime.Now)
                        {
                            task_action.status = (int)TaskActionStatus.Open;
                        }
                        taskBuildRepo.Update(task_action);

                        // Each reclassified task of a reopened action goes back to
                        // PendingDistribution so it can be handed out again.
                        foreach (var task in related_tasks)
                        {
                            task.status = (int)TaskStatus.PendingDistribution;
                            taskRepo.Update(task);
                        }
                        break;
                }

                //fetch questionnares and update
                related_Qs = questionManager.GetQuestionnairesByRelatedTasks(related_traction_action_tasks, companyID);
                // The Count check keeps the answer query's "in (...)" list non-empty; for
                // questionnaire ids 5 and 9 it reads "questionnaire_id in (5,9)".
                if (related_Qs != null && related_Qs.Count > 0)
                {
                    questionManager.UpdateTaskRelatedQuestionnaires(related_Qs, new_finalize_date);

                    //fetch answers and update
                    var answers = questionnaireAnswerRepo.GetData($"questionnaire_id in ({string.Join(",", related_Qs.Select(q => q.questionnaire_id).ToList())}) and company_id={companyID}").ToList();
                    // Every answer to those questionnaires gets the same end date as the action's
                    // new finalize date.
                    foreach (var ccans in answers)
                    {
                        ccans.end_date = new_finalize_date;
                        questionnaireAnswerRepo.Update(ccans);
                    }
                }
                return true;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MytasksService:ChangeFinalizeDateMultipleTask", "Company ID: " + companyID + "|new_finalize_date: " + new_finalize_date);
                return false;
            }

        }

        /// <summary>
        /// Submits a task action for approval after checking it is complete enough for
        /// distribution; on success the status becomes PendingApproval and a request log row is
        /// written.
        /// </summary>
        public RequestStatusChangeResult RequestTaskBuildApproval(int taskActionID, int personID, int companyID)
        {
            try
            {
                RequestStatusChangeResult serviceResponse = new RequestStatusChangeResult();
                TaskAction _action_header = taskBuildRepo.GetDataDeep(taskActionID);

                // Validation uses the deep-loaded header, so checks that look at child records
                // have the data they need.
                if (ValidateTaskAction(_action_header, ValidationType.Distribution))
                {
                    _action_header.last_user = personID;
                    _action_header.status = (int)TaskActionStatus.PendingApproval;
                    _action_header = taskBuildRepo.Update(_action_header);
                    // The log row is inserted before the returned status is checked, so it is
                    // written even when the else branch below reports a failed update.
                    taskBuildRepo.InsertRequestApprovalLog(taskActionID, personID, companyID);
                    // Confirms the status from the object the repository returned rather than from
                    // the one that was set.
                    if (_action_header.status == (int)TaskActionStatus.PendingApproval)
                    {
                        serviceResponse.requestSuccess = true;
                        serviceResponse.resultStatus = _action_header.status;
                    }
                    else
                    {
                        serviceResponse.requestSuccess = false;
                        serviceResponse.resultStatus = _action_header.status;
                        serviceResponse.messages = new List<string> { $"Failed to update field Status" };
                    }

                }
                else
                {
                    // The unchanged current status is echoed back so the caller can show the state
                    // the action remains in.
                    serviceResponse.requestSuccess = false;
                    serviceResponse.resultStatus = _action_header.status;
                    serviceResponse.messages = new List<string> { "Object State not valid for distribution.Please check all fields" };
                }
                return serviceResponse;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:" + this.GetType().Name + ":" + MethodBase.GetCurrentMethod().Name, "taskActionID: " + taskActionID + " |PersonID: " + personID + " |CompanyID: " + companyID);
                // Null means an exception occurred, which callers must tell apart from a failed
                // validation.
                return null;
            }
        }

        /// <summary>
        /// Single-step approval: validates, records an Approved decision with the comment, and
        /// queues the action. Unlike ApproveTaskAction, it sends no mail.
        /// </summary>
        public ApprovalActionResponse ApproveTask(int taskActionID, string comments, int personID, int companyID)
        {
            try
            {
                ApprovalActionResponse serviceResponse;

                // Find loads the header without children, unlike the deep load used by the request
                // and two-step approval paths.
                TaskAction _action_header = taskBuildRepo.Find(taskActionID);

                if (ValidateTaskAction(_action_header, ValidationType.Distribution))
                {
                    // The decision row is written before the status update, so it stays even if
                    // the update below does not produce a Queued header.
                    personApprovalRepo.Insert(new TaskActionHeaderPersonApproval
                    {
                        approval_result = (int)ApprovalResult.Approved,
                        approval_date = DateTime.Now,
                        rejection_comment = comments,
                        task_action_id = taskActionID,
                        approval_user = personID,
                        company_id = companyID
                    });

                    _action_header.last_user = personID;
                    // Queued is the status that GetTaskActionsQueued later picks up.
                    _action_header.status = (int)TaskActionStatus.Queued;
                    _action_header = taskBuildRepo.Update(_action_header);

                    if (_action_header != null && _action_header.status == (int)TaskActionStatus.Queued)
                    {
                        serviceResponse = new ApprovalActionResponse
                        {
                            requestSuccess = true,
                            resultStatus = _action_header.status,
                            messages = new List<string> { "Object not valid for distribution" }
                        };
                    }
                    else
                    {
                        serviceResponse = new ApprovalActionResponse
                        {
                            requestSuccess = false,
                            resultStatus = 0,
                            messages = new List<string> { "Failed to parse updated values" }
                        };
                    }

                }
                else
                {
                    serviceResponse = new ApprovalActionResponse
                    {
                        requestSuccess = false,
                        messages = new List<string> { "Object not valid for distribution" }
                    };
                }
                return serviceResponse;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:" + this.GetType().Name + ":" + MethodBase.GetCurrentMethod().Name, "taskActionID: " + taskActionID + " |PersonID: " + personID + " |CompanyID: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// Single-step rejection: validates, records a NotApproved decision with the comment, and
        /// sends the action back to InProgress. It sends no mail.
        /// </summary>
        public ApprovalActionResponse RejectTask(int taskActionID, string comments, int personID, int companyID)
        {
            try
            {
                ApprovalActionResponse serviceResponse;

                TaskAction _action_header = taskBuildRepo.Find(taskActionID);

                if (ValidateTaskAction(_action_header, ValidationType.Distribution))
                {
                    // Comments are stored in rejection_comment on both the approval and rejection
                    // paths.
                    personApprovalRepo.Insert(new TaskActionHeaderPersonApproval
                    {
                        approval_result = (int)ApprovalResult.NotApproved,
                        approval_date = DateTime.Now,
                        rejection_comment = comments,
                        task_action_id = taskActionID,
                        approval_user = personID,
                        company_id = companyID
                    });

                    _action_header.last_user = personID;
                    // The header takes the TaskStatus.InProgress value, and the success check
                    // below compares against the same value.
                    _action_header.status = (int)TaskStatus.InProgress;
                    _action_header = taskBuildRepo.Update(_action_header);

                    if (_action_header != null && _action_header.status == (int)TaskStatus.InProgress)
                    {
                        serviceResponse = new ApprovalActionResponse
                        {
                            requestSuccess = true,
                            resultStatus = _action_header.status,
                            messages = new List<string> { "Object not valid for distribution" }
                        };
                    }
                    else
                    {
                        serviceResponse = new ApprovalActionResponse
                        {
                            requestSuccess = false,
                            resultStatus = 0,
                            messages = new List<string> { "Failed to parse updated values" }
                        };
                    }

                }
                else
                {
                    serviceResponse = new ApprovalActionResponse
                    {
                        requestSuccess = false,
                        messages = new List<string> { "Object not valid for distribution" }
                    };
                }
                return serviceResponse;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:" + this.GetType().Name + ":" + MethodBase.GetCurrentMethod().Name, "taskActionID: " + taskActionID + " |PersonID: " + personID + " |CompanyID: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// First half of the two-step approval. It deep-loads the header into the ref parameter
        /// and, if it is valid for distribution, records the Approved decision; ApproveTaskAction
        /// must then be called with that header.
        /// </summary>
        public ApprovalActionResponse PrepareToApproveTaskAction(int taskActionID, string comments, int personID, int companyID, ref TaskAction header)
        {
            try
            {
                ApprovalActionResponse serviceResponse = new ApprovalActionResponse();

                // The header is assigned before validation, so the caller receives it even when
                // validation fails.
                header = taskBuildRepo.GetDataDeep(taskActionID);

                // On success the returned response is the one constructed above, without setting
                // any field. On failure requestSuccess is false with a message, so callers should
                // check it before going on to ApproveTaskAction.
                if (ValidateTaskAction(header, ValidationType.Distribution))
                {
                    personApprovalRepo.Insert(new TaskActionHeaderPersonApproval
                    {
                        approval_result = (int)ApprovalResult.Approved,
                        approval_date = DateTime.Now,
                        rejection_comment = comments,
                        task_action_id = taskActionID,
                        approval_user = personID,
                        company_id = companyID
                    });
                }
                else
                {
                    serviceResponse = new ApprovalActionResponse
                    {
                        requestSuccess = false,
                        messages = new List<string> { "Object not valid for distribution" }
                    };
                }
                // A null return means an exception, and the ref header may then still be null.
                return serviceResponse;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:" + this.GetType().Name + ":" + MethodBase.GetCurrentMethod().Name, "taskActionID: " + taskActionID + " |PersonID: " + personID + " |CompanyID: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// Second half of the two-step approval: queues the header from PrepareToApproveTaskAction
        /// and mails the creator that it was approved.
        /// </summary>
        public ApprovalActionResponse ApproveTaskAction(TaskAction header, int personID)
        {
            try
            {
                ApprovalActionResponse serviceResponse = new ApprovalActionResponse();

                header.last_user = personID;
                header.status = (int)TaskActionStatus.Queued;
                // The header is replaced by the repository's returned copy. If that is null,
                // building the mail below throws and the method returns null.
                header = taskBuildRepo.Update(header);

                if (header != null && header.status == (int)TaskActionStatus.Queued)
                {
                    serviceResponse = new ApprovalActionResponse
                    {
                        requestSuccess = true,
                        resultStatus = header.status,
                        messages = new List<string> { "Object not valid for distribution" }
                    };
                }
                else
                {
                    serviceResponse = new ApprovalActionResponse
                    {
                        requestSuccess = false,
                        resultStatus = 0,
                        messages = new List<string> { "Failed to parse updated values" }
                    };
                }

                // Mail goes out whether or not the status check above succeeded, with Approved as
                // the result and an empty reason.
                OldMessenger.SendTaskRequestMails(header.task_action_id, header.title, personID,header.create_user, (int)ApprovalResult.Approved, "");

                return serviceResponse;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:" + this.GetType().Name + ":" + MethodBase.GetCurrentMethod().Name, "PersonID: " + personID);
                return null;
            }
        }

        /// <summary>
        /// Rejects without validating the action first: records the NotApproved decision, returns
        /// the action to InProgress, and mails the creator the reason.
        /// </summary>
        public ApprovalActionResponse RejectTaskAction(int taskActionID, string reason_rejected, int personID, int companyID)
        {
            try
            {
                ApprovalActionResponse serviceResponse;
                TaskAction _action_header = taskBuildRepo.Find(taskActionID);
                // Find returning null would make the status assignment below throw, but the
                // decision row is already inserted by then.
                personApprovalRepo.Insert(new TaskActionHeaderPersonApproval
                {
                    approval_result = (int)ApprovalResult.NotApproved,
                    approval_date = DateTime.Now,
                    rejection_comment = reason_rejected,
                    task_action_id = taskActionID,
                    approval_user = personID,
                    company_id = companyID
                });

                _action_header.last_user = personID;
                _action_header.status = (int)TaskStatus.InProgress;
                _action_header = taskBuildRepo.Update(_action_header);

                if (_action_header != null && _action_header.status == (int)TaskStatus.InProgress)
                {
                    serviceResponse = new ApprovalActionResponse
                    {
                        requestSuccess = true,
                        resultStatus = _action_header.status
                    };

                    // Mail is sent only on a confirmed InProgress status and carries the rejection
                    // reason to the creator.
                    OldMessenger.SendTaskRequestMails(_action_header.task_action_id, _action_header.title, personID, _action_header.create_user, (int)ApprovalResult.NotApproved, reason_rejected);
                }
                else
                {
                    serviceResponse = new ApprovalActionResponse
                    {
                        requestSuccess = false,
                        resultStatus = 0,
                        messages = new List<string> { "Failed to parse updated values" }
                    };
                }

                

                

                return serviceResponse;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:" + this.GetType().Name + ":" + MethodBase.GetCurrentMethod().Name, "taskActionID: " + taskActionID + " |PersonID: " + personID + " |CompanyID: " + companyID);
                return null;
            }

        }

        /// <summary>
        /// Passes the action and company ids straight to the build repository.
        /// </summary>
        public bool IsTaskActionPublished(int taskActionID, int companyID)
        {
            return taskBuildRepo.IsTaskActionPublished(taskActionID, companyID);
        }

        /// <summary>
        /// Forwards each expectation flag unchanged to the build repository, which decides what the
        /// header meta includes.
        /// </summary>
        public TaskActionMeta GetTaskBuildHeaderMeta(int taskActionID, bool departmentExpected, bool targetsExpected, bool categoryExpected, bool expectSchedule, bool expectReview, bool expectReassigners, bool expectCustomAllRoles)
        {
            return taskBuildRepo.GetTaskBuildHeaderMeta(taskActionID, departmentExpected, targetsExpected, categoryExpected, expectSchedule, expectReview, expectReassigners, expectCustomAllRoles );
        }

        /// <summary>
        /// Forwards the action, company and questionnaire type to the action task repository.
        /// </summary>
        public List<TaskActionTaskQuestionnairesMeta> GetTaskBuildTasksQuestionnairesMeta(int taskActionID, int companyID, QuestionnaireType type)
        {
            return taskActionTaskBuildRepo.GetTaskBuildTasksQuestionnairesMeta(taskActionID, companyID, type);
        }

        /// <summary>
        /// Stores the TaskStatus value in the header and saves it; true means the repository
        /// returned an entity.
        /// </summary>
        public bool UpdateTaskActionStatus(TaskAction taskAction, TaskStatus status)
        {
            taskAction.status = (int)status;

            return taskBuildRepo.Update(taskAction) != null ? true : false;
        }

        /// <summary>
        /// Copies only the file data, name and extension of an action-level material into a
        /// TaskMaterial; ids of 0 or below return null without a lookup.
        /// </summary>
        public TaskMaterial GetActionSupportiveMaterialForCompanyTask(int record_id)
        {
            try
            {
                if (record_id > 0)
                {
                    TaskActionSupportMaterial materialEntityResult = taskBuildRepo.taskActionSupportMaterialRepo.Find(record_id);

                    return new TaskMaterial
                    {
                        file_data = materialEntityResult.file_data,
                        file_name = materialEntityResult.file_name,
                        file_extension = materialEntityResult.file_extension
                    };

                }
                return null;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:" + this.GetType().Name + ":" + MethodBase.GetCurrentMethod().Name, "Record ID: " + record_id);
                return null;
            }
        }

        /// <summary>
        /// Returns a material in the TaskActionSupportMaterial shape from either store. Task
        /// materials are copied field by field, with material_id mapped to record_id, and action
        /// materials are returned as found.
        /// </summary>
        public TaskActionSupportMaterial GetSupportiveMaterial(int record_id, int companyID, bool is_action_material = false)
        {
            try
            {
                if (record_id > 0)
                {
                    // False, the default, looks in task materials; true looks in action support
                    // materials. The same id can therefore mean different records.
                    if (is_action_material == false)
                    {
                        TaskMaterial materialEntityResult = taskRepo.materials.Find(record_id);

                        return new TaskActionSupportMaterial
                        {
                            record_id = materialEntityResult.material_id,
                            file_data = materialEntityResult.file_data,
                            file_name = materialEntityResult.file_name,
                            file_extension = materialEntityResult.file_extension
                        };
                    }
                    else
                    {
                        return taskBuildRepo.taskActionSupportMaterialRepo.Find(record_id);
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:" + this.GetType().Name + ":" + MethodBase.GetCurrentMethod().Name, "Material ID: " + record_id);
                return null;
            }
        }

        /// <summary>
        /// Performs the same lookup as GetSupportiveMaterial, without the company parameter, and
        /// logs under a fixed class and method label.
        /// </summary>
        public TaskActionSupportMaterial GetSupportiveMaterialByApi(int record_id, bool is_action_material = false)
        {
            try
            {
                if (record_id > 0)
                {
                    if (is_action_material == false)
                    {
                        TaskMaterial materialEntityResult = taskRepo.materials.Find(record_id);

                        return new TaskActionSupportMaterial
                        {
                            record_id = materialEntityResult.material_id,
                            file_data = materialEntityResult.file_data,
                            file_name = materialEntityResult.file_name,
                            file_extension = materialEntityResult.file_extension
                        };
                    }
                    else
                    {
                        return taskBuildRepo.taskActionSupportMaterialRepo.Find(record_id);
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksActionService:GetSupportiveMaterial", "Material ID: " + record_id);
                return null;
            }
        }

        /// <summary>
        /// Deletes by building a stub entity that carries only the record id, so the repository's
        /// Delete must work from the key alone.
        /// </summary>
        public bool DeleteSupportMaterial(int recordID, int companyID)
        {
            try
            {
                tasupportMaterialRepo.Delete(new TaskActionSupportMaterial { record_id = recordID, });
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:" + this.GetType().Name + ":" + MethodBase.GetCurrentMethod().Name, "RecordID: " + recordID + " |CompanyID: " + companyID);
                return false;
            }
        }

        public string MaterialSmartAttachInfo(string fileName, int recordID)
        {
            return taskBuildRepo.MaterialSmartAttachInfo(fileName, recordID);
        }

        /// <summary>
        /// Gets the distribution candidates and then deep-loads each by id, making one extra load
        /// per action. Exceptions are not caught here and reach the caller.
        /// </summary>
        public List<TaskAction> GetTaskActionsForDistribution()
        {
            var taskActions_temp = taskBuildRepo.GetTaskActionsForDistribution();
            var taskActions = new List<TaskAction>();

            if (taskActions_temp != null)
            {
                taskActions_temp.ForEach(action => 
                {
                    // The deep load brings in child records that the repository's list does not
                    // carry.
                    taskActions.Add(taskBuildRepo.GetDataDeep(action.task_action_id));
                });
            }

            return taskActions;
        }

        /// <summary>
        /// Returns the build repository's list of candidate task actions unchanged.
        /// </summary>
        public List<TaskAction> GetCandidateForClosingTaskActions()
        {
            return taskBuildRepo.GetCandidateForClosingTaskActions();
        }

        /// <summary>
        /// Same pattern as GetTaskActionsForDistribution for queued actions, but any failure is
        /// logged and returns null instead of a partial list.
        /// </summary>
        public List<TaskAction> GetTaskActionsQueued()
        {
            try
            {
                var taskActions_temp = taskBuildRepo.GetTaskActionsQueued();
                var taskActions = new List<TaskAction>();

                if (taskActions_temp != null)
                {
                    taskActions_temp.ForEach(action =>
                    {
                        taskActions.Add(taskBuildRepo.GetDataDeep(action.task_action_id));
                    });
                }

                return taskActions;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:" + this.GetType().Name + ":" + MethodBase.GetCurrentMethod().Name, string.Empty);
                return null;
            }
        }

        /// <summary>
        /// Passes the action and company ids straight to the action task repository.
        /// </summary>
        public List<TaskActionTask> GetByTaskActionID(int task_action_id, int CompanyID)
        {
            return taskActionTaskBuildRepo.GetByTaskActionID(task_action_id, CompanyID);
        }

        /// <summary>
        /// Returns watchers for the actions named in action_ids, passed on unchanged to the
        /// repository.
        /// </summary>
        public List<TaskActionWatcher> GetWatchersFromActions(string action_ids)
        {
            try
            {
                // A null or blank string is thrown on purpose so that it goes through the same
                // log-and-return-null path as other failures.
                if (String.IsNullOrWhiteSpace(action_ids))
                    throw new NullReferenceException();

                return taskBuildRepo.GetTaskActionWatchersFromActions(action_ids);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:" + this.GetType().Name + ":" + MethodBase.GetCurrentMethod().Name, string.Empty);
                return null;
            }
        }

        /// <summary>
        /// Returns watchers of one action; unlike GetWatchersFromActions, a failure yields an empty
        /// list rather than null.
        /// </summary>
        public List<TaskActionWatcher> GetWatchersForSpecificAction(int task_action_id)
        {
            try
            {
                return taskBuildRepo.GetTaskActionWatchersFromSpecificAction(task_action_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:" + this.GetType().Name + ":" + MethodBase.GetCurrentMethod().Name, string.Empty);
                // An empty list lets callers loop over the result without a null check.
                return new List<TaskActionWatcher>();
            }
        }

        /// <summary>
        /// Marks each watcher as having received the action start mail and saves it. The input
        /// objects are changed in place and the returned list holds the repository's saved copies.
        /// </summary>
        public List<TaskActionWatcher> UpdateTaskActionForActionStartMail(List<TaskActionWatcher> watchers)
        {
            try
            {
                List<TaskActionWatcher> updatedWathcers = new List<TaskActionWatcher>();
                foreach (var w in watchers)
                {
                    // If a later save throws, the method returns null, although watchers saved
                    // before it keep the flag.
                    w.email_action_live = true;
                    updatedWathcers.Add(taskBuildRepo.UpdateTaskActionWatcher(w));
                }
                return updatedWathcers;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:" + this.GetType().Name + ":" + MethodBase.GetCurrentMethod().Name, string.Empty);
                return null;
            }
        }

        /// <summary>
        /// Same as UpdateTaskActionForActionStartMail but sets the midlife mail flag instead.
        /// </summary>
        public List<TaskActionWatcher> UpdateTaskActionForActionMidlifeMail(List<TaskActionWatcher> watchers)
        {
            try
            {
                List<TaskActionWatcher> updatedWathcers = new List<TaskActionWatcher>();
                foreach (var w in watchers)
                {
                    w.email_action_midlife = true;
                    updatedWathcers.Add(taskBuildRepo.UpdateTaskActionWatcher(w));
                }
                return updatedWathcers;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksActionService:UpdateTaskActionForActionStartMail", string.Empty);
                return null;
            }
        }

        /// <summary>
        /// Returns person ids to email about a task action: the users who recorded approval
        /// decisions on it, or, if there are none, every gatekeeper of the action's company.
        /// </summary>
        public List<int> getReceipientsDetailsForSendingEmails(TaskAction task)
        {
            var approval_ids = new List<TaskActionHeaderPersonApproval>();
            var receivers = new List<int>();
            // Approval rows are loaded by action and company; a person with several rows appears
            // once per row, since no duplicates are removed.
            approval_ids = this.GetDataDeep(task.task_action_id, task.company_id);

            if (approval_ids != null && approval_ids.Count > 0)
            {
                foreach (var data in approval_ids)
                {
                    receivers.Add(data.approval_user);
                }
            }

            else
            {
                // Fallback recipients, used when the action has no approval rows at all: for
                // example, a fresh action with no decisions mails all company gatekeepers.
                CompanyManager compService = new CompanyManager(this.db);
                foreach (var data in compService.GetAllGateKeepers(task.company_id))
                {
                    receivers.Add(data.person_id);
                }
            }

            return receivers;
        }
        /// <summary>
        /// Returns three percentages from the first stats row, in this order: not doable, done,
        /// overdue, each as a share of sum_tasks.
        /// </summary>
        public List<double> getStatsForSendingEmails(TaskAction task)
        {
            var stats = this.GetStats(task.task_action_id);

            var real_stats = new List<double>();

            try
            {
                // Rounding to two decimals happens before multiplying by 100, so results are
                // whole-number percentages: 2 of 3 tasks gives 0.6667, rounded to 0.67, shown as
                // about 67.
                real_stats.Add(Math.Round(((double)stats[0].notdoable_tasks/ stats[0].sum_tasks), 2) * 100);
                real_stats.Add(Math.Round(((double)stats[0].done_tasks / stats[0].sum_tasks), 2) * 100);
                real_stats.Add(Math.Round(((double)stats[0].overdue_tasks / stats[0].sum_tasks), 2) * 100);
            }
            catch (DivideByZeroException ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Daemon", "Task Action has no tasks");
                return real_stats;
            }

            return real_stats;
        }
    }
}
