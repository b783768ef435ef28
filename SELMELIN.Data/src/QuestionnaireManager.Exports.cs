/*
 * Builds Excel exports of questionnaire answers and answers several status questions about
 * questionnaires, answers and company tasks. The three answer exports share one path: a
 * PagingExtender holding a company filter plus id or caller filters becomes a PostgreSQL select of
 * answer rows, answer_selected is cleared on rows that are not multiple-choice, and the list goes
 * to ExcelReport, which returns the workbook bytes. TransformRelatedEntityCode is an extra pass
 * over those rows that fills in descriptions for related entity codes. The dynamic report instead
 * runs SQL text kept in a report template and lays the resulting DataTable out in a C1 workbook
 * itself. Apart from TransformRelatedEntityCode, each public method catches its own exceptions,
 * logs them through ErrorHandler and returns null, false or an empty array instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Dynamic;
using System.IO;
using System.Linq;
using SELMELIN.Utilities.Reporting;
using Dapper;
using SELMELIN.POCOs;

using Npgsql;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;

using SELMELIN.Data.Entity;
using SELMELIN.Data.Data_Helpers;
using System.Drawing;
using C1.C1Excel;

namespace SELMELIN.Data
{
    public partial class QuestionnaireManager 
    {

        /// <summary>
        /// Fills related_entity_description on the rows from master_list_item, but only when
        /// companyID is 1; for any other company the rows are left as they are. The codes of all
        /// rows that have one go into a single IN list, so one query serves the whole list. The
        /// rows are changed in place through their objects, and the ref variable itself is never
        /// reassigned.
        /// </summary>
        public static void TransformRelatedEntityCode(ref List<QuestionnaireAnswersToExcell> dataList, int companyID) {
            if (companyID == 1)
            {
                string ListOfCods = "";

                if (dataList.Count > 0)
                {
                    if (dataList.Count(x => !string.IsNullOrEmpty(x.related_entity_code)) > 0)
                    {
                        // Each code has its single quotes removed and is then wrapped in them, so
                        // rows with codes ES, FR and an empty code give 'ES','FR'. Repeated codes
                        // are not merged and simply appear twice in the list.
                        ListOfCods = string.Join(",", dataList.Where(x => !string.IsNullOrEmpty(x.related_entity_code)).Select(x => "'" + x.related_entity_code.Replace("'", "") + "'"));
                    }
                }

                // The string is still empty when the list is empty or no row has a code, and the
                // method returns before building a query with an empty IN clause.
                if (string.IsNullOrEmpty(ListOfCods))
                    return;

                // The company id in the query is fixed at 1, the same value the guard above
                // requires.
                string sqlGetCountries = string.Format("select code,description from master_list_item where company_id = 1 and code in ({0});", ListOfCods);

                List<Generic_ListItem> items = null;

                using (SQLExecute ex = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    items = ex.Query<Generic_ListItem>(sqlGetCountries);
                }

                Generic_ListItem item = null;

                // When the query finds nothing, descriptions are left untouched; otherwise every
                // row is overwritten, including rows that have no code, which get an empty string.
                if (items != null && items.Count > 0)
                {
                    foreach (QuestionnaireAnswersToExcell answ in dataList)
                    {
                        // Matches on the code as stored on the row, so a code that contained an
                        // apostrophe, removed only for the query, finds no item and gets an empty
                        // description.
                        item = items.FirstOrDefault(r => r.code == answ.related_entity_code);
                        answ.related_entity_description = item == null ? "" : item.description;
                    }
                }
            }
        }


        /// <summary>
        /// Exports every finished answer row of one questionnaire in the current profile's company
        /// as Excel bytes, with related entity descriptions added when the company is 1. Returns
        /// null if the query, the translation or the workbook build throws.
        /// </summary>
        public byte[] ExportQuestionnaireAnswers(LoginInfo LoginUser, string questID, string language = "en")
        {
            try
            {
                // All filter values are strings, so the company id and the finished flag are
                // converted with ToString before being compared with equals.
                PagingExtender ext = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode() { key = "questionnaire_id", mark = "equals", value = questID },
                        new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() },
                        new FilterNode() { key = "finished", mark = "equals", value = true.ToString() },
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                List<QuestionnaireAnswersToExcell> dataList = null;
                using (SQLExecute ex = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    dataList = ex.Select<QuestionnaireAnswersToExcell>(ext.GetExtender<QuestionnaireAnswersToExcell>(dbType.POSTGRE), false);

                    if (dataList != null)
                    {
                        dataList.ForEach(a => {
                            // Only the two multiple-choice types keep answer_selected; for every
                            // other question type it is cleared, so that column stays blank for
                            // them in the sheet.
                            if (a.question_type != "multiplesingle" && a.question_type != "multiplemany")
                            {
                                a.answer_selected = null;
                            }
                        });
                    }

                    // Descriptions are resolved for the company on the LoginUser argument, while
                    // the rows were filtered by CurrentProfile.LoginUser.company.
                    TransformRelatedEntityCode(ref dataList, LoginUser.company);

                }

                ExcelReport<QuestionnaireAnswersToExcell> er = new ExcelReport<QuestionnaireAnswersToExcell>();
                return er.ExportExcel(dataList, "Questionnaire Answers -" + questID, true);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:ExportQuestionnaireAnswers", "");
                return null;
            }

        }

        /// <summary>
        /// Exports the rows of one questionnaire answer as Excel bytes, scoped to the current
        /// profile's company. Unlike the questionnaire-wide export, it adds download links for
        /// questions with attachments and drops the options that were not chosen; null is returned
        /// on any exception.
        /// </summary>
        public byte[] ExportQuestionnaireAnswer(LoginInfo LoginUser, string answID, string language = "en")
        {
            try
            {
                // The answer id is filtered against the questionnaire_answer_id key, and there is no
                // finished filter, so unfinished answers are included.
                PagingExtender ext = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode() { key = "questionnaire_answer_id", mark = "equals", value = answID },
                        new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                List<QuestionnaireAnswersToExcell> dataList = null;
                using (SQLExecute ex = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                     dataList = ex.Select<QuestionnaireAnswersToExcell>(ext.GetExtender<QuestionnaireAnswersToExcell>(dbType.POSTGRE), false);
                    if (dataList != null)
                    {
                        dataList.ForEach(a => {
                            if (a.question_type != "multiplesingle" && a.question_type != "multiplemany")
                            {
                                a.answer_selected = null;
                            }
                        });
                    }
                    TransformRelatedEntityCode(ref dataList, LoginUser.company);
                        

                }


                // A null list from the select throws here or earlier, and the method then returns
                // null through the catch.
                foreach (QuestionnaireAnswersToExcell Question in dataList)

                {
                        // file_name is replaced by a download address carrying the question answer
                        // id only when has_attachments is positive; rows without attachments keep
                        // whatever file_name the query gave.
                        if (Question.has_attachments > 0)
                        {
                              Question.file_name = "http://questionnaire-admin.example/en/Questionnaires/DownloadAnswerAttachment/?answer_id=" + Question.questionnaire_question_answer_id;
                        } 
                }  

                //Removing from the excel the non selected Multiples
                dataList.RemoveAll(r => ((r.question_type == "multiplesingle" || r.question_type == "multiplemany") && (r.answer_selected == null || r.answer_selected == false)));

                // By now unchosen options are gone: a question with options A, B and C where only
                // B has answer_selected true keeps one row, B. Free-text rows survive because the
                // removal tests the multiple-choice type before looking at the cleared flag.
                ExcelReport<QuestionnaireAnswersToExcell> er = new ExcelReport<QuestionnaireAnswersToExcell>();
                return er.ExportExcel(dataList, "Questionnaire Answer -" + answID, true);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:ExportQuestionnaireAnswer", "");
                return null;
            }

        }

        /// <summary>
        /// Exports the answers that match caller-supplied filters, always limited to the current
        /// profile's company because that filter is placed first and the caller's nodes are
        /// appended after it. rootUrl is the base of each attachment link; related entity codes are
        /// not translated here.
        /// </summary>
        public byte[] ExportQuestsAnswers(LoginInfo LoginUser, List<FilterNode> filters, string language = "en", string rootUrl = "")
        {
            try
            {
                PagingExtender ext = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                string questionnaire_id = string.Empty;
                // Each caller filter is copied into a new node. When several carry
                // questionnaire_id, the last one's value names the sheet; with none, the title
                // ends with the bare prefix.
                for (int a = 0; a < filters.Count; a++)
                {
                    if (filters[a].key == "questionnaire_id")
                    {
                        questionnaire_id = filters[a].value;
                    }
                    ext.filter.Add(new FilterNode() { key = filters[a].key, mark = filters[a].mark, value = filters[a].value });
                }

                List<QuestionnaireAnswersToExcell> dataList = new List<QuestionnaireAnswersToExcell>();
                using (SQLExecute ex = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    dataList = ex.Select<QuestionnaireAnswersToExcell>(ext.GetExtender<QuestionnaireAnswersToExcell>(dbType.POSTGRE), false);
                    if (dataList != null)
                    {
                        dataList.ForEach(a => {
                            if (a.question_type != "multiplesingle" && a.question_type != "multiplemany")
                            {
                                a.answer_selected = null;
                            }
                        });
                    }
                }


                
                foreach(QuestionnaireAnswersToExcell Question in dataList )
                {


                        if (Question.has_attachments > 0)
                        {
                            // With rootUrl R and question answer id 42 the link becomes
                            // R?answer_id=42; an empty rootUrl leaves only the query part.
                            Question.file_name = rootUrl +  "?answer_id=" + Question.questionnaire_question_answer_id;
                        } 
                 }

                //Removing from the excel the non selected Multiples
                dataList.RemoveAll(r => ((r.question_type == "multiplesingle" || r.question_type == "multiplemany") && (r.answer_selected == null || r.answer_selected == false)));

                // The rows reach the sheet with unchosen multiple-choice options already removed,
                // the same as in the single-answer export.
                ExcelReport<QuestionnaireAnswersToExcell> er = new ExcelReport<QuestionnaireAnswersToExcell>();
                return er.ExportExcel(dataList, "Questionnaire Answers-" + questionnaire_id, true);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:ExportQuestionnaireAnswers", "");
                return null;
            }

        }

        /// <summary>
        /// Email variant that takes the company id as an argument and does not read CurrentProfile.
        /// It maps rows to the email model and skips attachment links, code descriptions and the
        /// removal of unchosen options, so every option row of a multiple-choice question is kept
        /// together with its flag.
        /// </summary>
        public byte[] ExportQuestsAnswersForEmail(List<FilterNode> filters, int companyID)
        {
            try
            {
                PagingExtender ext = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode() { key = "company_id", mark = "equals", value = companyID.ToString() }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                string questionnaire_id = string.Empty;
                for (int a = 0; a < filters.Count; a++)
                {
                    if (filters[a].key == "questionnaire_id")
                    {
                        questionnaire_id = filters[a].value;
                    }
                    ext.filter.Add(new FilterNode() { key = filters[a].key, mark = filters[a].mark, value = filters[a].value });
                }

                List<QuestionnaireAnswersToExcellForEmail> dataList = new List<QuestionnaireAnswersToExcellForEmail>();
                using (SQLExecute ex = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    dataList = ex.Select<QuestionnaireAnswersToExcellForEmail>(ext.GetExtender<QuestionnaireAnswersToExcellForEmail>(dbType.POSTGRE), false);
                    if (dataList != null)
                    {
                        dataList.ForEach(a => {
                            if (a.question_type != "multiplesingle" && a.question_type != "multiplemany")
                            {
                                a.answer_selected = null;
                            }
                        });
                    }
                }

                ExcelReport<QuestionnaireAnswersToExcellForEmail> er = new ExcelReport<QuestionnaireAnswersToExcellForEmail>();
                return er.ExportExcel(dataList, "Questionnaire Answer-" + questionnaire_id, true);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:ExportQuestionnaireAnswers", "");
                return null;
            }

        }

        /// <summary>
        /// Runs the SQL held in the description of the template whose code equals reportCode and
        /// writes the result into a workbook: a styled header row of column names followed by one
        /// row per record. Returns null when there are no templates or no match with non-empty SQL,
        /// and an empty array when anything throws.
        /// </summary>
        public byte[] ExportDynamicReport(string reportCode, int personID, int companyID, string appDomainPath)
        {
            try
            {
                listManager lm = new listManager(db);

                List<Generic_ListItem> templateDataList = lm.GetQuestionnaireAnswerDynamicReportTempates(companyID, appDomainPath);

                if (templateDataList == null || templateDataList.Count == 0)
                    return null;

                // If several templates share the code, the first one in the list is used.
                Generic_ListItem sqlrow = templateDataList.FirstOrDefault(r => r.code == reportCode);

                if (sqlrow == null || string.IsNullOrEmpty(sqlrow.description))
                    return null;

                DataTable dt = new DataTable();

                using (NpgsqlConnection myConnection = new NpgsqlConnection(ConnectionHelpers.GetConnectionInfo().ConnectionString))
                {
                    myConnection.Open();
                    // The template text is run as it stands, and the DataTable takes its columns
                    // and rows from whatever that query returns.
                    using (NpgsqlCommand myCommand = new NpgsqlCommand(sqlrow.description, myConnection))
                    {
                        dt.Load(myCommand.ExecuteReader());
                    }
                }

                


                //next we need to create an Excel file-------------
                C1XLBook book = new C1XLBook();
                // All output goes into the first sheet of the new book.
                XLSheet sheet = book.Sheets[0];

                XLStyle headerStyle = new XLStyle(book);
                headerStyle.AlignHorz = XLAlignHorzEnum.Center;
                headerStyle.Font = new Font("Calibri", 13, FontStyle.Bold);
                headerStyle.ForeColor = System.Drawing.Color.White;
                headerStyle.BackColor = Color.FromArgb(150, 150, 150);
                headerStyle.BorderBottom = XLLineStyleEnum.Double;
                headerStyle.BorderRight = XLLineStyleEnum.Double;
                headerStyle.BorderTop = XLLineStyleEnum.Double;
                headerStyle.BorderLeft = XLLineStyleEnum.Double;
                headerStyle.SetBorderColor(Color.FromName("Black"));
                headerStyle.SetBorderStyle(XLLineStyleEnum.Thin);

                // headers from datatable columns

                for (int a = 0, max = dt.Columns.Count; a < max; a++)
                {
                    // The header goes in row 0, one cell per column, in the order the query
                    // returns the columns.
                    sheet[0, a].Style = headerStyle;
                    sheet[0, a].Value = dt.Columns[a].ColumnName;
                }

                // data from datatable columns
                for (int a = 0, max = dt.Rows.Count; a < max; a++)
                {
                    // Data starts below the header, so record a lands in sheet row a + 1. Database
                    // nulls arrive as DBNull, whose ToString is empty, so they also become empty
                    // cells.
                    for (int i = 0; i < dt.Rows[a].ItemArray.Length; i++)
                    {
                        Object curr = dt.Rows[a].ItemArray[i];
                        if (curr != null)
                        {
                            sheet[a + 1, i].Value = curr.ToString();
                        }
                        else
                        {
                            sheet[a + 1, i].Value = "";
                        }
                    }
                }


                // This ExcelReport is used only for its AutoSizeColumns helper, which is called on
                // every sheet in the book with 0 as the second argument.
                ExcelReport<Object> er = new ExcelReport<Object>();
                foreach (XLSheet ws in book.Sheets)
                {
                    er.AutoSizeColumns(ws, 0);
                }

                //get the bytes from the stream
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // The book is saved as OpenXml into memory, and the bytes are copied out
                    // before the stream is disposed.
                    book.Save(memoryStream, FileFormat.OpenXml);
                    return memoryStream.ToArray();
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:ExportDynamicReport", "");
                return new byte[0];
            }

        }

        /// <summary>
        /// True when the questionnaire's status equals the Published value of
        /// QuestionnaireStatusDescr. With no row for the id, indexing the empty result throws and
        /// the catch returns false, so a missing questionnaire reads as not published.
        /// </summary>
        public Boolean IsQuestionnairePublished(int questionnaireID, bool forExposedQuest = false)
        {
            try {

                using (SQLExecute ex = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    int status = ex.Query<int>("select status from questionnaire where questionnaire_id=" + questionnaireID + ";")[0];
                    return status == (int)Enums.QuestionnaireStatusDescr.Published;
                }
            }
            catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:IsQuestionnairePublished", "Questionnaire ID: " + questionnaireID);
                return false;
            }
        }

        /// <summary>
        /// True when at least one company_task row matches this questionnaire, company and task and
        /// has one of the listed statuses; false on no match or on any error.
        /// </summary>
        public Boolean isUsedByCompanyTask(int questionnaireID, int taskID, int companyID)
        {
            try
            {
                // The four fixed numbers are joined into the text 35,40,60,70 for the status IN
                // clause.
                string answersMade = string.Join(",", new List<string> { 35.ToString(), 40.ToString(), 60.ToString(), 70.ToString() });
                string sql = string.Format(@"SELECT count(*)
												FROM company_task
												WHERE questionnaire_id = {0}
													AND company_id={1}
													AND status in ({2})
													AND task_id = {3};",
                                                                questionnaireID,
                                                                companyID,
                                                                answersMade,
                                                                taskID);


                using (SQLExecute ex = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    return ex.Query<int>(sql).First() > 0;
                }

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:isUsedByCompanyTask", "Questionnaire ID: " + questionnaireID+ " | TaskID: "+ taskID);
                return false;
            }
        }
        public Boolean IsAnswerUsedByTask(int questAnswerID, int companyID)
        {
            try
            {
                string sqlGetQuestionnaireUsedString = string.Format(@"select answer_for_company_task_id
												from questionnaire_answer
												where questionnaire_answer_id = {0} AND company_id = {1}", questAnswerID, companyID);
                using (SQLExecute ex = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // FirstOrDefault gives 0 when no answer matches the id and company, so a
                    // missing answer counts as not used; any positive answer_for_company_task_id
                    // counts as used.
                    return ex.Query<int>(sqlGetQuestionnaireUsedString).FirstOrDefault() > 0;
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:IsAnswerUsedByTask", ex.Message);
                return false;
            }
        }

        public Boolean IsTaskForQuestionnaireAnswerMarkedAsFinished(int questAnswerID, int companyID)
        {
            try
            {
                return false;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:IsAnswerUsedByTask", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Recalculates the estimated time and then the fixed question count of each section on the
        /// model it was given, in that order, and returns that same instance; null means one of the
        /// steps threw.
        /// </summary>
        public QuestionnaireInfo ClientSideModelUpdate(QuestionnaireInfo clientState)
        {
            
            try
            {                

                clientState.UpdateQuestionnaireEstimatedTime();

                clientState.CalculateSectionsFixedQuestionCount();

                return clientState;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:ClientSideModelUpdate", ex.Message);
                return null;
                
            }
        }

        /// <summary>
        /// Validates the section against no pool, using questionnaire-level rules. True means only
        /// that ValidateSection did not throw; false means it threw and the error was logged.
        /// </summary>
        public bool CompleteSection(SectionCompletedDTO sectionDTO)
        {
            try
            {
                QuestionnairePoolInfo pool = null;
                ValidateSection(sectionDTO.Section, pool, ValidationType.Questionnaire);

                return true;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:UpdateQuestionnaireEstimatedTime", "Questionnaire ID: "+ sectionDTO.Section.questionnaire_id);
                return false;

            }
        }

        /// <summary>
        /// Validates the question with false as its argument and turns any exception into false
        /// after logging; nothing is saved here.
        /// </summary>
        public bool CompleteQuestion(QuestionCompleteDTO questionDTO)
        {
            try
            {
                

                questionDTO.Question.ValidateQuestion(false);

                return true;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:CompleteQuestion", "Question ID: "+ questionDTO.Question.questionnaire_question_id);
                return false;

            }
        }
        /// <summary>
        /// Same pattern for a relation: true unless ValidateRelation throws, in which case the
        /// error is logged and false is returned.
        /// </summary>
        public bool CompleteRelation(RelationCompleteDTO relatDTO)
        {
            try
            {


                relatDTO.Relation.ValidateRelation(false);

                return true;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:CompleteQuestion", "Question ID: " + relatDTO.Relation.questionnaire_relationship_id);
                return false;

            }
        }

        /// <summary>
        /// Sums estimated_completion_seconds over the questions in Details and stores the total on
        /// the header, with 60 as the lowest value. Questions of 10, 20 and 15 seconds sum to 45
        /// and store 60; 40 and 50 store 90; no questions at all also store 60.
        /// </summary>
        public Boolean UpdateQuestionnaireEstimatedTime(QuestionnaireInfo questionnaire)
        {
            try
            {
                // Details is copied into a new list before summing; a null Details makes this
                // constructor throw, and the method then returns false.
                List<QuestionnaireQuestion> questions = new List<QuestionnaireQuestion>(questionnaire.Details);
                int total_seconds = 0;
                foreach (QuestionnaireQuestion question in questions)
                {
                    total_seconds += question.estimated_completion_seconds;
                }

                if (total_seconds < 60)
                {
                    questionnaire.Header.estimated_completion_seconds =  60;    
                } else {
                    questionnaire.Header.estimated_completion_seconds = total_seconds;
                }
                
                return true;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:UpdateQuestionnaireEstimatedTime", "Questionnaire ID: " + questionnaire.Header.questionnaire_id);
                return false;

            }
        }

        /// <summary>
        /// Reads the header, adds one to questionnaire_iterations in memory and writes the whole
        /// header back through Update; true means Update returned a non-null result. If the header
        /// read yields null, the increment throws and the catch returns false.
        /// </summary>
        public Boolean increaseQuestionnaireIterations(int questionnaire_id){
            try {

                Questionnaire q = this.GetQuestionnaireHeader(questionnaire_id, "en");
                dynamic updateResult = new ExpandoObject();
                using (SQLExecute ex = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    q.questionnaire_iterations++;
                    updateResult = ex.Update<Questionnaire>(q);
                }
                return updateResult != null;
            } catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:increaseQuestionnaireIterations", "Questionnaire ID: " + questionnaire_id);
                return false;
            }
        }
    }
}
