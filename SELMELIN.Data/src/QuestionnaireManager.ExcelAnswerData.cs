/*
 * Rewrites each row of a dynamic result set in place, replacing stored answer codes with readable
 * text. One SQLExecute connection is opened for the whole loop and reused for per-row lookups.
 * Choice questions get the choice description, multiple-values questions get "description : value"
 * lines, and revised rows get the reviser's username and full name. Every row also receives a
 * string copy of its answer date.
 */
using Binarytree.Data;
using Microsoft.Win32;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Timers;
using SELMELIN.POCOs.Profile;

namespace SELMELIN.Data
{
    public partial class QuestionnaireManager
    {
        /// <summary>
        /// Query is passed by ref, but only members of its rows are changed. Each row must expose
        /// question_type, answer, questionnaire_question_answer_id, revised_by and
        /// question_answer_date, because dynamic member reads are resolved at runtime.
        /// </summary>
        public static void TransformExcelDataForQuestionnaireAnswers(ref dynamic Query)
        {
            using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) 
            {
                foreach (var excelrow in Query)
                {
                    if ((excelrow.question_type == "multiplemany" ||
                        excelrow.question_type == "multiplesingle") &&
                        excelrow.answer != "")
                    {
                        dynamic ExcelAnswerValues = new ExpandoObject();

                        long choiceId;
                        // For choice questions the answer holds a choice id, so "42" becomes the
                        // description of choice 42. A non-numeric answer, or an id with no
                        // matching choice, leaves the answer unchanged.
                        if (long.TryParse(Convert.ToString(excelrow.answer), out choiceId))
                        {
                            ExcelAnswerValues = db.Query<QuestionnaireQuestionChoice>("SELECT description from questionnaire_question_choice where questionnaire_question_choice_id = " + choiceId);

                            if (ExcelAnswerValues != null && ExcelAnswerValues.Count > 0)
                            {
                                excelrow.answer = ExcelAnswerValues[0].description;
                            }
                        }
                    }
                    else if (excelrow.question_type == "multiplevalues" &&
                        excelrow.answer != "")
                    {
                        dynamic ExcelAnswerValues = new ExpandoObject();

                        ExcelAnswerValues = db.Query<dynamic>(@"select qqc.description,qqavalue.answer_integer from questionnaire_question_choice qqc
                                                                left join questionnaire_question_answer_value qqavalue
                                                                on qqavalue.base_value_id = qqc.questionnaire_question_choice_id
                                                                where qqavalue.questionnaire_question_answer_id=" + excelrow.questionnaire_question_answer_id);
                        if(ExcelAnswerValues != null)
                        {
                            // The answer is cleared only when the query returns a result, so an
                            // empty result leaves the answer empty. Two joined rows would give "A
                            // : 3" and "B : 5", each followed by a newline.
                            excelrow.answer = "";

                            foreach (var excelanswer in ExcelAnswerValues)
                            {
                                var description = excelanswer.description + " : " + excelanswer.answer_integer + System.Environment.NewLine;
                                // excelobject refers to the same row, so appending through it
                                // updates excelrow.answer.
                                var excelobject = excelrow;
                                excelobject.answer += description;
                            }
                        }
                    }

                    // Rows with revised_by of zero or less keep their revision fields untouched.
                    // Otherwise only the first matching person is used, and the full name joins
                    // first and last name with a space.
                    if (excelrow.revised_by>0)
                    {
                        List<Person> EmployeeUsername = null;
                        EmployeeUsername = db.Query<Person>("SELECT username,first_name,last_name from person where person_id = " + excelrow.revised_by);

                        if (EmployeeUsername != null && EmployeeUsername.Count>0)
                        {
                            excelrow.revision_username = EmployeeUsername[0].username;
                            excelrow.revision_fullname = EmployeeUsername[0].first_name + " " + EmployeeUsername[0].last_name;
                        }
                    }
                    // This runs for every row, whatever its question type or revision state.
                    excelrow.answer_question_datetime = excelrow.question_answer_date.ToString();
                }
            }
        }

    }
}
