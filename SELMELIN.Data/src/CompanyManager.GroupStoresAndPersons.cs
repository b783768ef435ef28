/*
 * Reads and writes the links between company stores and their groups and areas, looks up
 * company-person and role memberships, and exports a store group's members as an Excel workbook.
 * Most lookups build a PagingExtender whose FilterNode list holds equality conditions, turn it
 * into a typed extender and pass it to SQLExecute.Select; the rest format raw SQL text for Query
 * or NonQuery. Each database call opens a fresh SQLExecute inside a using block, so methods share
 * no connection. Every method wraps its work in a catch-all that logs through
 * ErrorHandler.ErrorLog and returns null, false, 0, -1 or an error workbook.
 */
using System;
using System.Collections.Generic;
using SELMELIN.POCOs.Company;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using System.Data;
using SELMELIN.Data;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Utilities;
using SELMELIN.Utilities.Reporting;
using SELMELIN.Utilities;
using System.Dynamic;
using System.Linq;


namespace SELMELIN.Data
{
    public partial class CompanyManager
    {




        /// <summary>
        /// Fetches one store group through an equality filter on store_group_id. Indexing
        /// results[0] makes an empty result throw inside the try, so a missing group and a database
        /// failure both end up logged and returned as null, and the caller cannot tell the two
        /// apart.
        /// </summary>
        public SELMELIN.POCOs.Company.CompanyStoreGroup getStoreGroupByID(int store_group_id)
        {
            try
            {
                // Search Criteria
                //

                PagingExtender customerPager = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,

                    filter = new List<FilterNode>() 
                    {            
                         new FilterNode {key="store_group_id", mark="equals", value=store_group_id.ToString()}
                     },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()                                    
                };

                //
                // Results
                //
                List<POCOs.Company.CompanyStoreGroup> results = null;
                {
                    using (SQLExecute sql = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                    {
                        // Select is called with false, as in the other lookups whose result is
                        // treated as a list; the list is read only after the using block has
                        // disposed the SQLExecute.
                        results = sql.Select<POCOs.Company.CompanyStoreGroup>(customerPager.GetExtender<POCOs.Company.CompanyStoreGroup>(), false);
                    }
                }

                return results[0];

            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:getGroupByID", store_group_id.ToString());

                return null;
            }

        }



        /// <summary>
        /// Same shape as getStoreGroupByID but filtered on store_area_id and typed as
        /// CompanyStoreArea: the first row is returned, and an empty result or any failure is
        /// logged and yields null.
        /// </summary>
        public SELMELIN.POCOs.Company.CompanyStoreArea getStoreAreaByID(int store_area_id)
        {
            try
            {
                // Search Criteria
                //

                PagingExtender customerPager = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,

                    filter = new List<FilterNode>() 
                    {            
                         new FilterNode {key="store_area_id", mark="equals", value=store_area_id.ToString()}
                     },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()                                    
                };

                //
                // Results
                //
                List<POCOs.Company.CompanyStoreArea> results = null;
                {
                    using (SQLExecute sql = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                    {
                        results = sql.Select<POCOs.Company.CompanyStoreArea>(customerPager.GetExtender<POCOs.Company.CompanyStoreArea>(), false);
                    }
                }

                return results[0];

            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:getAreaByID", store_area_id.ToString());

                return null;
            }

        }



        /// <summary>
        /// Removes the row tying one store to one group; store_ID is the group id, matched against
        /// store_group_id, while the store's own id comes from store.store_id. For example,
        /// store_ID 4 with a store whose store_id is 12 runs DELETE ... WHERE store_group_id = 4
        /// AND store_id = 12.
        /// </summary>
        public bool DeleteCompanyStoreGroupStores(int store_ID, POCOs.Company.CompanyStore store)
        {
            try
            {
                using (SQLExecute sql = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    string sqlstr = string.Format("DELETE FROM company_store_group_stores WHERE store_group_id = {0} AND store_id = {1}", store_ID, store.store_id);

                    // The affected-row count is not checked, so deleting a link that does not
                    // exist still returns true; only an exception, including one from a null
                    // store, produces false.
                    sql.NonQuery(sqlstr);

                }

                return true;
            }

            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:DeleteCompanyStoreGroupStores", store_ID.ToString());

                return false;
            }
        }


