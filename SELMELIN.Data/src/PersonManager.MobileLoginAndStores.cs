/*
 * Reads and updates person, store, role and login records for a company, mostly by formatting SQL
 * text and running it on a new SQLExecute connection that is opened and disposed within each call.
 * A few lookups instead go through the db context or through a PagingExtender filter. The store
 * listings branch on AuthorizationManager.UserHasPermission for SelmelinStore_AccessAllStores:
 * holders get every active store of the company, and everyone else gets only the stores linked to
 * them in company_store_users. Most methods catch exceptions, log them through
 * ErrorHandler.ErrorLog and return a fallback value (null, 0, false or true), so callers must
 * check for those values.
 */
using System.Data;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Net.Mail;
using SELMELIN.Data.Data_Helpers;
using Binarytree.Data;
using Binarytree.Data.Configuration;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;
using System.Linq;
using SELMELIN.Utilities;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs.Profile;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;
using SELMELIN.POCOs;
using SELMELIN.Data.EntityModels;

namespace SELMELIN.Data
{
    public partial class PersonManager
    {

        /// <summary>
        /// Records a mobile login. The log row is built on the caller's thread, then inserted on a
        /// thread-pool thread so the caller does not wait for the save. in_date and in_time come
        /// from two separate DateTime.Now reads. The outer catch covers only building and queueing
        /// the row, because errors from the insert are raised later on the worker thread.
        /// </summary>
        public void Mobile_LogLogin(string username, int person_id, string ip, string device_info, int version_number, string version_name, string imei)
        {
            try
            {
                log_mobile_logins L = new log_mobile_logins
                {
                    username = username,
                    person_id = person_id,
                    ip = ip,
                    device_info = device_info,
                    version_number = version_number,
                    version_name = version_name,
                    in_date = System.DateTime.Now,
                    in_time = System.DateTime.Now.TimeOfDay,
                    imei = imei
                };

                // The row is handed over as the state argument (L) and cast back inside the
                // delegate, and the save uses this instance's db context.
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(delegate (Object _lgIn)
                {
                    try
                    {
                        log_mobile_logins lgIn = (log_mobile_logins)_lgIn;
                        db.log_mobile_logins.Add(lgIn);
                        db.SaveChanges();
                    }
                    catch (Exception e)
                    {
                        // Insert failures are caught here on the worker thread and logged under
                        // their own SaveMobileLogin tag, so they never reach the caller.
                        ErrorHandler.ErrorLog(e.Message, "Data:PersonManager:SaveMobileLogin", "");
                    }
                }), L);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:PersonManager:Mobile_LogLogin", "");
            }
        }

        /// <summary>
        /// Returns license_type from the first person_permissions row for this person and company.
        /// FirstOrDefault yields 0 when no row matches, and a failure also returns 0, so callers
        /// cannot tell those two cases apart.
        /// </summary>
        public int Mobile_GetPersonsLicense(int person_id, int company_id)
        {
            try
            {
                return db.person_permissions.Where(p => p.person_id == person_id && p.company_id == company_id)
                    .Select(p => p.license_type).FirstOrDefault();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:PersonManager:Mobile_GetLicenseByPersonId", "");
                return 0;
            }
        }

        /// <summary>
        /// Returns vehicle_id from the first person_vehicle row for this person and company. As
        /// with the license lookup, both "no row" and an error give 0.
        /// </summary>
        public int Mobile_GetPersonsVehicle(int person_id, int company_id)
        {
            try
            {
                return db.person_vehicle.Where(p => p.person_id == person_id && p.company_id == company_id)
                    .Select(p => p.vehicle_id).FirstOrDefault();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:PersonManager:Mobile_GetPersonsVehicle", "");
                return 0;
            }
        }

