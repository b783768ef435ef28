/*
 * Reads, adds, updates, copies and deletes a company's store areas and store groups in a
 * PostgreSQL database, and builds flat rows for export. Every method opens its own SQLExecute from
 * ConnectionHelpers.GetConnectionInfo inside a using block, so steps such as deleting a row and
 * then its links run on separate connections. Lookups by key are built as a PagingExtender with
 * one equals filter, which GetExtender turns into a query for Select; the reports and the group
 * copy use hand-written SQL through Query. Each method catches its own exceptions, logs them
 * through ErrorHandler.ErrorLog with a location tag, and returns null or false to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web;
using Binarytree.Data;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs;

namespace SELMELIN.Data
{
    public partial class CompanyManager
    {

        /// <summary>
        /// Removes a store group and then each link row tying stores to it. The group is first
        /// looked up through getCompanyStoreGroupByID, which gives null when no row matches or the
        /// lookup throws. In that case the method reports true without deleting anything, link rows
        /// included. Any exception after that is logged and returns false, and whatever was already
        /// deleted stays deleted.
        /// </summary>
        public bool deleteCompanyStoreGroup(CompanyStoreGroup group_info)
        {
            try
            {
                CompanyStoreGroup group = getCompanyStoreGroupByID(group_info.store_group_id);
                if (group == null) { return true; } // don't try and remove it if it's not found .

                if (group != null)
                {
                    // The group row is deleted on its own connection before its link rows are
                    // read.
                    using (SQLExecute ex = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                    {
                        ex.Delete<CompanyStoreGroup>(group);
                    }
                }

                // Link rows are found by the same group id. A null list, from a failed lookup,
                // ends with true; an empty list skips the loop and also ends with true.
                List<CompanyStoreGroupStores> storeGroup = getGroupStoresByID(group_info.store_group_id);
                if (storeGroup == null) { return true; }

                if (storeGroup != null)
                {
                    using (SQLExecute ex = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                    {
                        // Each link row is deleted by its own call, all over the one connection
                        // opened above.
                        foreach (CompanyStoreGroupStores x in storeGroup)
                        {
                            ex.Delete<CompanyStoreGroupStores>(x);
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:deleteCompanyStore", group_info.store_group_id.ToString());
                return false;
            }
        }

        /// <summary>
        /// Creates a new group for companyID from group_info and gives it the same store links as
        /// the source group. group_info is changed in place and becomes the new group: its id is
        /// cleared, company and audit fields are set, and "Copy of " is put before the description,
        /// so a group described "North" is copied as "Copy of North". Returns the new group, or
        /// null after logging any failure.
        /// </summary>
        public CompanyStoreGroup CopyGroup(CompanyStoreGroup group_info, int companyID, int personID)
        {
            try
            {
                // The source group's store ids must be read here, before store_group_id is cleared
                // below, because afterwards group_info no longer carries the source id.
                List<int> existingStores = GetExistingGroupStores(group_info.store_group_id, companyID);

                using (SQLExecute ex = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The id is set to 0 before Insert. The link rows below are given whatever
                    // value store_group_id holds once Insert returns.
                    group_info.store_group_id = 0;
                    group_info.company_id = companyID;
                    group_info.description = "Copy of " + group_info.description;
                    group_info.create_user = personID;
                    group_info.create_datetime = System.DateTime.Now;
                    group_info.last_user = personID;
                    group_info.last_updatetime = System.DateTime.Now;
                    ex.Insert(group_info);
                }

                // One link object is reused for every store: only store_id changes on each pass,
                // and the group id and audit fields set here are the same on every insert. If
                // existingStores is null because its lookup failed, the foreach throws and the
                // catch returns null after the new group row has already been inserted.
                CompanyStoreGroupStores s = new CompanyStoreGroupStores();
                s.store_group_id = group_info.store_group_id;
                s.create_user = personID;
                s.create_datetime = System.DateTime.Now;
                s.last_user = personID;
                s.last_updatetime = System.DateTime.Now;

                using (SQLExecute ex = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    foreach (var x in existingStores)
                    {
                        s.store_id = x;
                        ex.Insert(s);
                    }
                }

                return group_info;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:CopyGroup", "");
                return null;
            }
        }

        /// <summary>
        /// Returns the ids of stores linked to the given group, keeping only ids that are also
        /// found in company_stores. The order is whatever the database returns. Returns null after
        /// logging if the query throws.
        /// </summary>
        public List<int> GetExistingGroupStores(int store_group_id, int companyID)
        {
            try
            {
                List<int> distinctStores = new List<int>();
                // The group id is written into the SQL text by String.Format. The subquery gathers
                // the group's linked store ids and the outer query keeps those present in
                // company_stores. For example, if group 7 links stores 3 and 9 and only 3 is in
                // company_stores, the result is [3].
                string SQL = String.Format(@"SELECT store_id FROM company_stores WHERE store_id IN (SELECT store_id FROM company_store_group_stores WHERE store_group_id = {0})",
                    store_group_id, companyID);
                using (SQLExecute e = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    distinctStores = e.Query<int>(SQL);
                }

                return distinctStores;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:GetExistingGroupStores", "");
                return null;
            }
        }

        /// <summary>
        /// Picks insert or update by the area id: 0 goes to addCompanyStoreArea and any other value
        /// goes to updateCompanyStoreArea. Both return the passed-in area, with its new id filled
        /// in on add, or null when they fail. That result is passed straight back.
        /// </summary>
        public CompanyStoreArea AddUpdateCompanyStoreArea(CompanyStoreArea area_info, LoginInfo LoginUser)
        {
            try
            {
                if (area_info.store_area_id == 0) { area_info = addCompanyStoreArea(area_info, LoginUser); }
                else { area_info = updateCompanyStoreArea(area_info, LoginUser); }
                return area_info;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:CompanyStoreArea", area_info.store_area_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Runs AddUpdateCompanyStoreArea on each area in input order and collects the results.
        /// That method catches its own errors and returns null. So a failed non-null item becomes a
        /// null entry and the loop goes on, which keeps each result at the same position as its
        /// input. A null Info list throws in the foreach, and that is logged here before returning
        /// null.
        /// </summary>
        public List<CompanyStoreArea> AddUpdateCompanyStoreAreas(List<CompanyStoreArea> Info, LoginInfo LoginUser)
        {
            try
            {
                List<CompanyStoreArea> companyStoreAreas = new List<CompanyStoreArea>();

                foreach (CompanyStoreArea x in Info)
                {
                    CompanyStoreArea c = AddUpdateCompanyStoreArea(x, LoginUser);
                    companyStoreAreas.Add(c);
                }

                return companyStoreAreas;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:AddUpdateCompanyStoreGroups", LoginUser.person_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Inserts a new area row built from scratch, copying only area_code, description and
        /// comment from area_info. The company comes from the logged-in user, not from area_info,
        /// and both the create and last-update audit fields get that user and the current time.
        /// Returns area_info rather than the new row.
        /// </summary>
        public CompanyStoreArea addCompanyStoreArea(CompanyStoreArea area_info, LoginInfo LoginUser)
        {
            try
            {
                CompanyStoreArea area = new CompanyStoreArea();

                using (SQLExecute ex = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    area.company_id = LoginUser.company;
                    area.area_code = area_info.area_code;
                    area.description = area_info.description;
                    area.comment = area_info.comment;
                    area.create_user = LoginUser.person_id;
                    area.create_datetime = DateTime.Now;
                    area.last_user = LoginUser.person_id;
                    area.last_updatetime = DateTime.Now;

                    ex.Insert(area);

                    // The new row's store_area_id is copied onto area_info once Insert has run, so
                    // the caller sees the id on the object it passed in.
                    area_info.store_area_id = area.store_area_id;

                }

                return area_info;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:addCompanyStoreArea", LoginUser.username);
                return null;
            }
        }

        /// <summary>
        /// Loads the stored area by id and overwrites its code, description, comment and company
        /// (taken from the login). It stamps last_user and last_updatetime and writes the row back;
        /// the creation fields keep their stored values. Returns area_info as passed in, not the
        /// reloaded row.
        /// </summary>
        public CompanyStoreArea updateCompanyStoreArea(CompanyStoreArea area_info, LoginInfo LoginUser)
        {
            try
            {

                // A single equals filter on store_area_id with no sort or quick filter;
                // GetExtender turns this into the select for CompanyStoreArea. The other lookups
                // below use the same shape with a different key.
                PagingExtender pagingExtender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode("" ,"" ,"" ,"") {
                            key = "store_area_id",mark = "equals",value = area_info.store_area_id.ToString()}
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (SQLExecute ex = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {

                    // The first row of the result is taken as the area to change. When no row has
                    // that id, indexing the empty list throws, and the catch logs it and returns
                    // null.
                    List<CompanyStoreArea> area = ex.Select<CompanyStoreArea>(pagingExtender.GetExtender<CompanyStoreArea>(dbType.PostgreSQL), false);
                    area[0].area_code = area_info.area_code;
                    area[0].company_id = LoginUser.company;
                    area[0].description = area_info.description;
                    area[0].comment = area_info.comment;
                    area[0].last_user = LoginUser.person_id;
                    area[0].last_updatetime = System.DateTime.Now;

                    ex.Update(area[0]);

                    return area_info;
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:updateCompanyStoreArea", area_info.store_area_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Mirrors deleteCompanyStoreGroup for areas. A missing area returns true with nothing
        /// deleted. Otherwise the area row goes first, then each link row from getAreaStoresByID
        /// over one connection. A failure is logged and returns false, and earlier deletions stay
        /// in place.
        /// </summary>
        public bool deleteCompanyStoreArea(CompanyStoreArea area_info)
        {
            try
            {
                CompanyStoreArea area = getCompanyStoreAreaByID(area_info.store_area_id);
                if (area == null) { return true; } // don't try and remove it if it's not found .

                if (area != null)
                {
                    using (SQLExecute ex = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                    {
                        ex.Delete<CompanyStoreArea>(area);
                    }
                }

                // The link rows are read after the area row is gone, keyed by the id on area_info.
                // A null result ends with true, just as a missing area does.
                List<CompanyStoreAreaStores> storeArea = getAreaStoresByID(area_info.store_area_id);
                if (storeArea == null) { return true; }

                if (storeArea != null)
                {
                    using (SQLExecute ex = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                    {
                        foreach (CompanyStoreAreaStores x in storeArea)
                        {
                            ex.Delete<CompanyStoreAreaStores>(x);
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:deleteCompanyStoreArea", area_info.store_area_id.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns the areas whose company_id equals companyID, using the same single-filter
        /// lookup. The list starts as null and is set only by Select. Returns null after logging if
        /// the select throws.
        /// </summary>
        public List<CompanyStoreArea> getCompanyStoreAreaByCompanyID(int companyID)
        {
            try
            {
                List<CompanyStoreArea> area = null;
                PagingExtender pagingExtender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode("" ,"" ,"" ,"") {
                            key = "company_id",mark = "equals",value = companyID.ToString()}
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (SQLExecute ex = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    area = ex.Select<CompanyStoreArea>(pagingExtender.GetExtender<CompanyStoreArea>(dbType.PostgreSQL), false);

                }

                return area;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:getCompanyStoreAreaByCompanyID", companyID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns one row per area-store pair for the company: all area columns plus the store id,
        /// code and description. The store description is renamed store_description so it does not
        /// clash with the area's description. Inner joins drop areas with no linked store and links
        /// whose store row is missing. For example, an area with three linked stores gives three
        /// rows.
        /// </summary>
        public List<CompanyStoreAreaStoresDTO> getCompanyStoreAreasDTO(int companyID)
        {
            try
            {
                string SQL = String.Format(@"SELECT
                                                csa.*,
                                                sas.store_id,
                                                cs.store_code,
                                                cs.description AS store_description
                                               FROM company_store_area csa
                                               JOIN company_store_area_stores sas ON sas.store_area_id = csa.store_area_id
                                               JOIN company_stores cs ON cs.store_id = sas.store_id
                                               WHERE csa.company_id = {0};", companyID);

                using (SQLExecute ex = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    return ex.Query<CompanyStoreAreaStoresDTO>(SQL);
                }

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:getCompanyStoreAreas", companyID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns one export row per area of the company, with the linked store codes joined by
        /// commas. Left joins keep areas that have no stores; for those, string_agg sees only nulls
        /// and stores is null. A store of another company fails the join condition and is left out
        /// of the list, while the area row stays.
        /// </summary>
        public List<CompanyStoreAreaStoresExcel> getCompanyStoreAreasExcel(int companyID)
        {
            try
            {
                // Rows are grouped by code, description and comment, so two areas with the same
                // three values merge. For example, areas A and B both holding N1/North/empty
                // comment, linked to S1 and S2 respectively, give one row with stores "S1,S2", in
                // an order the query does not fix.
                string SQL = String.Format(@"SELECT
                                                csa.area_code AS code,
                                                csa.description,
                                                csa.comment,
                                                string_agg(cs.store_code,',') AS stores
                                               FROM company_store_area csa
                                               LEFT JOIN company_store_area_stores sas ON sas.store_area_id = csa.store_area_id
                                               LEFT JOIN company_stores cs ON cs.store_id = sas.store_id AND cs.company_id = {0}
                                               WHERE csa.company_id = {0}
                                               GROUP BY csa.area_code,csa.description,csa.comment"
                                               , companyID);

                using (SQLExecute ex = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    return ex.Query<CompanyStoreAreaStoresExcel>(SQL);
                }

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:getCompanyStoreAreas", companyID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the link rows of one area. Null means the lookup threw and was logged;
        /// deleteCompanyStoreArea stops when it gets null.
        /// </summary>
        public List<CompanyStoreAreaStores> getAreaStoresByID(int store_area_id)
        {
            try
            {
                PagingExtender pagingExtender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode("" ,"" ,"" ,"") {
                            key = "store_area_id",mark = "equals",value = store_area_id.ToString()}
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                List<CompanyStoreAreaStores> storeArea = null;

                using (SQLExecute ex = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    storeArea = ex.Select<CompanyStoreAreaStores>(pagingExtender.GetExtender<CompanyStoreAreaStores>(dbType.PostgreSQL), false);
                }

                return storeArea;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:getAreaStoresByID", store_area_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the first area matching the id. An empty result makes area[0] throw, so a
        /// missing id comes back as null after being logged. deleteCompanyStoreArea treats that
        /// null as a row that is already gone.
        /// </summary>
        public CompanyStoreArea getCompanyStoreAreaByID(int store_area_id)
        {
            try
            {
                PagingExtender pagingExtender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode("" ,"" ,"" ,"") {
                            key = "store_area_id",mark = "equals",value = store_area_id.ToString()}
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                List<CompanyStoreArea> area = null;

                using (SQLExecute ex = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    area = ex.Select<CompanyStoreArea>(pagingExtender.GetExtender<CompanyStoreArea>(dbType.PostgreSQL), false);
                }

                return area[0];
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:getCompanyStoreAreaByID", store_area_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the link rows of one group. deleteCompanyStoreGroup removes each of them after
        /// the group row, and stops at null.
        /// </summary>
        public List<CompanyStoreGroupStores> getGroupStoresByID(int store_group_id)
        {
            try
            {
                PagingExtender pagingExtender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode("" ,"" ,"" ,"") {
                            key = "store_group_id",mark = "equals",value = store_group_id.ToString()}
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                List<CompanyStoreGroupStores> storeGroup = null;

                using (SQLExecute ex = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    storeGroup = ex.Select<CompanyStoreGroupStores>(pagingExtender.GetExtender<CompanyStoreGroupStores>(dbType.PostgreSQL), false);
                }

                return storeGroup;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:getGroupStoresByID", store_group_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns every group link row that names this store, one for each group the store belongs
        /// to. Returns null after logging on failure.
        /// </summary>
        public List<CompanyStoreGroupStores> getGroupStoresByStoreID(int store_id)
        {
            try
            {
                PagingExtender pagingExtender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode("" ,"" ,"" ,"") {
                            key = "store_id",mark = "equals",value = store_id.ToString()}
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                List<CompanyStoreGroupStores> storeGroup = null;

                using (SQLExecute ex = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    storeGroup = ex.Select<CompanyStoreGroupStores>(pagingExtender.GetExtender<CompanyStoreGroupStores>(dbType.PostgreSQL), false);
                }

                return storeGroup;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:getGroupStoresByStoreID", store_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the groups whose company_id equals company_id. ToList hands back a new list
        /// built from the Select result. A null result throws there and is returned as null after
        /// logging.
        /// </summary>
        public List<CompanyStoreGroup> getCompanyStoreGroupsByCompany(int company_id)
        {
            try
            {
                PagingExtender pagingExtender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode("" ,"" ,"" ,"") {
                            key = "company_id",mark = "equals",value = company_id.ToString()}
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                List<CompanyStoreGroup> storeGroups = null;

                using (SQLExecute ex = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    storeGroups = ex.Select<CompanyStoreGroup>(pagingExtender.GetExtender<CompanyStoreGroup>(dbType.PostgreSQL), false);
                }

                return storeGroups.ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:getCompanyStoreGroupsByCompany", company_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// The group counterpart of getCompanyStoreAreasExcel. It uses the same left joins, the
        /// company filter on both group and store, comma-joined store codes and grouping by code,
        /// description and comment. group_code is exported as code, so areas and groups share one
        /// row shape.
        /// </summary>
        public List<CompanyStoreGroupStoresExcel> getCompanyStoreGroupsExcel(int companyID)
        {
            try
            {
                string SQL = String.Format(@"SELECT
                                                csa.group_code AS code,
                                                csa.description,
                                                csa.comment,
                                                string_agg(cs.store_code,',') AS stores
                                               FROM company_store_group csa
                                               LEFT JOIN company_store_group_stores sas ON sas.store_group_id = csa.store_group_id
                                               LEFT JOIN company_stores cs ON cs.store_id = sas.store_id AND cs.company_id = {0}
                                               WHERE csa.company_id = {0}
                                               GROUP BY csa.group_code,csa.description,csa.comment"
                                               , companyID);

                using (SQLExecute ex = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    return ex.Query<CompanyStoreGroupStoresExcel>(SQL);
                }

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:getCompanyStoreGroupsExcel", companyID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the first group matching the id. An empty result makes group[0] throw, so a
        /// missing id comes back as null after being logged. deleteCompanyStoreGroup relies on that
        /// null to skip deleting.
        /// </summary>
        public CompanyStoreGroup getCompanyStoreGroupByID(int store_group_id)
        {
            try
            {
                PagingExtender pagingExtender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode("" ,"" ,"" ,"") {
                            key = "store_group_id",mark = "equals",value = store_group_id.ToString()}
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                List<CompanyStoreGroup> group = null;

                using (SQLExecute ex = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    group = ex.Select<CompanyStoreGroup>(pagingExtender.GetExtender<CompanyStoreGroup>(dbType.PostgreSQL), false);
                }

                return group[0];
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:getGroupByID", store_group_id.ToString());
                return null;
            }
        }
    }
}
