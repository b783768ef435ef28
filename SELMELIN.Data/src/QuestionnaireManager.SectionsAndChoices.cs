/*
 * Reads questionnaire sections, question groups, point-system rules, choices, subquestions and
 * relation choices from the database, and writes answer-value rows for choices. Most readers fill
 * a PagingExtender with equality filter nodes and pass its extender for the target type to
 * SQLExecute.Select. They open a fresh SQLExecute from ConnectionHelpers.GetConnectionInfo inside
 * a using block. On any exception they log the message, a method label and the key, then return
 * null. A few methods build raw SQL with comma-joined integer id lists and call Query instead. The
 * two writers stamp audit fields from CurrentProfile.LoginUser, upsert rows, and do not catch
 * exceptions, so failures reach the caller.
 */
using System;
using System.Data;
using Binarytree.Data;
using Binarytree.Data.Configuration;
using Binarytree.Data.Extenders;
using Extenders = Binarytree.Data.Extenders;
using Npgsql;
using System.Collections.Generic;
using NpgsqlTypes;
using System.Linq;
using System.Linq.Dynamic;
using System.Dynamic;
using SELMELIN.POCOs;
using SELMELIN.Data.Data_Helpers;
using OfficeOpenXml;
using System.Data.SqlClient;
using BarcodeLib;
using System.Web;
using SELMELIN.Utilities;
using System.Drawing.Imaging;
using Newtonsoft.Json;
using DataAnnotationsExtensions;
using System.Data.Common;
using System.Web.UI.WebControls.WebParts;
using System.Net.NetworkInformation;
using System.Configuration.Provider;
using System.Net.Http;
using System.Net.Http.Headers;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using Microsoft.Win32.TaskScheduler;

namespace SELMELIN.Data
{
    public partial class QuestionnaireManager
    {
        #region QuestionnaireSections
        /// <summary>
        /// Returns the section DTOs whose questionnaire_id equals the given id, null on failure.
        /// </summary>
        public List<QuestionnaireSectionDTO> GetQuestionnaireSectionsDTO(int questionnaire_id)
        {
            try
            {
                // The empty list is only a starting value; on success the caller gets whatever
                // Select returns.
                List<QuestionnaireSectionDTO> lstQ = new List<QuestionnaireSectionDTO>();
                // A filter node is a key, a mark and a string value, so the integer id is passed
                // as text, for example 42 becomes "42".
                Extenders.PagingExtender _pagingExtender = new Extenders.PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<Extenders.FilterNode>() { new Extenders.FilterNode() { key = "questionnaire_id", mark = "equals", value = questionnaire_id.ToString() }},
                    sort = new List<Extenders.SortNode>(),
                    quickFilter = new List<Extenders.FilterNode>()
                };

                // With no braces the using covers only the next statement, so the connection is
                // disposed before the list is returned.
                using (SQLExecute _execObj = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))

                    lstQ = _execObj.Select<QuestionnaireSectionDTO>(_pagingExtender.GetExtender<QuestionnaireSectionDTO>(), false);

