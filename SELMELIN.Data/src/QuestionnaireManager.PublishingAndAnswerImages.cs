/*
 * Publishes, stops and deletes questionnaires, and reads their headers, answer attachments and
 * per-person overview lists. Each method opens its own SQLExecute connection, and when an
 * exception occurs it logs it through ErrorHandler and returns null, 0 or an empty list (or simply
 * ends, for the void update). Publishing loads the full QuestionnaireInfo, marks it published or
 * advances its iteration, upserts the header, creates answer rows and saves the questionnaire.
 * When republishing is scheduled and no matching cron job exists, it also stores a cron job, a
 * binary-serialized recurrence detail and a createJob task operation. The read methods build SQL
 * text with interpolated values and map the rows to POCOs through SQLExecute.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Binarytree.Data;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using Dapper;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using SELMELIN.POCOs.QuestionnaireOverviews;
using SELMELIN.Utilities;
using SELMELIN.POCOs.Company;
using Npgsql;
using System.Configuration;
using System.Runtime.ExceptionServices;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.QuartzJobDetails.System;
using static SELMELIN.POCOs.Enums;

namespace SELMELIN.Data
{
    public partial class QuestionnaireManager
    {
        #region Public Functions & Methods

        /// <summary>
        /// Returns the published QuestionnaireInfo, or null when answer creation fails or any
        /// exception is thrown. A questionnaire that is not yet published gets its first release;
        /// an already published one is republished as a new iteration.
        /// </summary>
        public QuestionnaireInfo PublishQuestionnaire(int questionnaire_id, string language, string page_code)
        {
            try
            {
                // Decided before the header is saved but acted on only after
                // CreateQuestionnaireAnswers succeeds, so a recurrence job is created only for a
                // successful publish.
                bool scheduleTask = false;
                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // If the lookup yields null, the Header dereference below throws and the catch
                    // returns null.
                    QuestionnaireInfo qInfo = GetQuestionnaireInfo(questionnaire_id, language);

                    // A first publish sets the status and stamps release_date. A republish keeps
                    // release_date and increments questionnaire_iterations, for example from 2 to
                    // 3, and that new number is what CreateQuestionnaireAnswers receives below.
                    if (qInfo.Header.status != (int) QuestionnaireStatusDescr.Published)
                    {
                        qInfo.Header.status = (int)QuestionnaireStatusDescr.Published;
                        qInfo.Header.release_date = DateTime.Now;
                    }
                    else
                    {
                        qInfo.Header.questionnaire_iterations++;
                    }

                    // Only scheduled, non-on-demand questionnaires get a recurrence job. This
                    // lookup checks for an existing job_type 0 cron job targeting this
                    // questionnaire, so publishing repeatedly does not add a second job.
                    if (qInfo.Header.scheduled_republish && !qInfo.Header.available_on_demand)
                    {
                        // Paging values that ask for the first page of up to 10 rows. The two
                        // filters below must both match: job_type equals 0 and target_id equals
                        // the questionnaire id.
                        var querySortExtender = new PagingExtender() { totalPages = 1, totalRows = 1, pageIndex = 0, pageSize = 10 };

                        querySortExtender.filter = new List<FilterNode>()
                        {
                            new FilterNode("", "", "", "")
                            {
                                key = "job_type"
                                ,mark = "equals"
                                ,value = "0"
                            }
                            ,new FilterNode("", "", "", "")
                            {
                                key = "target_id"
                                ,mark = "equals"
                                ,value = questionnaire_id.ToString()
                            }
                        };
                        querySortExtender.sort = new List<SortNode>();
                        querySortExtender.quickFilter = new List<FilterNode>();

                        // Translates the filters into a query for the PostgreSQL dialect.
                        var querySortExtenderResult = querySortExtender.GetExtender<CompanyCronJob>(dbType.PgSQL);
                        
                        // A null result means no recurrence job exists yet for this questionnaire,
                        // so one is scheduled later.
                        if (null == (CompanyCronJob)db.Select<CompanyCronJob>(querySortExtenderResult, true))
                        {
                            scheduleTask = true;
                        }
                    }
                    
                    // Persists the status, release date or iteration change before answers are
                    // created, and the returned object replaces the in-memory header.
                    qInfo.Header = db.UpSert<POCOs.Questionnaire>(qInfo.Header);

                    // On-demand questionnaires skip answer creation and scheduling, and return
                    // with only the header upserted.
                    if (qInfo != null && !qInfo.Header.available_on_demand)
                    {
                        // When answer creation fails, the questionnaire is saved with Draft status
                        // and null is returned, so the caller sees the publish as failed.
                        if (!CreateQuestionnaireAnswers(qInfo, qInfo.last_user, qInfo.Header.company_id, qInfo.Header.questionnaire_iterations))
                        {
                            SaveQuestionnaire(qInfo, (int)QuestionnaireStatusDescr.Draft, qInfo.Header.company_id, qInfo.last_user, language, page_code);
                            return null;
                        }
                        else
                        {
                            // Success path: saves with the status already on the header, which is
                            // Published after the block above.
                            SaveQuestionnaire(qInfo, qInfo.Header.status, qInfo.Header.company_id, qInfo.last_user, language, page_code);

                            if (scheduleTask)
                            {
                                // The new job uses job_type 0 and target_id equal to the
                                // questionnaire id, the same values the lookup above filters on,
                                // so the next publish finds it and does not schedule again.
                                CompanyCronJob cronJob = db.Insert<CompanyCronJob>(new CompanyCronJob()
                                {
                                    create_date = System.DateTime.Now
                                    ,create_user = qInfo.last_user
                                    ,job_type = 0
                                    ,description = $"Questionnaire Recurrence.QuestionnaireID: {qInfo.Header.questionnaire_id}"
                                    ,comments = "Daemon"
                                    ,last_update = System.DateTime.Now
                                    ,last_user = 0
                                    ,target_id = qInfo.Header.questionnaire_id
                                });
                                if(null != cronJob)
                                {                
                                    // Ties the serialized recurrence detail to the new cron job's
                                    // id.
                                    QuartzJobDetail quartzJobDetail = new QuartzJobDetail()
                                    {
                                        job_id = cronJob.job_id
                                        ,job_type = 0
                                    };
                                    // The RecurrenceJobDetail carries the questionnaire id and
                                    // last_recurrence_at, or null when none is set. Its
                                    // BinaryFormatter bytes become job_details and are stored as
                                    // bytea.
                                    BinaryFormatter bf = new BinaryFormatter();
                                    using (MemoryStream ms = new MemoryStream())
                                    {
                                        if(qInfo.Header.last_recurrence_at != null)
                                        {
                                          bf.Serialize(ms, new RecurrenceJobDetail(qInfo.Header.questionnaire_id, qInfo.Header.last_recurrence_at));  
                                        }
                                        else
                                        {
                                            bf.Serialize(ms, new RecurrenceJobDetail(qInfo.Header.questionnaire_id, null));
                                        }
                                        
                                        quartzJobDetail.job_details = ms.ToArray();
                                    }
    
                                    // Uses its own Npgsql connection from the "PgSqlServices"
                                    // connection string rather than db, so this row is written
                                    // independently of the SQLExecute connection.
                                    using(NpgsqlConnection c = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString()))
                                    {
                                        c.Open();
                                        // Parameterized insert typed as Integer, Integer and Bytea
                                        // to match the detail's fields.
                                        using(var cmd = new NpgsqlCommand("INSERT INTO company_cron_job_detail (job_id,job_type,job_details) VALUES (@jobID,@jobType,@jobDetails);", c))
                                        {
                                            cmd.Parameters.Add("@jobID",NpgsqlTypes.NpgsqlDbType.Integer).Value = quartzJobDetail.job_id;
                                            cmd.Parameters.Add("@jobType",NpgsqlTypes.NpgsqlDbType.Integer).Value = quartzJobDetail.job_type;
                                            cmd.Parameters.Add("@jobDetails",NpgsqlTypes.NpgsqlDbType.Bytea).Value = quartzJobDetail.job_details;
                                            cmd.ExecuteNonQuery();
                                        }
    
                                        c.Close();
                                    }
                                    
                                    if(null != quartzJobDetail)
                                    {
                                        // Records a "createJob" operation for the new job, passing
                                        // schedule_attached, the header's last_user and company
                                        // id, and a description of the initial recurrence.
                                        db.Insert<QuartzTaskOperation>(new POCOs.QuartzTaskOperation("createJob", cronJob.job_id, qInfo.Header.schedule_attached, qInfo.Header.last_user, string.Empty, qInfo.Header.company_id, "Initial Quest Recurrence"));    
                                    }
                                }
                            }

                        }
                    }

                    // Returned after the answer and scheduling steps, or directly after the upsert
                    // for on-demand questionnaires.
                    return qInfo;
                }
            }
            catch (Exception ex)
            {
                // Any writes made before the exception stay in place; the caller only receives
                // null.
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:PublishQuestionnaire", "");
                return null;
            }
        }

        /// <summary>
        /// Marks the questionnaire Closed with a finish timestamp and reason, and returns the
        /// upserted header or null on an exception. Its answers are closed as well only when
        /// closeAnswers is true.
        /// </summary>
        public POCOs.Questionnaire StopQuestionnaire(int questionnaire_id, string language, string page_code, string reason, bool closeAnswers = false)
        {
            try
            {
                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Loads just the header rather than the full QuestionnaireInfo, because only
                    // header fields change here.
                    POCOs.Questionnaire qInfo = GetQuestionnaireHeader(questionnaire_id, language);

                    qInfo.status = (int)QuestionnaireStatusDescr.Closed;
                    qInfo.date_finished = DateTime.Now;
                    qInfo.reason_finished = reason;

                    // The header is saved before any answers are closed, so it stays Closed even
                    // if closing an answer fails later.
                    qInfo = db.UpSert<POCOs.Questionnaire>(qInfo);

                    if (closeAnswers)
                    {
                        bool r = true;
                        List<QuestionnaireAnswer> answers = GetQuestionnaireAnswersByQuestionnaireID(qInfo.questionnaire_id);
                        // A null or empty answer list skips the loop.
                        if (answers != null && answers.Count > 0)
                        {
                            foreach (POCOs.QuestionnaireAnswer answer in answers)
                            {
                                // `&=` on bool always evaluates its right side, so every answer
                                // gets a close attempt even after one returns false.
                                r &= CloseQuestionnaireAnswer(answer.questionnaire_answer_id);
                            }
                        }
                    }

                    return qInfo;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:PublishQuestionnaire", "");
                return null;
            }
        }

        /// <summary>
        /// Returns 1 once the header, questions and sections are deleted, or 0 if an exception is
        /// logged. Deletions made before the exception are not undone.
        /// </summary>
        public int DeleteQuestionnaire(POCOs.Questionnaire obj)
        {
            try
            {
                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    // The id is captured before the header row is deleted, so the child questions
                    // and sections can still be looked up by it afterwards.
                    int questionnaireID = obj.questionnaire_id;

                    //Delete the Questionnaire Header
                    db.Delete<POCOs.Questionnaire>(obj);

                    // Delete Questionnaire Questions
                    List<QuestionnaireQuestion> questions = this.GetQuestionnaireQuestions(questionnaireID, true);
                    // Each question goes through DeleteQuestionnaireQuestion instead of a plain
                    // db.Delete. A null question list would throw here after the header is already
                    // gone, and the method would return 0.
                    foreach (QuestionnaireQuestion question in questions)
                    {
                        this.DeleteQuestionnaireQuestion(question);
                    }

                    // Delete Questionnaire Sections
                    List<QuestionnaireSection> sections = this.GetQuestionnaireSections(questionnaireID);
                    // Sections are removed last, directly through db.Delete.
                    foreach (QuestionnaireSection section in sections)
                    {
                        db.Delete<QuestionnaireSection>(section);
                    }

                }
                return 1;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:DeleteQuestionnaire", "");
                return 0;
            }
        }

        /// <summary>
        /// Returns the header with a status description localized to the requested language, or
        /// null when no row matches or an exception is logged.
        /// </summary>
        public POCOs.Questionnaire GetQuestionnaireHeader(int questionnaire_id, string language)
        {
            try
            {
                // Doubles single quotes so the language value fits inside the quoted SQL literal
                // below; a null language stays null.
                string safeLanguage = language?.Replace("'", "''");
                // status_descr uses the requested language's status name unless it is missing or
                // blank, and falls back to the English name. Because the English translation is an
                // inner join, a status without an 'en' row yields no header at all.
                var query = $@"SELECT q.questionnaire_id, q.company_id, q.title, q.description, q.comments, q.start_date,
                                                          q.end_date, q.release_date, q.revision_date, q.completion_days_limit, q.points, q.points_calculated_to_scorecard,
                                                          q.reminder_days, q.reminder_recurrences, q.estimated_completion_seconds,
                                                          q.render_type, q.require_qr_code, q.version, q.create_user, q.create_date, q.create_time,
                                                          q.last_user, q.last_update, q.last_time, q.status, q.can_pause, q.categories, q.target, q.target_stores,
                                                          q.date_finished,q.reason_finished,q.user_finished,q.questionnaire_iterations,q.scheduled_republish, q.schedule_attached,
                                                          q.last_recurrence_at,q.confirm,q.evaluate,q.available_on_demand,q.related_entities,q.total_questions,q.expose_via_url,
                                                          q.allow_revision, q.relations_question_title,q.campaign_id,q.has_used_in_campaign,q.used_for,q.custom_thanks_message,q.questionnaire_type,
                                                          case when COALESCE(trim(translation_lang.status_name), '') = ''
                                                          then translation_eng.status_name else translation_lang.status_name end as status_descr
                                                   FROM questionnaire as q
                                                   inner join sys_questionnaire_status as status on status.status_id = q.status
                                                   left join sys_questionnaire_status_translation as translation_lang
                                                   on status.status_id = translation_lang.status_id and translation_lang.language = '{safeLanguage}'
                                                   inner join sys_questionnaire_status_translation as translation_eng
                                                   on status.status_id = translation_eng.status_id and translation_eng.language = 'en'
                                                   where q.questionnaire_id = {questionnaire_id}";

                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // FirstOrDefault returns null when the query finds no row.
                    return db.Query<POCOs.Questionnaire>(query).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnaireHeader", questionnaire_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Copies the questionnaire's end_date onto every questionnaire_answer row that belongs to
        /// it. Failures are only logged, so callers cannot tell whether the update happened.
        /// </summary>
        public void UpdateQuestionnaireAnswerEndDate(int questionnaire_id)
        {
            try
            {

                string query = $@"UPDATE questionnaire_answer qa
                                                    SET end_date = q.end_date
                                                    FROM questionnaire q
                                                    where q.questionnaire_id = qa.questionnaire_id
                                                    AND q.questionnaire_id = {questionnaire_id}";

                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Runs the UPDATE through Query; the returned rows are not used.
                    db.Query<POCOs.Questionnaire>(query);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:UpdateQuestionnaireAnswerEndDate", questionnaire_id.ToString());
            }
        }

        /// <summary>
        /// Returns every answer attachment whose questionnaire_id matches, or null when an
        /// exception is logged.
        /// </summary>
        public List<QuestionnaireQuestionAnswerAttachment> GetQuestionnaireAnswerImages(int questionnaire_id)
        {
            try
            {
                dynamic questionnaires = new ExpandoObject();
                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The Where text quotes the column name and interpolates the id directly.
                    questionnaires = db.Select<QuestionnaireQuestionAnswerAttachment>(new QueryExtender()
                    {
                        Where = $@" ""questionnaire_id"" = {questionnaire_id}",
                    }, false);
                }
                // `as` yields null, not an exception, if Select returns anything other than a List
                // of attachments.
                return questionnaires as List<QuestionnaireQuestionAnswerAttachment>;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnaireAnswerImages", questionnaire_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns one answer's attachments together with the question description, questionnaire
        /// title and store description, ordered by question id.
        /// </summary>
        public List<QuestionnaireQuestionAnswerAttachment> GetQuestionnaireImagesForAnAnswer(int questionnaire_answer_id)
        {
            try
            {
                // Every join is inner, so an attachment is left out when its question answer,
                // question, questionnaire or store row is missing.
                string query = $@"
						select qqaa.questionnaire_question_answer_attachment_id, 
							qqa.questionnaire_answer_id,
							qqa.questionnaire_question_answer_id,
							qq.questionnaire_question_id,
							qqa.questionnaire_id,
							qq.description questionnaire_question_description,
							qqaa.file_type,
							qqaa.file_name,
							qqaa.file_size,
							qqaa.file_data,
							qqaa.thumb_data,
							qqaa.data_image,
							q.title questionnaire_title,
							cs.description store_description,
							qqa.create_user,
							qqa.create_date,
							qqa.last_user,
							qqa.last_update,
							qqa.company_id
						from questionnaire_question_answer_attachment qqaa
						join questionnaire_question_answer qqa on qqa.questionnaire_question_answer_id = qqaa.questionnaire_question_answer_id 
						join questionnaire_question qq on qq.questionnaire_question_id = qqaa.questionnaire_question_id 
						join questionnaire q on qq.questionnaire_id = q.questionnaire_id 
						join company_stores cs ON cs.store_id = qqa.store_id 
						WHERE qqa.questionnaire_answer_id = {questionnaire_answer_id}
						order by qqaa.questionnaire_question_id;";

                dynamic attachements = new ExpandoObject();
                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    attachements = db.Query<QuestionnaireQuestionAnswerAttachment>(query);
                }
                // As above, a result that is not a List of attachments comes back as null.
                return attachements as List<QuestionnaireQuestionAnswerAttachment>;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnaireImagesForAnAnswer", questionnaire_answer_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the attachments of one question answer within one company, or null when an
        /// exception is logged.
        /// </summary>
        public List<QuestionnaireQuestionAnswerAttachment> GetQuestionnaireAttachmentsForAQuestionAnswer(int questionnaire_question_answer_id, int companyID)
        {
            try
            {
                dynamic attachements = new ExpandoObject();
                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Each join also matches company_id, and the WHERE clause filters the
                    // attachment's company, so rows that belong to other companies cannot join in.
                    // SELECT * is extended with the aliased question description and questionnaire
                    // title.
                    string query = $@"
                        SELECT *
	                        ,questionnaire_question.description questionnaire_question_description
	                        ,questionnaire.title questionnaire_title
                        FROM questionnaire_question_answer_attachment
                        JOIN questionnaire_question_answer
                            ON questionnaire_question_answer.questionnaire_question_answer_id = questionnaire_question_answer_attachment.questionnaire_question_answer_id
                            AND questionnaire_question_answer.company_id = questionnaire_question_answer_attachment.company_id
                        JOIN questionnaire_question
                            ON questionnaire_question.questionnaire_question_id = questionnaire_question_answer_attachment.questionnaire_question_id
                            AND questionnaire_question.company_id = questionnaire_question_answer_attachment.company_id
                        JOIN questionnaire
                            ON questionnaire_question.questionnaire_id = questionnaire.questionnaire_id
                            AND questionnaire_question.company_id = questionnaire.company_id
                        WHERE questionnaire_question_answer_attachment.questionnaire_question_answer_id = {questionnaire_question_answer_id}
                            AND questionnaire_question_answer_attachment.company_id = {companyID}
                        ORDER BY questionnaire_question_answer_attachment.questionnaire_question_id
                    ";

                    attachements = db.Query<QuestionnaireQuestionAnswerAttachment>(query);
                }
                return attachements as List<QuestionnaireQuestionAnswerAttachment>;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnaireImagesForAQuestionAnswer", questionnaire_question_answer_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns one page of a person's answer overviews for one store, finished or unfinished
        /// according to CompletionStatus. It returns an empty list rather than null when an
        /// exception is logged.
        /// </summary>
        public List<QuestionnaireOverview> GetQuestionnaireOverview(int person_id, int company_id, int store_id, bool CompletionStatus, int AmountofQuestionnaires, int Offset)
        {
            try
            {
                // answered_question counts this person's answered question rows per answer at this
                // store. max_revision_numbers holds the highest revision_number for each
                // revision_for group. complete_percent uses integer division, so 7 confirmed of 9
                // total gives 700 / 9 = 77, and a total of 0 gives 0. CompletionStatus
                // interpolates as True or False, which PostgreSQL reads as boolean literals. A
                // finished answer is kept only if no finished answer names it in revision_for and
                // it has the highest finished revision in its group. An unfinished answer is kept
                // only if it has the highest revision in its group. Rows are ordered by quest_id
                // descending, and OFFSET and LIMIT select the page.
                string query = $@"
					WITH answered_question AS (
					    SELECT questionnaire_answer_id, count(questionnaire_answer_id) as answered_questions
					    FROM questionnaire_question_answer WHERE store_id = {store_id} AND person_id = {person_id} AND answered=true GROUP BY questionnaire_answer_id
					),
					max_revision_numbers AS (
					    SELECT revision_for , MAX(revision_number) as max_rev_num FROM questionnaire_answer GROUP BY revision_for
					)
					SELECT qa.questionnaire_answer_id as quest_id,
						qu.title as questionnaire_title,
						qu.status,
						qa.points as points,
						qu.points as total_points,
						qa.finished,
						cs.description as store_description,
						qa.start_date,
						qa.end_date,
						qa.total_questions,
						qa.confirmed_questions,
						qa.revision_number,
						qu.reminder_days,
						qa.allow_revision,
						COALESCE(answered_question.answered_questions,0) as answered_questions,
						qa.date_finished,qa.questionnaire_iteration iteration, qa.created_by_recurrence,qa.created_on_demand,
						CASE WHEN qa.total_questions > 0 THEN qa.confirmed_questions * 100 / qa.total_questions ELSE 0 END AS complete_percent
						FROM company_stores cs
                        INNER JOIN questionnaire_answer qa ON (cs.store_id=qa.store_id and person_id = {person_id} and qa.store_id={store_id} AND qa.finished = {CompletionStatus})
                        INNER JOIN questionnaire qu ON (qu.questionnaire_id = qa.questionnaire_id and person_id = {person_id})
						LEFT JOIN answered_question ON answered_question.questionnaire_answer_id = qa.questionnaire_answer_id
                        WHERE (qu.status in (30,40) and qu.company_id = {company_id} AND qu.questionnaire_id NOT IN (303,456,426,463,700) )
                        AND
							CASE
								WHEN qa.finished = true THEN (  (qa.questionnaire_answer_id NOT IN (select distinct revision_for from questionnaire_answer where finished = true)) AND (qa.revision_number = (SELECT MAX(revision_number) FROM questionnaire_answer WHERE finished = true AND revision_for = qa.revision_for)))
								WHEN qa.finished = false THEN qa.revision_number = ( SELECT max_rev_num FROM max_revision_numbers WHERE revision_for = qa.revision_for )
							END
                        ORDER BY 1 DESC
                        OFFSET {Offset}
                        LIMIT {AmountofQuestionnaires};";

                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // ToList materializes the rows before the connection is disposed.
                    return db.Query<QuestionnaireOverview>(query).ToList();
                }
            }
            catch (Exception ex)
            {
                // The log records the person id, completion status and page size for the failed
                // request.
                ErrorHandler.ErrorLog(ex.Message,
                    "Data:QuestionnaireManager:QuestionnaireOverviewPagination, Person Id: ",
                    person_id + " Pagination Request: Completion Status: " + CompletionStatus +
                    " Amount of Questionnaires: " + AmountofQuestionnaires);
                return new List<QuestionnaireOverview>();
            }
        }
        #endregion
    }
}
