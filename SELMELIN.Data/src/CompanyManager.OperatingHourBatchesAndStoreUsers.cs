/*
 * Builds and removes batches of store operating hours and maintains employee categories and the
 * links between users and stores, all for the company of the logged-in user. The operating-hours
 * methods first expand a date range into individual days, optionally filtered by weekday. They
 * then resolve a store selector into a store group, an area, a single store or every store of the
 * company, and create or delete rows for each resolved store. The category and store-user methods
 * work on one row at a time through SQLExecute, filling audit fields from the LoginInfo they are
 * given. Failures are caught inside each method, logged through ErrorHandler.ErrorLog and reported
 * as null, false or -1 rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using Binarytree.Data;
using Dapper;
using System.Data;
using Binarytree.Data.Enums;
using SELMELIN.POCOs;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs.Profile;
using Binarytree.Data.Extenders;
using SELMELIN.POCOs.Company;
using Newtonsoft.Json;

namespace SELMELIN.Data
{
    public partial class CompanyManager
    {
        #region company operating hours
        /// <summary>
        /// Expands rangeDateFrom..rangeDateTo into a list of days, resolves storesSelect into store
        /// ids and concatenates the rows CompanyOperatingHoursFillList builds for each store. For
        /// example, a two-week range with optionalDate "mon" and a group selector yields the rows
        /// for two Mondays for every store in that group. Exceptions are not caught here.
        /// </summary>
        public List<DbStoreOperatingHours> CompanyOperatingHoursFillStoreList(DbStoreOperatingHoursBatch data)
        {
            List<DbStoreOperatingHours> _dboperatinghours = new List<DbStoreOperatingHours>();
            var dStartDate = data.rangeDateFrom;
            var dEndDate = data.rangeDateTo;
            int storeID = 0;
            int iNextDay = 1;
            List<DateTime> scheduleDays = new List<DateTime>();
            // Stored operating hours are read once and the same list goes to every
            // CompanyOperatingHoursFillList call, so the lookup cost does not grow with the number
            // of stores.
            List<DbStoreOperatingHours> objListStoreOperHour = GetCompanyStoresOperatingHours();
            // optionalDate is matched as a substring of the lowercase English DayOfWeek name, so
            // "mon" selects only Mondays, "s" selects Tuesday, Wednesday, Thursday, Saturday and
            // Sunday, and an uppercase filter such as "Mon" matches nothing.
            if (data.optionalDate != "")
            {
                // The start day is tested separately because the loop below only adds days after
                // it.
                if (dStartDate.DayOfWeek.ToString().ToLower().Contains(data.optionalDate))
                {
                    scheduleDays.Add(dStartDate);
                }

                // Days are added while start plus one day is still on or before the end, so the
                // end date is included only when its time of day is not earlier than the start's.
                // A range from Monday 09:00 to Wednesday 00:00 stops at Tuesday.
                while (dStartDate.AddDays(iNextDay) <= dEndDate)
                {
                    dStartDate = dStartDate.AddDays(iNextDay);

                    if (dStartDate.DayOfWeek.ToString().ToLower().Contains(data.optionalDate))
                    {
                        scheduleDays.Add(dStartDate);
                    }
                }

            }
            else
            {
                // Without a weekday filter every day from start to end is scheduled, with the same
                // end-time rule as the filtered loop.
                scheduleDays.Add(dStartDate);

                while (dStartDate.AddDays(iNextDay) <= dEndDate)
                {
                    dStartDate = dStartDate.AddDays(iNextDay);
                    scheduleDays.Add(dStartDate);
                }
            }

            // The selector letters are tested in the order g, a, s. A selector containing "g"
            // anywhere takes the group branch even if it also contains "a" or "s".
            if (data.storesSelect.Contains("g"))
            {
                // CompanyOperatingHoursStringCut extracts the numeric id that follows the letter
                // in the selector, using "_" as its delimiter. Here that id is a store group, not
                // a store.
                storeID = CompanyOperatingHoursStringCut(data.storesSelect, "g", "_");
                var stores = GetStoresByGroup(CurrentProfile.LoginUser.company, storeID);

                if (_dboperatinghours != null)
                {
                    foreach (var store in stores)
                    {
                        _dboperatinghours.AddRange(CompanyOperatingHoursFillList(data, scheduleDays, store, objListStoreOperHour));
                    }
                    return _dboperatinghours;
                }
                else
                {
                    return null;
                }
            }
            else if (data.storesSelect.Contains("a"))
            {
                // The id cut from an area selector is passed to GetStoresByArea, and every store
                // in that area is filled.
                storeID = CompanyOperatingHoursStringCut(data.storesSelect, "a", "_");
                var stores = GetStoresByArea(CurrentProfile.LoginUser.company, storeID);

                if (_dboperatinghours != null)
                {
                    foreach (var store in stores)
                    {
                        _dboperatinghours.AddRange(CompanyOperatingHoursFillList(data, scheduleDays, store, objListStoreOperHour));
                    }
                    return _dboperatinghours;
                }
                else
                {
                    return null;
                }
            }
            else if (data.storesSelect.Contains("s") && !data.storesSelect.Contains("-1"))
            {
                // The single-store branch is skipped when the selector contains "-1". That value
                // falls through to the all-stores branch below.
                storeID = CompanyOperatingHoursStringCut(data.storesSelect, "s", "_");
                if (_dboperatinghours != null)
                {
                    _dboperatinghours.AddRange(CompanyOperatingHoursFillList(data, scheduleDays, storeID, objListStoreOperHour));
                    return _dboperatinghours;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                // This fallback covers an "s" selector containing "-1" and any selector with none
                // of the three letters. It fills every store returned for the user's company.
                var stores = GetStoresByCompanyID(CurrentProfile.LoginUser.company).Select(x => x.store_id);

                if (_dboperatinghours != null)
                {
                    foreach (var store in stores)
                    {
                        _dboperatinghours.AddRange(CompanyOperatingHoursFillList(data, scheduleDays, store, objListStoreOperHour));
                    }
                    return _dboperatinghours;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Wraps the batch delete so that any exception is logged with the selector and turned into
        /// a null result instead of propagating.
        /// </summary>
        public List<DbStoreOperatingHours> FillDbStoreOperatingHoursObjForDelete(DbStoreOperatingHoursBatchDelete data)
        {
            try
            {
                return CompanyOperatingHoursFillStoreListDelete(data);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data: CompanyManager:AddOrUpdateOperatingHours", "Store ID:" + data.storesSelect.ToString());
                return null;
            }
        }

        /// <summary>
        /// Deletes operating-hour rows between rangeDateFrom and rangeDateTo for the stores the
        /// selector resolves to, using the same g, a, s, all-stores dispatch as the fill method.
        /// The returned list is always empty, and the bool results of the individual deletes are
        /// not inspected.
        /// </summary>
        public List<DbStoreOperatingHours> CompanyOperatingHoursFillStoreListDelete(DbStoreOperatingHoursBatchDelete data)
        {
            List<DbStoreOperatingHours> _dboperatinghours = new List<DbStoreOperatingHours>();
            var dStartDate = data.rangeDateFrom;
            var dEndDate = data.rangeDateTo;
            int storeID = 0;

            if (data.storesSelect.Contains("g"))
            {
                storeID = CompanyOperatingHoursStringCut(data.storesSelect, "g", "_");
                var stores = GetStoresByGroup(CurrentProfile.LoginUser.company, storeID);

                foreach (var store in stores)
                {
                    delCompanyStoresOperatingHoursBatch(store, dStartDate, dEndDate, CurrentProfile.LoginUser.company);
                }
                return _dboperatinghours;
            }
            else if (data.storesSelect.Contains("a"))
            {
                storeID = CompanyOperatingHoursStringCut(data.storesSelect, "a", "_");
                var stores = GetStoresByArea(CurrentProfile.LoginUser.company, storeID);

                foreach (var store in stores)
                {
                    delCompanyStoresOperatingHoursBatch(store, dStartDate, dEndDate, CurrentProfile.LoginUser.company);
                }
                return _dboperatinghours;
            }
            else if (data.storesSelect.Contains("s") && !data.storesSelect.Contains("-1"))
            {
                storeID = CompanyOperatingHoursStringCut(data.storesSelect, "s", "_");
                delCompanyStoresOperatingHoursBatch(storeID, dStartDate, dEndDate, CurrentProfile.LoginUser.company);
                return _dboperatinghours;
            }
            else
            {
                // The all-stores delete ignores its store argument and removes every row of the
                // company in the range. Each iteration therefore runs the same statement, and only
                // the first one finds rows. The store id appears only in the error log.
                var stores = GetStoresByCompanyID(CurrentProfile.LoginUser.company).Select(x => x.store_id);
                foreach (var store in stores)
                {
                    delCompanyStoresOperatingHoursBatchAllStores(store, dStartDate, dEndDate, CurrentProfile.LoginUser.company);
                }
            }
            return _dboperatinghours;
        }
        /// <summary>
        /// Same dispatch as the plain batch delete, but each delete also limits rows to the weekday
        /// named by optionalDate. The list returned is always empty.
        /// </summary>
        public List<DbStoreOperatingHours> CompanyOperatingHoursFillStoreListDeleteWithOptDay(DbStoreOperatingHoursBatchDelete data)
        {
            List<DbStoreOperatingHours> _dboperatinghours = new List<DbStoreOperatingHours>();
            var dStartDate = data.rangeDateFrom;
            var dEndDate = data.rangeDateTo;
            int storeID = 0;

            if (data.storesSelect.Contains("g"))
            {
                storeID = CompanyOperatingHoursStringCut(data.storesSelect, "g", "_");
                var stores = GetStoresByGroup(CurrentProfile.LoginUser.company, storeID);

                foreach (var store in stores)
                {
                    delCompanyStoresOperatingHoursBatchOptDay(store, dStartDate, dEndDate, data.optionalDate, CurrentProfile.LoginUser.company);
                }
                return _dboperatinghours;
            }
            else if (data.storesSelect.Contains("a"))
            {
                storeID = CompanyOperatingHoursStringCut(data.storesSelect, "a", "_");
                var stores = GetStoresByArea(CurrentProfile.LoginUser.company, storeID);

                foreach (var store in stores)
                {
                    delCompanyStoresOperatingHoursBatchOptDay(store, dStartDate, dEndDate, data.optionalDate, CurrentProfile.LoginUser.company);
                }
                return _dboperatinghours;
            }
            else if (data.storesSelect.Contains("s") && !data.storesSelect.Contains("-1"))
            {
                storeID = CompanyOperatingHoursStringCut(data.storesSelect, "s", "_");
                delCompanyStoresOperatingHoursBatchOptDay(storeID, dStartDate, dEndDate, data.optionalDate, CurrentProfile.LoginUser.company);
                return _dboperatinghours;
            }
            else
            {
                var stores = GetStoresByCompanyID(CurrentProfile.LoginUser.company).Select(x => x.store_id);
                foreach (var store in stores)
                {
                    delCompanyStoresOperatingHoursBatchOptDayAllStores(store, dStartDate, dEndDate, data.optionalDate, CurrentProfile.LoginUser.company);
                }
            }
            return _dboperatinghours;
        }

        /// <summary>
        /// Deletes one store's rows in the date range that fall on a single weekday and belong to
        /// the given company. It returns true when the statement runs and false when anything
        /// throws.
        /// </summary>
        public bool delCompanyStoresOperatingHoursBatchOptDay(int store, DateTime dateFrom, DateTime dateTo, string optionalDate, int company)
        {
            try
            {
                string finalString = null;
                string sqlupdatestr;
                // Turns optionalDate into a three-letter day abbreviation with only the first
                // letter capitalised, for example "monday" becomes "Mon" and "WED" becomes "Wed".
                // Input shorter than three characters, or null, throws inside the try and yields
                // false.
                for (int i = 0; i < 3; i++)
                {
                    if (i == 0)
                    {
                        optionalDate = optionalDate.ToUpper();
                        finalString = finalString + optionalDate[i];
                    }
                    else
                    {
                        optionalDate = optionalDate.ToLower();
                        finalString = finalString + optionalDate[i];
                    }
                }

                // to_char(operating_date,'Dy') is the PostgreSQL abbreviated day name such as
                // "Mon", which is why the abbreviation above is built in that case. BETWEEN
                // includes both end dates. The "/" in the .NET format string is replaced by the
                // current culture's date separator. Note that the format placeholders are numbered
                // out of order: {4} is the day and {3} is the company.
                sqlupdatestr = String.Format("DELETE FROM company_store_operating_hours WHERE store_id = {0} " +
                                                     "AND operating_date BETWEEN '{1}' AND '{2}'" +
                                                     "AND to_char(operating_date,'Dy') = '{4}' " +
                                                     " AND company_id = {3} ", store, dateFrom.ToString("yyyy/MM/dd"), dateTo.ToString("yyyy/MM/dd"), company, finalString.Replace("'", "''"));

                using (var db = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The DELETE runs through Query. Success means only that no exception was
                    // raised, and how many rows were removed is not checked.
                    db.Query<DbStoreOperatingHours>(sqlupdatestr);
                    return true;
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:delCompanyStoresOperHours", "Store ID: " + store.ToString());
                return false;
            }
        }

        /// <summary>
        /// Deletes every operating-hour row of the company between the two dates, across all of its
        /// stores. The store parameter is used only in the error log message.
        /// </summary>
        public bool delCompanyStoresOperatingHoursBatchAllStores(int store, DateTime dateFrom, DateTime dateTo, int company)
        {
            try
            {
                string sqlupdatestr;

                sqlupdatestr = String.Format("DELETE FROM company_store_operating_hours WHERE " +
                                                     "operating_date BETWEEN '{0}' AND '{1}' " +
                                                     " AND company_id = {2} ", dateFrom.ToString("yyyy/MM/dd"), dateTo.ToString("yyyy/MM/dd"), company);
                using (var db = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    db.Query<DbStoreOperatingHours>(sqlupdatestr);
                    return true;
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:delCompanyStoresOperHours", "Store ID: " + store.ToString());
                return false;
            }
        }

        /// <summary>
        /// Company-wide counterpart of the weekday delete. It builds the same three-letter
        /// abbreviation and removes matching rows for every store of the company in the range.
        /// </summary>
        public bool delCompanyStoresOperatingHoursBatchOptDayAllStores(int store, DateTime dateFrom, DateTime dateTo, string optionalDate, int company)
        {
            try
            {
                string finalString = null;
                string sqlupdatestr;
                for (int i = 0; i < 3; i++)
                {
                    if (i == 0)
                    {
                        optionalDate = optionalDate.ToUpper();
                        finalString = finalString + optionalDate[i];
                    }
                    else
                    {
                        optionalDate = optionalDate.ToLower();
                        finalString = finalString + optionalDate[i];
                    }
                }

                sqlupdatestr = String.Format("DELETE FROM company_store_operating_hours WHERE " +
                                                     "operating_date BETWEEN '{0}' AND '{1}'" +
                                                     "AND to_char(operating_date,'Dy') = '{3}' " +
                                                     " AND company_id = {2} ", dateFrom.ToString("yyyy/MM/dd"), dateTo.ToString("yyyy/MM/dd"), company, finalString.Replace("'", "''"));

                using (var db = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    db.Query<DbStoreOperatingHours>(sqlupdatestr);
                    return true;
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:delCompanyStoresOperHours", "Store ID: " + store.ToString());
                return false;
            }
        }
        #endregion company operating hours

        #region Company Employee Categories (replaced Comp_Emp_Categories)
        /// <summary>
        /// A category whose company_id is 0 is treated as new and inserted; any other value is
        /// treated as existing and updated. The result is the saved category, or null when either
        /// path fails or the update finds no row for this company.
        /// </summary>
        public CompanyEmployeeCategory AddUpdtCompEmployeeCategory(CompanyEmployeeCategory empl_cat, LoginInfo LoginUser)
        {
            try
            {
                if (empl_cat.company_id == 0)
                {
                    empl_cat = addCompanyEmployeeCategory(empl_cat, LoginUser);
                }
                else
                {
                    empl_cat = updateCompanyEmployeeCategory(empl_cat, LoginUser);
                }
                return empl_cat;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:AddUpdateCompanyEmployeeCategory", empl_cat.code);
                return null;
            }
        }

        /// <summary>
        /// Saves each category in input order. The result list keeps that order, and a category
        /// that failed to save appears as a null entry instead of stopping the loop. A null input
        /// list is caught and gives null.
        /// </summary>
        public List<CompanyEmployeeCategory> AddUpdtCompEmployeeCategories(List<CompanyEmployeeCategory> empl_cat_list, LoginInfo LoginUser)
        {
            try
            {
                List<CompanyEmployeeCategory> empl_cat_list_updated = new List<CompanyEmployeeCategory>();
                foreach (CompanyEmployeeCategory empl_cat in empl_cat_list)
                {
                    CompanyEmployeeCategory empl_cat_row_updated = AddUpdtCompEmployeeCategory(empl_cat, LoginUser);
                    empl_cat_list_updated.Add(empl_cat_row_updated);
                }
                return empl_cat_list_updated;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:AddUpdtCompEmployeeCategories", LoginUser.name);
                return null;
            }
        }

        /// <summary>
        /// Inserts a new category built from the input's code, description, active flag and
        /// comments. company_id is always forced to the logged-in user's company, whatever the
        /// input holds.
        /// </summary>
        public CompanyEmployeeCategory addCompanyEmployeeCategory(CompanyEmployeeCategory empl_cat, LoginInfo LoginUser)
        {
            try
            {
                CompanyEmployeeCategory tempCat = new CompanyEmployeeCategory();
                using (SQLExecute db = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    tempCat.code = empl_cat.code;
                    tempCat.description = empl_cat.description;
                    tempCat.active = empl_cat.active;
                    tempCat.company_id = LoginUser.company;
                    tempCat.comments = empl_cat.comments;
                    // Creation and last-update times are the full current timestamp here, whereas
                    // updateCompanyEmployeeCategory stores only the date part.
                    tempCat.create_date = DateTime.Now;
                    tempCat.create_user = LoginUser.person_id;
                    tempCat.last_update = DateTime.Now;
                    tempCat.last_user = LoginUser.person_id;

                    db.Insert(tempCat);

                    return tempCat;
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:addStore", LoginUser.username);
                return null;
            }
        }

        /// <summary>
        /// Writes every field from the input plus today's date as last update, keeping the row's
        /// creation date and user. The category is matched by person_category_id within the user's
        /// company; one of another company is not found and null is returned.
        /// </summary>
        public CompanyEmployeeCategory updateCompanyEmployeeCategory(CompanyEmployeeCategory empl_cat, LoginInfo LoginUser)
        {
            try
            {
                // A fresh object is filled field by field, so input properties not copied below
                // keep their default values in the update.
                CompanyEmployeeCategory tempCat = new CompanyEmployeeCategory();
                using (SQLExecute db = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    CompanyEmployeeCategory oldCat = db.Select<CompanyEmployeeCategory>(new QueryExtender { Where = "person_category_id = @id AND company_id = @company", Parameters = { { "@id", empl_cat.person_category_id }, { "@company", LoginUser.company } } }, true);
                    if (oldCat == null) { return null; }
                    tempCat.person_category_id = empl_cat.person_category_id;
                    tempCat.code = empl_cat.code;
                    tempCat.description = empl_cat.description;
                    tempCat.active = empl_cat.active;
                    tempCat.company_id = LoginUser.company;
                    tempCat.comments = empl_cat.comments;
                    tempCat.create_date = oldCat.create_date;
                    tempCat.create_user = oldCat.create_user;
                    tempCat.last_update = DateTime.Now.Date;
                    tempCat.last_user = LoginUser.person_id;
                    db.Update(tempCat);

                    return tempCat;
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:updateCompanyEmployeeCategory", LoginUser.username);
                return null;
            }
        }

        /// <summary>
        /// Deletes the category only when it belongs to the user's company. True is returned even
        /// when no row matched, for example when the id belongs to another company.
        /// </summary>
        public bool deleteCompanyEmployeeCategory(CompanyEmployeeCategory empl_cat, LoginInfo LoginUser)
        {
            try
            {
                using (SQLExecute db = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    string sqlSelect = string.Format("DELETE FROM person_category WHERE person_category_id = {0} AND company_id = {1}", empl_cat.person_category_id, LoginUser.company);
                    db.NonQuery(sqlSelect);
                }
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:DeleteCompanyEmployeeCategory", empl_cat.code);
                return false;
            }
        }
        #endregion Company Employee Categories (replaced Comp_Emp_Categories)

        #region company store users (replaces Store_User and StoreUser->CompanyStoreUsers)
        /// <summary>
        /// Inserts a link between the person and the store for the user's company. It returns false
        /// when the insert reports -1, or when anything else throws.
        /// </summary>
        public bool AddUpdateCompanyStoreUser(int store_ID, Person person, LoginInfo Loggeduser)
        {
            try
            {
                // The filter pins store, user and company to exact values, and one page of up to
                // ten rows is requested.
                PagingExtender pg = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                        {
                            new FilterNode() { key = "store_id", mark = "equals", value = store_ID.ToString() },
                            new FilterNode() { key = "user_id", mark = "equals",value = person.person_id.ToString() },
                            new FilterNode() { key = "company_id", mark = "equals",value = Loggeduser.company.ToString() }
                                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (var db = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The count of matching links is taken on this connection, and an insert is
                    // attempted whatever the count is. The insert opens its own connection.
                    var result = ((List<CompanyStoreUsers>)db.Select<CompanyStoreUsers>(pg.GetExtender<CompanyStoreUsers>(dbType.Normal), false)).Count;
                    store_ID = AddNewCompanyStoreUser(person, store_ID, Loggeduser);
                    // AddNewCompanyStoreUser returns the store id on success and -1 on failure.
                    // Reusing store_ID for that result means the catch below logs whichever value
                    // it last held.
                    if (store_ID < 0)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:AddUpdateCompanyStoreUser", store_ID.ToString());
                return false;
            }
        }

        /// <summary>
        /// Sets role_id for each person's existing link to this store in the user's company. Links
        /// that do not exist are not created, and their UPDATE simply matches no rows.
        /// </summary>
        public bool UpdateRoleToCompanyStoreUsers(int store_ID, List<PersonVM> people, LoginInfo Loggeduser)
        {
            try
            {
                using (SQLExecute db = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    foreach (var person in people)
                    {
                        // Each person gets a separate UPDATE. If one throws, false is returned
                        // after the earlier statements have already run. Single quotes in the
                        // username are doubled and a null username is written as an empty string.
                        string sqlselect = string.Format("UPDATE company_store_users SET role_id = {0} , last_user = '{1}', last_update = now() , last_time = now() " +
                            "WHERE company_id = {2} AND store_id = {3} AND user_id = {4}", person.role_id, (Loggeduser.username ?? "").Replace("'", "''"), Loggeduser.company, store_ID, person.person_id);
                        db.NonQuery(sqlselect);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:UpdateRoleToCompanyStoreUsers", store_ID.ToString());
                return false;
            }
        }

        /// <summary>
        /// Sets one person's role at one store. With BatchImport the link is inserted first so the
        /// UPDATE has a row to change.
        /// </summary>
        public bool UpdateRoleToCompanyStoreUsers(int store_ID, int person_ID, int role_ID, LoginInfo Loggeduser, bool BatchImport = false)
        {
            try
            {
                using (SQLExecute db = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The insert result is ignored. If the link already exists and the insert
                    // fails, that failure is logged inside AddNewCompanyStoreUser and the role
                    // update still runs.
                    if (BatchImport)
                    {
                        AddNewCompanyStoreUser(person_ID, store_ID, Loggeduser);
                    }
                    string sqlselect = string.Format("UPDATE company_store_users SET role_id = {0} , last_user = '{1}', last_update = now() , last_time = now() " +
                          "WHERE company_id = {2} AND store_id = {3} AND user_id = {4}", role_ID, (Loggeduser.username ?? "").Replace("'", "''"), Loggeduser.company, store_ID, person_ID);
                    db.NonQuery(sqlselect);
                }
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:UpdateRoleToCompanyStoreUsers", store_ID.ToString());
                return false;
            }
        }

        /// <summary>
        /// Creates the link for a person id. It returns false only when the insert reports -1 or
        /// the surrounding code throws.
        /// </summary>
        public bool AddUpdateCompanyStoreUser(int store_ID, int person_ID, LoginInfo Loggeduser)
        {
            try
            {
                using (SQLExecute db = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    if (AddNewCompanyStoreUser(person_ID, store_ID, Loggeduser) < 0)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:AddUpdateCompanyStoreUser", store_ID.ToString());
                return false;
            }
        }

        /// <summary>
        /// Delegates to AddNewCompanyStoresUser and returns its list unchanged, or null if an
        /// exception escapes.
        /// </summary>
        public List<CompanyStore> AddUpdateCompanyStoresUser(CompanyStore obj, int person_ID, LoginInfo Loggeduser)
        {
            try
            {
                List<CompanyStore> save = new List<CompanyStore>();
                using (SQLExecute db = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    save = AddNewCompanyStoresUser(obj, person_ID, Loggeduser);
                }
                return save;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:AddUpdateCompanyStoreUser", "");
                return null;
            }
        }

        /// <summary>
        /// Removes one person's link to one store in the given company. A null person throws inside
        /// the try and yields false, and true is returned even if no row matched.
        /// </summary>
        public bool DeleteCompanyStoreUser(int store_ID, int company_ID, Person person)
        {
            try
            {
                using (SQLExecute db = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    string sqlselect = string.Format("DELETE FROM company_store_users WHERE company_id = {0} AND store_id = {1} AND user_id = {2}", company_ID, store_ID, person.person_id);
                    db.NonQuery(sqlselect);
                }
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:DeleteCompanyStoreUser", store_ID.ToString());
                return false;
            }
        }

        /// <summary>
        /// Same single-link delete, taking the person id directly.
        /// </summary>
        public bool DeleteCompanyStoreUser(int store_ID, int company_ID, int person_id)
        {
            try
            {
                using (SQLExecute db = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    string sqlselect = string.Format("DELETE FROM company_store_users WHERE company_id = {0} AND store_id = {1} AND user_id = {2}", company_ID, store_ID, person_id);
                    db.NonQuery(sqlselect);
                }
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:DeleteCompanyStoreUser", store_ID.ToString());
                return false;
            }
        }

        /// <summary>
        /// Removes the person from every store of the company in one statement.
        /// </summary>
        public bool DeleteCompanyStoresUser(int company_ID, int person_id)
        {
            try
            {
                using (SQLExecute db = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    string sqlselect = string.Format("DELETE FROM company_store_users WHERE company_id = {0} AND user_id = {1}", company_ID, person_id);
                    db.NonQuery(sqlselect);
                }
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:DeleteCompanyStoresUser", person_id.ToString());
                return false;
            }
        }

        /// <summary>
        /// Inserts a company_store_users row for the person and store under the logged-in user's
        /// company. It returns the store id it was given, not a generated key, or -1 if the insert
        /// throws. A caller that passes -1 as store_id cannot tell success from failure.
        /// </summary>
        public int AddNewCompanyStoreUser(Person person, int store_id, LoginInfo LoggedUser)
        {
            try
            {
                CompanyStoreUsers users = new CompanyStoreUsers();
                using (SQLExecute db = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    users.company_id = LoggedUser.company;
                    users.store_id = store_id;
                    users.user_id = person.person_id;
                    // Unlike the category methods, which record person_id, store-user rows record
                    // the username as creator.
                    users.create_user = LoggedUser.username;
                    // The date part and the time of day are stored in separate columns.
                    users.create_date = DateTime.Now.Date;
                    users.create_time = DateTime.Now.TimeOfDay;
                    db.Insert(users);
                }
                return users.store_id;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:AddNewCompanyStoreUser", LoggedUser.username);
                return -1;
            }
        }

        /// <summary>
        /// Same insert as the Person overload, taking a person id directly. It returns the given
        /// store id on success and -1 on failure.
        /// </summary>
        public int AddNewCompanyStoreUser(int person_id, int store_id, LoginInfo LoggedUser)
        {
            try
            {
                CompanyStoreUsers users = new CompanyStoreUsers();
                using (SQLExecute db = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    users.company_id = LoggedUser.company;
                    users.store_id = store_id;
                    users.user_id = person_id;
                    users.create_user = LoggedUser.username;
                    users.create_date = DateTime.Now.Date;
                    users.create_time = DateTime.Now.TimeOfDay;
                    db.Insert(users);
                }
                return users.store_id;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:AddNewCompanyStoreUser", LoggedUser.username);
                return -1;
            }
        }

        #endregion company store users (replaces Store_User and StoreUser->CompanyStoreUsers)

    }
}
