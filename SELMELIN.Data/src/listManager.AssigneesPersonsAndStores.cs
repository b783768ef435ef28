/*
 * Builds lookup lists for dropdowns and pickers: task departments, POI markers, campaign statuses,
 * people, stores, and assignee candidates grouped by role. Each method opens its own SQLExecute
 * from ConnectionHelpers.GetConnectionInfo and reads rows either through a PagingExtender or
 * QueryExtender passed to Select, or through a raw SQL string passed to Query. It then maps the
 * rows into Generic_ListItem, Generic_DropdownList or GenericOptgroupOption shapes.
 * PersonsByStore, Stores and StoresForOperHour take the company (and, for PersonsByStore, the
 * store) from CurrentProfile.LoginUser, so a logged-in profile must be set. Every method catches
 * any exception, logs its message with a method tag and returns null, so callers must tell null
 * apart from an empty list.
 */
using Binarytree.Data;
using Binarytree.Data.Configuration;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using Dapper;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using static SELMELIN.POCOs.Enums;
using SELMELIN.POCOs.Profile;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Security;

namespace SELMELIN.Data
{
    public partial class listManager
    {
        /// <summary>
        /// Returns the departments of one company as id, code and description items, in the order
        /// the extender query yields them.
        /// </summary>
        public List<Generic_ListItem> GetTaskDepartments(int Company_ID)
        {
            try
            {
                List<Generic_ListItem> result = new List<Generic_ListItem>();
                //objects
                PagingExtender paginghelper = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { new FilterNode() { key = "company_id", mark = "equals", value = Company_ID.ToString() } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                // The paging helper carries a single company_id "equals" filter, with the company
                // id turned into text (42 becomes "42"); GetExtender turns it into a PostgreSQL
                // query for CompanyDepartments.
                using (var sqlExecute = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    foreach (CompanyDepartments l in sqlExecute.Select<CompanyDepartments>(paginghelper.GetExtender<CompanyDepartments>(Binarytree.Data.Enums.dbType.PostGreSQL)))
                    {
                        // Each department row becomes one item, copying id, code and description
                        // one to one.
                        Generic_ListItem item = new Generic_ListItem();
                        item.id = l.id;
                        item.code = l.code;
                        item.description = l.description;



                        result.Add(item);
                    }
                    // ToList returns a new list with the same items; the using block disposes the
                    // connection after the return value is built.
                    return result.ToList();
                }

            }
            catch (Exception ex)
            {
                // Any failure in connecting, querying or mapping ends here and yields null instead
                // of a partial list.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetTaskDepartments", "");
                return null;
            }



        }
        /// <summary>
        /// Returns POI marker images as list items; the paging helper's filter list is empty, so
        /// the query is not narrowed to a company.
        /// </summary>
        public List<Generic_ListItem> PoiMarkers(int Company_ID)
        {
            try
            {
                List<Generic_ListItem> result = new List<Generic_ListItem>();
                //objects
                PagingExtender paginghelper = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>(),
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (var sqlExecute = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    foreach (POCOs.SysPoiMark l in sqlExecute.Select<POCOs.SysPoiMark>(paginghelper.GetExtender<POCOs.SysPoiMark>(Binarytree.Data.Enums.dbType.PostGreSQL)))
                    {
                        Generic_ListItem item = new Generic_ListItem();
                        item.id = l.id;
                        // The code slot holds the image path and the description slot holds the
                        // image description, so consumers read the path from code.
                        item.code = l.image_path;
                        item.description = l.image_descr;



                        result.Add(item);
                    }
                    return result.ToList();
                }

            }
            catch (Exception ex)
            {
                // On failure the message is logged under this tag and null is returned.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:PoiTypes", "");
                return null;
            }



        }

        /// <summary>
        /// Returns the three campaign statuses in the fixed order Draft, Open, Closed, built from
        /// the CampaignStatus enum and not from the database.
        /// </summary>
        public List<Generic_DropdownList> CampaignStatuses()
        {
            try
            {
                List<Generic_DropdownList> result = new List<Generic_DropdownList>();

                using (var sqlExecute = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    Generic_DropdownList item = new Generic_DropdownList();
                    // ToString gives the enum member name, so the text is "Draft" and the value is
                    // the member's underlying integer.
                    item.text = CampaignStatus.Draft.ToString();
                    item.value = (int)CampaignStatus.Draft;

                    Generic_DropdownList item2 = new Generic_DropdownList();
                    item2.text = CampaignStatus.Open.ToString();
                    item2.value = (int)CampaignStatus.Open;

                    Generic_DropdownList item3 = new Generic_DropdownList();
                    item3.text = CampaignStatus.Closed.ToString();
                    item3.value = (int)CampaignStatus.Closed;

                    // The add order sets the dropdown order; reordering these lines reorders the
                    // list shown to users.
                    result.Add(item);
                    result.Add(item2);
                    result.Add(item3);

                    return result.ToList();
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:CampaignStatuses", "");
                return null;
            }



        }

        /// <summary>
        /// Returns every person linked to the given company as a dropdown item showing first and
        /// last name, with person_id as the value.
        /// </summary>
        public List<Generic_DropdownList> PersonsWithName(int Company_ID)
        {
            try
            {
                List<Generic_DropdownList> result = new List<Generic_DropdownList>();
                var biz = new CompanyManager(db);

                // The join with company_people keeps only people with a link row for the company;
                // the id is formatted straight into the SQL text.
                string sqlcommand = string.Format("select * from person p join company_people cp " +
                                                    "on cp.person_id=p.person_id where company_id = {0} ", Company_ID);

                using (var sqlExecute = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    foreach (Person l in sqlExecute.Query<Person>(sqlcommand))
                    {
                        Generic_DropdownList item = new Generic_DropdownList();
                        // Names are joined with one space, e.g. "Ana" and "Lee" give "Ana Lee"; a
                        // null part becomes empty in C# concatenation.
                        item.text = l.first_name + " " + l.last_name;
                        item.value = l.person_id;

                        result.Add(item);
                    }
                    return result.ToList();
                }

            }
            catch (Exception ex)
            {
                // On failure the message is logged under this tag and null is returned.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:Persons", "");
                return null;
            }
        }

        /// <summary>
        /// Returns the people of the logged-in user's company and store, labelled with employee
        /// code and name.
        /// </summary>
        public List<Generic_DropdownList> PersonsByStore(int Company_ID)
        {
            try
            {
                List<Generic_DropdownList> result = new List<Generic_DropdownList>();

                var biz = new CompanyManager(db);

                // The company and store come from the current login profile; the call returns the
                // matching person ids.
                List<int> lPeople = biz.GetPersonsByStore(CurrentProfile.LoginUser.company, CurrentProfile.LoginUser.store, false);
                // The ids are joined with commas for an IN list, e.g. 3, 7 and 9 give "3,7,9".
                string list = string.Join(",", lPeople.Select(n => n.ToString()).ToArray());
                using (var sqlExecute = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {

                    // The Where text selects persons whose id is in that comma list; the order of
                    // results is whatever the query returns.
                    foreach (Person l in sqlExecute.Select<Person>(new QueryExtender() { Where = " person_id in (" + list + ") " }))
                    {
                        Generic_DropdownList item = new Generic_DropdownList();
                        // The label is code, first and last name separated by spaces, e.g. "E12
                        // Ana Lee"; a null employee code becomes empty and leaves a leading space.
                        item.text = l.employee_code + " " + l.first_name + " " + l.last_name;
                        item.value = l.person_id;

                        result.Add(item);
                    }
                    return result.ToList();
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:Persons", "");
                return null;
            }
        }

        /// <summary>
        /// Returns the active stores of the logged-in user's company, sorted by store code, with
        /// store_id as the value.
        /// </summary>
        public List<Generic_DropdownList> Stores(int Company_ID)
        {
            try
            {
                List<Generic_DropdownList> result = new List<Generic_DropdownList>();

                string query = string.Empty;

                // Column aliases value and text match the dropdown item's properties; PostgreSQL
                // || builds labels like "S01 - Main Street", and a NULL description makes the
                // whole label NULL.
                query = $@"select store_id as value, (store_code || ' - ' || description ) as text from company_stores where company_id = {CurrentProfile.LoginUser.company} and active=true order by store_code;";

                using (var sqlExecute = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The query result replaces the empty list created above and is copied by
                    // ToList on return.
                    result = sqlExecute.Query<Generic_DropdownList>(query);
                    return result.ToList();
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:Stores", "");
                return null;
            }
        }

        /// <summary>
        /// Returns active stores of the logged-in user's company that have operating-hour rows,
        /// using the store code turned into a number as the value.
        /// </summary>
        public List<Generic_DropdownList> StoresForOperHour(int Company_ID)
        {
            try
            {
                List<Generic_DropdownList> result = new List<Generic_DropdownList>();
                List<Generic_DropdownListString> dtemp = new List<Generic_DropdownListString>();

                string query = string.Empty;

                // The inner join on store_code = store drops stores with no operating-hour row,
                // and a store with several such rows appears once per row, since there is no
                // DISTINCT.
                query = $@"select store_code as value, (store_code || ' - ' || description ) as text from company_stores inner join company_store_oper_hours on company_stores.store_code = company_store_oper_hours.store where company_stores.company_id = {CurrentProfile.LoginUser.company} and active=true  order by store_code;";

                using (var sqlExecute = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // Codes come back as strings; the connection is disposed before the rows are
                    // mapped below.
                    dtemp = sqlExecute.Query<Generic_DropdownListString>(query);

                }

                for (int i = 0; i < dtemp.Count; i++)
                {
                    // int.Parse turns the store code into the item value, e.g. "0105" becomes 105;
                    // a non-numeric code throws a FormatException, and the catch then returns null
                    // for the whole list.
                    int storeID = int.Parse(dtemp[i].value);
                    Generic_DropdownList item = new Generic_DropdownList();
                    item.value = storeID;
                    item.text = dtemp[i].text;
                    result.Add(item);
                }

                return result.ToList();

            }
            catch (Exception ex)
            {
                // On failure the message is logged under this tag and null is returned.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:Stores", "");
                return null;
            }
        }

        /// <summary>
        /// Builds assignee options for one store from eligible_mytasks_targets, excluding PersonID,
        /// together with one option group per role found among the results.
        /// </summary>
        public GenericOptgroupOption AvailableAssigneesFromTeamGroupedByRole(int StoreID, int CompanyID, List<Generic_DropdownList> DefaultRoles, int PersonID)
        {
            try
            {
                List<Generic_GroupedDropdownList> query_result = new List<Generic_GroupedDropdownList>();

                // Role ids are joined with commas for the IN clause, e.g. roles with values 2 and
                // 5 give "2,5".
                string list_of_role_ids = string.Join(",", DefaultRoles.Select(x => x.value)); ;
                // DISTINCT ON keeps one row per person; with no ORDER BY, PostgreSQL does not fix
                // which role row survives for a person with several roles. Option text reads like
                // "Cashier: E12 - Ana Lee ( Senior, Keys ) ", or without a code "Cashier: Ana Lee
                // ". The tags subquery yields '' when a person has no tags, so the concatenation
                // is not turned NULL.
                string query = $@"SELECT DISTINCT
	                                                ON (P .person_id) P .person_id AS
                                                VALUE_OPTION
	                                                ,
	                                                CASE
		                                                WHEN P.employee_code IS NULL OR P.employee_code = '' THEN emt.role_description || ': ' || P .first_name || ' ' || P .last_name || ' ' || person_tags.tags
		                                                ELSE emt.role_description || ': ' || P .employee_code || ' - ' || P .first_name || ' ' || P .last_name  || ' ' || person_tags.tags
	                                                END AS TEXT_OPTION,
	                                                emt.role_id AS VALUE_OPTGROUP,
	                                                emt.role_description AS TEXT_OPTGROUP
                                                FROM
	                                                eligible_mytasks_targets emt
                                                LEFT JOIN person P ON emt.person_id = P .person_id
	                                            LEFT JOIN (SELECT person.person_id,
										                        CASE WHEN string_agg ((cua.title) :: TEXT,', ' :: TEXT) IS NULL THEN ''
										                        ELSE '( ' || string_agg ((cua.title) :: TEXT,', ' :: TEXT) || ' ) ' END AS tags
							                                FROM person
								                                LEFT JOIN person_company_attribute ON person_company_attribute.person_id = person.person_id
								                                LEFT JOIN company_tag cua ON person_company_attribute.attribute_id = cua.tag_id
						                                GROUP BY person.person_id ) AS person_tags ON person_tags.person_id = P.person_id
                                            WHERE
	                                            emt.store_id = { StoreID} AND emt.company_id = { CompanyID} AND emt.role_id IN ({list_of_role_ids}) AND emt.person_id != { PersonID};";

                using (var sqlExecute = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // Rows map onto Generic_GroupedDropdownList by the aliased columns
                    // value_option, text_option, value_optgroup and text_optgroup.
                    query_result = sqlExecute.Query<Generic_GroupedDropdownList>(query);
                }

                GenericOptgroupOption return_result = new GenericOptgroupOption() {
                    optgroup_list = new List<Generic_ListItem>(),
                    option_list = new List<Generic_GroupedDropdownList>()
                };
                // Options are the query rows as returned, or an empty list when the query gives
                // null.
                return_result.option_list = query_result == null ? new List<Generic_GroupedDropdownList>() : query_result;
                // Tuple compares by value, so Distinct collapses repeated (role id, role name)
                // pairs; three people in role 2 "Cashier" give one pair.
                var temp = query_result.Select(x => new Tuple<int, string>(x.value_optgroup, x.text_optgroup)).Distinct().ToList();
                // Each distinct pair becomes one optgroup item with the role id as id and the role
                // name as description.
                var temp2 = temp.Select(x => new Generic_ListItem()
                {
                    id = x.Item1,
                    description = x.Item2
                }).Distinct().ToList();
                // The group list is set from the mapped pairs, so groups appear in the order their
                // roles first occur among the options.
                return_result.optgroup_list = temp2 == null ? new List<Generic_ListItem>() : temp2;

                return return_result;
            }
            catch (Exception ex)
            {
                // The store id is added to the log context so a failure can be traced to the store
                // asked for.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:AvailableAssigneesFromTeamGroupedByRole", "StoreID: " + StoreID);
                return null;
            }
        }
        /// <summary>
        /// Works like AvailableAssigneesFromTeamGroupedByRole, but draws candidates from every
        /// store that PersonID is linked to in company_store_users, not from one store.
        /// </summary>
        public GenericOptgroupOption AvailableAssigneesFromTeamGroupedByRoleforAPI(int StoreID, int CompanyID, List<Generic_DropdownList> DefaultRoles, int PersonID)
        {
            try
            {
                List<Generic_GroupedDropdownList> query_result = new List<Generic_GroupedDropdownList>();

                string list_of_role_ids = string.Join(",", DefaultRoles.Select(x => x.value)); ;
                // The store condition is a subquery on company_store_users for user_id = PersonID.
                // The same id is then excluded as a candidate, so a person never appears among
                // their own assignees. DISTINCT ON person keeps one row per person across stores.
                string query = $@"SELECT DISTINCT
	                                                ON (P .person_id) P .person_id AS
                                                VALUE_OPTION
	                                                ,
	                                                CASE
		                                                WHEN P.employee_code IS NULL OR P.employee_code = '' THEN emt.role_description || ': ' || P .first_name || ' ' || P .last_name || ' ' || person_tags.tags
		                                                ELSE emt.role_description || ': ' || P .employee_code || ' - ' || P .first_name || ' ' || P .last_name  || ' ' || person_tags.tags
	                                                END AS TEXT_OPTION,
	                                                emt.role_id AS VALUE_OPTGROUP,
	                                                emt.role_description AS TEXT_OPTGROUP
                                                FROM
	                                                eligible_mytasks_targets emt
                                                LEFT JOIN person P ON emt.person_id = P .person_id
	                                            LEFT JOIN (SELECT person.person_id,
										                        CASE WHEN string_agg ((cua.title) :: TEXT,', ' :: TEXT) IS NULL THEN ''
										                        ELSE '( ' || string_agg ((cua.title) :: TEXT,', ' :: TEXT) || ' ) ' END AS tags
							                                FROM person
								                                LEFT JOIN person_company_attribute ON person_company_attribute.person_id = person.person_id
								                                LEFT JOIN company_tag cua ON person_company_attribute.attribute_id = cua.tag_id
						                                GROUP BY person.person_id ) AS person_tags ON person_tags.person_id = P.person_id
                                            WHERE
	                                            emt.store_id in (select store_id from company_store_users where user_id = { PersonID}) AND emt.company_id = { CompanyID} AND emt.role_id IN ({list_of_role_ids}) AND emt.person_id != { PersonID};";

                using (var sqlExecute = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    query_result = sqlExecute.Query<Generic_GroupedDropdownList>(query);
                }

                GenericOptgroupOption return_result = new GenericOptgroupOption()
                {
                    optgroup_list = new List<Generic_ListItem>(),
                    option_list = new List<Generic_GroupedDropdownList>()
                };
                // An empty list replaces a null result so callers can iterate option_list
                // directly.
                return_result.option_list = query_result == null ? new List<Generic_GroupedDropdownList>() : query_result;
                // Value equality on the tuples removes repeated role pairs before they become
                // groups.
                var temp = query_result.Select(x => new Tuple<int, string>(x.value_optgroup, x.text_optgroup)).Distinct().ToList();
                var temp2 = temp.Select(x => new Generic_ListItem()
                {
                    id = x.Item1,
                    description = x.Item2
                }).Distinct().ToList();
                return_result.optgroup_list = temp2 == null ? new List<Generic_ListItem>() : temp2;

                return return_result;
            }
            catch (Exception ex)
            {
                // The failure is logged under the same tag as the single-store method, with
                // StoreID as context.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:AvailableAssigneesFromTeamGroupedByRole", "StoreID: " + StoreID);
                return null;
            }
        }

        /// <summary>
        /// Builds assignee options for one store, limited to store users who have a shift today,
        /// grouped by their company role.
        /// </summary>
        public GenericOptgroupOption TodayWorkingStoreUsersGroupedByRole(int StoreID, int CompanyID, List<Generic_DropdownList> DefaultRoles, int PersonID)
        {
            try
            {
                List<Generic_GroupedDropdownList> query_result = new List<Generic_GroupedDropdownList>();

                string list_of_role_ids = string.Join(",", DefaultRoles.Select(x => x.value)); ;
                // The INNER JOIN on employee_code keeps only people whose code matches a row in
                // company_store_salesman_today_shifts. A NULL code never matches in SQL equality,
                // so in practice only the empty-code CASE branch can fire without a code. The
                // WHERE conditions on company_store_users and company_role drop any rows those
                // left joins leave unmatched.
                string query = $@"SELECT DISTINCT
	                                                ON (person.person_id) person.person_id AS
                                                VALUE_OPTION
	                                                ,
	                                                CASE
		                                                WHEN person.employee_code IS NULL OR person.employee_code = '' THEN company_role.description || ': ' || person.first_name || ' ' || person.last_name  || ' ' || person_tags.tags
		                                                ELSE company_role.description || ': ' || person.employee_code || ' - ' || person.first_name || ' ' || person.last_name  || ' ' || person_tags.tags
	                                                END AS TEXT_OPTION,
	                                                company_role.role_id AS VALUE_OPTGROUP,
	                                                company_role.description AS TEXT_OPTGROUP
                                                FROM
	                                                person
                                                LEFT JOIN company_store_users ON company_store_users.user_id = person.person_id
                                                LEFT JOIN company_stores ON company_stores.store_id = company_store_users.store_id
                                                LEFT JOIN company_role ON company_role.role_id = company_store_users.role_id
                                                INNER JOIN company_store_salesman_today_shifts ON person.employee_code = company_store_salesman_today_shifts.employee
	                                            LEFT JOIN (SELECT person.person_id,
										                        CASE WHEN string_agg ((cua.title) :: TEXT,', ' :: TEXT) IS NULL THEN ''
										                        ELSE '( ' || string_agg ((cua.title) :: TEXT,', ' :: TEXT) || ' ) ' END AS tags
							                                FROM person
								                                LEFT JOIN person_company_attribute ON person_company_attribute.person_id = person.person_id
								                                LEFT JOIN company_tag cua ON person_company_attribute.attribute_id = cua.tag_id
						                                GROUP BY person.person_id ) AS person_tags ON person_tags.person_id = person.person_id
                                            WHERE
	                                            company_store_users.store_id = { StoreID} AND company_store_users.company_id = { CompanyID} AND company_role.role_id IN ({list_of_role_ids}) AND company_store_users.user_id != { PersonID};";

                using (var sqlExecute = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // Rows map by the same aliases as in the other grouped methods, so all three
                    // can feed one picker.
                    query_result = sqlExecute.Query<Generic_GroupedDropdownList>(query);
                }

                GenericOptgroupOption return_result = new GenericOptgroupOption()
                {
                    optgroup_list = new List<Generic_ListItem>(),
                    option_list = new List<Generic_GroupedDropdownList>()
                };
                // An empty list replaces a null result before the groups are built.
                return_result.option_list = query_result == null ? new List<Generic_GroupedDropdownList>() : query_result;
                // One group per distinct (role id, role description) pair, e.g. two roles among
                // the shift workers give two groups.
                var temp = query_result.Select(x => new Tuple<int, string>(x.value_optgroup, x.text_optgroup)).Distinct().ToList();
                var temp2 = temp.Select(x => new Generic_ListItem()
                {
                    id = x.Item1,
                    description = x.Item2
                }).Distinct().ToList();
                return_result.optgroup_list = temp2 == null ? new List<Generic_ListItem>() : temp2;

                return return_result;
            }
            catch (Exception ex)
            {
                // On failure the message and store id are logged and null is returned.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:TodayWorkingStoreUsersGroupedByRole", "StoreID: " + StoreID);
                return null;
            }
        }
    }

}
