/*
 * Builds lookup lists of questionnaire question types for one language. One list is read from the
 * database, with each name falling back from the requested language to English and then to the
 * stored description. The other is a fixed list of choice render types. If the database list
 * fails, the error is logged and null is returned instead of an exception.
 */
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace SELMELIN.Data
{
    public partial class listManager
    {

        public List<Generic_ListItem> QuestionnaireQuestionTypes(string language)
        {
            try
            {
                using (var db = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Doubles single quotes so the value can sit inside the quoted SQL literal
                    // below, and a null language becomes an empty string.
                    var safeLanguage = (language ?? string.Empty).Replace("'", "''");
                    // The left join keeps types that have no translation in the requested
                    // language, while the inner join drops any type without an English translation
                    // row.
                    var query = string.Format(@"select type.type_id, type.type_code, type.description,type.allow_for_relationships,allow_for_questions, translation_lang.type_name, translation_eng.type_name as type_name_eng, type.""order"" from sys_questionnaire_question_type as type
                                                   left join sys_questionnaire_question_type_translation as translation_lang
                                                   on type.type_id = translation_lang.type_id and translation_lang.language = '{0}'
                                                   inner join sys_questionnaire_question_type_translation as translation_eng
                                                   on type.type_id = translation_eng.type_id and translation_eng.language = 'en'
                                                   where allow_for_questions = true", safeLanguage);

                    // Rows are sorted by the order column in memory, after the whole result has
                    // been loaded.
                    return db.Query<dynamic>(query).ToList()
                                                 .OrderBy(x => x.order)
                                                 .Select(o =>
                                                 {
                                                     var data = new Generic_ListItem();
                                                     data.id = (int)o.type_id;
                                                     data.code = (string)o.type_code;
                                                     // For example, with an empty requested-language name
                                                     // and an English name of "Text", the description
                                                     // becomes "Text".
                                                     data.description = (!string.IsNullOrEmpty(o.type_name) ? o.type_name : !string.IsNullOrEmpty(o.type_name_eng) ? o.type_name_eng : o.description);
                                                     // The relationship flag is passed on as 1 or 0 in
                                                     // custom_int_id.
                                                     data.custom_int_id = (bool)o.allow_for_relationships ? 1 : 0;

                                                     return data;
                                                 }).ToList();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:QuestionnaireQuestionTypes", "");
                // Callers get null, not an empty list, on any error.
                return null;
            }
        }

        /// <summary>
        /// The language argument is not used, so every call returns the same three items.
        /// </summary>
        public List<Generic_ListItem> QuestionnaireQuestionChoiceRenderTypes(string language)
        {
            var models = new List<Generic_ListItem>
            {
                new Generic_ListItem() { id = 1, code = "CheckBoxes", description = "Checkboxes" },
                new Generic_ListItem() { id = 2, code = "ListItems", description = "List Items" },
                new Generic_ListItem() { id = 3, code = "Squares", description = "Squares" },
            };

            return models;
        }
    }
}
