using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Web;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Messaging;
using SELMELIN.Data.Repositories;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Campaign;
using SELMELIN.POCOs.Company;
using static SELMELIN.POCOs.Enums;
using SELMELIN.POCOs.Notifications;
using SELMELIN.POCOs.Profile;
using SELMELIN.POCOs.Tasks;
using SELMELIN.Utilities;

namespace SELMELIN.Data.Services
{
    using Notification = SELMELIN.POCOs.Notifications.Notification;
    /// <summary>
    /// Instances are built with one of five constructors, and which fields get set depends on the
    /// constructor. A method that reaches an unset field throws a NullReferenceException, which
    /// most methods catch, log and turn into their default result.
    /// </summary>
    public class MyTasksService
    {
        /// <summary>
        /// The context handed to every CompanyManager, PersonManager, QuestionnaireManager and
        /// listManager created inside methods, and to the repositories that accept one. Only the
        /// first two constructors set it.
        /// </summary>
        private ApplicationDbContext db { get; set; }

        /// <summary>
        /// Main connection string, kept so the constructors can pass it to each repository they
        /// build on the main database.
        /// </summary>
        private string dbconnstr { get; set; }

        /// <summary>
        /// Provider name that goes with dbconnstr into each main-database repository.
        /// </summary>
        private string dbprovider { get; set; }

        /// <summary>
        /// Built on the files connection, not the main one, and used for every notification
        /// dispatch and removal in this class.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }

        #region Tasks Task Functions

        //REPOSITORIES
        private TaskRepository taskRepo { get; set; }

        /// <summary>
        /// Direct access to assignee rows. Several methods read the first row for a task through
        /// it, while others use taskRepo.GetAssigneeBytTaskID or taskRepo.assignees for the same
        /// data.
        /// </summary>
        private TaskAssigneeRepository taskAssigneeRepo { get; set; }

        /// <summary>
        /// Receives the event rows written by InsertActionsHistory and the start/stop entries
        /// written through LogStartStopAction.
        /// </summary>
        private TaskHistoryRepository taskHistoryRepo { get; set; }

        /// <summary>
        /// Stores comments that need an explicit type, such as the CanNotBeDone comments, plus read
        /// markers and soft deletes. Ordinary comments go through taskRepo.InsertCommentToTask
        /// instead.
        /// </summary>
        private TaskCommentRepository taskCommentRepo { get; set; }

        /// <summary>
        /// Holds one reason row per not-doable report, linked through comment_id to the comment
        /// that carries the same text.
        /// </summary>
        private TaskNotDoableReasonRepository taskNotDoableReasonRepo { get; set; }

        /// <summary>
        /// Reads overview counts and task lists for task actions. Only the first, second and fourth
        /// constructors set it.
        /// </summary>
        private TaskActionDetailsRepository taskActDetailsRepo { get; set; }

        /// <summary>
        /// Reads and updates task action headers: watchers, due dates and the action history
        /// entries.
        /// </summary>
        private TaskActionRepository taskActionRepo { get; set; }

        /// <summary>
        /// Holds feedback metadata rows on the main connection; the matching rows with file bytes
        /// go to taskFeedbackRepoData.
        /// </summary>
        private TaskFeedbackRepository taskFeedbackRepo { get; set; }

        /// <summary>
        /// Built on the files connection. It stores and reads the feedback rows that carry file
        /// bytes, and only the first and third constructors set it.
        /// </summary>
        private SELMELIN.Data.Repositories.Classes.TaskFeedbackRepoData taskFeedbackRepoData { get; set; }

        /// <summary>
        /// Loads task actions and the stored bytes of supportive materials. Only the first and
        /// second constructors set it.
        /// </summary>
        private MyTasksActionService taskActionService { get; set; }

        /// <summary>
        /// Reads task role rows per action task. Only the first constructor sets it.
        /// </summary>
        private TaskActionTaskRoleRepository taskActionRoleRepo { get; set; }

        #endregion "Tasks Task Functions"

        #region Constructors

        /// <summary>
        /// Builds every repository and service, so all methods can run on an instance made this
        /// way. Each repository receives a column name as its last string argument, and the
        /// repositories that accept a context share dbCtx with the managers.
        /// </summary>
        public MyTasksService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles, ApplicationDbContext dbCtx)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;

