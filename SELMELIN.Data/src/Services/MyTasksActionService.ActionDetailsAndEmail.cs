/*
 * Serves task actions: it finds the store and area managers for an action, reads attachments,
 * departments and statuses, emails managers when an action is created, and cancels, saves and
 * exports actions. Most work is delegated to taskRepo, taskBuildRepo and reassignerRepo, or to
 * CompanyManager, PersonManager and QuestionnaireManager built over the shared db. Many methods
 * catch exceptions, log them through ErrorHandler and return null, so callers must treat null as
 * failure. SaveTaskAction expands any "all roles" reassigner entry through
 * SetReAssignersForAllRoles before the deep save, so the expanded rows are persisted.
 * GetActionFullDataForExcel builds the object that exportXLSFromActionFullData turns into workbook
 * bytes.
 */
using BTInfra.Data;
using Dapper;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Messaging;
using SELMELIN.Data.Repositories;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using static SELMELIN.POCOs.Enums;
using SELMELIN.POCOs.Profile;
using SELMELIN.POCOs.Tasks;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using System.Net.Mail;
using System.Web;
using SELMELIN.Utilities.Reporting;
using C1.C1Excel;

namespace SELMELIN.Data.Services
{
    public partial class MyTasksActionService
    {

        /// <summary>
        /// Flattens the managers of every store linked to the action into one list of user ids.
        /// Nothing is deduplicated, so a user appears once for each row CompanyManager returns for
        /// them.
        /// </summary>
        public List<int> getStoreManagersOfCompanyTasks(int task_action_id, int companyID)
        {
            List<int> task_stores_ids = taskRepo.GetTasksStoresByTaskAction(task_action_id, companyID);

            CompanyManager companyMng = new CompanyManager(db);
            return companyMng.getStoreManagersByStoreIDs(task_stores_ids, companyID).Select(x => x.user_id).ToList();
        }

        /// <summary>
        /// Builds a map from each of the action's store ids to that store's manager user ids. A
        /// store with no managers still gets an entry with an empty list.
        /// </summary>
        public Dictionary<int,List<int>> getStoreManagersOfCompanyTasksPerStore(int task_action_id, int companyID)
        {
            Dictionary<int,List<int>> managers = new Dictionary<int,List<int>>();

            List<int> task_stores_ids = taskRepo.GetTasksStoresByTaskAction(task_action_id, companyID);

            CompanyManager companyMng = new CompanyManager(db);
            List<CompanyStoreUsers> people = companyMng.getStoreManagersByStoreIDs(task_stores_ids, companyID);
            foreach (var store_id in task_stores_ids)
            {
                // Dictionary.Add throws if the repository returns the same store id twice, and
                // nothing here catches it.
                managers.Add(store_id, people.Where(x => x.store_id == store_id).Select(y => y.user_id).ToList());
            }

            return managers;
        }

        /// <summary>
        /// Inverts the store relation and keys the result by area manager user id, with the
        /// action's stores that manager covers as the value. For example, rows (user 5, store 1),
        /// (user 5, store 2) and (user 7, store 1) give {5: [1, 2], 7: [1]}.
        /// </summary>
        public Dictionary<int,List<int>> getAreaManagersOfCompanyTasksWithStores(int task_action_id, int companyID)
        {
            Dictionary<int,List<int>> managers =new Dictionary<int,List<int>>();

            List<int> task_stores_ids = taskRepo.GetTasksStoresByTaskAction(task_action_id, companyID);

            CompanyManager companyMng = new CompanyManager(db);
            List<CompanyStoreUsers> people = companyMng.getAreaManagersByStoreIDs(task_stores_ids, companyID);
            foreach (var user in people){

                // The inner Where already collects all of a user's rows on their first occurrence.
                // Without this check, the user's second row would make Add throw.
                if (!managers.ContainsKey(user.user_id))
                {
                    managers.Add(user.user_id, people.Where(x => x.user_id == user.user_id).Select(y => y.store_id).ToList());
                }
            }

            return managers;
        }

