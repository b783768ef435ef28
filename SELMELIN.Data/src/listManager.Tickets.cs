/*
 * Lookup lists for the ticketing screens: folders, statuses, send and notification types,
 * assignees, categories, master list items, stores, history types and reminder data, mostly as
 * value/text pairs for dropdowns. Every method builds its SQL with string.Format, opens its own
 * SQLExecute from ConnectionHelpers.GetConnectionInfo inside a using block, and maps the rows
 * through Query. The methods share no state and can be called in any order. Each one catches any
 * exception, logs the message with a location tag through ErrorHandler.ErrorLog, and returns null,
 * so a caller must tell a failed lookup (null) apart from an empty result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using BarcodeLib;
using SELMELIN.POCOs;
using Binarytree.Data;
using Binarytree.Data.Configuration;


using System.Net.Mail;
using System.Data;

using Npgsql;
using NpgsqlTypes;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Utilities;
using System.DirectoryServices.AccountManagement;

namespace SELMELIN.Data
{
    public partial class listManager
    {
        #region Ticketing ListManagers
            /// <summary>
            /// Returns the ticket folders with a label in the requested language, falling back to
            /// English and then to the folder's own description. The inner join on the English
            /// translation leaves out any folder that has no 'en' translation row.
            /// </summary>
            public List<Generic_ListItem> GetTicketFolders(string language)
            {
                try
                {
                    using (SQLExecute execute1 = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        // Doubling each single quote keeps the language text inside the quoted
                        // literal that '{0}' forms in the SQL. A null language formats as an empty
                        // string, so no language translation matches and every label falls back.
                        string safeLanguage = language == null ? null : language.Replace("'", "''");
                        string sqlQuery = string.Format(@"select folder.folder_id, folder.folder_code, folder.folder_description, translation_lang.folder_name,
                                                        translation_eng.folder_name as folder_name_eng, folder.orderby
						 from sys_ticket_folder as folder
                                                   left join sys_ticket_folder_translation as translation_lang
                                                   on folder.folder_id = translation_lang.folder_id and translation_lang.language = '{0}'
                                                   inner join sys_ticket_folder_translation as translation_eng
                                                   on folder.folder_id = translation_eng.folder_id and translation_eng.language = 'en'", safeLanguage);
                       
                     // Sorting by orderby happens in memory after the query, because the SQL has
                     // no ORDER BY. Label choice, for example: a folder with no row for language
                     // 'de' has a null folder_name and so takes folder_name_eng. If that English
                     // name is empty, it takes folder_description instead.
                     var list = execute1.Query<dynamic>(sqlQuery)
                                            .OrderBy(x => x.orderby)
                                            .Select(o => new Generic_ListItem() 
                                            { 
                                                id = o.folder_id, 
                                                code = o.folder_code,
                                                    description = (!string.IsNullOrEmpty(o.folder_name) ? o.folder_name :
                                                                       (string.IsNullOrEmpty(o.folder_name_eng) ? o.folder_description : o.folder_name_eng))

                                            }).ToList();

                        return list;
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged without the language, and the method returns null
                    // rather than an empty list.
                    ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetTicketFolders", "");
                    return null;
                }
            }

            /// <summary>
            /// Returns every row of sys_ticket_status as value/text pairs, with status_id as the
            /// value.
            /// </summary>
            public List<Generic_DropdownList> GetTicketStatuses(int companyID)
            {
                try
                {
                    using (SQLExecute execute1 = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        // The query takes no format arguments, so the same SQL runs for every
                        // company; companyID appears only in the error log.
                        string query = string.Format(@"SELECT status_id as value, description as text FROM sys_ticket_status");
                        return execute1.Query<Generic_DropdownList>(query).ToList();
                    }
                }
                catch (Exception ex)
                {
                    ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetTicketStatuses", "companyID |" + companyID.ToString());
                    return null;
                }
            }


            /// <summary>
            /// Lists the notification send types, with notif_send_type as the value and description
            /// as the text.
            /// </summary>
            public List<Generic_DropdownList> GetSendTypes()
            {
                try
                {
                    using (SQLExecute execute1 = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        string query = string.Format(@"SELECT notif_send_type as value, description as text FROM app_notification_send_type");
                        return execute1.Query<Generic_DropdownList>(query).ToList();
                    }
                }
                catch (Exception ex)
                {
                    ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetSendTypes", "Error");
                    return null;
                }
            }


            /// <summary>
            /// Lists the notifications themselves, mapping id to value and title to text.
            /// </summary>
            public List<Generic_DropdownList> GetNotificationTypes()
            {
                try
                {
                    using (SQLExecute execute1 = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        string query = string.Format(@"SELECT id as value, title as text FROM app_notification");
                        return execute1.Query<Generic_DropdownList>(query).ToList();
                    }
                }
                catch (Exception ex)
                {
                    ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetNotificationTypes", "error");
                    return null;
                }
            }

            /// <summary>
            /// Finds the people who may be assigned tickets in a company. A person qualifies when
            /// one of their roles has the tickets module enabled and the same role row grants
            /// "available for assign" as enabled, and their person_permissions row for that company
            /// is active.
            /// </summary>
            public List<Generic_DropdownList> AvailableTicketAssignees(int companyID)
            {
                try
                {
                    List<Generic_DropdownList> list = new List<Generic_DropdownList>();

                    // Placeholders: {0} is the tickets module code, {1} the Enabled permission
                    // value, {2} the company and {3} the assign-availability code. The subquery
                    // picks the roles with tickets enabled, and the outer conditions then need
                    // that role's rmp row to carry the assign code as enabled. The text reads as
                    // "code - username - first last". Because PostgreSQL's || yields NULL when any
                    // part is NULL, one missing name field leaves the whole text null.
                    string sqlQuery = string.Format(@"SELECT
                                                	p.person_id AS value,
                                                	( p.employee_code || ' - ' || p.username || ' - ' || p.first_name || ' ' || p.last_name ) AS text
                                                FROM person p
                                                JOIN person_company_role pr ON pr.person_id = p.person_id
                                                JOIN company_role_module_permissions rmp ON rmp.role_id = pr.role_id
                                                JOIN person_permissions pp ON pp.person_id = p.person_id
                                                WHERE 
                                                		pp.active = TRUE 
                                                AND rmp.role_id IN (
                                                                    SELECT DISTINCT ON (role_id) role_id
 							                                        FROM company_role_module_permissions
                                                                    WHERE pcode = {0} AND permission_value_pcode = {1}
                                                                   )
                                                AND rmp.pcode = {3}
                                                AND rmp.permission_value_pcode = {1}
                                                AND pp.company_id= {2};", (int)ModulePermission.SelmelinStore_Tickets, (int)PermissionType.Enabled, companyID, (int)ModulePermission.SelmelinStore_TicketsAvailableForAssign);
                    using (SQLExecute execute1 = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        // The empty list made above is replaced by the query result and is only
                        // returned as it stands if the assignment is never reached.
                        list = execute1.Query<Generic_DropdownList>(sqlQuery);
                    }
                    return list;
                }
                catch (Exception ex)
                {
                    ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:AvailableTicketAssignees", "");
                    return null;
                }
            }

            /// <summary>
            /// Lists one company's ticket categories that are not soft-deleted (is_deleted=false).
            /// </summary>
            public List<Generic_DropdownList> SearchTicketCategories(int company_id)
            {
                try
                {
                    List<Generic_DropdownList> list = new List<Generic_DropdownList>();

                    string sqlQuery = string.Format(@"SELECT category_id as value, description as text FROM company_ticket_category WHERE is_deleted=false AND company_id = {0};", company_id);
                    using (SQLExecute execute1 = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        list = execute1.Query<Generic_DropdownList>(sqlQuery);
                    }
                    return list;
                }
                catch (Exception ex)
                {
                    ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchTicketCategories", "Company ID: " + company_id);
                    return null;
                }
            }

            /// <summary>
            /// Lists the items of one master list for a company, with a display text built from
            /// code and title.
            /// </summary>
            public List<Generic_DropdownList> SearchTicketMasterListItems(int master_list_header_id, int company_id)
            {
                try
                {
                    List<Generic_DropdownList> list = new List<Generic_DropdownList>();

                    // In SQL, (x = '') IS NOT FALSE is true when x is empty or NULL. Worked cases:
                    // code 'A1' and title 'A1' give 'A1'; a null code with title 'Box' gives
                    // 'Box'; code 'A1' with an empty title gives 'A1'; code 'A1' with title 'Box'
                    // gives 'A1 - Box'.
                    string sqlQuery = string.Format(@"SELECT
                                                id as value,
                                                CASE WHEN NOT ((code = '') IS NOT FALSE) AND code = title THEN code WHEN (code = '') IS NOT FALSE THEN title WHEN (title = '') IS NOT FALSE THEN code ELSE code || ' - ' || title END as text
                                              FROM master_list_item
                                              WHERE master_list_id = {0} AND company_id = {1};", master_list_header_id, company_id);
                    using (SQLExecute execute1 = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        list = execute1.Query<Generic_DropdownList>(sqlQuery);
                    }
                    return list;
                }
                catch (Exception ex)
                {
                    ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchTicketMasterListItems", "Company ID |" + company_id);
                    return null;
                }
            }

            /// <summary>
            /// Lists a company's active stores that have at least one active user whose store role
            /// has the tickets module enabled and is marked available for ticket assignment. The
            /// role comes from company_store_users, not from person_company_role as in
            /// AvailableTicketAssignees.
            /// </summary>
            public List<Generic_DropdownList> GetActiveCompanyStoresBasedOnTickets(int companyID)
            {
                try
                {
                    // Placeholders: {0} is the tickets module code, {1} Enabled, {2} the
                    // assign-availability code and {3} the company. The text is store_code and
                    // description joined by a single space.
                    string sqlQuery = string.Format(@"SELECT
                                                	s.store_id AS VALUE,
                                                	s.store_code || ' ' || s.description AS TEXT
                                                FROM company_stores s
                                                JOIN company_store_users su ON su.store_id = s.store_id
                                                JOIN company_role_module_permissions rmp ON rmp.role_id = su.role_id
                                                JOIN person_permissions pp ON pp.person_id = su.user_id
                                                WHERE 
                                                s.active = TRUE
                                                AND pp.active = TRUE 
                                                AND rmp.role_id IN (
                                                                      SELECT DISTINCT ON (role_id) role_id
                                                			        FROM company_role_module_permissions
                                                                      WHERE pcode = {0} AND permission_value_pcode = {1}
                                                                   )
                                                AND rmp.pcode = {2}
                                                AND rmp.permission_value_pcode = {1}
                                                AND s.company_id = {3};", (int)ModulePermission.SelmelinStore_Tickets, (int)PermissionType.Enabled, (int)ModulePermission.SelmelinStore_TicketsAvailableForAssign, companyID);
                    using (SQLExecute execute1 = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        return execute1.Query<Generic_DropdownList>(sqlQuery);
                    }
                }
                catch (Exception ex)
                {
                    ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:GetHistoryTypes", "");
                    return null;
                }
            }

            /// <summary>
            /// Returns a company's custom statuses that map to the system New status and are
            /// visible to the given role, in status_order. When getOnlyAllowedForSelection is true,
            /// only statuses flagged allow_selection are kept.
            /// </summary>
            public List<Generic_DropdownList> GetOnlyNewTicketStatusesByRoleVisible(int roleID, int companyID, bool getOnlyAllowedForSelection = false)
            {
                try
                {
                    List<Generic_DropdownList> statuses = new List<Generic_DropdownList>();

                    // allow_select is spliced in at {2}, so it is either an empty string or a
                    // complete extra AND clause with spaces on both sides.
                    string allow_select = string.Empty;
                    if (getOnlyAllowedForSelection)
                    {
                        allow_select = " AND allow_selection = TRUE ";
                    }

                    // DISTINCT(cts.custom_status_id) in PostgreSQL applies DISTINCT to the whole
                    // selected row. A SELECT DISTINCT may only ORDER BY selected columns, which is
                    // why status_order is in the select list. Rows whose left join found no
                    // visibility row have a NULL role_id and are dropped by the ctsrv.role_id
                    // filter, so only statuses with a visibility row for the role are returned.
                    string query = string.Format(@"SELECT
        	                                            DISTINCT(cts.custom_status_id) AS value,
        	                                            cts.description AS text,
                                                        cts.status_order
                                                       FROM
        	                                            company_ticket_status cts
        	                                            LEFT JOIN company_ticket_status_role_visible ctsrv ON ctsrv.custom_status_id = cts.custom_status_id
                                                       WHERE
        	                                            cts.sys_ticket_status_id = {3}
                                                        AND cts.company_id = {0} AND ctsrv.role_id = {1} {2} ORDER BY cts.status_order ASC;", companyID, roleID, allow_select, (int)Enums.TicketStatus.New);
                    using (SQLExecute execute1 = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        statuses = execute1.Query<Generic_DropdownList>(query);
                    }

                    return statuses;
                }
                catch (Exception ex)
                {
                    ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:GetOnlyNewTicketStatusesByRoleVisible", "Company ID: " + companyID);
                    return null;
                }
            }

            /// <summary>
            /// Returns the ticket history types labelled in the requested language, falling back to
            /// the type's own description. Unlike GetTicketFolders, the English translation is only
            /// joined, never read, so it serves only to leave out types that have no 'en' row.
            /// </summary>
            public List<Generic_DropdownList> GetHistoryTypes(string language)
            {
                try
                {
                    // Quotes are doubled for the same reason as in GetTicketFolders, to keep the
                    // language inside the '{0}' literal.
                    string safeLanguage = language == null ? null : language.Replace("'", "''");
                    string sqlQuery = string.Format(@"select types.type_id as value, CASE WHEN translation_lang.type_description IS NOT NULL THEN translation_lang.type_description ELSE types.type_description END as text
						 from company_ticket_history_types as types
                                                   left join company_ticket_history_type_translation as translation_lang
                                                   on types.type_id = translation_lang.type_id and translation_lang.language = '{0}'
                                                   inner join company_ticket_history_type_translation as translation_eng
                                                   on types.type_id = translation_eng.type_id and translation_eng.language = 'en'", safeLanguage);
                    using (SQLExecute execute1 = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        return execute1.Query<Generic_DropdownList>(sqlQuery);
                    }
                }
                catch (Exception ex)
                {
                    ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:GetHistoryTypes", "");
                    return null;
                }
            }

            /// <summary>
            /// Builds a value/text list from any table, with the table and the two column names
            /// placed verbatim into the SQL. A caller must therefore pass names that exist in the
            /// database; an unknown name makes the query fail, which is logged and returns null.
            /// </summary>
            public List<Generic_DropdownList> GetReminderModuleInfos(string table_name, string column_id, string column_descr)
            {
                try
                {
                    string query = string.Format(@"SELECT {0} AS value,
                                        {1} AS text FROM {2};", column_id, column_descr, table_name);
                    using (SQLExecute execute1 = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        return execute1.Query<Generic_DropdownList>(query);
                    }
                }
                catch (Exception ex)
                {
                    ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetReminderModuleInfos", "Table Name: " + table_name);
                    return null;
                }
            }

            /// <summary>
            /// Loads every column of every sys_reminder_rule row into CompanyReminderTargetRule
            /// objects, matching columns to properties by name.
            /// </summary>
            public List<CompanyReminderTargetRule> GetReminderTargetRules()
            {
                try
                {
                    using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        return execute.Query<CompanyReminderTargetRule>(@"SELECT * FROM sys_reminder_rule;");
                    }
                }
                catch (Exception ex)
                {
                    // Here the log tag is GetReminderTargetRule and the context is empty, because
                    // the method takes no inputs.
                    ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetReminderTargetRule", string.Empty);
                    return null;
                }
            }
        #endregion
    }
}
