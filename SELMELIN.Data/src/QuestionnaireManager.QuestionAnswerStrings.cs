/*
 * Turns questionnaire data into display text and checks who a questionnaire targets.
 * IsPersonInUserTargets matches a person against a comma-separated target list by user, role or
 * tag. SetQuestionProperties and SetRelationProperties fill display fields on objects the caller
 * passes in; they read master list descriptions through a listManager built on this class's db.
 * GetQuestionAnswerString builds readable text for one answer according to the question type, and
 * it queries master list items for list-backed questions. GetQuestionnaireRenderType reads the
 * render type from the questionnaire header.
 */
using SELMELIN.POCOs;
using SELMELIN.Data.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using Newtonsoft.Json;

namespace SELMELIN.Data
{
    public partial class QuestionnaireManager
    {
        /// <summary>
        /// Targets are tokens of the form "u_&lt;personID&gt;", "r_&lt;storeRoleID&gt;" or
        /// "t_&lt;tagID&gt;", and a match of any kind returns true. For example, "r_9,t_3" with
        /// storeRoleID 2 is true only if tag 3's persons include personID.
        /// </summary>
        public bool IsPersonInUserTargets(string userTargets, int personID, int storeRoleID, int companyID, int storeID)
        {
            try
            {
                List<int> tagIDs = new List<int>();
                List<int> tagPersons = new List<int>();
                // Tokens are compared exactly and are not trimmed, so in "u_5, r_2" the second
                // token is " r_2" and never matches a role.
                List<string> targets = userTargets.Split(',').ToList<string>();
                CompanyManager cm = new CompanyManager(db);
                string pid = "u_" + personID.ToString();
                string rid = "r_" + storeRoleID.ToString();
                foreach (var t in targets)
                {
                    // Only "t_" tokens are parsed. Replace removes every "t_" in the token, and a
                    // remainder that isn't an integer throws, which the catch turns into false.
                    if(t.StartsWith("t_"))
                    {
                        tagIDs.Add(int.Parse(t.Replace("t_", "")));
                    }
                }
                foreach(var tagID in tagIDs)
                {
                    // Each tag needs one GetPersonsByTagInStore call with companyID. Persons from
                    // all tags are collected in one list, and duplicates are kept.
                    tagPersons.AddRange(cm.GetPersonsByTagInStore(companyID, tagID));
                }
                if (targets.Any(t => t == pid) || targets.Any(t => t == rid) || tagPersons.Any(t => t == personID))
                {
                    return true;
                }
                else return false;
            }
            catch (Exception ex)
            {
                // Any exception, including one from a null userTargets, is logged with the person
                // and the targets, and the person is then treated as not targeted.
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:IsPersonInUserTargets",
                    "PersonID: " + personID.ToString() + " | userTargets:" + userTargets);

                return false;
            }

        }