        public List<SELMELIN.POCOs.Tasks.Task> GetTasksForPlannerByActionID(int task_action_id, int companyID)
        {
            return taskRepo.GetTasksForPlannerByActionID(task_action_id, companyID);
        }

        /// <summary>
        /// Returns the attachment list for a positive task id. It returns null for a zero or
        /// negative id and after any logged exception, so null is not the same as an empty result.
        /// </summary>
        public List<FileDTO> GetTaskfiledetails(long task_id, int companyID)
        {
            try
            {
                List<FileDTO> filedetails = new List<FileDTO>();
                if (task_id > 0)
                { if (filedetails != null)
                    { filedetails = taskRepo.getAttachment(task_id, companyID); }
                    return filedetails;
                }
                else
                    return null;

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksActionService:GetTaskfiledetails", "companyID: " + companyID);
                return null;
            }

        }

        /// <summary>
        /// Works like GetTaskfiledetails but selects attachments by task action header id, with the
        /// same null rules for non-positive ids and failures.
        /// </summary>
        public List<FileDTO> GetTaskfiledetailsbyHeaderid(long task_action_header_id, int companyID)
        {
            try
            {
                List<FileDTO> filedetails = new List<FileDTO>();
                if (task_action_header_id > 0)
                {
                    if (filedetails != null)
                    { filedetails = taskRepo.getAttachmentByHeaderid(task_action_header_id, companyID); }
                    return filedetails;
                }
                else
                    return null;

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksActionService:GetTaskfiledetails", "companyID: " + companyID);
                return null;
            }

        }

