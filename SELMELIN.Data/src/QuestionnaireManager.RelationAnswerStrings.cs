/*
 * Turns one stored questionnaire answer into display text, picking a branch by the question's type
 * and by whether it draws its options from a master list. Choice, date, boolean and number answers
 * are formatted from the answer details alone. Master-list items, company POIs and people are
 * first looked up by id with a SQL query through SQLExecute, and the fetched rows are then matched
 * back to the details. Branches that find nothing to show return a fixed message.
 */
using Binarytree.Data;
using Newtonsoft.Json;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace SELMELIN.Data {
    public partial class QuestionnaireManager {
        /// <summary>
        /// The result starts empty and stays empty when no branch matches the question type. The
        /// Text, Date, Boolean and Slider branches read Details[0], so they expect at least one
        /// detail and throw on an empty list.
        /// </summary>
        public string GetRelationAnswerString(QuestionnaireRelation relation, QuestionnaireRelationAnswer answer) {
            string ret = string.Empty;
            // HTML
            if (relation.question_type == (int)QuestionType.Text) {
                ret = answer.Details[0].answer_text;
            }
            // MULTI SELECT
            else if(relation.question_type == (int)QuestionType.MultipleMany && relation.master_list_id == 0) {
                // Selected details' base_value_ids are matched against the relation's own choice
                // ids, and the descriptions are joined with commas in Choices order, not selection
                // order. For example, with choices 5 "Red" and 7 "Blue" and both selected, the
                // result is "Red,Blue".
                if (answer.Details.Where(x => x.answer_selected).Count() > 0) {
                    ret = string.Join(",", relation.Choices.Where(c => answer.Details.Where(a => a.answer_selected).Select(a => a.base_value_id).Any(d => d == c.questionnaire_relationship_choice_id)).Select(b => b.description));
                }
                else {
                    ret = "Not answered";
                }
            }
            else if(relation.question_type == (int)QuestionType.MultipleMany && relation.master_list_id != 0) {
                if (answer.Details.Where(x => x.answer_selected).Count() > 0) {
                    // The id list holds every detail's base_value_id, selected or not, and the
                    // company filter keeps items to the relation's company. Narrowing to selected
                    // ids happens only after the rows come back.
                    string sql = string.Format(
                        @"select mli.id,mli.code,mli.title as description from master_list_header mlh
									join master_list_item mli on mlh.id=mli.master_list_id
									where mlh.company_id={0} AND mli.id in ({1});",
                    relation.company_id,
                    string.Join(",", answer.Details.Select(a => a.base_value_id.ToString())));
                    List<Generic_ListItem> tempList = null;
                    // The using block disposes the executor as soon as the query returns, so the
                    // matching below works on the in-memory list only.
                    using(var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
                        tempList = sqlE.Query<Generic_ListItem>(sql);
                    }
                    // Rows keep the query's order, and each becomes "code - description", joined
                    // with ". ". For example, selected items coded A "Alpha" and B "Beta" give "A
                    // - Alpha. B - Beta".
                    ret = string.Join(". ", tempList.Where(x => answer.Details.Any(d => d.answer_selected && d.base_value_id == x.id)).Select(i => i.code + " - " + i.description).ToArray());
                    
                    
                }
                else {
                    ret = "Not answered";
                }
            }
            // DROPDOWN 
            else if(relation.question_type == (int)QuestionType.MultipleSingle && relation.master_list_id == 0) {
                if (answer.Details.Where(x => x.answer_selected).Count() > 0) {
                    // Only the first selected detail is used. First() throws when no choice has
                    // that id, so a selected id missing from Choices fails instead of returning a
                    // message.
                    ret = relation.Choices.Where(c => c.questionnaire_relationship_choice_id == answer.Details.Where(x => x.answer_selected).Select(x => x.base_value_id).FirstOrDefault()).First().description;
                }
                else {
                    ret = "Not answered";
                }
            }
            else if (relation.question_type == (int)QuestionType.MultipleSingle && relation.master_list_id != 0) {
                if (answer.Details.Where(x => x.answer_selected).Count() > 0) {
                    string sql = string.Format(
                        @"select mli.id,mli.code,mli.title as description from master_list_header mlh
									join master_list_item mli on mlh.id=mli.master_list_id
									where mlh.company_id={0} AND mli.id in ({1});",
                    relation.company_id,
                    string.Join(",", answer.Details.Select(a => a.base_value_id.ToString())));
                    List<Generic_ListItem> tempList = null;
                    using(var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
                        tempList = sqlE.Query<Generic_ListItem>(sql);
                    }
                    // This is the same lookup as the multi-select master-list branch, so if
                    // several details are selected, they all appear joined with ". ".
                    ret = string.Join(". ", tempList.Where(x => answer.Details.Any(d => d.answer_selected && d.base_value_id == x.id)).Select(i => i.code + " - " + i.description).ToArray());
                   
                   


                }
                else {
                    ret = "Not answered";
                }
            }
            // DATE FIELD
            else if(relation.question_type == (int)QuestionType.Date) {
                if (answer.Details[0].answer_date.HasValue) {
                    // ToShortDateString formats with the current culture, so the text depends on
                    // the thread's culture settings.
                    ret = answer.Details[0].answer_date.Value.ToShortDateString();
                }
                else {
                    ret = "Not answered";
                }
            }
            // BOOLEAN
            else if (relation.question_type == (int)QuestionType.Boolean) {
                if (answer.Details[0].answer_boolean.HasValue) {
                    // A bool's ToString gives "True" or "False".
                    ret = answer.Details[0].answer_boolean.Value.ToString();
                }
                else {
                    ret = "Not answered";
                }
            }
            // INTEGER
            else if(relation.question_type == (int)QuestionType.Slider) {
                if (answer.Details[0].answer_integer.HasValue) {
                    ret = answer.Details[0].answer_integer.Value.ToString();
                    
                }
                else {
                    ret = "Not answered";
                }
            }
            // DATE RANGE
            else if(relation.question_type == (int)QuestionType.DateRange) {
                // value_type 1 marks the start detail and 2 the end. First() throws if either
                // detail is missing, even when the other holds a date.
                var dateFrom = answer.Details.Where(x => x.value_type == 1).First().answer_date; // from
                var dateTo= answer.Details.Where(x => x.value_type == 2).First().answer_date; // to
                if(!dateFrom.HasValue && !dateTo.HasValue) {
                    ret = "Not answered";
                }
                else {
                    // With only an end date, the text starts with the separator, for example " --
                    // " followed by the date. With only a start date, there is no separator.
                    if (dateFrom.HasValue) {
                        ret = dateFrom.Value.ToShortDateString();
                    }
                    if (dateTo.HasValue) {
                        ret += " -- " + dateTo.Value.ToShortDateString();
                    }
                }
                
            }
            // INTEGER RANGE
            else if(relation.question_type == (int)QuestionType.RangeSlider) {
                // This works like the date range. For example, from 3 and to 8 give "3 -- 8", and
                // only to = 8 gives " -- 8".
                int? from = answer.Details.Where(x => x.value_type == 1).First().answer_integer;
                int? to = answer.Details.Where(x => x.value_type == 2).First().answer_integer;
                
                if(!from.HasValue && !to.HasValue) {
                    ret = "Not answered";
                }
                else {
                    if (from.HasValue) {
                        ret = from.ToString();
                    }
                    if (to.HasValue) {
                        ret += " -- " + to.ToString();
                    }
                }
            }
            // MULTI INTEGER
            else if (relation.question_type == (int)QuestionType.MultipleValue && relation.master_list_id == 0) {
                // Only strictly positive values count, so all-zero or all-empty details take the
                // message branch. If the count is positive but Choices is null, the result stays
                // empty.
                int count = answer.Details.FindAll(x => x.answer_integer.HasValue).Where(x => x.answer_integer > 0).Count();
                if (count > 0) {
                    if (relation.Choices != null) {
                        relation.Choices.ForEach(c => {
                            // A choice with no detail for its id is shown as "No answer given". Each
                            // entry starts with a space, so the result has a leading space.
                            int? value = answer.Details.Find(d => d.base_value_id == c.questionnaire_relationship_choice_id)?.answer_integer;
                            if (value.HasValue) {
                                ret += " " + c.description + " : " + value.Value.ToString();
                            }
                            else {
                                ret += " " + c.description + " : No answer given";
                            }
                        });
                    }
                }
                else {
                    ret = "All values where 0.";
                }
            }
            else if(relation.question_type == (int)QuestionType.MultipleValue && relation.master_list_id != 0) {
                // The positive-value count only gates the lookup. The listing below also includes
                // zero and negative values.
                int count = answer.Details.Where(x => x.answer_integer.HasValue).Where(x => x.answer_integer > 0).Count();
                if(count > 0) {
                    string sql = string.Format(
                        @"select mli.id,mli.code,mli.title as description from master_list_header mlh
									join master_list_item mli on mlh.id=mli.master_list_id
									where mlh.company_id={0} AND mli.id in ({1});",
                relation.company_id,
                string.Join(",", answer.Details.Select(a => a.base_value_id.ToString())));
                    List<Generic_ListItem> tempList = null;
                    using(var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
                        tempList = sqlE.Query<Generic_ListItem>(sql);
                    }
                    // Entries follow Details order. A detail whose id has no fetched item is
                    // skipped silently. Each entry is "code-description : value. ", so the text
                    // ends with ". ". For example, code X titled "Pay" with 2 gives "X-Pay : 2. ".
                    var answerValues = answer.Details.Where(x => x.answer_integer.HasValue).ToList();
                    answerValues.ForEach(d => {
                        Generic_ListItem item = tempList.FirstOrDefault(i => i.id == d.base_value_id);
                        if (item != null) {
                            ret = ret + item.code + "-" + item.description + " : " + d.answer_integer.ToString() + ". ";
                        }
                    });
                }
                else {
                    ret = "No choices were made by the user!";
                }
            }
            // MULTI SELECT POI
            else if(relation.question_type == (int)QuestionType.SinglePoi) {
                // Ids above zero decide whether anything was chosen. The query still receives
                // every detail's id, zeros included.
                int count = answer.Details.FindAll(x => x.base_value_id != 0).Where(x => x.base_value_id > 0).Count();
                if(count > 0) {
                    string sql = string.Format(
                        @"select distinct id , description from company_poi
									where id in ({0});",
                    string.Join(",", answer.Details.Select(a => a.base_value_id.ToString())));
                    List<Generic_ListItem> tempList = null;
                    using(var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
                        tempList = sqlE.Query<Generic_ListItem>(sql);
                    }

                    // Descriptions are appended in Details order with no separator between them.
                    // Ids not returned by the query add nothing.
                    answer.Details.Where(x => x.base_value_id != 0).ToList().ForEach(d => {
                        Generic_ListItem item = tempList.FirstOrDefault(i => i.id == d.base_value_id);
                        if (item != null) {
                            ret += item.description; 
                        }
                    });
                }
                else {
                    ret = "No choices were made by the user!";
                }
            }
            // MULTI SELECT MATRIX EMPLOYEE
            // SINGLE SELECT EMPLOYEE
            else if(relation.question_type == (int)QuestionType.SingleUser || relation.question_type == (int)QuestionType.MultipleUser) {
                // SingleUser and MultipleUser share this path. The person's username is fetched as
                // the description and the employee code as the code.
                int count = answer.Details.FindAll(x => x.base_value_id != 0).Where(x => x.base_value_id > 0).Count();
                if (count > 0) {
                    string sql = string.Format(
                        @"select distinct person_id as id , username as description, employee_code as code from person
									where person_id in ({0});",
                    string.Join(",", answer.Details.Select(a => a.base_value_id.ToString())));
                    List<Generic_ListItem> tempList = null;
                    using(var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
                        tempList = sqlE.Query<Generic_ListItem>(sql);
                    }

                    // Each matched person adds "code-username / ", so the text ends with " / ".
                    // Details whose id has no person row are skipped.
                    answer.Details.Where(x => x.base_value_id != 0).ToList().ForEach(d => {
                        Generic_ListItem item = tempList.FirstOrDefault(i => i.id == d.base_value_id);
                        if (item != null) {
                            ret = ret + item.code + "-" + item.description + " / ";
                        }
                    });
                }
                else {
                    ret = "No choices were made by the user!";
                }
            }
            // This returns the text built by whichever branch ran, or the empty string when the
            // question type matched none of them.
            return ret;
        }
    }
}
