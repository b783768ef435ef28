/*
 * Supplies the lists behind selection controls: campaign statuses with names in the requested
 * language, product categories for one company, and two fixed folder lists for loyalty requests.
 * The two database methods each open their own SQLExecute on the connection info from
 * GetConnectionInfo and dispose it when the using block ends. Every method catches any exception,
 * logs its message with a location tag and returns null, so callers must treat null as failure
 * rather than as an empty list. The folder methods take a language argument but never use it.
 */
using Binarytree.Data;
using Binarytree.Data.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs;
using static SELMELIN.Data.Data_Helpers.ConnectionHelpers;
using SELMELIN.Data.Data_Helpers;
using System.Data.SqlClient;

namespace SELMELIN.Data
{
    public partial class listManager
    {

        /// <summary>
        /// Builds one item per campaign status. The inner join on the English translation drops any
        /// status that has no 'en' row. The left join on the requested language keeps a status even
        /// when that translation is missing.
        /// </summary>
        public List<Generic_ListItem> CampaignStatuses(string language)
        {
            try
            {
                using (SQLExecute sql = new SQLExecute(GetConnectionInfo()))
                {
                    // A null language becomes an empty string so Replace cannot throw. Single
                    // quotes are doubled so the value stays inside its SQL string literal.
                    string statusSql = string.Format(@"select status.status_id, status.status_code, status.description, translation_lang.status_name, translation_eng.status_name as status_name_eng from sys_campaign_status as status
                                                   left join sys_campaign_status_translation as translation_lang
                                                   on status.status_id = translation_lang.status_id and translation_lang.language = '{0}'
                                                   inner join sys_campaign_status_translation as translation_eng
                                                   on status.status_id = translation_eng.status_id and translation_eng.language = 'en'", (language ?? string.Empty).Replace("'", "''"));

                    // The description falls back in order: the requested-language name, then the
                    // English name, then the base description. For example, a request for "fr" on
                    // a status with no French row gives a null status_name, so the English name is
                    // used.
                    return sql.Query<dynamic>(statusSql).ToList().Select(o => new Generic_ListItem
                    {
                        id = o.status_id,
                        code = o.status_code,
                        description = (!String.IsNullOrEmpty(o.status_name) ? o.status_name : (!String.IsNullOrEmpty(o.status_name_eng) ? o.status_name_eng : o.description))
                    }).ToList();
                }
            }
            catch (Exception error)
            {
                ErrorHandler.ErrorLog(error.Message, "Data:listManager:QuestionnaireStatuses", "");
                // Null signals failure, unlike an empty list, which means the query found no rows.
                return null;
            }
        }

        /// <summary>
        /// companyID is an int, so formatting it into the SQL yields only a number. The columns are
        /// aliased value and text for the dropdown items.
        /// </summary>
        public List<Generic_DropdownList> GetProductCategories(int companyID)
        {
            try
            {
                string sql = string.Format(@"select category_id as value, code as text from company_product_category where company_id = {0}", companyID);
                List<Generic_DropdownList> output = new List<Generic_DropdownList>();

                using (SQLExecute sqlExecute = new SQLExecute(GetConnectionInfo()))
                {
                    // Replaces the empty list created above with the query result.
                    output = sqlExecute.Query<Generic_DropdownList>(sql);
                }

                return output;
            }
            catch (Exception error)
            {
                // The company ID is logged as context so a failure can be traced to its input.
                ErrorHandler.ErrorLog(error.Message, "Data:listManager:GetProductCategories", "companyID |" + companyID);
                return null;
            }
        }

        public List<Generic_ListItem> GetLoyaltyAttributionFolders(string language)
        {
            try
            {
                // Returns four fixed folders with ids -1 to -4. Nothing is read from the database,
                // so the text is the same whatever language is passed.
                return new List<Generic_ListItem>
                {
                    new Generic_ListItem
                    {
                        id = -1,
                        code = "All",
                        description = " All Requests"
                    },
                    new Generic_ListItem
                    {
                        id = -2,
                        code = "Pending",
                        description = "Pending Requests"
                    },
                    new Generic_ListItem
                    {
                        id = -3,
                        code = "Finalised",
                        description = "Finalised Requests"
                    },
                    new Generic_ListItem
                    {
                        id = -4,
                        code = "Rejected",
                        description = "Rejected Requests"
                    }
                };
            }
            catch (Exception error)
            {
                ErrorHandler.ErrorLog(error.Message, "Data:listManager:GetLoyaltyAttributionFolders", "");
                return null;
            }
        }

        public List<Generic_ListItem> GetLoyaltyRewardRequestsFolders(string language)
        {
            try
            {
                // Has the same shape and ids as the attribution folders, except that the third
                // folder is Approved where that list has Finalised.
                return new List<Generic_ListItem>
                {
                    new Generic_ListItem
                    {
                        id = -1,
                        code = "All",
                        description = " All Requests"
                    },
                    new Generic_ListItem
                    {
                        id = -2,
                        code = "Pending",
                        description = "Pending Requests"
                    },
                    new Generic_ListItem
                    {
                        id = -3,
                        code = "Approved",
                        description = "Approved Requests"
                    },
                    new Generic_ListItem
                    {
                        id = -4,
                        code = "Rejected",
                        description = "Rejected Requests"
                    }
                };
            }
            catch (Exception error)
            {
                ErrorHandler.ErrorLog(error.Message, "Data:listManager:GetLoyaltyRewardRequestsFolders", "");
                return null;
            }
        }
    }
}
