/*
 * Builds paged, filtered and sorted queries over master lists, master list items, POIs, company
 * POI answer headers and campaign task POIs, and runs two free-text lookups that return
 * id/code/description rows. The paged methods share one pipeline: append fixed filters to the
 * caller's PagingQuery, choose a default or requested sort, copy the paging numbers and filters
 * into a PagingExtender, and run SQLExecute.Select for the target type inside a using block. The
 * free-text lookups instead format a SQL string and run SQLExecute.Query. Every search catches all
 * exceptions, logs them through ErrorHandler with a location tag, and returns null. Two helpers
 * upsert ExpandoObject properties and strip a leading AND/OR from a condition string.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text;

using Binarytree.Data;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Campaign;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        /// <summary>
        /// Returns the current company's master lists one page at a time; the company id is read
        /// from CurrentProfile.LoginUser, and query does not enter the filter.
        /// </summary>
        public object SearchMasterLists(LoginInfo loginInfo, PagingQuery Paging, string query)
        {
            try
            {
                // The node is appended to the caller's own Paging.filter list, so it stays there
                // after the call, and passing the same PagingQuery again adds a second company_id
                // node.
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value =  CurrentProfile.LoginUser.company.ToString()});
                // Default sort is title ascending; the constructor arguments are overwritten by
                // the initializer's key and order.
                List<SortNode> sorter = new List<SortNode>() { new SortNode("", dbSortDirection.Ascending) { key = "title", order = dbSortDirection.Ascending } };
                // A non-blank sortField replaces the default; a sortOrder of "desc" in any letter
                // case gives descending, anything else ascending. A null sortField or sortOrder
                // throws here and ends in the catch below.
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sorter = new List<SortNode>() { new SortNode("", dbSortDirection.Ascending) { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.Descending : dbSortDirection.Ascending } };
                }

                // Paging values arrive as strings and are parsed here; a non-numeric one throws
                // FormatException and the method returns null. A totalPages of 0 or less becomes
                // 1, so "0" gives 1 and "4" stays 4. Each filter node is copied by key, mark and
                // value into the library's FilterNode type, whose empty-string constructor
                // arguments the initializer replaces.
                PagingExtender q_extender = new PagingExtender()
                {
                    totalPages = (int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1),
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode(string.Empty, string.Empty, string.Empty, string.Empty)
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = sorter,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic queryResult = new ExpandoObject();

                // The connection lives only for the Select; the using block disposes SQLExecute
                // even when Select throws.
                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    queryResult = execute.Select<MasterList>(q_extender.GetExtender<MasterList>(), false);
                }

                return queryResult;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; callers get null and must check for it.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchMasterLists", "");
                return null;
            }
        }

        /// <summary>
        /// Same pipeline as SearchMasterLists, for the current company's POIs whose deleted flag is
        /// false, sorted by type_name unless sortField is given.
        /// </summary>
        public object SearchPois(LoginInfo loginInfo, PagingQuery Paging, string query)
        {
            try
            {
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                Paging.filter.Add(new FilterNode() { key = "deleted", mark = "equals", value = "false" });
                List<SortNode> sorter = new List<SortNode>() { new SortNode("", dbSortDirection.Ascending) { key = "type_name", order = dbSortDirection.Ascending } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sorter = new List<SortNode>() { new SortNode("", dbSortDirection.Ascending) { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.Descending : dbSortDirection.Ascending } };
                }

                // A type filter whose first value is "0" means no type restriction, so every type
                // node is removed. If the first type node holds, say, "3", all type nodes stay,
                // even a later "0".
                if (Paging.filter.Any(x => x.key == "type"))
                {
                    if (Paging.filter.Where(x => x.key == "type").FirstOrDefault().value == "0")
                    {
                        Paging.filter.RemoveAll(x => x.key == "type");
                    }
                }

                PagingExtender q_extender = new PagingExtender()
                {
                    totalPages = (int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1),
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode(string.Empty, string.Empty, string.Empty, string.Empty)
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = sorter,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic queryResult = new ExpandoObject();

                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    queryResult = execute.Select<POCOs.Poi>(q_extender.GetExtender<POCOs.Poi>(), false);
                }

                return queryResult;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchPois", "");
                return null;
            }
        }

        /// <summary>
        /// Returns answer headers for one company POI that are not marked deleted; no company_id
        /// filter is added, and the default company_poi_id of 0 filters on id 0.
        /// </summary>
        public object SearchCompanyPoiAnwerHeader(LoginInfo LoginUser, PagingQuery Paging, string language = "en", int company_poi_id = 0)
        {
            try
            {
                Paging.filter.Add(new FilterNode() { key = "company_poi_id", mark = "equals", value = company_poi_id.ToString() });
                Paging.filter.Add(new FilterNode() { key = "is_deleted", mark = "equals", value = "false" });
                List<SortNode> sorter = new List<SortNode>() { new SortNode("", dbSortDirection.Ascending) { key = "company_poi_id", order = dbSortDirection.Ascending } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    // Here the order test is on "ASC": any sortOrder other than asc in some letter
                    // case, including an empty one, sorts descending.
                    sorter = new List<SortNode>() { new SortNode("", dbSortDirection.Ascending) { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "ASC" ? dbSortDirection.Ascending : dbSortDirection.Descending } };
                }

                // Same "0" type rule as in SearchPois.
                if (Paging.filter.Any(x => x.key == "type"))
                {
                    if (Paging.filter.Where(x => x.key == "type").FirstOrDefault().value == "0")
                    {
                        Paging.filter.RemoveAll(x => x.key == "type");
                    }
                }

                PagingExtender q_extender = new PagingExtender()
                {
                    totalPages = (int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1),
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode(string.Empty, string.Empty, string.Empty, string.Empty)
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = sorter,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic queryResult = new ExpandoObject();

                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    queryResult = execute.Select<CompanyPoiAnswerHeader>(q_extender.GetExtender<CompanyPoiAnswerHeader>(), false);
                }

                return queryResult;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchCompanyPoiAnwerHeader", "");
                return null;
            }
        }

        /// <summary>
        /// Returns non-deleted items of one master list for the current company, sorted by
        /// description by default; with the default master_list_id of 0 the filter asks for list id
        /// 0.
        /// </summary>
        public object SearchMasterListItems(LoginInfo loginInfo, PagingQuery Paging, string query, int master_list_id = 0)
        {
            try
            {
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                Paging.filter.Add(new FilterNode() { key = "master_list_id", mark = "equals", value = master_list_id.ToString() });
                Paging.filter.Add(new FilterNode() { key = "is_deleted", mark = "equals", value = "false" });
                List<SortNode> sorter = new List<SortNode>() { new SortNode("", dbSortDirection.Ascending) { key = "description", order = dbSortDirection.Ascending } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sorter = new List<SortNode>() { new SortNode("", dbSortDirection.Ascending) { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.Descending : dbSortDirection.Ascending } };
                }

                PagingExtender q_extender = new PagingExtender()
                {
                    totalPages = (int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1),
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode(string.Empty, string.Empty, string.Empty, string.Empty)
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = sorter,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic queryResult = new ExpandoObject();

                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    queryResult = execute.Select<MasterListItem>(q_extender.GetExtender<MasterListItem>(), false);
                }

                return queryResult;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchMasterListItems", "");
                return null;
            }
        }

        /// <summary>
        /// Free-text lookup over one list's non-deleted items, matching the term anywhere in code
        /// or title, case-insensitively through lower() on both sides; title comes back under the
        /// description column so rows map to Generic_ListItem.
        /// </summary>
        public List<Generic_ListItem> SearchMasterListItems(string param, int listID, int companyID)
        {
            try
            {
                // Format slots: {0} is the trimmed term used in both LIKE patterns, {1} the list
                // id, {2} the company id. Single quotes are removed from the term before it goes
                // between quotes, so " ab'c " becomes abc, giving LIKE lower('%abc%'). A null
                // param throws here and the method returns null.
                string whr = string.Format("SELECT id,code,title as description FROM master_list_item WHERE is_deleted=false AND company_id={2} AND master_list_id={1} AND (lower(code) LIKE lower('%{0}%') OR lower(title) LIKE lower('%{0}%'));", param.Trim().Replace("'",""), listID, companyID);
                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The return sits inside the using block, so the connection is disposed after
                    // Query finishes.
                    return execute.Query<Generic_ListItem>(whr);
                }
            }
            catch (Exception ex)
            {
                // Unlike the paged searches, this log line carries the inputs, so a failed lookup
                // can be traced to its term, list and company.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchMasterListItems", "Param: " + param + " |ListID: " + listID + " |Company: " + companyID);
                return null;
            }
        }

        // company_id keeps the search to the caller's own company
        public List<Generic_ListItem> SearchPoi(string param, int companyID)   
        {
            // Matches the term against afm or description, case-insensitively; afm comes back as
            // code so rows fit Generic_ListItem.
            try
            {
                // Same trimming and quote removal as the list-item lookup; {0} fills both LIKE
                // patterns and {1} the company id.
                string whr = string.Format("SELECT company_id, id, afm as code, description FROM company_poi WHERE (lower(afm) LIKE lower('%{0}%') OR lower(description) LIKE lower('%{0}%')) and company_id = {1};", param.Trim().Replace("'", ""), companyID);
                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return execute.Query<Generic_ListItem>(whr);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchPoiType", "Param: " + param + " |Company: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// Sets a property on an ExpandoObject by name, adding it or overwriting it, through the
        /// IDictionary&lt;string, object&gt; view that ExpandoObject implements; a null expando
        /// throws NullReferenceException, which is not caught here.
        /// </summary>
        public void AddProperty(ExpandoObject expando, string propertyName, object propertyValue)
        {
            
            var expandoDict = expando as IDictionary<String, object>;
            // Add alone would throw ArgumentException for a name that already exists, hence the
            // check before choosing between indexer and Add.
            if (expandoDict.ContainsKey(propertyName))
                expandoDict[propertyName] = propertyValue;
            else
                expandoDict.Add(propertyName, propertyValue);
        }

        /// <summary>
        /// Strips a leading AND or OR connector from a condition string: "AND a=1 AND b=2" becomes
        /// "a=1 AND b=2", and " OR c=3" is trimmed first and becomes "c=3". The OR check runs after
        /// the AND one, so "AND OR x" loses both and returns "x". Matching is case-sensitive, so a
        /// lowercase "and " is left, and text without a connector comes back unchanged.
        /// </summary>
        public string TrimWhereClause(StringBuilder whereSb)
        {
            string result = whereSb.ToString();
            if (result.TrimStart().StartsWith("AND "))
            {
                result = result.Substring(4);
            }
            if (result.TrimStart().StartsWith("OR "))
            {
                result = result.TrimStart().Substring(3);
            }
            return result;
        }

        /// <summary>
        /// Returns the POIs assigned to one campaign task, filtered and sorted by task_id unless
        /// sortField is given; no company filter is added, and the default task_id of 0 filters on
        /// id 0.
        /// </summary>
        public object SearchCampaignTaskPois(LoginInfo LoginUser, PagingQuery Paging, string language = "en", int task_id = 0)
        {
            try
            {
                Paging.filter.Add(new FilterNode() { key = "task_id", mark = "equals", value = task_id.ToString() });
                List<SortNode> sorter = new List<SortNode>() { new SortNode("", dbSortDirection.Ascending) { key = "task_id", order = dbSortDirection.Ascending } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sorter = new List<SortNode>() { new SortNode("", dbSortDirection.Ascending) { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.Descending : dbSortDirection.Ascending } };
                }

                PagingExtender q_extender = new PagingExtender()
                {
                    totalPages = (int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1),
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode(string.Empty, string.Empty, string.Empty, string.Empty)
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = sorter,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic queryResult = new ExpandoObject();

                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    queryResult = execute.Select<CampaignTaskPoi>(q_extender.GetExtender<CampaignTaskPoi>(), false);
                }

                return queryResult;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchCampaignTasks", "");
                return null;
            }
        }
    }
}
