/*
 * Stores and exports a company's store operating-hour intervals and its no-work days. Every method
 * opens its own SQLExecute connection inside a using block. Saves take the caller's object plus
 * the login user: an id of 0 means an insert stamped with the user's company, person and current
 * time, while a nonzero id first reads the stored row, filtered by id and the user's company, and
 * returns null if none is found. Exports put a company filter taken from CurrentProfile ahead of
 * the caller's filters and hand the rows to ExcelReport, which returns a byte array. Failures are
 * logged through ErrorHandler and reported as null or false instead of being thrown.
 */
using BarcodeLib;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.Utilities;
using SELMELIN.Utilities.Reporting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SELMELIN.Data
{

    public partial class CompanyManager
    {
        #region Add/Update Company Store OperatingHours
        /// <summary>
        /// Adds/Updates Company Store OperatingHours.
        /// </summary>
        /// <param name="data">The DbStoreOperatingHours data.</param>
        /// <param name="LoginUser">The login user.</param>
        /// <returns>DbStoreOperatingHours Object if success and null if fails.</returns>
        public DbStoreOperatingHours AddUpdateCompanyStoreOperatingHours(DbStoreOperatingHours data, LoginInfo LoginUser)
        {
            // Exceptions raised in the body are logged with the store id, and the method returns
            // null.
            try
            {
                // The filter pairs the row id with the login user's company, so an update only
                // finds a row that belongs to the caller's company.
                PagingExtender settings = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode() {key="table_id",mark="equals",value=data.table_id.ToString()},
                        new FilterNode() {key="company_id",mark="equals",value=LoginUser.company.ToString()}
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                if(data.table_id!=0)
                {
                    using (SQLExecute oQuery = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                    {
                        DbStoreOperatingHours active_data = oQuery.Select(settings.GetExtender<DbStoreOperatingHours>(), true);
                    
                    }
                }
                using (SQLExecute oQuery = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // A table_id of 0 marks a new row: ownership and both the create and update
                    // stamps come from the login user, and UpSert below writes it as a new record.
                    if (data.table_id == 0)
                    {
                        data.company_id = LoginUser.company;
                        data.create_date = DateTime.Now;
                        data.create_user = LoginUser.person_id;
                        data.last_update = DateTime.Now;
                        data.last_user = LoginUser.person_id;
                    }
                    else
                    {

                        // The overload called with true returns a single object rather than a
                        // list. A null here means no row with this id exists for the user's
                        // company, and the method stops without writing.
                        DbStoreOperatingHours active_data = oQuery.Select(settings.GetExtender<DbStoreOperatingHours>(), true);
                        if (active_data == null)
                            return null;

                        // company_id is copied from the stored row, so the saved record keeps its
                        // original company whatever the caller sent. The create fields are left as
                        // the caller supplied them on this path.
                        data.company_id = active_data.company_id;
                        active_data.operating_date = data.operating_date;
                        active_data.store_id = data.store_id;
                        active_data.interval_start_hour = data.interval_start_hour;
                        active_data.interval_start_minute = data.interval_start_minute;
                        active_data.interval_end_hour = data.interval_end_hour;
                        active_data.interval_end_minute = data.interval_end_minute;
                        // Only the update stamps are refreshed for an existing row.
                        data.last_update = DateTime.Now;
                        data.last_user = LoginUser.person_id;
            }
                    // UpSert receives the caller's object in both branches, and its result is what
                    // this method returns.
                    return oQuery.UpSert(data);
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:AddUpdateCompanyStoreOperatingHours", "Store id:" + data.store_id);
                return null;
            }
        }
        #endregion

        #region Export OperatingHours
        /// <summary>
        /// Builds an Excel export of operating-hour rows. The company filter and the report title
        /// both use CurrentProfile.LoginUser.
        /// </summary>
        public byte[] ExportCompanyStoreOperatingHours(LoginInfo LoginUser, List<FilterNode> filters, string language = "en", string rootUrl = "")
        {
            try
            {
                // The first filter always limits rows to the current profile's company, and the
                // caller's filters are appended after it.
                PagingExtender qe = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> { new FilterNode() {key="company_id",mark="equals",value=CurrentProfile.LoginUser.company.ToString()}}, //Filtering for User's Company
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                // A group_id filter is translated rather than passed on: the stores in that group
                // are looked up and become a store_id filter with mark "in".
                if (filters.Any((x) => x.key == "group_id"))
                {
                    FilterNode filter = filters.First((x) => x.key == "group_id");
                    // Every group_id entry is removed from the caller's own list, so the copy loop
                    // below skips them and the caller sees the list without them afterwards. Only
                    // the first entry's value is used.
                    filters.RemoveAll((x) => x.key == "group_id");
                    // Convert.ToInt32 turns the value into an integer before it enters the SQL, so
                    // a non-numeric group id throws FormatException, which the catch logs and
                    // answers with null. "distinct on(store_id)" keeps one row per store.
                    string queryString = string.Format(@"select distinct on(store_id) store_id
                    					                    from company_store_group_stores
                    					                    where store_group_id = ({0})"
                                                               , Convert.ToInt32(filter.value));

                    List<int> storeIDs = new List<int>();
                    using (SQLExecute oQuery = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                    {
                        storeIDs = oQuery.Query<int>(queryString);
                    }
                    // For example, a group holding stores 3 and 7 yields the value "3,7".
                    qe.filter.Add(new FilterNode() { key = "store_id", mark = "in", value = string.Join(",", storeIDs) });
                }

                // Each remaining caller filter is copied into a new FilterNode, so the query
                // settings share no node objects with the caller's list.
                for (int i = 0; i < filters.Count; i++)
                {
                    qe.filter.Add(new FilterNode()
                        {
                            key=filters[i].key,
                            mark = filters[i].mark,
                            value=filters[i].value
                        });
                }

                List<CompanyStoreOperatingHoursToExcel> items_to_export = new List<CompanyStoreOperatingHoursToExcel>();
                //Get it from the curent list
                using (SQLExecute oQuery = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The overload called with false returns a list of rows.
                    items_to_export = oQuery.Select(qe.GetExtender<CompanyStoreOperatingHoursToExcel>(), false);
                }
                ExcelReport<CompanyStoreOperatingHoursToExcel> rpt = new ExcelReport<CompanyStoreOperatingHoursToExcel>();
                // The title is "Company OperatingHours-" followed by the company id, for example
                // "Company OperatingHours-42" for company 42.
                return rpt.ExportExcel(items_to_export, "Company OperatingHours-" + CurrentProfile.LoginUser.company.ToString());
            }
            catch (Exception e)
            {
                // Any failure, including the group lookup, yields null and is logged without extra
                // context.
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:ExportCompanyStoreOperatingHours", "");
                return null;
            }
        }
        #endregion

        #region Get Company OperatingHours by CompanyId
        /// <summary>
        /// Get Company OperatingHours by CompanyId.
        /// </summary>
        /// <param name="companyID">The companyID.</param>
        /// <returns>List of CompanyStoreOperatingHoursToExcel Object if success and null if fails.</returns>
        public List<CompanyStoreOperatingHoursToExcel> getCompanyOperatingHoursByCompanyId(int companyID)
        {
            try
            {
                // The company id is an int formatted into the SQL text, so only a number is
                // inserted. Every column of the view is returned for that company.
                string queryString = string.Format(@"SELECT * FROM company_store_operating_hours_view coh WHERE coh.company_id = {0}", companyID);
                using (SQLExecute oQuery = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    return  oQuery.Query<CompanyStoreOperatingHoursToExcel>(queryString);
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:getCompanyOperatingHoursByCompanyId", companyID.ToString());
                return null;
            }
        }
        #endregion


        #region Add/Update Company noWorkDays
        /// <summary>
        /// Adds/Updates Company noWorkDay.
        /// </summary>
        /// <param name="data">The CompanyNoWorkDays data.</param>
        /// <param name="LoginUser">The login user.</param>
        /// <returns>CompanyNoWorkDays Object if success and null if fails.</returns>
        public CompanyNoWorkDays AddUpdateCompanyNoWorkDays(CompanyNoWorkDays data, LoginInfo LoginUser)
        {
            // Exceptions raised in the body are logged with the no-work-day id, and the method
            // returns null.
            try
            {
                // As for operating hours, the lookup pairs the id with the login user's company,
                // so only the caller's own rows can be updated.
                PagingExtender settings = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode() {key="noworkday_id",mark="equals",value=data.noworkday_id.ToString()},
                        new FilterNode() {key="company_id",mark="equals",value=LoginUser.company.ToString()}
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                using (SQLExecute oQuery = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // A noworkday_id of 0 means an insert. The stamps on this entity are
                    // create_datetime and last_updatetime.
                    if (data.noworkday_id == 0)
                    {
                        data.company_id = LoginUser.company;
                        data.create_datetime = DateTime.Now;
                        data.create_user = LoginUser.person_id;
                        data.last_updatetime = DateTime.Now;
                        data.last_user = LoginUser.person_id;
                    }
                    else
                    {

                        // A null result means no matching row exists in the user's company, and
                        // nothing is written.
                        CompanyNoWorkDays active_data = oQuery.Select(settings.GetExtender<CompanyNoWorkDays>(), true);
                        if (active_data == null)
                            return null;

                        // The stored company id replaces whatever the caller sent, keeping the row
                        // with its original company.
                        data.company_id = active_data.company_id;
                        active_data.date = data.date;
                        active_data.description = data.description;
                        data.last_updatetime = DateTime.Now;
                        data.last_user = LoginUser.person_id;

                    }
                    // The caller's object is upserted in both branches, and its result is
                    // returned.
                    return oQuery.UpSert(data);
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:AddUpdateCompanyNoWorkDays", "noWorkDay id:" + data.noworkday_id);
                return null;
            }
        }
        #endregion


        /// <summary>
        /// Saves each no-work day in turn through AddUpdateCompanyNoWorkDays, each on its own
        /// connection, so there is no shared transaction: earlier rows stay saved if a later one
        /// fails.
        /// </summary>
        public List<CompanyNoWorkDays> AddUpdateAllCompanyNoWorkDays(List<CompanyNoWorkDays> Info, LoginInfo LoginUser)
        {
            try
            {
                List<CompanyNoWorkDays> returnInfo = new List<CompanyNoWorkDays>();
                foreach (var data in Info)
                {
                    // A failed or not-found item comes back as null and is still added, so the
                    // result keeps the input's order and count. For example, three inputs where
                    // the second fails give row, null, row.
                    CompanyNoWorkDays insertnew = AddUpdateCompanyNoWorkDays(data, LoginUser);

                    returnInfo.Add(insertnew);
                }
                // An empty input list returns an empty list.
                return returnInfo;
            }
            catch (Exception e)
            {
                // Only an exception outside the per-item calls, such as a null Info list, reaches
                // this catch and turns the whole result into null.
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:AddUpdateAllCompanyNoWorkDays", LoginUser.person_id.ToString());
                return null;
            }
        }

        #region Delete CompanyNoWorkDays by noWorkDay_data
        public Boolean DeleteCompanyNoWorkDays(CompanyNoWorkDays noWorkDay_data)
        {
            try
            {
                // The lookup is by id alone, with no company filter.
                CompanyNoWorkDays Entity = getCompanynoWorkDayByID(noWorkDay_data.noworkday_id);
                // A missing row counts as already deleted and returns true. The lookup also
                // returns null when its own query fails, so that case returns true as well.
                if (Entity == null)
                    return true;
                if (Entity != null)
                {
                    using (SQLExecute qe = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                    {
                        // The row read back from the database, not the caller's object, is passed
                        // to Delete.
                        qe.Delete<CompanyNoWorkDays>(Entity);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:DeleteCompanyNoWorkDays", noWorkDay_data.noworkday_id.ToString());
                return false;
            }
        }

        #endregion

        #region get CompanyNoWorkDay by noWorkDay_id
        /// <summary>
        /// Reads a no-work day by id only and returns the first row of the result list.
        /// </summary>
        public CompanyNoWorkDays getCompanynoWorkDayByID(int noworkday_id)
        {
            try
            {
                PagingExtender settings = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
            {
                new FilterNode() {key="noworkday_id",mark="equals",value=noworkday_id.ToString()},
            },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                List<CompanyNoWorkDays> active_data = null;
                using (SQLExecute oQuery = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    active_data = oQuery.Select(settings.GetExtender<CompanyNoWorkDays>(), false);
                }
                // An empty result makes the index throw ArgumentOutOfRangeException, which the
                // catch turns into null, so callers see a missing row and a failed query the same
                // way.
                return active_data[0];
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:getCompanynoWorkDayByID", noworkday_id.ToString());
                return null;
            }
        }
        #endregion


        #region Export noWorkDays
        /// <summary>
        /// Works like the operating-hours export without the group_id translation: every caller
        /// filter is copied after the company filter from CurrentProfile.
        /// </summary>
        public byte[] ExportCompanyNoWorkDays(LoginInfo LoginUser, List<FilterNode> filters, string language = "en", string rootUrl = "")
        {
            try
            {
                PagingExtender qe = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> { new FilterNode() {key="company_id",mark="equals",value=CurrentProfile.LoginUser.company.ToString()}}, //Filtering for User's Company
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                for (int i = 0; i < filters.Count; i++)
                {
                    qe.filter.Add(new FilterNode()
                    {
                        key = filters[i].key,
                        mark = filters[i].mark,
                        value = filters[i].value
                    });
                }

                List<CompanyNoWorkDaysToExcel> items_to_export = new List<CompanyNoWorkDaysToExcel>();
                //Get it from the curent list
                using (SQLExecute oQuery = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    items_to_export = oQuery.Select(qe.GetExtender<CompanyNoWorkDaysToExcel>(), false);
                }
                ExcelReport<CompanyNoWorkDaysToExcel> rpt = new ExcelReport<CompanyNoWorkDaysToExcel>();
                // The title is "Company NoWorkDays-" followed by the current profile's company id.
                return rpt.ExportExcel(items_to_export, "Company NoWorkDays-" + CurrentProfile.LoginUser.company.ToString());
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:ExportCompanyNoWorkDays", "");
                return null;
            }
        }
        #endregion

        #region Get Company noWorkDay by CompanyId
        /// <summary>
        /// Get Company noWorkDay by CompanyId.
        /// </summary>
        /// <param name="companyID">The companyID.</param>
        /// <returns>List of CompanyNoWorkDaysToExcel Object if success and null if fails.</returns>
        public List<CompanyNoWorkDaysToExcel> getCompanyNoWorkDaysByCompanyId(int companyID)
        {
            try
            {
                // GROUP BY on date_string and description merges rows with the same date text and
                // description, so two such view rows become one returned row.
                string queryString = string.Format(@"SELECT
                                                ch.date_string ,
                                                ch.description
                                               FROM company_noworkdays_view ch
                                               WHERE ch.company_id = {0}
                                               GROUP BY ch.date_string,ch.description", companyID);
                using (SQLExecute oQuery = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    return oQuery.Query<CompanyNoWorkDaysToExcel>(queryString);
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:getCompanyNoWorkDaysByCompanyId", companyID.ToString());
                return null;
            }
        }
        #endregion


        #region Delete Company Stores Operating Hours by Entity POCO
        /// <summary>
        /// Deletes Store Operation Hours. return true if successful and false if fails
        /// </summary>
        /// <param name="data">The DbStoreOperationHours data.</param>
        /// <returns></returns>
        public Boolean delCompanyStoresOperHours(DbStoreOperationHours data)
        {
            // Deletes the given object as passed and returns the result of Delete. An exception is
            // logged with the store code, and the method returns false.
            try
            {
                using (SQLExecute qe = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    return qe.Delete<DbStoreOperationHours>(data);
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:delCompanyStoresOperHours", "Store Code: " + data.store);
                return false;
            }
        }

        /// <summary>
        /// The log entry uses the same source label as the method above, and the "Store ID" context
        /// separates the two.
        /// </summary>
        public Boolean delCompanyStoresOperatingHours(DbStoreOperatingHours data)
        {
            try
            {
                using (SQLExecute qe = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    return qe.Delete<DbStoreOperatingHours>(data);
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:delCompanyStoresOperHours", "Store ID: " + data.store_id.ToString());
                return false;
            }
        }

        public bool delCompanyStoresOperatingHoursBatch(int store_id, DateTime dateFrom, DateTime dateTo, int company_id)
        {
            try
            {
                // Removes every interval for one store and company whose operating_date falls in
                // the range. BETWEEN includes both ends, and only the date part of each DateTime
                // is written, so a range from day D at 10:30 to day D+2 removes rows on D, D+1 and
                // D+2. In .NET the "/" in the format becomes the current culture's date separator.
                string queryString = string.Format(@"DELETE FROM company_store_operating_hours WHERE store_id = {0} AND operating_date BETWEEN '{1}' AND '{2}' AND company_id = {3} ", store_id, dateFrom.ToString("yyyy/MM/dd"), dateTo.ToString("yyyy/MM/dd"), company_id);
                using (SQLExecute oQuery = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    oQuery.Query<DbStoreOperatingHours>(queryString);
                    // True means the statement ran without an exception, whatever the number of
                    // rows removed, including none.
                    return true;
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:delCompanyStoresOperHours", "Store ID: " + store_id.ToString());
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Delegates to CompanyOperatingHoursFillStoreList. Any exception is logged with the
        /// batch's storesSelect value, and the method returns null.
        /// </summary>
        public List<DbStoreOperatingHours> FillDbStoreOperatingHoursObj(DbStoreOperatingHoursBatch data)
        {
            //diy to fill insert obj
            try
            {
                return CompanyOperatingHoursFillStoreList(data);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data: CompanyManager:AddOrUpdateOperatingHours", "Store ID:" + data.storesSelect);
                return null;
            }
        }

        #region CompanyOperatingHours Helper Functions
        /// <summary>
        /// Removes every occurrence of a and then of b from id and parses what is left. For
        /// example, "st12x" with "st" and "x" gives 12. An empty a or b makes Replace throw
        /// ArgumentException, and leftover non-digits throw FormatException; neither is caught
        /// here.
        /// </summary>
        public int CompanyOperatingHoursStringCut(string id, string a, string b)
        {
            var stringArray = new[] { a, b };
            foreach (var s in stringArray)
            {
                id = id.Replace(s, string.Empty);
            }
            return Convert.ToInt32(id);
        }

        /// <summary>
        /// Returns false as soon as the new hour range overlaps any existing interval, and true for
        /// an empty list. The comparisons are strict, so ranges that only touch pass, and minutes
        /// are not compared. Against an existing 9–12 interval, 11–14 overlaps (11&lt;12 and
        /// 14&gt;9) and gives false, while 12–14 fails 12&lt;12 and gives true.
        /// </summary>
        public bool CheckForStoreValidBatchInsert(List<DbStoreOperatingHours> filteredList, int startHour, int endHour)
        {
            foreach (DbStoreOperatingHours dbOPerating in filteredList.OrderBy(x => x.interval_start_hour))
            {
                if (startHour < dbOPerating.interval_end_hour && endHour > dbOPerating.interval_start_hour)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds one new interval per date for the given store, taking hours and minutes from the
        /// datesData entry whose DayOfWeek number matches the date's weekday (.NET numbers Sunday
        /// as 0 through Saturday as 6). serverList supplies the existing intervals that the new
        /// ones must not overlap.
        /// </summary>
        public List<DbStoreOperatingHours> CompanyOperatingHoursFillList(DbStoreOperatingHoursBatch data, List<DateTime> dateList, int store, List<DbStoreOperatingHours> serverList)
        {
            bool notTaken = false;
            List<DbStoreOperatingHours> returnList = new List<DbStoreOperatingHours>();
            foreach (DateTime date in dateList)
            {
                DbStoreOperatingHours dbOPerating = new DbStoreOperatingHours();
                dbOPerating.store_id = store;
                // table_id 0 makes AddUpdateCompanyStoreOperatingHours treat each result as an
                // insert.
                dbOPerating.table_id = 0;
                
                // Only existing rows for this store whose operating_date is exactly equal, time of
                // day included, are checked for overlap.
                var blockedList = serverList.Where(dat => dat.operating_date == date && dat.store_id == store).ToList();
                
                for (int i = 0; i < data.datesData.Count; i++)
                {
                    if ((int)date.DayOfWeek == data.datesData[i].DayOfWeek)
                    {
                        notTaken = CheckForStoreValidBatchInsert(blockedList, data.datesData[i].batch_start_hour, data.datesData[i].batch_end_hour);
                        dbOPerating.operating_date = date;

                        dbOPerating.interval_start_hour = data.datesData[i].batch_start_hour;
                        dbOPerating.interval_start_minute = data.datesData[i].batch_start_minute;
                        dbOPerating.interval_end_hour = data.datesData[i].batch_end_hour;
                        dbOPerating.interval_end_minute = data.datesData[i].batch_end_minute;
                        // Only the first entry for a weekday is used, even if datesData lists that
                        // weekday again.
                        break;
                    }
                }
                // A single conflicting date makes the whole result null, and intervals already
                // built for earlier dates are discarded, so no partial batch is returned.
                if (notTaken) { returnList.Add(dbOPerating); } else { return null; }
            }
            return returnList;
        }
        #endregion
    }

}
