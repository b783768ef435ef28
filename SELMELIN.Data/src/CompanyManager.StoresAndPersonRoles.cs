/*
 * Reads stores, store profiles, team wall statistics and person/store role links for a company
 * from a PostgreSQL database through SQLExecute. Most lookups build a PagingExtender whose filter
 * list holds "equals" conditions, turn it into a PostgreSQL query with GetExtender and pass that
 * to Select. The rest format raw SQL text and pass it to Query. Each call opens its own SQLExecute
 * in a using block, so the methods share no connection or state; GetCompanyStoreProfile calls
 * GetCompanyStore to seed a profile that does not exist yet. The two manager lookups run two
 * queries on one connection: the first collects user IDs to leave out, and those IDs are then put
 * into a placeholder in the second query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq;
using SELMELIN.POCOs;
using Binarytree.Data;
using Binarytree.Data.Configuration;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.PersonCompanyRole;

namespace SELMELIN.Data
{
    public partial class CompanyManager
    {
        /// <summary>
        /// Looks up one store by store_id. It returns the first matching row, or null when no row
        /// matches; if anything throws, the error is logged and null is returned.
        /// </summary>
        public CompanyStore GetCompanyStore(int store_id)
        {
            try
            {
                // The page settings are the same in every lookup in this class; only the filter
                // list differs. Filter values are passed as strings, so the int is converted with
                // ToString.
                PagingExtender pe = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() {
                        new FilterNode() { key = "store_id", mark= "equals", value = store_id.ToString() }
                    }, // end Filter
                    sort = new List<SortNode>(), //end sort
                    quickFilter = new List<FilterNode>() //end quick
                };

                // The ExpandoObject is only a placeholder and is replaced by whatever Select
                // returns. The cast below then reads that value back as a List<CompanyStore>.
                dynamic result = new ExpandoObject();
                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The extender is built for the POSTGRESQL_DB dialect. The connection is
                    // disposed when the using block ends, so the rows must already be in result by
                    // then.
                    result = db.Select<CompanyStore>(pe.GetExtender<CompanyStore>(dbType.POSTGRESQL_DB), false);
                }

                return (result as List<CompanyStore>).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetCompanyStore", store_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Finds a store by its code within one company, using two equals filters, store_code and
        /// company_id. The code is lower-cased before filtering, so the filter value never keeps
        /// the caller's upper-case letters.
        /// </summary>
        public CompanyStore GetCompanyStoreByCode(string store_code, int company_id)
        {
            try
            {
                PagingExtender pe = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() {
                        new FilterNode() { key = "store_code", mark= "equals", value = store_code.ToString().ToLower() },
                        new FilterNode() { key = "company_id", mark= "equals", value = company_id.ToString() }
                    }, // end Filter
                    sort = new List<SortNode>(), //end sort
                    quickFilter = new List<FilterNode>() //end quick
                };

                dynamic result = new ExpandoObject();
                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = db.Select<CompanyStore>(pe.GetExtender<CompanyStore>(dbType.POSTGRESQL_DB), false);
                }

                return (result as List<CompanyStore>).FirstOrDefault();
            }
            catch (Exception ex)
            {
                // The store code, rather than the company ID, is logged as the context value.
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetCompanyStoreByCode", store_code.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the profile row for a store and creates one when none exists, so a successful
        /// call always gives a profile object.
        /// </summary>
        public CompanyStoreProfile GetCompanyStoreProfile(int store_id)
        {
            try
            {
                PagingExtender pe = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() {
                        new FilterNode() { key = "store_id", mark= "equals", value = store_id.ToString() }
                    }, // end Filter
                    sort = new List<SortNode>(), //end sort
                    quickFilter = new List<FilterNode>() //end quick
                };

                dynamic result = new ExpandoObject();
                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = db.Select<CompanyStoreProfile>(pe.GetExtender<CompanyStoreProfile>(dbType.POSTGRESQL_DB), false);
                }
                // result is dynamic, so Count is resolved at runtime on the returned list. A count
                // of zero means no profile row exists yet for this store.
                if (result.Count == 0)
                {
                    // The new profile copies store_id, store_code and description from the store
                    // row, and every other field keeps its default. It is inserted on a fresh
                    // connection, because the first one was disposed at the end of its using
                    // block. The object returned is the in-memory profile, not a re-read of the
                    // inserted row.
                    CompanyStore store = this.GetCompanyStore(store_id);
                    CompanyStoreProfile newProfile = new CompanyStoreProfile();
                    using (SQLExecute c = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        newProfile.store_id = store.store_id;
                        newProfile.store_code = store.store_code;
                        newProfile.description = store.description;
                        c.Insert<CompanyStoreProfile>(newProfile);
                    }
                    return newProfile;
                }
                else
                {
                    // When the profile already exists, the first returned row is used.
                    return (result as List<CompanyStoreProfile>).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetCompanyStoreProfile", store_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Builds wall-post statistics for one team: teamID fills {0} and companyID fills {1}. The
        /// helper CTE picks the company's current fiscal period whose period_code contains "Q" and
        /// whose range covers now(), taking the highest period_id if several match. Averages are
        /// sum(post_rating)*1.0 divided by count; the *1.0 keeps the division from being integer
        /// division. For example, ratings 4, 5 and 3 give 12.0/3 = 4.0. The CASE returns 0 when the
        /// count is 0, which avoids division by zero. If no period matches, helper is empty,
        /// BETWEEN compares with NULL, and both quarter values come out as 0. The team ID is
        /// returned in the store_id column.
        /// </summary>
        public CompanyTeamWallProfile GetCompanyTeamProfile(int teamID, int companyID)
        {
            string query = string.Format(@"WITH helper AS (
											SELECT datefrom, dateto FROM company_fiscal_periods WHERE company_id={1} AND datefrom <= now() AND dateto >= now() AND period_code like '%Q%' ORDER BY period_id DESC LIMIT 1
										)
										SELECT
											{0} AS store_id,
											(SELECT count(post_id) FROM company_store_wall_post where team_id={0} AND is_deleted=false) AS total_posts,
											(SELECT count(post_id) FROM company_store_wall_post where team_id={0} AND is_deleted=false AND create_date between (SELECT datefrom from helper) AND (SELECT dateto from helper)) AS quarter_posts,
											CASE
												WHEN (SELECT count(post_id) FROM company_store_wall_post WHERE team_id={0} AND is_deleted=false) = 0 THEN 0
												ELSE ((SELECT sum(post_rating)*1.0 from company_store_wall_post WHERE team_id={0} AND is_deleted=false)/(SELECT count(post_id) FROM company_store_wall_post WHERE team_id={0} AND is_deleted=false))
											END AS average_total_rating,
											CASE
												WHEN (SELECT count(post_id) FROM company_store_wall_post WHERE team_id={0} AND is_deleted=false AND create_date between (SELECT datefrom FROM helper) AND (SELECT dateto FROM helper)) = 0 then 0
												ELSE ((SELECT sum(post_rating)*1.0 FROM company_store_wall_post WHERE team_id={0} AND is_deleted=false AND create_date between (SELECT datefrom FROM helper) AND (SELECT dateto FROM helper))/(SELECT count(post_id) FROM company_store_wall_post WHERE team_id={0} AND is_deleted=false AND create_date between (SELECT datefrom FROM helper) AND (SELECT dateto FROM helper)))
											END AS average_quarter_rating", teamID, companyID);
            // This method has no try/catch, so database errors reach the caller. A SELECT without
            // a FROM clause always yields one row, so FirstOrDefault gets that row.
            using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                return db.Query<CompanyTeamWallProfile>(query).FirstOrDefault();
            }
        }

        /// <summary>
        /// Reads per-store wall statistics for one company from company_team_wall_profile_view. It
        /// returns an empty list when the company has no rows. Like GetCompanyTeamProfile, it lets
        /// exceptions propagate instead of logging them.
        /// </summary>
        public List<CompanyTeamWallProfileView> GetCompanyTeamProfiles(int companyID)
        {
            string query = string.Format(@"Select store_code, store_description, total_posts, quarter_posts, average_total_rating, average_quarter_rating from company_team_wall_profile_view where company_id={0}", companyID);
            using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                return db.Query<CompanyTeamWallProfileView>(query).ToList();
            }
        }

        /// <summary>
        /// Returns a person's role rows. When company_id is -1 or lower, the company filter is
        /// skipped, so rows from every company are requested.
        /// </summary>
        public List<PersonCompanyRole> GetPersonCompanyRoles(int company_id, int person_id)
        {
            try
            {
                PagingExtender pe = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode() { key = "person_id", mark = "equals", value = person_id.ToString() }
                    }, // end Filter
                    sort = new List<SortNode>(), //end sort
                    quickFilter = new List<FilterNode>() //end quick
                };

                if (company_id > -1)
                {
                    // The company condition is added to the person_id filter already in the list,
                    // so both conditions go to the same Select.
                    pe.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = company_id.ToString() });
                }

                dynamic result = new ExpandoObject();
                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = db.Select<PersonCompanyRole>(pe.GetExtender<PersonCompanyRole>(dbType.POSTGRESQL_DB), false);
                }

                // ToList builds a new list from the cast result, so the caller does not hold the
                // list that Select returned.
                return (result as List<PersonCompanyRole>).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetPersonCompanyRoles", person_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the role rows that hold role_id. It uses the same rule as GetPersonCompanyRoles:
        /// a company_id below zero leaves out the company filter.
        /// </summary>
        public List<PersonCompanyRole> GetRolePersons(int company_id, int role_id)
        {
            try
            {
                PagingExtender pe = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode() { key = "role_id", mark = "equals", value = role_id.ToString() }
                    }, // end Filter
                    sort = new List<SortNode>(), //end sort
                    quickFilter = new List<FilterNode>() //end quick
                };

                if (company_id > -1)
                {
                    pe.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = company_id.ToString() });
                }

                dynamic result = new ExpandoObject();
                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = db.Select<PersonCompanyRole>(pe.GetExtender<PersonCompanyRole>(dbType.POSTGRESQL_DB), false);
                }

                return (result as List<PersonCompanyRole>).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetRolePersons", role_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns a person's store assignments. person_id is matched against the user_id column.
        /// company_id and store_id each add a filter only when greater than -1. For example, (5,
        /// -1, 12) filters on user_id=12 and company_id=5 across all of that company's stores.
        /// </summary>
        public List<CompanyStoreUsers> GetPersonStoreRoles(int company_id, int store_id,int person_id)
        {
            try
            {
                PagingExtender pe = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode() { key = "user_id", mark = "equals", value = person_id.ToString() }
                    }, // end Filter
                    sort = new List<SortNode>(), //end sort
                    quickFilter = new List<FilterNode>() //end quick
                };

                if (company_id > -1)
                {
                    pe.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = company_id.ToString() });
                }
                if(store_id>-1)
                {
                    pe.filter.Add(new FilterNode() { key="store_id",mark="equals",value=store_id.ToString() });
                }

                List<CompanyStoreUsers> result = null;
                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Assigning the dynamic value to the typed result converts it to
                    // List<CompanyStoreUsers> at runtime. If the value cannot be converted, a
                    // RuntimeBinderException is thrown and handled by the catch below.
                    dynamic query = db.Select<CompanyStoreUsers>(pe.GetExtender<CompanyStoreUsers>(dbType.POSTGRESQL_DB), false);
                    result = query;
                }

                return result;
            }
            catch (Exception ex)
            {
                // No context value is logged for this method.
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetPersonStoreRoles", "");
                return null;
            }
        }

        /// <summary>
        /// Returns every user assignment for one store of one company. Both filters are always
        /// applied, so -1 here does not widen the search; it is matched as a literal value.
        /// </summary>
        public List<CompanyStoreUsers> GetStorePersons(int company_id,int store_id)
        {
            try
            {
                PagingExtender pe = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode() { key = "company_id", mark = "equals", value = company_id.ToString() },
                        new FilterNode() { key = "store_id", mark = "equals", value = store_id.ToString() }
                    }, // end Filter
                    sort = new List<SortNode>(), //end sort
                    quickFilter = new List<FilterNode>() //end quick
                };

                List<CompanyStoreUsers> result = null;
                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    dynamic query = db.Select<CompanyStoreUsers>(pe.GetExtender<CompanyStoreUsers>(dbType.POSTGRESQL_DB), false);
                    result = query;
                }

                return result;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetStorePersons", "");
                return null;
            }
        }

        /// <summary>
        /// Finds store managers: active users in the given stores whose role has
        /// SelmelinStore_MyTasks_ManageTeamTasks set to Enabled for the company. Users who qualify
        /// as administrators or area managers in those stores are left out.
        /// </summary>
        public List<CompanyStoreUsers> getStoreManagersByStoreIDs(List<int> stores, int companyID)
        {
            try
            {
                List<CompanyStoreUsers> managers = new List<CompanyStoreUsers>();
                List<int> adminUserIDs = new List<int>();
                // The early return also keeps an empty IN () list out of the SQL, which PostgreSQL
                // would reject.
                if (stores.Count == 0)
                {
                    return managers;
                }

                // These are the IDs to exclude. A user is excluded when their role has
                // SelmelinBusiness_Administer exactly Enabled, or SelmelinStore_ManageAreaTasks at
                // Enabled or above. Note the argument order: {3} is the store list and {4} is the
                // area-task code. The store list is joined with commas, so [3, 7] becomes IN
                // (3,7).
                string queryForAdminUserIDs = string.Format(@"SELECT
	                                company_store_users.user_id
                                FROM
	                                company_store_users
                                INNER JOIN company_role_module_permissions ON company_store_users.role_id = company_role_module_permissions.role_id
                                JOIN person_permissions pp ON pp.person_id = company_store_users.user_id
                                WHERE
	                                company_role_module_permissions.company_id = {0}
                                AND (
                                        (company_role_module_permissions.pcode = {1} AND company_role_module_permissions.permission_value_pcode = {2})
                                         OR (company_role_module_permissions.pcode = {4}  AND company_role_module_permissions.permission_value_pcode >= {2})
                                    )
                                AND company_store_users.store_id IN ({3})
                                AND pp.active = TRUE;", companyID, (int)ModulePermission.SelmelinBusiness_Administer, (int)PermissionType.Enabled, String.Join(",", stores), (int)ModulePermission.SelmelinStore_ManageAreaTasks);


                // [ADMIN_USER_IDS] is not a format item, so string.Format leaves it in the text.
                // It can only be filled in after the first query has run.
                string query = string.Format(@"SELECT
	                                company_store_users.user_id,
                                    company_store_users.store_id
                                FROM
	                                company_store_users
                                INNER JOIN company_role_module_permissions ON company_store_users.role_id = company_role_module_permissions.role_id
                                JOIN person_permissions pp ON pp.person_id = company_store_users.user_id
                                WHERE
	                                company_role_module_permissions.company_id = {0}
                                AND company_role_module_permissions.pcode = {1}
                                AND company_role_module_permissions.permission_value_pcode = {2}
                                AND company_store_users.store_id IN ({3})
                                AND pp.active = TRUE
                                [ADMIN_USER_IDS];", companyID, (int)ModulePermission.SelmelinStore_MyTasks_ManageTeamTasks, (int)PermissionType.Enabled, String.Join(",", stores));


                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Both queries run in sequence on the same connection, because the text of the
                    // second query depends on the result of the first.
                    adminUserIDs = db.Query<int>(queryForAdminUserIDs).ToList();
                    if (adminUserIDs.Count > 0)
                    {
                        // For example, excluded IDs 11 and 42 produce "AND
                        // company_store_users.user_id NOT IN ( 11,42 )". When there are no IDs,
                        // the placeholder is removed entirely, so an empty NOT IN () never reaches
                        // the database.
                        query = query.Replace("[ADMIN_USER_IDS]", "AND company_store_users.user_id NOT IN ( " + string.Join(",", adminUserIDs) + " )");
                    }
                    else
                    {
                        query = query.Replace("[ADMIN_USER_IDS]", "");
                    }
                    // Every joined row becomes an entry. A user with more than one matching
                    // role-permission row for a store therefore appears once for each such row.
                    managers = db.Query<CompanyStoreUsers>(query).ToList();
                }

                return managers;
            }
            catch (Exception ex)
            {
                // A failure is logged with the company ID and returns an empty list, which looks
                // the same to the caller as "no managers".
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetStoreManagersByStoreAndCompanyID", companyID.ToString());
                return new List<CompanyStoreUsers>();
            }
        }
        
        /// <summary>
        /// An empty stores list has no managers. Returns null on failure.
        /// </summary>
        public List<CompanyStoreUsers> getAreaManagersByStoreIDs(List<int> stores, int companyID)
        {
            try
            {
                // As in getStoreManagersByStoreIDs, returning early for an empty list keeps an
                // empty IN () list out of both queries.
                List<CompanyStoreUsers> managers = new List<CompanyStoreUsers>();
                List<int> managerUserIDs = new List<int>();
                if (stores.Count == 0)
                {
                    return managers;
                }
                
                // Here the exclusion set is narrower: only users whose role has
                // SelmelinBusiness_Administer exactly Enabled in the given stores.
                string queryForManagerUserIDs = string.Format(@"SELECT
	                                company_store_users.user_id
                                FROM
	                                company_store_users
                                INNER JOIN company_role_module_permissions ON company_store_users.role_id = company_role_module_permissions.role_id
                                JOIN person_permissions pp ON pp.person_id = company_store_users.user_id
                                WHERE
	                                company_role_module_permissions.company_id = {0}
                                AND company_role_module_permissions.pcode = {1}
                                AND company_role_module_permissions.permission_value_pcode = {2}
                                AND company_store_users.store_id IN ({3})
                                AND pp.active = TRUE;", companyID, (int)ModulePermission.SelmelinBusiness_Administer, (int)PermissionType.Enabled, String.Join(",", stores));


                // Area managers are matched on SelmelinStore_ManageAreaTasks at Enabled or above,
                // so any permission value numerically at or above Enabled qualifies. The
                // placeholder keeps the name [ADMIN_USER_IDS] but is filled from managerUserIDs.
                string query = string.Format(@"SELECT
	                               company_store_users.user_id,
                                   company_store_users.store_id
                                FROM
	                                company_store_users
                                INNER JOIN company_role_module_permissions ON company_store_users.role_id = company_role_module_permissions.role_id
                                JOIN person_permissions pp ON pp.person_id = company_store_users.user_id
                                WHERE
	                                company_role_module_permissions.company_id = {0}
                                AND company_role_module_permissions.pcode = {1}
                                AND company_role_module_permissions.permission_value_pcode >= {2}
                                AND company_store_users.store_id IN ({3})
                                AND pp.active = TRUE
                                [ADMIN_USER_IDS];", companyID, (int)ModulePermission.SelmelinStore_ManageAreaTasks, (int)PermissionType.Enabled, String.Join(",", stores));


                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The administrator IDs are read first on the same connection, so the second
                    // query can leave out anyone who is also an administrator.
                    managerUserIDs = db.Query<int>(queryForManagerUserIDs).ToList();
                    if (managerUserIDs.Count > 0)
                    {
                        // An administrator who also holds the area-task permission is therefore
                        // not listed as an area manager.
                        query = query.Replace("[ADMIN_USER_IDS]", "AND company_store_users.user_id NOT IN ( " + string.Join(",", managerUserIDs) + " )");
                    }
                    else
                    {
                        query = query.Replace("[ADMIN_USER_IDS]", "");
                    }
                    managers = db.Query<CompanyStoreUsers>(query).ToList();
                }

                return managers;
            }
            catch (Exception ex)
            {
                // The error is logged with the company ID as context before null is returned.
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:getAreaManagersByStoreIDs", companyID.ToString());
                return null;
            }
        }
    }
}
