/*
 * Builds company-scoped searches over campaign tasks, campaigns, POI types, POI groups and shifts.
 * It also runs free-text lookups of people and POIs that are not yet attached to a POI group or
 * shift. The paged searches share one path: they append fixed filter nodes to the caller's
 * PagingQuery, pick a default or caller sort, turn the string paging fields into a PagingExtender,
 * and pass it to SQLExecute.Select for a Postgres query over the mapped type. The lookups instead
 * format a SQL string, run it through SQLExecute.Query and copy each row into a new object. Every
 * method logs any exception through ErrorHandler and returns null instead of a result.
 */
#region Using Directives

using Binarytree.Data;
using Binarytree.Data.Extenders;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Campaign;
using SELMELIN.POCOs.Profile;
using SELMELIN.POCOs.Shift;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

#endregion

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {

        #region Campaign Task

        /// <summary>
        /// Returns one page of CampaignTask rows for a single campaign in the current profile's
        /// company. Rows are ordered by earliest start_date unless the caller names a sort field.
        /// The result is whatever SQLExecute.Select returns, or null after any exception.
        /// </summary>
        public dynamic SearchCampaignTasks(LoginInfo LoginUser, PagingQuery Paging, string language = "en", int campaign_id = 0)
        {
            try
            {
                // Unlike the other paged searches here, this one accepts a null filter list by
                // creating an empty one, so the fixed nodes below can always be appended.
                if (Paging.filter == null) Paging.filter = new List<FilterNode>();

                // The company comes from CurrentProfile.LoginUser, not from the LoginUser
                // argument. These nodes are added to the caller's PagingQuery itself, so reusing
                // that object for a second call appends them again.
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                // campaign_id defaults to 0, in which case the filter asks for campaign_id equals
                // 0 rather than dropping the condition.
                Paging.filter.Add(new FilterNode() { key = "campaign_id", mark = "equals", value = campaign_id.ToString() });
                // Every FilterNode value is text, so the boolean is passed as the string false;
                // soft-deleted tasks are left out.
                Paging.filter.Add(new FilterNode() { key = "is_deleted", mark = "equals", value = "false" });

                List<SortNode> sorting = new List<SortNode>() { new SortNode() { key = "start_date", order = Binarytree.Data.Enums.dbSortDirection.ASCENDING } };

                // A non-blank sortField replaces the default entirely with a single sort node.
                // sortOrder is compared with DESC ignoring case. For example, sortField end_date
                // with sortOrder desc sorts end_date descending, while asc, an empty string or any
                // other text sorts ascending.
                if (Paging.sortField.ToString().Trim().Length > 0)
                    sorting = new List<SortNode>() { new SortNode() { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? Binarytree.Data.Enums.dbSortDirection.DESCENDING : Binarytree.Data.Enums.dbSortDirection.ASCENDING } };

                // The paging values arrive as strings and are parsed here; a value that
                // Int32.Parse rejects throws and lands in the catch block. A totalPages below 1 is
                // raised to 1, so "0" becomes 1 and "5" stays 5. Filter nodes are copied field for
                // field into the library's own FilterNode type, and the quick filter is left
                // empty.
                PagingExtender pe = new PagingExtender()
                {
                    totalPages = (Int32.Parse(Paging.totalPages) > 0) ? Int32.Parse(Paging.totalPages) : 1,
                    totalRows = Int32.Parse(Paging.totalRows),
                    pageIndex = Int32.Parse(Paging.pageIndex),
                    pageSize = Int32.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode()
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = sorting,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>(),
                };

                // Placeholder that the Select result replaces on success; on failure control jumps
                // to the catch block, so this ExpandoObject never reaches the caller.
                object list = new ExpandoObject();

                // GetExtender builds the query for the mapped type against Postgres; the
                // SQLExecute is disposed as soon as this single Select finishes.
                using (Binarytree.Data.SQLExecute _SQLExecute = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    list = _SQLExecute.Select<CampaignTask>(pe.GetExtender<CampaignTask>(Binarytree.Data.Enums.dbType.POSTGRE), false);

                // Returned as dynamic, so the caller works with whatever runtime type Select
                // produced.
                return list;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, under a tag naming the method. The caller
                // gets null and must tell it apart from an empty result.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchCampaignTasks", "");
                return null;
            }
        }

        #endregion

        #region Campaigns

        /// <summary>
        /// Returns one page of campaigns for the current profile's company, ordered by descending
        /// campaign_id by default.
        /// </summary>
        public dynamic SearchCampaigns(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                // Precondition: Paging.filter must hold a node keyed folder. The first such node
                // is renamed to status, so the folder value the client sends becomes a filter on
                // the status column with the same mark and value. Without such a node
                // FirstOrDefault yields null, the assignment throws, and the method returns null
                // through the catch block.
                Paging.filter.FirstOrDefault(f => f.key == "folder").key = "status";

                // Soft-deleted campaigns are excluded and the company is pinned from
                // CurrentProfile; both nodes stay on the caller's PagingQuery afterwards.
                Paging.filter.Add(new FilterNode() { key = "is_deleted", mark = "equals", value = "false" });
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });

                // Default order is descending campaign_id, which puts the highest ids first.
                List<SortNode> sorting = new List<SortNode>() { new SortNode() { key = "campaign_id", order = Binarytree.Data.Enums.dbSortDirection.DESCENDING } };

                // Same override rule as in SearchCampaignTasks: any non-blank sortField wins, and
                // the order is descending only when sortOrder reads DESC in any case.
                if (Paging.sortField.ToString().Trim().Length > 0)
                    sorting = new List<SortNode>() { new SortNode() { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? Binarytree.Data.Enums.dbSortDirection.DESCENDING : Binarytree.Data.Enums.dbSortDirection.ASCENDING } };

                // Same string-to-int translation as above; totalPages is clamped to at least 1.
                PagingExtender pe = new PagingExtender()
                {
                    totalPages = (Int32.Parse(Paging.totalPages) > 0) ? Int32.Parse(Paging.totalPages) : 1,
                    totalRows = Int32.Parse(Paging.totalRows),
                    pageIndex = Int32.Parse(Paging.pageIndex),
                    pageSize = Int32.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode()
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = sorting,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>(),
                };

                object list = new ExpandoObject();

                // The fully qualified Campaign type makes the query map onto
                // SELMELIN.POCOs.Campaign.Campaign.
                using (Binarytree.Data.SQLExecute _SQLExecute = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    list = _SQLExecute.Select<SELMELIN.POCOs.Campaign.Campaign>(pe.GetExtender<SELMELIN.POCOs.Campaign.Campaign>(Binarytree.Data.Enums.dbType.POSTGRE), false);

                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchCampaigns", "");
                return null;
            }
        }

        #endregion

        #region Poi Type

        /// <summary>
        /// Returns one page of POI types for the current profile's company, sorted by descending id
        /// unless the caller chooses a field.
        /// </summary>
        public dynamic SearchPoiType(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                // Only the company filter is appended here. Any other conditions come from the
                // caller's filter list, which must not be null.
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });

                List<SortNode> sorting = new List<SortNode>() { new SortNode() { key = "id", order = Binarytree.Data.Enums.dbSortDirection.DESCENDING } };

                if (Paging.sortField.ToString().Trim().Length > 0)
                    sorting = new List<SortNode>() { new SortNode() { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? Binarytree.Data.Enums.dbSortDirection.DESCENDING : Binarytree.Data.Enums.dbSortDirection.ASCENDING } };

                // Paging strings are parsed as in the other searches; a non-numeric pageIndex or
                // pageSize ends in the catch block.
                PagingExtender pe = new PagingExtender()
                {
                    totalPages = (Int32.Parse(Paging.totalPages) > 0) ? Int32.Parse(Paging.totalPages) : 1,
                    totalRows = Int32.Parse(Paging.totalRows),
                    pageIndex = Int32.Parse(Paging.pageIndex),
                    pageSize = Int32.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode()
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = sorting,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>(),
                };

                object list = new ExpandoObject();

                using (Binarytree.Data.SQLExecute _SQLExecute = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    list = _SQLExecute.Select<PoiType>(pe.GetExtender<PoiType>(Binarytree.Data.Enums.dbType.POSTGRE), false);

                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchPoi", "");
                return null;
            }
        }

        #endregion

        #region Poi Group

        /// <summary>
        /// Returns one page of PoiGroupUserView rows, the user memberships of one POI group, with
        /// removed memberships filtered out.
        /// </summary>
        public dynamic SearchUsersInGroupPoi(LoginInfo LoginUser, PagingQuery Paging, string language = "en", int company_group_poi = 0)
        {
            try
            {
                // This search adds no company condition; rows are narrowed only by the group id,
                // which defaults to 0.
                Paging.filter.Add(new FilterNode() { key = "company_group_poi", mark = "equals", value = company_group_poi.ToString() });
                Paging.filter.Add(new FilterNode() { key = "is_deleted", mark = "equals", value = "false" });

                // Default order is descending company_group_poi_user.
                List<SortNode> sorting = new List<SortNode>() { new SortNode() { key = "company_group_poi_user", order = Binarytree.Data.Enums.dbSortDirection.DESCENDING } };

                if (Paging.sortField.ToString().Trim().Length > 0)
                    sorting = new List<SortNode>() { new SortNode() { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? Binarytree.Data.Enums.dbSortDirection.DESCENDING : Binarytree.Data.Enums.dbSortDirection.ASCENDING } };

                PagingExtender pe = new PagingExtender()
                {
                    totalPages = (Int32.Parse(Paging.totalPages) > 0) ? Int32.Parse(Paging.totalPages) : 1,
                    totalRows = Int32.Parse(Paging.totalRows),
                    pageIndex = Int32.Parse(Paging.pageIndex),
                    pageSize = Int32.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode()
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = sorting,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>(),
                };

                object list = new ExpandoObject();

                using (Binarytree.Data.SQLExecute _SQLExecute = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    list = _SQLExecute.Select<PoiGroupUserView>(pe.GetExtender<PoiGroupUserView>(Binarytree.Data.Enums.dbType.POSTGRE), false);

                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchPoiGroupUserView", "");
                return null;
            }
        }

        /// <summary>
        /// Looks up people of the caller's company whose username, first name or last name contains
        /// param, ignoring case. They come back as new Person objects holding only the six selected
        /// columns.
        /// </summary>
        public dynamic SearchUsersDynamic(LoginInfo LoginUser, string language = "en", string param = "")
        {
            try
            {
                var list = new List<Person>();

                // The company comes from the LoginUser argument. The term is lowercased and each
                // single quote is doubled so it stays inside the quoted LIKE pattern; the columns
                // are lowercased too, so the match ignores case. For example, param O'Neil becomes
                // o''neil, and the pattern %o''neil% finds a last name of O'Neil. An empty param
                // gives %% and returns every person linked to the company.
                string sql = string.Format("SELECT DISTINCT p.person_id, username, p.first_name, p.last_name, p.phone, p.email from person p JOIN company_people ON company_id = {0} AND company_people.person_id = p.person_id WHERE (lower(username) like '%{1}%' or lower(first_name) like '%{1}%' or lower(last_name) like '%{1}%')", LoginUser.company, param.Replace("'", "''").ToLower());

                List<Person> result = null;

                using (Binarytree.Data.SQLExecute _SQLExecute = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    result = _SQLExecute.Query<Person>(sql);

                // Each row is copied into a fresh Person carrying only person_id, username, the
                // two names, phone and email; other Person members keep their defaults.
                foreach (Person item in result)
                {
                    Person listItem = new Person();

                    listItem.person_id = item.person_id;
                    listItem.username = item.username;
                    listItem.first_name = item.first_name;
                    listItem.last_name = item.last_name;
                    listItem.phone = item.phone;
                    listItem.email = item.email;

                    list.Add(listItem);
                }

                // ToList hands back a new list built from the copies. The query has no ORDER BY,
                // so the order is whatever Postgres returns.
                return list.ToList();
            }
            catch (Exception ex)
            {
                // Errors from the query or the copy loop are logged and give null, not an empty
                // list.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchUsersDynamic", "");
                return null;
            }
        }

        /// <summary>
        /// Runs the same people lookup as SearchUsersDynamic but leaves out anyone already an
        /// active member of the given POI group, so the result lists candidates to add.
        /// </summary>
        public dynamic SearchRemainingUsersInGroupPoi(LoginInfo LoginUser, string language = "en", string param = "", int company_group_poi = 0)
        {
            try
            {
                var list = new List<Person>();

                // The NOT IN subquery excludes user_ids that have a non-deleted row in
                // company_group_poi_user for this group. A membership marked is_deleted no longer
                // excludes that person, so removed members appear again as candidates. The term is
                // handled as in SearchUsersDynamic: lowercased, single quotes doubled, wrapped in
                // %.
                string sql = string.Format("SELECT DISTINCT p.person_id, username, p.first_name, p.last_name, p.phone, p.email from person p JOIN company_people ON company_id = {0} AND company_people.person_id = p.person_id WHERE (lower(username) like '%{1}%' or lower(first_name) like '%{1}%' or lower(last_name) like '%{1}%') AND p.person_id NOT IN (SELECT user_id FROM company_group_poi_user where company_group_poi = {2} AND is_deleted = false)", LoginUser.company, param.Replace("'", "''").ToLower(), company_group_poi);

                List<Person> result = null;

                using (Binarytree.Data.SQLExecute _SQLExecute = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    result = _SQLExecute.Query<Person>(sql);

                // Rows are copied field by field into new Person objects, as in
                // SearchUsersDynamic.
                foreach (Person item in result)
                {
                    Person listItem = new Person();

                    listItem.person_id = item.person_id;
                    listItem.username = item.username;
                    listItem.first_name = item.first_name;
                    listItem.last_name = item.last_name;
                    listItem.phone = item.phone;
                    listItem.email = item.email;

                    list.Add(listItem);
                }

                return list.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchRemainingUsersInGroupPoi", "");
                return null;
            }
        }

        /// <summary>
        /// Finds the company's POIs whose description contains param, ignoring case, and that are
        /// not yet active members of the given POI group.
        /// </summary>
        public dynamic SearchRemainingPoisInGroupPoi(LoginInfo LoginUser, string language = "en", string param = "", int company_group_poi = 0)
        {
            try
            {
                var list = new List<POCOs.Poi>();

                // Only description is searched, unlike the people lookups, which check three name
                // columns. The placeholder order differs from those lookups: {0} is the term, {1}
                // the company and {2} the group id. POIs with a non-deleted row in
                // company_group_poi_detail for this group are left out.
                string sql = string.Format("SELECT DISTINCT id, description, address, phone from company_poi WHERE lower(description) like '%{0}%' AND company_id = {1} AND id NOT IN (SELECT poi_id FROM company_group_poi_detail where company_group_poi_id = {2} AND is_deleted = false)", param.Replace("'", "''").ToLower(), LoginUser.company, company_group_poi);

                List<POCOs.Poi> result = null;

                using (Binarytree.Data.SQLExecute _SQLExecute = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    result = _SQLExecute.Query<POCOs.Poi>(sql);

                // Each row is copied into a new Poi holding only description, id, address and
                // phone.
                foreach (POCOs.Poi item in result)
                {
                    POCOs.Poi listItem = new POCOs.Poi();

                    listItem.description = item.description;
                    listItem.id = item.id;
                    listItem.address = item.address;
                    listItem.phone = item.phone;

                    list.Add(listItem);
                }

                return list.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchRemainingUsersInGroupPoi", "");
                return null;
            }
        }
        /// <summary>
        /// Returns every shift of the caller's company as dropdown entries, with the shift
        /// description as text and shift_id as value.
        /// </summary>
        public dynamic SearchShiftsByCompanyID(LoginInfo LoginUser, string language = "en")
        {
            try
            {
                var list = new List<Generic_DropdownList>();

                // shift_id is aliased to id so the rows bind onto Generic_ListItemCustom, whose id
                // and description are read below.
                string sql = string.Format("SELECT shift_id as id, description from company_shift WHERE company_id = {0}", LoginUser.company);

                List<Generic_ListItemCustom> result = null;

                using (Binarytree.Data.SQLExecute _SQLExecute = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    result = _SQLExecute.Query<Generic_ListItemCustom>(sql);

                // Each (id, description) row becomes a Generic_DropdownList; for example, a row
                // with id 7 and description Night becomes text Night, value 7.
                foreach (Generic_ListItemCustom item in result)
                {
                    Generic_DropdownList listItem = new Generic_DropdownList();
                    listItem.text = item.description;
                    listItem.value = item.id;
                  
                    list.Add(listItem);
                }

                return list.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchRemainingUsersInGroupPoi", "");
                return null;
            }
        }
        /// <summary>
        /// Lists people of the caller's company who match param and are not already assigned to the
        /// given shift.
        /// </summary>
        public dynamic SearchRemainingUsersInShift(LoginInfo LoginUser, string language = "en", string param = "", int shift_id = 0)
        {
            try
            {
                var list = new List<Person>();

                // person_shift rows for this shift with is_deleted false exclude a person;
                // shift_id defaults to 0. The join aliases company_people as cp, and the rest of
                // the query matches SearchRemainingUsersInGroupPoi, including the lowercasing and
                // quote doubling of param.
                string sql = string.Format("SELECT DISTINCT p.person_id, username, p.first_name, p.last_name, p.phone, p.email from person p JOIN company_people cp ON cp.company_id = {0} AND cp.person_id = p.person_id WHERE (lower(username) like '%{1}%' or lower(first_name) like '%{1}%' or lower(last_name) like '%{1}%')  AND p.person_id NOT IN (SELECT person_id FROM person_shift where shift_id = {2} AND is_deleted = false)", LoginUser.company, param.Replace("'", "''").ToLower(), shift_id);

                List<Person> result = null;

                using (Binarytree.Data.SQLExecute _SQLExecute = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    result = _SQLExecute.Query<Person>(sql);

                foreach (Person item in result)
                {
                    Person listItem = new Person();

                    listItem.person_id = item.person_id;
                    listItem.username = item.username;
                    listItem.first_name = item.first_name;
                    listItem.last_name = item.last_name;
                    listItem.phone = item.phone;
                    listItem.email = item.email;

                    list.Add(listItem);
                }

                return list.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchRemainingUsersInShift", "");
                return null;
            }
        }

        /// <summary>
        /// Returns one page of PoiGroupPoiView rows, the POIs belonging to one POI group, with
        /// removed entries filtered out.
        /// </summary>
        public dynamic SearchPoisInGroupPoi(LoginInfo LoginUser, PagingQuery Paging, string language = "en", int company_group_poi = 0)
        {
            try
            {
                // The group key here is company_group_poi_id, while the user-membership view in
                // SearchUsersInGroupPoi filters on company_group_poi. No company filter is added.
                Paging.filter.Add(new FilterNode() { key = "company_group_poi_id", mark = "equals", value = company_group_poi.ToString() });
                Paging.filter.Add(new FilterNode() { key = "is_deleted", mark = "equals", value = "false" });

                // Default order is descending company_group_poi_id, the same column the filter
                // pins, so every row ties on it unless the caller supplies a sort field.
                List<SortNode> sorting = new List<SortNode>() { new SortNode() { key = "company_group_poi_id", order = Binarytree.Data.Enums.dbSortDirection.DESCENDING } };

                if (Paging.sortField.ToString().Trim().Length > 0)
                    sorting = new List<SortNode>() { new SortNode() { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? Binarytree.Data.Enums.dbSortDirection.DESCENDING : Binarytree.Data.Enums.dbSortDirection.ASCENDING } };

                PagingExtender pe = new PagingExtender()
                {
                    totalPages = (Int32.Parse(Paging.totalPages) > 0) ? Int32.Parse(Paging.totalPages) : 1,
                    totalRows = Int32.Parse(Paging.totalRows),
                    pageIndex = Int32.Parse(Paging.pageIndex),
                    pageSize = Int32.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode()
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = sorting,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>(),
                };

                object list = new ExpandoObject();

                using (Binarytree.Data.SQLExecute _SQLExecute = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    list = _SQLExecute.Select<PoiGroupPoiView>(pe.GetExtender<PoiGroupPoiView>(Binarytree.Data.Enums.dbType.POSTGRE), false);

                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchPoiGroupUserView", "");
                return null;
            }
        }

        /// <summary>
        /// Returns one page of POI groups for the current profile's company, excluding soft-deleted
        /// groups.
        /// </summary>
        public dynamic SearchPoiGroup(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                Paging.filter.Add(new FilterNode() { key = "is_deleted", mark = "equals", value = "false" });

                // Default order is descending company_group_poi_id, which puts the highest group
                // ids first.
                List<SortNode> sorting = new List<SortNode>() { new SortNode() { key = "company_group_poi_id", order = Binarytree.Data.Enums.dbSortDirection.DESCENDING } };

                if (Paging.sortField.ToString().Trim().Length > 0)
                    sorting = new List<SortNode>() { new SortNode() { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? Binarytree.Data.Enums.dbSortDirection.DESCENDING : Binarytree.Data.Enums.dbSortDirection.ASCENDING } };

                PagingExtender pe = new PagingExtender()
                {
                    totalPages = (Int32.Parse(Paging.totalPages) > 0) ? Int32.Parse(Paging.totalPages) : 1,
                    totalRows = Int32.Parse(Paging.totalRows),
                    pageIndex = Int32.Parse(Paging.pageIndex),
                    pageSize = Int32.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode()
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = sorting,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>(),
                };

                object list = new ExpandoObject();

                using (Binarytree.Data.SQLExecute _SQLExecute = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    list = _SQLExecute.Select<PoiGroup>(pe.GetExtender<PoiGroup>(Binarytree.Data.Enums.dbType.POSTGRE), false);

                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchPoiGroup", "");
                return null;
            }
        }

        #endregion
        #region Shift

        /// <summary>
        /// Returns one page of shifts for the current profile's company, ordered by descending
        /// shift_id unless the caller sorts otherwise.
        /// </summary>
        public dynamic SearchShift(LoginInfo loginInfo, PagingQuery Paging, string lang = "en")
        {
            try
            {
                // The company comes from CurrentProfile, not from the loginInfo argument; it is
                // the only filter appended here.
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
           
                List<SortNode> sorting = new List<SortNode>() { new SortNode() { key = "shift_id", order = Binarytree.Data.Enums.dbSortDirection.DESCENDING } };

                if (Paging.sortField.ToString().Trim().Length > 0)
                    sorting = new List<SortNode>() { new SortNode() { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? Binarytree.Data.Enums.dbSortDirection.DESCENDING : Binarytree.Data.Enums.dbSortDirection.ASCENDING } };

                PagingExtender pe = new PagingExtender()
                {
                    totalPages = (Int32.Parse(Paging.totalPages) > 0) ? Int32.Parse(Paging.totalPages) : 1,
                    totalRows = Int32.Parse(Paging.totalRows),
                    pageIndex = Int32.Parse(Paging.pageIndex),
                    pageSize = Int32.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode()
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = sorting,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>(),
                };

                object list = new ExpandoObject();

                // Select maps rows onto POCOs.Shift.Shift; the SQLExecute is disposed right after
                // this call.
                using (Binarytree.Data.SQLExecute _SQLExecute = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    list = _SQLExecute.Select<POCOs.Shift.Shift>(pe.GetExtender<POCOs.Shift.Shift>(Binarytree.Data.Enums.dbType.POSTGRE), false);

                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchShift", "");
                return null;
            }
        }
        #endregion
    }
}