        /// <summary>
        /// Fetches one person through the paging framework. It uses a single "equals" filter on
        /// person_id, page index 0 and page size 10. GetExtender turns this into a PostgreSQL
        /// query, and the first row, or null, is returned. Null is also returned after a logged
        /// error.
        /// </summary>
        public Person GetPersonByID(int person_id)
        {
            try
            {
                PagingExtender paging = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                                {
                                    new FilterNode("", "", "", "") { key = "person_id", mark = "equals", value = person_id.ToString() }
                                },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                dynamic data = new ExpandoObject();
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    data = sql.Select<Person>(paging.GetExtender<Person>(dbType.PostgreSQL), false);
                }
                return (data as List<Person>).FirstOrDefault();
            }
            catch (Exception er)
            {
                ErrorHandler.ErrorLog(er.Message, "Data:PersonManager:GetPersonByID", person_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Lists every store_code of the company. Inactive stores are included here, unlike the
        /// store listings below. A company without stores gives an empty list, while an error gives
        /// null.
        /// </summary>
        public List<string> GetStoreCodes(int companyID)
        {
            try
            {
                string q = string.Empty;
                q = string.Format("SELECT store_code FROM company_stores where company_id = {0}", companyID);
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return sql.Query<string>(q).ToList();
                }
            }
            catch (Exception er)
            {
                ErrorHandler.ErrorLog(er.Message, "Data:PersonManager:GetStores", companyID.ToString());
                return null;
            }
        }//end function

        /// <summary>
        /// Returns the persons whose ids are in the list and who are also linked to the company
        /// through company_people. For example, ids [3, 7] produce "in(3,7)". An empty list
        /// produces "in()", which PostgreSQL rejects, so the call logs the error and returns null.
        /// </summary>
        public static List<Person> GetPeopleByCompanyID(List<int> ids, int company_id)
        {
            try
            {
                string q = string.Format(@"SELECT person.* from person,company_people where person.person_id in({0}) and person.person_id=company_people.person_id and company_people.company_id={1}", string.Join(",", ids), company_id);
                List<Person> people = new List<Person>();
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    people = sql.Query<Person>(q);
                }
                return people;
            }
            catch (Exception er)
            {
                ErrorHandler.ErrorLog(er.Message, "Data:personManager:GetPeopleByCompanyID", "Error");
                return null;
            }
        }