            // Notifications live on the files connection, the same one used for feedback file
            // data.
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);

            taskRepo = new TaskRepository(dbconnstr, dbprovider, dbConnStringFiles, dbProviderFiles, "task_id", dbCtx);

            taskAssigneeRepo = new TaskAssigneeRepository(dbconnstr, dbprovider, "record_id");

            taskHistoryRepo = new TaskHistoryRepository(dbconnstr, dbprovider, "record_id");

            taskCommentRepo = new TaskCommentRepository(dbconnstr, dbprovider, "record_id");

            taskNotDoableReasonRepo = new TaskNotDoableReasonRepository(dbconnstr, dbprovider, "row_id");

            taskActDetailsRepo = new TaskActionDetailsRepository(dbconnstr, dbprovider, "");

            taskActionRepo = new TaskActionRepository(dbconnstr, dbprovider, "task_action_id", dbCtx);

            taskFeedbackRepo = new TaskFeedbackRepository(dbconnstr, dbprovider, "feedback_id");

            taskFeedbackRepoData = new SELMELIN.Data.Repositories.Classes.TaskFeedbackRepoData(dbConnStringFiles, dbProviderFiles, "feedback_id");

            taskActionService = new MyTasksActionService(dbconnstr, dbprovider, dbCtx);

            this.db = dbCtx;

            taskActionRoleRepo = new TaskActionTaskRoleRepository(dbconnstr, dbprovider, "record_id");
        }
        /// <summary>
        /// Takes ready-made repositories. notificationsSrv, taskNotDoableReasonRepo,
        /// taskActionRepo, taskFeedbackRepoData and taskActionRoleRepo stay null, so methods that
        /// notify, record not-doable reasons or touch action headers end in their catch blocks.
        /// </summary>
        public MyTasksService(TaskRepository taskRepo, TaskAssigneeRepository taskAssigneeRepo, TaskHistoryRepository taskHistoryRepo, TaskCommentRepository taskCommentRepo, TaskActionDetailsRepository taskActDetailsRepo, TaskFeedbackRepository taskFeedbackRepo, MyTasksActionService taskActionService, ApplicationDbContext dbCtx)
        {
            this.taskRepo = taskRepo;

            this.taskAssigneeRepo = taskAssigneeRepo;

            this.taskHistoryRepo = taskHistoryRepo;

            this.taskCommentRepo = taskCommentRepo;

            this.taskActDetailsRepo = taskActDetailsRepo;

            this.taskFeedbackRepo = taskFeedbackRepo;

            this.taskActionService = taskActionService;

            db = dbCtx;
        }

        /// <summary>
        /// Builds repositories without a context: db, taskActDetailsRepo, taskActionService and
        /// taskActionRoleRepo stay null, so managers created inside methods receive a null context.
        /// The history, assignee and comment repositories receive 'task_id' where the first
        /// constructor passes 'record_id'.
        /// </summary>
        public MyTasksService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;

            taskRepo = new TaskRepository(dbconnstr, dbprovider, "task_id");

            taskHistoryRepo = new TaskHistoryRepository(dbconnstr, dbprovider, "task_id");

            taskAssigneeRepo = new TaskAssigneeRepository(dbconnstr, dbprovider, "task_id");

            taskCommentRepo = new TaskCommentRepository(dbconnstr, dbprovider, "task_id");

            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);

            taskNotDoableReasonRepo = new TaskNotDoableReasonRepository(dbconnstr, dbprovider, "row_id");

            taskActionRepo = new TaskActionRepository(dbconnstr, dbprovider, "task_action_id");

            taskFeedbackRepoData = new SELMELIN.Data.Repositories.Classes.TaskFeedbackRepoData(dbConnStringFiles, dbProviderFiles, "feedback_id");

            this.taskFeedbackRepo = new TaskFeedbackRepository(dbconnstr, dbprovider, "feedback_id");
        }

        /// <summary>
        /// Sets only taskActDetailsRepo. Only methods that need nothing else can run on an instance
        /// built this way, such as GetActionOverviewByActionID and SearchCompanyTasksOverview.
        /// </summary>
        public MyTasksService(TaskActionDetailsRepository TaskActionDetailsRepo)
        {
            taskActDetailsRepo = TaskActionDetailsRepo;
        }

        /// <summary>
        /// Sets only taskRepo. Plain repository lookups work, while history writes and
        /// notifications fail inside their try blocks.
        /// </summary>
        public MyTasksService(TaskRepository TaskRepo)
        {
            taskRepo = TaskRepo;
        }

        #endregion Constructors

        #region Currently Used Stored Procedures

        /// <summary>
        /// Returns the id of the questionnaire answer linked to the task, creating one through
        /// QuestionnaireManager when none exists yet. A result of 0 means the task needs no
        /// questionnaire or the answer could not be created. Nothing here is caught, so repository
        /// errors reach the caller.
        /// </summary>
        public int GetQuestionnaireAnswerForTask(int taskID, int personID, int companyID)
        {
            int answerID = taskRepo.GetQuestionnaireAnswerIDByTaskID(taskID, companyID);
            // A positive id means an answer already exists, so no new one is demanded.
            if (answerID > 0)
            {
                return answerID;
            }
            else
            {
                int questionnaireID = taskRepo.GetQuestionnaireIDRequiredForTaskCompletion(taskID, companyID);
                var StoreID = taskRepo.GetStoreIDByTaskID(taskID, companyID);
                // A questionnaire id of 0 means completion requires no questionnaire, and no
                // answer is created.
                if (questionnaireID == 0)
                {
                    return 0;
                }
                QuestionnaireManager man = new QuestionnaireManager(db);

                // Demands an answer for this person, store and company with the task id attached.
                // On success the response message carries the new answer id.
                var response = man.DemandQuestionnaireAnswer(questionnaireID, personID, StoreID, companyID, false, taskID);
                if (response.success)
                {
                    // int.Parse throws a FormatException if the message is not a whole number, and
                    // that exception reaches the caller.
                    return int.Parse(response.message);
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Saves a quick response, records a TaskResponse event and then completes the task in the
        /// same call. The returned value is CompleteTask's: true when every completion step ran.
        /// </summary>
        public bool UpdateQuickResponse(CompanyTaskUserResponse data, int personID, int companyID, string platformname)
        {
            taskRepo.UpdateQuickResponse(data, personID, companyID);
            InsertActionsHistory(new TaskHistory()
            {
                person_id = personID,
                company_id = companyID,
                action_date = DateTime.Now,
                action_type = (int)MyTasksEvent.TaskResponse,
                task_id = data.task_id
            });

            // The empty fullname means completion notices describe the person only by employee
            // code. For example, code 'E7' gives 'E7 - ', and no code gives an empty description.
            return CompleteTask(personID, companyID, "", data.task_id, platformname);
        }

        /// <summary>
        /// API twin of UpdateQuickResponse. It completes through CompleteTaskAPI with platform
        /// 'Mobile', so store managers are not told about the completion.
        /// </summary>
        public bool UpdateQuickResponsebyApi(CompanyTaskUserResponse data, int personID, int companyID)
        {
            taskRepo.UpdateQuickResponse(data, personID, companyID);
            InsertActionsHistory(new TaskHistory()
            {
                person_id = personID,
                company_id = companyID,
                action_date = DateTime.Now,
                action_type = (int)MyTasksEvent.TaskResponse,
                task_id = data.task_id
            });

            return CompleteTaskAPI(personID, companyID, "", data.task_id, "Mobile");
        }

        /// <summary>
        /// Stores the minutes worked on a task and returns the repository's result. Any exception
        /// also returns 0, so a 0 from the repository and a failure look the same to the caller.
        /// </summary>
        public Int32 UpdateActualTime(Int32 task_id, Int32 minutes)
        {
            try
            {
                return taskRepo.UpdateActualTimeOfTask(task_id, minutes);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:UpdateActualTime", "Task ID: " + task_id);
                return 0;
            }
        }

        /// <summary>
        /// Ids below 1 return null without a lookup. Otherwise the action comes from
        /// MyTasksActionService, with false as its second argument.
        /// </summary>
        public TaskAction GetTaskActionForTask(int taskActionID)
        {
            try
            {
                if (taskActionID < 1) { return null; }

                return taskActionService.GetTaskAction(taskActionID, false);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:GetTaskBuild", "taskActionID: " + taskActionID);
                return null;
            }
        }
        /// <summary>
        /// Returns the task's history rows, or null when the repository throws, so callers have to
        /// treat null as an error rather than as an empty history.
        /// </summary>
        public List<TaskHistoryDTO> LoadTaskHistory(Int32 task_id)
        {
            try
            {
                return this.taskRepo.LoadTaskHistory(task_id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:LoadTaskHistory", "Task ID: " + task_id);
                return null;
            }
        }
        /// <summary>
        /// Sends a task back from review. It puts the task through the same repository StartTask
        /// used when work begins, stores the rejection comment, records a RejectedTask event and
        /// tells the assignee. Any exception returns false, and steps already done stay done.
        /// </summary>
        public bool RejectTask(Int32 personID, Int32 companyID, Int32 task_id, string comments)
        {
            try
            {
                #region "TASK STATUS"

                // First throws when no row matches the id, so an unknown task ends in the catch
                // block before any change is made.
                var taskToSearch = taskRepo.GetData("task_id = " + task_id).ToList().First();

                // The rejection is applied by restarting the task with the row just loaded.
                taskRepo.StartTask(companyID, taskToSearch, personID);

                #endregion "TASK STATUS"

                // The rejection text becomes a task comment with 20 as the first argument and the
                // front-end flag set to true; other comment paths in this class pass 30 or 15.
                taskRepo.InsertCommentToTask(20, task_id, comments, companyID, personID, true);

                InsertActionsHistory(new TaskHistory()
                {
                    person_id = personID,
                    company_id = companyID,
                    action_date = DateTime.Now,
                    action_type = (int)MyTasksEvent.RejectedTask,
                    task_id = task_id
                });

                // Returns 0 when the task has no assignee, and the notification below is still
                // dispatched to that target.
                var TaskAssigneeID = this.getAssigneeFromTaskID(task_id);
                var TaskTitle = this.getTitleFromTaskID(task_id);
                var task_code = GetTaskCode(task_id);

                // The notification is sent with the MyTasks_Restart_Task type and a rejection text, so
                // readers filtering by type see it as a start.
                notificationsSrv.DispatchNotification(personID, TaskAssigneeID, task_id, NotificationType.MyTasks_Restart_Task, companyID, "Approval Request Rejected", task_code + " - " + TaskTitle);

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:StartTask", "PersonID: " + personID + " |CompanyID: " + companyID);
                return false;
            }
        }

        /// <summary>
        /// Moves a task into progress. A task that was PendingReview or Resolved at 100 percent
        /// first triggers a reopen notice and a questionnaire reset. A back-end restart of a
        /// FileUpload task also soft-deletes its files. Any exception returns false.
        /// </summary>
        public bool StartTask(Int32 personID, Int32 companyID, Int32 task_id, bool isFromRestartFromBackEnd = false)
        {
            try
            {
                #region "TASK STATUS"

                // Loads the task together with its assignees, because the reopen notice needs the
                // first assignee.
                Task selectedTask = taskRepo.GetTaskDetailsWithAssignee(task_id);

                // Only a finished task, PendingReview or Resolved, can need the reopen notice; a
                // task in any other status goes straight to the repository StartTask.
                if (selectedTask.status == (int)TaskStatus.PendingReview || selectedTask.status == (int)TaskStatus.Resolved)
                {
                    // completion_number 100 marks a fully completed task. A Resolved task at 80,
                    // for example, skips the notices and the questionnaire reset.
                    if (selectedTask.completion_number == 100)
                    {
                        // Assignees[0] throws when the list is empty, which sends the method to
                        // its catch block before the task is started.
                        TaskAssignee assignee = selectedTask.Assignees[0];
                        var task_code = GetTaskCode(selectedTask.task_id);

                        // When someone other than the assignee reopens the task, the assignee is
                        // told. When the assignee reopens it, the store managers are told instead.
                        if (assignee.person_id != personID)
                        {
                            notificationsSrv.DispatchNotification(new Notification(personID, assignee.person_id, selectedTask.task_id, NotificationType.TASK_DELETED, companyID,
                                "Task " + task_code + " is back to In Progress", task_code + " - " + selectedTask.title));
                        }
                        else
                        {
                            // Store managers are looked up for the task's own store, passed as a
                            // one-element list.
                            CompanyManager man = new CompanyManager(db);
                            var targetUsers = new List<int>();
                            targetUsers.Add(selectedTask.store_id);
                            var storeManagersIDs = man.getStoreManagersByStoreIDs(targetUsers, companyID).Select(x => x.user_id).ToList();

                            foreach (var userID in storeManagersIDs)
                            {
                                // The assignee is the sender of each message, and the manager list
                                // is not filtered, so an assignee who is also a store manager gets
                                // one too.
                                notificationsSrv.DispatchNotification(new Notification(assignee.person_id, userID, selectedTask.task_id, NotificationType.TASK_DELETED, companyID,
                                    "Task " + task_code + " is back to In Progress", task_code + " - " + selectedTask.title));
                            }
                        }

                        // A QuestionnaireSubmission task also has its questionnaire set back to
                        // not finished.
                        if (selectedTask.completion_type == (int)CompletionType.QuestionnaireSubmission)
                        {
                            QuestionnaireManager man = new QuestionnaireManager(db);
                            man.SetQuestionnaireNotFinished(selectedTask.questionnaire_id);
                        }
                    }
                }

                // The status change itself. It runs after the notices, so a failure here leaves
                // the notices sent and returns false.
                taskRepo.StartTask(companyID, selectedTask, personID);

                #endregion "TASK STATUS"

                // Files are cleared only on a back-end restart of a FileUpload task. A
                // front-end restart keeps the uploaded files.
                if (isFromRestartFromBackEnd == true && selectedTask.completion_type == (int)CompletionType.FileUpload)
                {
                    //... Delete all file of the task

                    string sql = $@"SELECT feedback_id FROM company_task_feedback
                                                   WHERE task_id = {task_id} and company_id = {companyID} and is_deleted=false;";

                    // Reads only the ids of this company's files for the task that are not already
                    // deleted. task_id and companyID are integers, so the interpolated text holds
                    // only digits.
                    var taskFeedbacks = taskFeedbackRepo.QueryContext<TaskFeedback>(sql).ToList();

                    // Each row is stamped with the restarting person as last_user before it is
                    // passed to Delete.
                    taskFeedbacks.ForEach(x =>
                    {
                        x.last_user = personID;
                        taskFeedbackRepo.Delete(x);
                    });

                    // Clears the task's file-uploaded flag once its files are gone.
                    taskRepo.updateFileUploadedStatus(companyID, task_id, personID, false);
                }

                #region "HISTORY ACTION AND LOGGING"
                InsertActionsHistory(new TaskHistory()
                {
                    person_id = personID,
                    company_id = companyID,
                    action_date = DateTime.Now,
                    action_type = (int)MyTasksEvent.StartTask,
                    task_id = task_id
                });
                // Adds a start entry to the start/stop log; StopTask, AcceptReviewTask and the
                // completion methods later write StopTask entries there. Unlike
                // InsertActionsHistory, this call has no try block of its own, so an exception
                // here returns false after the task has already been started.
                taskHistoryRepo.LogStartStopAction(task_id, MyTasksEvent.StartTask, personID, companyID);

                #endregion "HISTORY ACTION AND LOGGING"
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:StartTask", "PersonID: " + personID + " |CompanyID: " + companyID);
                return false;
            }
        }

        /// <summary>
        /// Insert Comments to Task
        /// </summary>
        /// <param name="task_id"></param>
        /// <param name="comment"></param>
        /// <param name="company_id"></param>
        /// <param name="person_id"></param>
        /// <param name="store_id"></param>
        /// <param name="username"></param>
        /// <param name="IsFront"></param>
        /// <returns></returns>
        public TaskCommentDTO InsertTaskToComment(Int32 task_id, string comment, Int32 company_id, Int32 person_id, Int32 store_id, string username, bool IsFront = false)
        {
            // These managers and the task code are created before the try block, so a failure
            // while building them reaches the caller instead of returning null.
            CompanyManager man = new CompanyManager(db);
            var task_code = GetTaskCode(task_id);

            PersonManager pMan = new PersonManager(db);
            string personDesc = string.Empty;

            try
            {
                // The CommentedTask event is written before the comment itself, so the event
                // exists even when the insert that follows fails.
                InsertActionsHistory(new TaskHistory()
                {
                    company_id = company_id,
                    action_date = DateTime.Now,
                    action_type = (int)MyTasksEvent.CommentedTask,
                    task_id = task_id,
                    person_id = person_id
                });
                // Uses 30 as the first argument, the same as InsertCommentToTask.
                var record = this.taskRepo.InsertCommentToTask(30, task_id, comment, company_id, person_id, IsFront);
                // The assignee may be null for an unassigned task; the checks below handle that
                // case.
                var assignee = taskRepo.GetAssigneeBytTaskID(task_id);
                // Managers of the store_id passed by the caller, which need not be the task's own
                // store.
                List<int> target_users = man.GetStoreManagersByStoreAndCompanyID(store_id, company_id);

                // The author's label is 'code - First Last' when an employee code exists and
                // 'First Last' otherwise. A null person throws, and the method then returns null
                // even though the comment is already saved.
                Person matchedPerson = pMan.GetPersonByID(person_id);
                if (string.IsNullOrWhiteSpace(matchedPerson.employee_code))
                {
                    personDesc = matchedPerson.first_name + " " + matchedPerson.last_name;
                }
                else
                {
                    personDesc = matchedPerson.employee_code + " - " + matchedPerson.first_name + " " + matchedPerson.last_name;
                }

                // The author never gets a notice about their own comment.
                if (assignee != null)
                {
                    if (assignee.person_id != person_id)
                    {
                        notificationsSrv.DispatchNotification(new Notification(person_id, assignee.person_id, task_id, NotificationType.MyTasks_UserMadeComment, company_id,
                            personDesc + " commented on Task " + task_code,
                            record.comment));
                    }
                }

                // Each manager is notified at most once: zero ids, the author and the assignee
                // (already told above) are skipped. Example: author 5, assignee 7 and managers [7,
                // 9, 0, 5] give one notice to 7 as assignee and one to 9.
                if (target_users != null)
                {
                    foreach (var u in target_users)
                    {
                        if (u != 0)
                        {
                            if (assignee != null)
                            {
                                if (assignee.person_id != u && person_id != u)
                                {
                                    notificationsSrv.DispatchNotification(new Notification(person_id, u, task_id, NotificationType.MyTasks_UserMadeComment, company_id,
                                    personDesc + " commented on Task " + task_code,
                                    record.comment));
                                }
                            }
                            else
                            {
                                if (person_id != u)
                                {
                                    notificationsSrv.DispatchNotification(new Notification(person_id, u, task_id, NotificationType.MyTasks_UserMadeComment, company_id,
                                    personDesc + " commented on Task " + task_code,
                                    record.comment));
                                }
                            }

                        }
                    }
                }

                // Returns the stored comment; null means an exception occurred somewhere inside
                // the try block.
                return record;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:InsertTaskToComment", "TaskID: " + task_id + " |CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Comments on each listed task through InsertTaskToComment and marks each new comment read
        /// for its author. Returns the list of stored comments, or null when none was stored or an
        /// exception stopped the loop.
        /// </summary>
        public object InsertCommentForMultipleTasks(List<int> listOfTaskIds, string comment, int personID, int company_id, int store_id, LoginInfo LoginUser, bool IsFront = false)
        {
            try
            {
                List<TaskCommentDTO> commentedTasks = new List<TaskCommentDTO>();

                foreach (var taskID in listOfTaskIds)
                {
                    // Every comment is inserted with IsFront false, and all manager notices come
                    // from the single store_id given.
                    var record = InsertTaskToComment(taskID, comment, company_id, personID, store_id, LoginUser.username, false);
                    if (record != null)
                    {
                        // The author has already seen their own comment, so it is marked read for
                        // them.
                        MarkCommentAsRead(record.record_id, personID, company_id);
                        commentedTasks.Add(record);
                    }
                }

                // An empty result is reported as null, the same as a failure.
                if (commentedTasks.Count > 0)
                {
                    return commentedTasks;
                }

                return null;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:InsertCommentForMultipleTasks", "TaskID: " + listOfTaskIds + " |CompanyID: " + company_id + " |comment: " + comment);
                return null;
            }
        }

        /// <summary>
        /// Writes a SendNotification history row for every listed task, but sends notifications
        /// only for the tasks that have an assignee. The comment text is not saved as a task
        /// comment here.
        /// </summary>
        public bool InsertNotificationForMultipleTasks(List<int> listOfTaskIds, string comment, int personID, int companyID, string name)
        {
            try
            {
                // One repository call returns an assignee row per assigned task. Tasks without an
                // assignee produce no row, and a task with several rows notifies each of them.
                List<TaskAssignee> assingees = this.taskRepo.GetAssigneeIdByTaskID(listOfTaskIds);

                // History is written for every listed id, whether or not the task has an assignee.
                foreach (var taskId in listOfTaskIds)
                {
                    InsertActionsHistory(new TaskHistory()
                    {
                        company_id = companyID,
                        action_date = DateTime.Now,
                        action_type = (int)MyTasksEvent.SendNotification,
                        task_id = taskId,
                        person_id = personID
                    });
                }
                string task_code = string.Empty;
                string title = string.Empty;

                // Task code and title are looked up again for each assignee row. The notice title
                // reads 'Task 00000042 - title', and its body is the comment.
                foreach (TaskAssignee task in assingees)
                {
                    task_code = GetTaskCode(task.task_id);
                    title = getTitleFromTaskID(task.task_id);
                    notificationsSrv.DispatchNotification(new Notification(
                        personID, task.person_id, task.task_id, NotificationType.MyTasks_User_Batch_Notification, companyID,
                        "Task " + task_code + " - " + title, comment
                    ));
                }

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:InsertNotifyForMultipleTasks", "TaskID: " + listOfTaskIds);
                return false;
            }
        }

        /// <summary>
        /// Search for a user to assign task.
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public List<TaskAssigneeDTO> GetTaskAssignees(String param)
        {
            try
            {
                // Passes the search text to the repository unchanged; returns null after a logged
                // error.
                return taskRepo.GetAssigneesForTask(param);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:GetTaskAssignees", "param: " + param);
                return null;
            }
        }

        /// <summary>
        /// Update Task completion number when value is not valid. task is saved with "completion_number" within the "min_progress_number".
        /// </summary>
        /// <param name="task_id"></param>
        /// <param name="completion_number"></param>
        /// <returns></returns>
        public bool UpdateTaskCompletionBack(Int32 task_id, int completion_number, int person_id, int company_id, bool isIncrease)
        {
            try
            {
                #region "TASK STATUS"

                // The task row is read before the update, and that snapshot is what
                // StartTaskStatusIfSubTasksAreStarted receives. First throws for an unknown id, so
                // nothing is written in that case.
                var taskToSearch = taskRepo.GetData("task_id = " + task_id).ToList().First();

                taskRepo.UpdateTaskCompletionBack(task_id, completion_number, person_id, company_id);

                //update parent task status if subtask it is in progress
                InsertActionsHistory(new TaskHistory()
                {
                    person_id = person_id,
                    company_id = company_id,
                    action_date = DateTime.Now,
                    action_type = (isIncrease ? (int)MyTasksEvent.IncreaseCompletionNumber : (int)MyTasksEvent.DecreaseCompletionNumber),
                    task_id = task_id,
                    extras = completion_number.ToString()
                });

                // Runs after the completion change and the history row, and receives the
                // pre-update snapshot loaded at the top.
                taskRepo.StartTaskStatusIfSubTasksAreStarted(taskToSearch, person_id, company_id);

                #endregion "TASK STATUS"

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:UpdateTaskCOmpletion", "task_id: " + task_id + " |completion_number: " + completion_number);
                return false;
            }
        }

        /// <summary>
        /// Update Task completion number when value is valid.
        /// </summary>
        /// <param name="task_id"></param>
        /// <param name="completion_number"></param>
        /// <returns></returns>
        public bool UpdateTaskCompletion(Int32 task_id, int completion_number, int company_id, int person_id, bool isIncrease, bool RequiresReview = false, bool IsManager = false)
        {
            try
            {
                #region "TASK STATUS"

                CompanyManager cMan = new CompanyManager(db);
                PersonManager pMan = new PersonManager(db);

                // The task row loaded here holds the state before the update. The subtask branch
                // below reloads it; the top-level branch does not.
                Task TaskAction = taskRepo.Find(task_id);

                // First company role of the caller at the task's store. First throws when the
                // person has no role there, which ends in the catch block before anything is
                // written.
                int role = pMan.GetCompanyRoleIDsByCompanyAndPersonID(company_id, person_id, TaskAction.store_id).First();

                var rolesID = string.Empty;

                // Without RequiresReview, rolesID stays empty. Splitting an empty string gives one
                // empty element, which never equals a role number, so isMyTask is false.
                if (RequiresReview) { rolesID = taskRepo.GetTaskReviewRolesFromActionID(TaskAction.task_action_header_id); }

                // The caller reviews when its role is one of the comma-separated review role ids.
                var isMyTask = rolesID.Split(',').Contains(role.ToString());
                // Contains compares whole elements: with rolesID '3,7', a role of 7 matches and a
                // role of 70 does not.
                taskRepo.UpdateTaskCompletion(task_id, completion_number, RequiresReview, person_id, company_id, isIncrease, IsManager, isMyTask);

                // A nonzero parent_task_id marks a subtask. Its row is reloaded so the status
                // check sees the update just made.
                if (TaskAction.parent_task_id != 0)
                {
                    Task airTask = taskRepo.Find(task_id);
                    // Store managers hear of the completion only when the subtask is now Resolved.
                    if (airTask.status == (int)TaskStatus.Resolved)
                    {
                        List<int> storeManagers = cMan.GetStoreManagersByStoreAndCompanyID(airTask.store_id, company_id);
                        foreach (var storeManagerID in storeManagers)
                        {
                            // The caller's label is rebuilt for each manager, with the same result
                            // each time.
                            Person matchedPerson = pMan.GetPersonByID(person_id);
                            string personDesc = string.Empty;
                            if (string.IsNullOrWhiteSpace(matchedPerson.employee_code))
                            {
                                personDesc = matchedPerson.first_name + " " + matchedPerson.last_name;
                            }
                            else
                            {
                                personDesc = matchedPerson.employee_code + " - " + matchedPerson.first_name + " " + matchedPerson.last_name;
                            }

                            notificationsSrv.DispatchNotification(person_id, storeManagerID, task_id, NotificationType.MyTasks_CompleteTask, company_id,
                                                personDesc + " completed Task: " + GetTaskCode(task_id), GetTaskCode(task_id) + " - " + airTask.title);
                        }
                    }
                }
                else if (TaskAction.status == (int)TaskStatus.Resolved)
                {
                    // For a top-level task the check above reads TaskAction, the row loaded before
                    // the update, so these notices go out only when the task was already Resolved
                    // when the call began.
                    List<int> storeManagers = cMan.GetStoreManagersByStoreAndCompanyID(TaskAction.store_id, company_id);

                    foreach (var storeManagerID in storeManagers)
                    {
                        Person matchedPerson = pMan.GetPersonByID(person_id);
                        string personDesc = string.Empty;
                        if (string.IsNullOrWhiteSpace(matchedPerson.employee_code))
                        {
                            personDesc = matchedPerson.first_name + " " + matchedPerson.last_name;
                        }
                        else
                        {
                            personDesc = matchedPerson.employee_code + " - "+ matchedPerson.first_name + " " + matchedPerson.last_name;
                        }

                        notificationsSrv.DispatchNotification(person_id, storeManagerID, task_id, NotificationType.MyTasks_CompleteTask, company_id,
                                                personDesc + " completed Task: " + GetTaskCode(task_id), GetTaskCode(task_id) + " - " + TaskAction.title);
                    }
                }

                #endregion "TASK STATUS"

                // The event row stores the new number in extras and is written after the notices;
                // isIncrease picks the event type.
                InsertActionsHistory(new TaskHistory()
                {
                    person_id = person_id,
                    company_id = company_id,
                    action_date = DateTime.Now,
                    action_type = (isIncrease ? (int)MyTasksEvent.IncreaseCompletionNumber : (int)MyTasksEvent.DecreaseCompletionNumber),
                    task_id = task_id,
                    extras = completion_number.ToString()
                });

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:UpdateTaskCOmpletion", "task_id: " + task_id + " |completion_number: " + completion_number);
                return false;
            }
        }

        /// <summary>
        /// Stop Task
        /// </summary>
        /// <param name="personID"></param>
        /// <param name="companyID"></param>
        /// <param name="task_id"></param>
        /// <returns></returns>
        public bool StopTask(Int32 personID, Int32 companyID, Int32 task_id)
        {
            try
            {
                #region "TASK STATUS"

                // The repository changes the status; the history row and the StopTask start/stop
                // entry follow.
                taskRepo.StopTask(task_id, companyID, personID);

                #endregion "TASK STATUS"

                InsertActionsHistory(new TaskHistory()
                {
                    person_id = personID,
                    company_id = companyID,
                    action_date = DateTime.Now,
                    action_type = (int)MyTasksEvent.StopTask,
                    task_id = task_id
                });

                taskHistoryRepo.LogStartStopAction(task_id, MyTasksEvent.StopTask, personID, companyID);

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:StopTask", "PersonID: " + personID + " |CompanyID: " + companyID);
                return false;
            }
        }

        /// <summary>
        /// Marks a task as not doable. The status changes; a CannotBeDone event, a comment and a
        /// reason row are stored; an email goes to the action's watchers and the task's creator.
        /// Notices go to store managers, or, when the caller is a manager, the task goes to the
        /// gatekeeper and the notices go to administrators and the assignee.
        /// </summary>
        public bool CannotBeDone(LoginInfo LoginUser, int task_id, string comments, bool IsManager)
        {
            try
            {
                #region "TASK STATUS"

                // The status change runs first. Anything after it can fail and return false while
                // the task stays not doable.
                taskRepo.CannotBeDone(task_id, LoginUser.company, LoginUser.person_id);

                // Reloaded after the change. Its action header and creator decide who receives the
                // email.
                Task task = taskRepo.Find(task_id);

                CompanyManager man = new CompanyManager(db);

                PersonManager pMan = new PersonManager(db);

                Person matchedPerson = pMan.GetPersonByID(LoginUser.person_id);

                #endregion "TASK STATUS"

                InsertActionsHistory(new TaskHistory()
                {
                    person_id = LoginUser.person_id,
                    company_id = LoginUser.company,
                    action_date = DateTime.Now,
                    action_type = (int)MyTasksEvent.CannotBeDone,
                    task_id = task_id
                });

                //Insert comment for report
                TaskComment comment = taskCommentRepo.Insert(new TaskComment { task_id = task_id, company_id = LoginUser.company, person_id = LoginUser.person_id, comment = comments, type_id = (int)TaskCommentType.CanNotBeDone, type_name = TaskCommentType.CanNotBeDone.ToString() });

                // The reason row points at the comment through comment_id, using the record_id
                // returned by Insert, and repeats the same text as reason.
                this.taskNotDoableReasonRepo.Insert(new TaskNotDoableReason { task_id = task_id, person_id = LoginUser.person_id, comment_id = comment.record_id, reason = comments });

                var TaskTitle = this.getTitleFromTaskID(task_id);
                var task_code = GetTaskCode(task_id);
                string personDesc = string.Empty;
                var Assignee = new List<int>();

                // Recipients are the action's watchers plus the task's creator, without
                // duplicates: watchers [4, 9] and creator 4 give [4, 9].
                Assignee = taskActionRepo.GetTaskActionWatchersFromSpecificAction(task.task_action_header_id).Select(x => x.person_id).ToList();
                Assignee.Add(task.create_user);
                Assignee = Assignee.Distinct().ToList();

                // The store name in the email comes from the task's own store.
                var store_id = taskRepo.GetStoreIDByTaskID(task_id, LoginUser.company);
                var store_name = man.getCompanyStoreByID(store_id).description;

                // The email goes out before any notification. SendCannotBeDoneTaskEmail logs its
                // own failures and does not throw.
                this.SendCannotBeDoneTaskEmail(string.Format("{0} - {1}", task_code, TaskTitle), store_name, Assignee, LoginUser.person_id, comments);

                if (string.IsNullOrWhiteSpace(matchedPerson.employee_code))
                {
                    personDesc = matchedPerson.first_name + " " + matchedPerson.last_name;
                }
                else
                {
                    personDesc = matchedPerson.employee_code + " - " + matchedPerson.first_name + " " + matchedPerson.last_name;
                }

                #region "Send Notification"

                // A non-manager's report goes to the store managers of the caller's login store.
                if (!IsManager)
                {
                    var taskStoreManagers = man.GetStoreManagersByStoreAndCompanyID(LoginUser.store, LoginUser.company);
                    foreach (var userID in taskStoreManagers)
                    {
                        notificationsSrv.DispatchNotification(LoginUser.person_id, userID, task_id, NotificationType.MyTasks_CannotBeDone, LoginUser.company,
                        personDesc + " cannot complete Task " + task_code, task_code + " - " + TaskTitle);
                    }
                }
                else
                {
                    // A manager caller hands the task to the gatekeeper, then notifies the
                    // administrators of the login store and the assignee, unless the assignee is
                    // the caller.
                    this.taskRepo.SentTaskToGateKeeper(task_id);

                    var taskAdmins = man.GetAdministratorsByStoreAndCompanyID(LoginUser.store, LoginUser.company);
                    // The assignee is read through taskRepo.assignees, taking the first row or
                    // null.
                    var assignee = this.taskRepo.assignees.GetData("task_id = " + task_id).ToList().FirstOrDefault();

                    foreach (var userID in taskAdmins)
                    {
                        notificationsSrv.DispatchNotification(LoginUser.person_id, userID, task_id, NotificationType.MyTasks_CannotBeDone, LoginUser.company,
                        personDesc + " cannot complete Task " + task_code, task_code + " - " + TaskTitle);
                    }

                    if (assignee != null)
                    {
                        if (assignee.person_id != LoginUser.person_id)
                        {
                            notificationsSrv.DispatchNotification(LoginUser.person_id, assignee.person_id, task_id, NotificationType.MyTasks_CannotBeDone, LoginUser.company,
                            personDesc + " marked Task " + task_code + " as Cannot Be Done",
                            task_code + " - " + TaskTitle);
                        }
                    }

                }

                #endregion "Send Notification"

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:CannotBeDone", "PersonID: " + LoginUser.person_id + " |CompanyID: " + LoginUser.company);
                return false;
            }
        }

        /// <summary>
        /// Indicates that necessary actions can be taken for a Task
        /// </summary>
        /// <param name="LoginUser"></param>
        /// <param name="task_id"></param>
        /// <returns></returns>
        public bool CanBeDone(LoginInfo LoginUser, int task_id, bool IsGateKeeper)
        {
            try
            {
                #region "TASK STATUS"

                // Restores the task to doable before anything else, so a later failure returns
                // false with the status already changed.
                taskRepo.CanBeDone(task_id, LoginUser.company, LoginUser.person_id);

                #endregion "TASK STATUS"

                InsertActionsHistory(new TaskHistory()
                {
                    person_id = LoginUser.person_id,
                    company_id = LoginUser.company,
                    action_date = DateTime.Now,
                    action_type = (int)MyTasksEvent.CanBeDone,
                    task_id = task_id
                });

                #region "Send Notification"

                // FirstOrDefault gives null for a task without an assignee. Reading person_id then
                // throws, and the method returns false after the status change and the history
                // row.
                var assignee = taskAssigneeRepo.GetData(" task_id = " + task_id).ToList().FirstOrDefault();

                if (LoginUser.person_id != assignee.person_id)
                {
                    notificationsSrv.DispatchNotification(LoginUser.person_id, assignee.person_id, task_id, NotificationType.MyTasks_CanBeDone, LoginUser.company,
                                "Task: " + GetTaskCode(task_id) + " is again doable.", GetTaskCode(task_id));
                }

                #endregion "Send Notification"

                // A gatekeeper caller also notifies the store managers, using the task's store, or
                // the caller's login store when the task cannot be found.
                if (IsGateKeeper)
                {
                    CompanyManager man = new CompanyManager(db);
                    var task = taskRepo.Find(task_id);
                    int storeId = ((task != null) ? task.store_id : LoginUser.store);

                    var taskStoreManagers = man.GetStoreManagersByStoreAndCompanyID(storeId, LoginUser.company);
                    foreach (var userID in taskStoreManagers)
                    {
                        notificationsSrv.DispatchNotification(LoginUser.person_id, userID, task_id, NotificationType.MyTasks_CanBeDone, LoginUser.company,
                                   "Task: " + GetTaskCode(task_id) + " is again doable.", GetTaskCode(task_id));
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:CanBeDone", "PersonID: " + LoginUser.person_id + " |CompanyID: " + LoginUser.company);
                return false;
            }
        }


        /// <summary>
        /// API twin of CanBeDone that takes plain ids instead of a LoginInfo. The store argument is
        /// used only when the task row is missing.
        /// </summary>
        public bool CanBeDoneByApi(int person_id, int company, int store, int task_id, bool IsGateKeeper)
        {
            try
            {
                #region "TASK STATUS"

                taskRepo.CanBeDone(task_id, company, person_id);

                #endregion "TASK STATUS"

                InsertActionsHistory(new TaskHistory()
                {
                    person_id = person_id,
                    company_id = company,
                    action_date = DateTime.Now,
                    action_type = (int)MyTasksEvent.CanBeDone,
                    task_id = task_id
                });

                #region "Send Notification"

                var assignee = taskAssigneeRepo.GetData(string.Format(" task_id = {0} ", task_id)).ToList().FirstOrDefault();

                if (person_id != assignee.person_id)
                {
                    notificationsSrv.DispatchNotification(person_id, assignee.person_id, task_id, NotificationType.MyTasks_CanBeDone, company,
                                "Task: " + GetTaskCode(task_id) + " is again doable.", GetTaskCode(task_id));
                }

                #endregion "Send Notification"

                if (IsGateKeeper)
                {
                    CompanyManager man = new CompanyManager(db);
                    var task = taskRepo.Find(task_id);
                    int storeId = ((task != null) ? task.store_id : store);

                    var taskStoreManagers = man.GetStoreManagersByStoreAndCompanyID(storeId, company);
                    foreach (var userID in taskStoreManagers)
                    {
                        notificationsSrv.DispatchNotification(person_id, userID, task_id, NotificationType.MyTasks_CanBeDone, company,
                                   "Task: " + GetTaskCode(task_id) + " is again doable.", GetTaskCode(task_id));
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:CanBeDone", "PersonID: " + person_id + " |CompanyID: " + company);
                return false;
            }
        }

        /// <summary>
        /// Indicates that necessary actions can be taken for a Task AND InsertActionsHistory a comment.
        /// </summary>
        /// <param name="LoginUser"></param>
        /// <param name="task_id"></param>
        /// <returns></returns>
        public bool CanBeDoneTaskWithComment(LoginInfo LoginUser, int task_id, string comment, bool IsGateKeeper, bool isFront = false)
        {
            try
            {
                #region "TASK STATUS"

                taskRepo.CanBeDone(task_id, LoginUser.company, LoginUser.person_id);

                #endregion "TASK STATUS"

                InsertActionsHistory(new TaskHistory()
                {
                    person_id = LoginUser.person_id,
                    company_id = LoginUser.company,
                    action_date = DateTime.Now,
                    action_type = (int)MyTasksEvent.CanBeDone,
                    task_id = task_id
                });

                // 15 is the first argument here, as in the bulk version. The comment is written
                // after the status change, so the task becomes doable even if this insert returns
                // null.
                var task_comment = this.taskRepo.InsertCommentToTask(15, task_id, comment, LoginUser.company, LoginUser.person_id, isFront);

                #region "Send Notification"

                var assignee = taskAssigneeRepo.GetData(string.Format(" task_id = {0} ", task_id)).ToList().FirstOrDefault();

                if (LoginUser.person_id != assignee.person_id)
                {
                    notificationsSrv.DispatchNotification(LoginUser.person_id, assignee.person_id, task_id, NotificationType.MyTasks_CanBeDone, LoginUser.company,
                        "Task: " + GetTaskCode(task_id) + " is again doable.", GetTaskCode(task_id));
                }

                #endregion "Send Notification"

                if (IsGateKeeper)
                {
                    CompanyManager man = new CompanyManager(db);
                    var task = taskRepo.Find(task_id);
                    int storeId = ((task != null) ? task.store_id : LoginUser.store);

                    var taskStoreManagers = man.GetStoreManagersByStoreAndCompanyID(storeId, LoginUser.company);
                    foreach (var userID in taskStoreManagers)
                    {
                        notificationsSrv.DispatchNotification(LoginUser.person_id, userID, task_id, NotificationType.MyTasks_CanBeDone, LoginUser.company,
                                   "Task: " + GetTaskCode(task_id) + " is again doable.", GetTaskCode(task_id));
                    }
                }

                // The result reports only whether the comment was stored; the status change and
                // the notices do not affect it.
                return ((task_comment != null) ? true : false);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:CanBeDoneTaskWithComment", "PersonID: " + LoginUser.person_id + " |CompanyID: " + LoginUser.company);
                return false;
            }
        }

        /// <summary>
        /// Bulk version. It first marks every unread not-doable comment of these tasks as read for
        /// the caller, then makes each NotDoable task doable with a comment. Returns the
        /// details object, or null for a null list or a failed lookup.
        /// </summary>
        public object CanBeDoneMultipleTaskWithComment(int personID, int companyID, List<int> taskIDs, string comment)
        {
            try
            {
                TaskNotDoAbleUserDetail personInfo = new TaskNotDoAbleUserDetail();

                CompanyManager man = new CompanyManager(db);

                #region "Mark All as read"

                // A null id list returns null before anything is read or written.
                if (taskIDs != null)
                {
                    // Loads this person's read state for the not-doable comments on the listed
                    // tasks.
                    personInfo.TaskNotDoAbleUserRead = this.taskRepo.GetCommentNotDoAbleByTaskID(taskIDs, personID);
                }
                else
                {
                    return null;
                }

                if (personInfo.TaskNotDoAbleUserRead == null)
                {
                    return null;
                }

                foreach (var record in personInfo.TaskNotDoAbleUserRead)
                {
                    // A read_id of 0 means no read marker exists yet. Example: three rows with
                    // read_id 0, 12 and 0 produce two markers and a total_marked_as_read of 2.
                    if (record.read_id == 0)
                    {
                        this.MarkCommentAsRead(record.comment_id, personID, companyID);
                        personInfo.total_marked_as_read++;
                    }
                }

                #endregion "Mark All as read"

                #region "TASK STATUS"

                foreach (var taskID in taskIDs)
                {
                    // If Find returns null, the status check throws and the whole call returns
                    // null, dropping the results gathered so far.
                    var task = taskRepo.Find(taskID);
                    // Tasks that are not NotDoable are left untouched and produce no notices.
                    if (task.status == (int)TaskStatus.NotDoable)
                    {

                        TaskCommentDTO comment_input = this.taskRepo.InsertCommentToTask(15, taskID, comment, companyID, personID);

                        // The status change and history happen only when the comment was stored,
                        // so each task made doable here carries its comment.
                        if (comment_input != null)
                        {
                            taskRepo.CanBeDone(taskID, companyID, personID);

                            InsertActionsHistory(new TaskHistory()
                            {
                                person_id = personID,
                                company_id = companyID,
                                action_date = DateTime.Now,
                                action_type = (int)MyTasksEvent.CanBeDone,
                                task_id = taskID
                            });

                            personInfo.TaskComment.Add(comment_input);
                        }

                        // Managers are notified even when the comment insert returned null and the
                        // status was not changed.
                        var taskStoreManagers = man.GetStoreManagersByStoreAndCompanyID(task.store_id, companyID);
                        foreach (var userID in taskStoreManagers)
                        {
                            notificationsSrv.DispatchNotification(personID, userID, taskID, NotificationType.MyTasks_CanBeDone, companyID,
                                       "Task: " + GetTaskCode(taskID) + " is again doable.", GetTaskCode(taskID));
                        }
                    }

                }

                #endregion "TASK STATUS"

                // The result holds the read rows, the count of new markers and the comments added.
                return personInfo;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:CanBeDoneMultipleTaskWithComment", "PersonID: " + personID + " |CompanyID: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// Indicates that a Task is available for review
        /// </summary>
        /// <param name="person_id"></param>
        /// <param name="companyID"></param>
        /// <param name="task_id"></param>
        /// <returns></returns>
        public bool RequestReviewForTask(Int32 person_id, Int32 companyID, Int32 task_id)
        {
            try
            {
                #region "TASK STATUS"

                // Moves the task to review through the repository; the reviewers are found
                // afterwards.
                taskRepo.RequestReviewForTask(task_id, companyID, person_id);

                #endregion "TASK STATUS"

                #region "History Related"

                var task_code = GetTaskCode(task_id);
                Task task = taskRepo.Find(task_id);

                PersonManager man = new PersonManager(db);
                Person p = man.GetPersonByID(person_id);

                // 'E7 - First Last' when the requester has an employee code, 'First Last'
                // otherwise.
                string personDesc = (string.IsNullOrWhiteSpace(p.employee_code) ? "" : p.employee_code + " - ") + p.first_name + " " + p.last_name;

                // Reviewer roles come from the task's action header as a comma-separated string.
                // Every store user holding one of those roles at the task's store is notified, and
                // the requester is not excluded.
                var rolesID = taskRepo.GetTaskReviewRolesFromActionID(task.task_action_header_id);

                var reviewesID = getReviewersOfCompanyTask(companyID, task.store_id, rolesID);

                foreach (var reviewer in reviewesID)
                {
                    notificationsSrv.DispatchNotification(person_id, reviewer, task_id, NotificationType.MyTasks_TaskRequestReview, companyID,
                    "Review requested by " + personDesc, task_code + " - " + task.title);
                }

                #endregion "History Related"

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:CancelTask", "PersonID: " + person_id + " |CompanyID: " + companyID);
                return false;
            }
        }

        /// <summary>
        /// Nothing here is caught; repository errors reach the caller.
        /// </summary>
        public string getTitleFromTaskID(Int32 task_id)
        {
            return taskRepo.getTitleFromTaskID(task_id);
        }

        /// <summary>
        /// Returns the assignee's person id, or 0 when the task has no assignee. Several callers
        /// compare this value with the acting person before notifying.
        /// </summary>
        public int getAssigneeFromTaskID(Int32 task_id)
        {
            var assignee = taskRepo.GetAssigneeBytTaskID(task_id);

            if (assignee == null)
            {
                return 0;
            }
            else
            {
                return assignee.person_id;
            }
        }

        /// <summary>
        /// List of eligible assignee ids, or null after a logged error.
        /// </summary>
        public List<int> EligibleAssigneesFromTaskID(Int32 task_id)
        {
            try
            {
                return taskRepo.GetEligibleAssigneesFromTaskID(task_id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:EligibleAssigneesFromTaskID", "Task ID: " + task_id);
                return null;
            }
        }

        /// <summary>
        /// role_ids is passed on as the comma-separated string read from the action header.
        /// </summary>
        public List<int> getReviewersOfCompanyTask(int company_id, int store_id, string role_ids)
        {
            CompanyManager man = new CompanyManager(db);

            return man.GetStoreUsersByRoleIDs(company_id, store_id, role_ids);
        }

        /// <summary>
        /// Builds the review-request email from the NewTaskRequestReview template and sends one
        /// message with every store manager's address in cc. Errors at any stage are logged and
        /// swallowed.
        /// </summary>
        public void SendPendingReviewTaskEmail(string title, List<int> storeManagers, int assignee_id)
        {
            try
            {
                string mailSubject = "SELMELIN: Task Action Completed.";
                string HTMLBody = SELMELIN.Utilities.Templates.GetEmailTemplate("NewTaskRequestReview");

                PersonManager pMan = new PersonManager(db);
                QuestionnaireManager qMan = new QuestionnaireManager(db);
                Person assignee = pMan.GetPersonByID(assignee_id);

                // Placeholders are replaced with HTML-encoded text, so a title containing '<b>' is
                // shown literally.
                HTMLBody = HTMLBody.Replace("[TASKTITLE]", HttpUtility.HtmlEncode(title));
                HTMLBody = HTMLBody.Replace("[ASSIGNEE]", HttpUtility.HtmlEncode(assignee.first_name + " " + assignee.last_name));
                HTMLBody = HTMLBody.Replace("[CURRENT_YEAR]", DateTime.Now.Year.ToString());

                // The logo is embedded as a linked resource with content id 'companylogo', loaded
                // from the folder configured under imagePath.
                AlternateView htmlview = AlternateView.CreateAlternateViewFromString(HTMLBody, null, "text/html");
                LinkedResource logo = new LinkedResource(ConfigurationManager.AppSettings["imagePath"].ToString() + "selmelin.png");
                logo.ContentId = "companylogo";
                htmlview.LinkedResources.Add(logo);

                List<string> cc = new List<string>();
                List<string> bcc = new List<string>();

                Person p = new Person();
                // Managers without a person record or without an email address are skipped.
                foreach (var managerId in storeManagers)
                {
                    p = pMan.GetPersonByID(managerId);
                    if (p != null && !string.IsNullOrWhiteSpace(p.email))
                    {
                        cc.Add(p.email);
                    }

                    p = null;
                }

                // The inner try separates sending failures from template and lookup failures, and
                // each kind is logged with its own text.
                try
                {
                    // Invalid addresses are filtered out, and no mail is sent when none remain.
                    cc = OldMessenger.CheckIfEmailsAreValid(cc);

                    if (cc.Count > 0)
                    {
                        OldMessenger.SendEmail(mailSubject, HTMLBody, cc, bcc, htmlview);
                    }
                }
                catch (Exception e)
                {
                    ErrorHandler.ErrorLog(e.Message, "SELMELIN.MyTasksService", "Problem at mailSettings");
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.MyTasksService", "Problem sendingMail");
            }
        }

        /// <summary>
        /// Same template flow as SendPendingReviewTaskEmail, using the NewTaskCannotBeDone
        /// template. It also fills in the store and the comment text and adds recipients from
        /// configuration.
        /// </summary>
        public void SendCannotBeDoneTaskEmail(string title, string store, List<int> target_users, int person_id, string comments)
        {
            try
            {
                string mailSubject = "SELMELIN: Task was marked as Cannot Be Done.";
                string HTMLBody = SELMELIN.Utilities.Templates.GetEmailTemplate("NewTaskCannotBeDone");

                PersonManager pMan = new PersonManager(db);
                QuestionnaireManager qMan = new QuestionnaireManager(db);
                Person p = pMan.GetPersonByID(person_id);

                HTMLBody = HTMLBody.Replace("[TASKTITLE]", HttpUtility.HtmlEncode(title));
                HTMLBody = HTMLBody.Replace("[ASSIGNEE]", HttpUtility.HtmlEncode(p.first_name + " " + p.last_name));
                HTMLBody = HTMLBody.Replace("[STORE]", HttpUtility.HtmlEncode(store));
                // The comment text goes into the HTML body encoded, so its markup shows as text.
                HTMLBody = HTMLBody.Replace("[COMMENTS]", HttpUtility.HtmlEncode(comments));
                HTMLBody = HTMLBody.Replace("[CURRENT_YEAR]", DateTime.Now.Year.ToString());

                AlternateView htmlview = AlternateView.CreateAlternateViewFromString(HTMLBody, null, "text/html");
                LinkedResource logo = new LinkedResource(ConfigurationManager.AppSettings["imagePath"].ToString() + "selmelin.png");
                logo.ContentId = "companylogo";
                htmlview.LinkedResources.Add(logo);

                List<string> cc = new List<string>();
                List<string> bcc = new List<string>();

                Person t = new Person();
                foreach (var managerId in target_users)
                {
                    t = pMan.GetPersonByID(managerId);
                    if (t != null && !string.IsNullOrWhiteSpace(t.email))
                    {
                        cc.Add(t.email);
                    }
                }

                // CannotBeDoneNotificationMailList is a comma-separated setting. Each entry is
                // trimmed and added, so ' one , two ' yields 'one' and 'two'.
                if (ConfigurationManager.AppSettings["CannotBeDoneNotificationMailList"] != null && !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["CannotBeDoneNotificationMailList"]))
                {
                    cc.AddRange(ConfigurationManager.AppSettings["CannotBeDoneNotificationMailList"].Split(',').Select(x => x.Trim()));
                }

                try
                {
                    cc = OldMessenger.CheckIfEmailsAreValid(cc);

                    if (cc.Count > 0)
                    {
                        // Each recipient gets a separate message addressed only to them, and all
                        // messages share the same body and view.
                        cc.ForEach(x =>
                        {
                            OldMessenger.SendEmail(mailSubject, HTMLBody, new List<string>() { x }, bcc, htmlview);
                        });
                    }
                }
                catch (Exception e)
                {
                    ErrorHandler.ErrorLog(e.Message, "SELMELIN.MyTasksService", "Problem at mailSettings");
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.MyTasksService", "Problem sendingMail");
            }
        }

        /// <summary>
        /// Cancell Task
        /// </summary>
        /// <param name="personID"></param>
        /// <param name="companyID"></param>
        /// <param name="task_id"></param>
        /// <returns></returns>
        public Task CancelTask(Int32 personID, Int32 companyID, Int32 task_id, bool sendNotification = true)
        {
            try
            {
                Task record = null;

                string task_code = string.Empty;
                // The repository returns the cancelled task, or null when it did not cancel it.
                // Null skips the history and the notice.
                record = taskRepo.CancelTask(task_id, companyID, personID);

                if (record != null)
                {
                    InsertActionsHistory(new TaskHistory()
                    {
                        person_id = personID,
                        company_id = companyID,
                        action_date = DateTime.Now,
                        action_type = (int)MyTasksEvent.CancelledTask,
                        task_id = task_id
                    });
                    // Bulk callers can turn the notice off. When it is on, the current assignee is
                    // told, with 0 as the target when there is none.
                    if (sendNotification)
                    {
                        task_code = GetTaskCode(task_id);
                        notificationsSrv.DispatchNotification(personID, getAssigneeFromTaskID(task_id), task_id, NotificationType.MyTasks_CancelTask, companyID,
                            "Task: " + task_code + " has been cancelled", task_code + " - " + record.title);
                    }

                    return record;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:CancelTask", "PersonID: " + personID + " |CompanyID: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// Cancels each id through CancelTask, then returns the action's total counts for this
        /// person, with tasks holding only the tasks actually cancelled. A task that fails is left
        /// out without stopping the loop.
        /// </summary>
        public TaskActionTaskOverviewDetail CancelTasks(Int32 personID, Int32 companyID, List<int> taskIDs, int task_action_id, bool sendNotification)
        {
            try
            {
                TaskActionTaskOverviewDetail record = new TaskActionTaskOverviewDetail();
                List<Task> cancelledtask = new List<Task>();
                Task task = null;

                foreach (int id in taskIDs)
                {
                    task = CancelTask(personID, companyID, id, sendNotification);
                    if (task != null)
                    {
                        cancelledtask.Add(task);
                    }
                }

                // Counts are read after the loop has finished cancelling. taskActDetailsRepo must
                // be set; without it the catch returns null.
                record = taskActDetailsRepo.GetTaskActionTaskTotalCounts(task_action_id, personID);

                record.tasks = cancelledtask;

                return record;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:CancelTasks", "PersonID: " + personID + " |CompanyID: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// Insert assignee in a Task
        /// </summary>
        /// <param name="assignee"></param>
        /// <param name="personID"></param>
        /// <returns></returns>
        public bool InsertAssigneeInTask(TaskAssignee assignee, int personID)
        {
            try
            {
                PersonManager pMan = new PersonManager(db);
                var task_code = GetTaskCode(assignee.task_id);
                var old_assignee = getAssigneeFromTaskID(assignee.task_id);
                var TaskTitle = this.getTitleFromTaskID(assignee.task_id);

                // The previous assignee is told of the removal before the change, unless there is
                // none (0) or they are the one acting. Example: caller 5, old assignee 7 and new
                // assignee 9 give a removal notice to 7 and an assignment notice to 9.
                if (old_assignee != 0 && personID != old_assignee)
                {
                    notificationsSrv.DispatchNotification(personID, old_assignee, assignee.task_id, NotificationType.MyTasks_Inform_Old_Assignee, assignee.company_id,
                                 "Task: " + task_code + " has been removed", task_code + " - " + TaskTitle);
                }

                // The caller's record supplies the text stored in the history row.
                Person p = pMan.GetPersonByID(personID);

                // Removes the previous assignment through the repository before inserting the new
                // row.
                taskRepo.DeleteAssigneeInTask(assignee);

                taskRepo.InsertAssignees(assignee);

                // The history row is written under the new assignee's id, with the caller's label,
                // such as 'E7 - First Last', in extras.
                InsertActionsHistory(new TaskHistory()
                {
                    person_id = assignee.person_id,
                    company_id = assignee.company_id,
                    action_date = DateTime.Now,
                    action_type = (int)MyTasksEvent.ReAssign,
                    task_id = assignee.task_id,
                    extras = (string.IsNullOrWhiteSpace(p.employee_code) ? "" : p.employee_code + " - ") + p.first_name + " " + p.last_name
                });

                // Self-assignment sends no notice.
                if (personID != assignee.person_id)
                {
                    notificationsSrv.DispatchNotification(personID, assignee.person_id, assignee.task_id, NotificationType.MyTasks_Reassign_Task, assignee.company_id,
                        "You have been assigned to Task " + task_code, task_code + " - " + TaskTitle);
                }

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:InsertAssigneeInTask", "");
                return false;
            }
        }

        /// <summary>
        /// Accepts a reviewed task. It runs the same repository sequence as CompleteTask, without
        /// the platform update, then records ResolvedTask, tells the assignee and writes a StopTask
        /// start/stop entry.
        /// </summary>
        public bool AcceptReviewTask(Int32 personID, Int32 companyID, int task_id)
        {
            try
            {
                // Marks the task as old before the status changes.
                taskRepo.SetTaskToOld(task_id);

                // The status is updated first, then the completion number is recomputed from
                // subtasks, then the parent is resolved if its subtasks are.
                taskRepo.updateTaskStatus(companyID, task_id, personID);
                taskRepo.ChangeTaskCompletionNumberBySubTask(task_id, personID, companyID);
                taskRepo.ResolveTaskStatusIfSubTasksAreResolved(task_id, personID, companyID);

                InsertActionsHistory(new TaskHistory()
                {
                    person_id = personID,
                    company_id = companyID,
                    action_date = DateTime.Now,
                    action_type = (int)MyTasksEvent.ResolvedTask,
                    task_id = task_id
                }
                );


                var task_assignee_id = this.getAssigneeFromTaskID(task_id);
                var title = this.getTitleFromTaskID(task_id);
                var task_code = GetTaskCode(task_id);

                if (task_assignee_id != personID)
                {
                    notificationsSrv.DispatchNotification(personID, task_assignee_id, task_id, NotificationType.MyTasks_AcceptedTask, companyID,
                                "Approval Request Accepted", task_code + " - " + title);
                }

                taskHistoryRepo.LogStartStopAction(task_id, MyTasksEvent.StopTask, personID, companyID);

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:CompleteSubTask", "PersonID: " + personID + " |CompanyID: " + companyID);
                return false;
            }
        }

        /// <summary>
        /// Completes a task for personID: marks it old, updates status and platform, recalculates
        /// completion from subtasks and resolves the parent when possible. It then records
        /// ResolvedTask, notifies the assignee and the store managers, and writes a StopTask entry.
        /// </summary>
        public bool CompleteTask(Int32 personID, Int32 companyID, string fullname, int task_id, string platformname)
        {
            try
            {
                PersonManager pMan = new PersonManager(db);

                CompanyManager cMan = new CompanyManager(db);
                // assignee holds the acting person's record. Only its employee code is used; the
                // name comes from fullname.
                Person assignee = pMan.GetPersonByID(personID);

                // Loaded before any change, for its store id only.
                Task TaskAction = taskRepo.Find(task_id);

                taskRepo.SetTaskToOld(task_id);

                taskRepo.updateTaskStatus(companyID, task_id, personID);
                taskRepo.updatePlatformOfTask(companyID, task_id, personID,platformname);
                taskRepo.ChangeTaskCompletionNumberBySubTask(task_id, personID, companyID);
                taskRepo.ResolveTaskStatusIfSubTasksAreResolved(task_id, personID, companyID);

                InsertActionsHistory(new TaskHistory()
                {
                    person_id = personID,
                    company_id = companyID,
                    action_date = DateTime.Now,
                    action_type = (int)MyTasksEvent.ResolvedTask,
                    task_id = task_id
                });

                var task_assignee_id = this.getAssigneeFromTaskID(task_id);
                var title = this.getTitleFromTaskID(task_id);
                var task_code = GetTaskCode(task_id);

                string assigneeDesc = string.Empty;

                // Example: code 'E7' and fullname 'First Last' give 'E7 - First Last'; no code
                // gives 'First Last'.
                if (string.IsNullOrWhiteSpace(assignee.employee_code))
                {
                    assigneeDesc = fullname;
                }
                else
                {
                    assigneeDesc = assignee.employee_code + " - " + fullname;
                }

                if (task_assignee_id != personID)
                {
                    notificationsSrv.DispatchNotification(personID, task_assignee_id, task_id, NotificationType.MyTasks_CompleteTask, companyID,
                        assigneeDesc + " completed Task: " + task_code, task_code + " - " + title);
                }
                // Managers of the task's store other than the caller are notified too, so an
                // assignee who is also a manager can get two notices.
                var storeManagers = cMan.GetStoreManagersByStoreAndCompanyID(TaskAction.store_id, companyID);

                foreach (var storeManagerID in storeManagers)
                {
                    if (personID != storeManagerID)
                    {
                        notificationsSrv.DispatchNotification(personID, storeManagerID, task_id, NotificationType.MyTasks_CompleteTask, companyID,
                                           assigneeDesc + " completed Task: " + task_code, task_code + " - " + title);
                    }
                }

                taskHistoryRepo.LogStartStopAction(task_id, MyTasksEvent.StopTask, personID, companyID);

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:CompleteSubTask", "PersonID: " + personID + " |CompanyID: " + companyID);
                return false;
            }
        }
        /// <summary>
        /// Same as CompleteTask except that store managers are not notified.
        /// UpdateQuickResponsebyApi calls it with platform 'Mobile'.
        /// </summary>
        public bool CompleteTaskAPI(Int32 personID, Int32 companyID, string fullname, int task_id, string platfromname)
        {
            try
            {
                PersonManager pMan = new PersonManager(db);

                CompanyManager cMan = new CompanyManager(db);
                Person assignee = pMan.GetPersonByID(personID);

                Task TaskAction = taskRepo.Find(task_id);

                taskRepo.SetTaskToOld(task_id);

                taskRepo.updateTaskStatus(companyID, task_id, personID);
                taskRepo.updatePlatformOfTask(companyID, task_id, personID, platfromname);
                taskRepo.ChangeTaskCompletionNumberBySubTask(task_id, personID, companyID);
                taskRepo.ResolveTaskStatusIfSubTasksAreResolved(task_id, personID, companyID);

                InsertActionsHistory(new TaskHistory()
                {
                    person_id = personID,
                    company_id = companyID,
                    action_date = DateTime.Now,
                    action_type = (int)MyTasksEvent.ResolvedTask,
                    task_id = task_id
                });

                var task_assignee_id = this.getAssigneeFromTaskID(task_id);
                var title = this.getTitleFromTaskID(task_id);
                var task_code = GetTaskCode(task_id);

                string assigneeDesc = string.Empty;

                if (string.IsNullOrWhiteSpace(assignee.employee_code))
                {
                    assigneeDesc = fullname;
                }
                else
                {
                    assigneeDesc = assignee.employee_code + " - " + fullname;
                }

                if (task_assignee_id != personID)
                {
                    notificationsSrv.DispatchNotification(personID, task_assignee_id, task_id, NotificationType.MyTasks_CompleteTask, companyID,
                        assigneeDesc + " completed Task: " + task_code, task_code + " - " + title);
                }

                taskHistoryRepo.LogStartStopAction(task_id, MyTasksEvent.StopTask, personID, companyID);

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:CompleteSubTask", "PersonID: " + personID + " |CompanyID: " + companyID);
                return false;
            }
        }

        /// <summary>
        /// Completes like CompleteTask but without the platform update, and only the assignee is
        /// notified.
        /// </summary>
        public bool DoneTask(Int32 personID, Int32 companyID, string fullname, int task_id)
        {
            try
            {
                PersonManager pMan = new PersonManager(db);

                CompanyManager cMan = new CompanyManager(db);
                Person assignee = pMan.GetPersonByID(personID);

                Task TaskAction = taskRepo.Find(task_id);

                taskRepo.SetTaskToOld(task_id);
                taskRepo.updateTaskStatus(companyID, task_id, personID);
                taskRepo.ChangeTaskCompletionNumberBySubTask(task_id, personID, companyID);
                taskRepo.ResolveTaskStatusIfSubTasksAreResolved(task_id, personID, companyID);
                InsertActionsHistory(new TaskHistory()
                {
                    person_id = personID,
                    company_id = companyID,
                    action_date = DateTime.Now,
                    action_type = (int)MyTasksEvent.ResolvedTask,
                    task_id = task_id
                }
                );

                var task_assignee_id = getAssigneeFromTaskID(task_id);
                var title = getTitleFromTaskID(task_id);
                var task_code = GetTaskCode(task_id);

                string assigneeDesc = string.Empty;

                if (string.IsNullOrWhiteSpace(assignee.employee_code))
                {
                    assigneeDesc = fullname;
                }
                else
                {
                    assigneeDesc = assignee.employee_code + " - " + fullname;
                }

                if (task_assignee_id != personID)
                {
                    notificationsSrv.DispatchNotification(
                        personID, task_assignee_id, task_id, NotificationType.MyTasks_CompleteTask, companyID,
                        assigneeDesc + " completed Task: " + task_code, task_code + " - " + title);
                }
                var storeManagers = cMan.GetStoreManagersByStoreAndCompanyID(TaskAction.store_id, companyID);

                taskHistoryRepo.LogStartStopAction(task_id, MyTasksEvent.StopTask, personID, companyID);

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:CompleteSubTask", "PersonID: " + personID + " |CompanyID: " + companyID);
                return false;
            }
        }

        /// <summary>
        /// Claims a task through the repository and records TakeTask when the claim succeeds.
        /// Unlike TakeTask, it sends no notices to the other eligible people.
        /// </summary>
        public bool ApiTakeTask(Int32 personID, Int32 companyID, Int32 task_id, bool IsManager)
        {
            try
            {
                bool tookTask = taskRepo.TakeTask(personID, companyID, task_id, IsManager);

                if (tookTask)
                {
                    InsertActionsHistory(new TaskHistory()
                    {
                        person_id = personID,
                        company_id = companyID,
                        action_date = DateTime.Now,
                        action_type = (int)MyTasksEvent.TakeTask,
                        task_id = task_id
                    });
                }
                return tookTask;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:TakeTask", "PersonID: " + personID + " |CompanyID: " + companyID);
                return false;
            }
        }

        /// <summary>
        /// API twin of CannotBeDone that takes plain ids. The storeid argument, not the task's
        /// store, decides which managers are notified.
        /// </summary>
        public bool CannotBeDoneByApi(int personid, int companyid, int storeid, int task_id, string comments, bool IsManager)
        {
            try
            {
                #region "TASK STATUS"

                taskRepo.CannotBeDone(task_id, companyid, personid);

                Task task = taskRepo.Find(task_id);

                CompanyManager man = new CompanyManager(db);

                PersonManager pMan = new PersonManager(db);

                Person matchedPerson = pMan.GetPersonByID(personid);

                #endregion "TASK STATUS"


                InsertActionsHistory(new TaskHistory()
                {
                    person_id = personid,
                    company_id = companyid,
                    action_date = DateTime.Now,
                    action_type = (int)MyTasksEvent.CannotBeDone,
                    task_id = task_id
                });

                var comment = taskCommentRepo.Insert(new TaskComment { task_id = task_id, company_id = companyid, person_id = personid, comment = comments, type_id = (int)TaskCommentType.CanNotBeDone, type_name = TaskCommentType.CanNotBeDone.ToString() });


                this.taskNotDoableReasonRepo.Insert(new TaskNotDoableReason { task_id = task_id, person_id = personid, comment_id = comment.record_id, reason = comments });

                var TaskTitle = this.getTitleFromTaskID(task_id);
                var task_code = GetTaskCode(task_id);
                string personDesc = string.Empty;

                var Assignee = new List<int>();

                Assignee = taskActionRepo.GetTaskActionWatchersFromSpecificAction(task.task_action_header_id).Select(x => x.person_id).ToList();
                Assignee.Add(task.create_user);
                Assignee = Assignee.Distinct().ToList();

                var store_id = taskRepo.GetStoreIDByTaskID(task_id, companyid);
                var store_name = man.getCompanyStoreByID(store_id).description;

                this.SendCannotBeDoneTaskEmail(string.Format("{0} - {1}", task_code, TaskTitle), store_name, Assignee, personid, comments);

                if (string.IsNullOrWhiteSpace(matchedPerson.employee_code))
                {
                    personDesc = matchedPerson.first_name + " " + matchedPerson.last_name;
                }
                else
                {
                    personDesc = matchedPerson.employee_code + " - " + matchedPerson.first_name + " " + matchedPerson.last_name;
                }

                #region "Send Notification"

                if (!IsManager)
                {
                    var taskStoreManagers = man.GetStoreManagersByStoreAndCompanyID(storeid, companyid);
                    foreach (var userID in taskStoreManagers)
                    {
                        notificationsSrv.DispatchNotification(personid, userID, task_id, NotificationType.MyTasks_CannotBeDone, companyid,
                        personDesc + " cannot complete Task " + task_code, task_code + " - " + TaskTitle);
                    }
                }
                else
                {
                    // In the manager path only the gatekeeper hand-off happens; the administrator
                    // and assignee lookups that follow send no notices.
                    this.taskRepo.SentTaskToGateKeeper(task_id);

                    var taskAdmins = man.GetAdministratorsByStoreAndCompanyID(storeid, companyid);
                    var assignee = this.taskRepo.assignees.GetData("task_id = " + task_id).ToList().FirstOrDefault();
                }

                #endregion "Send Notification"

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:CannotBeDone", "PersonID: " + personid + " |CompanyID: " + companyid);
                return false;
            }
        }

        #endregion "Tasks Task Functions"

        #region "Tasks Task Functions Updated"

        /// <summary>
        /// requirement helper to upload a file
        /// </summary>
        /// <param name="personID"></param>
        /// <param name="companyID"></param>
        /// <param name="task_id"></param>
        /// <returns></returns>
        public bool UpdateCompanyTaskFileUpload(Int32 personID, Int32 companyID, Int32 task_id)
        {
            try
            {
                #region "TASK STATUS"

                // Sets the task's file-uploaded flag and records an UploadFile event. The feedback
                // upload methods call this after storing each file.
                taskRepo.updateFileUploadedStatus(companyID, task_id, personID, true);

                #endregion "TASK STATUS"

                InsertActionsHistory(new TaskHistory
                {
                    person_id = personID,
                    company_id = companyID,
                    action_date = DateTime.Now,
                    action_type = (int)MyTasksEvent.UploadFile,
                    task_id = task_id
                });

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:UpdateCompanyTaskFileUpload", "PersonID: " + personID + " |CompanyID: " + companyID);
                return false;
            }
        }
        #endregion "Tasks Task Functions Updated"

        #region "Tasks Task Comments Functions"

        /// <summary>
        /// True when the repository returned a read record, false when it returned null. Exceptions
        /// are not caught here.
        /// </summary>
        public bool MarkCommentAsRead(int commentID, int personID, int companyID)
        {
            return taskCommentRepo.InsertCommentReadByUser(commentID, personID, companyID) == null ? false : true;
        }

        /// <summary>
        /// commentIDs goes to the repository as given, and the result is always true when no
        /// exception occurs.
        /// </summary>
        public bool MarkAllCommentAsRead(string commentIDs, int personID, int companyID)
        {
            taskCommentRepo.InsertMultipleCommentReadByUser(commentIDs, personID, companyID);

            return true;
        }

        /// <summary>
        /// Formats a task id as the 8-digit code shown in notices: 42 gives '00000042'. Ids longer
        /// than 8 characters keep their own digits, so 123456789 stays '123456789'.
        /// </summary>
        private string GetTaskCode(int task_id)
        {
            if (task_id.ToString().Length > 8)
            {
                return task_id.ToString();
            }
            else
            {
                return task_id.ToString("D8");
            }
        }

        #endregion "Tasks Task Comments Functions"

        #region Task API Functions

        /// <summary>
        /// Marks the task as old through the repository. Always returns true, and exceptions reach
        /// the caller.
        /// </summary>
        public bool SetTaskToOld(int taskID)
        {
            taskRepo.SetTaskToOld(taskID);
            return true;
        }

        #endregion Task API Functions

        #region GROUPED_TAKS

        /// <summary>
        /// Comments on every task in a group. grouped_target_type picks the group (template, base
        /// template or single task), limited to the given stores and statuses and never Cancelled.
        /// Returns false only for an unknown type or an exception; a group with no matching task
        /// still returns true.
        /// </summary>
        public bool AddCommentForGroupedTask(List<int> statuses, int id, int grouped_target_type, string comment, int personID, List<int> storeIDs, int companyID, bool isFront = false)
        {
            try
            {
                List<int> commentTasks = new List<int>();
                string columName = string.Empty;
                bool IsBackEndGrouped = false;

                // Assigned also pulls in NotDoable tasks; the caller's statuses list is changed in
                // place.
                if (statuses.Any(x => x == (int)TaskStatus.Assigned))
                {
                    statuses.Add((int)TaskStatus.NotDoable);
                }

                switch (grouped_target_type)
                {
                    case (int)GroupedTasksType.TemplateID:
                        columName = "task_template_id";
                        break;

                    // Base-template groups are keyed by the id of their first task (see
                    // CreateFrontEndTasks), so the query matches that task through task_id and the
                    // others through base_task_template_id.
                    case (int)GroupedTasksType.BaseTemplateID:
                        columName = "base_task_template_id";
                        IsBackEndGrouped = true;
                        break;

                    case (int)GroupedTasksType.TaskID:
                        columName = "task_id";
                        break;

                    // Any other type returns false before a query runs.
                    default:
                        return false;
                }
                string StorestIDs = String.Join(",", storeIDs);
                string Statuses = String.Join(",", statuses);
                // Example: base template 500, stores [3, 4] and statuses [Assigned] give
                // '(base_task_template_id=500 OR task_id=500) AND store_id in (3,4) AND status NOT
                // IN (Cancelled) AND status IN (Assigned,NotDoable)', with the statuses as
                // numbers. An empty store list gives 'in ()', which PostgreSQL rejects, so the
                // call returns false.
                commentTasks.AddRange(taskRepo.GetData(
                    (IsBackEndGrouped ? "(" + columName + "=" + id + " OR task_id=" + id + ")" : columName + "=" + id) + " AND store_id in (" + StorestIDs + ") AND status NOT IN (" + (int)TaskStatus.Cancelled + ") AND status IN (" + Statuses + ")").Select(x => x.task_id).ToList());

                // The result is not checked. Comments go through InsertCommentToTask, which
                // notifies only each task's assignee.
                InsertCommentForMultipleTask(commentTasks, comment, personID, companyID, isFront);
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:AddCommentForGroupedTask", "Task Action Task ID: " + id + " |CompanyID: " + companyID);
                return false;
            }
        }

        /// <summary>
        /// Comments on each listed task through InsertCommentToTask and marks each new comment read
        /// for its author. Returns the stored comments, or null when none was stored.
        /// </summary>
        public List<TaskCommentDTO> InsertCommentForMultipleTask(List<int> listOfTaskIds, string comment, int personID, int company_id, bool isFront = false)
        {
            try
            {
                List<TaskCommentDTO> commentedTasks = new List<TaskCommentDTO>();

                foreach (var taskID in listOfTaskIds)
                {
                    var record = InsertCommentToTask(taskID, comment, personID, company_id, isFront);
                    if (record != null)
                    {
                        MarkCommentAsRead(record.record_id, personID, company_id);
                        commentedTasks.Add(record);
                    }
                }

                if (commentedTasks.Count > 0)
                {
                    return commentedTasks;
                }

                return null;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:InsertCommentForMultipleTask", "CompanyID: " + company_id);
                return null;
            }
        }

        #endregion GROUPED_TAKS

        #region ACTION_OVERVIEW

        /// <summary>
        /// Insert Comments to Task. PARTIALLY INSIDE THE InsertTaskToComment(Int32 task_id, string comment, Int32 company_id, Int32 person_id) Method
        /// </summary>
        /// <param name="task_id"></param>
        /// <param name="comment"></param>
        /// <param name="person_id"></param>
        /// <param name="company_id"></param>
        /// <returns></returns>
        public TaskCommentDTO InsertCommentToTask(Int32 task_id, string comment, Int32 person_id, Int32 company_id, bool isFront = false)
        {
            // Created before the try block. The parameter order here is person_id then company_id,
            // the reverse of InsertTaskToComment.
            CompanyManager man = new CompanyManager(db);
            var task_code = GetTaskCode(task_id);

            PersonManager pMan = new PersonManager(db);
            string personDesc = string.Empty;

            try
            {
                InsertActionsHistory(
                    new TaskHistory
                    {
                        company_id = company_id,
                        action_date = DateTime.Now,
                        action_type = (int)MyTasksEvent.CommentedTask,
                        task_id = task_id,
                        person_id = person_id
                    }
                );

                // Uses 30 as the first argument, like InsertTaskToComment, but notifies only the
                // assignee and never the store managers.
                var record = this.taskRepo.InsertCommentToTask(30, task_id, comment, company_id, person_id, isFront);
                var assignee = taskRepo.GetAssigneeBytTaskID(task_id);

                Person matchedPerson = pMan.GetPersonByID(person_id);
                if (string.IsNullOrWhiteSpace(matchedPerson.employee_code))
                {
                    personDesc = matchedPerson.first_name + " " + matchedPerson.last_name;
                }
                else
                {
                    personDesc = matchedPerson.employee_code + " - " + matchedPerson.first_name + " " + matchedPerson.last_name;
                }

                if (assignee != null)
                {
                    if (assignee.person_id != person_id)
                    {
                        notificationsSrv.DispatchNotification(new Notification(person_id, assignee.person_id, task_id, NotificationType.MyTasks_UserMadeComment, company_id,
                        personDesc + " commented on Task " + task_code,
                        record.comment));
                    }
                }

                return record;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:InsertCommentToTask", "TaskID: " + task_id + " |CompanyID: " + company_id);
                return null;
            }
        }

        #endregion ACTION_OVERVIEW

        /// <summary>
        /// Role rows whose task_action_task_id equals the given id. Nothing here is caught, and
        /// only the first constructor sets taskActionRoleRepo.
        /// </summary>
        public List<TaskActionTaskRole> GetTaskActionTaskRoleByTaskId(int task_id)
        {
            return taskActionRoleRepo.GetData(" task_action_task_id = " + task_id).ToList();
        }

        public bool UpdateTaskActionDates(TaskActionUpdateDatesRequest data, int personID, int companyID)
        {
            // Returns the repository's result unchanged; nothing here is caught.
            return taskActionRepo.UpdateTaskActionDates(data, personID, companyID);
        }

        public List<Task> GetUnresolvedTasksByActionID(Int32 action_id)
        {
            try
            {
                // Null on failure, so callers must tell null apart from an empty list.
                return taskRepo.GetUnresolvedTasksByTaskActionIDs(action_id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:GetUnresolvedTasksByActionID", "task_action_id: " + action_id);
                return null;
            }
        }

        public List<Task> GetTasksByTaskActionID(int task_action_id)
        {
            try
            {
                // Null on failure, as in GetUnresolvedTasksByActionID.
                return taskRepo.GetTasksByTaskActionID(task_action_id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:GetTaskByTaskActionID", "task_action_id: " + task_action_id);
                return null;
            }
        }

        public TaskDTO GetTaskInfoDetails(int taskID, bool IsFront = false)
        {
            try
            {
                // IsFront is passed through to the repository; null after a logged error.
                return taskRepo.GetTaskDataInfo(taskID, IsFront);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:GetTaskInfoDetails", "TaskID: " + taskID);
                return null;
            }
        }

        public TaskDTO GetTaskDTOTemplate(TaskTemplateInput taskTemplate, int person_id, int company_id)
        {
            try
            {
                // Unlike the other lookups, a failure returns an empty TaskDTO instead of null.
                return taskRepo.GetTaskTemplate(taskTemplate, person_id, company_id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:GetTaskDTOTemplate", "TaskID: " + taskTemplate.TaskID);
                return new TaskDTO();
            }
        }

        public RelatedTaskDTO InsertNonExistedRelatedTask(RelatedTaskDTO relatedTask, int personID)
        {
            try
            {
                return taskRepo.InsertNonExistedRelatedTask(relatedTask, personID);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:InsertNonExistedRelatedTask", "TaskID: " + relatedTask.related_task_id);
                return null;
            }
        }

        public TaskAssigneeDTO ReassignEligibleAssignee(TaskEligibleAssigneeDTO eligibleAssignee, int person_id, bool IsFront = false)
        {
            try
            {
                // Reassigns through the repository, then notifies the new person. Unlike
                // InsertAssigneeInTask there is no check against the caller, so a self-assignment
                // also sends a notice.
                TaskAssigneeDTO assignee = taskRepo.ReassignEligibleAssignee(eligibleAssignee, IsFront);
                var TaskTitle = this.getTitleFromTaskID(eligibleAssignee.task_id);
                var task_code = GetTaskCode(eligibleAssignee.task_id);
                notificationsSrv.DispatchNotification(person_id, eligibleAssignee.person_id, eligibleAssignee.task_id, NotificationType.MyTasks_Reassign_Task, eligibleAssignee.company_id,
                        "You have been assigned to Task " + task_code, task_code + " - " + TaskTitle);
                return assignee;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:ReassignEligibleAssignee", "TaskID: " + eligibleAssignee.task_id);
                return null;
            }
        }

        public Int32 RemoveEligibleAssignee(TaskEligibleAssigneeDTO eligibleAssignee)
        {
            try
            {
                // Returns the repository count, or 0 after a logged error.
                return taskRepo.RemoveEligibleAssignee(eligibleAssignee);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:RemoveEligibleAssignee", "TaskID: " + eligibleAssignee.task_id);
                return 0;
            }
        }

        // Removes the normal assignee (when a task is once more available for the assignment)
        public TaskAssigneeDTO RemoveNormalAssignee(TaskAssigneeDTO assignee, bool IsFront = false)
        {
            try
            {
                // The input object is returned unchanged; the repository call's result is not
                // read.
                taskRepo.RemoveNormalAssignee(assignee, IsFront);

                return assignee;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:RemoveNormalAssignee", "TaskID: " + assignee.task_id);
                return null;
            }
        }

        /// <summary>
        /// Prepares a task DTO for saving. An id of 0 means a new draft created by person_id, and
        /// any other id means an update; FromPublish then sets Assigned and a release date. The
        /// repository saves the task with its details and returns the result, or null on failure.
        /// </summary>
        public TaskDTO UpdateTaskDTOWithItsDetails(TaskDTO taskDTO, bool FromPublish, int person_id, int company_id)
        {
            try
            {
                if (taskDTO.task_id == 0)
                {
                    taskDTO.State = BTInfra.Data.State.Added;
                    taskDTO.create_user = person_id;
                    taskDTO.last_user = person_id;
                    taskDTO.status = (int)TaskStatus.Draft;
                }
                else
                {
                    taskDTO.State = BTInfra.Data.State.Modified;
                    taskDTO.last_user = person_id;
                }

                // Publishing comes after the new-task block so that its status wins over Draft.
                if (FromPublish)
                {
                    taskDTO.status = (int)TaskStatus.Assigned;
                    // release_date is taken in UTC, while the history rows written elsewhere in
                    // this class use local time.
                    taskDTO.release_date = DateTime.UtcNow;
                }

                return taskRepo.SaveTaskDTOWithDetails(taskDTO, person_id, company_id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MytasksService:UpdateTaskDTOWithItsDetails", "TaskID: " + taskDTO.task_id);
                return null;
            }
        }

        /// <summary>
        /// Moves one task's deadline, records ChangeDeadline, extends the action's due date when
        /// the new end is later, and notifies the assignee. When ChangeEndDateMultipleTask calls
        /// it, it receives the person label and a list to collect end dates, and the caller updates
        /// the action.
        /// </summary>
        public StoreTaskListItemDetails ChangeEndDateOfExistingTask(int task_id, DateTime new_end_date, int person_id, int companyID, string PersonDescr = "", List<DateTime> oldEndDates = null)
        {
            try
            {
                TaskAction actionDetails = new TaskAction();
                // A label passed in is reused, so a bulk caller looks the person up only once.
                if (string.IsNullOrWhiteSpace(PersonDescr))
                {
                    PersonManager pMan = new PersonManager(db);
                    Person person = pMan.GetPersonByID(person_id);
                    if (string.IsNullOrWhiteSpace(person.employee_code))
                    {
                        PersonDescr = person.first_name + " " + person.last_name;
                    }
                    else
                    {
                        PersonDescr = person.employee_code + " - " + person.first_name + " " + person.last_name;
                    }
                }

                // The repository returns the updated task with its code, assignee id, end date and
                // action header id, which the steps below use.
                StoreTaskListItemDetails taskDetails = this.taskRepo.ChangeEndDateOfExistingTask(task_id, new_end_date, person_id, companyID);

                InsertActionsHistory(new TaskHistory
                {
                    company_id = companyID,
                    action_date = DateTime.Now,
                    action_type = (int)MyTasksEvent.ChangeDeadline,
                    task_id = taskDetails.task_id,
                    person_id = person_id
                });

                // A null list means a single change, so the action's due date is pushed out here.
                // Example: an action due on the 10th and a task end on the 15th give a due date of
                // the 15th. A task end on the 5th leaves it unchanged, so the due date never moves
                // earlier.
                if (oldEndDates == null)
                {
                    actionDetails = taskActionRepo.Find(taskDetails.task_action_header_id);
                    if (actionDetails.due_date < taskDetails.end_date)
                    {
                        actionDetails.due_date = taskDetails.end_date;
                        actionDetails.last_user = person_id;

                        taskActionRepo.Update(actionDetails);
                        taskActionRepo.LogTaskActionHistory(actionDetails.task_action_id, TaskActionHistory.EndDateExtendedDueToTaskChanged, person_id, companyID);
                    }
                }
                else
                {
                    // In bulk mode the end date is only collected; the caller applies the latest
                    // one once.
                    oldEndDates.Add(taskDetails.end_date);
                }

                // The notice body shows the requested date as dd-MM-yyyy and goes to the assignee
                // id returned by the repository.
                notificationsSrv.DispatchNotification(new Notification(person_id, taskDetails.assignee_id, taskDetails.task_id, NotificationType.MyTasks_UserChangeDueDate, companyID,
                                PersonDescr + " change Due Date on Task " + taskDetails.task_code, "Now Due Date is at " + new_end_date.ToString("dd-MM-yyyy")));

                return taskDetails;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MytasksService:ChangeEndDateOfExistingTask", "TaskID: " + task_id + "| new_end_date = " + new_end_date);
                return null;
            }
        }

        /// <summary>
        /// Moves several deadlines using one person label, then extends the action's due date once
        /// to the latest collected end date. Returns the changed tasks, or null after a failure.
        /// </summary>
        public List<StoreTaskListItemDetails> ChangeEndDateMultipleTask(List<int> listOfTaskIds, DateTime new_end_date, int person_id, int companyID)
        {
            try
            {
                List<StoreTaskListItemDetails> taskDetails = new List<StoreTaskListItemDetails>();

                PersonManager pMan = new PersonManager(db);

                List<DateTime> oldEndDates = new List<DateTime>();

                TaskAction actionDetails = new TaskAction();
                string PersonDescr = string.Empty;
                Person person = pMan.GetPersonByID(person_id);
                if (string.IsNullOrWhiteSpace(person.employee_code))
                {
                    PersonDescr = person.first_name + " " + person.last_name;
                }
                else
                {
                    PersonDescr = person.employee_code + " - " + person.first_name + " " + person.last_name;
                }

                foreach (int taskId in listOfTaskIds)
                {
                    // A failing task returns null, so it does not appear in the result.
                    StoreTaskListItemDetails oneOfTaskDetails = ChangeEndDateOfExistingTask(taskId, new_end_date, person_id, companyID, PersonDescr, oldEndDates);

                    if (oneOfTaskDetails != null)
                    {
                        taskDetails.Add(oneOfTaskDetails);
                    }
                }

                // Max throws on an empty list, so when no task changed the method returns null.
                DateTime neverHigherEndDateThan = oldEndDates.Max();

                // asuming that all tasks are in the same action, we only advance the action end date once
                actionDetails = taskActionRepo.Find(taskDetails[0].task_action_header_id);
                // Example: collected ends on the 12th, 15th and 14th, with the action due on the
                // 13th, give a due date of the 15th.
                if (actionDetails.due_date < neverHigherEndDateThan)
                {
                    actionDetails.due_date = neverHigherEndDateThan;
                    actionDetails.last_user = person_id;

                    taskActionRepo.Update(actionDetails);
                    taskActionRepo.LogTaskActionHistory(actionDetails.task_action_id, TaskActionHistory.EndDateExtendedDueToTaskChanged, person_id, companyID);
                }

                return taskDetails;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MytasksService:ChangeEndDateMultipleTask", "Company ID: " + companyID + "|new_end_date: " + new_end_date);
                return null;
            }
        }

        public List<TaskEligibleAssigneeDTO> InsertElligbleAssigneeToCompanyTask(string person_id, Int32 task_id, Int32 company_id, bool IsFront = false)
        {
            try
            {
                // Returns eligible-assignee DTOs for the persons in the comma-separated person_id
                // string on this task; nothing is written here.
                return taskRepo.GetTaskEligibleAssigneeDTOByPersonAndTaskID(person_id, task_id, company_id, IsFront);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:InsertElligbleAssigneeToCompanyTask", "param: " + task_id);
                return null;
            }
        }

        /// <summary>
        /// Inserts a person as assignee to a company task from the task details view.
        /// </summary>
        /// <returns>A List of assignees</returns>
        public List<TaskAssigneeDTO> InsertAssigneeToCompanyTaskFromDetailView(Task reassignModel, int personID, int companyID, bool IsFront = false)
        {
            try
            {
                List<TaskAssignee> newAssignees = new List<TaskAssignee>();
                List<TaskAssigneeDTO> assigneeList = new List<TaskAssigneeDTO>();

                // Uses the caller when assigned_to_me is set, otherwise only chosen_assignees[0].
                // An empty list throws, and the method returns null.
                if (reassignModel.assigned_to_me)
                {
                    newAssignees.Add(new TaskAssignee()
                    {
                        company_id = companyID,
                        person_id = personID,
                        task_id = reassignModel.task_id
                    });
                    // InsertAssigneeInTask catches its own errors, so a failed assignment still
                    // goes on to the pin reset and the lookup.
                    this.InsertAssigneeInTask(new TaskAssignee()
                    {
                        company_id = companyID,
                        person_id = personID,
                        task_id = reassignModel.task_id,
                        create_user = personID
                    }, personID);
                }
                else
                {
                    newAssignees.Add(new TaskAssignee()
                    {
                        company_id = companyID,
                        person_id = reassignModel.chosen_assignees[0],
                        task_id = reassignModel.task_id
                    });
                    this.InsertAssigneeInTask(new TaskAssignee()
                    {
                        company_id = companyID,
                        person_id = reassignModel.chosen_assignees[0],
                        task_id = reassignModel.task_id,
                        create_user = personID
                    }, personID);
                }

                // Clears the caller's pin on the task after the reassignment.
                SetTaskPinnedStatus(reassignModel.task_id, personID, false);

                // Reads back each stored assignee as a DTO, passing IsFront through.
                newAssignees.ForEach(x => assigneeList.Add(taskRepo.GetTaskAssigneeDTOByPersonAndTaskID(x.person_id, x.task_id, x.company_id, IsFront)));

                return assigneeList;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:InsertAssigneeToCompanyTaskFromDetailView", "Task ID : " + reassignModel.task_id);
                return null;
            }
        }

        /// <summary>
        /// Reassigns a task to eligible assigneesfrom the task details view.
        /// </summary>
        /// <returns>A List of assignees</returns>
        public List<TaskEligibleAssigneeDTO> ReassignTaskToEligibleAssigneesFromDetailView(Task reassignModel, LoginInfo LoginUser, bool IsFront = false)
        {
            try
            {
                // Loaded for its title, which the notices use.
                Task oldTask = taskRepo.Find(reassignModel.task_id);

                List<TaskEligibleAssignee> newEligibleAssignees = new List<TaskEligibleAssignee>();

                // The caller comes first when assigned_to_me is set, followed by every chosen
                // person. Example: caller 5 with assigned_to_me and chosen [8, 9] gives eligible
                // [5, 8, 9].
                if (reassignModel.assigned_to_me)
                {
                    newEligibleAssignees.Add(new TaskEligibleAssignee()
                    {
                        company_id = LoginUser.company,
                        person_id = LoginUser.person_id,
                        task_id = reassignModel.task_id,
                        create_user = LoginUser.person_id,
                        last_user = LoginUser.person_id
                    });
                }

                // Adding new eligible assignees
                foreach (int eligibleAssignee in reassignModel.chosen_assignees)
                {
                    newEligibleAssignees.Add(new TaskEligibleAssignee()
                    {
                        company_id = LoginUser.company,
                        person_id = eligibleAssignee,
                        task_id = reassignModel.task_id,
                        create_user = LoginUser.person_id,
                        last_user = LoginUser.person_id
                    });
                }

                this.taskRepo.ReassignTaskToEligibleAssignees(newEligibleAssignees, reassignModel.task_id, LoginUser);

                // Only chosen people other than the caller get the 'New Dropbox Task' notice; a
                // caller added through assigned_to_me gets none.
                foreach (var assignee in reassignModel.chosen_assignees)
                {
                    if (LoginUser.person_id != assignee)
                    { 
                        notificationsSrv.DispatchNotification(LoginUser.person_id, assignee, reassignModel.task_id, NotificationType.MyTasks_NewDropboxTask, LoginUser.company,
                            "New Dropbox Task " + GetTaskCode(reassignModel.task_id) + " " + oldTask.title, GetTaskCode(reassignModel.task_id) + " - " + oldTask.title);
                    }
                }

                SetTaskPinnedStatus(reassignModel.task_id, LoginUser.person_id, false);

                // Returns DTOs for every person in the new list, with the ids joined as '5,8,9'.
                return taskRepo.GetTaskEligibleAssigneeDTOByPersonAndTaskID(string.Join(",", newEligibleAssignees.Select(x => x.person_id)), reassignModel.task_id, LoginUser.company, IsFront);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:ReassignTaskToEligibleAssigneesFromDetailView", "PersonID: " + LoginUser.person_id + " |CompanyID: " + LoginUser.company);
                return null;
            }
        }

        public RelatedTaskDTO InsertRelatedTask(int task_id, int related_task_id, bool IsSubtask, bool IsParentTask, int personID, int companyID)
        {
            try
            {
                // Returns null after a logged error.
                return taskRepo.InsertRelatedTask(task_id, related_task_id, IsSubtask, IsParentTask, personID, companyID);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MytasksService:InsertRelatedTask", string.Empty);
                return null;
            }
        }

        public int RemoveRelatedTask(RelatedTaskDTO relatedTask, int personID, int companyID)
        {
            try
            {
                // Returns 0 after a logged error.
                return taskRepo.RemoveRelatedTask(relatedTask, personID, companyID);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MytasksService:RemoveRelatedTask", string.Empty);
                return 0;
            }
        }

        public TaskActionOverviewDTO GetActionOverviewByActionID(int task_action_id, int requestingPerson = 0)
        {
            try
            {
                // requestingPerson defaults to 0 when no person is given.
                return taskActDetailsRepo.LoadTaskActionOverview(task_action_id, requestingPerson);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MytasksService:GetActionoverview", "Task Action ID: " + task_action_id);
                return null;
            }
        }

        public TaskMaterial GetSupportiveMaterialByRecordID(int record_id)
        {
            try
            {
                // Ids of 0 or less return null without a lookup. Only the material row is read,
                // not its file bytes.
                if (record_id > 0)
                {
                    return taskRepo.materials.Find(record_id);
                }

                return null;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:GetSupportiveMaterialByRecordID", "Supportive Material Record ID: " + record_id);
                return null;
            }
        }

        /// <summary>
        /// Loads the task's material rows for the company and attaches each one's stored bytes, one
        /// taskActionService call per material. A task id of 0 or less returns null, while a task
        /// without materials returns an empty list.
        /// </summary>
        public List<TaskMaterial> GetSupportiveMaterialByTaskID(int task_id, int company_id)
        {
            try
            {
                List<TaskMaterial> materials = new List<TaskMaterial>();

                if (task_id > 0)
                {
                    materials = taskRepo.materials.GetData("task_id = " + task_id + " and company_id=" + company_id).ToList();

                    foreach (var material in materials)
                    {
                        material.file_data = taskActionService.getMaterialFileByRecordID(material.material_id);
                    }

                    return materials;
                }

                return null;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:GetSupportiveMaterialByTaskID", "Supportive Material Task ID: " + task_id);
                return null;
            }
        }

        public List<TaskFeedback> GetFeedbackByTaskId(int task_id)
        {
            try
            {
                // Soft-deleted feedback rows (is_deleted true) are left out, and a task id of 0 or
                // less returns null.
                if (task_id > 0)
                {
                    return taskRepo.feedbacks.GetData("task_id = " + task_id + " and is_deleted=false").ToList();
                }

                return null;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:GetFeedbackByTaskId", "task_id: " + task_id);
                return null;
            }
        }

        public List<TaskFeedback> GetFeedbackByTaskIDs(string taskIDs)
        {
            try
            {
                // ToSqlIdList keeps only the integer entries of taskIDs: '4, x,7' becomes '4,7'.
                // If no entry is an integer the query gets 'in ()', and the method returns null.
                if (!string.IsNullOrWhiteSpace(taskIDs))
                {
                    return taskRepo.feedbacks.GetData("task_id in (" + ToSqlIdList(taskIDs) + ") and is_deleted=false").ToList();
                }

                return null;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:GetFeedbackByTaskIDs", "taskIDs: " + taskIDs);
                return null;
            }
        }

        public List<TaskFeedback> GetFeedbackData(string IDs)
        {
            try
            {
                // Reads from the repository on the files connection, which holds the file bytes.
                // IDs is filtered the same way as in GetFeedbackByTaskIDs.
                if (!string.IsNullOrWhiteSpace(IDs))
                {
                    return taskFeedbackRepoData.GetData("feedback_id in(" + ToSqlIdList(IDs) + ")").ToList();
                }

                return null;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:GetFeedbackByTaskIDs", "IDs: " + IDs);
                return null;
            }
        }

        public int GetFeedbacksSize(string IDs)
        {
            try
            {
                // Blank input returns 0 without a query; otherwise the repository on the files
                // connection computes the size.
                if (!string.IsNullOrWhiteSpace(IDs))
                {
                    return taskFeedbackRepoData.GetFeedbacksSize(IDs);
                }

                return 0;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:GetFeedbacksSize", "IDs: " + IDs);
                return 0;
            }
        }

        public TaskFeedback GetTaskeFeedbackByRecordID(int record_id)
        {
            try
            {
                // Reads the metadata row from taskRepo.feedbacks; GetTaskFeedbackDataByRecordId
                // reads the row that carries the bytes.
                if (record_id > 0)
                {
                    return taskRepo.feedbacks.Find(record_id);
                }

                return null;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:GetTaskeFeedbackByRecordID", "Feedback Record ID: " + record_id);
                return null;
            }
        }

        public TaskFeedback GetTaskFeedbackDataByRecordId(int record_id)
        {
            try
            {
                // Reads the row with bytes from the files connection; ids of 0 or less give null.
                if (record_id > 0)
                {
                    return taskFeedbackRepoData.Find(record_id);
                }

                return null;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:GetTaskFeedbackDataByRecordId", "Feedback Record ID: " + record_id);
                return null;
            }
        }

        public TaskActionOverviewDTO SearchCompanyTasksOverview(SearchCompanyTasksFiltersOverview TaskFilters, int requestingPerson)
        {
            try
            {
                TaskActionOverviewDTO overview = new TaskActionOverviewDTO();
                // Builds the filter text, adds an is_read condition only on tabs 1 and 2, and asks
                // the overview repository for the area, store and task lists of the action.
                string where = ConstructWhereForSearchTasksFiltres(TaskFilters);
                string readFilter = "";

                if (TaskFilters.filter_tab == 1 || TaskFilters.filter_tab == 2)
                {
                    // is_read is a C# bool, so the text reads ' where is_read = True ' or ' where
                    // is_read = False '.
                    readFilter = string.Format(" where is_read = {0} ", TaskFilters.is_read);
                }

                overview.AreasStoresTasks = taskActDetailsRepo.LoadAreasStoresTasks(TaskFilters.task_action_id, requestingPerson, where, readFilter, TaskFilters.filter_tab);

                return overview;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:SearchCompanyTasksOverview", "");
                return null;
            }
        }

        /// <summary>
        /// Turns the overview filters into a series of ' and ...' conditions to append to an
        /// existing WHERE. Unset filters add nothing, and an exception gives null.
        /// </summary>
        public string ConstructWhereForSearchTasksFiltres(SearchCompanyTasksFiltersOverview TaskFilters)
        {
            try
            {
                string where = "";

                if (!string.IsNullOrWhiteSpace(TaskFilters.code))
                {
                    // Leading zeros are stripped so the code matches the unpadded id text:
                    // '000123' searches for '123'. This changes TaskFilters.code itself, and an
                    // all-zero code becomes empty and matches every id.
                    if (TaskFilters.code.StartsWith("0"))
                    {
                        TaskFilters.code = TaskFilters.code.TrimStart('0');
                    }

                    where += string.Format(" and ( lower(task_id::text) like '%{0}%' ) ", EscapeSqlText(TaskFilters.code.ToLower()));
                }

                // Title matching ignores case because both sides are lowercased; EscapeSqlText
                // doubles any single quotes.
                if (!string.IsNullOrWhiteSpace(TaskFilters.title))
                {
                    where += string.Format(" and (lower(title) like '%{0}%' ) ", EscapeSqlText(TaskFilters.title.ToLower()));
                }

                // DateTime.MinValue means the date was not given; given dates are written in the
                // round-trip 'o' format.
                if (TaskFilters.filter_start_date > DateTime.MinValue)
                {
                    where += string.Format(" and start_date >= '{0}' ", TaskFilters.filter_start_date.ToString("o"));
                }

                if (TaskFilters.filter_end_date > DateTime.MinValue)
                {
                    where += string.Format(" and deadline <= '{0}' ", TaskFilters.filter_end_date.ToString("o"));
                }

                // 0 means no priority filter; status follows the same rule.
                if (TaskFilters.filter_priority != 0)
                {
                    where += string.Format(" and priority = '{0}'", TaskFilters.filter_priority);
                }

                if (TaskFilters.filter_status != 0)
                {
                    where += string.Format(" and status = '{0}'", TaskFilters.filter_status);
                }

                // Keeps only tasks with a feedback id other than 0.
                if (TaskFilters.filter_feedbacks)
                {
                    where += " and feedback_id != 0 ";
                }

                if (TaskFilters.filter_completion_date_from > DateTime.MinValue)
                {
                    where += string.Format(" and completion_date >= '{0}' ", TaskFilters.filter_completion_date_from.ToString("o"));
                }

                if (TaskFilters.filter_completion_date_to > DateTime.MinValue)
                {
                    where += string.Format(" and completion_date <= '{0}' ", TaskFilters.filter_completion_date_to.ToString("o"));
                }

                return where;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:ConstructWhereForSearchTasksFiltres", "");
                return null;
            }
        }

        public bool SetTaskPinnedStatus(int task_id, int person_id, bool is_pinned)
        {
            try
            {
                // Sets or clears the person's pin on the task; returns false after a logged error.
                taskRepo.SetTaskPinnedStatus(task_id, person_id, is_pinned);
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:DeletePersonalTask", "Task ID: " + task_id);
                return false;
            }
        }

        public bool DeletePersonalTask(int task_id)
        {
            try
            {
                // Loads the task with its related rows, marks it Deleted and removes it in one
                // deep transaction. An unknown id throws and returns false.
                Task task = taskRepo.GetDataDeep(task_id);
                task.State = BTInfra.Data.State.Deleted;
                taskRepo.DeleteDataDeepTransaction(task);
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:DeletePersonalTask", "Task ID: " + task_id);
                return false;
            }
        }

        public string GetTitleOfTaskByTaskTemplateID(int task_template_id, string frontCreated)
        {
            try
            {
                // frontCreated must read 'true' or 'false' in any case. Any other text, or null,
                // is caught and gives an empty title.
                bool isFrontCreated = Convert.ToBoolean(frontCreated.ToLower());
                return taskRepo.GetTitleOfTaskByTaskTemplateID(task_template_id, isFrontCreated);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:GetTitleOfTaskByTaskTemplateID", "Task Template ID: " + task_template_id);
                return string.Empty;
            }
        }

        public int CheckIfParentTaskAssigned(int task_id)
        {
            try
            {
                // -1 signals an error, which keeps it apart from the repository's own results.
                return taskRepo.GetAssigneeIDForParentTask(task_id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:CheckIfParentTaskAssigned", "Task ID: " + task_id);
                return -1;
            }
        }

        public bool CheckIfTaskIsAssignedOrDpoboxAssigned(int task_id, int person_id, int company_id)
        {
            try
            {
                // A Direct task belongs to its single assignee. A DropBox task belongs to the
                // taker once taken, and to every eligible person before that. Any other assignment
                // type gives false.
                Task task = taskRepo.Find(task_id);

                if (task.assignment_type == (int)TaskAssignmentType.Direct)
                {
                    // A task without an assignee row makes FirstOrDefault return null, the check
                    // throws, and the method returns false.
                    return taskRepo.assignees.GetData(string.Format("task_id = {0} AND company_id = {1}", task_id, company_id)).FirstOrDefault().person_id == person_id;
                }

                if (task.assignment_type == (int)TaskAssignmentType.DropBox)
                {
                    if (task.dropbox_taken)
                    {
                        return taskRepo.assignees.GetData(string.Format("task_id = {0} AND company_id = {1}", task_id, company_id)).FirstOrDefault().person_id == person_id;
                    }

                    return taskRepo.elassigneed.GetData(string.Format("task_id = {0} AND company_id = {1}", task_id, company_id)).ToList().Select(x => x.person_id).ToList().Contains(person_id);
                }

                return false;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:CheckIfTaskIsAssignedOrDpoboxAssigned", "Task ID: " + task_id);
                return false;
            }
        }

        public TaskAssigneeDTO CheckIfTaskIsAlreadyTaken(int task_id, int person_id, int company_id)
        {
            try
            {
                // Reports whether a taken task belongs to someone else. An untaken task, and a
                // taken task without an assignee, both give a DTO for the caller with
                // has_different_assignee false; null means an error.
                if (taskRepo.Find(task_id).dropbox_taken)
                {
                    TaskAssigneeDTO assignee = taskRepo.GetAssigneeForNotificationByTaskID(task_id, company_id);

                    if (assignee != null)
                    {
                        assignee.has_different_assignee = assignee.person_id != person_id;
                        return assignee;
                    }

                    return new TaskAssigneeDTO() { task_id = task_id, person_id = person_id, has_different_assignee = false };
                }

                return new TaskAssigneeDTO() { task_id = task_id, person_id = person_id, has_different_assignee = false };
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:CheckIfTaskIsAlreadyTaken", "Task ID: " + task_id);
                return null;
            }
        }

        public bool CheckIfUserCanEnterTask(int task_id, int personID, int company_id, bool IsManager)
        {
            try
            {
                // Decides whether a person may open a task. Cancelled tasks are closed to
                // everyone, managers included; otherwise managers always pass, and other people
                // pass by assignment type as below.
                Task task = taskRepo.Find(task_id);

                if (task.status == (int)TaskStatus.Cancelled)
                {
                    return false;
                }

                // Direct: the assignee may enter; when there is no assignee, only managers may.
                if (task.assignment_type == (int)TaskAssignmentType.Direct)
                {
                    TaskAssignee assignee = taskAssigneeRepo.GetData(string.Format("task_id = {0} AND company_id = {1}", task_id, company_id)).FirstOrDefault();

                    if (assignee != null)
                    {
                        return assignee.person_id == personID || IsManager;
                    }

                    return IsManager;
                }

                if (task.assignment_type == (int)TaskAssignmentType.DropBox)
                {
                    List<TaskEligibleAssignee> eligibleAssignees = taskRepo.elassigneed.GetData(string.Format("task_id = {0} AND company_id = {1}", task_id, company_id)).ToList();

                    // Taken DropBox: the taker and the eligible people may enter. If no assignee
                    // row is found, the method falls through to the final IsManager result.
                    if (task.dropbox_taken)
                    {
                        TaskAssignee assignee = taskAssigneeRepo.GetData(string.Format("task_id = {0} AND company_id = {1}", task_id, company_id)).FirstOrDefault();

                        if (eligibleAssignees != null && assignee != null)
                        {
                            return assignee.person_id == personID || IsManager || eligibleAssignees.Any(x => x.person_id == personID);
                        }
                    }
                    else
                    {
                        // Untaken DropBox: any eligible person may enter.
                        return IsManager || eligibleAssignees.Any(x => x.person_id == personID);
                    }
                }

                return IsManager;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:CheckIfTaskIsAlreadyTaken", "Task ID: " + task_id);
                return false;
            }
        }

        /// <summary>
        /// Writes one history row and reports success; errors are logged and turned into false.
        /// Callers ignore the result, so a failed history write never stops the action it belongs
        /// to.
        /// </summary>
        public bool InsertActionsHistory(TaskHistory history)
        {
            try
            {
                taskHistoryRepo.Insert(history);
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:InsertActionsHistory", "");
                return false;
            }
        }

        public bool AssignTaskToAll(List<TaskAssignee> Assignees, int task_id, int personID, int companyID)
        {
            try
            {
                // Appends an assignee to Assignees for each entry that listManager.PersonsByStore
                // returns, using entry.value as the person id. The company comes from
                // CurrentProfile.LoginUser rather than from companyID, and nothing is saved here.
                listManager lMan = new listManager(db);

                foreach (var person in lMan.PersonsByStore(CurrentProfile.LoginUser.company))
                {
                    Assignees.Add(new TaskAssignee()
                    {
                        company_id = CurrentProfile.LoginUser.company,
                        person_id = person.value,
                        task_id = task_id
                    });
                }

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:AssignTaskToAll", "taskID: " + task_id);
                return false;
            }
        }

        /// <summary>
        /// Creates tasks
        /// </summary>
        /// <param name="newTask"></param>
        /// <returns></returns>
        public List<TeamTaskGroupedDTO> CreateAggregatedTask(Task newTask, LoginInfo LoginUser)
        {
            // Creates the tasks through CreateFrontEndTasks and returns the aggregated team view
            // for their distinct ids.
            List<int> task_ids = new List<int>();
            var ret = CreateFrontEndTasks(newTask, LoginUser);
            task_ids = ret.Select(x => x.task_id).Distinct().ToList();
            return taskRepo.GetFrontEndCreatedAggregatedTask(task_ids);
        }
        
        public List<Task> CreateTasks(Task newTask, LoginInfo LoginUser)
        {
            // Returns the list from CreateFrontEndTasks directly.
            return CreateFrontEndTasks(newTask, LoginUser);
        }

        public List<Task> CreateFrontEndTasks(Task newTask, LoginInfo LoginUser)
        {
            // Creates tasks from a front-end request: Direct assignment yields one task per chosen
            // person, and DropBox yields one task with every chosen person as eligible. Each task
            // is saved, logged as CreatedTask, announced to its assignees and given copies of the
            // pending materials. The pending materials are then deleted, and the store managers
            // get a team-task notice. Nothing is caught, so an exception can leave some tasks
            // already saved.
            List<Task> newTasks = new List<Task>();
            Nullable<System.DateTime> creationDate = DateTime.Now;
            PersonManager pMan = new PersonManager(db);
            String taskMaterialsString = string.Empty;
            // Pending material ids are joined into a string such as '11,12' and reused for every
            // task.
            if (newTask.Materials.Count > 0)
            {
                taskMaterialsString = String.Join(",", newTask.Materials.Select(x => x.record_id).ToArray());
            }

            // Tasks created from the calendar start at the chosen start date instead of now.
            if (newTask.add_from_calendar)
            {
                creationDate = newTask.start_date;
            }

            bool baseTaskDefined = false;
            int baseTaskTemplateId = 0;

            Task ParentTask = null;
            // The parent task is loaded only when a parent id is given.
            if (newTask.parent_task_id > 0)
            {
                ParentTask = GetTaskByTaskId(newTask.parent_task_id);
            }
            var ParentTaskActionHeaderId = (ParentTask != null) ? ParentTask.task_action_header_id : 0;

            Task newTaskFrontEnd = null;
            if (newTask.assignment_type == (int)TaskAssignmentType.Direct)
            {
                // Direct: assigned_to_me adds the caller to chosen_assignees, creating the list
                // when it is null; the request object is changed in place.
                if (newTask.assigned_to_me)
                {
                    if (newTask.chosen_assignees == null)
                    {
                        newTask.chosen_assignees = new List<int>();
                    }

                    newTask.chosen_assignees.Add(LoginUser.person_id);
                }


                // One task per person. Example: chosen [4, 9] plus the caller 5 yields three
                // tasks, and the one for 5 is flagged personal.
                foreach (var assignee in newTask.chosen_assignees)
                {
                    Person assigneeData = pMan.GetPersonByID(assignee);

                    // VisitLog tasks complete by quick response and all others by being marked
                    // completed. Subtask creation is allowed only on tasks without a parent. When
                    // assigned_to_me is set, every task in the batch takes the caller's image, and
                    // person_description joins code and names with spaces, not ' - '.
                    newTaskFrontEnd = new Task()
                    {
                        completion_type = (newTask.task_type == (int)MyTasksTaskType.VisitLog) ? (int)CompletionType.QuickResponse : (int)CompletionType.MarkAsCompleted,
                        is_personal_task = (assignee == LoginUser.person_id),
                        title = newTask.title,
                        description = newTask.description,
                        deadline = newTask.deadline,
                        start_date = creationDate,
                        priority = newTask.priority,
                        release_date = DateTime.Now,
                        status = (int)TaskStatus.Assigned,
                        company_id = LoginUser.company,
                        limitations = "0",
                        assignment_type = newTask.assignment_type,
                        tags = "",
                        parent_task_id = newTask.parent_task_id,
                        is_new = true,
                        store_id = LoginUser.store,
                        visible_from = DateTime.Now,
                        task_action_header_id = newTask.task_action_header_id,
                        create_user = LoginUser.person_id,
                        last_user = LoginUser.person_id,
                        estimated_time = newTask.estimated_time,
                        full_name_of_create_user = LoginUser.name,
                        image = (newTask.assigned_to_me) ? this.GetImageOfAssignee(LoginUser.person_id) : this.GetImageOfAssignee(assignee),
                        allow_main_reassignment = true,
                        allow_subtask_creation = newTask.parent_task_id == 0 ? true : false,
                        base_task_template_id = 0,
                        created_by_answer_id = newTask.created_by_answer_id,
                        person_description = string.IsNullOrWhiteSpace(assigneeData.employee_code) ? assigneeData.first_name + " " + assigneeData.last_name : assigneeData.employee_code + " " + assigneeData.first_name + " " + assigneeData.last_name,
                        task_type = newTask.task_type
                    };

                    newTaskFrontEnd.Assignees = new List<TaskAssignee>();
                    newTaskFrontEnd.Assignees.Add(new TaskAssignee()
                    {
                        company_id = LoginUser.company,
                        person_id = assignee,
                        create_user = LoginUser.person_id
                    });

                    newTasks.Add(newTaskFrontEnd);
                }
            }
            else if (newTask.assignment_type == (int)TaskAssignmentType.DropBox)
            {
                // DropBox: chosen_assignees must already be a list here, because the caller is
                // added without a null check.
                if (newTask.assigned_to_me)
                {
                    newTask.chosen_assignees.Add(LoginUser.person_id);
                }

                // A single task whose image stays empty; its roles description is built from the
                // eligible people.
                newTaskFrontEnd = new Task()
                {
                    completion_type = (int)CompletionType.MarkAsCompleted,
                    is_personal_task = newTask.assigned_to_me,
                    title = newTask.title,
                    description = newTask.description,
                    deadline = newTask.deadline,
                    start_date = creationDate,
                    priority = newTask.priority,
                    release_date = DateTime.Now,
                    status = (int)TaskStatus.Assigned,
                    company_id = LoginUser.company,
                    limitations = "0",
                    assignment_type = newTask.assignment_type,
                    tags = "",
                    parent_task_id = newTask.parent_task_id,
                    is_new = true,
                    store_id = LoginUser.store,
                    visible_from = DateTime.Now,
                    task_action_header_id = newTask.task_action_header_id,
                    create_user = LoginUser.person_id,
                    last_user = LoginUser.person_id,
                    estimated_time = newTask.estimated_time,
                    full_name_of_create_user = LoginUser.name,
                    image = string.Empty,
                    allow_main_reassignment = true,
                    base_task_template_id = 0,
                    created_by_answer_id = newTask.created_by_answer_id,
                    allow_subtask_creation = newTask.parent_task_id == 0 ? true : false
                };

                newTaskFrontEnd.ElligibleAssignees = new List<TaskEligibleAssignee>();
                foreach (var assignee in newTask.chosen_assignees)
                {
                    newTaskFrontEnd.ElligibleAssignees.Add(new TaskEligibleAssignee
                    {
                        company_id = LoginUser.company,
                        person_id = assignee,
                        create_user = LoginUser.person_id
                    });
                }

                // Role description of the eligible people at the caller's store.
                newTaskFrontEnd.roles_description = pMan.GetEligibleAssigneeRoleDescription(newTask.chosen_assignees, LoginUser.store, LoginUser.company);

                newTasks.Add(newTaskFrontEnd);
            }


            // Tasks are saved in list order, and the first task of a Direct batch keeps
            // base_task_template_id 0.
            foreach (var selectedTask in newTasks)
            {
                // Later tasks point at the first task's id. Example: three tasks saved as 101, 102
                // and 103 give 102 and 103 a base_task_template_id of 101.
                if (baseTaskDefined)
                {
                    selectedTask.base_task_template_id = baseTaskTemplateId;
                }

                // The save fills selectedTask.task_id, which the history row, the base id and the
                // notices below read.
                taskRepo.SaveDataDeepTransaction(selectedTask);

                this.InsertActionsHistory(new TaskHistory
                {
                    company_id = selectedTask.company_id,
                    action_date = DateTime.Now,
                    action_type = (int)MyTasksEvent.CreatedTask,
                    task_id = selectedTask.task_id,
                    person_id = selectedTask.create_user
                });

                // The base id is fixed after the first save, and only for Direct batches with more
                // than one task.
                if (!baseTaskDefined && (newTasks.Count > 1) && newTask.assignment_type == (int)TaskAssignmentType.Direct)
                {
                    baseTaskTemplateId = selectedTask.task_id;
                    baseTaskDefined = true;
                }

                if (selectedTask.assignment_type == (int)TaskAssignmentType.Direct)
                {
                    // The creator is not notified about a task assigned to themself.
                    foreach (var assignee in selectedTask.Assignees)
                    {
                        if (LoginUser.person_id != assignee.person_id)
                        { 

                            notificationsSrv.DispatchNotification(LoginUser.person_id, assignee.person_id, selectedTask.task_id, NotificationType.MyTasks_NewTask, LoginUser.company,
                                "New Task " + GetTaskCode(selectedTask.task_id) + " " + selectedTask.title, GetTaskCode(selectedTask.task_id) + " - " + selectedTask.title);
                        }
                    }
                }
                else if (selectedTask.assignment_type == (int)TaskAssignmentType.DropBox)
                {
                    // DropBox notices use newTaskFrontEnd's title, which here is the single
                    // DropBox task.
                    foreach (var assignee in selectedTask.ElligibleAssignees)
                    {
                        if (LoginUser.person_id != assignee.person_id)
                        { 
                            notificationsSrv.DispatchNotification(LoginUser.person_id, assignee.person_id, selectedTask.task_id, NotificationType.MyTasks_NewDropboxTask, LoginUser.company,
                                "New Dropbox Task " + GetTaskCode(selectedTask.task_id) + " " + newTaskFrontEnd.title, GetTaskCode(selectedTask.task_id) + " - " + newTaskFrontEnd.title);
                        }
                    }
                }

                // Each task gets its own copies of the pending files, carrying that task's id, the
                // company and the creator.
                if (!string.IsNullOrWhiteSpace(taskMaterialsString))
                {
                    List<TaskMaterial> selectedMaterials = this.taskRepo.fetchPendingMaterials(taskMaterialsString).Select(x => new TaskMaterial
                    {
                        file_name = x.file_name,
                        file_data = x.file_data,
                        file_extension = x.file_extension,
                        task_id = selectedTask.task_id,
                        company_id = LoginUser.company,
                        create_user = LoginUser.person_id,
                        last_user = LoginUser.person_id,
                        is_action_overview = false
                    }).ToList();

                    foreach (var material in selectedMaterials)
                    {
                        taskRepo.insertNewTaskMaterial(material);
                    }
                }
            }

            //After all the tasks loop finished, the materials are deleted because they already have been added.
            if (!string.IsNullOrWhiteSpace(taskMaterialsString))
            {
                this.taskRepo.deleteSelectedPendingMaterials(taskMaterialsString);
            }

            // Store managers of the caller's store, except the caller, get a team-task notice. It
            // carries baseTaskTemplateId, which stays 0 for a single task or a DropBox task, so
            // the code shown is then '00000000'.
            CompanyManager man = new CompanyManager(db);
            List<int> target_users = man.GetStoreManagersByStoreAndCompanyID(LoginUser.store, LoginUser.company);
            target_users.Remove(LoginUser.person_id);

            foreach (var u in target_users)
            {
                notificationsSrv.DispatchNotification(LoginUser.person_id, u, baseTaskTemplateId, NotificationType.MyTasks_NewTeamTask, LoginUser.company,
                  "New Team Task " + GetTaskCode(baseTaskTemplateId) + " " + newTaskFrontEnd.title, GetTaskCode(baseTaskTemplateId) + " - " + newTask.title);
            }

            return newTasks;
        }

        #region Task Cooperation

        public bool RemoveAssignee(int task_id, int person_id, int company_id)
        {
            // Nothing here is caught; the repository's result is returned as is.
            return taskAssigneeRepo.RemoveAssignee(task_id, person_id, company_id);
        }

        public List<PersonImageThumb> GetAssigneeImageAndDetails(int task_id, int company_id)
        {
            try
            {
                // GetAssigneesByTaskID filters by task only; the company passed here comes from
                // CurrentProfile and appears only in its error log.
                List<TaskAssignee> Assignees = this.GetAssigneesByTaskID(task_id, CurrentProfile.LoginUser.company);

                return this.GetImagesOfAssignes(Assignees);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:ReassignTaskToEligibleAssignees", "CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Reassigns a task to eligible assignees
        /// </summary>
        /// <param name="reassignModel"></param>
        /// <returns></returns>
        public TeamTaskGroupedDTO ReassignTaskToEligibleAssignees(Task reassignModel, LoginInfo LoginUser)
        {
            try
            {
                // Loaded for its title, which the notices use.
                Task oldTask = taskRepo.Find(reassignModel.task_id);

                List<TaskEligibleAssignee> newEligibleAssignees = new List<TaskEligibleAssignee>();
                List<TeamTaskGroupedDTO> result = new List<TeamTaskGroupedDTO>();
                List<string> roles = new List<string>();

                if (reassignModel.assigned_to_me)
                {
                    newEligibleAssignees.Add(new TaskEligibleAssignee()
                    {
                        company_id = LoginUser.company,
                        person_id = LoginUser.person_id,
                        task_id = reassignModel.task_id,
                        create_user = LoginUser.person_id,
                        last_user = LoginUser.person_id
                    });
                }

                // Adding new eligible assignees
                foreach (int eligibleAssignee in reassignModel.chosen_assignees)
                {
                    newEligibleAssignees.Add(new TaskEligibleAssignee()
                    {
                        company_id = LoginUser.company,
                        person_id = eligibleAssignee,
                        task_id = reassignModel.task_id,
                        create_user = LoginUser.person_id,
                        last_user = LoginUser.person_id
                    });
                }

                // Grouped rows come back from the repository, and their distinct role descriptions
                // are collected for the result.
                result = this.taskRepo.ReassignTaskToEligibleAssignees(newEligibleAssignees, reassignModel.task_id, LoginUser);
                roles = result.Select(x => x.task_assignee_role_description).Distinct().ToList();
                foreach (var assignee in reassignModel.chosen_assignees)
                {
                    if (LoginUser.person_id != assignee)
                    {
                        notificationsSrv.DispatchNotification(LoginUser.person_id, assignee, reassignModel.task_id, NotificationType.MyTasks_NewDropboxTask, LoginUser.company, 
                            "New Dropbox Task " + GetTaskCode(reassignModel.task_id) + " " + oldTask.title, GetTaskCode(reassignModel.task_id) + " - " + oldTask.title);
                    }
                }

                SetTaskPinnedStatus(reassignModel.task_id, LoginUser.person_id, false);

                // The first grouped row is returned with all distinct roles joined: rows with
                // 'Cashier', 'Clerk' and 'Cashier' give 'Cashier, Clerk'. An empty result makes
                // groupedtask null, which throws and returns null.
                TeamTaskGroupedDTO groupedtask = result.FirstOrDefault();
                groupedtask.roles_description = string.Join(", ", roles);
                return groupedtask;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:ReassignTaskToEligibleAssignees", "PersonID: " + LoginUser.person_id + " |CompanyID: " + LoginUser.company);
                return null;
            }
        }

        /// <summary>
        /// Inserts a person as assignee to a company task from the task details view.
        /// </summary>
        /// <returns>A List of assignees</returns>
        public List<PersonImageThumb> ReassignTaskWithNewUser(Task reassignModel, LoginInfo LoginUser)
        {
            try
            {
                List<TaskAssignee> newAssignees = new List<TaskAssignee>();

                // Uses the caller when assigned_to_me is set, otherwise only chosen_assignees[0];
                // InsertAssigneeInTask writes the history and sends the notices.
                if (reassignModel.assigned_to_me)
                {
                    newAssignees.Add(new TaskAssignee()
                    {
                        company_id = LoginUser.company,
                        person_id = LoginUser.person_id,
                        task_id = reassignModel.task_id
                    });
                    this.InsertAssigneeInTask(new TaskAssignee()
                    {
                        company_id = LoginUser.company,
                        person_id = LoginUser.person_id,
                        task_id = reassignModel.task_id,
                        create_user = LoginUser.person_id
                    }, LoginUser.person_id);
                }
                else
                {
                    newAssignees.Add(new TaskAssignee()
                    {
                        company_id = LoginUser.company,
                        person_id = reassignModel.chosen_assignees[0],
                        task_id = reassignModel.task_id
                    });
                    this.InsertAssigneeInTask(new TaskAssignee()
                    {
                        company_id = LoginUser.company,
                        person_id = reassignModel.chosen_assignees[0],
                        task_id = reassignModel.task_id,
                        create_user = LoginUser.person_id
                    }, LoginUser.person_id);
                }

                SetTaskPinnedStatus(reassignModel.task_id, LoginUser.person_id, false);

                // Returns a thumbnail for the new assignee.
                return this.GetImagesOfAssignes(newAssignees);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:ReassignTaskWithNewUser", "PersonID: " + LoginUser.person_id + " |CompanyID: " + LoginUser.company);
                return null;
            }
        }

        /// <summary>
        /// Inserts a person as assignee to a company task from the task details view.
        /// </summary>
        /// <returns>A List of assignees</returns>
        public List<PersonImageThumb> ReassignTaskWithNewUserByApi(Task reassignModel, LoginInfo LoginUser)
        {
            try
            {
                List<TaskAssignee> newAssignees = new List<TaskAssignee>();

                // Runs the same steps as ReassignTaskWithNewUser.
                if (reassignModel.assigned_to_me)
                {
                    newAssignees.Add(new TaskAssignee()
                    {
                        company_id = LoginUser.company,
                        person_id = LoginUser.person_id,
                        task_id = reassignModel.task_id
                    });
                    this.InsertAssigneeInTask(new TaskAssignee()
                    {
                        company_id = LoginUser.company,
                        person_id = LoginUser.person_id,
                        task_id = reassignModel.task_id,
                        create_user = LoginUser.person_id
                    }, LoginUser.person_id);
                }
                else
                {
                    newAssignees.Add(new TaskAssignee()
                    {
                        company_id = LoginUser.company,
                        person_id = reassignModel.chosen_assignees[0],
                        task_id = reassignModel.task_id
                    });
                    this.InsertAssigneeInTask(new TaskAssignee()
                    {
                        company_id = LoginUser.company,
                        person_id = reassignModel.chosen_assignees[0],
                        task_id = reassignModel.task_id,
                        create_user = LoginUser.person_id
                    }, LoginUser.person_id);
                }

                SetTaskPinnedStatus(reassignModel.task_id, LoginUser.person_id, false);

                return this.GetImagesOfAssignes(newAssignees);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:ReassignTaskWithNewUser", "PersonID: " + LoginUser.person_id + " |CompanyID: " + LoginUser.company);
                return null;
            }
        }

        /// <summary>
        /// Builds one thumbnail per assignee. full_name always uses 'code - First Last', so a
        /// person without an employee code shows ' - First Last'. A missing person throws, and this
        /// method does not catch it.
        /// </summary>
        public List<PersonImageThumb> GetImagesOfAssignes(List<TaskAssignee> Assignees)
        {
            PersonManager pMan = new PersonManager(db);
            Person person = null;
            List<PersonImageThumb> result = new List<PersonImageThumb>();

            foreach (var assignee in Assignees)
            {
                person = pMan.GetPersonByID(assignee.person_id);
                result.Add(new PersonImageThumb()
                {
                    full_name = person.employee_code + " - " + person.first_name + " " + person.last_name,
                    person_id = assignee.person_id,
                    image = this.GetImageOfAssignee(person.person_id)
                }
                    );
            }

            return result;
        }

        public string GetImageOfAssignee(int Assignee)
        {
            // Returns the person's thumbnail as a data URL marked image/png, or the default avatar
            // path when no image is stored.
            PersonImage ThumbImg = ProfileRepo.PersonImage(Assignee);
            if (ThumbImg == null)
            {
                return "/Images/empty_avatar_icon.jpg";
            }
            else
            {
                return "data:image/png;base64," + Convert.ToBase64String(ThumbImg.image_thumbnail);
            }
        }

        /// <summary>
        /// Claims a task and, when the claim succeeds, records TakeTask and tells every other
        /// eligible person the task is taken. A refused claim returns false with nothing else done.
        /// </summary>
        public bool TakeTask(int personID, int companyID, int task_id, bool IsManager)
        {
            try
            {
                bool tookTask = taskRepo.TakeTask(personID, companyID, task_id, IsManager);
                if (tookTask)
                {
                    InsertActionsHistory(new TaskHistory()
                    {
                        person_id = personID,
                        company_id = companyID,
                        action_date = DateTime.Now,
                        action_type = (int)MyTasksEvent.TakeTask,
                        task_id = task_id
                    });

                    // The query excludes the taker, so the taker gets no notice.
                    var EligibleUsers = this.taskRepo.elassigneed.GetData(string.Format("task_id = {0} AND company_id = {1} AND person_id != {2}", task_id, companyID, personID)).ToList();

                    var TaskTitle = this.getTitleFromTaskID(task_id);

                    foreach (var eligibleUser in EligibleUsers)
                    {
                        notificationsSrv.DispatchNotification(personID, eligibleUser.person_id, task_id, NotificationType.MyTasks_TakenTask, companyID,
                                                       "Task " + task_id.ToString("D8") + " has been already taken.", task_id.ToString("D8") + " - " + TaskTitle);
                    }
                }
                return tookTask;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:TakeTask", "PersonID: " + personID + " |CompanyID: " + companyID);
                return false;
            }
        }

        #endregion Task Cooperation

        #region Task Filtering

        /// <summary>
        /// Searches based on the MyTaskslters.
        /// </summary>
        /// <returns></returns>
        public string ConstructWhereForTaskFiltres(MyTasksFilters myTasksFilters)
        {
            try
            {
                string where = "";
                // A null filter object gives an empty string. Each condition starts with ' and',
                // so the result can be appended to an existing WHERE.
                if (myTasksFilters != null)
                {
                    if (!string.IsNullOrWhiteSpace(myTasksFilters.filter_task_code_title))
                    {
                        // Leading zeros are dropped, then the text is matched against the title
                        // and against the id padded to 8 digits. '0042' searches for '42', and
                        // lpad turns id 42 into '00000042', which ends with '42'. This changes the
                        // filter object itself.
                        if (myTasksFilters.filter_task_code_title.StartsWith("0"))
                        {
                            myTasksFilters.filter_task_code_title = myTasksFilters.filter_task_code_title.TrimStart('0');
                        }

                        where += string.Format(" and (lower(company_task.title) like '%{0}%' or lpad((company_task.task_id)::text, 8, '0'::text) LIKE '%{0}' or lpad((company_task.task_id)::text, 8, '0'::text) LIKE '{0}%' or lpad((company_task.task_id)::text, 8, '0'::text) LIKE '_{0}_'  or lpad((company_task.task_id)::text, 8, '0'::text) LIKE '%{0}%') ",
                        EscapeSqlText(myTasksFilters.filter_task_code_title.ToLower()));
                    }

                    // The from/to dates apply to start_date only when the date type is
                    // STARTDATE_10, and to deadline only when it is DEADLINE_20; any other type
                    // ignores them.
                    if (myTasksFilters.filter_task_date_type == (int)DateTypeFilter.STARTDATE_10)
                    {
                        if (myTasksFilters.filter_date_from > DateTime.MinValue)
                        {
                            where += string.Format(" and company_task.start_date >= '{0}' ", myTasksFilters.filter_date_from.ToString("o"));
                        }
                        if (myTasksFilters.filter_date_to > DateTime.MinValue)
                        {
                            where += string.Format(" and company_task.start_date <= '{0}' ", myTasksFilters.filter_date_to.ToString("o"));
                        }
                    }
                    if (myTasksFilters.filter_task_date_type == (int)DateTypeFilter.DEADLINE_20)
                    {
                        if (myTasksFilters.filter_date_from > DateTime.MinValue)
                        {
                            where += string.Format(" and company_task.deadline >= '{0}' ", myTasksFilters.filter_date_from.ToString("o"));
                        }
                        if (myTasksFilters.filter_date_to > DateTime.MinValue)
                        {
                            where += string.Format(" and company_task.deadline <= '{0}' ", myTasksFilters.filter_date_to.ToString("o"));
                        }
                    }

                    // Applies the same title-or-padded-id match to the task action header.
                    if (!string.IsNullOrWhiteSpace(myTasksFilters.filter_action_code_title))
                    {
                        where += string.Format(" and (lower(task_action_header.title) like '%{0}%' or lpad((task_action_header.task_action_id)::text, 8, '0'::text) LIKE '%{0}' or lpad((task_action_header.task_action_id)::text, 8, '0'::text) LIKE '{0}%' or lpad((task_action_header.task_action_id)::text, 8, '0'::text) LIKE '_{0}_'  or lpad((task_action_header.task_action_id)::text, 8, '0'::text) LIKE '%{0}%') ",
                                        EscapeSqlText(myTasksFilters.filter_action_code_title.ToLower()));
                    }

                    if (myTasksFilters.filter_priority != 0)
                    {
                        where += string.Format(" and company_task.priority = '{0}'", myTasksFilters.filter_priority);
                    }

                    // Department and category are compared as quoted text after EscapeSqlText
                    // doubles single quotes, so it's becomes it''s.
                    if (!string.IsNullOrWhiteSpace(myTasksFilters.filter_department))
                    {
                        where += " and company_task.department = '" + EscapeSqlText(myTasksFilters.filter_department) + "'";
                    }

                    if (!string.IsNullOrWhiteSpace(myTasksFilters.filter_category))
                    {
                        where += " and task_action_category.id = '" + EscapeSqlText(myTasksFilters.filter_category) + "'";
                    }

                    // filter_task_type is one above the stored type: 3 filters on task_type = 2,
                    // and 0 adds nothing.
                    if (myTasksFilters.filter_task_type > 0)
                    {
                        where += " and company_task.task_type = " + (myTasksFilters.filter_task_type - 1); //substracted because of the dummy id
                    }
                }

                return where;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:ConstructWhereForTaskFiltres", "");
                return null;
            }
        }

        public string ConstructWhereForGroupedTeamTaskFiltres(TeamTasksFilters teamTasksFilters, Int32 person_id)
        {
            try
            {
                string where = "";
                if (teamTasksFilters != null)
                {
                    // The code or title text is searched in the task title and id, the base
                    // template id, and the action task title and id, with each id padded to 8
                    // digits.
                    if (!string.IsNullOrWhiteSpace(teamTasksFilters.filter_task_code_title))
                    {
                        if (teamTasksFilters.filter_task_code_title.StartsWith("0"))
                        {
                            teamTasksFilters.filter_task_code_title = teamTasksFilters.filter_task_code_title.TrimStart('0');
                        }

                        where += string.Format(@" and (
                                                    lower(grouped_team_tasks.title) like '%{0}%' 
                                                    or lpad((grouped_team_tasks.task_id)::text, 8, '0'::text) LIKE '%{0}' 
                                                    or lpad((grouped_team_tasks.task_id)::text, 8, '0'::text) LIKE '{0}%' 
                                                    or lpad((grouped_team_tasks.task_id)::text, 8, '0'::text) LIKE '_{0}_'  
                                                    or lpad((grouped_team_tasks.task_id)::text, 8, '0'::text) LIKE '%{0}%'
                                                    or lpad((grouped_team_tasks.base_task_template_id)::text, 8, '0'::text) LIKE '%{0}'
                                                    or lpad((grouped_team_tasks.base_task_template_id)::text, 8, '0'::text) LIKE '{0}%'
                                                    or lpad((grouped_team_tasks.base_task_template_id)::text, 8, '0'::text) LIKE '_{0}_'
                                                    or lpad((grouped_team_tasks.base_task_template_id)::text, 8, '0'::text) LIKE '%{0}%'
                                                    or lower(grouped_team_tasks.task_action_task_title) like '%{0}%' 
                                                    or lpad((grouped_team_tasks.task_action_task_id)::text, 8, '0'::text) LIKE '%{0}' 
                                                    or lpad((grouped_team_tasks.task_action_task_id)::text, 8, '0'::text) LIKE '{0}%' 
                                                    or lpad((grouped_team_tasks.task_action_task_id)::text, 8, '0'::text) LIKE '_{0}_'  
                                                    or lpad((grouped_team_tasks.task_action_task_id)::text, 8, '0'::text) LIKE '%{0}%') ",
                        EscapeSqlText(teamTasksFilters.filter_task_code_title.ToLower().Trim()));
                    }

                    // Assignee text matches the person description or the username.
                    if (!string.IsNullOrWhiteSpace(teamTasksFilters.filter_task_assignee_code_title))
                    {
                        where += string.Format(" and (lower(grouped_team_tasks.person_description) like '%{0}%' or lower(grouped_team_tasks.assignee_username) like '%{0}%') ",
                        EscapeSqlText(teamTasksFilters.filter_task_assignee_code_title.ToLower().Trim()));
                    }

                    if (teamTasksFilters.filter_task_status != 0)
                    {
                        where += string.Format(" and grouped_team_tasks.status = '{0}'", teamTasksFilters.filter_task_status);
                    }

                    if (teamTasksFilters.filter_task_date_type == (int)DateTypeFilter.STARTDATE_10)
                    {
                        if (teamTasksFilters.filter_date_from > DateTime.MinValue)
                        {
                            where += string.Format(" and grouped_team_tasks.start_date >= '{0}' ", teamTasksFilters.filter_date_from.ToString("o"));
                        }
                        if (teamTasksFilters.filter_date_to > DateTime.MinValue)
                        {
                            where += string.Format(" and grouped_team_tasks.start_date <= '{0}' ", teamTasksFilters.filter_date_to.ToString("o"));
                        }
                    }
                    if (teamTasksFilters.filter_task_date_type == (int)DateTypeFilter.DEADLINE_20)
                    {
                        if (teamTasksFilters.filter_date_from > DateTime.MinValue)
                        {
                            where += string.Format(" and grouped_team_tasks.deadline >= '{0}' ", teamTasksFilters.filter_date_from.ToString("o"));
                        }
                        if (teamTasksFilters.filter_date_to > DateTime.MinValue)
                        {
                            where += string.Format(" and grouped_team_tasks.deadline <= '{0}' ", teamTasksFilters.filter_date_to.ToString("o"));
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(teamTasksFilters.filter_action_code_title))
                    {
                        where += string.Format(" and (lower(grouped_team_tasks.task_action_title) like '%{0}%' or lpad((grouped_team_tasks.task_action_id)::text, 8, '0'::text) LIKE '%{0}' or lpad((grouped_team_tasks.task_action_id)::text, 8, '0'::text) LIKE '{0}%' or lpad((grouped_team_tasks.task_action_id)::text, 8, '0'::text) LIKE '_{0}_'  or lpad((grouped_team_tasks.task_action_id)::text, 8, '0'::text) LIKE '%{0}%') ",
                                        EscapeSqlText(teamTasksFilters.filter_action_code_title.ToLower().Trim()));
                    }

                    if (teamTasksFilters.filter_priority != 0)
                    {
                        where += string.Format(" and grouped_team_tasks.priority = '{0}'", teamTasksFilters.filter_priority);
                    }

                    if (!string.IsNullOrWhiteSpace(teamTasksFilters.filter_department))
                    {
                        where += " and grouped_team_tasks.department = '" + EscapeSqlText(teamTasksFilters.filter_department) + "'";
                    }

                    if (!string.IsNullOrWhiteSpace(teamTasksFilters.filter_category))
                    {
                        where += " and grouped_team_tasks.category = '" + EscapeSqlText(teamTasksFilters.filter_category) + "'";
                    }

                    // 1 keeps rows where the person matches reassign_user, create_user or the
                    // assignee manager's person_id. Any other nonzero value uses '!=', and because
                    // the three tests are joined by OR, a row then passes when any one of them
                    // differs. Example: person 5 with value 1 gives 'reassign_user = 5 OR
                    // create_user = 5 OR company_task_assigee_manager.person_id = 5'.
                    if (teamTasksFilters.filter_assign_by_me != 0)
                    {
                        string option = ((teamTasksFilters.filter_assign_by_me == 1) ? "=" : "!=");
                        where += string.Format(" AND ( grouped_team_tasks.reassign_user {0} {1} OR grouped_team_tasks.create_user {0} {1} OR company_task_assigee_manager.person_id {0} {1} )", option, person_id);
                    }
                }

                return where;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:ConstructWhereForTaskFiltres", "");
                return null;
            }
        }

        public string ConstructWhereForTeamTaskFiltres(TeamTasksFilters teamTasksFilters, Int32 person_id)
        {
            // Team-view filter builder over the base tables. Assignee text matches employee code,
            // first name, last name or username, and status is compared on sys_task_status.
            try
            {
                string where = "";
                if (teamTasksFilters != null)
                {
                    if (!string.IsNullOrWhiteSpace(teamTasksFilters.filter_task_code_title))
                    {
                        if (teamTasksFilters.filter_task_code_title.StartsWith("0"))
                        {
                            teamTasksFilters.filter_task_code_title = teamTasksFilters.filter_task_code_title.TrimStart('0');
                        }

                        where += string.Format(" and (lower(company_task.title) like '%{0}%' or lpad((company_task.task_id)::text, 8, '0'::text) LIKE '%{0}' or lpad((company_task.task_id)::text, 8, '0'::text) LIKE '{0}%' or lpad((company_task.task_id)::text, 8, '0'::text) LIKE '_{0}_'  or lpad((company_task.task_id)::text, 8, '0'::text) LIKE '%{0}%') ",
                        EscapeSqlText(teamTasksFilters.filter_task_code_title.ToLower()));
                    }

                    if (!string.IsNullOrWhiteSpace(teamTasksFilters.filter_task_assignee_code_title))
                    {
                        where += string.Format(" and (lower(person.employee_code) like '%{0}%' or lower(person.first_name) like '%{0}%'or lower(person.last_name) like '%{0}%'or lower(person.username) like '%{0}%') ",
                        EscapeSqlText(teamTasksFilters.filter_task_assignee_code_title.ToLower()));
                    }

                    if (teamTasksFilters.filter_task_status != 0)
                    {
                        where += string.Format(" and sys_task_status.status_id = '{0}'", teamTasksFilters.filter_task_status);
                    }

                    if (teamTasksFilters.filter_task_date_type == (int)DateTypeFilter.STARTDATE_10)
                    {
                        if (teamTasksFilters.filter_date_from > DateTime.MinValue)
                        {
                            where += string.Format(" and company_task.start_date >= '{0}' ", teamTasksFilters.filter_date_from.ToString("o"));
                        }
                        if (teamTasksFilters.filter_date_to > DateTime.MinValue)
                        {
                            where += string.Format(" and company_task.start_date <= '{0}' ", teamTasksFilters.filter_date_to.ToString("o"));
                        }
                    }
                    if (teamTasksFilters.filter_task_date_type == (int)DateTypeFilter.DEADLINE_20)
                    {
                        if (teamTasksFilters.filter_date_from > DateTime.MinValue)
                        {
                            where += string.Format(" and company_task.deadline >= '{0}' ", teamTasksFilters.filter_date_from.ToString("o"));
                        }
                        if (teamTasksFilters.filter_date_to > DateTime.MinValue)
                        {
                            where += string.Format(" and company_task.deadline <= '{0}' ", teamTasksFilters.filter_date_to.ToString("o"));
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(teamTasksFilters.filter_action_code_title))
                    {
                        where += string.Format(" and (lower(task_action_header.title) like '%{0}%' or lpad((task_action_header.task_action_id)::text, 8, '0'::text) LIKE '%{0}' or lpad((task_action_header.task_action_id)::text, 8, '0'::text) LIKE '{0}%' or lpad((task_action_header.task_action_id)::text, 8, '0'::text) LIKE '_{0}_'  or lpad((task_action_header.task_action_id)::text, 8, '0'::text) LIKE '%{0}%') ",
                                        EscapeSqlText(teamTasksFilters.filter_action_code_title.ToLower()));
                    }

                    if (teamTasksFilters.filter_priority != 0)
                    {
                        where += string.Format(" and company_task.priority = '{0}'", teamTasksFilters.filter_priority);
                    }

                    if (!string.IsNullOrWhiteSpace(teamTasksFilters.filter_department))
                    {
                        where += " and company_task.department = '" + EscapeSqlText(teamTasksFilters.filter_department) + "'";
                    }

                    if (!string.IsNullOrWhiteSpace(teamTasksFilters.filter_category))
                    {
                        where += " and task_action_category.id = '" + EscapeSqlText(teamTasksFilters.filter_category) + "'";
                    }

                    // Same '=' or '!=' choice as the grouped builder, applied to the assignee
                    // row's creator, the task's creator and the assignee manager.
                    if (teamTasksFilters.filter_assign_by_me != 0)
                    {
                        string option = ((teamTasksFilters.filter_assign_by_me == 1) ? "=" : "!=");
                        where += string.Format(" AND ( company_task_assignee.create_user {0} {1} OR company_task.create_user {0} {1} OR company_task_assigee_manager.person_id {0} {1} )", option, person_id);
                    }

                    // The stored type is one below the filter value, as in
                    // ConstructWhereForTaskFiltres.
                    if (teamTasksFilters.filter_task_type > 0)
                    {
                        where += " and company_task.task_type = " + (teamTasksFilters.filter_task_type - 1); //substracted because of the dummy id
                    }
                }

                return where;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:ConstructWhereForTaskFiltres", "");
                return null;
            }
        }

        public List<Task> GetAllTasksByStatus(int personID, int companyID, int status, int statusSecond, string orderBy, string direction, List<int> storeIDs, string where, int reviewStatus = 0, int limit = 0, int offset = 0)
        {
            try
            {
                // Lists the person's tasks in the given statuses. When either status is Assigned,
                // NotDoable is passed as an extra status so not-doable tasks appear with the
                // assigned ones; otherwise 0 is passed.
                int parsedStatus = 0;
                if (status == (int)TaskStatus.Assigned || statusSecond == (int)TaskStatus.Assigned)
                {
                    parsedStatus = (int)TaskStatus.NotDoable;
                }

                return taskRepo.GetAllTasksByStatus(personID, companyID, status, statusSecond, orderBy, direction, storeIDs, parsedStatus, where, reviewStatus, limit, offset).ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:GetPersonsTasksInfo", "PersonID: " + personID + " |CompanyID: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// Builds an ' AND (...)' date condition for the calendar view from the agenda type; an
        /// unknown type gives an empty string. Invalid day or month values make DateTime throw, and
        /// that exception is not caught here.
        /// </summary>
        public string ConstructCalendarWhereClause(int agendaType, int day, int month, int year, int secondDay)
        {
            string whereClause = string.Empty;

            switch (agendaType)
            {
                // Month: a task matches when it starts or is due in that month and year, or when
                // the month's first day falls between its start and deadline.
                case (int)CalendarAgendaType.Month:

                    DateTime startMonth = new DateTime(year, month, 1, 0, 0, 0);

                    whereClause =
                        string.Format(" AND ( (EXTRACT(MONTH FROM company_task.start_date) = {0} AND EXTRACT(YEAR FROM company_task.start_date) = {1}) OR (EXTRACT(MONTH FROM company_task.deadline) = {0} AND EXTRACT(YEAR FROM company_task.deadline) = {1})    \r\n                                                                    OR \r\n                                                             ( '{2}' between company_task.start_date AND company_task.deadline )\r\n                                                           )", month, year, startMonth.ToString("o"));

                    break;

                case (int)CalendarAgendaType.Week:

                    DateTime startPeriod = new DateTime(year, month, day, 0, 0, 0);
                    DateTime endPeriod = new DateTime(year, month, secondDay, 0, 0, 0);
                    // A second day smaller than the first means the week crosses into the next
                    // month: day 29 and second day 4 of month 12 end on 4 January of the next
                    // year.
                    if (secondDay < day)
                    {
                        if (month == 12)
                        {
                            endPeriod = new DateTime(year + 1, 1, secondDay, 0, 0, 0);
                        }
                        else
                        {
                            endPeriod = new DateTime(year, month + 1, secondDay, 0, 0, 0);
                        }
                    }
                    // A task matches when the week's first or last day falls between its
                    // start_date and deadline.
                    whereClause =
                        string.Format(" AND ( ( '{0}' between company_task.start_date AND company_task.deadline )\r\n                                                                    OR\r\n                                                             ( '{1}' between company_task.start_date AND company_task.deadline )\r\n                                                           )", startPeriod.ToString("o"), endPeriod.ToString("o"));

                    break;

                // Day: a task matches when that day's midnight falls between its start and
                // deadline.
                case (int)CalendarAgendaType.Day:

                    DateTime currentDay = new DateTime(year, month, day, 0, 0, 0);

                    whereClause = string.Format(" AND ( \r\n                                                                ( '{0}' between company_task.start_date AND company_task.deadline )\r\n                                                           )", currentDay.ToString("o"));

                    break;
            }

            return whereClause;
        }

        public List<CalendarEvent> GetCalendarEventsTasksByStatus(int personID, int companyID, int status, int statusSecond, string orderBy, string direction, int store_id, bool isPersonal, int day, int month, int year, int agendaType, int secondDay, string prsons = "")
        {
            // Builds calendar events for one store. Personal mode lists the caller's tasks, team
            // mode the store's team tasks, optionally limited to the person ids in prsons. Each
            // task becomes an event titled with its 8-digit code and title.
            try
            {
                List<Task> taskDetails = null;
                if (isPersonal)
                {
                    string whereClause = ConstructCalendarWhereClause(agendaType, day, month, year, secondDay);

                    taskDetails = taskRepo.GetAllTasksByStatus(personID, companyID, status, statusSecond, orderBy, direction, new List<int> { store_id }, 0, whereClause, 0, -1).ToList();
                }
                else
                {
                    string whereClause = ConstructCalendarWhereClause(agendaType, day, month, year, secondDay);

                    // prsons is reduced to its integer entries, and a blank value adds no person
                    // filter.
                    whereClause += (!string.IsNullOrWhiteSpace(prsons) ? string.Format(" and company_task_assignee.person_id in ({0})", ToSqlIdList(prsons)) : "");

                    taskDetails = taskRepo.GetAllTeamTasksCalendarByStatus(personID, companyID, status, statusSecond, 0, orderBy, direction, new List<int> { store_id }, whereClause, 0, "", -1).ToList();
                }

                List<CalendarEvent> events = new List<CalendarEvent>();

                foreach (Task task in taskDetails)
                {
                    // PadLeft gives the same '00000042' form as GetTaskCode for ids up to 8
                    // digits.
                    events.Add(new CalendarEvent
                    {
                        title = (task.task_id.ToString().PadLeft(8, '0') + "-" + task.title),
                        id = task.task_id,
                        start = task.start_date,
                        end = task.deadline,
                        color = "#8e24aa",
                        imageurl = task.image,
                        title_hover = (task.task_id.ToString().PadLeft(8, '0') + "-" + task.title),
                    });
                }

                return events;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:GetCalendarEventsTasksByStatus", "PersonID: " + personID + " |CompanyID: " + companyID);
                return null;
            }
        }

        public List<CalendarEvent> GetCalendarEventsTypes(int personID, int companyID, int store_id, bool isPersonal, int day, int month, int year, int agendaType, int secondDay, string prsons = "")
        {
            // Builds calendar events from history rows. The clause starts with a bare condition,
            // not ' and', and the calendar clause is appended after it, as in ' person.person_id
            // in(5) AND (...)'.
            try
            {
                List<CalendarEvent> events = new List<CalendarEvent>();

                string whereClause = string.Empty;

                if (isPersonal)
                {
                    whereClause = " person.person_id in(" + personID + ")";
                    whereClause += this.ConstructCalendarWhereClause(agendaType, day, month, year, secondDay);

                    events = taskRepo.GetCalendarEvents(whereClause, isPersonal);
                }
                else
                {
                    // Team mode filters by store, and also by history person when prsons has
                    // entries.
                    if (string.IsNullOrWhiteSpace(prsons))
                    {
                        whereClause = " company_task.store_id =" + store_id;
                    }
                    else
                    {
                        whereClause = " company_task.store_id =" + store_id + " and " + "company_task_history.person_id in (" + ToSqlIdList(prsons) + ")";
                    }

                    whereClause += this.ConstructCalendarWhereClause(agendaType, day, month, year, secondDay);

                    events = taskRepo.GetCalendarEvents(whereClause, isPersonal);
                }

                return events;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:GetCalendarEventsTasksByStatus", "PersonID: " + personID + " |CompanyID: " + companyID);
                return null;
            }
        }

        public List<Task> GetAllTeamTasksByStatus(int personID, int companyID, int status, int statusSecond, int currentFolder, string orderBy, string direction, List<int> storeIDs, int task_id, string where = "", int limit = 0, int offset = 0, bool frontCreated = false, bool AssignedByManager = false)
        {
            try
            {
                // Same NotDoable rule as GetAllTasksByStatus. The empty string fills the
                // repository argument that sits between task_id and the extra status.
                int parsedStatus = 0;
                if (status == (int)TaskStatus.Assigned || statusSecond == (int)TaskStatus.Assigned)
                {
                    parsedStatus = (int)TaskStatus.NotDoable;
                }

                return taskRepo.GetAllTeamTasksByStatus(personID, companyID, status, statusSecond, currentFolder, orderBy, direction, storeIDs, task_id, "", parsedStatus, where, limit, offset, frontCreated, AssignedByManager).ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:GetAllTeamTasksByStatus", "PersonID: " + personID + " |CompanyID: " + companyID);
                return null;
            }
        }

        public List<TeamTaskGroupedDTO> GetAllGroupedByRoleTeamTasksByStatus(int personID, int companyID, int status, int statusSecond, int currentFolder, string orderBy, string direction, List<int> storeIDs, string where = "", int limit = 0, int offset = 0, bool AssignedByMe = false)
        {
            try
            {
                // Grouped team list, using the same NotDoable rule.
                int parsedStatus = 0;
                if (status == (int)TaskStatus.Assigned || statusSecond == (int)TaskStatus.Assigned)
                {
                    parsedStatus = (int)TaskStatus.NotDoable;
                }

                return taskRepo.GetAllGroupedTeamTasksByStatus(personID, companyID, status, statusSecond, currentFolder, orderBy, direction, storeIDs, "", parsedStatus, where, limit, offset, AssignedByMe).ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:GetAllTeamTasksByStatus", "PersonID: " + personID + " |CompanyID: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// Sends a not-doable task to the administrators of the caller's login store. Each gets a
        /// CannotBeDone notice naming the task's assignee, and then the task goes to the
        /// gatekeeper. A task without an assignee throws first and returns false.
        /// </summary>
        public bool SendNotDoableToAdmin(LoginInfo LoginUser, int task_id, string title)
        {
            try
            {
                PersonManager pMan = new PersonManager(db);
                TaskAssigneeDTO assignee = this.taskRepo.GetAssigneeBytTaskID(task_id);

                Person matchedPerson = pMan.GetPersonByID(assignee.person_id);

                CompanyManager man = new CompanyManager(db);
                List<int> target_users = man.GetAdministratorsByStoreAndCompanyID(LoginUser.store, LoginUser.company);
                string personDesc = string.Empty;

                if (string.IsNullOrWhiteSpace(matchedPerson.employee_code))
                {
                    personDesc = matchedPerson.first_name + " " + matchedPerson.last_name;
                }
                else
                {
                    personDesc = matchedPerson.employee_code + " - " + matchedPerson.first_name + " " + matchedPerson.last_name;
                }

                foreach (var userID in target_users)
                {
                    notificationsSrv.DispatchNotification(LoginUser.person_id, userID, task_id, NotificationType.MyTasks_CannotBeDone, LoginUser.company,
                                personDesc + " cannot complete Task " + task_id.ToString("D8"), task_id.ToString("D8") + " - " + title);
                }

                // The gatekeeper step runs after the notices, so a failure here leaves them sent
                // and returns false.
                this.taskRepo.SentTaskToGateKeeper(task_id);

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:GetAllTeamTasksByStatus", "Task ID: " + task_id + "|PersonID: " + LoginUser.person_id + " |CompanyID: " + LoginUser.company);
                return false;
            }
        }

        /// <summary>
        /// Undoes SendNotDoableToAdmin. The CannotBeDone notices for this task are removed for each
        /// administrator of the login store, and the task is withdrawn from the gatekeeper. The
        /// assignee is then told the task is doable again, unless the assignee is the caller.
        /// </summary>
        public bool CancelSendingNotDoableToAdmin(LoginInfo LoginUser, int task_id)
        {
            try
            {
                CompanyManager man = new CompanyManager(db);
                List<int> target_users = man.GetAdministratorsByStoreAndCompanyID(LoginUser.store, LoginUser.company);

                foreach (var userID in target_users)
                {
                    notificationsSrv.RemoveNotificationsBasedOnTargetAndTypeID((int)NotificationType.MyTasks_CannotBeDone, userID, LoginUser.company, task_id);
                }
                CancelSendingOfTaskToAdmin(LoginUser, task_id);

               // A task without an assignee makes the next check throw. The removals and the
               // withdrawal have already happened, and the method returns false.
               var assignee = taskAssigneeRepo.GetData(" task_id = " + task_id).ToList().FirstOrDefault();

                if (LoginUser.person_id != assignee.person_id)
                {
                    notificationsSrv.DispatchNotification(LoginUser.person_id, assignee.person_id, task_id, NotificationType.MyTasks_CanBeDone, LoginUser.company,
                                "Task: " + GetTaskCode(task_id) + " is again doable.", GetTaskCode(task_id));
                }

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:CancelSendingNotDoableToAdmin", "Task ID: " + task_id);
                return false;
            }
        }

        public void StartQuestionnaireAsATask(int questionnaire_id, int person_id, int companyID)
        {
            this.taskRepo.StartQuestionnaireAsATask(questionnaire_id, person_id, companyID);
        }

        public void CancelSendingOfTaskToAdmin(LoginInfo LoginUser, int task_id)
        {
            this.taskRepo.CancelSendingTaskToGateKeeper(LoginUser, task_id);
        }

        public void CompleteQuestionnaireAsATask(int questionnaire_id, int person_id, int companyID)
        {
            this.taskRepo.CompleteQuestionnaireAsATask(questionnaire_id, person_id, companyID);
        }

        #endregion Task Filterings

        #region Helpers

        public List<TaskAssignee> GetAssigneesByTaskID(int task_id, int companyID)
        {
            try
            {
                // Only task_id is used in the query; companyID appears only in the error log.
                return taskAssigneeRepo.GetData("task_id = " + task_id).ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:GetAssigneesByTaskID", "task_id: " + task_id + " |CompanyID: " + companyID);
                return null;
            }
        }

        public Task GetTaskByTaskId(int taskID)
        {
            try
            {
                // Loads the task with its related rows; returns null after a logged error.
                return taskRepo.GetDataDeep(taskID);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:GetTaskViewFullDTOByTaskID:GetTaskByTaskId", "TaskID: " + taskID);
                return null;
            }
        }

        public TaskViewFullDTO GetTaskViewFullDTOByTaskID(int taskID, int companyID, int person_id)
        {
            try
            {
                // Marks the task old before loading its full view, so every detail read has that
                // side effect.
                taskRepo.SetTaskToOld(taskID);
                return taskRepo.GetTaskViewFullDTOByTaskID(taskID, companyID, person_id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:GetTaskViewFullDTOByTaskID:GetTaskDetails", "TaskID: " + taskID + " |CompanyID: " + companyID);
                return null;
            }
        }

        public TaskViewFullDTO GetTaskViewFullDTOByTaskIDApi(int taskID, int companyID, int person_id)
        {
            try
            {
                taskRepo.SetTaskToOld(taskID);
                return taskRepo.GetTaskViewFullDTOByTaskIDApi(taskID, companyID, person_id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:GetTaskViewFullDTOByTaskID:GetTaskDetails", "TaskID: " + taskID + " |CompanyID: " + companyID);
                return null;
            }
        }

        public TeamTaskGroupedViewFullDTO GetGroupedTeamTaskViewFullDTOByTitleAndAction(int task_id, int action_id, List<int> storeIDs, int companyID, int folder)
        {
            try
            {
                List<int> taskStatus = null;
                switch (folder)//BE CAREFUL WHEN INSERTING A NEW FOLDER IN THE FRONT-END (folder 1)
                {
                    // folder picks the status set. Folder 0 and unlisted folders, including 2 and
                    // 3, show Assigned, InProgress and NotDoable; folder 1 shows Resolved and
                    // folder 4 shows PendingReview.
                    case 0: //"upcomingx":
                        taskStatus = new List<int>() { (int)TaskStatus.Assigned, (int)TaskStatus.InProgress, (int)TaskStatus.NotDoable };
                        break;

                    case 1: //"ongoingx":
                        taskStatus = new List<int>() { (int)TaskStatus.Resolved };
                        break;

                    case 4: //"awatingApprovalx":
                        taskStatus = new List<int>() { (int)TaskStatus.PendingReview };
                        break;

                    default:
                        taskStatus = new List<int>() { (int)TaskStatus.Assigned, (int)TaskStatus.InProgress, (int)TaskStatus.NotDoable };
                        break;
                }

                return taskRepo.GetGroupedTeamTaskViewFullDTOByTitleAndAction(task_id, action_id, companyID, storeIDs, taskStatus);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:GetGroupedTeamTaskViewFullDTOByTitleAndAction:GetTaskDetails", "Task Action Task ID: " + task_id + " |CompanyID: " + companyID);
                return null;
            }
        }

        public TaskViewFullDTO GetTeamTaskViewFullDTOByTaskID(int taskID, int companyID, int person_id, int store_id)
        {
            try
            {
                return taskRepo.GetTeamTaskViewFullDTOByTaskID(taskID, companyID, person_id, store_id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:GetTeamTaskViewFullDTOByTaskID:GetTaskDetails", "TaskID: " + taskID + " |CompanyID: " + companyID);
                return null;
            }
        }

        public SearchTaskDetails GetTaskDetails(int taskID, int companyID)
        {
            try
            {
                return taskRepo.GetTaskDetailDTO(taskID, companyID);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:GetTaskDetails", "TaskID: " + taskID + " |CompanyID: " + companyID);
                return null;
            }
        }

        private static string EscapeSqlText(string value)
        {
            // Doubles every single quote so the value can sit inside a quoted SQL literal, turning
            // it's into it''s. Null is returned unchanged.
            return value == null ? value : value.Replace("'", "''");
        }

        private static string ToSqlIdList(string ids)
        {
            // Keeps only the comma-separated entries that parse as int, trimmed and joined again:
            // ' 1, 2,abc, 3' gives '1,2,3'. Blank input is returned as is, '-5' is kept because it
            // parses, and an input with no valid entry gives an empty string.
            if (string.IsNullOrWhiteSpace(ids))
            {
                return ids;
            }

            // int.TryParse needs the out variable; its value is never read.
            int parsed;
            return string.Join(",", ids.Split(',').Select(x => x.Trim()).Where(x => int.TryParse(x, out parsed)));
        }

        #endregion Helpers

        #region Task Pending Material Functions

        /// <summary>
        /// Inserts a task pending material into the database
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public TaskPendingMaterial insertNewPendingMaterial(HttpPostedFile file)
        {
            try
            {
                byte[] fileData;

                // Reads ContentLength bytes from the upload stream. The reader disposes the stream
                // when the using block ends.
                using (BinaryReader localReader = new BinaryReader(file.InputStream))
                {
                    fileData = localReader.ReadBytes(file.ContentLength);
                }

                string file_name = file.FileName;
                // Path.GetFileName is applied only when file_name names an existing directory on
                // this server; otherwise the name from the upload is kept as sent.
                if (Directory.Exists(file_name))
                {
                    file_name = Path.GetFileName(file_name.ToString());
                }

                // The extension is stored without its dot: 'report.PDF' gives 'PDF', and a name
                // without an extension gives an empty extension.
                TaskPendingMaterial newMaterial = new TaskPendingMaterial
                {
                    file_name = file_name,
                    file_extension = Path.GetExtension(file_name).TrimStart('.'),
                    file_data = fileData
                };
                newMaterial = this.taskRepo.insertPendingMaterial(newMaterial);
                return newMaterial;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:insertNewPendingMaterial", string.Empty);
                return null;
            }
        }

        public TaskPendingMaterial insertNewPendingMaterialByApi(HttpPostedFile file)
        {
            // Same steps as insertNewPendingMaterial.
            try
            {
                byte[] fileData;

                using (BinaryReader localReader = new BinaryReader(file.InputStream))
                {
                    fileData = localReader.ReadBytes(file.ContentLength);
                }

                string file_name = file.FileName;
                if (Directory.Exists(file_name))
                {
                    file_name = Path.GetFileName(file_name.ToString());
                }

                TaskPendingMaterial newMaterial = new TaskPendingMaterial
                {
                    file_name = file_name,
                    file_extension = Path.GetExtension(file_name).TrimStart('.'),
                    file_data = fileData
                };
                newMaterial = this.taskRepo.insertPendingMaterial(newMaterial);
                return newMaterial;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:insertNewPendingMaterial", string.Empty);
                return null;
            }
        }

        /// <summary>
        /// Stores base64 files from the API as pending materials. Invalid base64 throws and gives
        /// null, while files already stored stay stored.
        /// </summary>
        public List<TaskPendingMaterial> insertNewPendingMaterialByApiss(List<FileUploadBycreatetaskDTO> files  )
        {
            try
            {
                List<TaskPendingMaterial> ret = new List<TaskPendingMaterial>();
                TaskPendingMaterial newMaterial = new TaskPendingMaterial();
                // Files are decoded and stored one at a time, so the returned list follows input
                // order. An empty input list returns an empty list.
                foreach (var file in files)
                {
                    byte[] fileData = Convert.FromBase64String(file.File_content);
 

                    TaskPendingMaterial newMaterial2 = new TaskPendingMaterial
                    {
                        file_name = file.File_name,
                        file_extension = Path.GetExtension(file.File_name).TrimStart('.'),
                        file_data = fileData
                    };
                    newMaterial = this.taskRepo.insertPendingMaterial(newMaterial2);
                    ret.Add(newMaterial);
                }
                return ret;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:insertNewPendingMaterialByApiss", "taskID: " );
                return null;
            }
        }

        /// <summary>
        /// Returns a List of TaskPendingMaterial with only Material_id, File_name , File_extension based on the selected Materaild seperated by comma.
        /// </summary>
        /// <param name="MaterialIDs"></param>
        /// <returns></returns>
        public List<TaskPendingMaterial> fetchPendingMaterials(string MaterialIDs)
        {
            try
            {
                return taskRepo.fetchPendingMaterials(MaterialIDs);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:fetchPendingMaterials", string.Empty);
                return null;
            }
        }

        public bool deletePendingMaterial(string MaterialIDs)
        {
            try
            {
                taskRepo.deleteSelectedPendingMaterials(MaterialIDs);
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:fetchPendingMaterials", string.Empty);
                return false;
            }
        }

        #endregion Task Pending Material Functions

        #region Task Material Functions

        public TaskMaterial UploadSupportMaterialForCompanyTask(Int32 taskID, HttpPostedFile file, int personID, int companyID, bool IsFromActionOverview = false)
        {
            // Stores a supportive material in two steps: a metadata row first, then the file bytes
            // through materialsFiles, keyed by the material_id the insert returned. The returned
            // row has its bytes cleared and is marked as a task material rather than an action
            // material.
            try
            {
                byte[] fileData;

                using (BinaryReader localReader = new BinaryReader(file.InputStream))
                {
                    fileData = localReader.ReadBytes(file.ContentLength);
                }

                TaskMaterialRepository repo = taskRepo.materials;
                TaskMaterial material = new TaskMaterial
                {
                    task_id = taskID,
                    file_name = file.FileName,
                    file_extension = Path.GetExtension(file.FileName).TrimStart('.'),
                    company_id = companyID,
                    create_user = personID,
                    last_user = personID,
                    is_action_overview = IsFromActionOverview
                };

                TaskMaterial id = repo.Insert(material);

                ReturningMaterial materialFileBean = new ReturningMaterial()
                {
                    material_id = id.material_id,
                    file_data = fileData
                };

                taskRepo.materialsFiles.InsertFile(materialFileBean);

                id.task_action_id = 0;
                id.is_action_material = false;

                id.file_data = null;

                return id;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:UploadSupportMaterial", "taskActionID: " + taskID);
                return null;
            }
        }

        public bool UploadMaterialForSelectedTasksInActionOverview(string TaskIDs, HttpPostedFile file, LoginInfo LoginUser)
        {
            // Attaches one uploaded file to every task in the comma-separated TaskIDs and notifies
            // each task's assignee. Unlike UploadSupportMaterialForCompanyTask, the bytes go
            // directly into each material row.
            try
            {
                PersonManager pMan = new PersonManager(db);

                string personDesc = string.Empty;

                Person matchedPerson = pMan.GetPersonByID(LoginUser.person_id);
                if (string.IsNullOrWhiteSpace(matchedPerson.employee_code))
                {
                    personDesc = matchedPerson.first_name + " " + matchedPerson.last_name;
                }
                else
                {
                    personDesc = matchedPerson.employee_code + " - " + matchedPerson.first_name + " " + matchedPerson.last_name;
                }

                byte[] fileData;

                using (BinaryReader localReader = new BinaryReader(file.InputStream))
                {
                    fileData = localReader.ReadBytes(file.ContentLength);
                }

                List<string> comma_seperated_taskAction_task_ids = new List<string>(TaskIDs.Split(','));
                // The assignees of all listed tasks are read in one query, using only the integer
                // entries.
                List<TaskAssignee> assignees = taskAssigneeRepo.GetData("task_id in (" + ToSqlIdList(TaskIDs) + ") and company_id=" + LoginUser.company).ToList();

                // Convert.ToInt32 accepts surrounding spaces but throws on other text. A bad entry
                // stops the loop and returns false, after the earlier tasks have already received
                // the file.
                foreach (string TaskID in comma_seperated_taskAction_task_ids)
                {
                    TaskMaterialRepository repo = taskRepo.materials;
                    TaskMaterial material = new TaskMaterial
                    {
                        task_id = Convert.ToInt32(TaskID),
                        file_data = fileData,
                        file_name = file.FileName,
                        file_extension = Path.GetExtension(file.FileName).TrimStart('.'),
                        company_id = LoginUser.company,
                        create_user = LoginUser.person_id,
                        last_user = LoginUser.person_id,
                        is_action_overview = true
                    };
                    repo.Insert(material);

                    // The target is the task's first assignee, or 0 when the task has none.
                    notificationsSrv.DispatchNotification(new Notification(
                                LoginUser.person_id,
                                assignees.Where(x => x.task_id == Convert.ToInt32(TaskID)).Select(x=>x.person_id).FirstOrDefault(),
                                Convert.ToInt32(TaskID), NotificationType.MyTasks_UserAddedMaterial, LoginUser.company, personDesc + " Add Material", "Task " + GetTaskCode(Convert.ToInt32(TaskID))
                                ));
                }

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:UploadMaterialForSelectedTasksInActionOverview", "Task IDs: " + TaskIDs);
                return false;
            }
        }

        public List<TaskMaterial> GetAllSupportiveMaterialOfTask(int task_id)
        {
            try
            {
                if (task_id > 0)
                {
                    return taskRepo.GetAllSupportiveMaterialOfTask(task_id);
                }

                return null;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:GetAllSupportiveMaterialOfTask", "Task ID: " + task_id);
                return null;
            }
        }

        public int DeleteSupportMaterialForCompanyTask(int material_id, int task_id)
        {
            try
            {
                return taskRepo.RemoveTaskMaterialFromComapnyTask(material_id, task_id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:DeleteSupportMaterial", "Material ID: " + material_id + " |Task ID: " + task_id);
                return 0;
            }
        }

        #endregion Task Material Functions

        #region Task Comment Functions

        public bool DeleteTaskComment(TaskComment comment, int companyID, int personID)
        {
            // Soft-deletes a comment found by record_id within the company, among comments not yet
            // deleted; only comment.record_id is read from the argument. Returns false when no
            // such comment exists.
            try
            {

                var TaskComment = taskCommentRepo.GetData(" is_deleted = false and company_id=" + companyID + " and record_id=" + comment.record_id).FirstOrDefault();
                if (TaskComment != null)
                {
                    // The update time and the person are set on the row before it is passed to
                    // Delete.
                    TaskComment.last_update = DateTime.Now;
                    TaskComment.last_user = personID;
                    taskCommentRepo.Delete(TaskComment);

                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:DeleteTaskComment", "Comment ID: " + comment.record_id);
                return false;
            }
        }
        public bool DeleteTaskCommentbyApi(int record_id, int companyID, int personID)
        {
            // Same as DeleteTaskComment, but takes the record id directly.
            try
            {

                var TaskComment = taskCommentRepo.GetData(" is_deleted = false and company_id=" + companyID + " and record_id=" + record_id).FirstOrDefault();
                if (TaskComment != null)
                {
                    TaskComment.last_update = DateTime.Now;
                    TaskComment.last_user = personID;
                    taskCommentRepo.Delete(TaskComment);

                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:DeleteTaskCommentbyApi", "Comment ID: " + record_id);
                return false;
            }
        }

        #endregion Task Comment Functions

        #region "Back End Task Search Functions"

        /// <summary>
        /// Returns the back end task ID of back after finding a front task id.
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public int GetBackTaskIdByFrontTaskId(int taskID, int companyID)
        {
            // The company comes from CurrentProfile.LoginUser, not from companyID.
            return taskRepo.GetBackTaskIdByFrontTaskId(taskID, CurrentProfile.LoginUser.company);
        }

        /// <summary>
        /// Returns the notifications already sent to the assignee for a task.
        /// </summary>
        /// <param name="task_id"></param>
        /// <param name="company_id"></param>
        /// <param name="assignee"></param>
        /// <returns></returns>
        public List<Notification> CheckIfNotificationWasSend(int task_id, int company_id, int assignee)
        {
            // Returns the repository's list as is; nothing here is caught.
            return taskRepo.CheckIfNotificationWasSend(task_id, company_id, assignee);
        }

        public List<int> GetTasksStoresByTaskAction(int task_action_id, int companyID)
        {
            try
            {
                // Store ids of the action's tasks, or null after a logged error.
                return taskRepo.GetTasksStoresByTaskAction(task_action_id, companyID);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:GetTasksStoresByTaskAction", "TaskActionID: " + task_action_id + " |CompanyID: " + companyID);
                return null;
            }
        }

        public List<TaskReminderDTO> GetTasksThatHaveReminders()
        {
            try
            {
                // Tasks returned by reminders.GetTasksWithUnsetReminders, or null after a logged
                // error.
                return taskRepo.reminders.GetTasksWithUnsetReminders();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:GetTasksStoresByTaskAction", string.Empty);
                return null;
            }
        }

        public void SetReminderAsSent(int record_id)
        {
            // Errors are logged and swallowed, so the caller cannot tell whether the reminder was
            // marked as sent.
            try
            {
                taskRepo.reminders.SetReminderAsSent(record_id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:SetReminderAsSent", "Reminder ID: " + record_id);
            }
        }

        #endregion "Back End Task Search Functions"

        #region "Extend Helper"

        public TaskActionOverviewExtendRecHelper GetExtendRecHelperData(int actionID, int companyID)
        {
            return taskActionRepo.GetExtendRecHelperData(actionID, companyID);
        }

        #endregion "Extend Helper"

        public bool deletefeedbackfile(int feedback_id, int companyID)
        {
            // Soft-deletes a feedback file of the company by setting is_deleted; ids of 0 or less
            // return false without a query. A true result does not mean a row changed. Unlike
            // RemoveFeedbackForCompanyTask, this path neither refreshes the task's file status nor
            // writes history.
            if(feedback_id > 0 )
            {
                string sql = $@"UPDATE company_task_feedback SET is_deleted = true WHERE feedback_id = {feedback_id} and company_id = {companyID};";

                taskFeedbackRepo.QueryContext(sql);
                return true;
            }
            else{
                return false;
            }
           
        }

        #region Tasks Feedback Functions

        public int RemoveFeedbackForCompanyTask(int FeedbackID, int personID)
        {
            // Removes a feedback file, refreshes the task's file status and records RemoveFeedback
            // with the file name. Returns the repository's row count, or 0 after an error.
            try
            {
                // A missing feedback row makes the next lines throw, and the method returns 0.
                TaskFeedback taskFeedback = taskRepo.feedbacks.Find(FeedbackID);

                int rows = taskRepo.RemoveCompanyTaskFeedback(taskFeedback, personID);

                // Runs after the removal, so the status is computed from the files that remain.
                taskRepo.RefreshTaskFileStatusAfterFileRemoval(taskFeedback.task_id, personID);

                InsertActionsHistory(new TaskHistory
                {
                    person_id = personID,
                    company_id = taskFeedback.company_id,
                    action_date = DateTime.Now,
                    action_type = (int)MyTasksEvent.RemoveFeedback,
                    task_id = taskFeedback.task_id,
                    extras = taskFeedback.file_name
                });

                return rows;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:RemoveFeedbackForCompanyTask", "FeedbackID: " + FeedbackID);
                return 0;
            }
        }

        public TaskFeedback UploadFeedBackForCompanyTasks(Int32 task_id, HttpPostedFile file, Int32 personID, Int32 companyID)
        {
            // Stores an upload in two places: the metadata row through taskFeedbackRepo, then the
            // same row with its bytes through taskFeedbackRepoData on the files connection. The
            // task is then marked as having files.
            try
            {
                TaskFeedback feedback = new TaskFeedback();

                byte[] fileData;

                using (BinaryReader localReader = new BinaryReader(file.InputStream))
                {
                    fileData = localReader.ReadBytes(file.ContentLength);
                }

                feedback = new TaskFeedback
                {
                    task_id = task_id,
                    file_name = file.FileName,
                    file_extension = Path.GetExtension(file.FileName).TrimStart('.'),
                    company_id = companyID,
                    create_user = personID,
                    last_user = personID,
                    person_id = personID,
                    is_deleted = false,
                };

                // Insert returns the stored row, which then receives the bytes for the second
                // insert.
                TaskFeedback id = taskFeedbackRepo.Insert(feedback);

                id.file_data = fileData;

                taskFeedbackRepoData.Insert(id);

                UpdateCompanyTaskFileUpload(personID, companyID, task_id);

                // Returns the object built above rather than the one Insert returned.
                return feedback;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:UploadFeedBack", "taskID: " + task_id);
                return null;
            }
        }

        public TaskFeedback UploadFeedBack(Int32 task_id, HttpPostedFile file, Int32 personID, Int32 companyID)
        {
            // Same two-step store as UploadFeedBackForCompanyTasks, but the file name is cut to
            // its last path part and an extra UploadFile history row is written;
            // UpdateCompanyTaskFileUpload then writes a second one.
            try
            {
                byte[] fileData;

                using (BinaryReader localReader = new BinaryReader(file.InputStream))
                {
                    fileData = localReader.ReadBytes(file.ContentLength);
                }

                string file_name = file.FileName;

                // A name sent with a Windows path keeps only what follows the last backslash, so
                // 'dir\a.jpg' becomes 'a.jpg'. A name without a backslash gives startIndex 0 and
                // stays whole.
                var startIndex = file.FileName.LastIndexOf("\\") + 1;

                if (startIndex > 0)
                {
                    file_name = file.FileName.Substring(startIndex, file.FileName.Length - startIndex);
                }

                TaskFeedbackRepository repo = taskFeedbackRepo;
                // The extension still comes from the full FileName; for 'dir\a.jpg' that is 'jpg'
                // either way.
                TaskFeedback feedback = new TaskFeedback
                {
                    task_id = task_id,
                    file_name = file_name,
                    file_extension = Path.GetExtension(file.FileName).TrimStart('.'),
                    company_id = companyID,
                    create_user = personID,
                    last_user = personID,
                    person_id = personID,
                    is_deleted = false,
                };

                TaskFeedback id = repo.Insert(feedback);

                id.file_data = fileData;

                taskFeedbackRepoData.Insert(id);

                InsertActionsHistory(new TaskHistory
                {
                    person_id = personID,
                    company_id = companyID,
                    action_date = DateTime.Now,
                    action_type = (int)MyTasksEvent.UploadFile,
                    task_id = task_id
                });

                UpdateCompanyTaskFileUpload(personID, companyID, task_id);

                return id;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:UploadFeedBack", "taskID: " + task_id);
                return null;
            }
        }

        public bool UploadFeedBackByApi(Int32 task_id, List<CompanyTaskfeedbackImageViewmodel> files, Int32 personID, Int32 companyID)
        {
            // Stores each base64 file from the API the same way as UploadFeedBack. Invalid base64
            // throws and returns false, while files stored earlier in the loop remain.
            try
            {
               foreach(var file in files){
                        byte[] fileData = Convert.FromBase64String(file.File_content);
                  
                    TaskFeedbackRepository repo = taskFeedbackRepo;
                    TaskFeedback feedback = new TaskFeedback
                    {
                        task_id = task_id,
                        file_name = file.File_name,
                        file_extension = Path.GetExtension(file.File_name).TrimStart('.'),
                        company_id = companyID,
                        create_user = personID,
                        last_user = personID,
                        person_id = personID,
                        is_deleted = false,
                    };

                    TaskFeedback id = repo.Insert(feedback);

                    id.file_data = fileData;

                    taskFeedbackRepoData.Insert(id);

                    InsertActionsHistory(new TaskHistory
                    {
                        person_id = personID,
                        company_id = companyID,
                        action_date = DateTime.Now,
                        action_type = (int)MyTasksEvent.UploadFile,
                        task_id = task_id
                    });

                    UpdateCompanyTaskFileUpload(personID, companyID, task_id);

             }
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksService:UploadFeedBack", "taskID: " + task_id);
                return false;
            }
        }

        #endregion Tasks Feedback Functions

        #region Targetting Functions

        public List<TaskBuildTargetDTO> SearchTaskUserTargets(string param, int companyID)
        {
            // Passes the search text and company to the repository search; nothing here is caught.
            return taskRepo.SearchTaskUserTargets(param, companyID);
        }

        #endregion Targetting Functions

    }
}
