/*
 * Manages which users are linked to which company stores (company_store_users rows), finds the
 * users whose roles hold given permissions in a store, and adds, updates and deletes store
 * districts. Each method opens its own SQLExecute from ConnectionHelpers.GetConnectionInfo() and
 * disposes it before returning. Failures are caught, logged through ErrorHandler.ErrorLog, and
 * turned into a null, false, -1 or empty-list result instead of being thrown. Row lookups build
 * PagingExtender filters that are turned into Postgres selects, while the permission queries build
 * SQL text with the ids and enum codes cast to int written into it. District writes go through
 * AddUpdateCompanyStoreDistrict, which chooses add or update by whether district_id is zero.
 */
using Binarytree.Data;
using Binarytree.Data.Configuration;
using Binarytree.Data.Enums;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.Profile;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public partial class CompanyManager
    {
        /// <summary>
        /// Makes sure the person is linked to every store of the current profile's company. Rows
        /// that already exist only get their last_* audit fields refreshed. A row is inserted for
        /// each missing store. Only the stores that were inserted are returned. For example, with
        /// stores 1, 2 and 3 and an existing link to store 2, the row for store 2 is updated, rows
        /// for 1 and 3 are inserted, and the result is [1, 3]. Any exception gives null.
        /// </summary>
        public List<CompanyStore> AddNewCompanyStoresUser(CompanyStore obj, int person_id, LoginInfo LoggedUser)
        {
            try
            {
                // This one object is reused for every insert in the loop below, so only store_id
                // and the audit values change between inserts.
                var m = new CompanyStoreUsers();
                var addedStores = new List<CompanyStore>();
                var exists = false;
                var manager = new Data.CompanyManager(db);
                // The store list comes from CurrentProfile.LoginUser.company, not from
                // LoggedUser.company. LoggedUser.company is what gets written into inserted rows.
                var allStores = manager.getCompanyStoresByCompanyId(CurrentProfile.LoginUser.company);
                var ext = new Binarytree.Data.Extenders.PagingExtender();
                ext.totalPages = 1;
                ext.totalRows = 1;
                ext.pageIndex = 0;
                ext.pageSize = 10;
                ext.filter = new List<Binarytree.Data.Extenders.FilterNode>();
                // The two filters restrict the lookup to this person's existing links within the
                // current company.
                ext.filter.Add(new Binarytree.Data.Extenders.FilterNode() { key = "user_id", mark = "equals", value = person_id.ToString() });
                ext.filter.Add(new Binarytree.Data.Extenders.FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                ext.sort = new List<Binarytree.Data.Extenders.SortNode>();
                ext.quickFilter = new List<Binarytree.Data.Extenders.FilterNode>();
                List<CompanyStoreUsers> myStores = null;
                using (var db=new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // This read finishes, and its connection is closed, before the write loop
                    // opens a second connection.
                    myStores = db.Select<CompanyStoreUsers>(ext.GetExtender<CompanyStoreUsers>(dbType.Postgres));
                    
                }

                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    foreach (var store in allStores)
                    {

                        // The flag must be reset for each store, or one match would stop inserts
                        // for all later stores.
                        exists = false;
                        #region attach the selected users to company_store_user

                        // These audit fields are set on the shared object on every pass. They are
                        // written only when the store turns out to be missing.
                        m.company_id = LoggedUser.company;
                        m.last_user = LoggedUser.username;
                        m.last_update = DateTime.Now.Date;
                        m.last_time = DateTime.Now.TimeOfDay;

                        foreach (var item in myStores)
                        {
                            if (item.store_id == store.store_id)
                            {
                                exists = true;
                                item.last_user = LoggedUser.username;
                                item.last_update = DateTime.Now.Date;
                                item.last_time = DateTime.Now.TimeOfDay;
                                db.Update(item);
                                // Removing the row inside the foreach is allowed only because the
                                // loop breaks straight after. Removing it also means each existing
                                // link is matched at most once.
                                myStores.Remove(item);
                                break;
                            }

                        }
                        if (!exists)
                        {

                            // The person's role_id is not set here, so inserted rows carry
                            // whatever role_id the shared object holds.
                            m.store_id = store.store_id;
                            m.user_id = person_id;
                            m.create_user = LoggedUser.username;
                            m.create_date = DateTime.Now.Date;
                            m.create_time = DateTime.Now.TimeOfDay;
                            db.Insert(m);

                            addedStores.Add(store);
                        }
                        #endregion

                    }

                }

                return addedStores;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddNewCompanyStoreUser", LoggedUser.username);
                return null;
            }
        }
        /// <summary>
        /// Returns the stores of the current profile's company that the person is not yet linked
        /// to. It is the complement of the person's company_store_users rows within that company.
        /// Returns null on failure.
        /// </summary>
        public List<CompanyStore> GetNewCompanyStoresUser(int person_id, LoginInfo LoggedUser)
        {
            try
            {
                List<CompanyStore> companyStoresUser = new List<CompanyStore>();
                using (var db=new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Only ints are concatenated into the SQL. The inner select limits links to
                    // the same company, so links held in other companies do not hide a store.
                    companyStoresUser = db.Query<CompanyStore>("SELECT * FROM company_stores WHERE store_id NOT IN (select store_id from company_store_users where company_id = " + CurrentProfile.LoginUser.company + " and user_id = " + person_id + ") and company_id = " + CurrentProfile.LoginUser.company + "");
                }
                
                return companyStoresUser;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetNewCompanyStoresUser", "persnon_id=" + person_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Returns user ids, aliased as person_id, of store links whose role is the company's role
        /// with code "GateKeeper", compared case-insensitively. A user linked to several stores
        /// with that role appears once per link.
        /// </summary>
        public List<Person> GetAllGateKeepers(int companyID)
        {
            try
            {
                List<Person> companyStoresUser = new List<Person>();
                using (var db=new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The company filter applies only to the role lookup. If no role matches, the
                    // comparison is against NULL and yields no rows. If more than one role
                    // matches, Postgres rejects the scalar subquery, and the catch returns null.
                    companyStoresUser = db.Query<Person>("select user_id as person_id from company_store_users where role_id = (select role_id from company_role where Lower(code) = Lower('GateKeeper') and company_id =" + companyID + ")");
                }
                return companyStoresUser;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:GetAllGateKeepers", "company_id=" + companyID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the ids of the company's roles that have the ManageTeamTasks module permission
        /// set to Enabled. Returns null on failure.
        /// </summary>
        public List<int> getStoreManagerRoleID(int companyID)
        {
            try
            {
                using (var db=new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    var query = @"select company_role_module_permissions.role_id from company_role_module_permissions where pcode = {0} AND company_role_module_permissions.permission_value_pcode = {1} AND company_role_module_permissions.company_id = {2};";

                    // The enum values are cast to int so that string.Format writes their numeric
                    // codes into the SQL.
                    var cmd = string.Format(query, (int)ModulePermission.SelmelinStore_MyTasks_ManageTeamTasks, (int)PermissionType.Enabled, companyID);
                    return db.Query<int>(cmd).ToList();

                }
                
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:getStoreManagerRoleID", "company_id=" + companyID.ToString());
                return null;
            }
        }
		
		/// <summary>
		/// Returns users linked to the store whose role has ManageTeamTasks enabled. Two groups are
		/// left out: users who hold ManageAreaTasks anywhere in the company, and users who hold
		/// Administer in this store. It runs the Administer query first and uses its ids to finish
		/// the second query. On failure it returns an empty list, not null.
		/// </summary>
		public List<int> GetStoreManagersByStoreAndCompanyID(int store_id, int company_id)
        {
            try
            {
                List<int> Users = new List<int>();
                List<int> AdminUsers = new List<int>();

                // This query collects, for this store only, the users whose role has
                // SelmelinBusiness_Administer enabled (placeholder {1}). Those users are excluded
                // later.
                var forStoreManagers = @"SELECT
	                                company_store_users.user_id
                                FROM
	                                company_store_users
                                INNER JOIN company_role_module_permissions ON company_store_users.role_id = company_role_module_permissions.role_id
                                WHERE
	                                company_role_module_permissions.company_id = {0}
                                AND company_role_module_permissions.pcode = {1}
                                AND company_role_module_permissions.permission_value_pcode = {2}
                                AND company_store_users.store_id = {3};";

                var qry = string.Format(forStoreManagers, company_id, (int)ModulePermission.SelmelinBusiness_Administer, (int)PermissionType.Enabled, store_id);

                // The NOT IN subquery has no store filter, so ManageAreaTasks in any store of the
                // company excludes a user. Placeholder {3} (Enabled) is shared by both permission
                // checks.
                var adminUqery = @"SELECT
	                                company_store_users.user_id
                                FROM
	                                company_store_users
                                INNER JOIN company_role_module_permissions ON company_store_users.role_id = company_role_module_permissions.role_id
                                WHERE
	                                company_role_module_permissions.company_id = {0}
                                AND company_role_module_permissions.pcode = {1}
                                AND company_role_module_permissions.permission_value_pcode = {3}
                                AND company_store_users.store_id = {4}
                                AND company_store_users.user_id NOT IN (
									SELECT
										company_store_users.user_id
									FROM
										company_store_users
									INNER JOIN company_role_module_permissions ON company_store_users.role_id = company_role_module_permissions.role_id
									WHERE company_role_module_permissions.company_id = {0}
									AND company_role_module_permissions.pcode = {2}
									AND company_role_module_permissions.permission_value_pcode = {3}
								)
                                [ADMIN_USER_IDS];";


                // Argument order must match the placeholders: {0} company, {1} ManageTeamTasks,
                // {2} ManageAreaTasks, {3} Enabled, {4} store. The square-bracket token is not
                // special to string.Format, so it survives for the Replace below.
                var adminQry = string.Format(adminUqery, company_id, (int)ModulePermission.SelmelinStore_MyTasks_ManageTeamTasks, (int)ModulePermission.SelmelinStore_ManageAreaTasks, (int)PermissionType.Enabled, store_id);

                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    AdminUsers = db.Query<int>(qry).ToList();
                    if (AdminUsers.Count() > 0)
                    {
                        // For example, admin ids [5, 9] become "AND company_store_users.user_id
                        // NOT IN ( 5,9 )", which sits before the closing semicolon.
                        adminQry = adminQry.Replace("[ADMIN_USER_IDS]", "AND company_store_users.user_id NOT IN ( " + string.Join(",", AdminUsers) + " )");
                    }
                    else
                    {
                        // With no admin ids the token is removed entirely, because an empty "NOT
                        // IN ( )" list is not valid SQL.
                        adminQry = adminQry.Replace("[ADMIN_USER_IDS]", "");
                    }
                    Users = db.Query<int>(adminQry).ToList();

                }

                return Users;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetStoreManagersByStoreAndCompanyID", company_id.ToString());
                return new List<int>();
            }
        }

		/// <summary>
		/// Returns one row per user (user_id and role_id) for users in the store whose role has any
		/// of the listed ticket permission codes. The codes apply to either of two permission
		/// groups. Setting isPrivateAction widens both the permission codes and the accepted
		/// permission values. On failure it returns an empty list.
		/// </summary>
		public List<CompanyStoreUsers> GetTicketManagersByStoreAndCompanyID(int store_id, int company_id, bool isPrivateAction = false)
        {
            try
            {
                List<CompanyStoreUsers> Users = new List<CompanyStoreUsers>();
				// These strings are written straight into IN (...) lists. The comma-separated
				// forms therefore must stay plain numbers.
				var pCode =  !isPrivateAction ? "22000" : "22000,22100";
				var pCodeAssign =  !isPrivateAction ? "23000" : "23000,23300";
				var ticketPermission =  !isPrivateAction ? "2000" : "3000,4000,5000";
               
                
                // DISTINCT ON keeps one row per user_id. With no ORDER BY, which of that user's
                // role_ids is kept is not determined.
                var qry = $@"SELECT
	                                DISTINCT ON (company_store_users.user_id)
	                                company_store_users.user_id,
			                            company_store_users.role_id
                                FROM
	                                company_store_users
                                INNER JOIN company_role_module_permissions ON company_store_users.role_id = company_role_module_permissions.role_id
                                WHERE
	                                company_role_module_permissions.company_id = {company_id}
                                AND company_role_module_permissions.pcode in ({pCode})
                                AND company_role_module_permissions.permission_value_pcode in ({ticketPermission})
                                AND company_store_users.store_id = {store_id}";

                // This has the same shape as the first query and differs only in the pcode list.
                // Its trailing semicolon closes the combined statement, which is why the first
                // query has none.
                var qryAssign = $@"SELECT
	                                DISTINCT ON (company_store_users.user_id)
	                                company_store_users.user_id,
			                            company_store_users.role_id
                                FROM
	                                company_store_users
                                INNER JOIN company_role_module_permissions ON company_store_users.role_id = company_role_module_permissions.role_id
                                WHERE
	                                company_role_module_permissions.company_id = {company_id}
                                AND company_role_module_permissions.pcode in ({pCodeAssign})
                                AND company_role_module_permissions.permission_value_pcode in ({ticketPermission})
                                AND company_store_users.store_id = {store_id};";

                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // UNION drops rows that are identical across the two branches. A user reached
                    // through both branches with different role_ids can still produce two rows.
                    Users = db.Query<CompanyStoreUsers>(qry + " UNION " + qryAssign).Distinct().ToList();
                    
                }

                return Users.Distinct().ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetTicketManagersByStoreAndCompanyID", company_id.ToString());
                return new List<CompanyStoreUsers>();
            }
        }
        /// <summary>
        /// Sets role_id on every existing store link of the person in the current profile's company
        /// and stamps the last_* audit fields. No rows are inserted. Returns true even when the
        /// person has no links, and false only on an exception.
        /// </summary>
        public bool AddMainRoleToAllStores(int person_id, int role_id,LoginInfo LoggedUser)
        {
            try
            {
                var manager = new Data.CompanyManager(db);
                var allStores = manager.getCompanyStoresByCompanyId(CurrentProfile.LoginUser.company);

                var ext = new Binarytree.Data.Extenders.PagingExtender();
                ext.totalPages = 1;
                ext.totalRows = 1;
                ext.pageIndex = 0;
                ext.pageSize = 10;
                ext.filter = new List<Binarytree.Data.Extenders.FilterNode>();
                ext.filter.Add(new Binarytree.Data.Extenders.FilterNode() { key="user_id",mark="equals",value=person_id.ToString()});
                ext.filter.Add(new Binarytree.Data.Extenders.FilterNode() { key="company_id",mark="equals",value=CurrentProfile.LoginUser.company.ToString()});
                ext.sort = new List<Binarytree.Data.Extenders.SortNode>();
                ext.quickFilter = new List<Binarytree.Data.Extenders.FilterNode>();

                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Each row is updated one at a time on this connection. A failure partway
                    // leaves the earlier rows updated and returns false.
                    List<CompanyStoreUsers> userRecords = db.Select<CompanyStoreUsers>(ext.GetExtender<CompanyStoreUsers>(dbType.Postgres));

                    foreach (var nRecord in userRecords)
                    {
                        nRecord.last_time = DateTime.Now.TimeOfDay;
                        nRecord.last_update = DateTime.Now;
                        nRecord.last_user = LoggedUser.username;
                        nRecord.role_id = role_id;

                        db.Update(nRecord);
                    }

                }

                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddMainRoleToAllStores", LoggedUser.username);
                return false;
            }
        }
        
        /// <summary>
        /// Inserts one link row with the given person, store, role and company. It returns the
        /// store_id that was passed in, not a generated key, so callers can treat -1 as failure.
        /// </summary>
        public int AddNewCompanyStoreUser(int person_id, int store_id, int role_id, int companyID, string createUser)
        {
            try
            {
                var m = new CompanyStoreUsers();
                using (var db=new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    m.company_id = companyID;
                    m.store_id = store_id;
                    m.user_id = person_id;
                    m.role_id = role_id;
                    m.create_user = createUser;
                    m.create_date = DateTime.Now.Date;
                    m.create_time = DateTime.Now.TimeOfDay;
                    db.Insert(m);
                    
                }
                return m.store_id;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddNewCompanyStoreUser", "PersonID: "+ person_id + " |StoreID: " + store_id + " |RoleID: " + role_id);
                return -1;
            }
        }

        /// <summary>
        /// Returns all store links of the user with no company filter, so links from every company
        /// are included. Returns null on failure.
        /// </summary>
        public List<CompanyStoreUsers> getCompanyStoreUsersByUserID(int user_ID)
        {
            try
            {
                var ext = new Binarytree.Data.Extenders.PagingExtender();
                ext.totalPages = 1;
                ext.totalRows = 1;
                ext.pageIndex = 0;
                ext.pageSize = 10;
                ext.filter = new List<Binarytree.Data.Extenders.FilterNode>();
                ext.filter.Add(new Binarytree.Data.Extenders.FilterNode() { key = "user_id", mark = "equals", value = user_ID.ToString() });
                ext.sort = new List<Binarytree.Data.Extenders.SortNode>();
                ext.quickFilter = new List<Binarytree.Data.Extenders.FilterNode>();
                List<CompanyStoreUsers> cp = null;
                using (var db=new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    cp = db.Select<CompanyStoreUsers>(ext.GetExtender<CompanyStoreUsers>(dbType.Postgres));
                }
                return cp;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:getCompanyStoreUsersByUserID", "User ID: " + user_ID.ToString());
                return null;
            }
        }
        /// <summary>
        /// Returns the links of one store, filtered by company as well as store id. Returns null on
        /// failure.
        /// </summary>
        public List<CompanyStoreUsers> getCompanyStoreUsersByStoreID(int storeID, int companyID)
        {
            try
            {
                var ext = new Binarytree.Data.Extenders.PagingExtender();
                ext.totalPages = 1;
                ext.totalRows = 1;
                ext.pageIndex = 0;
                ext.pageSize = 10;
                ext.filter = new List<Binarytree.Data.Extenders.FilterNode>();
                ext.filter.Add(new Binarytree.Data.Extenders.FilterNode() { key = "store_id", mark = "equals", value = storeID.ToString() });
                ext.filter.Add(new Binarytree.Data.Extenders.FilterNode() { key = "company_id", mark = "equals", value = companyID.ToString() });
                ext.sort = new List<Binarytree.Data.Extenders.SortNode>();
                ext.quickFilter = new List<Binarytree.Data.Extenders.FilterNode>();
                List<CompanyStoreUsers> cp = null;
                using (var db=new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    cp = db.Select<CompanyStoreUsers>(ext.GetExtender<CompanyStoreUsers>(dbType.Postgres));
                }
                return cp;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:getCompanyStoreUsersByStoreID", "Store ID: " + storeID.ToString());
                return null;
            }
        }

        /// <summary>
        /// A district_id of 0 marks a new district to insert, and any other value updates the
        /// existing row. The helpers catch their own errors, so a null result here can come from
        /// them as well as from this catch.
        /// </summary>
        public CompanyStoreDistricts AddUpdateCompanyStoreDistrict(CompanyStoreDistricts district_info, LoginInfo LoginUser)
        {
            try
            {
                if (district_info.district_id == 0)
                {
                    district_info = addCompanyStoreDistrict(district_info, LoginUser);
                }
                else
                {
                    district_info = updateCompanyStore(district_info, LoginUser);
                }

                return district_info;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddUpdateCompanyStoreDistrict", district_info.district_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Processes the districts in input order, with one result per input. A failed item shows
        /// up as a null entry rather than stopping the batch. The whole result is null only if
        /// something throws outside the per-item call, such as a null Info list.
        /// </summary>
        public List<CompanyStoreDistricts> AddUpdateCompanyStoreDistricts(List<CompanyStoreDistricts> Info, LoginInfo LoginUser)
        {
            try
            {
                List<CompanyStoreDistricts> results = new List<CompanyStoreDistricts>();
                foreach (var district in Info)
                {
                    var res = AddUpdateCompanyStoreDistrict(district, LoginUser);
                    results.Add(res);
                }
                return results;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddUpdateCompanyStoreDistricts", LoginUser.person_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Loads the district by id and overwrites its editable fields before saving. If the lookup
        /// returns no row, districts[0] throws and the catch returns null.
        /// </summary>
        public CompanyStoreDistricts updateCompanyStore(CompanyStoreDistricts district_info, LoginInfo LoginUser)
        {
            try
            {
                var ext = new Binarytree.Data.Extenders.PagingExtender();
                ext.totalPages = 1;
                ext.totalRows = 1;
                ext.pageIndex = 0;
                ext.pageSize = 10;
                ext.filter = new List<Binarytree.Data.Extenders.FilterNode>();
                ext.filter.Add(new Binarytree.Data.Extenders.FilterNode() { key = "district_id", mark = "equals", value = district_info.district_id.ToString() });
                ext.sort = new List<Binarytree.Data.Extenders.SortNode>();
                ext.quickFilter = new List<Binarytree.Data.Extenders.FilterNode>();
                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    List<CompanyStoreDistricts> districts = db.Select<CompanyStoreDistricts>(ext.GetExtender<CompanyStoreDistricts>(dbType.Postgres));
                    
                    districts[0].code = district_info.code;
                    // The company always comes from the logged-in user, whatever the incoming
                    // object holds.
                    districts[0].company_id = LoginUser.company;
                    districts[0].description = district_info.description;
                    districts[0].active = district_info.active;
                    // The create_* values are copied from the incoming object. The caller must
                    // therefore send the original creation values, or they are overwritten.
                    districts[0].create_user = district_info.create_user;
                    districts[0].create_date = district_info.create_date;
                    districts[0].create_time = district_info.create_time;
                    districts[0].update_user = LoginUser.username;
                    districts[0].last_update = DateTime.Now.Date;
                    districts[0].last_time = DateTime.Now.TimeOfDay;

                    db.Update(districts[0]);
                    
                    return districts[0];
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:updateDistrict", district_info.district_id.ToString());
                return null;
            }
        }
        public CompanyStoreDistricts addCompanyStoreDistrict(CompanyStoreDistricts district_info, LoginInfo LoginUser)
        {
            try
            {
                // A fresh object is built, so only the code, description and active flag are taken
                // from the input. Company and creation audit values come from the login user and
                // the current time.
                var n = new CompanyStoreDistricts();
                using (var db=new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    n.company_id = LoginUser.company;
                    n.code = district_info.code;
                    n.description = district_info.description;
                    n.active = district_info.active;
                    n.create_user = LoginUser.username;
                    n.create_date = DateTime.Now.Date;
                    n.create_time = DateTime.Now.TimeOfDay;
                    db.Insert(n);
                    
                }
                return n;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:addDistrict", LoginUser.username);
                return null;
            }
        }
        /// <summary>
        /// Returns true when the district was deleted and also when no district with that id was
        /// found. Returns false only when an exception occurs.
        /// </summary>
        public bool deleteCompanyStoreDistrict(CompanyStoreDistricts district_info)
        {
            try
            {
                // The row is reloaded by id, and that loaded row, not the caller's object, is what
                // gets deleted.
                var district = getCompanyStoreDistrictByID(district_info.district_id);

                //Delete District From Database
                if (district == null)
                {
                    return true;
                }
                if (district != null)
                {
                    using (var db=new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        db.Delete<CompanyStoreDistricts>(district);                        
                    }
                    
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:deleteCompanyStoreDistrict", district_info.district_id.ToString());
                return false;
            }
        }
    }
}
