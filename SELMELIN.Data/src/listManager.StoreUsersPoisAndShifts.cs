/*
 * Builds value/text lists for dropdowns and pickers: store staff working today, task assignees,
 * company people, POI groups, tag types, questionnaires, shifts, POIs and POI types. Methods fetch
 * rows in one of two ways. Some format a raw PostgreSQL query and map it with eSQL.Query. Others
 * pass equality FilterNode lists through a PagingExtender built for POSTGRESQL into eSQL.Select,
 * then copy each row into a Generic_DropdownList or Generic_ListItem. Each method opens and
 * disposes its own SQLExecute, so the methods share no state and can be called in any order. Every
 * method catches any exception, logs it through ErrorHandler.ErrorLog and returns null, so callers
 * must treat null as failure and an empty list as no matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data.Entity;
using System.Data;

using SELMELIN.POCOs;
using SELMELIN.POCOs.Profile;
using SELMELIN.POCOs.Shift;

using Binarytree.Data;
using System.Data.SqlClient;
using System.Data.Entity.Validation;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.Entity;
using SELMELIN.Utilities;


namespace SELMELIN.Data
{
    public partial class listManager
    {
        /// <summary>
        /// Returns staff of one store in one company who have a row in today's salesman shift
        /// table, with the person id as value and code, role, username and full name as text.
        /// </summary>
        public List<Generic_DropdownList> TodayWorkingStoreUsers(int StoreID,int CompanyID)
        {

            try
            {
                List<Generic_DropdownList> obj = new List<Generic_DropdownList>();

                // Although the store tables are LEFT JOINed, the WHERE tests on company_stores
                // columns drop every row without a matching store, so only people linked to this
                // store remain. The INNER JOIN matches on employee_code, so a person whose code is
                // NULL or absent from today's shifts is never listed. DISTINCT ON keeps one row
                // per person_id; there is no ORDER BY, so if a person holds several roles in the
                // store, PostgreSQL picks which role appears. PostgreSQL's || yields NULL if any
                // part is NULL, so a missing role description or name blanks the whole text.
                string com = string.Format(@"SELECT
	                                            DISTINCT ON (person.person_id) person.person_id AS VALUE,
	                            (
		                                            person.employee_code || ' ' || company_role.description || ' ' || person.username || ' - ' || person.first_name || ' ' || person.last_name
	                                            ) AS TEXT
                            FROM
	                            person
                            LEFT JOIN company_store_users ON company_store_users.user_id = person.person_id
                            LEFT JOIN company_stores ON company_stores.store_id = company_store_users.store_id
                                            LEFT JOIN company_role ON company_role.role_id = company_store_users.role_id
                            INNER JOIN company_store_salesman_today_shifts ON person.employee_code = company_store_salesman_today_shifts.employee
                                            WHERE
	                                            company_stores.store_id = {0} AND company_stores.company_id = {1};", StoreID,CompanyID);

                // The connection is opened for this single query and disposed when the using block
                // ends, even if Query throws.
                using (SQLExecute eSQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    obj = eSQL.Query<Generic_DropdownList>(com);
                }

                return obj;
            }
            catch (Exception ex)
            {
                // Only the store id goes into the log context; the company id is not recorded.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:TodayWorkingStoreUsers", "StoreID: " + StoreID);
                return null;
            }
        }
        /// <summary>
        /// Like TodayWorkingStoreUsers, but only keeps people whose store role may re-assign the
        /// given task action, and the text has no role.
        /// </summary>
        public List<Generic_DropdownList> TodayWorkingStoreUsersForReAssign(int actionID, int storeID, int companyID)
        {

            try
            {
                List<Generic_DropdownList> obj = new List<Generic_DropdownList>();

                // The format arguments are passed as storeID, actionID, companyID, so {1} is the
                // action id and {2} is the company id, not in parameter order. There is no
                // DISTINCT, so a person matching several store-user rows or several shift rows
                // today appears once per matching combination. The company is checked on
                // company_store_users rather than company_stores. A person is included when any of
                // their roles in this store appears in task_action_re_assigner for the action.
                string com = string.Format(@"SELECT
	                            person.person_id AS value,
	                            (
		                            person.employee_code || ' - ' || person.username || ' - ' || person.first_name || ' ' || person.last_name
	                            ) AS text
                            FROM
	                            person
                            LEFT JOIN company_store_users ON company_store_users.user_id = person.person_id
                            LEFT JOIN company_stores ON company_stores.store_id = company_store_users.store_id
                            INNER JOIN company_store_salesman_today_shifts ON person.employee_code = company_store_salesman_today_shifts.employee
                            WHERE company_stores.store_id = {0}
                            AND company_store_users.role_id in (SELECT role_id FROM task_action_re_assigner WHERE task_action_id = {1})
                            AND company_store_users.company_id = {2} ;", storeID, actionID, companyID);

                using (SQLExecute eSQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    obj = eSQL.Query<Generic_DropdownList>(com);
                }

                return obj;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:TodayWorkingStoreUsersForReAssign", "StoreID: " + storeID);
                return null;
            }
        }

        /// <summary>
        /// Lists people eligible for tasks in a store. It leaves out anyone whose role has the
        /// area-task management permission above Enabled.
        /// </summary>
        public List<Generic_DropdownList> AvailableAssigneesFromTeam(int StoreID, int CompanyID)
        {

            try
            {
                List<Generic_DropdownList> obj = new List<Generic_DropdownList>();

                // Joining company_role_module_permissions yields one row per permission the role
                // has, and DISTINCT ON (P.person_id) collapses these back to one row per person. A
                // role with no permission rows at all is dropped by that inner join. The NOT IN
                // subquery gathers roles whose ManageAreaTasks permission value is strictly
                // greater than the integer of PermissionType.Enabled. A role whose value equals
                // Enabled exactly is kept. Both enum values are cast to int and written into the
                // SQL as numbers.
                string com = string.Format(@"SELECT
                                                DISTINCT ON (P.person_id) P.person_id AS
                                              VALUE
                                                ,
                                                (
                                                  P.employee_code || ' ' || emt.role_description || ' ' || P.username || ' - ' || P.first_name || ' ' || P.last_name
                                                ) AS TEXT
                                              FROM
                                                eligible_mytasks_targets emt
                                              JOIN person P ON emt.person_id = P.person_id
                                              JOIN company_role cr ON cr.role_id = emt.role_id
                                              JOIN company_role_module_permissions rmp ON rmp.role_id = emt.role_id
                                              WHERE emt.store_id = {0} AND emt.company_id = {1}
                                              AND rmp.role_id NOT IN (SELECT DISTINCT ON (role_id) role_id
                                             	                      FROM company_role_module_permissions
                                                                      WHERE pcode={2} AND permission_value_pcode>{3}
                                                                     );
                                            ",StoreID, CompanyID, (int)ModulePermission.SelmelinStore_ManageAreaTasks, (int)PermissionType.Enabled);

                using (SQLExecute eSQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    obj = eSQL.Query<Generic_DropdownList>(com);
                }

                return obj;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:AvailableAssigneesFromTeam", "StoreID: " + StoreID);
                return null;
            }
        }
        /// <summary>
        /// Lists task-eligible people in a store whose role may re-assign the given action, with
        /// code, username and full name as text.
        /// </summary>
        public List<Generic_DropdownList> AvailableAssigneesForReAssign(int action_id, int storeID, int companyID)
        {

            try
            {
                List<Generic_DropdownList> obj = new List<Generic_DropdownList>();

                // Person is LEFT JOINed, so an eligible_mytasks_targets row with no matching
                // person still returns a row with a NULL value and text. There is no DISTINCT, so
                // a person listed under several eligible roles appears once per row. As in the
                // method above, argument order puts the action id in {1} and the company id in
                // {2}.
                string com = string.Format(@"SELECT
                                            P.person_id AS value,
                                            (P.employee_code || ' - ' || P.username || ' - ' || P.first_name || ' ' || P.last_name) AS text
                                        FROM eligible_mytasks_targets emt
                                        LEFT JOIN person P ON emt.person_id = P.person_id
                                        WHERE emt.store_id = {0}
                                        AND emt.role_id in (SELECT role_id FROM task_action_re_assigner WHERE task_action_id = {1})
                                        AND company_id = {2};", storeID, action_id, companyID);

                using (SQLExecute eSQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    obj = eSQL.Query<Generic_DropdownList>(com);
                }

                return obj;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchCompanyDepartmentsByParam", "StoreID: " + storeID);
                return null;
            }
        }

        /// <summary>
        /// Returns every person linked to the company through company_people, with username as text
        /// and person_id as value.
        /// </summary>
        public List<Generic_DropdownList> Persons(int Company_ID)
        {
            try
            {
                List<Generic_DropdownList> obj = new List<Generic_DropdownList>();

                new CompanyManager(db);
                List<Person> people = new List<Person>();

                // Rows are mapped straight onto Person with select *, so the joined company_people
                // columns come back in the same result set.
                string com = string.Format(@"select * from person p join company_people cp on cp.person_id=p.person_id where company_id = {0} ",Company_ID);

                using (SQLExecute eSQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    people = eSQL.Query<Person>(com);
                }

                // The result keeps the query's order with one entry per joined row, so a person
                // linked to the company more than once is listed more than once.
                foreach (var person in people)
                {
                    Generic_DropdownList dl = new Generic_DropdownList();
                    dl.text = person.username;
                    dl.value = person.person_id;

                    obj.Add(dl);
                }

                // ToList returns a new copy of the list that was just built.
                return obj.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:Persons", "");
                return null;
            }
        }

        /// <summary>
        /// Same query as Persons, but the text is built for reading, with the employee code when
        /// one is set.
        /// </summary>
        public List<Generic_DropdownList> CompanyPeople(int Company_ID)
        {
            try
            {
                List<Generic_DropdownList> obj = new List<Generic_DropdownList>();

                new CompanyManager(db);
                List<Person> people = new List<Person>();

                string com = string.Format(@"select * from person p join company_people cp on cp.person_id=p.person_id where company_id = {0} ", Company_ID);

                using (SQLExecute eSQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    people = eSQL.Query<Person>(com);
                }

                foreach (var person in people)
                {
                    Generic_DropdownList dl = new Generic_DropdownList();
                    // A blank or whitespace-only code counts as missing. For example, code E7,
                    // names A and B and username u give "E7 - A B [u]"; with no code the text is
                    // "A B [u]".
                    if (!string.IsNullOrWhiteSpace(person.employee_code))
                    {
                        dl.text = person.employee_code + " - " + person.first_name + " " + person.last_name + " [" + person.username + "]";
                    }
                    else
                    {
                        dl.text = person.first_name + " " + person.last_name + " [" + person.username + "]";
                    }
                    dl.value = person.person_id;

                    obj.Add(dl);
                }

                return obj.ToList();
            }
            catch (Exception ex)
            {
                // This method logs under the same tag as Persons, so log entries from the two
                // cannot be told apart by tag.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:Persons", "");
                return null;
            }
        }


        /// <summary>
        /// Returns the company's POI groups that are not flagged deleted, titled by group title and
        /// keyed by company_group_poi_id.
        /// </summary>
        public List<Generic_DropdownList> PoiGroups(int Company_ID)
        {
            try
            {
                List<Generic_DropdownList> obj = new List<Generic_DropdownList>();
                // Filters are FilterNode entries with a column key, a string value and the
                // "equals" mark, so the company id is sent as text.
                List<Binarytree.Data.Extenders.FilterNode> filter = new List<Binarytree.Data.Extenders.FilterNode>()
                {
                    new Binarytree.Data.Extenders.FilterNode() { key = "company_id", value = Company_ID.ToString(), mark = "equals" }
                };

                using (SQLExecute eSQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The is_deleted filter is added to the list before the extender is built, so
                    // it is part of the same query as the company filter.
                    filter.Add(new Binarytree.Data.Extenders.FilterNode() { key = "is_deleted", value = "false", mark = "equals" });
                    List<POCOs.PoiGroup> items = eSQL.Select<POCOs.PoiGroup>(
                        new Binarytree.Data.Extenders.PagingExtender
                        {
                            totalPages = 1,
                            totalRows = 1,
                            pageIndex = 0,
                            pageSize = 10,
                            filter = filter,
                            sort = new List<Binarytree.Data.Extenders.SortNode>(),
                            quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                        }.GetExtender<POCOs.PoiGroup>(Binarytree.Data.Enums.dbType.POSTGRESQL), false);

                    // Entries keep the order in which Select returned them; no sort nodes are
                    // supplied.
                    foreach (var item in items)
                    {
                        Generic_DropdownList t = new Generic_DropdownList();
                        t.text = item.title;
                        t.value = item.company_group_poi_id;

                        obj.Add(t);
                    }
                }
                return obj.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:PoiGroups", "");
                return null;
            }
        }

        /// <summary>
        /// Returns tag types as dropdown entries using title as text and type_id as value. The
        /// extender carries no filter list, so the company id is not part of the query.
        /// </summary>
        public List<Generic_DropdownList> SysCompanyTagTypesDropdownList(int Company_ID)
        {
            try
            {
                List<Generic_DropdownList> obj = new List<Generic_DropdownList>();

                using (SQLExecute eSQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Paging values are fixed to page 0 with size 10 and empty sort and
                    // quick-filter lists, the same shape every Select in this file uses.
                    List<POCOs.Profile.SysCompanyTagType> items = eSQL.Select<POCOs.Profile.SysCompanyTagType>(
                        new Binarytree.Data.Extenders.PagingExtender
                        {
                            totalPages = 1,
                            totalRows = 1,
                            pageIndex = 0,
                            pageSize = 10,
                            sort = new List<Binarytree.Data.Extenders.SortNode>(),
                            quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                        }.GetExtender<POCOs.Profile.SysCompanyTagType>(Binarytree.Data.Enums.dbType.POSTGRESQL), false);

                    foreach (var item in items)
                    {
                        Generic_DropdownList t = new Generic_DropdownList();
                        t.text = item.title;
                        t.value = item.type_id;

                        obj.Add(t);
                    }
                }

                return obj.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SysCompanyTagTypes", "");
                return null;
            }
        }
        /// <summary>
        /// Same Select as SysCompanyTagTypesDropdownList, but each row becomes a Generic_ListItem
        /// instead of a dropdown entry.
        /// </summary>
        public List<Generic_ListItem> SysCompanyTagTypes(int Company_ID)
        {
            try
            {
                List<Generic_ListItem> obj = new List<Generic_ListItem>();

                using (SQLExecute eSQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    List<POCOs.Profile.SysCompanyTagType> items = eSQL.Select<POCOs.Profile.SysCompanyTagType>(
                        new Binarytree.Data.Extenders.PagingExtender
                        {
                            totalPages = 1,
                            totalRows = 1,
                            pageIndex = 0,
                            pageSize = 10,
                            sort = new List<Binarytree.Data.Extenders.SortNode>(),
                            quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                        }.GetExtender<POCOs.Profile.SysCompanyTagType>(Binarytree.Data.Enums.dbType.POSTGRESQL), false);

                    foreach (var item in items)
                    {
                        Generic_ListItem t = new Generic_ListItem();
                        t.description = item.title;
                        t.id = item.type_id;
                        // The fields are mapped crosswise: the tag's title goes into description,
                        // its description into code, and type_id into id.
                        t.code = item.description;

                        obj.Add(t);
                    }
                }

                return obj.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SysCompanyTagTypes", "");
                return null;
            }
        }

        /// <summary>
        /// Returns the company's questionnaires meant for campaigns that are in Queued status,
        /// titled by title and keyed by questionnaire_id.
        /// </summary>
        public List<Generic_DropdownList> Questionnaires(int Company_ID, bool allQuestionnaires = false, bool usedInCmpn = false)
        {
            try
            {
                List<Generic_DropdownList> obj = new List<Generic_DropdownList>();

                // All three filters must match. The used_for and status values are the enum
                // members cast to int and written as strings.
                List<Binarytree.Data.Extenders.FilterNode> filter = new List<Binarytree.Data.Extenders.FilterNode>()
                {
                    new Binarytree.Data.Extenders.FilterNode() { key = "company_id", value = Company_ID.ToString(), mark = "equals" },
                    new Binarytree.Data.Extenders.FilterNode() { key = "used_for", value = ((int)SELMELIN.POCOs.Enums.QuestionnaireUsedFor.Campaigns).ToString(), mark = "equals" },
                    new Binarytree.Data.Extenders.FilterNode() { key = "status", value = ((int)SELMELIN.POCOs.Enums.QuestionnaireStatusDescr.Queued).ToString(), mark = "equals" }
                };

                // With the default usedInCmpn false, questionnaires already used in a campaign are
                // left out; passing true drops this filter, so used and unused ones are both
                // returned.
                if (!usedInCmpn)
                {
                    filter.Add(new Binarytree.Data.Extenders.FilterNode() { key = "has_used_in_campaign", value = "false", mark = "equals" });
                }

                using (SQLExecute eSQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    
                    List<POCOs.Questionnaire> items = eSQL.Select<POCOs.Questionnaire>(
                        new Binarytree.Data.Extenders.PagingExtender
                        {
                            totalPages = 1,
                            totalRows = 1,
                            pageIndex = 0,
                            pageSize = 10,
                            filter = filter,
                            sort = new List<Binarytree.Data.Extenders.SortNode>(),
                            quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                        }.GetExtender<POCOs.Questionnaire>(Binarytree.Data.Enums.dbType.POSTGRESQL), false);

                    foreach (var item in items)
                    {
                        Generic_DropdownList q = new Generic_DropdownList();
                        q.text = item.title;
                        q.value = item.questionnaire_id;

                        obj.Add(q);
                    }
                }

                return obj.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:Questionnaires", "");
                return null;
            }
        }

        /// <summary>
        /// Returns the company's shifts, with the shift description as text and shift_id as value.
        /// </summary>
        public List<Generic_DropdownList> Shifts(int Company_ID)
        {
            try
            {
                List<Generic_DropdownList> obj = new List<Generic_DropdownList>();

                using (SQLExecute eSQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    // The only filter is company_id, so all shifts of the company are eligible
                    // regardless of any other column.
                    List<POCOs.Shift.Shift> items = eSQL.Select<POCOs.Shift.Shift>(
                        new Binarytree.Data.Extenders.PagingExtender
                        {
                            totalPages = 1,
                            totalRows = 1,
                            pageIndex = 0,
                            pageSize = 10,
                            filter = new List<Binarytree.Data.Extenders.FilterNode>()
                            {
                                new Binarytree.Data.Extenders.FilterNode() { key = "company_id", value = Company_ID.ToString(), mark = "equals" }
                            },
                            sort = new List<Binarytree.Data.Extenders.SortNode>(),
                            quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                        }.GetExtender<POCOs.Shift.Shift>(Binarytree.Data.Enums.dbType.POSTGRESQL), false);

                    foreach (var item in items)
                    {
                        Generic_DropdownList q = new Generic_DropdownList();
                        q.text = item.description;
                        q.value = item.shift_id;

                        obj.Add(q);
                    }
                }

                return obj.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:Shifts", "");
                return null;
            }
        }

        /// <summary>
        /// Returns the company's POIs, with description as text and id as value, filtered only by
        /// company_id.
        /// </summary>
        public List<Generic_DropdownList> Pois(int Company_ID)
        {
            try
            {
                List<Generic_DropdownList> obj = new List<Generic_DropdownList>();

                using (SQLExecute eSQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    List<POCOs.Poi> items = eSQL.Select<POCOs.Poi>(
                        new Binarytree.Data.Extenders.PagingExtender
                        {
                            totalPages = 1,
                            totalRows = 1,
                            pageIndex = 0,
                            pageSize = 10,
                            filter = new List<Binarytree.Data.Extenders.FilterNode>()
                            {
                                new Binarytree.Data.Extenders.FilterNode() { key = "company_id", value = Company_ID.ToString(), mark = "equals" }
                            },
                            sort = new List<Binarytree.Data.Extenders.SortNode>(),
                            quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                        }.GetExtender<POCOs.Poi>(Binarytree.Data.Enums.dbType.POSTGRESQL), false);

                    foreach (var item in items)
                    {
                        Generic_DropdownList t = new Generic_DropdownList();
                        t.text = item.description;
                        t.value = item.id;

                        obj.Add(t);
                    }
                }

                return obj.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:Pois", "");
                return null;
            }
        }

        /// <summary>
        /// Returns the company's POI types, filtered only by company_id, for a dropdown.
        /// </summary>
        public List<Generic_DropdownList> PoiTypesDropdown(int Company_ID)
        {
            try
            {
                List<Generic_DropdownList> obj = new List<Generic_DropdownList>();

                using (SQLExecute eSQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {


                    List<POCOs.PoiType> items = eSQL.Select<POCOs.PoiType>(
                        new Binarytree.Data.Extenders.PagingExtender
                        {
                            totalPages = 1,
                            totalRows = 1,
                            pageIndex = 0,
                            pageSize = 10,
                            filter = new List<Binarytree.Data.Extenders.FilterNode>()
                            {
                                new Binarytree.Data.Extenders.FilterNode() { key = "company_id", value = Company_ID.ToString(), mark = "equals" }
                            },
                            sort = new List<Binarytree.Data.Extenders.SortNode>(),
                            quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                        }.GetExtender<POCOs.PoiType>(Binarytree.Data.Enums.dbType.POSTGRESQL), false);

                    foreach (var item in items)
                    {
                        Generic_DropdownList t = new Generic_DropdownList();
                        // POI types are labelled by type_name, not by a description field like
                        // POIs and shifts.
                        t.text = item.type_name;
                        t.value = item.id;

                        obj.Add(t);
                    }
                }

                return obj.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:PoiTypesDropdown", "");
                return null;
            }
        }
    }

}