        /// <summary>
        /// Returns 0 both when no header is found and when the lookup throws, so callers cannot
        /// tell these cases apart.
        /// </summary>
        public int GetQuestionnaireRenderType(int questionnaireID, string language)
        {
            try
            {
                var ret = GetQuestionnaireHeader(questionnaireID, language);
                return ret != null ? ret.render_type : 0;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnaireRenderType",
                                        "QuestionnaireID: " + questionnaireID.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Gives each question the code "&lt;section&gt;.&lt;question&gt;". Sections are walked in
        /// order_no order, and within each section its questions are walked in order_no order. For
        /// example, the third question of the second section gets "2.3". Questions whose section id
        /// matches no section get no code.
        /// </summary>
        public void SetQuestionProperties(List<QuestionnaireQuestion> questions, List<QuestionnaireSection> sections, List<Generic_ListItem> questionTypes , int companyID)
        {
            int sectionCounter = 0;
            listManager lmanager = new listManager(this.db);

            List<Generic_ListItem> listsList = lmanager.GetMasterListsDescription(companyID);
            // Top-level sections (parent_section_id 0) and the full list go to SetSectionNumbering
            // before the codes are set here.
            var parentSections = sections.Where(s => s.parent_section_id == 0).ToList<QuestionnaireSection>();
            SetSectionNumbering(parentSections, sections);
            // sectionCounter counts every section, child sections included, so a child section
            // takes the next number in order_no order rather than a number under its parent.
            foreach (var s in sections.OrderBy(s => s.order_no))
            {
                sectionCounter++;
                int questionCounter = 0;
                if (questions != null)
                {
                    // Sorting builds a new list each time, so the caller's list keeps its own
                    // order.
                    var sorted = questions.OrderBy(q => q.order_no).ToList();
                    foreach (var question in sorted)
                    {
                        if (question.questionnaire_section_id == s.questionnaire_section_id)
                        {
                            questionCounter++;
                            question.questionCode = String.Format("{0}.{1}", sectionCounter, questionCounter);
                            // A type of 0 or less gives an empty description. A positive type
                            // takes its description from the questionTypes entry with the same id.
                            if (question.question_type > 0)
                            {
                                question.question_type_descr = questionTypes.FirstOrDefault(t => t.id == question.question_type).description;
                            }
                            else question.question_type_descr = string.Empty;

                            if (question.questionnaire_section_id != 0)
                            {
                                // The title comes from the first section with the question's
                                // section id, which is s when section ids are unique.
                                question.question_section_descr = sections.FirstOrDefault(sec => sec.questionnaire_section_id == question.questionnaire_section_id).title;
                            }
                            else question.question_section_descr = string.Empty;

                            // A question with master_list_id 0 or less keeps its existing
                            // master_list_description.
                            if (question.master_list_id > 0)
                            {
                                // An empty or null list, or one without this id, gives
                                // "List not found".
                                var masterList = listsList?.FirstOrDefault(l => l.id == question.master_list_id);
                                question.master_list_description = masterList != null ? masterList.description : "List not found";
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Same master list description rule as for questions.
        /// </summary>
        public void SetRelationProperties(List<POCOs.QuestionnaireRelation> relations, List<Generic_ListItem> questionTypes, int companyID)
        {
            listManager lmanager = new listManager(this.db);

            // Master list descriptions are read once per call for companyID and then looked up in
            // memory for each relation.
            List<Generic_ListItem> listsList = lmanager.GetMasterListsDescription(companyID);

            foreach (var relation in relations)
            {
                if (relation.master_list_id > 0)
                {
                    var masterList = listsList?.FirstOrDefault(l => l.id == relation.master_list_id);
                    relation.master_list_description = masterList != null ? masterList.description : "List not found";
                }
            }
        }
        /// <summary>
        /// Checks question_type against each QuestionType case in turn, and a matching branch sets
        /// ret or appends to it. A type that no branch handles returns an empty string.
        /// Single-value types read Details[0], so answer.Details must hold at least one entry for
        /// them.
        /// </summary>
        public string GetQuestionAnswerString(QuestionnaireQuestion question, POCOs.QuestionnaireQuestionAnswer answer)
        {
            string ret = string.Empty;
            if (question.question_type == (int)QuestionType.Text)
            {
                ret = answer.Details[0].answer_text;
            }

            if (question.question_type == (int)QuestionType.MultipleMany && question.master_list_id == 0)//multiple choice
            {


                if (answer.Details.Count(x => x.answer_selected) > 0)
                {
                    // Keeps the choices whose id is among the selected details' base_value_id, in
                    // the order of question.Choices, and joins their descriptions with "," and no
                    // space. For example, choices [2:"Red", 4:"Blue"] with 4 and 2 selected give
                    // "Red,Blue".
                    ret = string.Join(",", question.Choices.Where(c => answer.Details.Where(a => a.answer_selected).Select(a => a.base_value_id).Any(d => d == c.questionnaire_question_choice_id)).Select(b => b.description));
                }
                else ret = "Not answered";


             

            }

            if (question.question_type == (int)QuestionType.MultipleMany && question.master_list_id != 0)
            {
                if (answer.Details.Count(x => x.answer_selected) > 0)
                {
                    // The query asks for the items of every detail, selected or not, within the
                    // question's company. The mli.title column comes back as description. The
                    // filter after the query keeps only the selected items.
                    string queryList = string.Format(@"select mli.id,mli.code,mli.title as description from master_list_header mlh
												join master_list_item mli on mlh.id=mli.master_list_id
												where mlh.company_id={0} AND mli.id in ({1});", question.company_id, string.Join(",", answer.Details.Select(a => a.base_value_id.ToString())));
                    List<Generic_ListItem> cList;
                    // The connection is opened for this one query and is disposed when the using
                    // block ends.
                    using (var sql = new Binarytree.Data.SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                    {
                        cList = sql.Query<Generic_ListItem>(queryList);
                    }
                    // Each item is shown as "code - description", and items are joined with ". "
                    // in the order the query returned them, for example "A1 - Apples. B2 - Pears".
                    ret = string.Join(". ", cList.Where(x => answer.Details.Any(d => d.answer_selected && d.base_value_id == x.id)).Select(i => i.code + " - " + i.description).ToArray());

                }
                else ret = "Not answered";
            }

            if (question.question_type == (int)QuestionType.MultipleSingle && question.master_list_id == 0)//single choice
            {
                if (answer.Details.Count(x => x.answer_selected) > 0)
                {
                    // Uses the first selected detail's id. That id must match a choice, because
                    // First throws when no choice has it.
                    ret = question.Choices.Where(c => c.questionnaire_question_choice_id == answer.Details.Where(x => x.answer_selected).Select(x => x.base_value_id).FirstOrDefault()).First().description;
                }
                else ret = "Not answered";


            }

            if (question.question_type == (int)QuestionType.MultipleSingle && question.master_list_id != 0)
            {
                // Uses the same query and format as the list-backed multiple-select branch, so
                // several selected details produce several joined items.
                if (answer.Details.Count(x => x.answer_selected) > 0)
                {
                    string queryList = string.Format(@"select mli.id,mli.code,mli.title as description from master_list_header mlh
												join master_list_item mli on mlh.id=mli.master_list_id
												where mlh.company_id={0} AND mli.id in ({1});", question.company_id, string.Join(",", answer.Details.Select(a => a.base_value_id.ToString())));
                    List<Generic_ListItem> cList;
                    using (var sql = new Binarytree.Data.SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                    {
                        cList = sql.Query<Generic_ListItem>(queryList);
                    }
                    ret = string.Join(". ", cList.Where(x => answer.Details.Any(d => d.answer_selected && d.base_value_id == x.id)).Select(i => i.code + " - " + i.description).ToArray());

                }
                else ret = "Not answered";
            }
            if (question.question_type == (int)QuestionType.Date)//date
            {
                if (answer.Details[0].answer_date.HasValue)
                {
                    // Only Details[0] is read, and the short date format follows the current
                    // culture.
                    ret = answer.Details[0].answer_date.Value.ToShortDateString();
                }
                else ret = "Not answered";
            }
            if (question.question_type == (int)QuestionType.Boolean)//bool
            {
                if (answer.Details[0].answer_boolean.HasValue)
                {
                    // A boolean value prints as "True" or "False".
                    ret = answer.Details[0].answer_boolean.Value.ToString();
                }
                else ret = "Not answered";
            }
            if (question.question_type == (int)QuestionType.Slider)//integer
            {
                if (answer.Details[0].answer_integer.HasValue)
                {
                    ret = answer.Details[0].answer_integer.Value.ToString();
                }
                else ret = "Not answered";
            }
            if (question.question_type == (int)QuestionType.DateRange)//date range
            {
                // Needs one detail with value_type 1 (start) and one with value_type 2 (end),
                // because First throws if either is missing. Only a start gives "d1", only an end
                // gives " -- d2", and both give "d1 -- d2".
                var dt1 = answer.Details.Where(x => x.value_type == 1).First().answer_date;
                var dt2 = answer.Details.Where(x => x.value_type == 2).First().answer_date;
                if (!dt1.HasValue && !dt2.HasValue)
                {
                    ret = "Not answered";
                }
                else
                {
                    if (dt1.HasValue)
                    {
                        ret = dt1.Value.ToShortDateString();
                    }
                    if (dt2.HasValue)
                    {
                        ret += " -- " + dt2.Value.ToShortDateString();
                    }
                }

            }
            if (question.question_type == (int)QuestionType.RangeSlider)//integer range
            {
                // Follows the same rules as the date range: 5 and 9 give "5 -- 9", 5 and no end
                // give "5", and no start with 9 gives " -- 9".
                var num1 = answer.Details.Where(x => x.value_type == 1).First().answer_integer;
                var num2 = answer.Details.Where(x => x.value_type == 2).First().answer_integer;
                if (!num1.HasValue && !num2.HasValue)
                {
                    ret = "Not answered";
                }
                else
                {
                    if (num1.HasValue)
                    {
                        ret = num1.ToString();
                    }
                    if (num2.HasValue)
                    {
                        ret += " -- " + num2.ToString();
                    }
                }
            }
            if (question.question_type == (int)QuestionType.MultipleValue && question.master_list_id == 0)//each of multiple choices
            {
                // Builds the text only when some detail holds a positive integer. Then each choice
                // appends " <description> : <value>" with a leading space, so Red=3 with no detail
                // for Blue gives " Red : 3 Blue : No answer given".
                if (answer.Details.FindAll(x => x.answer_integer.HasValue).Count(x => x.answer_integer > 0) > 0)
                {
                    if (question.Choices != null)
                    {
                        question.Choices.ForEach(c =>
                        {
                            // A choice with no detail for its id is shown as "No answer given".
                            var input = answer.Details.Find(d => d.base_value_id == c.questionnaire_question_choice_id)?.answer_integer;
                            if (!input.HasValue)
                            {
                                ret += " " + c.description + " : No answer given";
                            }
                            else ret += " " + c.description + " : " + input.Value.ToString();

                        });
                    }
                }
                else ret = "All values where 0.";
            }

            if (question.question_type == (int)QuestionType.MultipleValue && question.master_list_id != 0)//each of multiple choices
            {
                // Builds the text only when some detail holds a positive integer. After that
                // check, details holding 0 are still listed.
                if (answer.Details.Where(x => x.answer_integer.HasValue).Count(x => x.answer_integer > 0) > 0)
                {
                    string queryList = string.Format(@"select mli.id,mli.code,mli.title as description from master_list_header mlh
												join master_list_item mli on mlh.id=mli.master_list_id
												where mlh.company_id={0} AND mli.id in ({1});", question.company_id, string.Join(",", answer.Details.Select(a => a.base_value_id.ToString())));
                    List<Generic_ListItem> tempList;
                    using (var sql = new Binarytree.Data.SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                    {
                        tempList = sql.Query<Generic_ListItem>(queryList);
                    }

                    // Walks the details that hold an integer, in Details order, and appends
                    // "code-description : value. " for each one. For example, "A1-Apples : 2.
                    // A2-Pears : 0. " ends with a trailing space.
                    answer.Details.Where(x => x.answer_integer.HasValue).ToList<POCOs.QuestionnaireQuestionAnswerValue>().ForEach(d =>
                        {
                            // A detail whose id has no matching item is skipped.
                            var q = tempList.FirstOrDefault(i => i.id == d.base_value_id);
                            if (q != null)
                            {
                                ret += q.code + "-" + q.description + " : " + d.answer_integer.ToString() + ". ";
                            }
                        });


                }
                else ret = "No choices were made by the user!";
            }



            // ret is still empty here if no branch matched the question type.
            return ret;
        }

    }
}