                return lstQ;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireSections",
                questionnaire_id.ToString());
                // A null result signals a logged failure, which callers can tell apart from an
                // empty list.
                return null;
            }
        }
        /// <summary>
        /// Same pattern as the DTO lookup, but the filter key is random_questions_pool_id and the
        /// rows map to QuestionnaireSection.
        /// </summary>
        public List<QuestionnaireSection> GetQuestionnaireSectionsByPoolID(int questionnaire_pool_id)
        {
            try
            {
                List<QuestionnaireSection> lstQ = null;
                Extenders.PagingExtender _pagingExtender = new Extenders.PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<Extenders.FilterNode>() { new Extenders.FilterNode() { key = "random_questions_pool_id", mark = "equals", value = questionnaire_pool_id.ToString() }},
                    sort = new List<Extenders.SortNode>(),
                    quickFilter = new List<Extenders.FilterNode>()
                };

                using (SQLExecute _execObj = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))

                    lstQ = _execObj.Select<QuestionnaireSection>(_pagingExtender.GetExtender<QuestionnaireSection>(), false);

                return lstQ;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireSectionsByPoolID",
                questionnaire_pool_id.ToString());
                return null;
            }
        }
        #endregion
        #region Question Groups
        /// <summary>
        /// Returns the question groups of one questionnaire, with a second filter node comparing
        /// is_deleted to the string "false".
        /// </summary>
        public List<QuestionnaireQuestionGroup> GetQuestionnaireQuestionGroups(int questionnaire_id)
        {
            try
            {
                var _pagingExtender = new Extenders.PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<Extenders.FilterNode> { new Extenders.FilterNode { key = "questionnaire_id", mark = "equals", value = questionnaire_id.ToString() }, new Extenders.FilterNode { key = "is_deleted", mark = "equals", value = "false" } },
                    sort = new List<Extenders.SortNode>(),
                    quickFilter = new List<Extenders.FilterNode>()
                };
                // The ExpandoObject is only a placeholder; it is overwritten by the Select result.
                dynamic _data = new ExpandoObject();

                using (var _execObj = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    _data = _execObj.Select<QuestionnaireQuestionGroup>(_pagingExtender.GetExtender<QuestionnaireQuestionGroup>(), false);
                }

                // If the result is not a List of groups, the as-cast yields null and ToList
                // throws, which the catch turns into a logged null. Otherwise ToList hands back a
                // new list.
                return (_data as List<QuestionnaireQuestionGroup>).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnaireQuestionGroups", questionnaire_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Loads a questionnaire's non-deleted rules, then attaches each rule's conditions and its
        /// zero-out question ids before returning them.
        /// </summary>
        public List<PointSystemRule> GetQuestionnairePointSystemRules(int questionnaire_id)
        {
            try
            {
                var _pagingExtender = new Extenders.PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<Extenders.FilterNode> { new Extenders.FilterNode { key = "questionnaire_id", mark = "equals", value = questionnaire_id.ToString() }, new Extenders.FilterNode { key = "is_deleted", mark = "equals", value = "false" } },
                    sort = new List<Extenders.SortNode>(),
                    quickFilter = new List<Extenders.FilterNode>()
                };


                // These stay null when nothing is loaded, which the checks after the using block
                // depend on.
                List<PointSystemRule> rules = null;
                List<PointSystemRuleCondition> details = null;
                List<PointSystemRuleQuestionsZeroSections> ruleAndQuestionZeroOutRelations = null;

                using (var _execObj = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    rules = _execObj.Select<PointSystemRule>(_pagingExtender.GetExtender<PointSystemRule>(), false);
                    // The same extender, with its questionnaire_id and is_deleted filters, is
                    // reused to select conditions mapped to PointSystemRuleCondition.
                    details = _execObj.Select<PointSystemRuleCondition>(_pagingExtender.GetExtender<PointSystemRuleCondition>(), false);
                    // Running the zero-section query only when rules exist keeps the IN list from
                    // being built with no ids.
                    if (rules != null && rules.Count() > 0)
                    {
                        // For rules with rule_id 5 and 8 the list reads IN (5,8), so one query
                        // fetches the relations for every loaded rule.
                        string multiZeroSectionSql = $"SELECT rule_id,questionnaire_question_id FROM questionnaire_point_system_rule_questions_zero_sections WHERE rule_id IN ({string.Join(",", rules.Select(r => r.rule_id))})";
                        ruleAndQuestionZeroOutRelations = _execObj.Query<PointSystemRuleQuestionsZeroSections>(multiZeroSectionSql);
                    }
                }
                // A null or empty rule list is returned as it came, before any condition or
                // relation matching runs.
                if (rules == null || rules.Count == 0)
                    return rules;
                // Matching happens in memory after the connection is closed, pairing rows with
                // their rule by rule_id.
                rules.ForEach(delegate (PointSystemRule r)
                {
                    // FindAll returns a new list, empty when a rule has no conditions.
                    r.Conditions = details.FindAll((PointSystemRuleCondition c) => c.rule_id == r.rule_id);
                    // Only questionnaire_question_id is kept from each matching relation row, so a
                    // rule ends up with a plain list of question ids.
                    r.QuestionsZeroQuestionGroup = ruleAndQuestionZeroOutRelations.Where(rel => rel.rule_id == r.rule_id).Select(z => z.questionnaire_question_id).ToList();
                });
                return rules;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnairePointSystemRules", questionnaire_id.ToString());
                return null;
            }
        }
        #endregion
        /// <summary>
        /// Looks up one section by questionnaire_section_id and returns the first match.
        /// </summary>
        public QuestionnaireSection GetQuestionnaireSection(int questionnaire_section_id)
        {
            try
            {
                Extenders.PagingExtender _pagingExtender = new Extenders.PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<Extenders.FilterNode>() { new Extenders.FilterNode() { key = "questionnaire_section_id", mark = "equals", value = questionnaire_section_id.ToString() }},
                    sort = new List<Extenders.SortNode>(),
                    quickFilter = new List<Extenders.FilterNode>()
                };

                dynamic _data = new ExpandoObject();
                using (SQLExecute _execObj = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    _data = _execObj.Select<QuestionnaireSection>(_pagingExtender.GetExtender<QuestionnaireSection>(), false);
                }

                // FirstOrDefault gives null when no row matches, the same value the catch returns
                // on failure.
                return (_data as List<QuestionnaireSection>).FirstOrDefault();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireSection", questionnaire_section_id.ToString());
                return null;
            }
        }
        #region Question Choice
        /// <summary>
        /// Returns every choice row whose questionnaire_id matches, null on failure.
        /// </summary>
        public List<QuestionnaireQuestionChoice> GetQuestionnaireQuestionChoicesByQuestionnaireID(int questionnaire_id)
        {
            try
            {
                // Page size is 300 here, against 10 in the per-question lookups.
                Extenders.PagingExtender _pagingExtender = new Extenders.PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 300,
                    filter = new List<Extenders.FilterNode>() { new Extenders.FilterNode() { key = "questionnaire_id", mark = "equals", value = questionnaire_id.ToString() }},
                    sort = new List<Extenders.SortNode>(),
                    quickFilter = new List<Extenders.FilterNode>()
                };
                dynamic _data = new ExpandoObject();

                using (SQLExecute _execObj = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    _data = _execObj.Select<QuestionnaireQuestionChoice>(_pagingExtender.GetExtender<QuestionnaireQuestionChoice>(), false);
                }

                // The as-cast returns null rather than throwing when the result is not a List of
                // choices.
                return _data as List<QuestionnaireQuestionChoice>;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireQuestionChoicesByQuestionnaireID", questionnaire_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Returns every subquestion row whose questionnaire_id matches, using the same 300-row
        /// page size as the choice lookup.
        /// </summary>
        public List<QuestionnaireQuestionSubquestion> GetQuestionnaireQuestionSubquestionsByQuestionnaireID(int questionnaireID)
        {
            try
            {
                Extenders.PagingExtender _pagingExtender = new Extenders.PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 300,
                    filter = new List<Extenders.FilterNode>() { new Extenders.FilterNode() { key = "questionnaire_id", mark = "equals", value = questionnaireID.ToString() }},
                    sort = new List<Extenders.SortNode>(),
                    quickFilter = new List<Extenders.FilterNode>()
                };

                dynamic _data = new ExpandoObject();
                using (SQLExecute _execObj = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    _data = _execObj.Select<QuestionnaireQuestionSubquestion>(_pagingExtender.GetExtender<QuestionnaireQuestionSubquestion>(), false);
                }

                return _data as List<QuestionnaireQuestionSubquestion>;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireQuestionSubquestionsByQuestionnaireID", questionnaireID.ToString());
                return null;
            }
        }
        /// <summary>
        /// Returns the choices of a single question, filtered on questionnaire_question_id.
        /// </summary>
        public List<QuestionnaireQuestionChoice> GetQuestionnaireQuestionChoices(int questionnaire_question_id)
        {
            try
            {
                Extenders.PagingExtender _pagingExtender = new Extenders.PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<Extenders.FilterNode>() { new Extenders.FilterNode() { key = "questionnaire_question_id", mark = "equals", value = questionnaire_question_id.ToString() }},
                    sort = new List<Extenders.SortNode>(),
                    quickFilter = new List<Extenders.FilterNode>()
                };
                List<QuestionnaireQuestionChoice> choices = new List<QuestionnaireQuestionChoice>();
                using (SQLExecute _execObj = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                     choices = _execObj.Select<QuestionnaireQuestionChoice>(_pagingExtender.GetExtender<QuestionnaireQuestionChoice>(), false);
                }

                return choices;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireQuestionChoices",
                questionnaire_question_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Returns the subquestions of a single question, filtered on questionnaire_question_id.
        /// </summary>
        public List<QuestionnaireQuestionSubquestion> GetQuestionnaireQuestionSubquestions(int questionID)
        {
            try
            {
                Extenders.PagingExtender _pagingExtender = new Extenders.PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<Extenders.FilterNode>() { new Extenders.FilterNode() { key = "questionnaire_question_id", mark = "equals", value = questionID.ToString() }},
                    sort = new List<Extenders.SortNode>(),
                    quickFilter = new List<Extenders.FilterNode>()
                };

                // The return sits inside the using, so the connection is disposed after Select has
                // produced the list.
                using (SQLExecute _execObj = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    return _execObj.Select<QuestionnaireQuestionSubquestion>(_pagingExtender.GetExtender<QuestionnaireQuestionSubquestion>(), false);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireQuestionSubquestions", questionID.ToString());
                return null;
            }
        }


        /// <summary>
        /// Loads the choices for several questions in one query, then fills each choice's
        /// SubQuestions.
        /// </summary>
        public List<QuestionnaireQuestionChoice> GetQuestionnaireQuestionChoicesByQuestionIDs(List<int> questionnaire_question_ids)
        {
            // The ids are joined with a trailing comma and trimmed below, for example 4 and 7 give
            // "4,7," and then "4,7".
            string joinedIds = string.Empty;            
            foreach (int id in questionnaire_question_ids)
            {
                joinedIds += id + ",";
            }

            // Trimming ending ,
            if(questionnaire_question_ids.Count > 0)
                joinedIds = joinedIds.Remove(joinedIds.Length - 1);

            try
            {
                // The joined ids go straight into an IN clause; they are ints, so only digits,
                // minus signs and commas appear in it.
                string query = $"SELECT * FROM questionnaire_question_choice WHERE questionnaire_question_id IN ({joinedIds})";
                dynamic _data = new ExpandoObject();

                using (SQLExecute _execObj = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    _data = _execObj.Query<QuestionnaireQuestionChoice>(query);
                }

                List<QuestionnaireQuestionChoice> choices = (_data as List<QuestionnaireQuestionChoice>);
                
                // GetQuestionnaireSubQuestions is called once per choice, so a list of n choices
                // makes n further lookups.
                foreach (var choice in choices)
                {
                    choice.SubQuestions = GetQuestionnaireSubQuestions(choice.questionnaire_question_choice_id);
                }
                return choices;
            }
            catch (Exception e)
            {
                // The joined id string is logged as context, so the log shows which questions were
                // asked for.
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireQuestionChoicesByQuestionIDs",
                joinedIds.ToString());
                return null;
            }
        }
        /// <summary>
        /// Makes sure every stored answer set for the choice's question has a value row for this
        /// choice, adding an unselected row where none exists.
        /// </summary>
        public void AddNewQuestionnaireQuestionChoices(QuestionnaireQuestionChoice parameter)
        {
            // The question is loaded first so its questionnaire_question_id selects the answer
            // sets below.
            QuestionnaireQuestion _QuestionnaireQuestion = GetQuestionnaireQuestion(Convert.ToInt32(parameter.questionnaire_question_id));
            List<QuestionnaireQuestionAnswer> _QuestionnaireQuestionAnswers =
                GetQuestionnaireQuestionAnswers(_QuestionnaireQuestion.questionnaire_question_id);
            // Each answer set is checked on its own, and a missing row is added only to the sets
            // that lack it.
            foreach (QuestionnaireQuestionAnswer _QuestionnaireQuestionAnswer in _QuestionnaireQuestionAnswers)
            {
                bool isExist = false;
                // GetQuestionnaireQuestionAnswerInfo is queried by questionnaire_answer_id and its
                // Details list holds the existing value rows.
                foreach (QuestionnaireQuestionAnswer _QuestionnaireQuestionAnswerInfo in GetQuestionnaireQuestionAnswerInfo(_QuestionnaireQuestionAnswer.questionnaire_answer_id))
                {
                    foreach (QuestionnaireQuestionAnswerValue answerValue in _QuestionnaireQuestionAnswerInfo.Details)
                    {
                        // The match compares base_value_id with the choice id, the same field the
                        // row inserted below uses to key the choice.
                        if (answerValue.base_value_id == parameter.questionnaire_question_choice_id)
                            isExist = true;
                    }
                }
                // isExist belongs to each answer set, so a match skips only that set.
                if (!isExist)
                {
                    // A fresh object is created for every insert, so no key that UpSert fills in is
                    // carried into the next pass's upsert.
                    var _QuestionnaireQuestionAnswerValue = new QuestionnaireQuestionAnswerValue();
                    // The new row points at the choice through base_value_id and starts
                    // unselected.
                    _QuestionnaireQuestionAnswerValue.base_value_id = parameter.questionnaire_question_choice_id;
                    _QuestionnaireQuestionAnswerValue.answer_selected = false;
                    _QuestionnaireQuestionAnswerValue.create_date = DateTime.Now;
                    // Creator, last editor and company all come from the logged-in user, and both
                    // timestamps use local time.
                    _QuestionnaireQuestionAnswerValue.create_user = CurrentProfile.LoginUser.person_id;
                    _QuestionnaireQuestionAnswerValue.last_update = DateTime.Now;
                    _QuestionnaireQuestionAnswerValue.last_user = CurrentProfile.LoginUser.person_id;
                    _QuestionnaireQuestionAnswerValue.company_id = CurrentProfile.LoginUser.company;
                    // The row is tied to this answer set through questionnaire_question_answer_id,
                    // not to the answer id used for the lookup.
                    _QuestionnaireQuestionAnswerValue.questionnaire_question_answer_id =
                        _QuestionnaireQuestionAnswer.questionnaire_question_answer_id;
                    // Each insert opens its own connection, so one added row costs one connection.
                    using (SQLExecute _ExecObj = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                    {
                        _QuestionnaireQuestionAnswerValue =
                          _ExecObj.UpSert<QuestionnaireQuestionAnswerValue>(_QuestionnaireQuestionAnswerValue);
                    }
                }
            }
        }
        /// <summary>
        /// Marks every answer-value row that points at the given base_value_id as disabled.
        /// </summary>
        public void DisableChoicesFromQuestionnaireAnswers(int base_value_id)
        {
            // Every column is selected so that each row can be written back whole by UpSert.
            var sql = $"select * from questionnaire_question_answer_value where base_value_id = {base_value_id}";

            var choices = new List<QuestionnaireQuestionAnswerValue>();

            // The read uses its own connection, closed before the updates start.
            using (SQLExecute _ExecObj = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                choices = _ExecObj.Query<QuestionnaireQuestionAnswerValue>(sql);


            // One connection serves all the updates; with no matching rows the loop does nothing.
            using (SQLExecute _ExecObj = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
            {
                foreach (var choice in choices)
                {
                    // Only is_disabled is changed, and the other fields go back as they were read.
                    choice.is_disabled = true;
                    _ExecObj.UpSert<QuestionnaireQuestionAnswerValue>(choice);
                }
            }
        }
        #endregion



        #region Subquestion Related Question/choices

        /// <summary>
        /// Returns the relation-choice rows for the given relationship ids in one query.
        /// </summary>
        public List<QuestionnaireRelationChoice> GetQuestionnaireRelationChoicesByRelationsIDs(List<int> questionnaire_relations_ids)
        {
            try
            {
                // An empty id list returns an empty list at once, so no query with an empty IN
                // list is sent.
                if (questionnaire_relations_ids.Count == 0)
                    return new List<QuestionnaireRelationChoice>();

                // The ids are comma-joined into the IN clause, for example 3 and 9 give in (3,9).
                string sql = $@"select * from questionnaire_related_question_choice where questionnaire_relationship_id in ({string.Join(",", questionnaire_relations_ids)});";


                using (SQLExecute _execObj = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))

                    return _execObj.Query<QuestionnaireRelationChoice>(sql);
            }
            catch (Exception e)
            {
                // The failing id list is logged comma-joined, the same way it was written into the
                // query.
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireRelationChoicesByRelationsIDs",
                string.Join(",", questionnaire_relations_ids));
                return null;
            }
        }

        #endregion
    }
}
