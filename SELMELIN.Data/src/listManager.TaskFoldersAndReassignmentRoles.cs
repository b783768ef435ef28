/*
 * Both methods read lookup lists from the database through a new SQLExecute connection opened per
 * call. Query rows are mapped into generic list or dropdown items. On any exception the method
 * logs the message with its own source name and returns null instead of throwing, so callers must
 * handle null as well as an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Dapper;
using SELMELIN.POCOs;

namespace SELMELIN.Data
{
    public partial class listManager
    {
        /// <summary>
        /// searches for all action task folders
        /// </summary>
        /// <param name="language">language used</param>
        /// <param name="isTask">not used by this query. Default true</param>
        /// <returns></returns>
        public List<Generic_ListItem> GetActionTaskFolders(string language, bool isTask = true)
        {
	        try
	        {
		        using (var dba = new Binarytree.Data.SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
		        {
			        // Null language becomes an empty string and single quotes are doubled before
			        // the value is placed inside the quoted literal. The inner join on the 'en'
			        // row drops folders that have no English translation, while the left join
			        // leaves folder_name null when the requested language is missing.
			        var sql_search = string.Format(@"select folder.folder_id, folder.folder_code, folder.description, translation_lang.folder_name, translation_eng.folder_name as folder_name_eng, folder.order
											 from sys_task_folder as folder
                                                   left join sys_task_folder_translation as translation_lang
                                                   on folder.folder_id = translation_lang.folder_id and translation_lang.language = '{0}'
                                                   inner join sys_task_folder_translation as translation_eng
                                                   on folder.folder_id = translation_eng.folder_id and translation_eng.language = 'en'", (language ?? string.Empty).Replace("'", "''"));
			        // Rows are sorted by order in memory. The label falls back from the
			        // requested-language name to the English name, then to the folder description;
			        // for example 'de' with no German row shows the English name.
			        return dba.Query<dynamic>(sql_search).OrderBy(x => x.order).Select(o => new Generic_ListItem
			        {
				        id = o.folder_id,
				        code = o.folder_code,
				        description = !string.IsNullOrEmpty(o.folder_name) ? o.folder_name : (string.IsNullOrEmpty(o.folder_name_eng) ? o.description : o.folder_name_eng)
                    }).ToList();
            }
        }
        catch (Exception ex) {	// SEARCH error
	        ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetActionTaskFolders", "");
	        return null;
        }
        }

        /// <summary>
        /// get a list of reassignment roles based on a company
        /// </summary>
        /// <param name="company_id">Company ID</param>
        /// <returns></returns>
        public List<Generic_DropdownList> SearchReassignmentRoles(int company_id)
        {
	        try
	        {
		        var returnlst = new List<Generic_DropdownList>();

		        using (var dba = new Binarytree.Data.SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
		        {
			        // Only roles with a permission row for this company, for the personal-tasks
			        // module, and with the enabled value are returned; enum members are cast to
			        // int so the numbers go straight into the SQL.
			        var sql_search = string.Format(@"SELECT
	                                company_role.role_id as value,
                                    company_role.description as text
                                FROM
	                                company_role
                                INNER JOIN company_role_module_permissions ON company_role.role_id = company_role_module_permissions.role_id
                                WHERE
	                                company_role_module_permissions.company_id = {0}
                                AND company_role_module_permissions.pcode = {1}
                                AND company_role_module_permissions.permission_value_pcode = {2};",
                        company_id,
                        (int)ModulePermission.SelmelinStore_MyTasks_PersonalTasks,
                        (int)PermissionType.Enabled);

			        // The columns are aliased value and text so that Dapper maps them by name onto
			        // the dropdown items.
			        returnlst = dba.Query<Generic_DropdownList>(sql_search).ToList();
		        }

		        // If no rows match, an empty list is returned rather than null.
		        return returnlst;
	        }
        catch (Exception ex) {	// SEARCH error
	        ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SearchReassignmentRoles", "Company ID: " + company_id);
	        return null;
        }
        }
    }
}
