/*
 * Reads and writes period templates, the periods that belong to them, company settings and store
 * profiles through SQLExecute against PostgreSQL. Most lookups build a PagingExtender with one
 * equals filter on a single key, turn it into a query with GetExtender, and use the first row of
 * the result. The add/update entry points route on whether the incoming id is zero: zero means
 * insert, anything else means load the stored row, copy fields onto it and update it. Every public
 * method catches its own exceptions, logs them through ErrorHandler.ErrorLog and returns null or
 * false, so callers must check for those values instead of catching.
 */
using Binarytree.Data;
using Binarytree.Data.Configuration;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public partial class CompanyManager
    {
        /// <summary>
        /// Loads the stored template by template_id, copies the editable fields onto it and writes
        /// it back. If no row matches, list[0] throws, the catch logs it and null is returned.
        /// company_id is always taken from the logged-in user, not from period_info. The caller's
        /// own object is returned, not the updated row, so fields set only here (last_user,
        /// last_updatetime) are not on the returned value.
        /// </summary>
        public PeriodTemplate updatePeriodTemplate(PeriodTemplate period_info, LoginInfo LoginUser)
        {
            try
            {
                // One equals filter on template_id, fixed at the first page with a page size of
                // 10; the same shape is used by every lookup in this file.
                PagingExtender paging = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> { new FilterNode("", "", "", "") { key = "template_id", mark = "equals", value = period_info.template_id.ToString() } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    var list = sql.Select<PeriodTemplate>(paging.GetExtender<PeriodTemplate>(dbType.PGSql));
                    list[0].code = period_info.code;
                    list[0].company_id = LoginUser.company;
                    list[0].title = period_info.title;
                    list[0].comment = period_info.comment;
                    list[0].active = period_info.active;
                    list[0].last_user = LoginUser.person_id;
                    list[0].last_updatetime = DateTime.Now;
                    sql.Update(list[0]);
                    return period_info;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:updatePeriodTemplate", period_info.template_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Deletes a template and then its periods, each through its own connection. If the
        /// template lookup returns null, whether from no match or an error, this returns true at
        /// once and no periods are touched. The template row is removed before its periods are
        /// read.
        /// </summary>
        public bool deletePeriodTemplate(PeriodTemplate period_info)
        {
            try
            {
                var PeriodTemplate = getPeriodTemplateByID(period_info.template_id);
                if (PeriodTemplate == null)
                    return true;
                else
                {
                    if (PeriodTemplate != null)
                        using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                            sql.Delete(PeriodTemplate);
                }
                // Periods are read by the template id after the template row is gone; a null
                // result here also counts as success.
                var PeriodTemplatePeriods = getPeriodTemplatePeriodByID(period_info.template_id);
                if (PeriodTemplatePeriods == null)
                    return true;
                else
                {
                    if (PeriodTemplatePeriods != null)
                        using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                        {
                            // Each period is deleted one at a time on the same connection; an
                            // exception partway leaves the earlier deletes in place and returns
                            // false.
                            foreach (var period in PeriodTemplatePeriods)
                            {
                                sql.Delete(period);
                            }
                        }
                }



                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:deleteCompanyStore", period_info.template_id.ToString());
                return false;
            }
        }
        /// <summary>
        /// Returns the first template whose template_id matches. An empty result makes list[0]
        /// throw, so "not found" shows up as a logged error and a null return, the same as a
        /// database failure.
        /// </summary>
        public PeriodTemplate getPeriodTemplateByID(int template_id)
        {
            try
            {
                PagingExtender paging = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> { new FilterNode("", "", "", "") { key = "template_id", mark = "equals", value = template_id.ToString() } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                List<PeriodTemplate> list = null;
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The connection is disposed as soon as the rows are read; the rows are
                    // indexed afterwards.
                    list = sql.Select<PeriodTemplate>(paging.GetExtender<PeriodTemplate>(dbType.PGSql));
                }
                return list[0];
            }
            catch (Exception ex)
            {
                // if we get an error return null, so we know something went wrong
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:getPeriodTemplateByID", template_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Routes on period_id: 0 means a new period and goes to addPeriodTemplatePeriod with the
        /// given template_id; any other value, say 17, goes to updatePeriodTemplatePeriod, which
        /// ignores template_id and matches on period_id alone. Both callees catch their own errors
        /// and return null, so a null from here usually comes from them rather than from this
        /// catch.
        /// </summary>
        public PeriodTemplatePeriods AddUpdatePeriodTemplatePeriod(PeriodTemplatePeriods period_info, LoginInfo LoginUser, int template_id)
        {

            try
            {
                if (period_info.period_id == 0)
                {
                    period_info = addPeriodTemplatePeriod(period_info, LoginUser, template_id);
                }
                else
                {
                    period_info = updatePeriodTemplatePeriod(period_info, LoginUser);
                }
                return period_info;
            }
            catch (Exception ex)
            {
                // if we get an error return null, so we know something went wrong
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddUpdatePeriodTemplatePeriod", period_info.template_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Saves each period in order and collects the results in the same order. A failed item
        /// does not stop the loop: its callee returns null, so the returned list holds a null in
        /// that position. A null Info list makes the foreach throw and the whole call returns null.
        /// </summary>
        public List<PeriodTemplatePeriods> AddUpdatePeriodTemplatePeriods(List<PeriodTemplatePeriods> Info, LoginInfo LoginUser, int template_id)
        {
            try
            {
                List<PeriodTemplatePeriods> template_info = new List<PeriodTemplatePeriods>();
                foreach (var item in Info)
                {
                    PeriodTemplatePeriods periods = AddUpdatePeriodTemplatePeriod(item, LoginUser, template_id);
                    template_info.Add(periods);
                }

                return template_info;
            }
            catch (Exception ex)
            {
                // if we get an error return null, so we know something went wrong
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddUpdatePeriodTemplatePeriods", LoginUser.person_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Builds a fresh row from period_info instead of inserting the caller's object, stamping
        /// both create and last-update fields with the user and the current local time. template_id
        /// comes from the parameter, not from period_info.
        /// </summary>
        public PeriodTemplatePeriods addPeriodTemplatePeriod(PeriodTemplatePeriods period_info, LoginInfo LoginUser, int template_id)
        {
            try
            {
                PeriodTemplatePeriods PeriodTemplatePeriods = new PeriodTemplatePeriods();
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    PeriodTemplatePeriods.template_id = template_id;
                    PeriodTemplatePeriods.code = period_info.code;
                    PeriodTemplatePeriods.description = period_info.description;
                    PeriodTemplatePeriods.start_date = period_info.start_date;
                    PeriodTemplatePeriods.end_date = period_info.end_date;

                    PeriodTemplatePeriods.create_user = LoginUser.person_id;
                    PeriodTemplatePeriods.create_datetime = DateTime.Now;
                    PeriodTemplatePeriods.last_user = LoginUser.person_id;
                    PeriodTemplatePeriods.last_updatetime = DateTime.Now;
                    sql.Insert(PeriodTemplatePeriods);
                    // Copies the ids held by the inserted row back onto the caller's object, so
                    // the returned value carries whatever period_id the row holds after Insert.
                    period_info.template_id = PeriodTemplatePeriods.template_id;
                    period_info.period_id = PeriodTemplatePeriods.period_id;
                }
                return period_info;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PeriodTemplate:addPeriodTemplat", LoginUser.username);
                return null;
            }
        }
        /// <summary>
        /// Loads the stored period by period_id, overwrites code, description and the two dates,
        /// stamps last_user and last_updatetime, and writes it back. template_id and the create
        /// fields of the stored row are left as they were. A period_id with no row makes list[0]
        /// throw and null is returned.
        /// </summary>
        public PeriodTemplatePeriods updatePeriodTemplatePeriod(PeriodTemplatePeriods period_info, LoginInfo LoginUser)
        {
            try
            {
                PagingExtender paging = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> { new FilterNode("", "", "", "") { key = "period_id", mark = "equals", value = period_info.period_id.ToString() } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    var list = sql.Select<PeriodTemplatePeriods>(paging.GetExtender<PeriodTemplatePeriods>(dbType.PGSql));

                    list[0].code = period_info.code;
                    list[0].description = period_info.description;
                    list[0].start_date = period_info.start_date;
                    list[0].end_date = period_info.end_date;

                    list[0].last_user = LoginUser.person_id;
                    list[0].last_updatetime = DateTime.Now;
                    sql.Update(list[0]);
                    return period_info;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:updatePeriodTemplate", period_info.template_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Removes a single period by period_id with a hand-built DELETE statement run through
        /// NonQuery. It returns true whenever the statement runs without throwing, including when
        /// no row matched.
        /// </summary>
        public bool DeletePeriodTemplatePeriod(PeriodTemplatePeriods period)
        {
            try
            {
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The id is an int formatted straight into the SQL text, so, for example,
                    // period_id 42 gives WHERE period_id = 42.
                    string query = $"DELETE FROM score_period_template_periods WHERE period_id = {period.period_id}";
                    sql.NonQuery(query);
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:DeleteCompanyStoreGroupStores", period.period_id.ToString());
                return false;
            }
        }
        /// <summary>
        /// Returns every period row whose template_id matches, as the raw list from Select. An
        /// empty list means no periods; null means the query threw.
        /// </summary>
        public List<PeriodTemplatePeriods> getPeriodTemplatePeriodByID(int template_id)
        {
            try
            {
                PagingExtender paging = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> { new FilterNode("", "", "", "") { key = "template_id", mark = "equals", value = template_id.ToString() } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                List<PeriodTemplatePeriods> list = null;
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    list = sql.Select<PeriodTemplatePeriods>(paging.GetExtender<PeriodTemplatePeriods>(dbType.PGSql));
                }
                return list;
            }
            catch (Exception ex)
            {
                // if we get an error return null, so we know something went wrong
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:getGroupStoresByID", template_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Queries by period_id with the same filter shape as the other lookups; the result of
        /// Select is assigned to a single PeriodTemplatePeriods variable and returned as it is, and
        /// any exception yields null.
        /// </summary>
        public PeriodTemplatePeriods getPeriodTemplatePeriodforDelByID(int period_id)
        {
            try
            {
                PagingExtender paging = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> { new FilterNode("", "", "", "") { key = "period_id", mark = "equals", value = period_id.ToString() } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                PeriodTemplatePeriods info = null;
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    info = sql.Select<PeriodTemplatePeriods>(paging.GetExtender<PeriodTemplatePeriods>(dbType.PGSql));
                }
                return info;
            }
            catch (Exception ex)
            {
                // if we get an error return null, so we know something went wrong
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:getGroupStoresByID", period_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Looks up the settings row for a company and returns the first match, or null if there is
        /// none.
        /// </summary>
        public CompanySettingsInfo GetCompanySettingsInfo(int company_id)
        {
            try
            {
                PagingExtender paging = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> { new FilterNode("", "", "", "") { key = "company_id", mark = "equals", value = company_id.ToString() } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                // info is dynamic, so the Select result replaces the ExpandoObject at run time and
                // is cast back below.
                dynamic info = new System.Dynamic.ExpandoObject();
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    info = sql.Select<CompanySettingsInfo>(paging.GetExtender<CompanySettingsInfo>(dbType.PGSql));
                }
                // If the result is not a List<CompanySettingsInfo>, the as cast gives null and
                // FirstOrDefault throws, which the catch turns into a null return; an empty list
                // gives null without an error.
                return (info as List<CompanySettingsInfo>).FirstOrDefault();
            }
            catch (Exception ex)
            {
                // if we get an error return null, so we know something went wrong
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetCompanySettingsInfo", company_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Routes on store_info.store_id, not on the store_id parameter: 0 inserts a new profile
        /// keyed by the parameter, any other value updates. For example, store_info.store_id 0 with
        /// store_id 8 adds a profile for store 8, while store_info.store_id 5 updates the profile
        /// for store 5 whatever the parameter holds.
        /// </summary>
        public CompanyStoreProfile AddUpdateCompanyStoreProfile(int store_id, CompanyStoreProfile store_info, LoginInfo LoginUser)
        {
            try
            {
                if (store_info.store_id == 0)
                {
                    store_info = addCompanyStoreProfile(store_id, store_info, LoginUser);
                }
                else
                {
                    store_info = updateCompanyStoreProfile(store_id, store_info, LoginUser);
                }
                return store_info;
            }
            catch (Exception ex)
            {
                // if we get an error return null, so we know something went wrong
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddUpdateCompanyStore", store_info.store_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Updates a store profile and its matching store record on one connection, both located
        /// through the same store_id filter taken from store_info. Only store_code and description
        /// flow into the store record, along with the user name and a timestamp. An empty profile
        /// result makes StoreProfile[0] throw before anything is written.
        /// </summary>
        public CompanyStoreProfile updateCompanyStoreProfile(int store_id, CompanyStoreProfile store_info, LoginInfo LoginUser)
        {
            try
            {
                PagingExtender paging = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> { new FilterNode("", "", "", "") { key = "store_id", mark = "equals", value = store_info.store_id.ToString() } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    var StoreProfile = sql.Select<CompanyStoreProfile>(paging.GetExtender<CompanyStoreProfile>(dbType.PGSql));
                    StoreProfile[0].store_code = store_info.store_code;
                    StoreProfile[0].address = store_info.address;
                    StoreProfile[0].description = store_info.description;
                    StoreProfile[0].latitude = store_info.latitude;
                    StoreProfile[0].longitude = store_info.longitude;
                    StoreProfile[0].image = store_info.image;
                    StoreProfile[0].email = store_info.email;
                    StoreProfile[0].opening_day = store_info.opening_day;
                    // The profile is written before the store is read, so a failure while loading
                    // or updating the store leaves the profile change in place and the method
                    // returns null.
                    sql.Update(StoreProfile[0]);
                    // The same paging filter is reused to find the CompanyStore row; the overload
                    // taking true is used here to get one object rather than a list.
                    var store = sql.Select<CompanyStore>(paging.GetExtender<CompanyStoreProfile>(dbType.PGSql), true);
                    store.store_code = store_info.store_code;
                    store.description = store_info.description;
                    store.update_user = LoginUser.username;
                    // The update time is stored as two parts: the date in last_update and the time
                    // of day in last_time, both from the local clock.
                    store.last_update = System.DateTime.Now.Date;
                    store.last_time = System.DateTime.Now.TimeOfDay;
                    sql.Update(store);
                    return StoreProfile[0];
                }

            }
            catch (Exception ex)
            {
                // if we get an error return null, so we know something went wrong
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:updateProduct", store_info.store_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Inserts a new profile for the given store_id, then loads that store through
        /// getCompanyStoreByID and updates its code, description, company and audit fields to
        /// match. The insert and the store update are separate writes, so a failure after the
        /// insert leaves the new profile saved and returns null.
        /// </summary>
        public CompanyStoreProfile addCompanyStoreProfile(int store_id, CompanyStoreProfile store_info, LoginInfo LoginUser)
        {
            try
            {
                CompanyStoreProfile StoreProfile = new CompanyStoreProfile();
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    StoreProfile.store_id = store_id;
                    StoreProfile.store_code = store_info.store_code;
                    StoreProfile.description = store_info.description;
                    StoreProfile.address = store_info.address;
                    StoreProfile.latitude = store_info.latitude;
                    StoreProfile.longitude = store_info.longitude;
                    StoreProfile.image = store_info.image;
                    StoreProfile.opening_day = store_info.opening_day;
                    sql.Insert(StoreProfile);
                    // The store is read through a separate lookup rather than on this connection;
                    // a missing store gives null here and the next line throws into the catch.
                    var store = getCompanyStoreByID(store_id);
                    store.store_id = store_id;
                    // company_id is set from the logged-in user, so the store is tied to that
                    // user's company.
                    store.company_id = LoginUser.company;
                    store.store_code = store_info.store_code;
                    store.description = store_info.description;
                    store.update_user = LoginUser.username;
                    store.last_update = System.DateTime.Now.Date;
                    store.last_time = System.DateTime.Now.TimeOfDay;
                    sql.Update(store);
                    return StoreProfile;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:addStore", LoginUser.username);
                return null;
            }
        }
        /// <summary>
        /// Makes sure a profile row exists for a store: it returns "exists" if one is found,
        /// otherwise creates one from the store's code and description and returns "added".
        /// store_id arrives as text, so "12" becomes 12, while a non-numeric value makes
        /// Convert.ToInt32 throw and the method returns null.
        /// </summary>
        public string CompanyStoreProfileSearch(string store_id)
        {
            try
            {
                CompanyStoreProfile companystoreprofile = new CompanyStoreProfile();
                int new_store_id = Convert.ToInt32(store_id);
                dynamic companystoreprofilelist = new System.Dynamic.ExpandoObject();
                using (var SQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    companystoreprofilelist = SQL.Query<CompanyStoreProfile>("SELECT * FROM company_store_profile WHERE store_id = " + new_store_id);
                var result = "";
                // Count is resolved at run time on the dynamic result; no rows means no profile
                // exists yet.
                if (companystoreprofilelist.Count == 0)
                {

                    // A second manager built on the same db is used to load the store whose code
                    // and description seed the new profile.
                    CompanyManager cm = new CompanyManager(db);
                    var companystore = cm.getCompanyStoreByID(new_store_id);
                    CompanyStoreProfile new_companystoreprofile = new CompanyStoreProfile();
                    using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        new_companystoreprofile.store_id = companystore.store_id;
                        new_companystoreprofile.store_code = companystore.store_code;
                        new_companystoreprofile.description = companystore.description;
                        // Only store_id, store_code and description are filled; the other profile
                        // fields are left at their defaults.
                        sql.Insert(new_companystoreprofile);
                    }
                    result = "added";
                }
                else
                    result = "exists";
                return result;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyStoreProfileSearch:addStore", store_id);
                return null;
            }
        }
    }
}
