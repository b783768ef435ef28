/*
 * Builds the scorecard folder list for one language: it selects each folder with its translation
 * in that language and its English translation, sorts the rows by the folder's order column, and
 * maps each row to a Generic_ListItem whose description is the localized name, else the English
 * name, else the folder's own description.
 */
using Binarytree.Data;
using System.Data;
using System.Data.SqlClient;
using System;
using SELMELIN.POCOs;
using SELMELIN.Data.Data_Helpers;
using System.Collections.Generic;
using System.Linq;



namespace SELMELIN.Data
{
    public partial class listManager
    {

        public List<Generic_ListItem> ScorecardFolders(string language)
        {
            try
            {
                using (SQLExecute sqlex = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Doubling single quotes keeps a value such as o'x from ending the '{0}'
                    // literal early in the formatted SQL.
                    string safeLanguage = language == null ? null : language.Replace("'", "''");
                    // The requested-language join is a left join, so a missing translation only
                    // leaves folder_name null, but the English join is inner, so folders without
                    // an 'en' row are dropped.
                    string query = string.Format(@"select folder.folder_id, folder.folder_code, folder.description, translation_lang.folder_name, translation_eng.folder_name as folder_name_eng, folder.""order""from sys_scorecard_folder as folder
                                                   left join sys_scorecard_folder_translation as translation_lang
                                                   on folder.folder_id = translation_lang.folder_id and translation_lang.language = '{0}'
                                                   inner join sys_scorecard_folder_translation as translation_eng
                                                   on folder.folder_id = translation_eng.folder_id and translation_eng.language = 'en'", safeLanguage);

                    // Sorting runs in memory after the query returns, not in SQL.
                    return sqlex.Query<dynamic>(query)
                              .OrderBy(x => x.order)
                              .Select(o => new Generic_ListItem
                              {
                                  id = o.folder_id,
                                  code = o.folder_code,
                                  description = !string.IsNullOrEmpty(o.folder_name) ?
                                                o.folder_name :
                                                (
                                                    !string.IsNullOrEmpty(o.folder_name_eng) ?
                                                    o.folder_name_eng :
                                                    o.description
                                                )

                              })
                              .ToList();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:ScorecardFolders", "");
                // Failures are logged and returned as null, so callers must handle null separately
                // from an empty list.
                return null;
            }
        }
    }
}