        /// <summary>
        /// Lists the role codes defined in company_role for the company. An error gives null, while
        /// no roles gives an empty list.
        /// </summary>
        public List<string> GetCompanyRoles(int companyID)
        {
            try
            {
                string q = string.Empty;
                q = string.Format("SELECT code FROM company_role where company_id = {0}", companyID);
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return sql.Query<string>(q).ToList();
                }
            }
            catch (Exception er)
            {
                ErrorHandler.ErrorLog(er.Message, "Data:PersonManager:GetRoleCodes", companyID.ToString());
                return null;
            }
        }//end function

        /// <summary>
        /// Returns the active stores the person may see. If the person holds the all-stores
        /// permission, this is every active store of the company. Otherwise it is only the stores
        /// joined to the person through company_store_users.
        /// </summary>
        public List<POCOs.Company.CompanyStore> GetPersonStores(int personID, int companyID)
        {
            try
            {
                string q = string.Empty;
                AuthorizationManager AM = new AuthorizationManager(db);
                if (AM.UserHasPermission(ModulePermission.SelmelinStore_AccessAllStores, PermissionType.Enabled, personID, companyID, -1, true))
                {
                    q = string.Format("SELECT * FROM company_stores WHERE active=true AND company_id = {0};", companyID);
                }
                else
                {
                    q = string.Format(@"SELECT cs.*
											FROM company_stores cs
											JOIN company_store_users csu ON cs.store_id = csu.store_id
											WHERE cs.active=true AND cs.company_id = {0} AND csu.user_id = {1};", companyID, personID);
                }

                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return sql.Query<POCOs.Company.CompanyStore>(q).ToList();
                }
            }
            catch (Exception er)
            {
                ErrorHandler.ErrorLog(er.Message, "Data:PersonManager:GetPersonStores", personID.ToString());
                return null;
            }
        }


        /// <summary>
        /// Same selection of stores as getWholeStores, reduced to id/code pairs. q1 limits the
        /// result to the person's assigned active stores and q2 returns all active stores of the
        /// company. Only q1 selects district_id, which does not matter here because only store_id
        /// and store_code are kept.
        /// </summary>
        public List<IdCodePair> getStores(int pID, int cID)
        {

            try
            {
                string q = string.Empty;
                string q1 = string.Format(@"
                        SELECT s.store_id, s.company_id, s.store_code, s.description, s.create_user, s.create_date,
                        s.create_time, s.last_user, s.last_update, s.last_time, s.location_id, s.location_descr, s.active,
                        s.district_id FROM company_stores s
                        JOIN company_store_users u
                        ON s.company_id = u.company_id
                        AND s.store_id = u.store_id
                        WHERE u.company_id = {0} AND u.user_id = {1} AND s.active=true
                    ", cID, pID);

                string q2 = string.Format(@"
						SELECT store_id, company_id, store_code, description, create_user, create_date,
						create_time, last_user, last_update, last_time, location_id, location_descr, active
						FROM company_stores
						WHERE company_id = {0} AND active=true
					", cID);

                AuthorizationManager AM = new AuthorizationManager(db);
                if (AM.UserHasPermission(ModulePermission.SelmelinStore_AccessAllStores, PermissionType.Enabled, pID, cID, -1, true))
                {
                    q = q2;
                }
                else
                {
                    q = q1;
                }


                dynamic data = new ExpandoObject();
                List<POCOs.Company.CompanyStore> companyStores = null;
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    companyStores = sql.Query<POCOs.Company.CompanyStore>(q);
                }
                List<POCOs.IdCodePair> objCollection = new List<POCOs.IdCodePair>();
                foreach (POCOs.Company.CompanyStore item in companyStores)
                {
                    // Each store becomes an IdCodePair with id = store_id and code = store_code,
                    // in the order the query returned them.
                    objCollection.Add(new POCOs.IdCodePair() { id = item.store_id, code = item.store_code });
                }

                return objCollection;
            }
            catch (Exception er)
            {
                ErrorHandler.ErrorLog(er.Message, "Data:CompanyManager:getStores", "");
                return null;
            }
        }//end function


        /// <summary>
        /// Tells whether the person has completed a password change. The result is true only when
        /// person_change_password rows exist and every one has changed = true. For example, rows
        /// {true, false} give false and {true, true} give true. When there is no row yet, one is
        /// created with changed = false and false is returned. If an error occurs, it is logged and
        /// true is returned.
        /// </summary>
        public bool getPasswordChanged(int person_id)
        {

            try
            {
                string q = string.Format(@" SELECT * FROM person_change_password WHERE person_id={0}", person_id);

                dynamic data = new ExpandoObject();
                List<POCOs.Profile.PersonChangePassword> PersonChangePasswordList = null;
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    PersonChangePasswordList = sql.Query<POCOs.Profile.PersonChangePassword>(q);

                    if (PersonChangePasswordList.Count() == 0)
                    {
                        POCOs.Profile.PersonChangePassword PCP = new POCOs.Profile.PersonChangePassword();
                        PCP.changed = false;
                        PCP.create_date = System.DateTime.Now;
                        PCP.create_time = System.DateTime.Now.TimeOfDay;
                        PCP.person_id = person_id;
                        // The inserted row makes later calls take the changed == false branch.
                        // They keep returning false until something else sets changed to true.
                        sql.Insert<POCOs.Profile.PersonChangePassword>(PCP);
                        return false;
                    }
                    else if (PersonChangePasswordList.FindAll(x => x.changed == false).Count > 0)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception er)
            {
                ErrorHandler.ErrorLog(er.Message, "Data:PersonManager:getPasswordChanged", person_id.ToString());
                return true;
            }
        }//end function


        /// <summary>
        /// Returns the raw company_store_users links for the person in the company. There is no
        /// permission branch and no active-store filter here. An error is logged under the
        /// getCompanyStores tag and null is returned.
        /// </summary>
        public List<POCOs.Company.CompanyStoreUsers> getStoreForStoreManager(int pID, int cID)
        {

            try
            {
                string q = string.Empty;

                string q1 = string.Format(@"
                        SELECT  *  FROM  company_store_users u
                        WHERE u.company_id = {0} AND u.user_id = {1}", cID, pID);
                AuthorizationManager AM = new AuthorizationManager(db);
                q = q1;

                dynamic data = new ExpandoObject();
                List<POCOs.Company.CompanyStoreUsers> companyStoreUsers = null;
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    companyStoreUsers = sql.Query<POCOs.Company.CompanyStoreUsers>(q);
                }
                return companyStoreUsers;
            }
            catch (Exception er)
            {
                ErrorHandler.ErrorLog(er.Message, "Data:CompanyManager:getCompanyStores", "");
                return null;
            }
        }//end function

        /// <summary>
        /// Returns full CompanyStore rows, chosen by the same permission rule as getStores. q1
        /// gives the person's assigned active stores, with district_id. q2 gives every active store
        /// of the company and does not select district_id.
        /// </summary>
        public List<POCOs.Company.CompanyStore> getWholeStores(int pID, int cID)
        {
            try
            {
                string q = string.Empty;

                string q1 = string.Format(@"
                        SELECT s.store_id, s.company_id, s.store_code, s.description, s.create_user, s.create_date,
                        s.create_time, s.last_user, s.last_update, s.last_time, s.location_id, s.location_descr, s.active,
                        s.district_id FROM company_stores s
                        JOIN company_store_users u
                        ON s.company_id = u.company_id
                        AND s.store_id = u.store_id
                        WHERE u.company_id = {0} AND u.user_id = {1} AND s.active = true
                    ", cID, pID);

                string q2 = string.Format(@"
						SELECT store_id, company_id, store_code, description, create_user, create_date,
						create_time, last_user, last_update, last_time, location_id, location_descr, active
						FROM company_stores
						WHERE company_id = {0} AND active = true
					", cID);

                AuthorizationManager AM = new AuthorizationManager(db);
                if (AM.UserHasPermission(ModulePermission.SelmelinStore_AccessAllStores, PermissionType.Enabled, pID, cID, -1, true))
                {
                    q = q2;
                }
                else
                {
                    q = q1;
                }

                dynamic data = new ExpandoObject();
                List<POCOs.Company.CompanyStore> companyStores = null;
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    companyStores = sql.Query<POCOs.Company.CompanyStore>(q);
                }
                return companyStores;
            }
            catch (Exception er)
            {
                ErrorHandler.ErrorLog(er.Message, "Data:CompanyManager:getCompanyStores", "");
                return null;
            }
        }//end function

        /// <summary>
        /// Paged and filtered store listing. pageIndex and pageSize arrive as strings and are
        /// parsed with int.Parse, so a non-numeric value ends in the catch and returns null. The
        /// query runs twice: once unpaged to count rows, then again with LIMIT/OFFSET to fetch the
        /// page. The result is an anonymous object with totalPages, totalRows and data.
        /// </summary>
        public object GetPersonStores(PagingQuery Paging, int personID, int companyID)
        {
            try
            {
                AuthorizationManager AM = new AuthorizationManager(db);
                bool hasAllStoreAccess = AM.UserHasPermission(ModulePermission.SelmelinStore_AccessAllStores, PermissionType.Enabled, personID, companyID, -1, true);

                string q = string.Empty;
                // The leading " AND " is added only when filter nodes exist, so it joins the first
                // filter to the fixed WHERE conditions.
                string filter = Paging.filter.Count > 0 ? " AND " : string.Empty;
                string sort = string.Empty;
                // pageIndex is 1-based. For example, pageIndex "3" with pageSize "20" gives "LIMIT
                // 20 OFFSET 40;". pageIndex "0" gives a negative OFFSET, which PostgreSQL rejects,
                // so the call returns null.
                string paging = string.Format("LIMIT {0} OFFSET {1};", Paging.pageSize, (int.Parse(Paging.pageIndex) - 1) * int.Parse(Paging.pageSize));

                int quantity = 0;

                int cnt = Paging.filter.Count;
                foreach (FilterNode node in Paging.filter)
                {
                    // cnt counts down so that " AND " is appended after every node except the
                    // last. Nodes whose mark is not like or ilike add no condition.
                    cnt--;
                    if (node.mark == "like" || node.mark == "ilike")
                    {
                        // Matches a case-insensitive substring. The key is reduced to identifier
                        // characters and prefixed with the alias s, and the value is lowercased
                        // with its quotes doubled. For example, key "store_code" with value
                        // "North's" gives lower(s.store_code) like '%north''s%'.
                        filter += string.Format("lower(s.{0}) like '%{1}%' {2}", SanitizeSqlIdentifier(node.key), node.value.ToLower().Replace("'", "''"),
                            (cnt > 0 ? " AND " : ""));
                    }
                }

                // The sort field is stripped to identifier characters. If nothing remains, the
                // list is ordered by store_code.
                string sortField = SanitizeSqlIdentifier(Paging.sortField);
                sort = !string.IsNullOrWhiteSpace(sortField) ? " ORDER BY s." + sortField : " ORDER BY s.store_code ";
                // Only "desc", compared after trimming and ignoring case, sorts descending. Every
                // other non-blank value, and a blank one, sorts ascending. For example, sortField
                // "description" with sortOrder " Desc " gives " ORDER BY s.description DESC ".
                sort += !string.IsNullOrWhiteSpace(Paging.sortOrder) ? " " + (Paging.sortOrder.Trim().Equals("desc", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC") + " " : " ASC ";

                // The filter and sort text are appended after the active-store condition in both
                // branches. The all-stores branch does not select district_id.
                if (hasAllStoreAccess)
                {
                    q = string.Format(@"
						SELECT store_id, company_id, store_code, description, create_user, create_date,
						create_time, last_user, last_update, last_time, location_id, location_descr, active
						FROM company_stores s
						WHERE s.company_id = {0} AND s.active = true {1} {2}", companyID, filter, sort);
                }
                else
                {
                    q = string.Format(@"
                        SELECT s.store_id, s.company_id, s.store_code, s.description, s.create_user, s.create_date,
                        s.create_time, s.last_user, s.last_update, s.last_time, s.location_id, s.location_descr, s.active,
                        s.district_id FROM company_stores s
                        JOIN company_store_users u ON (s.company_id = u.company_id AND s.store_id = u.store_id)
                        WHERE u.company_id = {0} AND u.user_id = {1} AND s.active = true {2} {3}",
                        companyID, personID, filter, sort);
                }

                List<POCOs.Company.CompanyStore> companyStores = null;

                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The count comes from running the full unpaged query. The paging clause is
                    // then appended, and the page is fetched on the same connection.
                    quantity = sql.Query<POCOs.Company.CompanyStore>(q).Count();
                    q = q + " " + paging;
                    companyStores = sql.Query<POCOs.Company.CompanyStore>(q).ToList();
                }

                // Computes totalPages by rounding up. For example, 45 rows at page size 20 give
                // (45 + 19) / 20 = 3 pages, and 0 rows give 0 pages.
                return new
                {
                    totalPages = (quantity + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize),
                    totalRows = quantity,
                    data = companyStores
                };
            }
            catch (Exception er)
            {
                ErrorHandler.ErrorLog(er.Message, "Data:CompanyManager:getCompanyStores", "");
                return null;
            }
        }

        /// <summary>
        /// Finds the company of a username through company_people joined to person, comparing
        /// usernames case-insensitively with quotes doubled. If several rows match, the first one
        /// returned is used. This method has no catch, so errors reach the caller. If no row
        /// matches, FirstOrDefault yields null and reading company_id throws.
        /// </summary>
        public int GetCompanyIdByUsername(string username)
        {
            int companyId = 0;

            using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                string q = string.Format(@"SELECT *
												FROM company_people cp
												INNER JOIN person p ON cp.person_id = p.person_id
												WHERE LOWER(username) = LOWER('{0}') ", username?.Replace("'", "''"));
                companyId = sql.Query<company>(q).FirstOrDefault().company_id;
            }

            return companyId;
        }

        /// <summary>
        /// Copies only person_id, first_name and last_name into a new PersonProfile and passes it
        /// to sql.Update. It returns the caller's original object without reading it back. If an
        /// error occurs, it is logged and null is returned.
        /// </summary>
        public POCOs.Profile.PersonProfile updatePerson(POCOs.Profile.PersonProfile persondata, LoginInfo LoginUser)
        {
            try
            {
                POCOs.Profile.PersonProfile Person = new POCOs.Profile.PersonProfile();
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    Person.person_id = persondata.person_id;
                    Person.first_name = persondata.first_name;
                    Person.last_name = persondata.last_name;
                    sql.Update<POCOs.Profile.PersonProfile>(Person);
                }
                return persondata;
            }
            catch (Exception er)
            {
                ErrorHandler.ErrorLog(er.Message, "Data:PersonManager:UpdatePerson", "");
                return null;
            }
        }//end function

        /// <summary>
        /// Copies store_id, address, latitude, longitude and email into a new CompanyStoreProfile
        /// and passes it to sql.Update. It returns the input object unchanged, or null after a
        /// logged error.
        /// </summary>
        public POCOs.Company.CompanyStoreProfile updateStoreProfile(POCOs.Company.CompanyStoreProfile storeinfo)
        {
            try
            {
                POCOs.Company.CompanyStoreProfile StoreProfile = new POCOs.Company.CompanyStoreProfile();
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    StoreProfile.store_id = storeinfo.store_id;
                    StoreProfile.address = storeinfo.address;
                    StoreProfile.latitude = storeinfo.latitude;
                    StoreProfile.longitude = storeinfo.longitude;
                    StoreProfile.email = storeinfo.email;
                    sql.Update<POCOs.Company.CompanyStoreProfile>(StoreProfile);
                }
                return storeinfo;
            }
            catch (Exception er)
            {
                ErrorHandler.ErrorLog(er.Message, "Data:CompanyStoreProfile:UpdateStoreProfile", "");
                return null;
            }
        }//end function

        /// <summary>
        /// Works the same way as GetPersonByID, but the single "equals" filter is on employee_code.
        /// Errors are logged under the GetPersonByID tag, with the employee code as the detail.
        /// </summary>
        public Person GetPersonByEmployeeCode(string employee_code)
        {
            try
            {
                PagingExtender paging = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                        {
                            new FilterNode("", "", "", "") { key = "employee_code", mark = "equals", value = employee_code }
                        },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                dynamic data = new ExpandoObject();
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    data = sql.Select<Person>(paging.GetExtender<Person>(dbType.PostgreSQL), false);
                }
                return (data as List<Person>).FirstOrDefault();
            }
            catch (Exception er)
            {
                ErrorHandler.ErrorLog(er.Message, "Data:PersonManager:GetPersonByID", employee_code);
                return null;
            }
        }//end function

        /// <summary>
        /// Unlocks the login linked to the person. It clears LockoutEndDateUtc and resets
        /// AccessFailedCount on the AspNetUsers row whose UserName matches the person's username.
        /// The table and column names are double-quoted because PostgreSQL treats them as
        /// case-sensitive. The result is true whenever no exception occurs, even if no row was
        /// updated.
        /// </summary>
        public bool UnlockUser(int person_id, LoginInfo LoginUser)
        {
            try
            {
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    string q = string.Format(@"
						UPDATE ""AspNetUsers""
						SET ""LockoutEndDateUtc"" = null,
							""AccessFailedCount"" = 0
						WHERE ""UserName"" = (SELECT username FROM person WHERE person_id = {0});
					", person_id);
                    sql.NonQuery(q);
                }
                return true;
            }
            catch (Exception er)
            {
                ErrorHandler.ErrorLog(er.Message, "Data:PersonManager:UnlockUser", person_id.ToString());
                return false;
            }
        }//end function

        /// <summary>
        /// Returns the persons in the company holding any of the administrative roles from
        /// ListUtilities.GetMailReceipientsAdministrativeRolesList. A person holding two matching
        /// roles appears twice, because the joins have no DISTINCT. If an error occurs, null is
        /// returned without logging.
        /// </summary>
        public List<Person> GetAllAdministrativeRoles(int companyId)
        {
            try
            {
                string inClause = string.Empty;
                foreach(string role in ListUtilities.GetMailReceipientsAdministrativeRolesList())
                {
                    // Each role code is single-quoted and followed by a comma. For example, roles
                    // A and B build "'A','B',".
                    inClause += $"'{role}'" + ",";
                }

                var lastIndex = inClause.LastIndexOf(',');
                // The trailing comma is removed and the list is wrapped in parentheses, giving
                // "('A','B')". An empty role list makes LastIndexOf return -1, and Remove(-1)
                // throws, so the method returns null.
                inClause = "(" + inClause.Remove(lastIndex) + ")";

                string q = string.Format("SELECT p.* FROM person p INNER JOIN person_company_role pcr ON pcr.person_id = p.person_id INNER JOIN company_role cr ON pcr.role_id = cr.role_id WHERE cr.code IN {0} AND pcr.company_id = {1};", inClause, companyId);

                dynamic data = new ExpandoObject();
                List<Person> persons = null;
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    persons = sql.Query<Person>(q);
                }
                return persons;
            }
            catch (Exception)
            {               
                return null;
            }
        }//end function

        /// <summary>
        /// Returns the tag_ids of the login's company that also appear as attribute_id in the
        /// person's person_company_attribute rows. Errors are logged under the SearchPersonShifts
        /// tag and null is returned.
        /// </summary>
        public List<int> SearchPersonAttributes(LoginInfo LoginUser,int person_id)
        {
            try
            {
                string q = string.Format(@"select cua.tag_id as id from company_tag cua where company_id = {0} AND cua.tag_id IN (SELECT pca.attribute_id from person_company_attribute pca where person_id = {1})", LoginUser.company, person_id);
                List<int> AttributeTypes = null;
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    AttributeTypes = sql.Query<int>(q);
                }
                return AttributeTypes.ToList();
            }
            catch (Exception er)
            {
                ErrorHandler.ErrorLog(er.Message, "Data:SearchEngine:SearchPersonShifts", "");
                return null;
            }
        }

        /// <summary>
        /// Removes every character except ASCII letters, digits and underscore, and returns null or
        /// empty input unchanged. For example, "location_id" stays the same and "store code;--"
        /// becomes "storecode". Input made only of other characters becomes empty, which the sort
        /// code above replaces with store_code.
        /// </summary>
        private static string SanitizeSqlIdentifier(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            return Regex.Replace(value, "[^A-Za-z0-9_]", "");
        }
    }
}