        /// <summary>
        /// Adds a store to a group by delegating to AddUpdateCompanyStoreGroupStore and turning its
        /// int result into a bool: 0 means the insert failed and becomes false, any other value
        /// becomes true. No existing row is updated, because the delegate always inserts.
        /// </summary>
        public bool AddUpdateCompanyStoreGroupStores(int store_ID, POCOs.Company.CompanyStore store, LoginInfo Loggeduser)
        {
            try
            {
                PagingExtender customerPager = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,

                    filter = new List<FilterNode>() 
                    {            
                         new FilterNode {key="store_group_id", mark="equals", value=store_ID.ToString()} ,               
                         new FilterNode {key="store_id", mark="equals", value=store.ToString()}  
                     },

                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (SQLExecute sql = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The parameter is overwritten with the delegate's result, which on success is
                    // the store's id rather than the group id, so the value logged in the catch is
                    // whichever was current when the exception occurred.
                    store_ID = AddUpdateCompanyStoreGroupStore(store_ID, store, Loggeduser);

                    if (store_ID == 0)
                        return false;
                }

                return true;

            }

            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddUpdateCompanyStoreUser", store_ID.ToString());

                return false;
            }
        }


        /// <summary>
        /// Builds an Excel workbook listing the stores of one group within one company, titled with
        /// the group's code and description. Two reads share one SQLExecute: Select loads the group
        /// header through the pager filters on store_group_id and company_id, and Query loads the
        /// member stores.
        /// </summary>
        public byte[] ExportGroupStores(int store_group_id, int companyID)
        {

            try
            {
                // Search Criteria
                //
                PagingExtender customerPager = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,

                    filter = new List<FilterNode>() 
                    {            
                         new FilterNode {key="store_group_id", mark="equals", value=store_group_id.ToString()},
                        new FilterNode {key="company_id", mark="equals", value=companyID.ToString()}
                                                
                     },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()                                    
                };

                POCOs.Company.CompanyStoreGroup results = null;

                List<POCOs.Company.CompanyStore> reportItems = null;

                // Placeholder {1} is the company and {0} the group, so store_group_id 7 and
                // companyID 3 yield company_id = 3 AND store_id IN (SELECT store_id FROM
                // company_store_group_stores WHERE store_group_id = 7). Stores come back ordered
                // by store_code, which is the order handed to the report.
                string sqlStr = string.Format(@"SELECT 
                                                    * 
                                               FROM company_stores  
                                               WHERE 
                                               company_id = {1}
                                               AND store_id IN (SELECT store_id FROM company_store_group_stores WHERE store_group_id = {0})
                                               ORDER BY store_code ASC;", store_group_id, companyID);
                {
                    using (SQLExecute sql = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                    {
                        // Here Select is called with true and its result is assigned to a single
                        // CompanyStoreGroup, unlike the calls elsewhere in this file that pass
                        // false and receive a list.
                        results = sql.Select<POCOs.Company.CompanyStoreGroup>(customerPager.GetExtender<POCOs.Company.CompanyStoreGroup>(), true);

                        reportItems = sql.Query<POCOs.Company.CompanyStore>(sqlStr);
                    }

                }

                ExcelReport<POCOs.Company.CompanyStore> BRreport = new ExcelReport<POCOs.Company.CompanyStore>();

                // A null header makes reading group_code throw here, which sends control to the
                // catch and its error workbook.
                return BRreport.ExportExcel(reportItems, results.group_code + " " + results.description, true);

            }

            catch (Exception ex)
            {

                // On any failure the method still returns a workbook rather than null: an empty
                // ExcelReport over ints named "Error", built with false as the last argument where
                // the success path passes true.
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:ExportGroupStores", store_group_id.ToString());

                // Return empty report (contains errors - as per above)
                ExcelReport<int> BRreport = new ExcelReport<int>();

                List<int> reportitems = new List<int>();

                return BRreport.ExportExcel(reportitems, "Error", false);

            }
        }



        /// <summary>
        /// Adds a store to an area by delegating to AddUpdateCompanyStoreAreaStore, whose result is
        /// 0 when the store already has an area link and -1 when it failed; both become false. A
        /// store whose own store_id is 0 is also reported as false, because the delegate returns
        /// that id on success.
        /// </summary>
        public bool AddUpdateCompanyStoreAreaStores(int store_ID, POCOs.Company.CompanyStore store, LoginInfo Loggeduser)
        {
            try
            {
                PagingExtender customerPager = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,

                    filter = new List<FilterNode>() 
                    {            
                         new FilterNode {key="store_area_id", mark="equals", value=store_ID.ToString()} ,               
                         new FilterNode {key="store_id", mark="equals", value=store.ToString()}  
                     },

                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (SQLExecute sql = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The parameter is reused for the delegate's result, so from here on it holds
                    // a store id or a sentinel, not the area id.
                    store_ID = AddUpdateCompanyStoreAreaStore(store_ID, store, Loggeduser);

                    if (store_ID == 0 || store_ID == -1)
                        return false;
                }

                return true;

            }

            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddUpdateCompanyStoreUser", store_ID.ToString());

                return false;
            }
        }

        /// <summary>
        /// Inserts a store-to-area link only when no CompanyStoreAreaStores row exists for the
        /// store at all. The lookup filters solely on store_id, not on store_area_id, so a store
        /// already linked to any area is refused and 0 is returned without writing; for example,
        /// store 12 already in area 2 and requested for area 5 gives 0. On insert it returns
        /// store.store_id, and on any exception it logs the user's name and returns -1.
        /// </summary>
        public int AddUpdateCompanyStoreAreaStore(int store_ID, SELMELIN.POCOs.Company.CompanyStore store, LoginInfo Loggeduser)
        {
            try
            {
                List<POCOs.Company.CompanyStoreAreaStores> results = new List<POCOs.Company.CompanyStoreAreaStores>();
                PagingExtender customerPager = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,

                    filter = new List<FilterNode>() 
                    {            
                         new FilterNode {key="store_id", mark="equals", value=store.store_id.ToString()}
                     },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                //
                // Results
                //
                using (SQLExecute sql = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    results = sql.Select<SELMELIN.POCOs.Company.CompanyStoreAreaStores>(customerPager.GetExtender<SELMELIN.POCOs.Company.CompanyStoreAreaStores>(), false);
                }

                //If no data add as new db action
                if (results.Count == 0)
                {
                    SELMELIN.POCOs.Company.CompanyStoreAreaStores newStore = new POCOs.Company.CompanyStoreAreaStores();

                    using (SQLExecute sql = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                    {

                        // Both audit users are the logged-in person, and the two timestamps come
                        // from separate DateTime.Now calls. Loggeduser must be non-null, since the
                        // catch block also dereferences it.
                        newStore.store_area_id = store_ID;
                        newStore.store_id = store.store_id;
                        newStore.create_user = Loggeduser.person_id;
                        newStore.last_user = Loggeduser.person_id;
                        newStore.create_datetime = System.DateTime.Now;
                        newStore.last_updatetime = System.DateTime.Now;

                        sql.Insert(newStore);

                    }

                    // The returned value is the store id copied in above, not a key produced by
                    // the insert.
                    return newStore.store_id;

                }
                else
                {

                    return 0;

                }
            }

            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddUpdateCompanyStoreAreaStore", Loggeduser.username);

                return -1;
            }

        }

        /// <summary>
        /// Inserts a store-to-group link without first looking for an existing one, so repeated
        /// calls with the same pair attempt another row each time. Returns store.store_id on
        /// success and 0 after logging on any exception, which is the value
        /// AddUpdateCompanyStoreGroupStores checks.
        /// </summary>
        public int AddUpdateCompanyStoreGroupStore(int store_ID, SELMELIN.POCOs.Company.CompanyStore store, LoginInfo Loggeduser)
        {
            try
            {
                POCOs.Company.CompanyStoreGroupStores newStore = new POCOs.Company.CompanyStoreGroupStores();
                using (SQLExecute sql = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {

                    newStore.store_group_id = store_ID;
                    newStore.store_id = store.store_id;
                    newStore.create_user = Loggeduser.person_id;
                    newStore.last_user = Loggeduser.person_id;
                    newStore.create_datetime = System.DateTime.Now;
                    newStore.last_updatetime = System.DateTime.Now;

                    sql.Insert(newStore);

                }

                return newStore.store_id;


            }

            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddNewCompanyStoreUser", Loggeduser.username);

                return 0;
            }

        }

        /// <summary>
        /// Mirror of DeleteCompanyStoreGroupStores for areas: store_ID is matched against
        /// store_area_id together with store.store_id, and true is returned whenever the statement
        /// runs without throwing, even if no row matched.
        /// </summary>
        public bool DeleteCompanyStoreAreaStores(int store_ID, POCOs.Company.CompanyStore store)
        {
            try
            {
                using (SQLExecute sql = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    string sqlstr = string.Format("DELETE FROM company_store_area_stores WHERE store_area_id = {0} AND store_id = {1}", store_ID, store.store_id);

                    sql.NonQuery(sqlstr);

                }

                return true;
            }

            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:DeleteCompanyStoreAreaStores", store_ID.ToString());

                return false;
            }
        }


        /// <summary>
        /// Returns the CompanyPerson row for one person in one company, or null when none matches.
        /// The result is held as object and cast back with as at the end; FirstOrDefault handles
        /// the empty list, so null means either no membership or a logged failure.
        /// </summary>
        public SELMELIN.POCOs.CompanyPerson GetCompanyPerson(int company_id, int person_id)
        {
            try
            {
                // Search Criteria
                //
                PagingExtender customerPager = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,

                    filter = new List<FilterNode>() 
                    {            
                         new FilterNode {key="company_id", mark="equals", value=company_id.ToString()},
                         new FilterNode {key="person_id", mark="equals", value=person_id.ToString()}
                     },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()                                    
                };

                object results = new ExpandoObject();

                //
                // Results
                //
                using (SQLExecute sql = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    results = sql.Select<POCOs.CompanyPerson>(customerPager.GetExtender<POCOs.CompanyPerson>(), false);
                }

                // If more than one row matches both ids, only the first in the order Select
                // returned is used.
                return (results as List<POCOs.CompanyPerson>).FirstOrDefault();
            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetCompanyPerson", person_id.ToString());

                return null;
            }
        }

        /// <summary>
        /// Lists every CompanyPerson row for a person, one per company link found by the person_id
        /// filter. An empty list means no links, while null means the query failed and was logged.
        /// ToList copies the cast result into a new list.
        /// </summary>
        public List<POCOs.CompanyPerson> GetPersonCompanies(int person_id)
        {
            try
            {
                // Search Criteria
                //
                PagingExtender customerPager = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,

                    filter = new List<FilterNode>() 
                    {            
                         new FilterNode {key="person_id", mark="equals", value=person_id.ToString()}                        
                     },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()                                    
                };

                object results = new ExpandoObject();

                //
                // Results
                //
                using (SQLExecute sql = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    results = sql.Select<POCOs.CompanyPerson>(customerPager.GetExtender<POCOs.CompanyPerson>(), false);
                }

                return (results as List<POCOs.CompanyPerson>).ToList();
            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetPersonCompanies", person_id.ToString());

                return null;
            }
        }

        /// <summary>
        /// Same as GetPersonCompanies but filtered on company_id, returning the company's
        /// CompanyPerson rows; null again signals a logged failure rather than a company with no
        /// persons.
        /// </summary>
        public List<POCOs.CompanyPerson> GetCompanyPersons(int company_id)
        {
            try
            {
                // Search Criteria
                //
                PagingExtender customerPager = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,

                    filter = new List<FilterNode>() 
                    {            
                         new FilterNode {key="company_id", mark="equals", value=company_id.ToString()}                        
                     },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()                                    
                };

                object results = new ExpandoObject();

                //
                // Results
                //
                using (SQLExecute sql = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    results = sql.Select<POCOs.CompanyPerson>(customerPager.GetExtender<POCOs.CompanyPerson>(), false);
                }

                return (results as List<POCOs.CompanyPerson>).ToList();
            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetCompanyPersons", company_id.ToString());

                return null;
            }
        }

        /// <summary>
        /// Returns the user ids assigned to a store whose role has the SelmelinBusiness_MyTasks
        /// module permission set to Enabled in the given company. The join links
        /// company_store_users to company_role_module_permissions by role_id, and both enum values
        /// are cast to int so the formatted SQL compares numbers. A store with no such users yields
        /// an empty list.
        /// </summary>
        public List<int> GetAdministratorsByStoreAndCompanyID(int store_id, int company_id)
        {
            try
            {
                List<int> results = new List<int>();

                string sqlstr = string.Format(@"SELECT
	                                company_store_users.user_id
                                FROM
	                                company_store_users
                                INNER JOIN company_role_module_permissions ON company_store_users.role_id = company_role_module_permissions.role_id
                                WHERE
	                                company_role_module_permissions.company_id = {0}
                                AND company_role_module_permissions.pcode = {1}
                                AND company_role_module_permissions.permission_value_pcode = {2}
                                AND company_store_users.store_id = {3};",
                                                    company_id,
                                                    (int)ModulePermission.SelmelinBusiness_MyTasks,
                                                    (int)PermissionType.Enabled,
                                                    store_id);

                using (SQLExecute sql = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    results = sql.Query<int>(sqlstr);
                }

                return results;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetPersonsByCompany", company_id.ToString());

                return null;
            }
        }

        /// <summary>
        /// Returns the person ids holding any role in the company, read from PersonCompanyRole rows
        /// and projected to person_id. The projection keeps one entry per row, so a person with
        /// several role rows in the company appears several times.
        /// </summary>
        public List<int> GetPersonsByCompany(int company_id)
        {
            try
            {
                // Search Criteria
                //
                PagingExtender customerPager = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,

                    filter = new List<FilterNode>() 
                    {            
                         new FilterNode {key="company_id", mark="equals", value=company_id.ToString()}                        
                     },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()                                    
                };

                object results = new ExpandoObject();

                //
                // Results
                //
                using (SQLExecute sql = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    results = sql.Select<SELMELIN.POCOs.PersonCompanyRole.PersonCompanyRole>(customerPager.GetExtender<SELMELIN.POCOs.PersonCompanyRole.PersonCompanyRole>(), false);
                }
                return (results as List<POCOs.PersonCompanyRole.PersonCompanyRole>).Select(r => r.person_id).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetPersonsByCompany", company_id.ToString());

                return null;
            }
        }

        /// <summary>
        /// Narrows GetPersonsByCompany to one role by adding a role_id equality filter; ids come
        /// out one per matching PersonCompanyRole row, with no check of whether the person is
        /// active.
        /// </summary>
        public List<int> GetPersonsByRole(int company_id, int role_id)
        {
            try
            {
                // Search Criteria
                //
                PagingExtender customerPager = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,

                    filter = new List<FilterNode>() 
                    {            
                         new FilterNode {key="company_id", mark="equals", value=company_id.ToString()},                        
                         new FilterNode {key="role_id", mark="equals", value=role_id.ToString()}                        
                     },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()                                    
                };

                object results = new ExpandoObject();

                //
                // Results
                //
                using (SQLExecute sql = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    results = sql.Select<SELMELIN.POCOs.PersonCompanyRole.PersonCompanyRole>(customerPager.GetExtender<SELMELIN.POCOs.PersonCompanyRole.PersonCompanyRole>(), false);
                }
                return (results as List<POCOs.PersonCompanyRole.PersonCompanyRole>).Select(r => r.person_id).ToList();
            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetQuestionnaires", company_id.ToString());

                return null;
            }
        }

        /// <summary>
        /// Unlike GetPersonsByRole, returns full Person records and only those whose
        /// person_permissions row is active. The query joins person to person_company_role and
        /// person_permissions, so a person appears once per matching combination of rows;
        /// company_id fills {0} and role_id fills {1}.
        /// </summary>
        public List<SELMELIN.POCOs.Profile.Person> GetActivePersonsByRole(
            int company_id,
            int role_id)
        {
            try
            {
                List<POCOs.Profile.Person> data = null;

                string sqlStr = string.Format(@"SELECT p.* FROM person p
                                               JOIN person_company_role pcr ON pcr.person_id = p.person_id
                                               JOIN person_permissions pp ON pp.person_id = pcr.person_id
                                               WHERE pp.active AND pcr.company_id = {0} AND pcr.role_id = {1};", company_id, role_id);

                using (SQLExecute sql = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    data = sql.Query<POCOs.Profile.Person>(sqlStr);
                }

                return data;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetActivePersonsByRole", company_id.ToString());

                return null;
            }
        }

        /// <summary>
        /// Returns the user ids of a store's assigned users, optionally only those with an active
        /// person_permissions row. The ##JOIN## marker is replaced before string.Format fills the
        /// ids. Example: activeOnly true, company 5, store 9 gives SELECT u.* FROM
        /// company_store_users u INNER JOIN person_permissions p ON u.user_id = p.person_id AND
        /// p.active = true WHERE u.company_id = 5 AND u.store_id = 9; with false the marker is
        /// simply removed.
        /// </summary>
        public List<int> GetPersonsByStore(int company_id, int store_id, bool activeOnly = false)
        {
            try
            {
                object results = new ExpandoObject();

                //
                // Results
                //
                using (SQLExecute sql = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    string sqlStr = "SELECT u.* FROM company_store_users u ##JOIN## WHERE u.company_id = {0} AND u.store_id = {1}";

                    sqlStr = (activeOnly)
                                ? sqlStr.Replace("##JOIN##", " INNER JOIN person_permissions p ON u.user_id = p.person_id AND p.active = true ")
                                : sqlStr.Replace("##JOIN##", "");

                    sqlStr = string.Format(sqlStr, company_id.ToString(), store_id.ToString());

                    results = sql.Query<POCOs.Company.CompanyStoreUsers>(sqlStr);
                }
                // Each CompanyStoreUsers row contributes its user_id, so a user listed twice for
                // the store, or matched by more than one active permission row, appears more than
                // once.
                return (results as List<POCOs.Company.CompanyStoreUsers>).Select(r => r.user_id).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetPersonsByStore", company_id.ToString());

                return null;
            }
        }
    }
}
