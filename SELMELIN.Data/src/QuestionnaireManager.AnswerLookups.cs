/*
 * Reads and writes questionnaire answers, categories, question answers, relation answers,
 * attachments and multiple-choice rows through `SQLExecute`, opening a new connection from
 * `ConnectionHelpers.GetConnectionInfo()` for each call. Most lookups build a `PagingExtender` of
 * equality `FilterNode`s, turn it into a typed extender with `GetExtender<T>()` and pass it to
 * `Select<T>`. With `true` as the second argument the result is used as one object; with `false`
 * it is cast to a list and usually narrowed with `FirstOrDefault`. Exceptions are caught in each
 * method that has a try block, logged through `ErrorHandler.ErrorLog` with a location tag, and
 * turned into `null` or `false`. Only one overload reads shared state, the current login user's
 * `person_id` from `CurrentProfile`.
 */
using SELMELIN.Data.Data_Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Dynamic;
using System.Linq;

using SELMELIN.POCOs;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using System.Linq.Dynamic;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Web.Script.Serialization;

namespace SELMELIN.Data
{
    public partial class QuestionnaireManager
    {
        /// <summary>
        /// Closes a batch of questionnaires by giving each the same end date and the Published
        /// status, then saving them one by one. Returns true when no step throws and false after
        /// logging when one does.
        /// </summary>
        public bool UpdateTaskRelatedQuestionnaires(List<Questionnaire> questionnaires, DateTime finalize_date)
        {
            try
            {
                // Every object is changed in memory before the first database write. If a later
                // update fails, the caller's objects still carry the new date and status even
                // though some rows were never saved.
                questionnaires.ForEach(q =>
                {
                    q.end_date = finalize_date;
                    q.status = (int)Enums.QuestionnaireStatusDescr.Published;
                });

                // All updates share this one connection. No transaction is opened here, so rows
                // updated before a failure stay updated.
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    foreach (var questionnaire in questionnaires)
                    {
                        sql.Update(questionnaire);
                    }
                }

                // The value returned by each `Update` call is not checked. True only means that no
                // call threw.
                return true;
            }
            catch (Exception e)
            {
                // The log context is the comma-joined questionnaire ids. For ids 4, 7 and 9 it is
                // "4,7,9".
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:UpdateTaskRelatedQuestionnaires", string.Join(",", questionnaires.Select(q => q.questionnaire_id).ToList()));
                return false;
            }
        }

