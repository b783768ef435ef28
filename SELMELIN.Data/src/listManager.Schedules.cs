/*
 * Builds lookup lists for callers, each as a list of Generic_ListItem entries with id, code and
 * description. Schedules and SPIF folders are read from the database through a short-lived
 * SQLExecute opened on ConnectionHelpers' connection info. Trigger and monthly recurrence types
 * come from enum names, and salesman categories are a fixed set. Every method catches any
 * exception, logs its message with a location tag and returns null, so callers must check for null
 * rather than expect an empty list.
 */
using Binarytree.Data;
using Binarytree.Data.Configuration;
using Dapper;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using SELMELIN.Data.Data_Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public partial class listManager
    {
        #region Schedules
        public List<Generic_ListItem> Schedules(int company_id)
        {
            try
            {
                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    string query = string.Format(@"select schedule_id, title, description from schedule");
                    // Each row is read through dynamic, so the column names must match exactly;
                    // both code and description take the title column.
                    return sqlExecute.Query<dynamic>(query).Select(o => new Generic_ListItem()
                    { id = o.schedule_id, code = o.title, description = o.title }).ToList();
                }
            }
            catch(Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "Data:listManager:CompanySchedules", "");
                return null;
            }
        }

        public List<Generic_ListItem> ScheduleTriggerTypes()
        {
            try
            {
                // Each enum name becomes an item whose id is its numeric value, parsed back from
                // the name, and whose code and description are the name itself.
                return Enum.GetNames(typeof(ScheduleTriggerType)).Select(o => new Generic_ListItem() { id = (int)Enum.Parse(typeof(ScheduleTriggerType), o), code = o, description = o }).ToList();
            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "Data:listManager:ScheduleTriggerTypes", "");
                return null;
            }
        }

        public List<Generic_ListItem> ScheduleMonthlyRecurTypes()
        {
            try
            {
                // Uses the same name-to-value mapping as ScheduleTriggerTypes, applied to
                // MonthlyRecurType.
                return Enum.GetNames(typeof(MonthlyRecurType)).Select(o => new Generic_ListItem() { id = (int)Enum.Parse(typeof(MonthlyRecurType), o), code = o, description = o }).ToList();
            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "Data:listManager:ScheduleMonthlyRecurTypes", "");
                return null;
            }
        }
        #endregion

        #region SalesmanCategories
        public List<Generic_ListItem> SalesmanCategories(int company_ID)
        {
            try
            {
                // Returns four fixed categories with ids 1 to 4; code, description and customid
                // all hold the same text.
                return new List<Generic_ListItem>()
                {
                    new Generic_ListItem{ id =1, code = "HOME", description = "HOME", customid = "HOME"},
                    new Generic_ListItem{ id =2, code = "TECH", description = "TECH", customid = "TECH"},
                    new Generic_ListItem{ id =3, code = "TELECOMS", description = "TELECOMS", customid = "TELECOMS"},
                    new Generic_ListItem{ id =4, code = "GENERIC", description = "GENERIC", customid = "GENERIC"}
                }.ToList();
            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "Data:listManager:SalesmanCategories", "");
                return null;
            }
        }
        #endregion

        #region SPIFundFolders
        public List<Generic_ListItem> SPIFundFolders (string language)
        {
            try
            {
                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))

                {
                    // Single quotes in language are doubled before the value is placed in the
                    // literal, so O'X becomes O''X; a null language formats as an empty string.
                    // The inner join on the English row drops any folder with no English
                    // translation, while the left join keeps folders that have no row in the
                    // requested language.
                    string query = string.Format(@"select folder.folder_id, folder.folder_code, folder.description, translation_lang.folder_name, translation_eng.folder_name as folder_name_eng, folder.""order""" +
                                                   @"from sys_spif_folder as folder
                                                   left join sys_spif_folder_translation as translation_lang
                                                   on folder.folder_id = translation_lang.folder_id and translation_lang.language = '{0}'
                                                   inner join sys_spif_folder_translation as translation_eng
                                                   on folder.folder_id = translation_eng.folder_id and translation_eng.language = 'en'", language?.Replace("'", "''"));


                    // Sorting by order happens in memory after the query. Description falls back
                    // in steps: with language fr and no French row, folder_name is null, so the
                    // English name is used, and if that is empty too, the folder's own
                    // description.
                    return sqlExecute.Query<dynamic>(query).OrderBy(x => x.order).Select(o => new Generic_ListItem()
                    { id = o.folder_id, code = o.folder_code, description = (!string.IsNullOrEmpty(o.folder_name) ? o.folder_name : (!string.IsNullOrEmpty(o.folder_name_eng) ? o.folder_name_eng : o.description)) }).ToList();

                }
            }
            catch (Exception Ex)
            {
                // The requested language is logged as extra context with the error.
                ErrorHandler.ErrorLog(Ex.Message, "Data:listManager:SPIFundsFolders", $"Language requested:{language}");
                return null;
            }
        }

        #endregion
    }
}
