/*
 * Runs the lifecycle of task actions: saving drafts with their nested details, publishing them by
 * generating distributed tasks, copying support material to targets, sending immediate or
 * scheduled notifications, cloning recurring actions into dated iterations from a cron schedule,
 * and closing actions along with their tasks and questionnaires. The constructors wire
 * repositories and managers that share one connection string, provider and ApplicationDbContext,
 * while some repositories use the FilesDb connection string with the Npgsql provider. Publishing
 * is the central path: AsyncPublishTaskAction publishes the base action and, for recurring ones,
 * PublishTaskActionsBasedOnAScheduler saves and publishes each generated copy through the same
 * PublishTaskAction. The draft, close and scheduler paths log exceptions through ErrorHandler and
 * return null or nothing instead of rethrowing.
 */
using Binarytree.Data;
using Binarytree.Data.Extenders;
using BTInfra.Data;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.Repositories;
using SELMELIN.Utilities;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.Tasks;
using static SELMELIN.POCOs.Enums;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Repositories.Classes;

namespace SELMELIN.Data.Services
{
    public partial class MyTasksActionService
    {
        #region Private Domain Services and Repositories
        /// <summary>
        /// Context handed to the managers and to the repositories that accept one; it stays null
        /// when either repository-based constructor builds the instance.
        /// </summary>
        private ApplicationDbContext db { get; set; }
        /// <summary>
        /// Connection string and provider that most repositories are built with; the other
        /// constructors copy them from their first two arguments.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private TaskActionRepository taskBuildRepo { get; set; }
        private TaskActionHeaderPersonApprovalRepository personApprovalRepo { get; set; }
        private TaskActionTaskRepository taskActionTaskBuildRepo { get; set; }
        /// <summary>
        /// Built with key column task_id; taskActDetailsRepo below is a second instance of the same
        /// type built with an empty key column.
        /// </summary>
        private TaskActionDetailsRepository taskActionDetailsRepo { get; set; }
        private TaskMaterialRepository taskMaterialRepo { get; set; }
        private TaskMaterialFileRepository taskMaterialFileRepo { get; set; }
        private TaskRepository taskRepo { get; set; }
        private NotificationService ns { get; set; }
        private TaskActionFlightplanRepository flightplanRepo { get; set; }
        private TaskActionDetailsRepository taskActDetailsRepo { get; set; }
        /// <summary>
        /// Public, unlike most repositories here, so callers can reach the re-assigner data
        /// directly.
        /// </summary>
        public TaskActionReAssignerRepository reassignerRepo { get; set; }
        private FlightPlanExportXlsRepo fpExportXlsRepo { get; set; }
        private TaskActionSupportMaterialRepository tasupportMaterialRepo { get; set; }
        private QuestionnaireAnswerRepo questionnaireAnswerRepo { get; set; }
        public AuthorizationManager authManager { get; set; }
        public listManager listManager { get; set; }
        public PersonManager personManager { get; set; }
        public CompanyManager compManager { get; set; }
        public MyTasksService tasksService { get; set; }
        public QuestionnaireManager questionManager { get; set; }
        
