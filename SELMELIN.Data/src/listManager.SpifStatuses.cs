/*
 * Loads three SPIF lookup lists from the database and shapes each row into a generic list or
 * dropdown item. Each method opens its own connection, runs one query, maps the dynamic rows and
 * disposes the connection when done. On any exception, each method logs the message with its
 * method tag and an argument, then returns null instead of throwing.
 */
using Binarytree.Data;
using Dapper;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public partial class listManager
    {
        public List<Generic_ListItem> SPIFundStatuses(string language)
        {
            try
            {
                using (SQLExecute ex = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Doubling single quotes keeps the language text inside the quoted SQL literal
                    // below; a null language becomes an empty string.
                    string safeLanguage = (language ?? string.Empty).Replace("'", "''");
                    // The left join keeps statuses that lack a row in the requested language, but
                    // the inner join drops any status with no English translation.
                    string sqlStatement = $@"select status.status_id, status.status_code, status.description, translation_lang.status_name, translation_eng.status_name as status_name_eng from sys_spif_status as status
                                                   left join sys_spif_status_translation as translation_lang
                                                   on status.status_id = translation_lang.status_id and translation_lang.language = '{safeLanguage}'
                                                   inner join sys_spif_status_translation as translation_eng
                                                   on status.status_id = translation_eng.status_id and translation_eng.language = 'en'";

                    // The description falls back from the requested-language name to the English
                    // name and then to the base description. For example, with "fr" and no French
                    // row, status_name is null and the English name is used.
                    return ex.Query<dynamic>(sqlStatement).ToList().Select(o => new Generic_ListItem
                    {
                        id = o.status_id,
                        code = o.status_code,
                        description = !String.IsNullOrEmpty(o.status_name) ? o.status_name : (!String.IsNullOrEmpty(o.status_name_eng) ? o.status_name_eng : o.description)
                    }).ToList();
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:SPIFundStatuses", "Language: " + language);
                // Callers receive null rather than an empty list on failure, so they must check
                // for it.
                return null;
            }
        }

        public List<Generic_ListItem> SPIFStatuses(string language)
        {
            try
            {
                using (SQLExecute ex = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The column name order is double-quoted because it is an SQL keyword.
                    string sqlStatement = $@"select status.status_id, 
                                                    status.status_code, 
                                                    status.description
                                                    from spf_sys_status as status order by ""order"" ";
                    // status_code is converted with ToString before it is assigned to code.
                    return ex.Query<dynamic>(sqlStatement).ToList().Select(o => new Generic_ListItem
                    {
                        id = o.status_id,
                        code = o.status_code.ToString(),
                        description = o.description
                    }).ToList();
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:SPIFStatuses", "language: " + language);
                return null;
            }
        }

        public List<Generic_DropdownList> SPIFCategories(int company_id)
        {
            try
            {
                // A plain connection is used here, and Dapper's Query runs directly on it.
                using (var conn = ConnectionHelpers.GetConnectionInfo().Connection)
                {
                    // Soft-deleted categories are excluded, and rows are sorted by code even
                    // though code is not mapped below.
                    string sqlStatement = $@"select x.id, 
                                                    x.code, 
                                                    x.description
                                                    from spf_spif_category x where x.company_id = @company_id and x.is_deleted = false  order by code ";
                    // company_id is bound to @company_id through the anonymous object rather than
                    // being inserted into the SQL text.
                    return conn.Query<dynamic>(sqlStatement, new { company_id }).ToList().Select(o => new Generic_DropdownList
                    {
                        value = o.id,
                        text = o.description
                    }).ToList();
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:SPIFCategories", "company_id: " + company_id);
                return null;
            }
        }
    }
}
