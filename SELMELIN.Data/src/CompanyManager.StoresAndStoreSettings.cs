/*
 * Persists company tags, stores, per-store settings and store operating hours, and opens a new
 * SQLExecute connection for each call. Add/update entry points pick insert or update from a zero
 * id, and the list variants loop over the single-item methods and collect what each returns. Store
 * writes keep a company_store_profile row matched to each company_stores row, and deleting a store
 * also removes its profile rows and store-user links. Most reads build a PagingExtender filter for
 * the PostgreSQL dialect, while a few run hand-written SQL. Every public method catches
 * exceptions, logs them through ErrorHandler and returns null or false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using Binarytree.Data;
using Binarytree.Data.Configuration;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using Npgsql;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.Profile;

namespace SELMELIN.Data {
	public partial class CompanyManager {

		#region Company_Tag
		// Create or update name_tag info
		public CompanyTag addUpdateCompanyTag(CompanyTag companyTag, LoginInfo LoginUser) {
			try {
				// A tag_id of 0 means the tag has no row yet, so it goes to addCompanyTag. Any
				// other id goes to updateCompanyTag. The argument is replaced by what those
				// helpers return, so the caller gets the saved object.
				if(companyTag.tag_id == 0)
				{
					companyTag = addCompanyTag(companyTag, LoginUser);
				} else {
					companyTag = updateCompanyTag(companyTag, LoginUser);
				}

				return companyTag;
			} catch(Exception e) {
				ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:AddUpdateCompanyStore", companyTag.tag_id.ToString());
				return null;
			}
		}

		// Create or update company tag info
		public List<CompanyTag> updateCompanyTags(List<CompanyTag> companyTags, LoginInfo LoginUser) {
			try {
				List<CompanyTag> infoList = new List<CompanyTag>();
				// Each item is saved on its own through addUpdateCompanyTag, which catches its own
				// errors. A failed item therefore shows up as a null entry at its position rather
				// than stopping the loop, and the output list keeps the input's length and order.
				foreach(CompanyTag item in companyTags) {
					CompanyTag result = addUpdateCompanyTag(item, LoginUser);
					infoList.Add(result);
				}
				return infoList;
			} catch(Exception e) {
				ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:updateCompanyTags", LoginUser.username);
				return null;
			}
		}

		// delete company tag info
		public bool deleteCompanyTag(CompanyTag companyTag, LoginInfo LoginUser) {
			try {
				// A null tag does no database work but still reports success as true.
				if(companyTag != null) {
					using(SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
						// Both deletes share one connection. The tag row goes first, then every
						// person_company_attribute row whose attribute_id equals the tag id, so no
						// person stays linked to the removed tag.
						sqlExecute.Delete<CompanyTag>(companyTag);
						sqlExecute.NonQuery(string.Format("DELETE FROM person_company_attribute WHERE attribute_id = {0};", companyTag.tag_id));
					}
				}
				return true;
			} catch(Exception e) {
				ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:deleteCompanyTag", companyTag.tag_id.ToString());
				return false;
			}
		}
		#endregion

		#region Store
		public CompanyStore AddUpdateCompanyStore(CompanyStore store_info, LoginInfo LoginUser) {
			try {
				// A store_id of 0 selects an insert through addCompanyStore. Any other id selects
				// an update of the existing row through updateCompanyStore.
				if (store_info.store_id == 0) {
					store_info = addCompanyStore(store_info, LoginUser);
				} else {
					store_info = updateCompanyStore(store_info, LoginUser);
				}

				return store_info;
			} catch (Exception e) {
				ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:AddUpdateCompanyStore", store_info.store_id.ToString());
				return null;
			}
		}

		public List<CompanyStore> AddUpdateCompanyStores(List<CompanyStore> Info, LoginInfo LoginUser) {
			try {
				List<CompanyStore> infoList = new List<CompanyStore>();
				CompanyStore find = null;
				foreach (CompanyStore item in Info) {
					// The store code is looked up in the logged-in user's company before saving.
					// An item is saved only when the code is unused or already belongs to the same
					// store_id. Otherwise the item is silently left out, so the result can be
					// shorter than the input. For example, a new item (store_id 0) with code A is
					// skipped when store 7 already holds code A.
					find = this.GetCompanyStoreByCode(item.store_code, LoginUser.company);
					if(find == null || find.store_id == item.store_id) {
						var result = AddUpdateCompanyStore(item, LoginUser);
						infoList.Add(result);
					}
				}
				return infoList;
			} catch (Exception e) {
				ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:AddUpdateCompanyStores", LoginUser.person_id.ToString());
				return null;
			}
		}

		public CompanyStore updateCompanyStore(CompanyStore store_info, LoginInfo LoginUser) {

			try {
				// The current row is loaded by a store_id filter. If no row matches, store[0]
				// throws and the catch returns null, so an unknown id never creates a store.
				var paging = new PagingExtender {
					totalPages = 1,
					totalRows = 1,
					pageIndex = 0,
					pageSize = 10,
					filter = new List<FilterNode> {
						new FilterNode {
							key = "store_id",
							mark = "equals",
							value = store_info.store_id.ToString()
						}
					},
					sort = new List<SortNode>(),
					quickFilter = new List<FilterNode>()
				};
				using (var sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
					// get store info
					List<CompanyStore> store = sqlExecute.Select<CompanyStore>(paging.GetExtender<CompanyStore>(dbType.PGSQL));
					store[0].store_code = store_info.store_code;
					store[0].erp_store_code = store_info.erp_store_code;
					// company_id always comes from the login rather than the argument, so an
					// update cannot move a store to another company. The create fields are copied
					// from the argument as given.
					store[0].company_id = LoginUser.company;
					store[0].description = store_info.description;
					store[0].district_id = store_info.district_id;
					store[0].location_id = store_info.location_id;
					store[0].location_descr = store_info.location_descr;
					store[0].active = store_info.active;
					store[0].create_user = store_info.create_user;
					store[0].create_date = store_info.create_date;
					store[0].create_time = store_info.create_time;
					// update_user, last_update and last_time record the editor and the moment of
					// the edit. The date and the time of day go into separate columns.
					store[0].update_user = LoginUser.username;
					store[0].last_update = System.DateTime.Now.Date;
					store[0].last_time = System.DateTime.Now.TimeOfDay;
					sqlExecute.Update(store[0]);

					// The profile row is kept in step with the store by copying the same code and
					// description onto it. The method returns the reloaded store row, not the
					// argument.
					var profileStore = GetCompanyStoreProfile(store_info.store_id);
					profileStore.store_id = store_info.store_id;
					profileStore.store_code = store_info.store_code;
					profileStore.description = store_info.description;
					sqlExecute.Update(profileStore);
					return store[0];
				}

			} catch (Exception e) {
				ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:updateProduct", store_info.store_id.ToString());
				return null;
			}
		}

        public CompanyStore addCompanyStore(CompanyStore store_info, LoginInfo LoginUser) {
            try {
                // Only the listed fields are copied into a fresh entity, so any store_id or audit
                // values on the argument are ignored. The company and creator come from the login,
                // and the creation stamps come from the current time.
                CompanyStore store = new CompanyStore();

                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
                    store.company_id = LoginUser.company;
                    store.store_code = store_info.store_code;
                    store.erp_store_code = store_info.erp_store_code;
                    store.description = store_info.description;
                    store.district_id = store_info.district_id;
                    store.location_id = store_info.location_id;
                    store.location_descr = store_info.location_descr;
                    store.active = store_info.active;
                    store.create_user = LoginUser.username;
                    store.create_date = System.DateTime.Now.Date;
                    store.create_time = System.DateTime.Now.TimeOfDay;
                    sqlExecute.Insert(store);

                    CompanyStoreProfile profileStore = new CompanyStoreProfile();
                    // store.store_id is read after the insert, so the profile is linked by
                    // whatever id the insert left on the entity.
                    profileStore.store_id = store.store_id;
                    profileStore.store_code = store_info.store_code;
                    profileStore.description = store_info.description;
                    sqlExecute.Insert(profileStore);
                }

                return store;
            } catch (Exception e) {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:addStore", LoginUser.username);
                return null;
            }
        }



        public bool deleteCompanyStore(CompanyStore store_info) {
            try {

                // getCompanyStoreByID returns null when no row matches. A missing store is
                // therefore treated as already deleted and reported as success.
                CompanyStore store = this.getCompanyStoreByID(store_info.store_id);
                if (store == null)
                {
                    return true;
                }

                if (store != null) {
                    using (var sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
                        // The order of removal is the store row, then its profile rows by
                        // store_id, then its user links, all on one connection.
                        sqlExecute.Delete<CompanyStore>(store);

                        var delProfileQuery = string.Format("DELETE FROM company_store_profile WHERE store_id = {0}", store_info.store_id);
                        sqlExecute.NonQuery(delProfileQuery);

                        // The user links are looked up for the company of CurrentProfile.LoginUser
                        // rather than from a parameter, so this step depends on a logged-in
                        // profile being set.
                        var storeUsers = this.GetStorePersons(CurrentProfile.LoginUser.company, store_info.store_id);
                        foreach (CompanyStoreUsers item in storeUsers) {
                            sqlExecute.Delete<CompanyStoreUsers>(item);
                        }
                    }
                }

                return true;
            } catch (Exception e) {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:deleteCompanyStore", store_info.store_id.ToString());
                return false;
            }
        }

		public CompanyStore getCompanyStoreByID(int store_id) {

			try {
				// The first matching row is returned. An empty result makes storeDataRow[0] throw,
				// and the catch turns that into null, which callers such as deleteCompanyStore
				// rely on to mean "not found".
				var paging = new PagingExtender {
					totalPages = 1,
					totalRows = 1,
					pageIndex = 0,
					pageSize = 10,
					filter = new List<FilterNode> {
						new FilterNode {
							key = "store_id",
							mark = "equals",
							value = store_id.ToString()
						}
					},
					sort = new List<SortNode>(),
					quickFilter = new List<FilterNode>()
				};
				List<CompanyStore> storeDataRow = null;
				using (var sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
					storeDataRow = sqlExecute.Select<CompanyStore>(paging.GetExtender<CompanyStore>(dbType.PGSQL));
				}

				return storeDataRow[0];

			} catch (Exception e) {
				ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:getCompanyStoreById", store_id.ToString());
				return null;
			}

		}

		public List<CompanyStoresAndGroupStores> getCompanyStoresByUserID(int User_ID, int Company_ID)
		{
			try
			{
				List<CompanyStoresAndGroupStores> cstore = new List<CompanyStoresAndGroupStores>();
				using (var sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					// group_id, group_description and role_description are filled with constants
					// so the rows fit CompanyStoresAndGroupStores. Only the store id, store
					// description and role id carry data from the join with the user's store
					// links.
					var query = string.Format("SELECT cs.store_id as store_id, cs.description as store_description, 0 as group_id, '' as group_description, csu.role_id as role_id, '' as role_description FROM company_stores cs INNER JOIN company_store_users csu ON cs.store_id = csu.store_id WHERE csu.user_id = {0} AND csu.company_id = {1}", User_ID, Company_ID);
					cstore = sqlExecute.Query<CompanyStoresAndGroupStores>(query);
				}

				return cstore;
			}
			catch (Exception e)
			{
				ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:getCompanyStoresByUserID", User_ID.ToString());
				return null;
			}
		}

        public List<CompanyStoreGroup> getWholeGroups(int cID)
        {
            try
            {
                string query = string.Empty;
                // Returns every store group of company cID with no paging or sorting.
                query = string.Format(@"
						SELECT store_group_id, group_code, description, comment, company_id
						FROM company_store_group
						WHERE company_id = {0}
					", cID);
                List<SELMELIN.POCOs.Company.CompanyStoreGroup> get = null;
                using (SQLExecute se = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    get = se.Query<CompanyStoreGroup>(query);
                }
                return get;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:getCompanyStoreGroups", "");
                return null;
            }
        }

        public List<CompanyStore> getCompanyStores() {

			try {
				// No filter node is set, so nothing here narrows the selection by company or
				// store.
				var paging = new PagingExtender {
					totalPages = 1,
					totalRows = 1,
					pageIndex = 0,
					pageSize = 10,
					filter = new List<FilterNode> {
					},
					sort = new List<SortNode>(),
					quickFilter = new List<FilterNode>()
				};
				List<CompanyStore> companyStoreDataRow = null;
				using (var sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
					companyStoreDataRow = sqlExecute.Select<CompanyStore>(paging.GetExtender<CompanyStore>(dbType.PGSQL));
				}

				return companyStoreDataRow;
			}
			catch (Exception e) {
				ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:getCompanyStores", "");
				return null;
			}
		}

        public List<CompanyStore> getCompanyStoresByCompanyId(int id) {

            try {
                // Narrows the selection to stores whose company_id equals id.
                var paging = new PagingExtender {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> {
                        new FilterNode {
                            key = "company_id",
                            mark = "equals",
                            value = id.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                List<CompanyStore> companyStoreDataRow = null;
                using (var sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
                    companyStoreDataRow = sqlExecute.Select<CompanyStore>(paging.GetExtender<CompanyStore>(dbType.PGSQL));
                }

                return companyStoreDataRow;
            } catch (Exception e) {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:getCompanyStoresByCompanyId", "");
                return null;
            }
        }
		public CompanyStoresSettings getCompanyStoresSettings(int id)
		{

			try
			{
				// Both filters apply together: the logged-in user's company and the given store
				// id. At most one settings row is asked for.
				var paging = new PagingExtender
				{
					totalPages = 1,
					totalRows = 1,
					pageIndex = 0,
					pageSize = 1,
					filter = new List<FilterNode> {
						new FilterNode {
							key = "company_id",
							mark = "equals",
							value = CurrentProfile.LoginUser.company.ToString()
						},
						new FilterNode{
							key = "store_id",
							mark = "equals",
							value = id.ToString()
						}
					},
					sort = new List<SortNode>(),
					quickFilter = new List<FilterNode>()
				};
				List<CompanyStoresSettings> setDataRow;
				using (var sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
					setDataRow = sqlExecute.Select<CompanyStoresSettings>(paging.GetExtender<CompanyStoresSettings>(dbType.PGSQL));
					// Store id 0 with no saved row gets an unsaved default object. It has
					// setting_id -1, zero thresholds and cost, and every step at 100. A missing
					// row for any other id falls through to FirstOrDefault and returns null.
					if(id == 0 && setDataRow.Count == 0) {
						setDataRow.Add(new CompanyStoresSettings());
						setDataRow[0].setting_id = -1;
						setDataRow[0].store_id = 0;
						setDataRow[0].store_code = "";
						setDataRow[0].mdaThreshold = 0;
						setDataRow[0].acThreshold = 0;
						setDataRow[0].sdaThreshold = 0;
						setDataRow[0].bgThreshold = 0;
						setDataRow[0].comThreshold = 0;
						setDataRow[0].telThreshold = 0;
						setDataRow[0].restThreshold = 0;
						setDataRow[0].mdaStep = 100;
						setDataRow[0].acStep = 100;
						setDataRow[0].sdaStep = 100;
						setDataRow[0].bgStep = 100;
						setDataRow[0].comStep = 100;
						setDataRow[0].telStep = 100;
						setDataRow[0].restStep = 100;
						setDataRow[0].workhourCost = 0.00M;
						// The added span is two hours minus the current minutes. For example, at
						// 14:37:20 it adds 1:23:00, giving 16:00:20, which is the top of the hour
						// two hours ahead with the seconds kept. Late in the evening the sum can
						// pass 24 hours because TimeSpan does not wrap.
						setDataRow[0].submitTimeLimit = DateTime.Now.TimeOfDay.Add(new TimeSpan(2,0 - DateTime.Now.Minute, 0));
						return setDataRow[0];
					}

				}

				return setDataRow.FirstOrDefault<CompanyStoresSettings>();
			}
			catch (Exception e)
			{
				ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:getCompanyStoresSettings", "");
				return null;
			}
		}
		public CompanyStoresSettings setCompanyStoresSettings(CompanyStoresSettings storeSettings)
		{
			try
			{
				using(var sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					// A missing store_code is filled from the store row when store_id is positive.
					// If that store does not exist, the lookup returns null, the property access
					// throws, and the catch returns null.
					if (storeSettings.store_id > 0 && string.IsNullOrWhiteSpace(storeSettings.store_code))
						storeSettings.store_code = this.getCompanyStoreByID(storeSettings.store_id).store_code;
					// The company is always set from the login before UpSert, which also receives
					// the person id and company of the logged-in user.
					storeSettings.company_id = CurrentProfile.LoginUser.company;
					return SelmelinBaseEntity.UpSert<CompanyStoresSettings>(sqlExecute, CurrentProfile.LoginUser.person_id, CurrentProfile.LoginUser.company, storeSettings, null);
				}
			}
			catch (Exception e)
			{
				ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:setCompanyStoresSetings", storeSettings.store_code);
				return null;
			}
		}

		public bool delCompanyStoresSettings(CompanyStoresSettings set)
		{
			try
			{
				// A null argument does no work and still returns true.
				if (set != null)
				{
					using (var sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
					{
						sqlExecute.Delete<CompanyStoresSettings>(set);
					}
				}
				return true;
			}
			catch (Exception e)
			{
				ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:delCompanyStoresSettings", set.store_id.ToString());
				return false;
			}
		}


		#endregion

		#region StoreOperationHours
		// Create or update store operation hours
		public DbStoreOperationHours AddUpdateCompanyStoreOperationHours(DbStoreOperationHours data) {
			try {
				PagingExtender paging;
				// The existing record is matched on the lowercased store code, and Select is
				// called with true so it returns a single object.
				paging = new PagingExtender {
					totalPages = 1, totalRows = 1, pageIndex = 0, pageSize = 10, filter = new List<FilterNode> {
															new FilterNode {
																key = "store",
																mark = "equals",
																value = data.store.ToLower()
										} }, sort = new List<SortNode>(), quickFilter = new List<FilterNode>()
				};
				DbStoreOperationHours get = null;
				using (var sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
					get = sqlExecute.Select<DbStoreOperationHours>(paging.GetExtender<DbStoreOperationHours>(dbType.PGSQL), true);
					// The upsert happens only when no record exists for that store code or the
					// found record has the same table_id. A different record already holding the
					// code makes the method return null without writing.
					if(get == null || (get != null && get.table_id == data.table_id)) {
						return sqlExecute.UpSert<DbStoreOperationHours>(data, null);
					} else {
						return null;
					}
				}
			} catch (Exception e) {
				ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:AddUpdateCompanyStoreOperationHours", "Store Code:" + data.store);
				return null;
			}
		}
		public bool AddBatchCompanyStoreOperatingHours(List<DbStoreOperatingHours> List, LoginInfo LoginUser) {
			try {
				// All rows are gathered into one multi-row INSERT. Each row but the last ends with
				// a comma, and the last ends with a semicolon. An empty list makes Last() throw,
				// so the method returns false.
				StringBuilder sb = new StringBuilder();
				var queryString = string.Format(@"INSERT INTO company_store_operating_hours (store_id,operating_date,interval_start_hour,interval_start_minute,interval_end_hour,interval_end_minute,create_date,create_user,last_update,last_user,company_id) VALUES ");
				sb.Append(queryString);
				var last = List.Last();
				foreach (DbStoreOperatingHours item in List) {
					if (item == last)
					{
						// Both audit timestamps are the current time and both audit users are the
						// login's person_id. company_id comes from the login, not from the items.
						queryString = string.Format("({0},'{1}',{2},{3},{4},{5},'{6}',{7},'{8}',{9},{10});",
							item.store_id, item.operating_date.ToString("yyyy/MM/dd HH:mm:ss"), item.interval_start_hour, item.interval_start_minute,
							item.interval_end_hour, item.interval_end_minute, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), LoginUser.person_id,
							DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), LoginUser.person_id, LoginUser.company);
						sb.Append(queryString);
					} else {
						queryString = string.Format("({0},'{1}',{2},{3},{4},{5},'{6}',{7},'{8}',{9},{10}), ",
							item.store_id, item.operating_date.ToString("yyyy/MM/dd"), item.interval_start_hour, item.interval_start_minute,
							item.interval_end_hour, item.interval_end_minute, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), LoginUser.person_id,
							DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), LoginUser.person_id, LoginUser.company);
						sb.Append(queryString);
					}
				}
				// The whole batch runs as a single statement on one connection. True is returned
				// once it executes without an exception.
				using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
					sqlExecute.Query<DbStoreOperatingHours>(sb.ToString());
					return true;
				}
			} catch (Exception e) {
				ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:AddUpdateCompanyStoreOperationHours", "Store Code:");
				return false;
			}
		}
		#endregion
	}
}
