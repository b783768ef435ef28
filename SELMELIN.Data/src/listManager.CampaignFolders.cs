/*
 * Builds the campaign folder list as generic list items, each described in the requested language
 * where possible. One query joins every folder to its translation in that language and to its
 * English translation. Rows are then sorted by the folder's order column in memory and mapped to
 * items.
 */
using System.Data;
using System.Linq;
using System.Web;
using System;
using Binarytree.Data;
using SELMELIN.POCOs;
using SELMELIN.Data.Data_Helpers;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace SELMELIN.Data
{
    public partial class listManager
    {

        public List<SELMELIN.POCOs.Generic_ListItem> CampaignFolders(string language)
        {
            try
            {
                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Single quotes in the language are doubled so it stays one SQL literal. The
                    // English join is inner, so a folder with no 'en' translation row is left out.
                    string sqlst = String.Format (@"select folder.folder_id, folder.folder_code, folder.description, translation_lang.folder_name, translation_eng.folder_name as folder_name_eng, folder.""order""" +
                                                   @"from sys_campaign_folder as folder
                                                   left join sys_campaign_folder_translation as translation_lang
                                                   on folder.folder_id = translation_lang.folder_id and translation_lang.language = '{0}'
                                                   inner join sys_campaign_folder_translation as translation_eng
                                                   on folder.folder_id = translation_eng.folder_id and translation_eng.language = 'en'", language == null ? null : language.Replace("'", "''"));

                    // Description falls back from the translated name to the English name to the
                    // folder's own description; an empty translated name with English "Drafts"
                    // gives "Drafts".
                    return sqlExecute.Query<dynamic>(sqlst).OrderBy(x => x.order).Select(o => new SELMELIN.POCOs.Generic_ListItem
                    {
                        id = o.folder_id,
                        code = o.folder_code,
                        description = string.IsNullOrEmpty(o.folder_name) ? string.IsNullOrEmpty(o.folder_name_eng) ? o.description : o.folder_name_eng : o.folder_name
                    }).ToList();
                }

            }
            catch (Exception ex)
            {
                // Failures are logged and null is returned rather than an empty list, so callers
                // must check for null.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:CampaignFolders", "");
                return null;
            }
        }
        





    }
}
