/*
 * Reads, deletes, saves and pre-fills questionnaire question answers and relation answers,
 * together with their value rows and attachment rows. Each method opens its own SQLExecute context
 * from ConnectionHelpers.GetConnectionInfo(). Each method catches exceptions inside its try block,
 * logs them through ErrorHandler.ErrorLog, and returns null, 0 or false instead of throwing. The
 * read methods filter on a single column through a PagingExtender. The save methods stamp audit
 * fields, upsert the parent row first, and then use its id to upsert the child value rows and
 * delete deselected ones.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;

namespace SELMELIN.Data
{
    public partial class QuestionnaireManager
    {
        #region [- Questionnaire Answer(Client) -]

        #region 01. GetQuestionnaireQuestionAnswerAttachments
        /// <summary>
        /// Get all questionnaire question answer attachments from the table.
        /// </summary>
        /// <param name="questionnaire_question_answer_id">Questionnaire question answer id to get attachments for.</param>
        /// <returns>List of QuestionnaireQuestionAnswerAttachment objects.</returns>
        public List<QuestionnaireQuestionAnswerAttachment> GetQuestionnaireQuestionAnswerAttachments(int questionnaire_question_answer_id)
        {
            // Any exception, including a failed connection or a failed cast, is logged with the id
            // and turned into a null return, so callers must check for null.
            try
            {
                // Builds one equality filter with empty sort and quickFilter lists rather than
                // null; for an id of 42 the filter reads questionnaire_question_answer_id equals
                // "42".
                var extender = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { new FilterNode() {
                                                                            key     =   "questionnaire_question_answer_id",
                                                                            mark    =   "equals",
                                                                            value   =   questionnaire_question_answer_id.ToString()
                                                                        } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                // The Select result goes into a dynamic variable and is cast back to the typed
                // list on return.
                dynamic obj = new ExpandoObject();

                // Without braces, the using covers only the next statement, so the context is
                // disposed before the return line runs.
                using (var DataContext = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    obj = DataContext.Select<QuestionnaireQuestionAnswerAttachment>(extender.GetExtender<QuestionnaireQuestionAnswerAttachment>(), false);

                // The as-cast yields null if the result is not that list type, and ToList on null
                // then throws; the catch block turns that into a null return. ToList hands back a
                // new list.
                return (obj as List<QuestionnaireQuestionAnswerAttachment>).ToList();
            }
            catch (Exception exc)
            {
                // The input id is passed as the log's context argument so a failure can be traced
                // to the requested answer.
                ErrorHandler.ErrorLog(exc.Message, "Data:QuestionnaireManager:GetQuestionnaireQuestionAnswerAttachments", questionnaire_question_answer_id.ToString());
                return null;
            }
        }
        #endregion

        #region 02. GetQuestionnaireQuestionAnswerInfo
        /// <summary>
        /// Get all QuestionnaireQuestionAnswer object with it's details for the given questionnaire answer id.
        /// </summary>
        /// <param name="questionnaire_answer_id">Questionnaire answer id to get data for.</param>
        /// <returns>A list of QuestionnaireQuestionAnswer object with it's details.</returns>
        public List<QuestionnaireQuestionAnswer> GetQuestionnaireQuestionAnswerInfo(int questionnaire_answer_id)
        {
            // Same logging and null-on-failure contract as the attachment lookup above.
            try
            {
                var extender = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { new FilterNode() {
                                                                            key     =   "questionnaire_answer_id",
                                                                            mark    =   "equals",
                                                                            value   =   questionnaire_answer_id.ToString()
                                                                        } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                // Both variables are declared outside the using so they can be read after the
                // context is disposed. attachmentsCounts holds answer ids, one entry per
                // attachment row, rather than counts.
                List<QuestionnaireQuestionAnswer> objList = null;
                List<int> attachmentsCounts = null;

                using (var DataContext = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    objList = DataContext.Select<QuestionnaireQuestionAnswer>(extender.GetExtender<QuestionnaireQuestionAnswer>(), false);

                    // The guard is needed because an empty list would give string.Join an empty
                    // result and produce an empty IN () list in the SQL below.
                    if (objList != null && objList.Count > 0)
                    {
                        // The ids are ints joined with commas; for answers 5 and 7 the clause
                        // reads in (5,7). An answer with two attachments appears twice in the
                        // result, for example [5,5].
                        string CheckAttachmentsSql = string.Format(@"select questionnaire_question_answer_id from questionnaire_question_answer_attachment x
                                                            where x.questionnaire_question_answer_id in ({0})",
                                                                     string.Join(",", objList.Select(x => x.questionnaire_question_answer_id)));

                        attachmentsCounts = DataContext.Query<int>(CheckAttachmentsSql);

                        // Loads the value rows of every fetched answer in one query, and matches
                        // them to their answers in memory below instead of running one query per
                        // answer.
                        var qqavList = DataContext.Query<QuestionnaireQuestionAnswerValue>(string.Format(@" select * from questionnaire_question_answer_value av where av.questionnaire_question_answer_id in ({0}) ",
                                                                                                                                            string.Join(",", objList.Select(x => x.questionnaire_question_answer_id))));
                        objList.ForEach(x =>
                        {
                            // Contains is true when at least one attachment row references the
                            // answer. With attachment ids [5,5], answer 5 gets true and answer 7
                            // gets false.
                            x.photo_uploaded = attachmentsCounts.Contains(x.questionnaire_question_answer_id);

                            // File answers get an empty Details list whatever value rows exist for
                            // them. Every other type gets only its own rows, filtered from
                            // qqavList by answer id.
                            if (x.answer_type_id == 10) //10: file
                                x.Details = new List<QuestionnaireQuestionAnswerValue>();
                            else
                                x.Details = qqavList.Where(q => q.questionnaire_question_answer_id == x.questionnaire_question_answer_id).ToList();
                        });
                    }
                }

                // The result is null or empty if Select returned that, and null on any exception.
                return objList;
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorLog(exc.Message, "Data:QuestionnaireManager:GetQuestionnaireQuestionAnswerInfo", questionnaire_answer_id.ToString());
                return null;
            }
        }
        #endregion

        #region 03. GetQuestionnaireRelationAnswerInfo
        /// <summary>
        /// Gets a List of QuestionnaireRelationAnswer.
        /// </summary>
        /// <param name="questionnaire_answer_id">QuestionnaireRelationAnswer parameter to filter Answer Id.</param>
        /// <returns>List of QuestionnaireRelationAnswer.</returns>
        public List<QuestionnaireRelationAnswer> GetQuestionnaireRelationAnswerInfo(int questionnaire_answer_id)
        {
            try 
            {
                var extender = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { new FilterNode() {
                                                                            key     =   "questionnaire_answer_id",
                                                                            mark    =   "equals",
                                                                            value   =   questionnaire_answer_id.ToString()
                                                                        } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                List<QuestionnaireRelationAnswer> objList = null;
                using (var DataContext = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    objList = DataContext.Select<QuestionnaireRelationAnswer>(extender.GetExtender<QuestionnaireRelationAnswer>(), false);
                    // There is no count check here, because no IN list is built. Each non-file
                    // answer instead runs its own Select.
                    if (objList != null)
                    {
                        // The value rows are read on the same open context, one Select per
                        // non-file relation answer, in list order.
                        objList.ForEach(x => {
                            if (x.answer_type_id == 10) //10: file
                                x.Details = new List<QuestionnaireRelationAnswerValue>();
                            else
                            {
                                // The extender's single filter node is reused by overwriting it.
                                // Key and value must be set before GetExtender is called so the
                                // query uses them; after the first non-file answer, later
                                // iterations only change the value.
                                extender.filter[0].key      = "questionnaire_relation_answer_id";
                                extender.filter[0].value    = x.questionnaire_relation_answer_id.ToString();
                                // For a relation answer with id 9, this selects value rows where
                                // questionnaire_relation_answer_id equals "9".
                                x.Details                   = DataContext.Select<QuestionnaireRelationAnswerValue>(extender.GetExtender<QuestionnaireRelationAnswerValue>(), false);
                            }
                        });
                    }
                }
                return objList;
            }
            catch (Exception exc)
            {
                // A null return means either a logged failure or a null result from Select.
                ErrorHandler.ErrorLog(exc.Message, "Data:QuestionnaireManager:GetQuestionnaireRelationAnswerInfo", questionnaire_answer_id.ToString());
                return null;
            }
        }
        #endregion

        #region 04. DeleteQuestionnaireQuestionAnswer
        /// <summary>
        /// Delete a QuestionnaireQuestionAnswer object.
        /// </summary>
        /// <param name="obj">QuestionnaireQuestionAnswer to delete.</param>
        /// <returns>1: OK - 0: Error.</returns>
        public int DeleteQuestionnaireQuestionAnswer(QuestionnaireQuestionAnswer obj)
        {
            try
            {
                using (var DataContext = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Attachment rows are deleted before the answer row itself. A null
                    // AttachmentIdsToDelete simply skips this step.
                    if(obj.AttachmentIdsToDelete != null)
                    {
                        foreach (int attId in obj.AttachmentIdsToDelete)
                        {
                            // Each attachment is first loaded by its id, and the loaded object is
                            // passed to Delete on this context.
                            var att = GetQuestionnaireQuestionAnswerAttachment(attId);
                            DataContext.Delete<QuestionnaireQuestionAnswerAttachment>(att);
                        }
                    }

                    // The answer row is deleted last, after any listed attachments.
                    DataContext.Delete<QuestionnaireQuestionAnswer>(obj);
                }

                // A result of 1 means no exception was thrown. The values returned by the Delete
                // calls are not inspected.
                return 1;
            }
            catch (Exception exc)
            {
                // No id is logged here; the context argument is an empty string.
                ErrorHandler.ErrorLog(exc.Message, "Data:QuestionnaireManager:DeleteQuestionnaireQuestionAnswer", "");
                return 0;
            }
        }
        #endregion

        #region 05. DeleteQuestionnaireRelationAnswer
        /// <summary>
        /// Delete a QuestionnaireRelationAnswer obj.
        /// </summary>
        /// <param name="obj">QuestionnaireRelationAnswer object to delete.</param>
        /// <returns>1: OK - 0: Error</returns>
        public int DeleteQuestionnaireRelationAnswer(QuestionnaireRelationAnswer obj)
        {
            try
            {
                using (var DataContext = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Only value rows present in obj.Details are deleted. Rows not loaded into
                    // Details are left in place, for example those that
                    // GetQuestionnaireRelationAnswerInfo would fill.
                    if(obj.Details != null && obj.Details.Count > 0)
                    {
                        // The count is read once before the loop, and rows are deleted in list
                        // order before the parent row.
                        for (int i = 0, len = obj.Details.Count; i < len; i++)
                        {
                            DataContext.Delete<QuestionnaireRelationAnswerValue>(obj.Details[i]);
                        }
                    }
                    DataContext.Delete<QuestionnaireRelationAnswer>(obj);
                }
                return 1;
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorLog(exc.Message, "Data:QuestionnaireManager:DeleteQuestionnaireRelationAnswer", "");
                return 0;
            }
        }
        #endregion

        #region 06. SaveQuestionnaireQuestionAnswer
        /// <summary>
        /// Saves a QuestionnaireQuestionAnswer object.
        /// </summary>
        /// <param name="questAnswer">QuestionnaireQuestionAnswer object to save.</param>
        /// <param name="companyID">Company ID.</param>
        /// <param name="personID">User ID.</param>
        /// <returns>QuestionnaireQuestionAnswer object.</returns>
        public QuestionnaireQuestionAnswer SaveQuestionnaireQuestionAnswer(QuestionnaireQuestionAnswer questAnswer, int companyID, int personID)
        {
            try
            {
                // last_update and last_user are refreshed on every save, whether the answer is new
                // or existing.
                questAnswer.last_update = DateTime.Now;
                questAnswer.last_user = personID;

                // A confirmed answer gets confirm_submission only the first time, and an existing
                // value is kept. An unconfirmed save overwrites no_confirm_submission with the
                // current time on every call.
                if(questAnswer.confirmed)
                {
                    if(!questAnswer.confirm_submission.HasValue)
                        questAnswer.confirm_submission = DateTime.Now;
                }
                else
                    questAnswer.no_confirm_submission = DateTime.Now;

                // An id of 0 marks a new row. Company and creation stamps are set only in that
                // case, so an existing row keeps its original creator and company.
                if (questAnswer.questionnaire_question_answer_id == 0)
                {
                    questAnswer.company_id = companyID;
                    questAnswer.create_date = DateTime.Now;
                    questAnswer.create_user = personID;
                }

                // success is combined with &= across the child upserts. One failed upsert makes
                // the method return null, although the parent and the other rows stay written.
                bool success = true;

                // UpdateStatus runs before the upsert, so whatever it changes on the object is
                // included in the saved row.
                questAnswer.UpdateStatus();

                // This context is used only for the parent upsert and is disposed before the child
                // context opens.
                using (var UpsertDataContext = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    questAnswer = UpsertDataContext.UpSert<QuestionnaireQuestionAnswer>(questAnswer);

                // If UpSert returns null, the child rows are skipped. success stays true and the
                // final return yields that null.
                if (questAnswer != null)
                {
                    // Holds the upserted object's question answer id, which is captured for the
                    // lambda below.
                    int questionnaireAnswerID = questAnswer.questionnaire_question_answer_id;

                    using (var DataContext = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        // Details must not be null here. A null list throws, is caught, and the
                        // method returns null.
                        questAnswer.Details.ForEach(x =>
                        {
                            // Each value row is linked to the parent's id before its own upsert.
                            // This matters for a new parent whose rows were built while its id was
                            // still 0.
                            x.questionnaire_question_answer_id = questionnaireAnswerID;

                            // An answer_detail_id of 0 marks a new value row, which gets company
                            // and creation stamps; every row gets fresh update stamps.
                            if (x.answer_detail_id == 0)
                            {
                                x.company_id = companyID;
                                x.create_date = DateTime.Now;
                                x.create_user = personID;
                            }

                            x.last_update = DateTime.Now;
                            x.last_user = personID;

                            success &= DataContext.UpSert<QuestionnaireQuestionAnswerValue>(x) != null;

                            // A positive base_value_id flags that master_list_item row as used.
                            // This runs whether or not the upsert just above succeeded.
                            if (x.base_value_id > 0)
                            {
                               DataContext.NonQuery("UPDATE master_list_item SET is_used = true where id=" + x.base_value_id);
                            }
                        });

                        //308 remove not checked multiselect choices
                        if (questAnswer.DetailIDsToDelete != null && questAnswer.DetailIDsToDelete.Count > 0)
                        {
                            // DetailIDsToDelete [3,8] on answer 12 gives "delete ... where
                            // questionnaire_question_answer_id=12 AND answer_detail_id in (3,8);".
                            // The statement is scoped to this answer's rows.
                            string idlist = string.Join(",", questAnswer.DetailIDsToDelete.Select(x => x.ToString()));
                            string delSql = string.Format(
                                "delete from questionnaire_question_answer_value where questionnaire_question_answer_id={0} AND answer_detail_id in ({1});"
                                , questAnswer.questionnaire_question_answer_id, idlist);
                            DataContext.NonQuery(delSql);
                        }
                    }
                }

                // The saved object is returned only when the parent and every value upsert
                // returned non-null.
                return success ? questAnswer : null;
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorLog(exc.Message, "Data:QuestionnaireManager:SaveQuestionnaireQuestionAnswer", "");
                return null;
            }
        }
        #endregion

        #region 07. SaveQuestionnaireRelationAnswer
        /// <summary>
        /// Saves a QuestionnaireRelationAnswer.
        /// </summary>
        /// <param name="relationAnswer">QuestionnaireRelationAnswer object to save.</param>
        /// <param name="companyID">Company ID.</param>
        /// <param name="personID">User ID.</param>
        /// <returns>QuestionnaireRelationAnswer object.</returns>
        public QuestionnaireRelationAnswer SaveQuestionnaireRelationAnswer(QuestionnaireRelationAnswer relationAnswer, int companyID, int personID)
        {
            try
            {
                // Unlike the question-answer save, there is no confirmation handling here, and the
                // value rows get no audit stamps.
                relationAnswer.last_update = DateTime.Now;
                relationAnswer.last_user = personID;

                // An id of 0 marks a new relation answer, which gets company and creation stamps
                // once.
                if (relationAnswer.questionnaire_relation_answer_id == 0)
                {
                    relationAnswer.company_id = companyID;
                    relationAnswer.create_date = DateTime.Now;
                    relationAnswer.create_user = personID;
                }

                bool success = true;

                relationAnswer.UpdateStatus();

                // The parent upsert, the child upserts and the delete all share this one context.
                using (var DataContext = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    relationAnswer = DataContext.UpSert<QuestionnaireRelationAnswer>(relationAnswer);

                    if (relationAnswer != null)
                    {
                        // Details must not be null; a null list throws and the method returns
                        // null. Each row gets the parent id from the upserted object before its
                        // own upsert.
                        relationAnswer.Details.ForEach(x =>
                        {
                            x.questionnaire_relation_answer_id = relationAnswer.questionnaire_relation_answer_id;

                            success &= DataContext.UpSert<QuestionnaireRelationAnswerValue>(x) != null;
                        });

                        //308 remove not checked multiselect choices
                        if (relationAnswer.DetailIDsToDelete != null && relationAnswer.DetailIDsToDelete.Count > 0)
                        {
                            // This works like the question-answer delete, but targets
                            // questionnaire_related_question_answer_value, scoped by
                            // questionnaire_relation_answer_id.
                            string idlist = string.Join(",", relationAnswer.DetailIDsToDelete.Select(x => x.ToString()));
                            string delSql = string.Format(
                                "delete from questionnaire_related_question_answer_value where questionnaire_relation_answer_id={0} AND answer_detail_id in ({1});"
                                , relationAnswer.questionnaire_relation_answer_id, idlist);
                            DataContext.NonQuery(delSql);
                        }
                    }
                }

                // The result is null if the parent upsert or any value upsert returned null, or on
                // any exception.
                return success ? relationAnswer : null;
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorLog(exc.Message, "Data:QuestionnaireManager:SaveQuestionnaireRelationAnswer", "");
                return null;
            }
        }
        #endregion

        #region 08. InitializeQQAnswerDetails
        /// <summary>
        /// Initialise Details of the QuestionnaireQuestionAnswer object.
        /// </summary>
        /// <param name="questAnswer">QuestionnaireQuestionAnswer object to initialize.</param>
        /// <returns>True: OK - False: Error</returns>
        public bool InitializeQQAnswerDetails(QuestionnaireQuestionAnswer questAnswer)
        {
            // This guard sits outside the try, so a null questAnswer throws to the caller instead
            // of being logged. Answers with a positive questionnaire_answer_id are left untouched
            // and return false.
            if (questAnswer.questionnaire_answer_id > 0)
                return false;

            try
            {
                if (questAnswer.Details == null)
                    questAnswer.Details = new List<QuestionnaireQuestionAnswerValue>();

                // Clearing first means repeated calls rebuild the list rather than append
                // duplicate rows.
                questAnswer.Details.Clear();

                List<QuestionnaireQuestionSubquestion> subQuestions;
                
                // Any answer type not listed leaves Details empty and still returns true.
                switch (questAnswer.answer_type_id)
                {
                    case 20: //Value-based, Text based, Numerical, Rating
                    case 50: //Numerical etc
                    case 60: //Temps
                    case 70: //Pressure
                        // Adds one blank value row: the answer id, a choice id of 0, zeros in the
                        // third and fourth positions, and false for the last flag.
                        questAnswer.Details.Add(new QuestionnaireQuestionAnswerValue(
                            questAnswer.questionnaire_question_answer_id,
                            0,
                            0,
                            0,
                            false));
                        break;
                    case 30: //Multiple-selection
                    case 40: //Single-selection
                    case 100: //Single-Sel, Text
                        // Adds one row per choice, carrying the choice id and its is_disabled
                        // flag. A null choice list throws inside Select, and the catch returns
                        // false.
                        questAnswer.Details.AddRange(GetQuestionnaireQuestionChoices(questAnswer.questionnaire_question_id).Select(x => 
                            new QuestionnaireQuestionAnswerValue(
                            questAnswer.questionnaire_question_answer_id,
                            x.questionnaire_question_choice_id,
                            0,
                            0,
                            x.is_disabled)));
                        break;
                    case 80: //range
                    case 90: //YesNo
                        // Range and YesNo each get two rows, which differ only in the third
                        // argument, 1 and then 2.
                        questAnswer.Details.Add(new QuestionnaireQuestionAnswerValue(
                            questAnswer.questionnaire_question_answer_id,
                            0,
                            1,
                            0,
                            false));

                        questAnswer.Details.Add(new QuestionnaireQuestionAnswerValue(
                            questAnswer.questionnaire_question_answer_id,
                            0,
                            2,
                            0,
                            false));
                        break;
                    case 140: //SubquestionByChoices
                        // Builds every choice and subquestion pair, so 3 choices and 2
                        // subquestions give 6 rows, ordered by choice and then subquestion. If
                        // either list is null or empty, no rows are added.
                        var choices = GetQuestionnaireQuestionChoices(questAnswer.questionnaire_question_id);
                        subQuestions = GetQuestionnaireQuestionSubquestions(questAnswer.questionnaire_question_id);

                        if (choices != null && choices.Count > 0 && subQuestions != null && subQuestions.Count > 0)
                            choices.ForEach(ch => 
                                    subQuestions.ForEach(subq => 
                                        questAnswer.Details.Add(new QuestionnaireQuestionAnswerValue(
                                                                                            questAnswer.questionnaire_question_answer_id,
                                                                                            ch.questionnaire_question_choice_id,
                                                                                            0,
                                                                                            subq.subquestion_id,
                                                                                            false))
                                    )
                             );
                        break;

                    // File, person and audio types deliberately add nothing. This has the same
                    // outcome as an unlisted type.
                    case 10: //File - No data to insert in question_answer_value table.
                        break;
                    case 120: //Person(s) - No data to insert in question_answer_value table.
                        break;
                    case 130: //Audio
                        break;
                }

                // True means Details was rebuilt without an exception. Details is only filled in
                // memory here; nothing is written to the database.
                return true;
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorLog(exc.Message, "Data:QuestionnaireManager:InitializeQQAnswerDetails", "");
                return false;
            }
        }
        #endregion
        #endregion
    }
}