        /// <summary>
        /// Positive ids go to the repository; zero, negative ids and exceptions yield null.
        /// </summary>
        public DepartmentDto GetDepartment(int id, int companyID)
        {
            try
            {
                DepartmentDto DepartmentName = new DepartmentDto();
                if (id > 0) { return taskRepo.GetDepartment(id, companyID); } else { return null; }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksActionService:GetDepartment", "companyID: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// The id is passed to GetStatusByTaskId, so it is treated as a task id. Non-positive ids
        /// and failures return null.
        /// </summary>
        public StatusDTO GetstatusByid(int id, int companyID)
        {
            try
            {
                StatusDTO statusname = new StatusDTO();
                if (id > 0) { return taskRepo.GetStatusByTaskId(id, companyID); } else { return null; }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksActionService:GetDepartment", "companyID: " + companyID);
                return null;
            }
        }


        /// <summary>
        /// Fills the template placeholders once, then sends one email per valid manager address,
        /// with that person's name in a fresh copy of the body. A failure before sending, such as a
        /// missing department, is logged by the outer catch and no email goes out. A failure while
        /// sending is logged by the inner catch, and the recipients after it are skipped.
        /// </summary>
        public void SendTaskActionCreatedEmail(SELMELIN.POCOs.TaskAction action, List<int> managers_id, string TemplatePath = "")
        { 
            #region Email

            try
            { 
                string strSubject = "Action Created : " + action.title;
                string MessageBody = string.Empty;

                // Both branches load the same template; a null or whitespace path is passed on as
                // an empty string.
                if (!string.IsNullOrWhiteSpace(TemplatePath))
                {
                    MessageBody = Templates.GetEmailTemplate("NewTaskActionCreatedEmail", false, TemplatePath);
                }
                else
                {
                    MessageBody = Templates.GetEmailTemplate("NewTaskActionCreatedEmail", false,"");
                }
                
                SELMELIN.POCOs.TaskDepartmentDTO dept = taskBuildRepo.GetTaskActionDepartment(action.task_action_id);
                PersonManager PersonMng = new PersonManager(db);
                QuestionnaireManager QuestionnaireMng = new QuestionnaireManager(db);

                // "D8" zero-pads the id to eight digits, so 1234 becomes "00001234".
                MessageBody = MessageBody.Replace("[ACTIONCODE]", action.task_action_id.ToString("D8"));
                MessageBody = MessageBody.Replace("[ACTIONTITLE]", action.title);
                // The dates use the default ToString, so their format follows the current culture.
                MessageBody = MessageBody.Replace("[STARTDATE]", action.start_date.ToString());
                MessageBody = MessageBody.Replace("[DUEDATE]", action.due_date.ToString());
                // The stored integer priority is cast to TaskPriority; values outside Low, Medium
                // and High are shown as "Low".
                MessageBody = MessageBody.Replace("[PRIORITY]", GetTaskActionPriorityDescr((TaskPriority)action.priority));
                // A null department throws a NullReferenceException here, which the outer catch
                // handles.
                MessageBody = MessageBody.Replace("[DEPARTMENT]", dept.description);
               
                
                MessageBody = MessageBody.Replace("[CURRENT_YEAR]", DateTime.Now.Year.ToString() );

                List<string> arrTO = new List<string>();
                Dictionary<string, string> strNames = new Dictionary<string, string>();
                List<string> CC = new List<string>();

                SELMELIN.POCOs.Profile.Person person = new SELMELIN.POCOs.Profile.Person();
                
                // Ids with no person, or whose person has a blank email, are skipped. Two managers
                // sharing an address add it twice to arrTO, while strNames keeps only the first
                // name seen for it.
                foreach (int id in managers_id)
                {
                    person = PersonMng.GetPersonByID(id);
                    if (person != null && !string.IsNullOrWhiteSpace(person.email))
                    {
                        arrTO.Add(person.email);

                        if (!strNames.ContainsKey(person.email))
                        {
                            strNames.Add(person.email, person.first_name + " " + person.last_name);
                        }
                    }
                    person = null;
                }

                #region EmailSettings
                try
                {
                    if (arrTO.Count > 0)
                    { 
                      string EmailMessageBody = string.Empty;
                      // The filtered addresses are later used as keys into strNames. An address
                      // that does not match a key exactly throws there and ends the loop through
                      // the inner catch.
                      arrTO = Messaging.OldMessenger.CheckIfEmailsAreValid(arrTO);
                      foreach (var email in arrTO)
                      {
                          // Each recipient starts again from the shared body, so one name is never
                          // carried into the next email.
                          EmailMessageBody = MessageBody; 
                          EmailMessageBody = EmailMessageBody.Replace("[RECIPIENT]", strNames[email].ToString()); 

                          // The HTML view embeds the logo as a linked resource under content id
                          // "companylogo". The file path is the imagePath app setting with
                          // "selmelin.png" appended, so the setting must end with a path
                          // separator.
                          AlternateView plainView = AlternateView.CreateAlternateViewFromString(EmailMessageBody, null, "text/html"); 
                          LinkedResource Img = new LinkedResource(ConfigurationManager.AppSettings["imagePath"].ToString() + "selmelin.png");
                          Img.ContentId = "companylogo"; 
                          plainView.LinkedResources.Add(Img);
                          
                         // Each recipient gets a separate message, all with the same CC list,
                         // which stays empty here.
                         Messaging.OldMessenger.SendEmail(strSubject, EmailMessageBody, new List<string> { email }, CC, plainView);
                      } 
                    }   
                }
                catch (Exception e)
                { ErrorHandler.ErrorLog(e.Message, "SELMELIN.MyTasksService", "Problem at mailSettings"); }

                #endregion
            }
            catch (Exception e)
            { ErrorHandler.ErrorLog(e.Message, "SELMELIN.TaskActionService", "Problem sendingMail"); }

            #endregion

        }

        /// <summary>
        /// Maps the enum to its name. The default branch falls back to "Low", so (TaskPriority)9
        /// gives "Low".
        /// </summary>
        public string GetTaskActionPriorityDescr(TaskPriority priority)
        {
            string result = string.Empty;
            switch (priority)
            {
                case TaskPriority.Low:
                    result = TaskPriority.Low.ToString();
                    break;
                case TaskPriority.Medium:
                    result = TaskPriority.Medium.ToString();
                    break;
                case TaskPriority.High:
                    result = TaskPriority.High.ToString();
                    break;
                default:
                    result = TaskPriority.Low.ToString();
                    break;
            }
            return result;
        }

        public SELMELIN.POCOs.TaskDepartmentDTO GetTaskActionDepartment(int taskActionID)
        {
            return taskBuildRepo.GetTaskActionDepartment(taskActionID);
        }

        /// <summary>
        /// Cancels the action through the repository, then stops every distinct questionnaire
        /// attached to its tasks. A questionnaire_id of 0 means the task has none.
        /// </summary>
        public TaskAction CancelTaskAction(TaskAction data, int person_id)
        {
            try
            {
                data = taskBuildRepo.CancelTaskAction(data, person_id);

                // Uses the action returned by the repository, so its task_action_id drives the
                // questionnaire lookup.
                List<int> quest_ids = taskRepo.GetTasksByTaskActionID(data.task_action_id).Where(x => x.questionnaire_id != 0).Select(x => x.questionnaire_id).Distinct().ToList();

                if (quest_ids != null && quest_ids.Count() > 0)
                {
                    QuestionnaireManager questMng = new QuestionnaireManager(db);
                    // Each questionnaire is stopped by "SYSTEM" with a fixed English reason.
                    quest_ids.ForEach(x => { questMng.StopQuestionnaire(x, "en", "SYSTEM", "Questionnaire closed because of Task Action termination with cancelled status", false); });
                }

                return data;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksActionService:CancelTaskAction", "taskActionID: " + data.task_action_id);
                return null;
            }

        }

        public MultipleOptgroupOption GetPersonsFromCompanyRoles(int taskID, int store_id, int company_id, List<Generic_DropdownList> DefaultRoles)
        {
            try
            {
                SELMELIN.POCOs.Tasks.Task task = taskRepo.Find(taskID);

                // Default role values are joined with commas, so values "3" and "7" become "3,7".
                return taskBuildRepo.GetPersonsFromCompanyRolesGroupedWithRoles(task, store_id, company_id, string.Join(",", DefaultRoles.Select(x => x.value).ToArray()));

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksActionService:GetPersonsFromCompanyRoles", "Task ID: " + taskID);
                return null;
            }

        }

        /// <summary>
        /// Steps run in order: expand the all-roles marker, set the header state, set the audit
        /// fields, save everything in one deep transaction, then reload the reassigners. The reload
        /// makes the returned object carry the database rows, including record ids.
        /// </summary>
        public TaskAction SaveTaskAction(TaskAction data, int personID, int companyID, string IncludeCustomRolesForAllRoles)
        {
            // Captured before the try block so the log still has an id. A null data makes the next
            // line throw, which is caught and returns null.
            int taskActionID = data != null ? data.task_action_id : 0;
            try
            {
                if (data.ReAssigners.Any(x => x.role_id == -1))
                {
                    SetReAssignersForAllRoles(data.task_action_id, data.ReAssigners, IncludeCustomRolesForAllRoles);
                }
                
                data.setHeaderStateAccordingToHeaderID(personID);

                data.setAuditFields(personID, companyID);
                data = taskBuildRepo.SaveDataDeepTransaction(data,false,companyID);

                if (data == null)
                    throw new Exception("TaskBuildHeader null after SaveDataDeep::MyTasksActionService.SaveTaskAction");

                data.ReAssigners = reassignerRepo.GetData("task_action_id= " + data.task_action_id).ToList();

                return data;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyTasksActionService:SaveDraft", "taskActionID: " + taskActionID + " |PersonID: " + personID + " |CompanyID: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// A role_id of -1 marks "all roles". The marker is replaced by entries for each company
        /// role resolved from the comma-separated codes, compared against the reassigners already
        /// stored. Added adds roles not stored yet; Deleted adds a delete entry carrying the stored
        /// record_id; any other case removes the first incoming entry for that role. For example,
        /// with state Added, stored role 4 and company roles 4 and 5, role 5 is added and the first
        /// incoming entry for role 4 is removed.
        /// </summary>
        public void SetReAssignersForAllRoles(int task_action_id, List<TaskActionReAssigner> ReAssigners, string IncludeCustomRolesForAllRoles)
        {
            // The state comes from the first marker. SaveTaskAction calls this only when a marker
            // exists.
            State state = ReAssigners.Where(x => x.role_id == -1).Select(x => x.State).FirstOrDefault();

            List<TaskActionReAssigner> CurrentReAssigners = reassignerRepo.GetData("task_action_id= " + task_action_id).ToList();
            
            CompanyManager companyMng = new CompanyManager(db);
            // Only the first marker is removed before the expansion.
            ReAssigners.Remove(ReAssigners.Where(x => x.role_id == -1).FirstOrDefault());

            companyMng.GetCompanyRolesByCodes(IncludeCustomRolesForAllRoles).ForEach(x => { 
                 
                    if (state == State.Added && !(CurrentReAssigners.Any(y => y.role_id == x.role_id))){
                        ReAssigners.Add(new TaskActionReAssigner() {  role_id = x.role_id, State = state });
                    }
                    else if (state == State.Deleted && (CurrentReAssigners.Any(y => y.role_id == x.role_id)))
                    {
                        ReAssigners.Add(new TaskActionReAssigner() { record_id = CurrentReAssigners.Where(y => y.role_id == x.role_id).Select(y => y.record_id).FirstOrDefault(), role_id = x.role_id, State = state });
                    }
                    else
                    { 
                        ReAssigners.Remove(ReAssigners.Where(y => y.role_id == x.role_id).FirstOrDefault());
                    } 
                
            });
        }

        public ActionFullExcel GetActionFullDataForExcel(int task_action_id)
        {
            try
            {
                // The filter is built by concatenating the integer id into SQL text.
                string wherequery = " WHERE header.task_action_id = " + task_action_id;
                ActionFullExcel alldata = new ActionFullExcel();

                alldata.ActionStoreData = taskBuildRepo.LoadActionsForExcel(wherequery);

                // The task sheet is derived from the action rows just loaded, so the two sheets
                // stay consistent.
                alldata.TaskStoreActionData = taskBuildRepo.LoadTaskActionsForExcel(alldata.ActionStoreData,0);

                return alldata;
            }catch(Exception e)
            {
                ErrorHandler.ErrorLog(e.Message,"Data:MyTasksActionService:GetActionFullDataForExcel", "Action ID: " + task_action_id); 
                return null;
            }
        }

        public byte[] exportXLSFromActionFullData(ActionFullExcel data)
        {

            try
            {
                // Each sheet name maps to its rows, an empty string list and the row type the
                // report uses for its columns.
                Dictionary<string, System.Tuple<object, List<string>, Type>> kv_PairSheetData = new Dictionary<string, Tuple<object, List<string>, Type>>
                {
                    { "Actions With Store Data",  new System.Tuple<object, List<string>, Type>(data.ActionStoreData, new List<string>(), typeof(ActionStoreExcel))},
                    { "Tasks", new System.Tuple<object, List<string>, Type>(data.TaskStoreActionData,new List<string>(),typeof(TaskStoreActionExcel))}
                    
                };
                return new ExcelReport<ActionFullExcel>().ExportExcelWithMultipleSheets(kv_PairSheetData, true);

            }
            catch(Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:MyTasksActionService:exportXLSFromActionFullData", string.Empty);
                return null;
            }
        }

    }
     

}
