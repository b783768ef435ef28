/*
 * Loads questionnaire folders with their names in a requested language and in English, sorts them
 * by their order column and maps each to a list item; any failure is logged and yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Binarytree.Data;
using SELMELIN.POCOs;

namespace SELMELIN.Data
{
    public partial class listManager
    {
        public List<Generic_ListItem> QuestionnaireFolders(string language)
        {
            try
            {
                using (SQLExecute dbInfo = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // Single quotes in the language are doubled before it goes into the SQL
                    // literal, and null becomes empty; the left join keeps folders without that
                    // translation, while the inner join drops folders with no English row.
                    string query = string.Format(@"select folder.folder_id, folder.folder_code, folder.description, translation_lang.folder_name, translation_eng.folder_name as folder_name_eng, folder.""order""from sys_questionnaire_folder as folder
                                                   left join sys_questionnaire_folder_translation as translation_lang
                                                   on folder.folder_id = translation_lang.folder_id and translation_lang.language = '{0}'
                                                   inner join sys_questionnaire_folder_translation as translation_eng
                                                   on folder.folder_id = translation_eng.folder_id and translation_eng.language = 'en'", (language ?? "").Replace("'", "''"));

                    // The description falls back from the requested-language name to the English
                    // name, then to the folder description, treating null and empty alike; an
                    // empty local name with English name "Forms" gives "Forms".
                    return dbInfo.Query<dynamic>(query).OrderBy(x => x.order).Select(o => new Generic_ListItem
                    {
                        id = o.folder_id,
                        code = o.folder_code,
                        description = (o.folder_name == null || o.folder_name == "" ? (o.folder_name_eng == null || o.folder_name_eng == "" ? o.description : o.folder_name_eng) : o.folder_name)
                    })
                    .ToList();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:QuestionnaireFolders", "");
                // Callers get null rather than an exception, so they must check for it.
                return null;
            }
        }

    }
}
