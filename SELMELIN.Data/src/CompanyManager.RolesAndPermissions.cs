/*
 * Looks up a company's stores, store users, roles, role-module permissions, employee categories
 * and store settings in PostgreSQL, and updates a person's company role. Queries are built in one
 * of two ways: a PagingExtender filter list turned into a Select through GetExtender, or a
 * hand-built SQL string run through Query or NonQuery. Each call opens its own SQLExecute inside a
 * using block, so no connection is shared between methods. Exceptions are logged through
 * ErrorHandler.ErrorLog and turned into a null result, or false for the save. Permission lookup
 * runs in stages: the public GetCompanyRoleModulePermissions collects role ids, then queries each
 * company through the private overloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Npgsql;
using System.Data;
using SELMELIN.POCOs;
using SELMELIN.Data;
using System.Dynamic;
using BarcodeLib;
using System.Drawing.Imaging;
using System.Web; 
using SELMELIN.Data.Data_Helpers;

using Binarytree.Data;
using Binarytree.Data.Configuration;
using Binarytree.Data.Enums;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.Profile;
using SELMELIN.POCOs.PersonCompanyRole;
using PagingExtender = Binarytree.Data.Extenders.PagingExtender;
using FilterNode = Binarytree.Data.Extenders.FilterNode;
using SortNode = Binarytree.Data.Extenders.SortNode;

namespace SELMELIN.Data
{
    public partial class CompanyManager
    {
        /// <summary>
        /// Returns the user_id of every company_store_users row in the given company and store
        /// whose role_id is in the comma-separated role_ids. The ids are not de-duplicated, so a
        /// user holding two of the listed roles at that store, for example roles "2,5", appears
        /// twice. Returns null if any step throws.
        /// </summary>
        public List<int> GetStoreUsersByRoleIDs(int company_id, int store_id, string role_ids)
        {
            try
            {
                var rslt = new List<int>();

                var pe = new PagingExtender();
                pe.totalPages = 1;
                pe.totalRows = 1;
                pe.pageIndex = 0;
                pe.pageSize = 10;
                // The three filters are combined into one condition: company and store must match
                // exactly, and "in" takes role_ids unchanged as a comma-separated list such as
                // "2,5".
                pe.filter = new List<FilterNode>()
                    {
                        new FilterNode(){ key = "company_id", mark = "equals", value = company_id.ToString() },
                        new FilterNode(){ key = "store_id", mark = "equals", value = store_id.ToString()},
                        new FilterNode(){ key = "role_id", mark = "in", value = role_ids}
                    };
                pe.sort = new List<SortNode>();
                pe.quickFilter = new List<FilterNode>();

                List<CompanyStoreUsers> cstores;
                
                using (var exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The using block disposes the executor as soon as the rows are read, so the
                    // loop below runs without an open connection.
                    cstores = exe.Select<CompanyStoreUsers>(pe.GetExtender<CompanyStoreUsers>(dbType.PostgreSQL));
                }

                foreach (var cs in cstores)
                {
                    rslt.Add(cs.user_id);
                }

                return rslt;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetStoreUsersByRoleIDs",string.Format("Company ID: {0}, Store ID: {1}",company_id,store_id));
                return null;
            }
        }

        /// <summary>
        /// Returns the store-user rows for the given company, store and roles whose user has an
        /// active person_permissions row. A user with several active permission rows repeats once
        /// per row, because of the join.
        /// </summary>
        public List<CompanyStoreUsers> getActiveStoreManagersByStoreIDs(int company_id, int store_id, string role_ids)
        {
            try
            {
                List<CompanyStoreUsers> list = null;
                            
                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Each comma-separated piece goes through int.Parse, so only integers reach
                    // the IN list; " 3, 5" becomes "3,5". An empty or non-numeric piece throws
                    // FormatException, and a null role_ids throws NullReferenceException; both are
                    // caught below and give null.
                    string safeRoleIds = string.Join(",", role_ids.Split(',').Select(r => int.Parse(r)));
                    string cmd = string.Format(@"SELECT csu.*
                                                   FROM company_store_users csu
                                                   JOIN person_permissions pperms ON pperms.person_id = csu.user_id AND pperms.active = TRUE
                                                   WHERE csu.company_id = {0}
                                                   AND csu.store_id = {1}
                                                   AND csu.role_id IN ({2});",company_id,store_id,safeRoleIds);

                    list = exe.Query<CompanyStoreUsers>(cmd);
                 }
                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:getActiveStoreManagersByStoreIDs",  "");
                return null;
            }
        }

         /// <summary>
         /// Lists the stores a person belongs to in a company, each paired with that person's role
         /// there. The work takes two queries: the person's store-user rows first, then the
         /// company_stores rows for the distinct store ids found. Returns an empty list when the
         /// person has no store rows, and null on error.
         /// </summary>
         public static List<CompanyStoreUserInfo> GetStoresByPersonID(int company_id, int person_id)
        {
            try
            {
                var rslt = new List<CompanyStoreUserInfo>();

                var pe = new PagingExtender();
                pe.totalPages = 1;
                pe.totalRows = 1;
                pe.pageIndex = 0;
                pe.pageSize = 10;
                pe.filter = new List<FilterNode>()
                    {
                        new FilterNode(){ key = "company_id", mark = "equals", value = company_id.ToString() },
                        new FilterNode(){ key = "user_id", mark = "equals", value = person_id.ToString() },
                    };
                pe.sort = new List<SortNode>();
                pe.quickFilter = new List<FilterNode>();

                List<CompanyStoreUsers> storeUser = null;
                List<CompanyStore> storelist = null;


                using (var exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    storeUser = exe.Select<CompanyStoreUsers>(pe.GetExtender<CompanyStoreUsers>(dbType.PostgreSQL));
                }

                // The second query runs only when store rows were found, because an empty id list
                // would produce "in ()", which is invalid SQL.
                if (storeUser != null && storeUser.Count > 0)
                {
                    // Distinct keeps the IN list free of repeats when the person holds several
                    // roles in one store.
                    string storeIds = String.Join(",",storeUser.Select(s => s.store_id).Distinct());
                    string cmd = string.Format(@"SELECT * FROM company_stores where store_id in ({0});", storeIds);
                    
                    using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                         storelist = exe.Query<CompanyStore>(cmd).ToList();
                    }
                }

                if (storeUser != null && storeUser.Count > 0 && storelist != null && storelist.Count > 0)
                {
                    storelist.ForEach(s =>
                    {
                        // First takes the role from the earliest matching store-user row, so when
                        // a person has several roles in one store, only one role is reported. It
                        // cannot throw here, because every store id came from storeUser.
                        rslt.Add(new POCOs.Company.CompanyStoreUserInfo(s.store_id,
                                                         s.store_code,
                                                         s.description,
                                                         storeUser.First(su => su.store_id == s.store_id).role_id) { });
                    });

                }


                return rslt;
                
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetStoreByPersonID", "");
                return null;
            }
        }        
       
        /// <summary>
        /// Finds a store in the logged-in user's company whose description contains storeName,
        /// ignoring case; "main" matches "Main Street". Only the first matching row is returned, or
        /// null if none match. A null storeName throws, and the catch block then throws again when
        /// it logs storeName.ToString().
        /// </summary>
        public CompanyStore GetStoreByStoreName(string storeName)
        {
            try
            {
                List<CompanyStore> list = null;
                
                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                     // The company comes from CurrentProfile.LoginUser, not from a parameter.
                     // Single quotes in the name are doubled so the value stays inside the SQL
                     // literal, and the % on both sides make this a substring match.
                     list = exe.Query<CompanyStore>("select * from company_stores where company_id = " + CurrentProfile.LoginUser.company + " and LOWER(description) like '%" + storeName.ToLower().Replace("'", "''") + "%'");
                 }
                return list.FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetStoreByStoreName", storeName.ToString());
                return null;
            }
        }
        
        /// <summary>
        /// Returns every company_stores row for the company, or null on error.
        /// </summary>
        public List<CompanyStore> GetStoresByCompanyID(int company_id)
        {
            try
            {

                var pe = new PagingExtender();
                pe.totalPages = 1;
                pe.totalRows = 1;
                pe.pageIndex = 0;
                pe.pageSize = 10;
                pe.filter = new List<FilterNode>() 
                    {   
                        new FilterNode(){ key = "company_id", mark = "equals", value = company_id.ToString() }
                    };
                pe.sort = new List<SortNode>();
                pe.quickFilter = new List<FilterNode>();

                //Perform Search
                List<CompanyStore> CompanyStores;
                using (var exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    CompanyStores = exe.Select<CompanyStore>(pe.GetExtender<CompanyStore>(dbType.PostgreSQL));
                }
                return CompanyStores;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetStorePersons", "");
                return null;
            }
        }

        /// <summary>
        /// Returns the id and description of each store linked to the person with exactly this
        /// username. A null username becomes an empty string, and quotes are doubled before the
        /// value is placed in the SQL text.
        /// </summary>
        public List<UserStoresList> GetStoresByUsername(string uname)
        {
            try
            {
                List<UserStoresList> list = null;

                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The aliases id and description must match the UserStoresList properties the
                    // rows are mapped onto.
                    string cmd = string.Format(@"SELECT csu.store_id as id,cs.description as description FROM company_stores cs INNER JOIN company_store_users csu ON cs.store_id = csu.store_id INNER JOIN person p ON csu.user_id = p.person_id WHERE p.username = '{0}'", (uname ?? "").Replace("'", "''"));

                    list = exe.Query<UserStoresList>(cmd);
                }
                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetStoresByUsername", uname);
                return null;
            }
        }

        /// <summary>
        /// Fetches one company_role row by role_id; returns null when there is no match or on
        /// error.
        /// </summary>
        public CompanyRole GetCompanyRole(int role_id)
        {
            try
            {
                var pe = new PagingExtender();
                pe.totalPages = 1;
                pe.totalRows = 1;
                pe.pageIndex = 0;
                pe.pageSize = 10;
                pe.filter = new List<FilterNode>() 
                    {   
                        new FilterNode(){ key = "role_id", mark = "equals", value = role_id.ToString() }
                    };
                pe.sort = new List<SortNode>();
                pe.quickFilter = new List<FilterNode>();

                //Perform Search
                using (var exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    List<POCOs.Company.CompanyRole> CompanyRoles = exe.Select<POCOs.Company.CompanyRole>(pe.GetExtender<POCOs.Company.CompanyRole>(dbType.PostgreSQL));

                    // The return sits inside the using block, so the executor is still disposed
                    // before the value leaves the method.
                    return CompanyRoles.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetPersonStoreRole", "");
                return null;
            }
        }

        /// <summary>
        /// Looks up a role in the logged-in user's company by a case-insensitive substring match on
        /// its description, in the same way as GetStoreByStoreName, and returns the first match or
        /// null.
        /// </summary>
        public CompanyRole GetRoleByRoleName(string roleName)
        {
            try
            {
                List<CompanyRole> list = null;

                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    list = exe.Query<CompanyRole>("select * from company_role where company_id = " + CurrentProfile.LoginUser.company + " and LOWER(description) like '%" + roleName.ToLower().Replace("'", "''") + "%'");
                }
                return list.FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetRoleByRoleName", roleName.ToString());
                return null;
            }
        }


        /// <summary>
        /// Returns the active roles whose code is in the comma-separated code list. The whole list
        /// is lowercased first, so "MGR,Admin" is matched as "mgr,admin"; this only finds rows
        /// whose stored codes are lowercase.
        /// </summary>
        public List<CompanyRole> GetCompanyRolesByCodes(string code)
        {
            try
            {
                var pe = new PagingExtender();
                pe.totalPages = 1;
                pe.totalRows = 1;
                pe.pageIndex = 0;
                pe.pageSize = 10;
                pe.filter = new List<FilterNode>() 
                    {   
                        new FilterNode(){ key = "code", mark = "in", value = code.ToLower().ToString() },
                        new FilterNode(){ key = "active", mark = "=", value = "true" }
                    };
                pe.sort = new List<SortNode>();
                pe.quickFilter = new List<FilterNode>();

                //Perform Search
                using (var exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    return exe.Select<POCOs.Company.CompanyRole>(pe.GetExtender<POCOs.Company.CompanyRole>(dbType.PostgreSQL));
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetPersonStoreRole", "");
                return null;
            }
        }
        
        /// <summary>
        /// Sets the role on the person's existing person_company_role row for the company. A null
        /// company_role writes role_id 0. No row is inserted, so when none matches, nothing changes
        /// and true is still returned. A non-numeric company_role makes int.Parse throw, and the
        /// method returns false.
        /// </summary>
        public static bool SaveUserCompanyRole(string company_role, int person_id, int company_id, int current_user)
        {
            try
            {
                if (company_role != null)
                {
                    using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        // Besides the last_* audit columns, this also resets create_date and
                        // create_time to now() on every save.
                        exe.NonQuery("Update person_company_role set role_id=" + int.Parse(company_role) + ", create_date=now(), create_time=now(), last_user=" + current_user + ", last_update=now(), last_time=now() where person_id=" + person_id + " and company_id=" + company_id + ";");
                    }
                }
                else
                {
                    using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        exe.NonQuery("Update person_company_role set role_id=0, create_date=now(), create_time=now(), last_user=" + current_user + ", last_update=now(), last_time=now() where person_id=" + person_id + " and company_id=" + company_id + ";");
                    }
                }
                return true;
             }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:SaveUserCompanyRole", "company_role:" + company_role + ", person_id:"+person_id);
                return false;
            }
        }

        /// <summary>
        /// Returns the people who hold any of the given role ids in the company, using an implicit
        /// join between person and person_company_role. An empty ids list produces "in()", which
        /// PostgreSQL rejects; the error is caught and null is returned.
        /// </summary>
        public static  List<Person> GetPersonCompanyRoleByCompanyID(List<int> ids , int company_id)
        {

            try
            {
                string query = string.Format("SELECT person.* from person,person_company_role where person_company_role.role_id in({0}) and person_company_role.person_id = person.person_id and person_company_role.company_id={1}", string.Join(",",ids), company_id); 
                
                List<Person> list = new List<Person>();

                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                list = exe.Query<Person>(query);
                }
                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:personManager:GetPersonCompanyRoleByCompanyID", "Error");
                return null;
            }

        }
          /// <summary>
          /// Returns each person assigned to any of the given store ids in the company. DISTINCT
          /// collapses a person who belongs to several of those stores into one row.
          /// </summary>
          public static List<Person> GetCompanyStoreUsersByCompanyID(List<int> ids, int company_id)
          {

              try
              {
                  string query = string.Format("SELECT distinct person.* from person,company_store_users where company_store_users.store_id in({0}) and person.person_id = company_store_users.user_id and company_store_users.company_id={1}", string.Join(",", ids), company_id);

                  List<Person> list = new List<Person>();

                  using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                  {
                      list = exe.Query<Person>(query);
                  }
                  return list;
              }
              catch (Exception ex)
              {
                  ErrorHandler.ErrorLog(ex.Message, "Data:personManager:GetCompanyStoreUsersByCompanyID", "Error");
                  return null;
              }

          }

        /// <summary>
        /// Collects role ids from the person's company roles and, when asked, store roles, then
        /// de-duplicates them and loads their module permissions. A company_id of -1 means every
        /// company returned by GetPersonCompanies for the person. Both flags false leaves the list
        /// empty, and the result is then empty.
        /// </summary>
        public List<CompanyRoleModulePermissions> GetCompanyRoleModulePermissions(int person_id, int company_id = -1, int store_id = -1, bool useSystemRoles = true, bool useStoreRoles = false)
        {

            var roles = new List<int>();

            if (useSystemRoles)
            {
                // company_id may still be -1 here; it is passed on unchanged to
                // GetPersonCompanyRoles.
                roles.AddRange(GetPersonCompanyRoles(company_id, person_id).Select(r => r.role_id));
            }
            if (useStoreRoles)
            {
                roles.AddRange(GetPersonStoreRoles(company_id, store_id, person_id).Select(r => r.role_id));
            }

            List<CompanyRoleModulePermissions> rslt = new List<CompanyRoleModulePermissions>();

            // -1 is the default for company_id, so calling with only person_id searches across all
            // of the person's companies.
            if (company_id == -1)
            {
                var companyIds = GetPersonCompanies(person_id).Select(c => c.company_id).ToList();

                rslt = GetCompanyRoleModulePermissions(companyIds, roles.Distinct().ToList());
            }
            else
            {
                rslt = GetCompanyRoleModulePermissions(company_id, roles.Distinct().ToList());
            }

            return rslt;
        }

        /// <summary>
        /// Loads the permission rows for one company, limited to the given role ids.
        /// </summary>
        private List<CompanyRoleModulePermissions> GetCompanyRoleModulePermissions(int company_id, List<int> role_ids)
        {
            try
            {
                // An empty role list returns an empty list straight away, so no "in" filter with
                // an empty value is ever built.
                if (role_ids.Count == 0)
                {
                    return new List<CompanyRoleModulePermissions>();
                }

                PagingExtender pe = new PagingExtender();
                pe.totalPages = 1;
                pe.totalRows = 1;
                pe.pageIndex = 0;
                pe.pageSize = 10;
                pe.filter = new List<FilterNode>()
                    {
                        new FilterNode(){ key = "company_id", mark = "equals", value = company_id.ToString() },
                        new FilterNode(){ key = "role_id", mark = "in", value = String.Join(",", role_ids)}
                    };
                pe.sort = new List<SortNode>();
                pe.quickFilter = new List<FilterNode>();

                //Perform Search

                dynamic objs = new System.Dynamic.ExpandoObject();
                using (var exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    objs = exe.Select<CompanyRoleModulePermissions>(pe.GetExtender<CompanyRoleModulePermissions>(dbType.PostgreSQL));
                }
                // ToList makes a new list from the rows returned by Select; a failure at this
                // point is caught below and gives null.
                return (objs as List<CompanyRoleModulePermissions>).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetCompanyRoleModulePermissions", String.Join(",", role_ids));
                return null;
            }
        }

        /// <summary>
        /// Concatenates the per-company results in the order of company_ids. Rows are not
        /// de-duplicated across companies.
        /// </summary>
        private List<CompanyRoleModulePermissions> GetCompanyRoleModulePermissions(List<int> company_ids, List<int> role_ids)
        {
            var rslt = new List<CompanyRoleModulePermissions>();
            foreach (var cid in company_ids)
            {
                rslt.AddRange(GetCompanyRoleModulePermissions(cid, role_ids));
            }
            return rslt;
        }

        /// <summary>
        /// Returns all employee categories for the company, or null on error.
        /// </summary>
        public List<CompanyEmployeeCategory> GetCompanyEmployeeCategories(int company_id)
        {
            try
            {
                PagingExtender pe = new PagingExtender();
                pe.totalPages = 1;
                pe.totalRows = 1;
                pe.pageIndex = 0;
                pe.pageSize = 10;
                pe.filter = new List<FilterNode>()
                    {
                        new FilterNode(){ key = "company_id", mark = "equals", value = company_id.ToString() }
                    };
                pe.sort = new List<SortNode>();
                pe.quickFilter = new List<FilterNode>();

                //Perform Search

                dynamic objs = new System.Dynamic.ExpandoObject();
                using (var exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    objs = exe.Select<CompanyEmployeeCategory>(pe.GetExtender<CompanyEmployeeCategory>(dbType.PostgreSQL));
                }
                return (objs as List<CompanyEmployeeCategory>).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetCompanyEmployeeCategories", company_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the settings for store_id and, when there are none, the settings stored under
        /// store_id 0, which act as the default. company_id is not passed to the lookup, so this
        /// gives the same result as the single-parameter overload.
        /// </summary>
        public CompanyStoresSettings GetCompanyStoresSettingsOrDefault(int store_id, int company_id)
        {
            try
            {
                var rslt = getCompanyStoresSettings(store_id);

                if (rslt == null)
                {
                    //Try to get the settings for the store_id of 0 - this should get the default settings...
                    rslt = getCompanyStoresSettings(0);
                }

                return rslt;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetCompanyStoresSettingsOrDefault", "store:" + store_id);
                return null;
            }
        }

        /// <summary>
        /// Same two-step lookup as above: the store's own settings first, then the store 0 row when
        /// the first lookup returns null.
        /// </summary>
        public CompanyStoresSettings GetCompanyStoresSettingsOrDefault(int store_id)
        {
            try
            {
                var rslt = getCompanyStoresSettings(store_id);

                if (rslt == null)
                {
                    //Try to get the settings for the store_id of 0 - this should get the default settings...
                    rslt = getCompanyStoresSettings(0);
                }

                return rslt;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetCompanyStoresSettingsOrDefault", "store:" + store_id);
                return null;
            }
        }

        /// <summary>
        /// Resolves the store code within the company to a store first, then applies the same
        /// fallback to store 0. If GetCompanyStoreByCode returns null, reading store_id throws, the
        /// error is logged, and the method returns null without trying the defaults.
        /// </summary>
        public CompanyStoresSettings GetCompanyStoresSettingsOrDefault(string store_code, int company_id)
        {
            try
            {
                var cStore = GetCompanyStoreByCode(store_code, company_id);

                var rslt = getCompanyStoresSettings(cStore.store_id);

                if (rslt == null)
                {
                    //Try to get the settings for the store_id of 0 - this should get the default settings...
                    rslt = getCompanyStoresSettings(0);
                }

                return rslt;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetCompanyStoresSettingsOrDefault", "store:" + store_code);
                return null;
            }
        }

    }
}
