/*
 * Wraps the database side of job scheduling: it looks up cron jobs, cron schedules, job details,
 * recovery records and queued task operations by building equality filters that SQLExecute turns
 * into PostgreSQL queries. HandleTaskScheduledEvent first records a recovery entry through
 * UpSertQuartzRecoveryEntry, which itself calls RecoveryEntryExists. Only when that entry is newly
 * inserted does it mark a questionnaire-recurrence job's target questionnaire for scheduled
 * republish. HandleJobDeletedEvent undoes this by deleting the job's recovery entries and clearing
 * the same questionnaire flags. The class keeps no fields, and each method opens and disposes its
 * own connection from ConnectionHelpers. Every method catches exceptions, logs them through Logger
 * and returns false or null instead of throwing.
 */
using Binarytree.Data;
using Binarytree.Data.Configuration;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using static SELMELIN.POCOs.Enums;
using SELMELIN.POCOs.Helpers;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Linq.Dynamic;

namespace SELMELIN.Data.Management
{
    public class QuartzManager
    {
        /// <summary>
        /// Returns true both when the questionnaire update succeeds and when nothing needed doing.
        /// That covers an existing or failed recovery entry, no cron job row for jobID, or a job
        /// type other than questionnaire recurrence. It returns false only if the update result is
        /// null or an exception is caught.
        /// </summary>
        public bool HandleTaskScheduledEvent(int jobID, int cronScheduleID, string description)
        {
            try
            {
                // UpSertQuartzRecoveryEntry returns false both when the entry already exists and
                // when its lookup or insert fails. In either case the questionnaire is left
                // untouched and the method falls through to return true.
                if (UpSertQuartzRecoveryEntry(jobID, cronScheduleID, description))
                {
                    IConnectionInfo mainConnectionInfo = ConnectionHelpers.GetConnectionInfo();
                    using (SQLExecute exe = new SQLExecute(mainConnectionInfo))
                    {
                        // One equality filter on job_id, with fixed paging values and empty sort
                        // and quick-filter lists; the same filter shape is repeated in most
                        // methods below.
                        PagingExtender poco = new PagingExtender
                        {
                            totalPages = 1,
                            totalRows = 1,
                            pageIndex = 0,
                            pageSize = 10,
                            filter = new List<FilterNode>()
                            {
                                new FilterNode
                                {
                                    key = "job_id",
                                    mark = "equals",
                                    value = jobID.ToString()
                                }
                            },
                            sort = new List<SortNode>(),
                            quickFilter = new List<FilterNode>()
                        };

                        // Passing true is the pattern used throughout this class wherever the
                        // result is assigned to a single record; passing false is used where a
                        // list is expected.
                        CompanyCronJob dbInfo = exe.Select<CompanyCronJob>(poco.GetExtender<CompanyCronJob>(dbType.PostgreSQL), true);
                        if (dbInfo != null)
                        {
                            // Only the questionnaire-recurrence job type has a case; any other
                            // job_type leaves the switch and the method returns true.
                            switch (dbInfo.job_type)
                            {
                                case (int)SELMELIN.POCOs.Enums.QuartzJobTypes.QuestionnaireRecurrence:
                                    QuestionnaireManager qMan = new QuestionnaireManager(new ApplicationDbContext());
                                    // The header is fetched in "en" through a separate
                                    // QuestionnaireManager with its own ApplicationDbContext. If
                                    // it comes back null, the next assignment throws, and the
                                    // catch block returns false.
                                    Questionnaire quest = qMan.GetQuestionnaireHeader(dbInfo.target_id, "en");
                                    quest.scheduled_republish = true;
                                    // Stores the schedule that triggered this event on the
                                    // questionnaire; HandleJobDeletedEvent resets it to 0.
                                    quest.schedule_attached = cronScheduleID;
                                    // The questionnaire is written back through the SQLExecute
                                    // connection opened above, not through the
                                    // QuestionnaireManager context that read it.
                                    return (exe.Update<Questionnaire>(quest) != null);
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Logger logger = new Logger();
                logger.LogMessage(LogType.ERROR, LogModule.DATA, "Data:Management:QuartzManager:HandleTaskScheduledEvent", e.Message);
                return false;
            }
        }
        /// <summary>
        /// Mirror of HandleTaskScheduledEvent, with one difference: here a failed recovery-entry
        /// removal returns false instead of being passed over.
        /// </summary>
        public bool HandleJobDeletedEvent(int jobID)
        {
            try
            {
                // RemoveFromQuartzRecoveryByJobID returns true even when no recovery rows matched,
                // so this branch runs for any job whose lookup and deletes threw nothing.
                if(RemoveFromQuartzRecoveryByJobID(jobID))
                { 
                    IConnectionInfo mainConnectionInfo = ConnectionHelpers.GetConnectionInfo();
                    using (SQLExecute exe = new SQLExecute(mainConnectionInfo))
                    {
                        PagingExtender poco = new PagingExtender
                        {
                            totalPages = 1,
                            totalRows = 1,
                            pageIndex = 0,
                            pageSize = 10,
                            filter = new List<FilterNode>()
                            {
                                new FilterNode
                                {
                                    key = "job_id",
                                    mark = "equals",
                                    value = jobID.ToString()
                                }
                            },
                            sort = new List<SortNode>(),
                            quickFilter = new List<FilterNode>()
                        };

                        // The cron job row is read after the recovery rows are deleted; the two
                        // are separate tables, so removing the recovery rows does not hide the job
                        // row.
                        CompanyCronJob dbInfo = exe.Select<CompanyCronJob>(poco.GetExtender<CompanyCronJob>(dbType.PostgreSQL), true);
                        if (dbInfo != null)
                        {
                            switch (dbInfo.job_type)
                            {
                                case (int)SELMELIN.POCOs.Enums.QuartzJobTypes.QuestionnaireRecurrence:
                                    QuestionnaireManager qMan = new QuestionnaireManager(new ApplicationDbContext());
                                    Questionnaire quest = qMan.GetQuestionnaireHeader(dbInfo.target_id, "en");
                                    // Clearing both fields reverses what HandleTaskScheduledEvent
                                    // set: republish off and no attached schedule (0).
                                    quest.scheduled_republish = false;
                                    quest.schedule_attached = 0;
                                    return (exe.Update<Questionnaire>(quest) != null);
                            }
                        }
                    }
                }
                else
                {
                    return false;
                }
                // Reached when the job row is missing or its job_type has no case in the switch.
                return true;
            }
            catch (Exception e)
            {
                Logger logger = new Logger();
                logger.LogMessage(LogType.ERROR, LogModule.DATA, "Data:Management:QuartzManager:HandleJobDeletedEvent", e.Message);
                return false;
            }
        }
        /// <summary>
        /// Returns the single cron job whose job_id equals jobID, or null when none is found or the
        /// query throws; callers cannot tell those two cases apart.
        /// </summary>
        public CompanyCronJob GetCompanyCronJobByJobId(int jobID)
        {
            try
            {
                PagingExtender poco = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode
                        {
                            key = "job_id",
                            mark = "equals",
                            value = jobID.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                CompanyCronJob dbInfo = null;
                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    dbInfo = exe.Select<CompanyCronJob>(poco.GetExtender<CompanyCronJob>(dbType.PostgreSQL), true);
                }

                return dbInfo;
            }
            catch (Exception e)
            {
                Logger logger = new Logger();
                logger.LogMessage(LogType.ERROR, LogModule.DATA, "Data:Management:QuartzManager:GetCompanyCronJobByJobId", "JobID: " + jobID + " | Exception Message: " + e.Message);
                return null;
            }
        }
        /// <summary>
        /// Finds the recurrence job attached to a questionnaire. Rows are matched on target_id and
        /// on job_type equal to the questionnaire-recurrence code, and both filters must hold.
        /// </summary>
        public CompanyCronJob GetQuestRecurrenceByTargetID(int questionnaireID)
        {
            try
            {
                PagingExtender poco = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode
                        {
                            key = "target_id",
                            mark = "equals",
                            value = questionnaireID.ToString()
                        },
                        new FilterNode
                        {
                            key = "job_type",
                            mark = "equals",
                            value = ((int)SELMELIN.POCOs.Enums.QuartzJobTypes.QuestionnaireRecurrence).ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                List<CompanyCronJob> dbInfo = null;
                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Asks for a list, because a questionnaire may have several recurrence rows.
                    dbInfo = exe.Select<CompanyCronJob>(poco.GetExtender<CompanyCronJob>(dbType.PostgreSQL), false);
                }

                CompanyCronJob returnValue = null;
                // A null or empty result leaves returnValue null.
                if (dbInfo!=null && dbInfo.Count!=0)
                {
                    if(dbInfo.Count>1)
                    {
                        // Folds the list down to the row with the latest create_date. Because the
                        // comparison is >=, a tie keeps the earlier row. For create_date values T1
                        // < T2 = T3 in list order, the fold keeps the T1 row against nothing, then
                        // replaces it with T2, then keeps T2 over T3.
                        returnValue = dbInfo.Aggregate((i1, i2) => i1.create_date >= i2.create_date ? i1 : i2);
                    }
                    else
                    {
                        returnValue = dbInfo[0];
                    }
                }

                return returnValue;
            }
            catch (Exception e)
            {
                Logger logger = new Logger();
                logger.LogMessage(LogType.ERROR, LogModule.DATA, "Data:Management:QuartzManager:GetQuestRecurrenceByTargetID", "Questionnaire ID: " + questionnaireID + " | Exception Message: " + e.Message);
                return null;
            }
        }
        /// <summary>
        /// Single-row lookup of QuartzJobDetail by job_id, with null on no match or on exception.
        /// </summary>
        public QuartzJobDetail GetQuartzJobDetailByJobId(int jobID)
        {
            try
            {
                PagingExtender poco = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode
                        {
                            key = "job_id",
                            mark = "equals",
                            value = jobID.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                QuartzJobDetail dbInfo = null;
                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    dbInfo = exe.Select<QuartzJobDetail>(poco.GetExtender<QuartzJobDetail>(dbType.PostgreSQL), true);
                }

                return dbInfo;
            }
            catch (Exception e)
            {
                Logger logger = new Logger();
                logger.LogMessage(LogType.ERROR, LogModule.DATA, "Data:Management:QuartzManager:GetQuartzJobDetailByJobId", "JobID: " + jobID + " | Exception Message: " + e.Message);
                return null;
            }
        }
        /// <summary>
        /// Same single-row pattern as above, filtered on schedule_id instead of job_id.
        /// </summary>
        public CompanyCronSchedule GetCompanyCronScheduleById(int scheduleID)
        {
            try
            {
                PagingExtender poco = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode
                        {
                            key = "schedule_id",
                            mark = "equals",
                            value = scheduleID.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                CompanyCronSchedule dbInfo = null;
                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    dbInfo = exe.Select<CompanyCronSchedule>(poco.GetExtender<CompanyCronSchedule>(dbType.PostgreSQL), true);
                }

                return dbInfo;
            }
            catch (Exception e)
            {
                Logger logger = new Logger();
                logger.LogMessage(LogType.ERROR, LogModule.DATA, "Data:Management:QuartzManager:GetCompanyCronScheduleById", "ScheduleID: " + scheduleID + " | Exception Message: " + e.Message);
                return null;
            }
        }
        /// <summary>
        /// Reads every stored recovery record so the caller can re-register scheduled tasks.
        /// </summary>
        public List<QuartzRecoveryRecord> getTasksForRecovery()
        {
            try
            {
                List<QuartzRecoveryRecord> dbInfo = null;
                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Passes null where other methods pass a filter extender, and asks for a list.
                    dbInfo = exe.Select<QuartzRecoveryRecord>(null, false);
                }
                return dbInfo;
            }
            catch (Exception e)
            {
                Logger logger = new Logger();
                logger.LogMessage(LogType.ERROR, LogModule.DATA, "Data:Management:QuartzManager:getTasksForRecovery", e.Message);
                return null;
            }
        }
        /// <summary>
        /// All inserts share one connection. True means only that no exception was thrown, because
        /// each Insert result is ignored. An empty list returns true at once, while a null list
        /// throws in the foreach and yields false. If an insert throws partway, the operations
        /// already inserted stay in place and the method returns false.
        /// </summary>
        public bool InsertRecoveryOperations(List<QuartzTaskOperation> tasksToInsert)
        {
            try
            {
                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    foreach (QuartzTaskOperation opToInsert in tasksToInsert)
                    {
                        exe.Insert<QuartzTaskOperation>(opToInsert);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Logger logger = new Logger();
                logger.LogMessage(LogType.ERROR, LogModule.DATA, "Data:Management:QuartzManager:InsertRecoveryOperations", e.Message);
                return false;
            }
        }
        /// <summary>
        /// Returns the queued task operations whose operation_executed column matches false, as a
        /// list, or null on exception.
        /// </summary>
        public List<QuartzTaskOperation> GetPendingQuartzOperations()
        {
            try
            {
                PagingExtender poco = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode
                        {
                            // false.ToString() yields "False", so the match depends on how the
                            // extender compares that text with the boolean column.
                            key = "operation_executed",
                            mark = "equals",
                            value = false.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                List<QuartzTaskOperation> dbInfo = null;
                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    dbInfo = exe.Select<QuartzTaskOperation>(poco.GetExtender<QuartzTaskOperation>(dbType.PostgreSQL), false);
                }
                return dbInfo;
            }
            catch (Exception e)
            {
                Logger logger = new Logger();
                // Log entries from this method carry the tag ending in
                // GetPendingQuartzOperationsByCompany, so search the logs for that name.
                logger.LogMessage(LogType.ERROR, LogModule.DATA, "Data:Management:QuartzManager:GetPendingQuartzOperationsByCompany", e.Message);
                return null;
            }
        }
        /// <summary>
        /// Tri-state result: true if a recovery record matches both jobID and triggerID, false if
        /// none does, and null if the lookup threw. Note that triggerID is compared against the
        /// cron_schedule_id column.
        /// </summary>
        public bool? RecoveryEntryExists(int jobID, int triggerID)
        {
            try
            {
                PagingExtender poco = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode
                        {
                            key = "job_id",
                            mark = "equals",
                            value = jobID.ToString()
                        },
                        new FilterNode
                        {
                            key = "cron_schedule_id",
                            mark = "equals",
                            value = triggerID.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                QuartzRecoveryRecord dbInfo = null;
                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    dbInfo = exe.Select<QuartzRecoveryRecord>(poco.GetExtender<QuartzRecoveryRecord>(dbType.PostgreSQL), true);
                }

                return (dbInfo != null);
            }
            catch (Exception e)
            {
                Logger logger = new Logger();
                logger.LogMessage(LogType.ERROR, LogModule.DATA, "Data:Management:QuartzManager:RecoveryEntryExists", "JobID: " + jobID + " - triggerID: " + triggerID + " | Exception: " + e.Message);
                return null;
            }
        }
        /// <summary>
        /// Insert-only despite its name: a matching entry is never modified. It returns true only
        /// when a new record was inserted with a non-null result. It returns false when the entry
        /// exists, when the existence check failed (null), or when the insert threw.
        /// </summary>
        public bool UpSertQuartzRecoveryEntry(int JobID, int cronScheduleID, string description)
        {
            try
            {
                bool? existsEntry = false;
                existsEntry = RecoveryEntryExists(JobID, cronScheduleID);
                // A null from RecoveryEntryExists means the check itself failed, so nothing is
                // inserted and false is returned.
                if(existsEntry!=null)
                {
                    if(existsEntry==false && existsEntry!=null)
                    {
                        //Insert Record
                        QuartzRecoveryRecord insertRecord = new QuartzRecoveryRecord
                        {
                            cron_schedule_id = cronScheduleID,
                            job_id = JobID,
                            description = description,
                            date_scheduled = DateTime.Now
                        };

                        using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                        {
                            // The insert runs on a new connection, separate from the one
                            // RecoveryEntryExists used, so another caller could insert the same
                            // pair between the check and this insert.
                            dynamic insertResult = exe.Insert<QuartzRecoveryRecord>(insertRecord);
                            return (insertResult != null);
                        }
                    }
                    else
                    {
                        //Record Exists
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Logger logger = new Logger();
                logger.LogMessage(LogType.ERROR, LogModule.DATA, "Data:Management:QuartzManager:UpSertQuartzRecoveryEntry", "JobID: " + JobID + " | Exception Message: " + e.Message);
                return false;
            }
        }
        /// <summary>
        /// Deletes every recovery record for jobID whatever its cron_schedule_id, one Delete per
        /// row on a single connection. No matches, or a null result, still return true. An
        /// exception partway leaves the rows already deleted removed and returns false.
        /// </summary>
        public bool RemoveFromQuartzRecoveryByJobID(int jobID)
        {
            try
            {
                PagingExtender poco = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode
                        {
                            key = "job_id",
                            mark = "equals",
                            value = jobID.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Read and deletes share the connection opened just above.
                    List<QuartzRecoveryRecord> dbInfo = exe.Select<QuartzRecoveryRecord>(poco.GetExtender<QuartzRecoveryRecord>(dbType.PostgreSQL), false);
                    if (dbInfo != null)
                    {
                        foreach (QuartzRecoveryRecord record in dbInfo)
                        {
                            exe.Delete<QuartzRecoveryRecord>(record);
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Logger logger = new Logger();
                logger.LogMessage(LogType.ERROR, LogModule.DATA, "Data:Management:QuartzManager:RemoveFromQuartzRecoveryByJobID", "JobID: " + jobID + " | Exception Message: " + e.Message);
                return false;
            }
        }
        /// <summary>
        /// Checks whether a not-yet-executed "createjob" operation is queued for this job, trigger
        /// and company. All five filters must match. The return type is object. It holds a boxed
        /// bool when the query ran and null when it threw, so callers must test for null before
        /// casting.
        /// </summary>
        public object createJobTaskExists(int job_id, int schedule_id, int companyID)
        {
            try
            {
                PagingExtender poco = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode
                        {
                            key = "job_id",
                            mark = "equals",
                            value = job_id.ToString()
                        },
                        new FilterNode
                        {
                            key = "trigger_id",
                            mark = "equals",
                            value = schedule_id.ToString()
                        },
                        new FilterNode
                        {
                            key = "operation",
                            mark = "equals",
                            value = "createjob"
                        },
                        new FilterNode
                        {
                            key = "operation_executed",
                            mark = "equals",
                            value = false.ToString()
                        },
                        new FilterNode
                        {
                            key = "company_id",
                            mark = "equals",
                            value = companyID.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                QuartzTaskOperation dbInfo = null;
                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    dbInfo = exe.Select<QuartzTaskOperation>(poco.GetExtender<QuartzTaskOperation>(dbType.PostgreSQL), true);
                }

                // Boxed to object here; a null result from Select gives false, not null.
                return (dbInfo != null);
            }
            catch (Exception e)
            {
                Logger logger = new Logger();
                logger.LogMessage(LogType.ERROR, LogModule.DATA, "Data:Management:QuartzManager:createJobTaskExists", "JobID: " + job_id + ". ScheduleID: " + schedule_id + " | Exception Message: " + e.Message);
                return null;
            }
        }
    }
}