        #endregion
        #region Constructors
        #region Context Constructors
        /// <summary>
        /// The chained constructor runs first and wires every repository and manager; this body
        /// then adjusts the notification service and adds the task service, which the
        /// three-argument constructor leaves null.
        /// </summary>
        public MyTasksActionService(string dbConnString,
            string dbProvider,
            string dbConnStringFiles,
            string dbProviderFiles,
            ApplicationDbContext dbCtx)
            :this(
                dbConnString,
                dbProvider,
                 dbCtx)
        {
            // Replaces the NotificationService that the chained constructor built on the main
            // connection with one on the files connection, so notifications from this instance go
            // through the files database.
            ns = new NotificationService(dbConnStringFiles, dbProviderFiles);
            // Reads the dbconnstr and dbprovider fields, which the chained constructor has already
            // set from dbConnString and dbProvider.
            tasksService = new MyTasksService(
                        dbconnstr,
                        dbprovider,
                        dbConnStringFiles,
                        dbProviderFiles,
                        dbCtx
                        );
        }
        /// <summary>
        /// Main wiring constructor: every repository gets the same connection and provider, the
        /// managers share dbCtx, and tasksService stays null.
        /// </summary>
        public MyTasksActionService(string dbConnString,
            string dbProvider,
            ApplicationDbContext dbCtx)
        {
            db = dbCtx;
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            // The third argument of each repository is the key column it is built with; only this
            // one and TaskActionRepository's neighbour taskRepo also receive the context.
            taskBuildRepo = new TaskActionRepository(dbconnstr,dbprovider, "task_action_id",db);
            personApprovalRepo = new TaskActionHeaderPersonApprovalRepository(dbconnstr, dbprovider, "record_id");
            taskActionTaskBuildRepo = new TaskActionTaskRepository(dbconnstr, dbprovider, "task_id");
            taskActionDetailsRepo = new TaskActionDetailsRepository(dbconnstr, dbprovider, "task_id");
            questionnaireAnswerRepo = new QuestionnaireAnswerRepo(dbconnstr, dbprovider, "questionnaire_id");
            
            // TaskRepository gets both the main connection and the FilesDb connection; the files
            // side always uses the provider string Npgsql whatever dbProvider is. If FilesDb is
            // missing from the configuration, ToString on the null entry throws and construction
            // fails.
            taskRepo = new TaskRepository(dbconnstr,
                                          dbprovider,
                                          ConfigurationManager.ConnectionStrings["FilesDb"].ToString(),
                                          "Npgsql","task_id", db);
            taskMaterialRepo = new TaskMaterialRepository(dbconnstr,
                                    dbprovider,
                                    "material_id");
            // The material file repository works only on the FilesDb connection, so material rows
            // and their files live in different databases.
            taskMaterialFileRepo = new TaskMaterialFileRepository(
                                    ConfigurationManager.ConnectionStrings["FilesDb"].ToString(),
                                    "Npgsql",
                                    "material_id");
            // Notification service on the main connection; the five-argument constructor
            // overwrites it afterwards.
            ns = new NotificationService(dbconnstr, dbprovider);
            // Built with an empty key column.
            flightplanRepo = new TaskActionFlightplanRepository(dbconnstr, dbprovider, "");
            taskActDetailsRepo = new TaskActionDetailsRepository(dbconnstr, dbprovider, "");
            reassignerRepo = new TaskActionReAssignerRepository(dbconnstr, dbprovider, "record_id");
            fpExportXlsRepo = new FlightPlanExportXlsRepo(dbconnstr, dbprovider, "task_action_id");
            tasupportMaterialRepo = new TaskActionSupportMaterialRepository(dbconnstr, dbprovider, "record_id");

            // All managers share the same dbCtx instance as the repositories that take one.
            listManager = new listManager(dbCtx);
            compManager = new CompanyManager(dbCtx);
            personManager = new PersonManager(dbCtx);
            authManager = new AuthorizationManager(dbCtx);
            questionManager = new QuestionnaireManager(dbCtx);
        }
        #endregion
        #region Repository Constructors
        /// <summary>
        /// Sets only the five given repositories; db, taskRepo, ns, the managers and the other
        /// repositories stay null, so methods that reach them need one of the connection-string
        /// constructors.
        /// </summary>
        public MyTasksActionService(TaskActionRepository taskBuildRepo,
            TaskActionHeaderPersonApprovalRepository persAppRepo,
            TaskActionTaskRepository taskActionTaskBuildRepo,
            TaskMaterialRepository taskMaterialRepo,
            TaskMaterialFileRepository taskMaterialFileRepo
            )
        {
            this.taskBuildRepo = taskBuildRepo;
            this.personApprovalRepo = persAppRepo;
            this.taskActionTaskBuildRepo = taskActionTaskBuildRepo;
            this.taskMaterialRepo = taskMaterialRepo;
            this.taskMaterialFileRepo = taskMaterialFileRepo;
        }
        /// <summary>
        /// Builds only taskRepo, keyed on id rather than task_id, and taskBuildRepo without a
        /// context; every other member stays null.
        /// </summary>
        public MyTasksActionService(string dbConnString,
            string DbProvider,
            string dbConnStringFiles,
            string dbProviderFiles
            )
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            taskRepo = new TaskRepository(dbconnstr, dbprovider, "id");
            taskBuildRepo = new TaskActionRepository(dbconnstr, dbprovider, "task_action_id");
        }
        #endregion
        #endregion

