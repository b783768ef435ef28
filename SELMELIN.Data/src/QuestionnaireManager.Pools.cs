/*
 * Reads, saves and deletes questionnaire pools with their questions and answer choices, plus
 * answer attachment rows, through SQLExecute with filters built for PostgreSQL. Loading runs from
 * GetQuestionnairePoolInfo to the header and the question list, which fetches each question's
 * choices and copies the stored other-choice id onto a choice flag. Saving runs the other way,
 * from SaveQuestionnairePool to each question, its choices and the other-choice update. Deletes
 * cascade from pool to questions to the choice ids a question lists. Each method that touches the
 * database opens its own connection, and most catch exceptions and return null, 0 or false,
 * usually after logging through ErrorHandler.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using Dapper;
using Binarytree.Data;
using BarcodeLib;

namespace SELMELIN.Data
{
    public partial class QuestionnaireManager
    {
        /// <summary>
        /// Loads every choice row whose questionnaire_pool_question_id equals the argument. The
        /// lookups below all build the same kind of filter: a single equals node on one column,
        /// with empty sort and quick-filter lists. GetQuestionnairePoolQuestions calls this once
        /// per question.
        /// </summary>
        public List<QuestionnairePoolQuestionChoice> GetQuestionnairePoolQuestionChoices(int questionnaire_pool_question_id)
        {
            try
            {
                //Create the filters
                PagingExtender extender = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode()
                        {
                            // The key names the column to match and the value is the id as text,
                            // so id 42 is sent as the string "42" with the "equals" mark.
                            key = "questionnaire_pool_question_id",
                            mark = "equals",
                            value = questionnaire_pool_question_id.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                dynamic data = new ExpandoObject();

                //Execute the query
                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    data = db.Select<QuestionnairePoolQuestionChoice>(extender.GetExtender<QuestionnairePoolQuestionChoice>(dbType.POSTGRESQL), false);
                }

                // The as cast gives null instead of throwing if the select result is not a list of
                // this type; when no row matches, the empty list is returned as it is.
                return data as List<QuestionnairePoolQuestionChoice>;
            }
            catch (Exception ex)
            {
                // On any failure the message is logged with the method tag and the id, and the
                // caller gets null, which it has to tell apart from an empty list.
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnairePoolQuestionChoices", questionnaire_pool_question_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Same lookup as above but filtered on questionnaire_pool_id, so one query returns the
        /// choices of every question in the pool.
        /// </summary>
        public List<QuestionnairePoolQuestionChoice> GetQuestionnairePoolQuestionChoicesByQuestionnairePoolID(int questionnaire_pool_id)
        {
            try
            {
                PagingExtender extender = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode()
                        {
                            key = "questionnaire_pool_id",
                            mark = "equals",
                            value = questionnaire_pool_id.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                dynamic data = new ExpandoObject();

                //Execute the query
                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    data = db.Select<QuestionnairePoolQuestionChoice>(extender.GetExtender<QuestionnairePoolQuestionChoice>(dbType.POSTGRESQL), false);
                }

                return data as List<QuestionnairePoolQuestionChoice>;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnairePoolQuestionChoicesByQuestionnairePoolID", questionnaire_pool_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Fetches one choice by its own id. FirstOrDefault turns an empty result into null, and
        /// the delete paths below use that to skip ids that no longer exist.
        /// </summary>
        public QuestionnairePoolQuestionChoice GetQuestionnairePoolQuestionChoise(int questionnaire_pool_question_choice_id)
        {
            try
            {
                //Create the filters
                PagingExtender extender = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode()
                        {
                            key = "questionnaire_pool_question_choice_id",
                            mark = "equals",
                            value = questionnaire_pool_question_choice_id.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                dynamic data = new ExpandoObject();

                //Execute the query
                using (var db = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    data = db.Select<QuestionnairePoolQuestionChoice>(extender.GetExtender<QuestionnairePoolQuestionChoice>(dbType.POSTGRESQL), false);
                }

                return (data as List<QuestionnairePoolQuestionChoice>).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnairePoolQuestionChoise", questionnaire_pool_question_choice_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Inserts or updates one choice, passing the person and company ids to the upsert. It
        /// returns the stored row, or null after logging a thrown error.
        /// SaveQuestionnairePoolQuestion treats null as a reason to stop.
        /// </summary>
        public QuestionnairePoolQuestionChoice SaveQuestionnairePoolQuestionChoice(QuestionnairePoolQuestionChoice questionnaireQuestionChoice, int company_id, int person_id)
        {
            try
            {
                //Execute the query
                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return db.UpSert<QuestionnairePoolQuestionChoice>(person_id, company_id, questionnaireQuestionChoice);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:SaveQuestionnairePoolQuestionChoice", "");
                return null;
            }
        }

        /// <summary>
        /// Builds the full question list for a pool. The questions come first, then each question's
        /// choices in a separate query.
        /// </summary>
        public List<QuestionnairePoolQuestion> GetQuestionnairePoolQuestions(int questionnaire_pool_id)
        {
            try
            {
                //Create the filters
                PagingExtender extender = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode()
                        {
                            key = "questionnaire_pool_id",
                            mark = "equals",
                            value = questionnaire_pool_id.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                dynamic data = new ExpandoObject();

                //Execute the query
                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    data = db.Select<QuestionnairePoolQuestion>(extender.GetExtender<QuestionnairePoolQuestion>(dbType.POSTGRESQL), false);
                }

                var retVal = data as List<QuestionnairePoolQuestion>;

                foreach (QuestionnairePoolQuestion row in retVal)
                {
                    // This is one extra choice query per question, so a pool with 20 questions
                    // makes 21 selects in all.
                    row.Choices = GetQuestionnairePoolQuestionChoices(row.questionnaire_pool_question_id);

                    // other_choice_id is stored on the question, but callers read the flag on the
                    // choice, so the id is copied across here. This is the reverse of what
                    // UpdateQuestionnairePoolQuestionOtherChoice writes. Zero means there is no
                    // other choice and the loop is skipped. For example, other_choice_id 7 flags
                    // only the choice whose id is 7.
                    if (row.other_choice_id != 0)
                        row.Choices.ForEach(x =>
                        {
                            if (x.questionnaire_pool_question_choice_id == row.other_choice_id)
                                x.is_choice_other = true;
                        });
                }

                return retVal;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnairePoolQuestions", questionnaire_pool_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Deletes a question together with the choices whose ids are in DetailIdsToDelete. Choices
        /// not listed there are left alone by this method. Returns 1 on success and 0 after logging
        /// a failure.
        /// </summary>
        public int DeleteQuestionnairePoolQuestion(QuestionnairePoolQuestion obj)
        {
            try
            {
                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    if (obj.DetailIdsToDelete != null)
                    {
                        //Remove the choices
                        foreach (var q in obj.DetailIdsToDelete)
                        {
                            // Each listed id is looked up on its own connection before it is
                            // deleted. An id with no row comes back null and is skipped, so it
                            // does not fail the whole delete.
                            var choise = GetQuestionnairePoolQuestionChoise(q);

                            if (choise != null)
                                db.Delete<QuestionnairePoolQuestionChoice>(choise);
                        }
                    }

                    // The question row is removed only after the listed choices have been deleted.
                    db.Delete<QuestionnairePoolQuestion>(obj);

                    return 1;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:DeleteQuestionnairePoolQuestion", "");
                return 0;
            }
        }

        /// <summary>
        /// Removes a pool by deleting each of its questions through
        /// DeleteQuestionnairePoolQuestion, then deleting the pool header. Returns 1 or 0 like the
        /// question delete.
        /// </summary>
        public int DeleteQuestionnairePool(QuestionnairePool obj)
        {
            try
            {
                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    //Delete all the questions.
                    List<QuestionnairePoolQuestion> questions = GetQuestionnairePoolQuestions(obj.questionnaire_pool_id);

                    // The 0 or 1 result of each question delete is not checked, so the header
                    // delete goes ahead even when a question delete reported 0.
                    foreach (var q in questions)
                    {
                        DeleteQuestionnairePoolQuestion(q);
                    }

                    db.Delete<QuestionnairePool>(obj);

                    return 1;
                }
            }
            catch (Exception ex)
            {
                // The pool id is put into the log text so the entry shows which pool failed.
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:DeleteQuestionnairePool", "Questionnaire Pool ID: " + obj.questionnaire_pool_id);
                return 0;
            }
        }

        /// <summary>
        /// Reads the pool header row by id. The true flag makes Select return a single
        /// QuestionnairePool rather than a list, as the typed assignment shows.
        /// </summary>
        public QuestionnairePool GetQuestionnairePoolHeader(int questionnaire_pool_id)
        {
            try
            {
                var qpool = new QuestionnairePool();
                //Create the filters
                PagingExtender extender = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode()
                        {
                            key = "questionnaire_pool_id",
                            mark = "equals",
                            value = questionnaire_pool_id.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                //Execute the query
                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    QuestionnairePool item = db.Select<QuestionnairePool>(extender.GetExtender<QuestionnairePool>(dbType.POSTGRESQL), true);

                    // IsValid is set so a caller can tell a loaded header apart from the object
                    // SaveQuestionnairePool hands back with IsValid false.
                    item.IsValid = true;

                    return item;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnairePoolHeader", questionnaire_pool_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Saves a whole pool in this order: validation, audit stamps, header upsert, each question
        /// with its choices, then removal of the listed questions. It returns the incoming object,
        /// not the upsert result. IsValid is false when validation fails, and the result is null
        /// when any save step fails.
        /// </summary>
        public QuestionnairePoolInfo SaveQuestionnairePool(QuestionnairePoolInfo questionnaireInfo, int companyID, int personID)
        {
            try
            {
                // Validation runs before any write, so an invalid pool leaves the database
                // untouched.
                if (!ValidateQuestionnairePool(questionnaireInfo))
                {
                    questionnaireInfo.IsValid = false;
                    return questionnaireInfo;
                }

                // An id of 0 marks a new pool, so the create stamps are set only in that case.
                // last_user, last_update and company_id are refreshed on every save.
                if (questionnaireInfo.Header.questionnaire_pool_id == 0)
                {
                    questionnaireInfo.Header.create_user = personID;
                    questionnaireInfo.Header.create_date = DateTime.Now;
                }

                questionnaireInfo.Header.last_user = personID;
                questionnaireInfo.Header.last_update = DateTime.Now;
                questionnaireInfo.Header.company_id = companyID;

                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The id is captured before the upsert so the delete step below still knows
                    // whether the pool already existed when the call began.
                    var qpoolID = questionnaireInfo.Header.questionnaire_pool_id;

                    //Add the header ...
                    var qpool = db.UpSert<QuestionnairePool>(questionnaireInfo.Header);

                    if (qpool == null)
                        return null;

                    //Add the details
                    foreach (var q in questionnaireInfo.Details)
                    {
                        // Each question takes the pool id from the upsert result, so questions of
                        // a new pool get the newly assigned id instead of 0.
                        q.questionnaire_pool_id = qpool.questionnaire_pool_id;
                        // A failed question ends the save with null. Questions saved before it
                        // stay stored, because each save runs on its own connection.
                        if (SaveQuestionnairePoolQuestion(q, companyID, personID) == null)
                            return null;
                    }

                    // Deletion runs only for a pool that already existed; ids listed for a new
                    // pool are ignored.
                    if (qpoolID != 0 && questionnaireInfo.DetailIdsToDelete != null)
                    {

                        //Remove the details
                        foreach (var q in questionnaireInfo.DetailIdsToDelete)
                        {
                            // Here DetailIdsToDelete holds question ids. Each one is looked up
                            // and, if found, deleted along with the choices listed on the loaded
                            // question.
                            var question = GetQuestionnairePoolQuestion(q);
                            if (question != null)
                                DeleteQuestionnairePoolQuestion(question);
                        }
                    }

                    return questionnaireInfo;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:SaveQuestionnairePool", "");
                return null;
            }
        }

        /// <summary>
        /// Saves one question, then its choices, then removes the choice ids in its
        /// DetailIdsToDelete. Returns the upsert result, or null on failure.
        /// </summary>
        public QuestionnairePoolQuestion SaveQuestionnairePoolQuestion(QuestionnairePoolQuestion questionnaireQuestion, int company_id, int person_id)
        {
            try
            {
                //Execute the query
                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    var question = db.UpSert<QuestionnairePoolQuestion>(person_id, company_id, questionnaireQuestion);

                    if (question == null)
                        return null;

                    if (questionnaireQuestion.Choices != null)
                        foreach (var q in questionnaireQuestion.Choices)
                        {
                            // Both parent keys are copied from the incoming question; the upsert
                            // fills a new question's key into that same object.
                            q.questionnaire_pool_id = questionnaireQuestion.questionnaire_pool_id;
                            q.questionnaire_pool_question_id = questionnaireQuestion.questionnaire_pool_question_id;
                            // The first choice that fails ends the save with null; the choices
                            // before it and the question row stay saved.
                            if (SaveQuestionnairePoolQuestionChoice(q, company_id, person_id) == null)
                                return null;

                            //Set if otherchoice ...
                            if (q.is_choice_other || !questionnaireQuestion.Choices.Any(c => c.is_choice_other))
                                UpdateQuestionnairePoolQuestionOtherChoice(q, question, company_id);
                        }

                    // These are choice ids, looked up through GetQuestionnairePoolQuestionChoise.
                    // Ids with no row are skipped.
                    if (questionnaireQuestion.DetailIdsToDelete != null)
                    {
                        //Remove the choices
                        foreach (var q in questionnaireQuestion.DetailIdsToDelete)
                        {
                            var choice = GetQuestionnairePoolQuestionChoise(q);
                            if (choice != null)
                                db.Delete<QuestionnairePoolQuestionChoice>(choice);

                        }
                    }

                    return question;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:SaveQuestionnairePoolQuestion", "");
                return null;
            }
        }

        /// <summary>
        /// A null choice deletes nothing but still reports true. False comes back only when the
        /// connection or the delete throws, after the error is logged.
        /// </summary>
        public bool DeleteQuestionnairePoolQuestionChoice(QuestionnairePoolQuestionChoice choice)
        {
            try
            {
                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    if (choice != null)
                    {
						db.Delete<QuestionnairePoolQuestionChoice>(choice);
					}
                    return true;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:QuestionnairePoolQuestionChoice", "");
                return false;
            }
        }

        /// <summary>
        /// Decides and stores the question's other_choice_id. Only MultipleMany and MultipleSingle
        /// questions can hold one. For those, it becomes the choice's id when that choice is
        /// flagged as other, and 0 otherwise. Every other question type is set to 0.
        /// </summary>
        public void UpdateQuestionnairePoolQuestionOtherChoice(QuestionnairePoolQuestionChoice Choice, QuestionnairePoolQuestion Question, int companyId)
        {
            try
            {
                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    if (Question.question_type == (int)QuestionType.MultipleMany || Question.question_type == (int)QuestionType.MultipleSingle)
                    {
                        if (Choice != null && Choice.is_choice_other)
                        {
                            Question.other_choice_id = Choice.questionnaire_pool_question_choice_id;
                        }
                        else
                            Question.other_choice_id = 0;
                    }
                    else
                    {
                        Question.other_choice_id = 0;
                    }

                    // The whole question object is written back, so any other field changed on
                    // Question is stored too. Errors are logged and not passed on, so the caller
                    // gets no signal of a failure.
                    db.Update(Question);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:UpdateQuestionnairePoolQuestionOtherChoice", "");
            }
        }

        /// <summary>
        /// Loads one question by id, without its choices. Returns null when no row matches or the
        /// query fails.
        /// </summary>
        public QuestionnairePoolQuestion GetQuestionnairePoolQuestion(int questionnaire_pool_question_id)
        {
            try
            {
                //Create the filters
                PagingExtender extender = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode()
                        {
                            key = "questionnaire_pool_question_id",
                            mark = "equals",
                            value = questionnaire_pool_question_id.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                dynamic data = new ExpandoObject();


                //Execute the query
                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    data = db.Select<QuestionnairePoolQuestion>(extender.GetExtender<QuestionnairePoolQuestion>(dbType.POSTGRESQL), false);
                }

                return (data as List<QuestionnairePoolQuestion>).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnaireQuestions", questionnaire_pool_question_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Assembles the edit model for one pool. There is no catch here; each getter handles its
        /// own errors, so Header or Details can come back null. DetailIdsToDelete starts empty so a
        /// caller can add question ids before passing the object back to SaveQuestionnairePool.
        /// </summary>
        public QuestionnairePoolInfo GetQuestionnairePoolInfo(int questionnaire_pool_id)
        {
            return new QuestionnairePoolInfo()
            {
                Header = GetQuestionnairePoolHeader(questionnaire_pool_id),
                Details = GetQuestionnairePoolQuestions(questionnaire_pool_id),
                DetailIdsToDelete = new List<int>()
            };


        }

        /// <summary>
        /// Returns every row of questionnaire_pool_view with no filter or paging, or null after
        /// logging a failure.
        /// </summary>
        public List<QuestionnairePool> GetQuestionnairePools()
        {
            try
            {
                dynamic data = new ExpandoObject();

                //Execute the query
                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    var sql = string.Format(@"select * from questionnaire_pool_view");

                    data = db.Query<QuestionnairePool>(sql);
                }

                return data as List<QuestionnairePool>;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnairePools", "");
                return null;
            }
        }

        /// <summary>
        /// Stores an uploaded attachment that arrives as text in file_data, such as a data URL. Any
        /// failure returns null without logging.
        /// </summary>
        public QuestionnaireQuestionAnswerAttachment SaveQuestionnaireQuestionAnswerAttachment(QuestionnaireQuestionAnswerAttachment item)
        {
            try
            {
                QuestionnaireQuestionAnswerAttachment retVal = null;
                // The thumbnail is made from the original file_data, so this step has to run
                // before the field is cleared below.
                item.thumb_data = ImageUtilities.GenerateThumbnail(item.file_data);
                // Everything up to and including the first comma is dropped. With no comma,
                // IndexOf gives -1 and the whole string is kept. For "data:image/png;base64,QUJD"
                // only "QUJD" remains.
                var base64 = item.file_data.Substring(item.file_data.IndexOf(',') + 1);
                // Pads the text with '=' to a multiple of four so Convert.FromBase64String accepts
                // input sent without padding. A length of 10 gives (4 - 2) % 4 = 2 and grows to
                // 12; a length of 12 gives (4 - 0) % 4 = 0 and is left as it is.
                base64 = base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');
                item.data_image = Convert.FromBase64String(base64);
                // The text form is emptied once it has been decoded, so the inserted row carries
                // the content as bytes in data_image and thumb_data.
                item.file_data = string.Empty;

                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    retVal = db.Insert<QuestionnaireQuestionAnswerAttachment>(item);
                }

                return retVal;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Counts attachment rows for one answer id. The id arrives as text and is parsed first, so
        /// a non-numeric value throws. This method has no catch, so that error and any query error
        /// reach the caller.
        /// </summary>
        public int GetAttachmentCountByQuestionAnswerID(string QuestionAnswerID)
        {
            using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                int questionAnswerID = Int32.Parse(QuestionAnswerID);
                System.String sql =
                    "SELECT count(*) " +
                    "FROM questionnaire_question_answer_attachment " +
                    "WHERE questionnaire_question_answer_id = " + questionAnswerID.ToString();

                // count(*) always yields exactly one row, so index 0 holds the count.
                return db.Query<int>(sql)[0];
            }
        }
		
        /// <summary>
        /// Fetches one attachment by id, limited to the given company by a second equals filter, so
        /// an id that belongs to another company matches nothing.
        /// </summary>
        public QuestionnaireQuestionAnswerAttachmentFile GetQuestionnaireQuestionAnswerAttachmentByAttachmentID(
            string Attachment_ID, int companyID)
        {
            try
            {
                var attachmentID = Int32.Parse(Attachment_ID);
                //Create the filters
                PagingExtender extender = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode()
                        {
                            key = "questionnaire_question_answer_attachment_id",
                            mark = "equals",
                            value = attachmentID.ToString()
                        },
                        new FilterNode()
                        {
                            key = "company_id",
                            mark = "equals",
                            value = companyID.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                dynamic data = new ExpandoObject();


                //Execute the query
                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    data = db.Select<QuestionnaireQuestionAnswerAttachmentFile>(
                        extender.GetExtender<QuestionnaireQuestionAnswerAttachmentFile>(dbType.POSTGRESQL), false);
                }

                // An empty result makes data[0] throw, and the catch turns that into null, the
                // same value a parse failure gives. Neither case is logged.
                return data[0] as QuestionnaireQuestionAnswerAttachmentFile;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
