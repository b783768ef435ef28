/*
 * Reads and writes the data behind questionnaire answers, answer reminders and questionnaire
 * categories, as one part of the partial QuestionnaireManager class. Each method opens its own
 * SQLExecute over ConnectionHelpers.GetConnectionInfo(), runs a filtered Select through a
 * PagingExtender or a hand-built SQL string, and closes the connection before it returns. Failures
 * are caught, logged through ErrorHandler.ErrorLog, and turned into a sentinel value such as
 * false, null or 0, so callers must check results instead of catching. Category rows are also
 * flattened into an ordered dropdown, where each child's text is its full ancestor path joined
 * with " > ".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Configuration;
using Dapper;
using System.Data;
using System.Web;
using System.Web.Script.Serialization;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using System.Dynamic;
using Selmelin.Data.Services;

namespace SELMELIN.Data
{
    public partial class QuestionnaireManager
    {
        /// <summary>
        /// Reports whether a questionnaire answer already exists for this questionnaire, person,
        /// store and iteration. Any error also gives false, so a failed lookup looks the same as a
        /// missing answer.
        /// </summary>
        private bool QuestionnaireAnswerExists(int questionnaire_id, int person_id, int store_id, int quest_iteration, int revision = 0, int revisionFor = 0)
        {
            try
            {


                #region Build extender query
                // The four equality filters are combined into one query, so a row must match all
                // of them to count.
                PagingExtender extender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>{
                        new FilterNode{
                            key = "questionnaire_id",
                            mark = "equals",
                            value = questionnaire_id.ToString()
                        },
                        new FilterNode{
                            key = "person_id",
                            mark = "equals",
                            value = person_id.ToString()
                        },
                        new FilterNode{
                            key = "store_id",
                            mark = "equals",
                            value = store_id.ToString()
                        },
                        new FilterNode{
                            key = "questionnaire_iteration",
                            mark= "equals",
                            value = quest_iteration.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                // The revision filters are added only for a non-zero revision, so the default call
                // matches answers of any revision. When they are added, revisionFor is also
                // matched exactly, including 0.
                if (revision != 0)
                {
                    extender.filter.Add(new FilterNode(revision.ToString(), "revision_number", "equals", ""));
                    extender.filter.Add(new FilterNode(revisionFor.ToString(), "revision_for", "equals", ""));
                }
                #endregion

                // The ExpandoObject is only a placeholder; the Select result replaces it.
                dynamic qh = new ExpandoObject();

                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    qh = execute.Select<QuestionnaireAnswer>(extender.GetExtender<QuestionnaireAnswer>(Binarytree.Data.Enums.dbType.postgreSQL), false);
                }

                // Only whether a first row exists matters. If the result is not a
                // List<QuestionnaireAnswer>, the as cast yields null and FirstOrDefault throws, so
                // the catch returns false.
                return (qh as List<QuestionnaireAnswer>).FirstOrDefault() != null;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:QuestionnaireAnswerExists",
                        questionnaire_id.ToString());
                return false;
            }
        }

        /// <summary>
        /// Same existence check as QuestionnaireAnswerExists, with one more equality filter on
        /// related_entity_code, so answers tied to another related entity do not count.
        /// </summary>
        private bool ExposedQuestionnaireAnswerExists(int questionnaire_id, int person_id, int store_id, int quest_iteration, string relatedCode, int revision = 0, int revisionFor = 0)
        {
            try
            {


                #region Build extender query

                PagingExtender extender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>{
                        new FilterNode{
                            key = "questionnaire_id",
                            mark = "equals",
                            value = questionnaire_id.ToString()
                        },
                        new FilterNode{
                            key = "person_id",
                            mark = "equals",
                            value = person_id.ToString()
                        },
                        new FilterNode{
                            key = "store_id",
                            mark = "equals",
                            value = store_id.ToString()
                        },
                         new FilterNode
                        {
                            key = "related_entity_code",
                            mark = "equals",
                            value = relatedCode
                        },
                        new FilterNode{
                            key = "questionnaire_iteration",
                            mark= "equals",
                            value = quest_iteration.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                // As in the non-exposed check, both revision filters apply only when revision is
                // non-zero.
                if (revision != 0)
                {
                    extender.filter.Add(new FilterNode(revision.ToString(), "revision_number", "equals", ""));
                    extender.filter.Add(new FilterNode(revisionFor.ToString(), "revision_for", "equals", ""));
                }
                #endregion

                dynamic qh = new ExpandoObject();

                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    qh = execute.Select<QuestionnaireAnswer>(extender.GetExtender<QuestionnaireAnswer>(Binarytree.Data.Enums.dbType.postgreSQL), false);
                }

                return (qh as List<QuestionnaireAnswer>).FirstOrDefault() != null;
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as "not found".
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:QuestionnaireAnswerExists",
                        questionnaire_id.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns all reminders for one questionnaire with the highest reminder_id first, or null
        /// on any error.
        /// </summary>
        public List<QuestionnaireAnswerReminder> GetQuestionnaireAnswerRemindersByQuestionnaireID(int questionnaire_id)
        {

            try
            {
                #region Build extender query
                PagingExtender extender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>{
                        new FilterNode{
                            key = "questionnaire_id",
                            mark = "equals",
                            value = questionnaire_id.ToString()
                        }
                    },
                    sort = new List<SortNode> { new SortNode { key = "reminder_id", order = Binarytree.Data.Enums.dbSortDirection.asc } },
                    quickFilter = new List<FilterNode>()
                };
                #endregion

                dynamic qh = new ExpandoObject();

                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    qh = execute.Select<QuestionnaireAnswerReminder>(extender.GetExtender<QuestionnaireAnswerReminder>(Binarytree.Data.Enums.dbType.postgreSQL), false);
                }



                // Re-sorts in memory so the caller sees reminders in descending reminder_id order.
                // For example, rows 3, 7 and 5 come back as 7, 5 and 3.
                return (qh as List<QuestionnaireAnswerReminder>).OrderByDescending(s => s.reminder_id).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnaireAnswerRemindersByQuestionnaireID",
                        questionnaire_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Inserts or updates one reminder through SQLExecute.UpSert and returns what UpSert
        /// returns, or null after logging an error.
        /// </summary>
        public QuestionnaireAnswerReminder SaveQuestionnaireAnswerReminder(QuestionnaireAnswerReminder reminder)
        {
            try
            {
                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return execute.UpSert<QuestionnaireAnswerReminder>(reminder, null);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:SaveQuestionnaireAnswerReminder",
                        "");
                return null;
            }
        }

        /// <summary>
        /// Soft-deletes an answer by setting is_deleted=true; the row stays in questionnaire_answer
        /// and RestoreQuestionnaireAnswer can bring it back. Returns 1 on success and 0 after a
        /// logged error.
        /// </summary>
        public int DeleteQuestionnaireAnswer(QuestionnaireAnswer obj, int companyID)
        {

            try
            {

                // An id of 0 counts as success without touching the database.
                if (obj.questionnaire_answer_id == 0) return 1;

                // The WHERE clause also requires company_id, so an answer id from another company
                // matches no row. That case still returns 1, because the affected row count is
                // never checked.
                string deleteQuery = string.Format("UPDATE questionnaire_answer SET is_deleted=true WHERE company_id={0} AND questionnaire_answer_id={1};",
                                                    companyID,
                                                    obj.questionnaire_answer_id);

                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    execute.Query<int>(deleteQuery);
                }

                return 1;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:DeleteQuestionnaireAnswer",
                    "CompanyID: " + companyID + " |AnswerID: " + obj.questionnaire_answer_id);
                return 0;
            }
        }

        /// <summary>
        /// Mirror of DeleteQuestionnaireAnswer: clears is_deleted for the answer within the given
        /// company. It follows the same rules: an id of 0 returns 1, success returns 1, an error
        /// returns 0.
        /// </summary>
        public int RestoreQuestionnaireAnswer(int answerID, int companyID)
        {

            try
            {

                // A zero id short-circuits to success, exactly as in the delete.
                if (answerID == 0) return 1;

                string deleteQuery = string.Format("UPDATE questionnaire_answer SET is_deleted=false WHERE company_id={0} AND questionnaire_answer_id={1};",
                                                    companyID,
                                                    answerID);

                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    execute.Query<int>(deleteQuery);
                }

                return 1;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:RestoreQuestionnaireAnswer",
                    "CompanyID: " + companyID + " |AnswerID: " + answerID);
                return 0;
            }
        }

        /// <summary>
        /// Returns unfinished answers whose end_date is strictly before today's local date. Answers
        /// of questionnaires that appear in company_task are left out. Returns null on error.
        /// </summary>
        public List<QuestionnaireAnswer> GetQuestionnaireAnswersClosingToday()
        {
            try
            {
                // The date is formatted as yyyy-MM-dd from DateTime.Now, so the cut-off is
                // midnight at the start of today in server local time. For example, on 2 March an
                // answer ending 1 March is returned, but one ending 2 March is not.
                string sql = string.Format(@"select * from questionnaire_answer where finished=false AND end_date < '{0}' AND questionnaire_id not in (select distinct questionnaire_id from company_task);", DateTime.Now.ToString("yyyy-MM-dd"));

                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return execute.Query<QuestionnaireAnswer>(sql);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnaireAnswersClosingToday",
                         "");
                return null;
            }
        }

        /// <summary>
        /// Creates a new answer for a person and store on request. It loads the questionnaire,
        /// optionally checks that the person is a target, creates the answer and then bumps the
        /// questionnaire's requested_answers_count.
        /// </summary>
        public DemandQuestionnaireResponse DemandQuestionnaireAnswer(int questID, int personID, int storeID, int companyID, bool validateTarget = true, int usedForTaskID = 0)
        {
            try
            {
                DemandQuestionnaireResponse result;

                // The header is always loaded with the "en" language code; only its Header fields
                // are used below.
                QuestionnaireInfo questHead = GetQuestionnaireInfo(questID, "en");

                if (questHead == null)
                {
                    return new DemandQuestionnaireResponse("Error Retrieving Questionnaire Information From Server", false);
                }
                else
                {
                    // With validateTarget false the target check is skipped entirely, so any
                    // person and store can get an answer.
                    bool userValidation = validateTarget ? ValidateQuestionnaireTarget(questHead.Header, personID, storeID, companyID) : true;

                    if (!userValidation)
                    {
                        return new DemandQuestionnaireResponse("You Are Not Defined As A Target For This Questionnaire", false);
                    }
                }

                // The related entity code is passed as an empty string, so answers created here
                // are not tied to a related entity. usedForTaskID is passed through unchanged.
                ROQuestionnaireAnswer qa = NewCreateQuestionnaireAnswerOnDemand(questHead, personID, storeID, "", usedForTaskID);

                if (qa != null)
                {
                    // The counter is changed only after an answer was created, and the whole
                    // header is written back with Update. The answer creation and this update use
                    // separate calls, not one transaction.
                    questHead.Header.requested_answers_count++;

                    using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        execute.Update<Questionnaire>(questHead.Header);
                    }

                    // On success the response message carries the new answer id as text, not a
                    // human-readable message.
                    result = new DemandQuestionnaireResponse(qa.questionnaire_answer_id.ToString(), true);
                }
                else
                {
                    result = new DemandQuestionnaireResponse("Error Creating Questionnaire", false);
                }

                return result;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:DemandQuestionnaireAnswer", "QuestID: " + questID.ToString() + "personID: " + personID.ToString() + "StoreID: " + storeID.ToString());
                // An exception returns null rather than a failed DemandQuestionnaireResponse, so
                // callers must handle both null and a false result.
                return null;
            }
        }

        /// <summary>
        /// Lists the answers with the given related entity code in one company. Returns null on
        /// error.
        /// </summary>
        public List<QuestionnaireAnswer> GetQuestionnaireAnswerByRelatedEntityCode(string relatedCode, int companyID)
        {
            try
            {
                PagingExtender extender = new PagingExtender();
                // The code is lower-cased before matching, so stored codes are expected in lower
                // case. A null relatedCode throws here and ends in the catch, which returns null.
                extender.filter.Add(new FilterNode()
                {
                    key = "related_entity_code",
                    mark = "equals",
                    value = relatedCode.ToLower()
                });

                extender.filter.Add(new FilterNode()
                {
                    key = "company_id",
                    mark = "equals",
                    value = companyID.ToString()
                });

                List<QuestionnaireAnswer> result = null;

                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = execute.Select<QuestionnaireAnswer>(extender.GetExtender<QuestionnaireAnswer>(Binarytree.Data.Enums.dbType.postgreSQL), false);
                }

                return result;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireAnswerByRelatedEntityCode", "relatedCode: " + relatedCode);
                return null;
            }
        }

        /// <summary>
        /// Creates a new answer that revises an existing one and returns its id. It returns -3 when
        /// the questionnaire is not published, and null on error.
        /// </summary>
        public int? RequestAnswerRevision(int questAnswerID, int requestingUser, bool exposed = false)
        {
            try
            {
                var questAnsInfo = GetQuestionnaireAnswerInfo(questAnswerID, false);

                // The questionnaire is looked up through the existing answer's questionnaire_id,
                // so a missing answer throws here and ends in the catch.
                var questInfo = GetQuestionnaireInfo(questAnsInfo.QuestionnaireAnswer.questionnaire_id, "EN");

                // Only published questionnaires can be revised; any other status returns -3 before
                // anything is created.
                if (questInfo.Header.status != (int)Enums.QuestionnaireStatusDescr.Published) return -3;

                string error;

                // Revisions always point at the first answer in the chain. For example, if answer
                // 50 is the original and answer 51 has revision_for 50, a revision of 51 gets
                // revisionFor 50, not 51.
                int revisionFor = questAnsInfo.QuestionnaireAnswer.revision_for > 0 ? questAnsInfo.QuestionnaireAnswer.revision_for : questAnsInfo.QuestionnaireAnswer.questionnaire_answer_id;

                int resultID = 0;

                // exposed chooses which creator is used; both get the same person, store,
                // iteration and revisionFor taken from the existing answer.
                if (!exposed)
                {
                    resultID = CreateQuestionnaireAnswerForRevision(questAnsInfo, questInfo, questAnsInfo.QuestionnaireAnswer.person_id, questAnsInfo.QuestionnaireAnswer.store_id, requestingUser, questAnsInfo.QuestionnaireAnswer.questionnaire_iteration, revisionFor, out error);
                }
                else
                {
                    resultID = CreateExposedQuestionnaireAnswerForRevision(questAnsInfo, questInfo, questAnsInfo.QuestionnaireAnswer.person_id, questAnsInfo.QuestionnaireAnswer.store_id, requestingUser, questAnsInfo.QuestionnaireAnswer.questionnaire_iteration, revisionFor, out error);
                }


                // The activity is logged after the revision attempt, whatever resultID came back.
                ActivityService activityService = new ActivityService(0,"");
                activityService.LogActivity(11, 1);
                return resultID;

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:RequestAnswerRevision", "QuestionnaireID: " + questAnswerID.ToString());
                return null;
            }
        }
        /// <summary>
        /// Builds a flat dropdown of the company's non-deleted categories in tree order. Each
        /// top-level category is followed depth-first by its descendants, and siblings are ordered
        /// by their order column.
        /// </summary>
        public List<Generic_DropdownList> GetProductCategoriesBreadcrumb(int companyID, int excludeProductCategoryId, bool isPublishedOnly)
        {
            List<Generic_DropdownList> result = new List<Generic_DropdownList>();
            List<QuestionnaireCategory> prodCats;
            // The table has no publish status, so isPublishedOnly reads the same rows. "order" is a
            // reserved word in SQL, so the column name is double-quoted.
            string sql = String.Format(@"SELECT questionnaire_category_id,parent_id,description,"+'"'+"order"+'"'+@",company_id
							FROM questionnaire_category WHERE company_id={0} AND is_deleted=false", companyID);


            using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                prodCats = execute.Query<QuestionnaireCategory>(sql).ToList<QuestionnaireCategory>();
            }

            // Only categories with parent_id 0 start the walk. A category whose parent chain never
            // reaches 0 is never listed.
            List<QuestionnaireCategory> firstChildren = prodCats.Where(x => x.parent_id == 0).OrderBy(x => x.order).ToList<QuestionnaireCategory>();

            if (firstChildren != null && firstChildren.Count > 0)
            {
                foreach (QuestionnaireCategory child in firstChildren)
                {
                    // Skipping the excluded category also skips its whole subtree, because the
                    // recursion below is not entered for it.
                    if (child.id != excludeProductCategoryId)
                    {
                        // Top-level entries use their plain description; only descendants get the
                        // " > " path built by getChildBreadcrumbDescription.
                        result.Add(new Generic_DropdownList()
                        {
                            value = child.id,
                            text = child.description
                        });

                        getChildrenBreadcrumb(result, prodCats, child.id, excludeProductCategoryId);
                    }
                }

            }

            return result;
        }

        /// <summary>
        /// Appends the children of parentId to result in order, each followed by its own
        /// descendants, and returns the same list it was given. For example, with A(1), B(2, parent
        /// 1) and C(3, parent 2), the entries after "A" are "A &gt; B" and then "A &gt; B &gt; C".
        /// Excluding 2 drops both B and C.
        /// </summary>
        private List<Generic_DropdownList> getChildrenBreadcrumb(List<Generic_DropdownList> result, List<QuestionnaireCategory> allCategories
                                , int parentId, int excludeProductCategoryId)
        {
            // Children are re-filtered from the full list on every call, so the work grows with
            // the number of categories times the number of visited nodes.
            List<QuestionnaireCategory> children = allCategories.Where(x => x.parent_id == parentId).OrderBy(x => x.order).ToList<QuestionnaireCategory>();

            if (children != null && children.Count > 0)
            {
                foreach (QuestionnaireCategory child in children)
                {
                    if (child.id != excludeProductCategoryId)
                    {
                        result.Add(new Generic_DropdownList()
                        {
                            value = child.id,
                            text = getChildBreadcrumbDescription(child.description, child, allCategories)
                        });

                        getChildrenBreadcrumb(result, allCategories, child.id, excludeProductCategoryId);
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Builds the breadcrumb text by walking up through parents and prefixing each ancestor's
        /// description. This ignores the excluded id, so a category's path always shows all of its
        /// ancestors.
        /// </summary>
        private string getChildBreadcrumbDescription(string description, QuestionnaireCategory child
                                                    , List<QuestionnaireCategory> allProductCategories)
        {
            // A parent_id of 0 ends the walk; that category's description becomes the start of the
            // path.
            if (child.parent_id != 0)
            {
                QuestionnaireCategory parent = allProductCategories.Where(x => x.id == child.parent_id).FirstOrDefault();
                // If the parent id is not in the loaded list, the walk stops there and the path
                // begins at the current description.
                if (parent != null)
                {
                    description = getChildBreadcrumbDescription(parent.description, parent, allProductCategories) + " > " + description;
                }
            }

            return description;
        }

        /// <summary>
        /// Returns the company's questionnaires that list category_id among their categories, as
        /// dropdown entries of questionnaire_id and title.
        /// </summary>
        public List<Generic_DropdownList> GetQuestionnaireByCategoryId(int company_id, int category_id, bool isPublishedOnly)
        {
            List<Generic_DropdownList> result = new List<Generic_DropdownList>();
            List<AvailableQuestionnaireInfo> prodQts;

            string sql = "";
            
                // categories holds the questionnaire's category ids, separated by commas.
                sql = string.Format(@"SELECT ma.questionnaire_id, ma.title  FROM questionnaire ma  WHERE ma.company_id = {0} AND @category_id::text = any(string_to_array(replace(ma.categories, ' ', ''), ','));",
                                                                            company_id);
            

            // This method uses a connection from ConnectionHelpers with Dapper's Query, not
            // SQLExecute. It has no try/catch, so database errors reach the caller.
            using (var conn = ConnectionHelpers.GetConnectionInfo().Connection)
            {
                prodQts = conn.Query<AvailableQuestionnaireInfo>(sql, new { category_id }).ToList<AvailableQuestionnaireInfo>();
            }


            foreach (AvailableQuestionnaireInfo child in prodQts)
            {
                result.Add(new Generic_DropdownList()
                {
                    value = child.questionnaire_id,
                    text = child.title
                });
            }

            return result;
        }




        /// <summary>
        /// Validates one category, then inserts or updates it through SelmelinBaseEntity.UpSert
        /// with the acting person and company.
        /// </summary>
        public QuestionnaireCategory SaveQuestionnaireCategory(QuestionnaireCategory category, int person_id, int company_id, string language, string page_code)
        {
            // When validation fails, the category is returned unchanged and nothing is saved, so a
            // caller cannot tell this apart from success by the return value alone.
            if (!ValidationHelpers.Validate(category, language, company_id, ValidationType.QuestionnaireCategory))
            {
                return category;
            }
            try
            {
                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // A database error is logged and gives null instead of the category.
                    return SelmelinBaseEntity.UpSert<QuestionnaireCategory>(execute, person_id, company_id, category, null);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:SaveQuestionnaireCategory",
                        "");
                return null;
            }
        }


        /// <summary>
        /// Saves a list of categories only if every one passes list validation. If any fails, none
        /// is saved and the input list is returned as it is.
        /// </summary>
        public List<QuestionnaireCategory> SaveQuestionnaireCategories(List<QuestionnaireCategory> obj, int person_id, int company_id, string language, string page_code)
        {
            List<QuestionnaireCategory> result = new List<QuestionnaireCategory>();
            bool validRows = true;
            // All items are validated before any save, so one invalid row cannot leave a
            // half-saved list.
            foreach (QuestionnaireCategory category in obj)
            {
                if (!ValidationHelpers.Validate(category, language, company_id, ValidationType.ListOfQuestionnaireCategory))
                {
                    validRows = false;
                }
            }
            if (!validRows)
            { return obj; }

            foreach (QuestionnaireCategory category in obj)
            {
                // Each save validates again with the single-category rule. A failed save adds null
                // at that position, so the result keeps the input order and length.
                result.Add(SaveQuestionnaireCategory(category, person_id, company_id, language, page_code));
            }
            return result;
        }

        /// <summary>
        /// Deletes a category row through SQLExecute.Delete. This is a hard delete, unlike the
        /// is_deleted flag used for answers and filtered in the breadcrumb query. Returns 1 on
        /// success and 0 after a logged error.
        /// </summary>
        public int DeleteQuestionnaireCategory(QuestionnaireCategory obj)
        {

            try
            {

                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    // A null category gives 1 without deleting anything, though a connection is
                    // still opened.
                    if (obj != null)
                    {
                        execute.Delete<QuestionnaireCategory>(obj);
                    }

                }
                return 1;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:DeleteQuestionnaireCategory",
                    "");
                return 0;
            }
        }

        /// <summary>
        /// Returns every category row with no company or is_deleted filter, or null on error.
        /// </summary>
        public List<QuestionnaireCategory> GetListOfQuestionnaireCategories()
        {

            try
            {
                #region Build extender query

                PagingExtender extender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                #endregion

                dynamic qh = new ExpandoObject();

                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    qh = execute.Select<QuestionnaireCategory>(extender.GetExtender<QuestionnaireCategory>(Binarytree.Data.Enums.dbType.postgreSQL), false);
                }






                return qh as List<QuestionnaireCategory>;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetListOfQuestionnaireCategories",
                        "Something is wrong");
                return null;
            }
        }

        /// <summary>
        /// Returns the categories of one company, or null on error. Unlike the breadcrumb query,
        /// rows marked is_deleted are not filtered out.
        /// </summary>
        public List<QuestionnaireCategory> GetQuestionnaireCategories(int company_id)
        {
            try
            {
                #region Build extender query

                PagingExtender extender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> { 
                    new FilterNode { key="company_id", mark="equals", value = company_id.ToString() }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                #endregion

                dynamic qh = new ExpandoObject();

                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    qh = execute.Select<QuestionnaireCategory>(extender.GetExtender<QuestionnaireCategory>(Binarytree.Data.Enums.dbType.postgreSQL), false);
                }

                // The as cast gives null if Select returns something other than a
                // List<QuestionnaireCategory>.
                return qh as List<QuestionnaireCategory>;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnaireCategories",
                    company_id.ToString());
                return null;
            }
        }


    }
}
