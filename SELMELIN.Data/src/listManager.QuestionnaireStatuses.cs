/*
 * Builds the list of questionnaire statuses as generic list items, each named in the requested
 * language where possible. One SQL query fetches every status with its requested-language and
 * English names, and the rows are then mapped to items through a fallback chain of requested name,
 * English name, then the base description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Binarytree.Data.Configuration;
using Binarytree.Data;
using Dapper;
using SELMELIN.POCOs;

using System.Linq.Expressions;

using log4net;

using SELMELIN.Data.Data_Helpers;

using System.Data;
using Npgsql;
using System.Web;

namespace SELMELIN.Data
{
    public partial class listManager
    {
           /// <summary>
           /// Returns null, not an empty list, when the query or the mapping throws, so callers
           /// must check for null.
           /// </summary>
           public List<Generic_ListItem> QuestionnaireStatuses(string language)
        {
            try
            {
                // A null language becomes an empty string, and single quotes are doubled before
                // the value goes into the SQL. A null language therefore matches only translation
                // rows whose language is empty, so the names fall back to English or the
                // description.
                using (SQLExecute sqlExec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The English join is left, so a status with no English translation row is
                    // still listed. The fallback to description applies when that
                    // English name is null or empty.
                    string query = string.Format(@"select status.status_id, status.status_code, status.description, translation_lang.status_name, translation_eng.status_name as status_name_eng from sys_questionnaire_status as status
                                                   left join sys_questionnaire_status_translation as translation_lang
                                                   on status.status_id = translation_lang.status_id and translation_lang.language = '{0}'
                                                   left join sys_questionnaire_status_translation as translation_eng
                                                   on status.status_id = translation_eng.status_id and translation_eng.language = 'en'", (language ?? string.Empty).Replace("'", "''"));

                    // Several translation rows for one status and language would give one item for
                    // each row combination.
                    return sqlExec.Query<dynamic>(query).Select(o => new Generic_ListItem
                    {
                        id = o.status_id,
                        code = o.status_code,
                        description = string.IsNullOrEmpty(o.status_name) ? (string.IsNullOrEmpty(o.status_name_eng) ? o.description : o.status_name_eng) : o.status_name
                    }).ToList();
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, so the stack trace is lost.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:QuestionnaireStatuses", "");
                return null;
            }
        }
    }
}
