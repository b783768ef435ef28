/*
 * Builds lookup lists for questionnaire screens from the database: question types allowed for
 * relationships, with translated labels, and a company's question template categories. Each method
 * opens a SQLExecute with the shared connection info, runs SQL text built with string.Format,
 * sorts the rows in memory and maps them into Generic_ListItem objects. Any failure is logged and
 * turned into a null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Binarytree.Data;
using SELMELIN.Utilities;
using SELMELIN.POCOs;
using System.Net.Mail;
using BTInfra.Data;
using Npgsql;
using SELMELIN.Data.Data_Helpers;

namespace SELMELIN.Data
{
    public partial class listManager
    {     
        /// <summary>
        /// Returns only question types flagged as allowed for relationships, labelled with their
        /// names in the requested language, else English, else their description.
        /// </summary>
        public List<Generic_ListItem> QuestionnaireRelationTypes(string language)
        {
            try
            {
                using (SQLExecute sqle = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The requested-language translation is left-joined, so a missing translation
                    // leaves type_name null and the label falls back to English. The English
                    // translation is inner-joined, so a type without an 'en' row is not returned
                    // at all. Single quotes in language are doubled so it stays inside the quoted
                    // literal, and a null language becomes an empty string before Replace.
                    string question = string.Format(@"select type.type_id, type.type_code, type.description,type.allow_for_relationships,allow_for_questions, translation_lang.type_name, translation_eng.type_name as type_name_eng, type.""order"" from sys_questionnaire_question_type as type
                                                   left join sys_questionnaire_question_type_translation as translation_lang
                                                   on type.type_id = translation_lang.type_id and translation_lang.language = '{0}'
                                                   inner join sys_questionnaire_question_type_translation as translation_eng
                                                   on type.type_id = translation_eng.type_id and translation_eng.language = 'en'
                                                   where allow_for_relationships = true", (language ?? string.Empty).Replace("'", "''"));
                    // Sorting happens in memory after the query. The where clause keeps only rows
                    // allowed for relationships, so custom_int_id comes out as 1 for every item.
                    return sqle.Query<dynamic>(question)
                        .OrderBy(x => x.order)
                        .ToList()
                        .Select(o => new Generic_ListItem
                        {
                            id = o.type_id,
                            code = o.type_code,
                            description = !string.IsNullOrEmpty(o.type_name) ? o.type_name : (!string.IsNullOrEmpty(o.type_name_eng) ? o.type_name_eng : o.description),
                            custom_int_id = o.allow_for_relationships ? 1 : 0,
                        })
                        .ToList();
                }
            }
            catch (Exception exc)
            {
                // On any failure, including a connection error, callers get null rather than an
                // empty list.
                ErrorHandler.ErrorLog(exc.Message, "Data:listManager:QuestionnaireQuestionTypes", "");
                return null;
            }
        }
        public List<Generic_ListItem> QuestionnaireQuestionTemplateCategories(int companyId)
        {
            try
            {
                using (SQLExecute sqle = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // companyId is an int, so it is formatted straight into the SQL text.
                    string question = string.Format(@"SELECT questionnaire_question_template_category_id, description " +
                                                        " FROM questionnaire_question_template_category WHERE company_ID = {0}", companyId);
                    // Rows are sorted by description as strings. Each item gets a blank code and a
                    // custom_int_id of 0.
                    return sqle.Query<dynamic>(question)
                        .OrderBy(x => (string)x.description)
                        .ToList()
                        .Select(o => new Generic_ListItem
                        {
                            id = o.questionnaire_question_template_category_id,
                            code = "",
                            description = o.description,
                            custom_int_id = 0
                        }).ToList<Generic_ListItem>();
                }
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorLog(exc.Message, "Data:listManager:QuestionnaireQuestionTypes", "");
                return null;
            }
        }
    }
}
