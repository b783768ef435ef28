/*
 * Manages questionnaire recurrence schedules by writing cron-job rows, serialized job details and
 * queued "createJob"/"deleteJob" task operations, and publishes or closes the questionnaires of a
 * campaign. Schedule changes follow one pattern: find the questionnaire's recurrence cron row by
 * job type and target id, refresh its detail blob with CreateOrUpdateJobDetailsRecurJob, then
 * queue delete and/or create operations keyed by the cron job id and a schedule id.
 * CreateQuestRecurrenceJob builds a new recurrence in a fixed order (cron row, then details, then
 * the first createJob), because the later steps need the job id from the first. Publishing
 * validates each campaign task's questionnaire with ValidateQuestions, which throws on failure,
 * before updating dates and status. ValidateQuestionnaire instead collects results into lists and
 * reports failure as false.
 */
#region Data Usings

using log4net;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.Management;
using SELMELIN.Utilities;
using System;
using System.Data.SqlClient;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Binarytree.Data;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.QuartzJobDetails.System;
using System.Data.OleDb;

#endregion Data Usings

namespace SELMELIN.Data
{
    public partial class QuestionnaireManager
    {


        //Handle Questionnaire publish schedule Removal, in case we had a schedule
        public bool HandleScheduleRemoval(int questionnaireID)
        {
            try
            {
                QuartzManager qmngr = new QuartzManager();
                // Null here means no recurrence was ever attached to the questionnaire, and that
                // case returns true without queuing anything.
                SELMELIN.POCOs.Company.CompanyCronJob cronInfo = qmngr.GetQuestRecurrenceByTargetID(questionnaireID);
                if (cronInfo != null)
                {
                    SELMELIN.POCOs.QuartzTaskOperation quartzOp = null;
                    using (SQLExecute dc = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        // Queues a deleteJob for the existing cron job; the trigger id is 0
                        // because removal needs no schedule.
                        QuartzTaskOperation qtask = new QuartzTaskOperation("deleteJob", cronInfo.job_id, 0,
                            CurrentProfile.LoginUser.company, string.Empty,
                            CurrentProfile.LoginUser.company, "Schedule Removed from Published/Closed Questionnaire.");

                        quartzOp = dc.Insert(qtask);
                    }

                    // Success depends only on Insert returning a row; a null return reports false.
                    if (quartzOp != null)
                        return true;
                    else
                        return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one in the cron lookup, is logged and reported as false
                // rather than thrown.
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:handleSheduleRemoval", ex.Message);
                return false;
            }
        }

        //Handle New Schedule Attachment on a recurring questionnaire
        public bool HandleNewScheduleAttached(int questionnaireID, int scheduleID, QuestionnaireUpdatableScheduleInfo data)
        {

            // The job_type and target_id filters match the fields CreateCompanyCronRecurJob sets,
            // so this finds the recurrence row created for the questionnaire.
            PagingExtender pageExt = new PagingExtender()
            {
                totalPages = 1,
                totalRows = 1,
                pageIndex = 0,
                pageSize = 10,
                filter = new List<FilterNode>()
                {
                    new FilterNode(){key="job_type",mark="equals",value=((int)SELMELIN.POCOs.Enums.QuartzJobTypes.QuestionnaireRecurrence).ToString()},
                    new FilterNode(){key="target_id",mark="equals",value=questionnaireID.ToString()}
                },
                sort = new List<SortNode>(),
                quickFilter = new List<FilterNode>()
            };

            try
            {
                using (SQLExecute dc = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // A null result sends control to CreateQuestRecurrenceJob, which builds the
                    // whole recurrence; a found row is reused and only rescheduled.
                    SELMELIN.POCOs.Company.CompanyCronJob cronInfo = dc.Select<SELMELIN.POCOs.Company.CompanyCronJob>(pageExt.GetExtender<SELMELIN.POCOs.Company.CompanyCronJob>(dbType.PostgreSQL), true);

                    if (cronInfo != null)
                    {
                        // Rewrites the serialized detail with the new last recurrence time before
                        // any operation is queued for the job.
                        CreateOrUpdateJobDetailsRecurJob(cronInfo.job_id, questionnaireID, data.last_recurrence_at);
                        // The list still holds the job_type and target_id nodes; clearing it keeps
                        // them off the recovery record query, which matches on job_id alone.
                        pageExt.filter.Clear();
                        pageExt.filter.Add(new FilterNode()
                        {
                            key = "job_id",
                            mark = "equals",
                            value = cronInfo.job_id.ToString()
                        });
                        // Without a recovery record for the job, only a createJob is queued. With
                        // one, a deleteJob is queued first and then a createJob.
                        if (dc.Select<SELMELIN.POCOs.QuartzRecoveryRecord>(pageExt.GetExtender<SELMELIN.POCOs.QuartzRecoveryRecord>(dbType.PostgreSQL), true) == null)
                        {
                            SELMELIN.POCOs.QuartzTaskOperation quartzOp = new SELMELIN.POCOs.QuartzTaskOperation(
                                "createJob", cronInfo.job_id, scheduleID,
                                CurrentProfile.LoginUser.person_id, string.Empty, CurrentProfile.LoginUser.company, "Edited Schedule of Published/Closed Questionnaire.Creating new Scheduled Task.");

                            dc.Insert(quartzOp);
                            return true;
                        }
                        else
                        {
                            SELMELIN.POCOs.QuartzTaskOperation quartzOp = new SELMELIN.POCOs.QuartzTaskOperation(
                                "deleteJob", cronInfo.job_id, 0,
                                CurrentProfile.LoginUser.person_id, string.Empty, CurrentProfile.LoginUser.company, "Edited Schedule of Published/Closed Questionnaire.Remove Scheduled Task to Reschedule.");

                            dc.Insert(quartzOp);
                            // The same operation object is switched to createJob with the new
                            // schedule as trigger and inserted again. Its execute_on is set three
                            // minutes ahead, while the delete row keeps whatever execute_on the
                            // constructor gave it.
                            quartzOp.operation = "createJob"; quartzOp.trigger_id = scheduleID;
                            quartzOp.execute_on = System.DateTime.Now.AddMinutes(3).ToString();
                            dc.Insert(quartzOp);
                            return true;
                        }
                    }
                    else
                    {
                        // The login user's company is passed both as companyID and as
                        // QuestLastUser, so it also becomes the cron row's create_user and the
                        // operation's user value.
                        return CreateQuestRecurrenceJob(questionnaireID,
                            scheduleID, CurrentProfile.LoginUser.company, data.last_recurrence_at, CurrentProfile.LoginUser.company);
                    }
                }
            }
            catch (Exception ex)
            {
                // The log entry carries both ids so a failed attach can be traced to its
                // questionnaire and schedule.
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:HandleScheduleAttached", "QuestionnaireID :" + questionnaireID + " | ScheduleID: " + scheduleID + " | Exception: " + ex.Message);

                return false;
            }
        }

        //Question Schedule replacement
        public bool HandleScheduleReplacement(int questionnaireID, int newScheduleID, int oldScheduleID, DateTime? lastRecurrenceAt)
        {
            QuartzManager qmngr = new QuartzManager();

            try
            {
                // Without a cron row nothing is changed, and the method still returns true.
                SELMELIN.POCOs.Company.CompanyCronJob cronInfo = qmngr.GetQuestRecurrenceByTargetID(questionnaireID);

                if (cronInfo != null)
                {
                    // RecoveryEntryExists returns a nullable bool, and only an explicit true goes
                    // on. False or null leave the job untouched.
                    bool? recoveryOldScheduleExists = qmngr.RecoveryEntryExists(cronInfo.job_id, oldScheduleID);
                    if (recoveryOldScheduleExists == true)
                    {
                        QuartzTaskOperation quartzOp = new QuartzTaskOperation(
                            "deleteJob", cronInfo.job_id, 0,
                            CurrentProfile.LoginUser.person_id, string.Empty, CurrentProfile.LoginUser.company, "Changed Schedule of Published/CLosed Questionnaire.Removing Scheduled Task.");

                        using (SQLExecute dc = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                        {
                            // The order is delete old job, refresh details, then queue the create
                            // with newScheduleID. If the detail refresh returns null, the delete
                            // stays queued with no create after it.
                            dc.Insert(quartzOp);
                            SELMELIN.POCOs.QuartzJobDetail detupd = CreateOrUpdateJobDetailsRecurJob(cronInfo.job_id, questionnaireID, lastRecurrenceAt);
                            if (detupd != null)
                            {
                                quartzOp = new SELMELIN.POCOs.QuartzTaskOperation(
                                "createJob", cronInfo.job_id, newScheduleID,
                                CurrentProfile.LoginUser.person_id, string.Empty, CurrentProfile.LoginUser.company, "Changed Schedule of Published/Closed Questionnaire.Create new Scheduled Task.");

                                dc.Insert(quartzOp);
                            }
                        }
                    }
                }

                // Reached also when there is no cron row or no recovery entry, so true means no
                // exception occurred rather than that a change was queued.
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:QuestionnaireScheduleChanged", string.Empty);
                return false;
            }
        }


        //Create Questionnaire Recurrence
        public bool CreateQuestRecurrenceJob(int questionnaireID, int scheduleID, int companyID,
            DateTime? lastRecurrenceDate, int QuestLastUser = 0)
        {

            // There is no try/catch here, so exceptions from connecting or inserting reach the
            // caller. HandleNewScheduleAttached calls this inside its own try.
            using (SQLExecute dc = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                // The cron row comes first because its job_id keys both the detail row and the
                // createJob operation.
                var CronTemp = CreateCompanyCronRecurJob(questionnaireID, QuestLastUser);

                if (CronTemp != null)
                {
                    // CreateOrUpdateJobDetailsRecurJob returns null on any error, which turns into
                    // false here.
                    var details = CreateOrUpdateJobDetailsRecurJob(CronTemp.job_id, questionnaireID, lastRecurrenceDate);

                    if (details != null)
                    {
                        var quartzTask = dc.Insert(new POCOs.QuartzTaskOperation(
                            "createJob", CronTemp.job_id, scheduleID,
                                QuestLastUser, string.Empty,
                                companyID, "Initial Quest Recurrence"));

                        // True once the createJob insert completes without throwing.
                        return true;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
        }

        //Create Company Cron Job Info
        public SELMELIN.POCOs.Company.CompanyCronJob CreateCompanyCronRecurJob(int questionnaireID, int createUser = 0)
        {
            try
            {
                SELMELIN.POCOs.Company.CompanyCronJob newCron = null;

                using (SQLExecute dc = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The returned row supplies job_id to callers. create_user comes from the
                    // argument, while last_user is fixed at 0.
                    newCron = dc.Insert(new SELMELIN.POCOs.Company.CompanyCronJob()
                    {
                        create_date = DateTime.Now,
                        create_user = createUser,
                        job_type = (int)SELMELIN.POCOs.Enums.QuartzJobTypes.QuestionnaireRecurrence,
                        description = "Questionnaire Recurrence.QuestionnaireID: " + questionnaireID,
                        comments = "Daemon",
                        last_update = DateTime.Now,
                        last_user = 0,
                        target_id = questionnaireID,
                    });
                }

                return newCron;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:CreateCompanyCronRecurJob", string.Empty);
                // Failures are logged and surface as null, which the callers treat as "no cron row
                // created".
                return null;
            }
        }
        //Create company cron detail job for recurrence
        public SELMELIN.POCOs.QuartzJobDetail CreateOrUpdateJobDetailsRecurJob(int jobID, int questionnaireID, DateTime? lastRecurrenceAt)
        {
            string query = string.Empty;
            try
            {
                // Matches the detail row by job_id only, to decide between insert and update.
                PagingExtender pageExt = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                {
                    new FilterNode(){key="job_id",mark="equals",value=jobID.ToString()}
                },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                SELMELIN.POCOs.QuartzJobDetail oldQuartzDetail = null;
                using (SQLExecute dc = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    oldQuartzDetail = dc.Select<SELMELIN.POCOs.QuartzJobDetail>(pageExt.GetExtender<SELMELIN.POCOs.QuartzJobDetail>(dbType.PostgreSQL), true);
                }

                // An existing row leads to UPDATE, which also requires job_type to equal the bound
                // value, and that value is always 0 here.
                if (oldQuartzDetail == null)
                {
                    query = "INSERT INTO company_cron_job_detail (job_id,job_type,job_details) VALUES (@jobID,@jobType,@jobDetails);";
                }
                else
                {
                    query = "UPDATE company_cron_job_detail SET job_details = @jobDetails WHERE job_id = @jobID AND job_type = @jobType";
                }

                SELMELIN.POCOs.QuartzJobDetail quartzDetail = new SELMELIN.POCOs.QuartzJobDetail()
                {
                    job_id = jobID,
                    job_type = 0
                };
                // BinaryFormatter turns a RecurrenceJobDetail (questionnaire id plus last
                // recurrence time, possibly null) into bytes for the bytea job_details column.
                // Reading it back needs a compatible RecurrenceJobDetail type.
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binForm =
                    new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                using (var memStream = new System.IO.MemoryStream())
                {
                    if (lastRecurrenceAt.HasValue)
                    {
                        binForm.Serialize(memStream, new RecurrenceJobDetail(questionnaireID, lastRecurrenceAt));
                    }
                    else
                    {
                        binForm.Serialize(memStream, new RecurrenceJobDetail(questionnaireID, null));
                    }
                    quartzDetail.job_details = memStream.ToArray();
                }

                // The write uses its own Npgsql connection from the PgSqlServices connection
                // string, not SQLExecute, so it runs separately from the lookup above.
                using (Npgsql.NpgsqlConnection con = new Npgsql.NpgsqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString()))
                {
                    con.Open();

                    using (Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand(query, con))
                    {
                        // Parameters are typed explicitly, and job_details is bound as Bytea so
                        // the serialized bytes are stored unchanged.
                        cmd.Parameters.Add("@jobID", NpgsqlTypes.NpgsqlDbType.Integer).Value = quartzDetail.job_id;
                        cmd.Parameters.Add("@jobType", NpgsqlTypes.NpgsqlDbType.Integer).Value = quartzDetail.job_type;
                        cmd.Parameters.Add("@jobDetails", NpgsqlTypes.NpgsqlDbType.Bytea).Value = quartzDetail.job_details;

                        cmd.ExecuteNonQuery();
                    }
                    con.Close();
                }

                // Returns the locally built detail rather than re-reading the row. Callers here
                // use it only as a null check or ignore it.
                return quartzDetail;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:CreateOrUpdateJobDetailsRecurJob", string.Empty);
                return null;
            }
        }

        //Publish quets from campaign
        public bool PublishQuestionnaires(SELMELIN.POCOs.Campaign.Campaign cmp, bool isFromDaemon = false)
        {
            // isFromDaemon forces the publish branch whatever the status, so a Closed campaign
            // passed with the flag set is published, not closed. Any other status without the flag
            // does nothing and returns true.
            if (cmp.status == (int)SELMELIN.POCOs.Enums.CampaignStatus.Published ||
                isFromDaemon)
            {
                using (SQLExecute dc = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Purges soft-deleted rows first. Campaign and campaign_task deletes are
                    // limited to this campaign_id, while soft-deleted campaign_task_poi rows are
                    // removed for every campaign.
                    dc.NonQuery(string.Format("delete from campaign where is_deleted = true and campaign_id ={0}", cmp.campaign_id));
                    dc.NonQuery(string.Format("delete from campaign_task where is_deleted = true and campaign_id ={0}", cmp.campaign_id));
                    dc.NonQuery(string.Format("delete from campaign_task_poi where is_deleted = true"));
                    foreach (SELMELIN.POCOs.Campaign.CampaignTask task in dc.Select<SELMELIN.POCOs.Campaign.CampaignTask>(
                        new QueryExtender { Where = string.Format(" campaign_id = {0}", cmp.campaign_id) }, false))
                    {
                        // Each task's questionnaire is loaded in the login user's language and
                        // validated for publishing.
                        SELMELIN.POCOs.QuestionnaireInfo qstInfo = GetQuestionnaireInfo(task.questionnaire_id, CurrentProfile.LoginUser.language);
                        List<CustomValidationResult> vRes = qstInfo.ValidateQuestionnaireFromCampaign(ValidationType.Publish, true);
                        // The first validation result aborts the whole publish by throwing with
                        // its message. Questionnaires updated earlier in the loop are not reverted
                        // by this method.
                        if (vRes != null && vRes.Count() > 0)
                        {
                            qstInfo.IsValid = false;
                            throw new Exception("Questionnaire:" + qstInfo.Header.title + " ! " + vRes[0].ErrorMessage);
                        }
                        else if (qstInfo.Sections != null && qstInfo.Sections.Count > 0 && qstInfo.Details != null && qstInfo.Details.Count > 0)
                        {
                            // Only questionnaires with at least one section and one question get
                            // here. ValidateQuestions throws on bad choices or ranges before the
                            // status update runs.
                            ValidateQuestions(qstInfo);
                            // Copies the campaign's start and end dates as round-trip ("o")
                            // strings, stamps last_update and last_time with the current time, and
                            // sets status to Published.
                            dc.NonQuery("UPDATE questionnaire SET start_date = '" + cmp.start_date.ToString("o") + "',end_date ='" + cmp.end_date.ToString("o") +
                                "', last_update = '" + System.DateTime.Now.ToString("o") + "',last_time = '" + System.DateTime.Now.TimeOfDay.ToString() +
                                "', status = " + ((int)SELMELIN.POCOs.Enums.QuestionnaireStatusDescr.Published) + " where questionnaire_id = " + task.questionnaire_id);
                        }
                        else
                        {
                            // A questionnaire with no sections or no questions stops the loop with
                            // false, and later tasks are not processed.
                            return false;
                        }
                    }
                }
            }
            else if (cmp.status == (int)SELMELIN.POCOs.Enums.CampaignStatus.Closed)
            {
                // Reached only when isFromDaemon is false and the campaign status is Closed.
                CampaignManager.CloseCampaign(cmp.campaign_id);
            }

            // True covers a finished publish loop, a closed campaign, and a status that matched
            // neither branch.
            return true;
        }

        /// <summary>
        /// Nothing is returned: validation fails by throwing on the first bad question, and other
        /// question types are not checked.
        /// </summary>
        public static void ValidateQuestions(SELMELIN.POCOs.QuestionnaireInfo info)
        {
            using (SQLExecute dc = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                foreach (POCOs.QuestionnaireQuestion question in info.Details)
                {
                    if (question.question_type == (int)POCOs.Questionnaire.Type.Radio ||
                        question.question_type == (int)POCOs.Questionnaire.Type.CheckBox ||
                        question.question_type == (int)POCOs.Questionnaire.Type.Dropdown)
                    {
                        //Validation of radio, checkbox and dropdown questions: choices cannot be less than 2
                        List<POCOs.QuestionnaireQuestionChoice> choices = dc.Select<SELMELIN.POCOs.QuestionnaireQuestionChoice>(
                            new QueryExtender() { Where = " questionnaire_question_id = " + question.questionnaire_question_id }, false);
                        // A null choice list always fails. Fewer than two choices fail only when
                        // master_list_id is 0, so a question tied to a master list passes with one
                        // stored choice or none.
                        if (choices == null || (choices != null && choices.Count < 2 && question.master_list_id==0))
                        {
                            throw new Exception("Questionnaire:" + info.Header.title + " ! Question: " + question.description + " Has less than 2 choices!");
                        }
                    }
                    else if (question.question_type == (int)POCOs.Questionnaire.Type.Range ||
                        question.question_type == (int)POCOs.Questionnaire.Type.RangeEmoji)
                    {
                        //Validation of range questions (Range must have a range step and have from smaller than to)
                        if (question.range_from == "" || question.range_to == "" || question.range_step == "" ||
                            Convert.ToInt32(question.range_from) < 0 || Convert.ToInt32(question.range_to) <= 0 ||
                            Convert.ToInt32(question.range_step) <= 0)
                        {
                            // Empty strings, a negative from, or a zero or negative to or step
                            // fail here. Convert.ToInt32 gives 0 for null and throws
                            // FormatException for non-numeric text, which reaches the caller.
                            // Example: from "0", to "10", step "2" passes this check.
                            throw new Exception("Questionnaire:" + info.Header.title + "  ! Question: " + question.description + " Ranges have not been defined!");
                        }
                        // From must be strictly below to: from 5 with to 5 throws, while from 4
                        // with to 5 passes.
                        if (Convert.ToInt32(question.range_from) >= Convert.ToInt32(question.range_to))
                        {
                            throw new Exception("Questionnaire:" + info.Header.title + "  ! Question: " + question.description + " Range from should be smaller than range to!");
                        }
                    }
                }
            }
        }


        //Our new optimized way to validate a questionnaire
        public bool ValidateQuestionnaire(SELMELIN.POCOs.QuestionnaireInfo questInfo, ValidationType valType)
        {
            try
            {
                // Runs the questionnaire's own validation for valType before any section is
                // checked.
                questInfo.ValidateQuestionnaire(valType);
                SELMELIN.POCOs.QuestionnairePoolInfo pool = null;
                foreach (POCOs.QuestionnaireSection sect in questInfo.Sections)
                {
                    // Each section's random question pool is looked up by its pool id and passed
                    // to ValidateSection; pool is reassigned on every pass.
                    pool = GetQuestionnairePoolInfo(sect.random_questions_pool_id);
                    ValidateSection(sect, pool, valType);
                    // ANDing with the previous value means one section with results keeps
                    // Header.IsValid false for all later sections.
                    questInfo.Header.IsValid = questInfo.Header.IsValid && sect.ValidationResults.Count <= 0;
                }

                // The return value reads only the questionnaire and header result lists. Section
                // results show up only through Header.IsValid.
                return questInfo.ValidationResults.Count() == 0 && questInfo.Header.ValidationResults.Count() == 0;
            }
            catch (Exception)
            {
                // Any exception is replaced by one generic result on the questionnaire, so callers
                // see a failed validation and false instead of a thrown error.
                questInfo.ValidationResults.Add(new POCOs.CustomValidationResult()
                {
                    Field = "Internal Server Error",
                    ErrorMessage = "Questionnaire Validation Failed."
                });
                return false;
            }
        }
    }
}