        /// <summary>
        /// Inserts or updates one category on behalf of the given person and company. The result of
        /// the upsert is returned as it is; an exception is logged here and gives null.
        /// </summary>
        public QuestionnaireCategory SaveQuestionnaireCategory(QuestionnaireCategory category, int person_id, int company_id)
        {
            try
            {
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The result comes back from inside the using block, so the connection is
                    // disposed after the upsert returns.
                    return sql.UpSert<QuestionnaireCategory>(person_id, company_id, category, null);
                }
            }
            catch (Exception e)
            {
                // Add exception to the log
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:SaveQuestionnaireCategory", "");

                return null;
            }
        }

        /// <summary>
        /// Marks one questionnaire answer as finished and stamps when that happened. Returns true
        /// only when the row was found and the update returned a non-null object, and false when
        /// the row is missing or anything throws.
        /// </summary>
        public bool CloseQuestionnaireAnswer(int qestionnaireAnswerID)
        {
            try
            {

                // The filter holds a single equality node on the answer id, with the integer
                // passed as its string form.
                var pe = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                        {
                            new FilterNode { key="questionnaire_answer_id", mark="equals", value=qestionnaireAnswerID.ToString() }
                        },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                QuestionnaireAnswer questionnaireAnswer = null;
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // `true` makes `Select` give back one `QuestionnaireAnswer` rather than a
                    // list, so the result can be tested against null directly.
                    questionnaireAnswer = sql.Select<QuestionnaireAnswer>(pe.GetExtender<QuestionnaireAnswer>(), true);
                    if (questionnaireAnswer != null)
                    {
                        questionnaireAnswer.finished = true;
                        // The stamp is split into two fields. At 14:30:05 on a given day,
                        // `last_update` holds that day at midnight and `last_time` holds 14:30:05.
                        questionnaireAnswer.last_update = DateTime.Now.Date;
                        questionnaireAnswer.last_time = DateTime.Now.TimeOfDay;
                        // The result of `Update` replaces the local variable, so a null from
                        // `Update` makes the method return false even though the row was found.
                        questionnaireAnswer = sql.Update(questionnaireAnswer);
                    }
                }

                return questionnaireAnswer != null;
            }
            catch (Exception e)
            {
                // Add exception to the log
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:CloseQuestionnaireAnswer", "Questionnaire Answer ID: " + qestionnaireAnswerID.ToString());

                return false;
            }
        }

        /// <summary>
        /// Saves the categories in list order by calling `SaveQuestionnaireCategory` for each one,
        /// which opens a separate connection per item. A failed item is logged there and added as
        /// null, so the result has the same length and order as the input. A null input list throws
        /// here, because this method has no try block of its own.
        /// </summary>
        public List<QuestionnaireCategory> SaveQuestionnaireCategories(List<QuestionnaireCategory> obj, int person_id, int company_id)
        {
            List<QuestionnaireCategory> returnList = new List<QuestionnaireCategory>();

            foreach (var o in obj)
                returnList.Add(SaveQuestionnaireCategory(o, person_id, company_id));

            return returnList;
        }

        /// <summary>
        /// Fetches one answer by its id with no person or status filter. Returns the first matching
        /// row, or null when none matches or an exception is logged.
        /// </summary>
        public QuestionnaireAnswer GetQuestionnaireAnswer(int questionnaire_answer_id)
        {
            try
            {

                var pe = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                        {
                            new FilterNode { key="questionnaire_answer_id", mark="equals", value=questionnaire_answer_id.ToString() }
                        },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                // The `ExpandoObject` is only a placeholder that the `Select` result overwrites.
                // Declaring the variable as `dynamic` lets the list result be cast with `as`
                // below.
                dynamic questionnaireAnswer = new ExpandoObject();
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    questionnaireAnswer = sql.Select<QuestionnaireAnswer>(pe.GetExtender<QuestionnaireAnswer>(), false);
                }

                // If the result is not a `List<QuestionnaireAnswer>`, `as` gives null and
                // `FirstOrDefault` throws. The catch block then turns that into a null return.
                return (questionnaireAnswer as List<QuestionnaireAnswer>).FirstOrDefault();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireAnswer", questionnaire_answer_id.ToString());

                return null;
            }
        }

        /// <summary>
        /// Like the single-argument overload, but it also filters on the finished flag and on the
        /// logged-in user's `person_id`. An answer that belongs to another person therefore comes
        /// back as null.
        /// </summary>
        public QuestionnaireAnswer GetQuestionnaireAnswer(int questionnaire_answer_id, bool finished)
        {
            try
            {

                // `finished.ToString()` produces "True" or "False", and that text is sent as the
                // filter value. The person id is read from `CurrentProfile.LoginUser` when this
                // runs.
                var pe = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                        {
                            new FilterNode { key="questionnaire_answer_id", mark="equals", value=questionnaire_answer_id.ToString() },
                            new FilterNode { key="finished", mark="equals", value=finished.ToString() },
                            new FilterNode { key="person_id", mark="equals", value=CurrentProfile.LoginUser.person_id.ToString() }
                        },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                dynamic questionnaireAnswer = new ExpandoObject();
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    questionnaireAnswer = sql.Select<QuestionnaireAnswer>(pe.GetExtender<QuestionnaireAnswer>(), false);
                }

                return (questionnaireAnswer as List<QuestionnaireAnswer>).FirstOrDefault();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireAnswer", questionnaire_answer_id.ToString());

                return null;
            }
        }

        /// <summary>
        /// Records when an answer was first opened and then upserts the whole answer record.
        /// Returns true unless something throws.
        /// </summary>
        public bool SetQuestionnaireOpenDate(QuestionnaireAnswer questionnaire_answer)
        {
            try
            {

                // The open date is set only when it is empty, so repeated calls keep the first
                // opening time. Every call still writes the rest of the record.
                if (!questionnaire_answer.questionnaire_open_date.HasValue)
                    questionnaire_answer.questionnaire_open_date = DateTime.Now;
                
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // This upsert overload takes no person or company id, unlike the one used for
                    // categories.
                    sql.UpSert<QuestionnaireAnswer>(questionnaire_answer, null);
                }

                return true;
            }
            catch (Exception e)
            {
                // Add exception to the log
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:SetQuestionnaireDate", questionnaire_answer.questionnaire_answer_id.ToString());

                return false;
            }
        }

        /// <summary>
        /// Runs the same id-only query as the single-argument `GetQuestionnaireAnswer`, without the
        /// current-user filter of the two-argument overload. Errors are logged under the
        /// `GetQuestionnaireAnswer` tag, so log entries from this method and both overloads look
        /// the same.
        /// </summary>
        public QuestionnaireAnswer UnAuthorisedGetQuestionnaireAnswer(int questionnaire_answer_id)
        {
            try
            {

                var pe = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                        {
                            new FilterNode { key="questionnaire_answer_id", mark="equals", value=questionnaire_answer_id.ToString() }
                        },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                dynamic questionnaireAnswer = new ExpandoObject();
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    questionnaireAnswer = sql.Select<QuestionnaireAnswer>(pe.GetExtender<QuestionnaireAnswer>(), false);
                }

                return (questionnaireAnswer as List<QuestionnaireAnswer>).FirstOrDefault();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireAnswer", questionnaire_answer_id.ToString());

                return null;
            }
        }

        /// <summary>
        /// Fetches one question answer by its own id and returns the first match or null.
        /// </summary>
        public QuestionnaireQuestionAnswer GetQuestionnaireQuestionAnswer(int questionnaire_question_answer_id)
        {
            try
            {

                var pe = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                        {
                            new FilterNode { key="questionnaire_question_answer_id", mark="equals", value=questionnaire_question_answer_id.ToString() }
                        },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                dynamic questionnaireQuestionAnswer = new ExpandoObject();
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    questionnaireQuestionAnswer = sql.Select<QuestionnaireQuestionAnswer>(pe.GetExtender<QuestionnaireQuestionAnswer>(), false);
                }

                return (questionnaireQuestionAnswer as List<QuestionnaireQuestionAnswer>).FirstOrDefault();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireQuestionAnswer", questionnaire_question_answer_id.ToString());

                return null;
            }
        }

        /// <summary>
        /// Returns every answer row for one question as a list, which is empty when nothing
        /// matches. Returns null after a logged exception, or when the result cannot be cast to the
        /// list type.
        /// </summary>
        public List<QuestionnaireQuestionAnswer> GetQuestionnaireQuestionAnswers(int questionnaire_question_id)
        {
            try
            {

                var pe = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                        {
                            new FilterNode { key="questionnaire_question_id", mark="equals", value=questionnaire_question_id.ToString() }
                        },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                dynamic questionnaireQuestionAnswers = new ExpandoObject();
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    questionnaireQuestionAnswers = sql.Select<QuestionnaireQuestionAnswer>(pe.GetExtender<QuestionnaireQuestionAnswer>(), false);
                }

                return questionnaireQuestionAnswers as List<QuestionnaireQuestionAnswer>;
            }
            catch (Exception e)
            {
                // The tag names the singular method, but the value logged is the question id.
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireQuestionAnswer", questionnaire_question_id.ToString());

                return null;
            }
        }

        /// <summary>
        /// Loads one relation answer in two steps on the same connection: first the row itself,
        /// then its value rows, which are put into `Details`.
        /// </summary>
        public QuestionnaireRelationAnswer GetQuestionnaireRelationAnswer(int questionnaire_relation_answer_id)
        {
            try
            {

                // This extender drives only the first step. The value rows come from the raw query
                // below.
                var pe = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                        {
                            new FilterNode { key="questionnaire_relation_answer_id", mark="equals", value=questionnaire_relation_answer_id.ToString() }
                        },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };


                // custom select to get the values
                string query = string.Format("select * from questionnaire_related_question_answer_value where questionnaire_relation_answer_id={0};", questionnaire_relation_answer_id);

                // The query text is built from an int, so only digits and a possible minus sign
                // enter the SQL. For id 42 the query ends in
                // "questionnaire_relation_answer_id=42;".
                QuestionnaireRelationAnswer questionnaireRelationAnswer = null;
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // `true` returns a single object. If no row matches, setting `Details` on the
                    // null result throws, the exception is caught, and the method returns null.
                    questionnaireRelationAnswer = sql.Select<QuestionnaireRelationAnswer>(pe.GetExtender<QuestionnaireRelationAnswer>(), true);
                    // `Details` is replaced with a fresh list, so it holds only the rows from this
                    // query and none left over on the loaded object.
                    questionnaireRelationAnswer.Details = new List<QuestionnaireRelationAnswerValue>();
                    questionnaireRelationAnswer.Details.AddRange(sql.Query<QuestionnaireRelationAnswerValue>(query));
                }

                return questionnaireRelationAnswer;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireRelationAnswer", questionnaire_relation_answer_id.ToString());

                return null;
            }
        }

        /// <summary>
        /// Fetches one attachment row by its id and returns the first match or null.
        /// </summary>
        public QuestionnaireQuestionAnswerAttachment GetQuestionnaireQuestionAnswerAttachment(int questionnaire_question_answer_attachment_id)
        {
            try
            {

                var pe = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                        {
                            new FilterNode { key="questionnaire_question_answer_attachment_id", mark="equals", value=questionnaire_question_answer_attachment_id.ToString() }
                        },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                dynamic questionnaireQuestionAnswerAttachment = new ExpandoObject();
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    questionnaireQuestionAnswerAttachment = sql.Select<QuestionnaireQuestionAnswerAttachment>(pe.GetExtender<QuestionnaireQuestionAnswerAttachment>(), false);
                }

                return (questionnaireQuestionAnswerAttachment as List<QuestionnaireQuestionAnswerAttachment>).FirstOrDefault();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireQuestionAnswerAttachment", questionnaire_question_answer_attachment_id.ToString());

                return null;
            }
        }

        /// <summary>
        /// Finds the answer row for one particular choice of one question answer, using two
        /// equality filters. Returns the first match or null.
        /// </summary>
        public QuestionnaireQuestionAnswerMultipleChoice GetQuestionnaireQuestionAnswerMultipleChoice(int questionnaire_question_answer_id, int choice_id)
        {
            try
            {

                var pe = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                        {
                            new FilterNode { key="questionnaire_question_answer_id", mark="equals", value=questionnaire_question_answer_id.ToString() },
                            new FilterNode { key="questionnaire_question_choice_id", mark="equals", value=choice_id.ToString() }
                        },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                dynamic questionnaireQuestionAnswerAttachment = new ExpandoObject();
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    questionnaireQuestionAnswerAttachment = sql.Select<QuestionnaireQuestionAnswerMultipleChoice>(pe.GetExtender<QuestionnaireQuestionAnswerMultipleChoice>(), false);
                }

                return (questionnaireQuestionAnswerAttachment as List<QuestionnaireQuestionAnswerMultipleChoice>).FirstOrDefault();
            }
            catch (Exception e)
            {
                // Only the question answer id is logged. The choice id does not appear in the log
                // entry.
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireQuestionAnswerMultipleChoice", questionnaire_question_answer_id.ToString());

                return null;
            }
        }

        /// <summary>
        /// Returns all chosen options recorded for one question answer as a list. Returns null
        /// after a logged exception.
        /// </summary>
        public List<QuestionnaireQuestionAnswerMultipleChoice> GetQuestionnaireQuestionAnswerMultipleChoices(int questionnaire_question_answer_id)
        {
            try
            {

                var pe = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                        {
                            new FilterNode { key="questionnaire_question_answer_id", mark="equals", value=questionnaire_question_answer_id.ToString() }
                        },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                dynamic questionnaireQuestionAnswerAttachment = new ExpandoObject();
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    questionnaireQuestionAnswerAttachment = sql.Select<QuestionnaireQuestionAnswerMultipleChoice>(pe.GetExtender<QuestionnaireQuestionAnswerMultipleChoice>(), false);
                }

                return questionnaireQuestionAnswerAttachment as List<QuestionnaireQuestionAnswerMultipleChoice>;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireQuestionAnswerMultipleChoices", questionnaire_question_answer_id.ToString());

                return null;
            }
        }

        /// <summary>
        /// Returns all questionnaire answers whose `company_id` matches. The variable `chatID`
        /// holds that list.
        /// </summary>
        public List<QuestionnaireAnswer> GetQuestionnaireAnswers(int company_id)
        {
            try
            {
                // Create a paging extender
                var pe = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                        {
                            new FilterNode { key="company_id", mark="equals", value=company_id.ToString() }
                        },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                dynamic chatID = new ExpandoObject();
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    chatID = sql.Select<QuestionnaireAnswer>(pe.GetExtender<QuestionnaireAnswer>(), false);
                }

                // An unexpected result type gives null here through `as`, not an exception.
                return chatID as List<QuestionnaireAnswer>;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireAnswers", company_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the answers that match a store, a company and a person all at once, with the
        /// highest `questionnaire_answer_id` first.
        /// </summary>
        public List<QuestionnaireAnswer> GetQuestionnaireAnswers(int company_id, int person_id, int store_id)
        {
            try
            {
                // Create a paging extender
                var pe = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                        {
                            new FilterNode { key="store_id", mark="equals", value=store_id.ToString() },
                            new FilterNode { key="company_id", mark="equals", value=company_id.ToString() },
                            new FilterNode { key="person_id", mark="equals", value=person_id.ToString() }
                        },
                    sort = new List<SortNode>()
                    {
                        new SortNode {key="questionnaire_answer_id",order=Binarytree.Data.Enums.dbSortDirection.Ascending}
                    },
                    quickFilter = new List<FilterNode>()
                };

                // The query itself sorts ascending by id. The in-memory reorder below is what
                // decides the final order.
                dynamic questionaireAnswers = new ExpandoObject();
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    questionaireAnswers = sql.Select<QuestionnaireAnswer>(pe.GetExtender<QuestionnaireAnswer>(), false);
                }

                // Ids 3, 8 and 5 come back as 8, 5, 3. If the cast gives null, `OrderByDescending`
                // throws and the catch block returns null.
                return (questionaireAnswers as List<QuestionnaireAnswer>).OrderByDescending(s => s.questionnaire_answer_id).ToList();
            }
            catch (Exception e)
            {
                // Only the company id is logged. The store and person ids are not recorded.
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireAnswers", company_id.ToString());
                return null;
            }
        }
        

    }
}
