/*
 * Reads and writes questionnaire choices, sub-questions and questionnaire headers, and closes
 * questionnaires and their answers. Most reads build a one-page PagingExtender with an "equals"
 * filter, turn it into a query object with GetExtender<T>, and hand it to SQLExecute.Select; the
 * rest send SQL text through Query or NonQuery. Each method opens its own SQLExecute from the
 * connection helper inside a using block. Failures inside the try blocks are logged through
 * ErrorHandler.ErrorLog with a method tag, and the method returns null, or nothing. Saving a
 * choice calls SaveQuestionnaireQuestion for each of its sub-questions. Closing calls back into
 * the answer and header lookups, and into QuartzManager to find a recurrence job.
 */
using Newtonsoft.Json.Linq;
using SELMELIN.Data.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

using System.Dynamic;
using System.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;
using Binarytree.Data;
using Newtonsoft.Json;
using static System.Configuration.ConfigurationSettings;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Company;

using SELMELIN.POCOs;
using System.Linq.Dynamic;
using SELMELIN.Data.Management;

namespace SELMELIN.Data
{
    public partial class QuestionnaireManager
    {
        /// <summary>
        /// Requests page 0 with a page size of 300 of the relation choices whose questionnaire_id
        /// equals the argument.
        /// </summary>
        public List<QuestionnaireRelationChoice> GetQuestionnaireRelationChoicesByQuestionnaireID(int questionnaire_id)
        {
            try
            {
                PagingExtender PEQUESTIONCHOICE = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 300,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode(){
                            // The key is the column name. The id's string form is compared with
                            // "equals".
                            key = "questionnaire_id",
                            mark = "equals",
                            value = questionnaire_id.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                // The connection is disposed when the using block is left, including by the return
                // inside it.
                using (SQLExecute SQ = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    return SQ.Select<QuestionnaireRelationChoice>(PEQUESTIONCHOICE.GetExtender<QuestionnaireRelationChoice>());
                }
            }
            catch (Exception ex)
            {
                // Logs the message together with the questionnaire id. The null return lets
                // callers tell a failed read from an empty list.
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnaireRelationChoicesByQuestionnaireID", questionnaire_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Same query shape as the method above, filtered on questionnaire_relationship_id with a
        /// page size of 10 instead of 300.
        /// </summary>
        public List<QuestionnaireRelationChoice> GetQuestionnaireRelationChoices(int questionnaire_relationship_id)
        {
            try
            {
                PagingExtender PEQUESTIONCHOICE = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode(){
                            key = "questionnaire_relationship_id",
                            mark = "equals",
                            value = questionnaire_relationship_id.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                List<QuestionnaireRelationChoice> ret = null;
                using (SQLExecute SQ = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    ret = SQ.Select<QuestionnaireRelationChoice>(PEQUESTIONCHOICE.GetExtender<QuestionnaireRelationChoice>());
                }
                return ret;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnaireRelationChoices", questionnaire_relationship_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Upserts the choice with the person and company ids, then saves its sub-questions linked
        /// to it, then deletes the questions listed in DetailIdsToDelete. The value returned is the
        /// upsert result, not the input object.
        /// </summary>
        public QuestionnaireQuestionChoice SaveQuestionnaireQuestionChoice(QuestionnaireQuestionChoice questionnaireQuestionChoice, int company_id, int person_id)
        {
            try
            {
                using (SQLExecute SQ = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    QuestionnaireQuestionChoice r_questionnaireQuestionChoice = SQ.UpSert<QuestionnaireQuestionChoice>(person_id, company_id, questionnaireQuestionChoice);
                    if (r_questionnaireQuestionChoice == null)
                    {
                        return null;
                    }
                    // A new choice gets its id only from the upsert. It is copied back onto the
                    // input so the sub-question links below point at the stored row.
                    questionnaireQuestionChoice.questionnaire_question_choice_id = r_questionnaireQuestionChoice.questionnaire_question_choice_id;

                    if (questionnaireQuestionChoice.SubQuestions != null)
                    {
                        foreach (QuestionnaireQuestion i_subQuestion in questionnaireQuestionChoice.SubQuestions)
                        {
                            // Each sub-question is tied to the parent question, the parent choice
                            // and the questionnaire before it is saved, whatever ids it carried
                            // before.
                            i_subQuestion.parent_question_id = questionnaireQuestionChoice.questionnaire_question_id;
                            i_subQuestion.parent_question_choice_id = questionnaireQuestionChoice.questionnaire_question_choice_id;
                            i_subQuestion.questionnaire_id = questionnaireQuestionChoice.questionnaire_id;

                            // A failed sub-question save returns null at once. Earlier upserts
                            // stay stored, and the remaining sub-questions and the deletions are
                            // not processed.
                            if (SaveQuestionnaireQuestion(i_subQuestion, company_id, person_id) == null)
                            {
                                return null;
                            }
                        }
                    }
                    if (questionnaireQuestionChoice.DetailIdsToDelete != null)
                    {

                        foreach (int i_dtl in questionnaireQuestionChoice.DetailIdsToDelete)
                        {
                            // Each id is loaded first, and ids that load as null are skipped. The
                            // row that was found is deleted over this method's connection.
                            var dtlToDelete = GetQuestionnaireQuestion(i_dtl);
                            if (dtlToDelete != null)
                                SQ.Delete<QuestionnaireQuestion>(dtlToDelete);
                        }
                    }

                    return r_questionnaireQuestionChoice;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:SaveQuestionnaireQuestionChoice", "");
                return null;
            }
        }
        /// <summary>
        /// An id of 0 marks a new row, so only then are the create date and create user stamped.
        /// The company, last user and last update are set on every save. This method calls the
        /// UpSert overload that takes only the entity.
        /// </summary>
        public QuestionnaireRelationChoice SaveQuestionnaireRelationChoice(QuestionnaireRelationChoice questionnaireRelationChoice, int company_id, int person_id)
        {
            try
            {
                if (questionnaireRelationChoice.questionnaire_relationship_choice_id == 0)
                {
                    questionnaireRelationChoice.create_date = DateTime.Now;
                    questionnaireRelationChoice.create_user = person_id;
                }
                questionnaireRelationChoice.company_id = company_id;
                questionnaireRelationChoice.last_user = person_id;
                questionnaireRelationChoice.last_update = DateTime.Now;

                using (SQLExecute SQ = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    return SQ.UpSert<QuestionnaireRelationChoice>(questionnaireRelationChoice);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:SaveQuestionnaireRelationChoice", "");
                return null;
            }
        }
        /// <summary>
        /// Loads the questions whose parent_question_choice_id matches, with a page size of 10. It
        /// fills each question's Choices through GetQuestionnaireQuestionChoices and returns the
        /// questions sorted by order_no.
        /// </summary>
        public List<QuestionnaireQuestion> GetQuestionnaireSubQuestions(int questionnaire_question_choice_id)
        {
            try
            {
                PagingExtender PEQUESTIONCHOICE = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode(){
                            key = "parent_question_choice_id",
                            mark = "equals",
                            value = questionnaire_question_choice_id.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                // The Select result is kept in a dynamic variable and cast with as below. If the
                // cast yields null, the loop throws, and the catch turns that into a null return.
                dynamic r_choices = new ExpandoObject();
                using (SQLExecute SQ = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    r_choices = SQ.Select<QuestionnaireQuestion>(PEQUESTIONCHOICE.GetExtender<QuestionnaireQuestion>());
                }
                List<QuestionnaireQuestion>  r_question = r_choices as List<QuestionnaireQuestion>;
                foreach (QuestionnaireQuestion i_q in r_question)
                {
                    i_q.Choices = GetQuestionnaireQuestionChoices(i_q.questionnaire_question_id);
                }
                // OrderBy is stable, so questions with equal order_no keep their fetched order.
                // For example, fetched order_no values 2, 1, 2 come back as 1, 2, 2, with the two
                // 2s in their original order.
                return r_question.OrderBy(q => q.order_no).ToList<QuestionnaireQuestion>();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnaireSubQuestions", questionnaire_question_choice_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Always filters on status. A company_id filter node is added only for positive ids. For
        /// example, GetQuestionnaires(s) filters on status alone, and GetQuestionnaires(s, 7) adds
        /// company_id equals "7".
        /// </summary>
        public List<Questionnaire> GetQuestionnaires(int status, int company_id = -1)
        {
            try
            {
                PagingExtender PEQUESTIONNAIRES = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode(){
                            key = "status",
                            mark = "equals",
                            value = status.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                if(company_id > 0)
                {
                    PEQUESTIONNAIRES.filter.Add(new FilterNode() {
                        key = "company_id",
                        mark = "equals",
                        value = company_id.ToString()
                    });
                }
                dynamic r = new ExpandoObject();
                using (SQLExecute SQ = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    r = SQ.Select<Questionnaire>(PEQUESTIONNAIRES.GetExtender<Questionnaire>());
                }
                return (r as List<Questionnaire>);
            }
            catch (Exception ex)
            {
                // The log carries company_id, not status.
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnaires", company_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Forced close. It sets the closed status, the finish date, user and reason, turns off
        /// scheduled republishing, and sets schedule_attached to -1 before the upsert. The
        /// follow-up work runs only when the upsert returns a row; otherwise that null is returned.
        /// </summary>
        public Questionnaire CloseQuestionnaire(Questionnaire questionnaire, int person_id, int company_id)
        {
            try
            {
                using (SQLExecute SQ = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    questionnaire.status = (int)Enums.QuestionnaireStatusDescr.Closed;
                    questionnaire.date_finished = DateTime.Now;
                    questionnaire.reason_finished = "Forced Close";
                    questionnaire.user_finished = person_id;
                    questionnaire.scheduled_republish = false;
                    questionnaire.schedule_attached = -1;

                    Questionnaire r_questionnaire = SQ.UpSert<Questionnaire>(person_id, company_id, questionnaire);

                    if (r_questionnaire != null)
                    {
                        var r_answers = GetQuestionnaireAnswersByQuestionnaireID(r_questionnaire.questionnaire_id);
                        bool closingAnswers = true;

                        foreach (var ans in r_answers)
                        {
                            // With &=, the call on the right is evaluated on every pass, so each
                            // answer is closed even after an earlier close returns false.
                            closingAnswers &= CloseQuestionnaireAnswer(ans.questionnaire_answer_id);
                        }

                        var qManager = new QuartzManager();
                        // Reloads the header in the login user's language, so the caller receives
                        // the stored state rather than the object that was passed in.
                        r_questionnaire = GetQuestionnaireHeader(r_questionnaire.questionnaire_id, CurrentProfile.LoginUser.language);
                        var recurrenceData = qManager.GetQuestRecurrenceByTargetID(r_questionnaire.questionnaire_id);

                        // When the questionnaire has a recurrence, a "deleteJob"
                        // QuartzTaskOperation row is inserted for its job_id, with the
                        // forced-closure reason text.
                        if (recurrenceData != null)
                        {
                            SQ.Insert<QuartzTaskOperation>(
                                new POCOs.QuartzTaskOperation("deleteJob",
                                recurrenceData.job_id, 0, person_id, string.Empty,
                                company_id, "Force Questionnaire Closure.")
                                );
                        }
                    }

                    return r_questionnaire;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:CloseQuestionnaire", "");
                return null;
            }
        }
        /// <summary>
        /// Closes from an answer's side. Without force_close, it closes only when no answer of the
        /// same questionnaire is unfinished. Unlike the other overload, it leaves the republish
        /// settings and scheduled jobs untouched.
        /// </summary>
        public Questionnaire CloseQuestionnaire(QuestionnaireAnswerInfo answer, int person_id, int company_id, bool force_close = false)
        {
            try
            {
                using (SQLExecute SQ = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    var close_questionnaire = force_close;
                    if (!force_close)
                    {
                        // For example, three answers with two finished give a count of 1, so the
                        // questionnaire stays open and the header loaded below is returned
                        // unchanged.
                        close_questionnaire = GetQuestionnaireAnswersByQuestionnaireID(answer.QuestionnaireAnswer.questionnaire_id).Where(a => !a.finished).Count() == 0;
                    }
                    // The header used for the update is loaded with "en". Only a successfully
                    // updated header is reloaded in the login user's language.
                    var questionnaire = GetQuestionnaireHeader(answer.QuestionnaireAnswer.questionnaire_id, "en");
                    if (close_questionnaire)
                    {
                        questionnaire.status = (int)Enums.QuestionnaireStatusDescr.Closed;
                        questionnaire.date_finished = DateTime.Now;
                        // This reason is written even when the close is forced by force_close.
                        questionnaire.reason_finished = "All Answers Completed";
                        questionnaire.user_finished = person_id;

                        var r_q = SQ.UpSert<Questionnaire>(person_id, company_id, questionnaire);

                        if (r_q != null)
                        {
                            r_q = GetQuestionnaireHeader(r_q.questionnaire_id, CurrentProfile.LoginUser.language);
                        }

                        return r_q;
                    }
                    else
                    {
                        return questionnaire;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:CloseQuestionnaire", "");
                return null;
            }
        }
        /// <summary>
        /// Searches the questionnaires whose status equals "40" and whose expose_via_url is "true".
        /// It returns the first one that targets the store and lists relatedEntityType among its
        /// comma-separated related_entities, or null if none does.
        /// </summary>
        public Questionnaire GetQuestionnaireForRelatedEntity(int storeID,
            int companyID, int relatedEntityType)
        {
            try
            {
                var cMngr = new CompanyManager(db);
                List<int> stores = new List<int>();

                var ext = new PagingExtender();

                ext.filter.Add(new FilterNode()
                {
                    key = "status",
                    mark = "equals",
                    value = "40"
                });

                ext.filter.Add(new FilterNode()
                {
                    key = "expose_via_url",
                    mark = "equals",
                    value = "true"
                });

                List<Questionnaire> questionnaires;

                using (SQLExecute sql = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    questionnaires = sql.Select<Questionnaire>(ext.GetExtender<Questionnaire>());
                }

                // First pass: direct store entries only. For example, target_stores "s_5,d_2" with
                // related_entities "1,3" matches storeID 5 and type 3. A direct match in any
                // questionnaire wins over group matches.
                foreach (var q in questionnaires)
                {
                    // The split does not trim, so an entry written as " s_5" does not match.
                    if (q.target_stores.Split(',').Any(x => x == ("s_" + storeID.ToString())))
                    {
                        if (q.related_entities.Split(',').Any(t => t == relatedEntityType.ToString()))
                        {
                            return q;
                        }
                    }
                }

                // Second pass: entries starting with 'd' are expanded into their stores through
                // GetStoresByGroup. For example, "d_2" parses group 2, and storeID 9 matches if
                // group 2 contains store 9.
                foreach (var q in questionnaires)
                {
                    // Cleared per questionnaire, so one questionnaire's groups are not counted for
                    // the next.
                    stores.Clear();
                    // Empty entries, such as the one after a trailing comma, are filtered out
                    // before x[0] is read. A non-numeric part after '_' makes int.Parse throw,
                    // which ends in the logged null return.
                    foreach (var t in q.target_stores.Split(',').Where(x => x != "" && x[0] == 'd'))
                    {
                        stores.AddRange(cMngr.GetStoresByGroup(companyID, int.Parse(t.Split('_')[1])));
                    }
                    if (stores.Any(x => x == storeID))
                    {
                        if (q.related_entities.Split(',').Any(t => t == relatedEntityType.ToString()))
                        {
                            return q;
                        }
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnaireForRelatedObject", "");
                return null;
            }
        }
        /// <summary>
        /// Takes the first answer row of the questionnaire, with no ordering applied. It marks that
        /// row unfinished and clears answered and confirmed on all of its question answers. Other
        /// answer rows of the same questionnaire are left as they are.
        /// </summary>
        public void SetQuestionnaireNotFinished(int questionnaire_id)
        {
            try
            {
                var answerObj = new QuestionnaireAnswer();
                using (SQLExecute SQ = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    answerObj = SQ.Query<QuestionnaireAnswer>(
                        $@"SELECT * FROM questionnaire_answer 
                            WHERE questionnaire_id = {questionnaire_id}").FirstOrDefault();

                    // With no answer row, nothing is changed. Errors are only logged, so the
                    // caller gets no signal either way.
                    if (answerObj != null)
                    {
                        answerObj.finished = false;
                        SQ.Update(answerObj);

                        SQ.NonQuery($@"UPDATE questionnaire_question_answer 
                                        SET answered = false, confirmed = false
                                        WHERE questionnaire_answer_id = 
                                        {answerObj.questionnaire_answer_id}");
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:SetQuestionnaireNotFinished", "");
            }
        }

        /// <summary>
        /// Returns the distinct questionnaires with used_for 2 whose ids appear as
        /// completion_object_id of the given tasks within the company.
        /// </summary>
        public List<Questionnaire> GetQuestionnairesByRelatedTasks(List<TaskActionTask> tasks, int company_id)
        {
            // Built before the try block, so an exception here reaches the caller instead of being
            // logged. An empty task list produces an empty IN list in the query text.
            string task_ids = string.Join(",", tasks.Select(t => t.task_id).ToList());
            try
            {
                dynamic res = new ExpandoObject();
                using (SQLExecute SQ = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The {2} interpolation writes the literal 2 into the query text.
                    res = SQ.Query<Questionnaire>(
                        $@"select distinct questionnaire.* from questionnaire where used_for ={2} and questionnaire_id in (SELECT completion_object_id FROM task_action_task WHERE task_id in ({task_ids}) AND company_id={company_id})"
                        ).ToList();
                }
                return (res as List<Questionnaire>);
            }
            catch (Exception ex)
            {
                // The log carries the joined task ids.
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnairesByRelatedTasks", task_ids);
                return null;
            }
        }
    }
}