        #region Public Task Actions Operations
        /// <summary>
        /// this is the draft (deep)
        /// </summary>
        /// <param name="data">TaskActionHeader is only the header</param>
        public TaskActionDTO SaveTaskActionDraft(TaskActionDTO data, int personID, int companyID,string IncludeCustomRolesForAllRoles) {
            try
            {
                // actionHeader and data.Header are the same object until the save below replaces
                // data.Header, so the stamps applied here land on the object that gets saved.
                TaskAction actionHeader = data.Header;
                // A header that fails validation returns null without saving or logging.
                if (this.ValidateTaskAction(actionHeader, ValidationType.Save))
                {
                    // Company and last user are stamped on every save, new or existing.
                    actionHeader.company_id = companyID;
                    actionHeader.last_user = personID;

                    // An id below 1 marks a new action: for task_action_id 0 the creator is
                    // recorded and the whole graph is marked Added; any positive id marks the
                    // graph Modified.
                    if (actionHeader.task_action_id < 1)
                    {
                        actionHeader.create_user = personID;
                        actionHeader.setDeepState(State.Added);
                    }
                    else
                        actionHeader.setDeepState(State.Modified);
                    data.Header.setDetailsAuditFields();

                    // role_id -1 is a placeholder for every company role matching the codes in
                    // IncludeCustomRolesForAllRoles. Only the first -1 entry is removed, then each
                    // matching role not already present is added. Example: re-assigners {-1, 5}
                    // with matching roles {5, 7} become {5, 7}.
                    if (data.Header.ReAssigners.Any(x => x.role_id == -1))
                    {
                        CompanyManager roleMng = new CompanyManager(db);
                        data.Header.ReAssigners.Remove(data.Header.ReAssigners.Where(x => x.role_id == -1).FirstOrDefault());
                        roleMng.GetCompanyRolesByCodes(IncludeCustomRolesForAllRoles).ForEach(x =>
                        {
                            if (!data.Header.ReAssigners.Any(y => y.role_id == x.role_id))
                            {
                                data.Header.ReAssigners.Add(new TaskActionReAssigner
                                {
                                    role_id = x.role_id
                                });
                            }
                        });
                    }

                    // The saved header replaces data.Header, while actionHeader still refers to
                    // the object passed in, and that object's task_action_id is what the header
                    // meta lookup receives.
                    data.Header = taskBuildRepo.SaveDataDeepTransaction(
                        actionHeader,
                        false,
                        companyID
                        );
                    // A null result throws on purpose, so the catch below logs it and the method
                    // returns null.
                    if (data.Header != null)
                    {
                        // Each flag reflects the saved header and drives GetTaskBuildHeaderMeta;
                        // the last argument is true when the custom-role code string is not blank.
                        bool hasDepartment = data.Header.department > 0;
                        bool hasTargets = (data.Header.Targets != null && data.Header.Targets.Count > 0);
                        bool hasCategory = data.Header.category > 0;
                        bool hasRecurrentSchedule = data.Header.recurrence_schedule > 0;
                        bool hasEvaluators = (data.Header.Reviewers != null && data.Header.Reviewers.Count > 0);
                        bool hasMultipleAssignees = (data.Header.ReAssigners != null && data.Header.ReAssigners.Count > 0);
                        data.HeaderMeta = GetTaskBuildHeaderMeta(
                            actionHeader.task_action_id,
                            hasDepartment,
                            hasTargets,
                            hasCategory,
                            hasRecurrentSchedule,
                            hasEvaluators,
                            hasMultipleAssignees,
                            !string.IsNullOrWhiteSpace(IncludeCustomRolesForAllRoles));
                        //Get Build Task Meta & Questionnaire Metas
                        data.HeaderMeta.questionnairesMeta = GetTaskBuildTasksQuestionnairesMeta(
                            data.Header.task_action_id,
                            companyID,
                            QuestionnaireType.Simple
                            );
                        // Same lookup as above for the TeamManagerMidYearAppraisalReview type,
                        // kept in its own meta field.
                        data.HeaderMeta.questionnairesTeamPVRMeta = GetTaskBuildTasksQuestionnairesMeta(
                            data.Header.task_action_id,
                            companyID,
                            QuestionnaireType.TeamManagerMidYearAppraisalReview            
                        );
                    }

                    else
                        throw new Exception("TaskBuildHeader null after SaveDataDeepTransaction::MyTasksActionService.SaveTaskActionDraft");
                    return data;
                }
                else
                    return null;
            }
            catch(Exception e)
            {
                // data.Header may have been set to null by the save, so the logged id falls back
                // to 0.
                int loggedActionID = (data != null && data.Header != null) ? data.Header.task_action_id : 0;
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksActionService:SaveDraft", "taskActionID: " + loggedActionID + " |PersonID: " + personID + " |CompanyID: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// Daemon path: fromService is true and isRepublish false, there are no excluded stores and
        /// no template path, and users are notified.
        /// </summary>
        public void PublishTaskActionFromDaemon(TaskAction data, int personID, int companyID) {
            PublishTaskAction(data, personID, companyID, string.Empty, true, false, "", true);
        }
        /// <summary>
        /// Same as the daemon publish but with isRepublish true, so immediate notifications use the
        /// RePublished type and the scheduler wording.
        /// </summary>
        public void RePublishTaskFromSchedule(TaskAction data, int personID, int companyID)
        {
            PublishTaskAction(data, personID, companyID, string.Empty, true, true, "", true);
        }

        /// <summary>
        /// Only the status changes to Completed before the header row is updated; the tasks and
        /// questionnaires are closed by CloseTaskActionFromActionOverview.
        /// </summary>
        public void CloseTaskAction(TaskAction data, int personID, int companyID) {
            
            data.status = (int)TaskActionStatus.Completed;
            
            this.taskBuildRepo.Update(data);
        }

        /// <summary>
        /// Marks the action Completed, closes its tasks, logs the termination, then stops every
        /// questionnaire linked to its tasks. It returns the task list from
        /// CloseTasksBecauseOfTermination; any exception is logged and yields null, and steps that
        /// finished before it are not undone here.
        /// </summary>
        public List<Task> CloseTaskActionFromActionOverview(int ActionID, int personID, int companyID)
        {
            try
            {
                TaskAction act = this.taskBuildRepo.Find(ActionID);
                this.CloseTaskAction(act, personID, companyID);
                List<Task> reOpenedTaskStatus = taskRepo.CloseTasksBecauseOfTermination(ActionID, companyID, personID);
                
                this.taskBuildRepo.LogTerminateTaskAction(act.task_action_id, personID, companyID);

                //Close Questionnaires if Any has been created
                List<int> questionnaireIDs = taskRepo
                    .GetTasksByTaskActionID(ActionID)
                    .Where(x => x.questionnaire_id != 0)
                    .Select(x => x.questionnaire_id)
                    .Distinct()
                    .ToList();
                // Zero ids are filtered out and Distinct keeps a questionnaire shared by several
                // tasks from being stopped more than once.
                if (questionnaireIDs != null && questionnaireIDs.Count() > 0)
                {
                    QuestionnaireManager questMng = new QuestionnaireManager(db);
                    questionnaireIDs.ForEach(x => {
                        questMng.StopQuestionnaire(x, "en", "SYSTEM", "Questionnaire closed because of Task Action termination with completed status", false);
                    });
                }

                return reOpenedTaskStatus;
            }

            catch (Exception e) { ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksActionService:CloseTaskActionFromActionOverview", "Task Action ID: " + ActionID); return null; }
        }

        /// <summary>
        /// Thin pass-through to taskRepo so callers can close the tasks without changing the action
        /// header.
        /// </summary>
        public List<Task> CloseTasksBecauseOfTermination(int task_action_id, int companyID, int personID)
        {
            return taskRepo.CloseTasksBecauseOfTermination(task_action_id, companyID, personID);
        }
       

        /// <summary>
        /// Status is set to Overdue and saved at once; nothing else about the action changes.
        /// </summary>
        public void MarkAsOverdueTaskActionFromDaemon(TaskAction data) { data.status = (int)TaskActionStatus.Overdue; this.taskBuildRepo.Update(data); }
        #endregion
        /// <summary>
        /// Company-wide task statistics for one action, straight from the details repository.
        /// </summary>
        public List<CompanyTasksStatistics> GetStats(int task_action_id)
        {
            return taskActionDetailsRepo.GetStats(task_action_id);
        }
        /// <summary>
        /// Same statistics narrowed to one store.
        /// </summary>
        public List<CompanyTasksStatistics> GetStoreStats(int task_action_id, int store_id)
        {
            return taskActionDetailsRepo.GetStoreStats(task_action_id, store_id);
        }

        /// <summary>
        /// Reads only the first statistics row and returns the share of not-doable tasks rounded to
        /// two places, for example 3 of 7 gives 0.43. A sum of zero returns 0 before any division.
        /// </summary>
        public double GetNotDoableTasksPercentage(int task_action_id)
        {
            var list = taskActionDetailsRepo.GetStats(task_action_id);
            try
            {
                if (list[0].sum_tasks == 0)
                    return 0;
                return Math.Round((double)list[0].notdoable_tasks / list[0].sum_tasks, 2);
            }
            catch (DivideByZeroException) { return 0; }
        }

        /// <summary>
        /// Returns the person approvals that personApprovalRepo loads for the action and company.
        /// </summary>
        public List<TaskActionHeaderPersonApproval> GetDataDeep(int task_action_id, int companyID)
        {
            List<TaskActionHeaderPersonApproval> approvals = new List<TaskActionHeaderPersonApproval>();
            List<int> companyRolesIds = new List<int>();
            approvals = personApprovalRepo.GetDataDeep(task_action_id, companyID);
            return approvals;
        }
       
        

        /// <summary>
        /// Publishes the base action first with fromService false. A recurring action with a
        /// non-zero schedule then gets its iterations generated up to last_recurrence_date, and a
        /// null last_recurrence_date makes .Value throw out of this method.
        /// </summary>
        public void AsyncPublishTaskAction(TaskAction actionHeader, int personID, int companyID, string excluded_stores, string IncludeCustomRolesForAllRoles, string TemplatePath, bool NotifyUsersOnPublish, bool isRepublish = false)
        {
            PublishTaskAction(actionHeader, personID, companyID, excluded_stores, false, isRepublish, TemplatePath, NotifyUsersOnPublish);

            if (actionHeader.is_recurring && actionHeader.recurrence_schedule != 0)
            {
                this.PublishTaskActionsBasedOnAScheduler(
                    actionHeader.task_action_id,
                    personID,
                    companyID,
                    actionHeader.recurrence_schedule,
                    actionHeader.last_recurrence_date.Value,
                    excluded_stores,
                    IncludeCustomRolesForAllRoles,
                    NotifyUsersOnPublish);
            }
            return;
        }

        /// <summary>
        /// Loads the base action deeply, reads the company's cron schedule row, computes iteration
        /// dates, then saves and publishes one cloned action per iteration. Any exception is logged
        /// and swallowed, so iterations after a failing one are not created, while those already
        /// saved remain.
        /// </summary>
        public void PublishTaskActionsBasedOnAScheduler(int base_action_id, int personID, int companyID, int schedule_id, DateTime end_recurrence_date, string excluded_stores, string includeCustomRolesForAllRoles, bool NotifyUsersOnPublish = true)
        {
            try
            {
                {
                    CompanyCronSchedule schedule = new CompanyCronSchedule();

                    TaskAction baseTaskAction = GetTaskAction(base_action_id, true);
                    TaskAction newTaskAction;
                    {
                        var selected = baseTaskAction.start_date.Value;
                        DateTime temp1 = baseTaskAction.start_date.Value;
                    }




                    // Query for exactly the schedule row: page index 0, page size 10 and one
                    // equals filter on schedule_id; Select with true returns a single
                    // CompanyCronSchedule.
                    using (var SQLExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        var val = new PagingExtender
                        {
                            totalPages = 1,
                            totalRows = 1,
                            pageIndex = 0,
                            pageSize = 10,
                            filter = new List<FilterNode> {
                                    new FilterNode("", "", "", "")
                                    {
                                        key = "schedule_id",
                                        mark = "equals",
                                        value = schedule_id.ToString()
                                    }
                                },
                            sort = new List<SortNode>(),
                            quickFilter = new List<FilterNode>()
                        };
                        schedule = SQLExecute.Select<CompanyCronSchedule>(val.GetExtender<CompanyCronSchedule>(Binarytree.Data.Enums.dbType.PGSQL), true);
                    }
                    
                    string cronExpression = schedule.cron_trigger;

                    // Keys are iteration numbers; Item1 is the iteration start, Item2 its due date
                    // and Item3 its planned publish date, computed from the base action's start,
                    // due and last recurrence dates and its date_iteration_type.
                    Dictionary<int, Tuple<DateTime, DateTime, DateTime>> listofTuples = CronDateFunction
                        .GetDateTimesFromCronExpression(
                        cronExpression,
                        baseTaskAction.start_date.Value,
                        baseTaskAction.due_date.Value,
                        baseTaskAction.last_recurrence_date.Value,
                        baseTaskAction.date_iteration_type);
                    newTaskAction = null;
                    foreach (var tempDatesAction in listofTuples)
                    {
                        // Each iteration is cloned fresh from the base action, so date shifts
                        // never build up across iterations.
                        newTaskAction = ObjectCloner.Clone(baseTaskAction);
                        newTaskAction.task_distribution_date = null;
                        // Id 0 makes SaveTaskAction insert a new action; clearing the recurrence
                        // fields keeps the copy from spawning its own series, and
                        // base_schedule_action_id links it back.
                        newTaskAction.task_action_id = 0;
                        newTaskAction.is_recurring = false;
                        newTaskAction.recurrence_schedule = 0;
                        newTaskAction.status = (int)TaskActionStatus.Published;

                        newTaskAction.iteration_number = tempDatesAction.Key;
                        newTaskAction.base_schedule_action_id = base_action_id;
                        foreach (var tak in newTaskAction.Tasks)
                        {
                            // Tasks and subtasks keep their offset from the action's start
                            // (visible and start dates) or due date. Example: action start at day
                            // 0, task start at day 2 and iteration start at day 10 give a task
                            // start of day 12. These lines must run before the action's own dates
                            // are overwritten below, because the offsets are measured from the
                            // clone's original dates.
                            tak.visible_from = tempDatesAction.Value.Item1 + (tak.visible_from.Value - newTaskAction.start_date.Value);
                            tak.start_date = tempDatesAction.Value.Item1 + (tak.start_date.Value - newTaskAction.start_date.Value);
                            tak.due_date = tempDatesAction.Value.Item2 + (tak.due_date.Value - newTaskAction.due_date.Value);

                            foreach (var ssk in tak.subtasks)
                            {
                                ssk.visible_from = tempDatesAction.Value.Item1 + (ssk.visible_from.Value - newTaskAction.start_date.Value);
                                ssk.start_date = tempDatesAction.Value.Item1 + (ssk.start_date.Value - newTaskAction.start_date.Value);
                                ssk.due_date = tempDatesAction.Value.Item2 + (ssk.due_date.Value - newTaskAction.due_date.Value);
                            }
                        }
                        newTaskAction.start_date = tempDatesAction.Value.Item1;
                        newTaskAction.due_date = tempDatesAction.Value.Item2;
                        newTaskAction.planned_publish_date = tempDatesAction.Value.Item3;

                        // Each iteration is saved first so it has an id, then published as a
                        // normal non-service, non-republish action with no template path.
                        newTaskAction = this.SaveTaskAction(newTaskAction, personID, companyID, includeCustomRolesForAllRoles);
                        newTaskAction = this.PublishTaskAction(newTaskAction, personID, companyID, excluded_stores, false, false, string.Empty, NotifyUsersOnPublish);

                    }
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksActionService:PublishTaskActionsBasedOnAScheduler", "Action ID: " + base_action_id + ", Company ID: " + companyID);
            }
        }
        /// <summary>
        /// Builds the distribution service from the company's eligible target tree and the action's
        /// selected nodes, generates and saves the distributed tasks, copies smart-attached
        /// material, marks questionnaires published, then notifies. An action with no tasks comes
        /// back unchanged, with no status change and no notifications.
        /// </summary>
        public TaskAction PublishTaskAction(TaskAction data, int personID, int companyID, string excluded_stores,bool fromService = false, bool isRepublish = false, string TemplatePathForAsyncActions = "", bool NotifyUsersOnPublish = true)
        {
            MyTasksDistributionService distribService = new MyTasksDistributionService(
                                              this.GetEligibleMyTasksTargetsTree(companyID, 0).nodes,
                                              data.SelectedTreeNodes,
                                              db
                                              );
            String taskCode = string.Empty;
            // The action id doubles as the task code shown in notification text.
            taskCode = this.GetTaskCode(data.task_action_id);
            if (data.Tasks != null && data.Tasks.Count > 0)
            {
                // Status becomes Published even when distribution yields no tasks; the
                // distribution date is set only when some tasks were generated.
                List<Task> DTasks = distribService.GenerateActionTasks(data);

                data.status = (int)TaskActionStatus.Published;
                if (DTasks != null && DTasks.Count > 0)
                    data.task_distribution_date = DateTime.Now;

                //Save Tasks to Action
                data = this.SaveTaskActionWithDistributedTasks(data, DTasks, personID, companyID);

                if (data.smart_attach_materials)
                {
                    List<SmartAttachDistributionHelper> distributions = distribService.MapMaterialsToTargets(data.SupportMaterial);
                    List<ReturningMaterial> returningMaterialIds = new List<ReturningMaterial>();
                    // Each target's materials are copied and then their files are copied with the
                    // ids returned for that target.
                    distributions.ForEach(t =>
                    {
                        returningMaterialIds = taskMaterialRepo.CopyTaskActionMaterialToTarget(data.task_action_id, t, personID, companyID);
                        taskMaterialFileRepo.CopyTaskActionMaterialToTarget(returningMaterialIds);
                    });
                }
                // Runs on data.Tasks after the save with the distributed tasks has replaced data.
                taskBuildRepo.SetQuestionnairesAsPublishedForAction(data.Tasks);

                // In-app recipients are the notified users for the action, its creator, and the
                // store and area managers of every store that received tasks, with duplicates
                // removed below.
                List<int> Users = this.GetListForNotifiedUsers(data.task_action_id);
                Users.Add(data.create_user);
                CompanyManager cm = new CompanyManager(db);
                List<int> actionStoreIds = taskRepo.GetTasksStoresByTaskAction(data.task_action_id,companyID);
                // Watchers are kept apart from Users: they go into emailRecipients and get
                // email-only future notifications.
                List<int> watchers = new List<int>();
                List<int> StoreManagers = cm.getStoreManagersByStoreIDs(actionStoreIds, companyID).Select(x => x.user_id).ToList();

                List<int> AreaManagers = cm.getAreaManagersByStoreIDs(actionStoreIds, companyID).Select(x => x.user_id).ToList();

                List<int> emailRecipients = new List<int>();
                Users.AddRange(StoreManagers);
                Users.AddRange(AreaManagers);
                Users = Users.Distinct().ToList();
                if (data.Watchers != null && data.Watchers.Count > 0)
                {
                    watchers.AddRange(data.Watchers.Select(x => x.person_id).Distinct().ToList());
                    emailRecipients.AddRange(watchers);
                }
                // At this point emailRecipients holds only the watchers.
                if (data.show_in_flight_plan == false && NotifyUsersOnPublish==true)
                {
                    emailRecipients = emailRecipients.Distinct().ToList();
                }

                // A start date already reached sends the creation email and immediate
                // notifications now; a future start date schedules notifications for start_date
                // instead. NotifyUsersOnPublish false skips both.
                if (NotifyUsersOnPublish && data.start_date.Value <= DateTime.Now)
                {
                    this.SendTaskActionCreatedEmail(data, emailRecipients, TemplatePathForAsyncActions);
                    Users.ForEach(s =>
                    {
                        // From the UI the creator is the sender; from a service the sender is 0,
                        // and a republish switches to the RePublished type and scheduler wording.
                        if (fromService==false)
                            ns.DispatchNotification(data.create_user, s, data.task_action_id, NotificationType.MyTasks_TaskActionPublished, companyID,"Action " + taskCode + " " + data.title + " is now Published",taskCode+" - "+data.title);
                        else
                        {
                            if (isRepublish == false)
                                ns.DispatchNotification(0, s, data.task_action_id, NotificationType.MyTasks_TaskActionPublished, companyID, "Action " + taskCode + " "+data.title + " is now Published", taskCode + " - " + data.title);
                            else
                                ns.DispatchNotification(0, s, data.task_action_id, NotificationType.MyTasks_TaskActionRePublished, companyID, "Action " + taskCode + " " + data.title + " was Re-published according to given Scheduler", taskCode + " - " + data.title);
                        }

                    });
                }
                else if (NotifyUsersOnPublish)
                {
                    // Users who are also email recipients get applyOn {1, 2}, the others {1}.
                    Users.ForEach(s =>
                    {
                        int[] applyOn;
                        if (emailRecipients.Any(x => x == s))
                            applyOn = new int[] { 1, 2 };
                        else
                            applyOn = new int[] { 1 };
                        if (fromService == false)
                            ns.DispatchFutureNotification(data.create_user, s, data.task_action_id, (int)NotificationType.MyTasks_TaskActionPublished, companyID, (DateTime)data.start_date,"Action " + taskCode + " " +data.title + " is now Published", taskCode + " - " + data.title, 2, applyOn);
                        else
                        {
                            if (isRepublish == false)
                                ns.DispatchFutureNotification(0, s, data.task_action_id, (int)NotificationType.MyTasks_TaskActionPublished, companyID, (DateTime)data.start_date, "Action " + taskCode + " " + data.title + " is now Published", taskCode + " - " + data.title, 2, applyOn);
                            else
                                ns.DispatchFutureNotification(0, s, data.task_action_id, (int)NotificationType.MyTasks_TaskActionRePublished, companyID, (DateTime)data.start_date, "Action " + taskCode + " " + data.title + " is now Published", taskCode + " - " + data.title, 2, applyOn);
                        }
                    });

                    //remove Store/Area managers assigned as Watchers/Collaborators from notification list
                    watchers.RemoveAll(x => StoreManagers.Any(y => y == x) || AreaManagers.Any(y => y == x));
                    // After managers are removed, each remaining watcher gets a future
                    // notification with applyOn {2}; in the immediate branch watchers are reached
                    // only through the creation email.
                    foreach (int x in watchers)
                    {
                        if (fromService == false)
                            ns.DispatchFutureNotification(data.create_user, x, data.task_action_id, (int)NotificationType.MyTasks_TaskActionPublished, companyID, (DateTime)data.start_date, "Action " + taskCode + " " + data.title + " is now Published", taskCode + " - " + data.title, 2, new int[] { 2 });
                        else
                        {
                            if (isRepublish == false)
                                ns.DispatchFutureNotification(0, x, data.task_action_id, (int)NotificationType.MyTasks_TaskActionPublished, companyID, (DateTime)data.start_date, "Action " + taskCode + " " + data.title + " is now Published", taskCode + " - " + data.title, 2, new int[] { 2 });
                            else
                                ns.DispatchFutureNotification(0, x, data.task_action_id, (int)NotificationType.MyTasks_TaskActionRePublished, companyID, (DateTime)data.start_date, "Action " + taskCode + " " + data.title + " is now Published", taskCode + " - " + data.title, 2, new int[] { 2 });
                        }
                    }
                }
                return data;
            }

            return data;
        }
        /// <summary>
        /// Pads the id to eight digits, so 1234 becomes 00001234; ids of more than eight digits are
        /// returned as they are.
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
        /// <summary>
        /// Feeds PublishTaskAction's recipient list, which then adds the creator and the managers.
        /// </summary>
        public List<int> GetListForNotifiedUsers(int action_id)
        {
            return taskBuildRepo.GetNotitifiedUsersByActionID(action_id);
        }
    }
}
