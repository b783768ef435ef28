/*
 * Builds paged, company-scoped listings of period template periods, tags, stores, a store profile,
 * store users and the stores of a store group. Five of the six methods follow one pattern: add a
 * required filter to the caller's PagingQuery, pick a default or caller-chosen sort, copy the
 * string paging fields into a PagingExtender, and run a PostgreSQL Select through SQLExecute.
 * CompanyStoreUsers works differently: it writes its own SQL, turns three known filter keys into
 * WHERE conditions, and pages the rows in memory. CompanyStoreGroupStores first looks up the
 * group's store ids and passes them back as an "in" filter. Every method catches exceptions, logs
 * them through ErrorHandler and returns null.
 */
using System;
using SELMELIN.POCOs;
using System.Linq;
using System.Dynamic;
using Binarytree.Data;
using System.Collections.Generic;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;
using SELMELIN.POCOs.Profile;
using SELMELIN.POCOs.Company;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
		/// <summary>
		/// Lists the periods of one period template, paged and sorted. The template id is added as
		/// an equality filter on top of any filters the caller already supplied.
		/// </summary>
		public dynamic PeriodTemplatePeriods(LoginInfo LoginUser, PagingQuery Paging, String searchterm, int template_id)
        {
            try
            {
                // The filter is added to the caller's own Paging.filter list, so the caller's
                // PagingQuery still holds it after the call returns.
                Paging.filter.Add(new FilterNode() { key = "template_id", mark = "equals", value = template_id.ToString() });

                // With no sort field from the caller, the newest start_date comes first.
                List<SortNode> sort = new List<SortNode>() { new SortNode() { key = "start_date", order = dbSortDirection.DESCENDING } };
                // A non-blank sortField replaces the default sort. Only a sortOrder of "ASC", in
                // any letter case, sorts ascending; every other value sorts descending.
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sort = new List<SortNode>() { new SortNode() { key = Paging.sortField, order = (Paging.sortOrder.ToUpper() == "ASC" ? dbSortDirection.ASCENDING : dbSortDirection.DESCENDING) } };
                }

                // The paging fields arrive as strings. A value that is not numeric makes int.Parse
                // throw, which the catch turns into a null result. A totalPages of "0" or less
                // becomes 1.
                PagingExtender Paging_extender = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = (from f in Paging.filter select new Binarytree.Data.Extenders.FilterNode(){ key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic Collection = new ExpandoObject();
                using (var db = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The extender turns the filters, sort and page settings into a PostgreSQL
                    // query for PeriodTemplatePeriods. single: false asks for a list rather than
                    // one row.
                    Collection = db.Select<PeriodTemplatePeriods>(Paging_extender.GetExtender<PeriodTemplatePeriods>(dbType.PostgreSQL), single: false);
                }
                return Collection;
            }
            catch (Exception ex)
            {
                SELMELIN.Data.ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:AllStores", "");
                // Callers must handle a null result, because every failure ends here after it is
                // logged.
                return null;
            }
        }

		/// <summary>
		/// Lists the tags of the logged-in company, sorted by title descending by default. The
		/// company id comes from CurrentProfile.LoginUser, not from the loginUser argument.
		/// </summary>
		public dynamic CompanyTags(LoginInfo loginUser, PagingQuery Paging, String searchterm)
        {
            try
            {
                // The company filter restricts rows to the current profile's company, whatever
                // filters the caller sent.
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });

                List<SortNode> sort = new List<SortNode>() { new SortNode() { key = "title", order = dbSortDirection.DESCENDING } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sort = new List<SortNode>() { new SortNode() { key = Paging.sortField, order = (Paging.sortOrder.ToUpper() == "ASC" ? dbSortDirection.ASCENDING : dbSortDirection.DESCENDING) } };
                }

                PagingExtender Paging_extender = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = (from f in Paging.filter select new Binarytree.Data.Extenders.FilterNode() { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic Collection = new ExpandoObject();
                using (var db = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // Uses the same extender pipeline as PeriodTemplatePeriods, mapped to
                    // CompanyTag rows.
                    Collection = db.Select<CompanyTag>(Paging_extender.GetExtender<CompanyTag>(dbType.PostgreSQL), single: false);
                }
                return Collection;
            }
            catch (Exception ex)
            {
                SELMELIN.Data.ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:CompanyTags", "");
                return null;
            }
        }

        /// <summary>
        /// Lists the stores of the logged-in company as SearchCompanyStore rows. The default order
        /// is store_code descending, and the company id comes from CurrentProfile.
        /// </summary>
        public dynamic CompanyStores(LoginInfo LoginUser, PagingQuery Paging, String searchterm)
        {
            try
            {
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });

                List<SortNode> sort = new List<SortNode> { new SortNode() { key = "store_code", order = dbSortDirection.DESCENDING } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sort = new List<SortNode>() { new SortNode() { key = Paging.sortField, order = (Paging.sortOrder.ToUpper() == "ASC" ? dbSortDirection.ASCENDING : dbSortDirection.DESCENDING) } };
                }

                PagingExtender Paging_extender = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = (from f in Paging.filter select new Binarytree.Data.Extenders.FilterNode() { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic Collection = new ExpandoObject();
                using (var db = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    Collection = db.Select<SearchCompanyStore>(Paging_extender.GetExtender<SearchCompanyStore>(dbType.PostgreSQL), single: false);
                }
                return Collection;
            }
            catch (Exception ex)
            {
                SELMELIN.Data.ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:CompanyStores", "");
                return null;
            }
        }

        /// <summary>
        /// Returns the profile rows for one store. The store id is passed in query as text and used
        /// as the filter value without being parsed.
        /// </summary>
        public dynamic CompanyStoreProfile(LoginInfo LoginUser, PagingQuery Paging, String query)
        {
            try
            {
                // The filter value is the raw query string. Its mark is "equal", and the extender
                // decides how to interpret that mark.
                Paging.filter.Add(new FilterNode() { key = "store_id", mark = "equal", value = query });

                //Sorting Filter
                List<SortNode> sort = new List<SortNode>();
                // No default sort is set here. Without a sortField, the sort list stays empty and
                // the extender chooses the order.
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sort = new List<SortNode>() { new SortNode() { key = Paging.sortField, order = (Paging.sortOrder.ToUpper() == "ASC" ? dbSortDirection.ASCENDING : dbSortDirection.DESCENDING) } };
                }

                PagingExtender Paging_extender = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = (from f in Paging.filter select new Binarytree.Data.Extenders.FilterNode() { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic Collection = new ExpandoObject();
                using (var db = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    Collection = db.Select<CompanyStoreProfile>(Paging_extender.GetExtender<CompanyStoreProfile>(dbType.PostgreSQL), single: false);
                }
                return Collection;
            }
            catch (Exception ex)
            {
                SELMELIN.Data.ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:CompanyStoreGroupStores", "Filters" + Paging.filter);
                return null;
            }
        }

        /// <summary>
        /// Lists the people linked to one store of the caller's company, together with their role
        /// at that store. Filtering runs in SQL. Counting and paging run in memory over the full
        /// result.
        /// </summary>
        public dynamic CompanyStoreUsers(LoginInfo LoginUser, PagingQuery Paging, String query, string language = "en")
        {
            try
            {
                // Get Store Users
                int store_id = Convert.ToInt32(query);
                // Holds one SQL condition for each recognised filter. The conditions are joined
                // with AND further down.
                var filterConditions = new List<string>();
                // store_id and LoginUser.company are integers, so they go into the text as plain
                // numbers. [FILTERS] is a placeholder that is replaced below with either nothing
                // or a WHERE clause.
                var sqlPersons = $@"SELECT p.*,csu.role_id as role_id
                                                  FROM person p
                                                  INNER JOIN company_store_users csu ON p.person_id = csu.user_id AND store_id = {store_id} AND company_id = {LoginUser.company}
                                                  [FILTERS];";

                //Filter
                if (Paging.filter.Count == 0)
                {
                    // With no filters, the placeholder is removed and every user of the store is
                    // returned.
                    sqlPersons = sqlPersons.Replace("[FILTERS]", "");
                }
                else
                {
                    for (var i = 0; i < Paging.filter.Count; i++)
                    {
                        // Single quotes in the value are doubled before it is placed inside a SQL
                        // string literal. A null value stays null.
                        var value = Paging.filter[i].value != null ? Paging.filter[i].value.Replace("'", "''") : null;
                        // A "name" filter matches either the first name or the last name anywhere
                        // in the text. Keys other than name, username and role_id add no
                        // condition.
                        if (Paging.filter[i].key.Equals("name"))
                        {
                            filterConditions.Add($"(p.first_name like '%{value}%' OR p.last_name like '%{value}%')");
                        }
                        if (Paging.filter[i].key.Equals("username"))
                        {
                            filterConditions.Add($"p.username like '%{value}%'");
                        }
                        if (Paging.filter[i].key.Equals("role_id"))
                        {
                            // The role filter parses the raw value as an integer. A non-numeric
                            // value throws, and the method then returns null through the catch.
                            filterConditions.Add($"csu.role_id={int.Parse(Paging.filter[i].value)}");
                        }
                    }
                    // For example, name "an" plus role_id "3" gives WHERE (p.first_name like
                    // '%an%' OR p.last_name like '%an%') AND csu.role_id=3.
                    sqlPersons = sqlPersons.Replace("[FILTERS]", "WHERE " + string.Join(" AND ", filterConditions));
                }

                //Paging
                List<PersonVM> storeUsersList = null;
                using (var Repo = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // All matching rows are loaded, so totalRows below is the full match count,
                    // not the page size.
                    storeUsersList = Repo.Query<PersonVM>(sqlPersons);
                }
                int totalPages = 0;
                int totalRows = 0;

                if (storeUsersList.Count > 0)
                {
                    totalRows = storeUsersList.Count;
                }
                if (totalRows > 0)
                {
                    // Pages are rounded up. For example, 23 rows with pageSize 10 gives 23/10 = 2
                    // with remainder 3, so there are 3 pages. With zero rows, totalPages stays 0.
                    totalPages = totalRows / Convert.ToInt32(Paging.pageSize);
                    var remainder = 0;
                    Math.DivRem(totalRows, Convert.ToInt32(Paging.pageSize), out remainder);
                    if (remainder > 0)
                    {
                        totalPages = totalPages + 1;
                    }
                }

                // pageIndex counts from 1. For example, pageIndex 3 with pageSize 10 skips 20 rows
                // and takes the next 10. Take returns fewer rows on the last page.
                storeUsersList = storeUsersList.Skip(Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1)).Take(Convert.ToInt32(Paging.pageSize)).ToList();


                // The anonymous result matches the shape callers read: the page count and total
                // row count before paging, and the rows of the current page.
                return new
                {
                    totalPages = totalPages,
                    totalRows = totalRows,
                    data = storeUsersList
                };


            }
            catch (Exception ex)
            {
                SELMELIN.Data.ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:CompanyStoreUsers", "Filters" + Paging.filter);
                return null;
            }
        }

        /// <summary>
        /// Lists the stores that belong to a store group. It first finds the group's store ids in
        /// SQL, then runs them through the shared extender pipeline as an "in" filter.
        /// </summary>
        public dynamic CompanyStoreGroupStores(LoginInfo LoginUser, PagingQuery Paging, String query)//Return Stores Associated With A Particular Group
        {
            try
            {
                int store_group_id = Convert.ToInt32(query);

                // The group id has already passed Convert.ToInt32 and the company id is numeric,
                // so both go into the format as numbers. The subquery limits the result to stores
                // that are in the group and owned by the caller's company.
                string storeidsquery = String.Format("SELECT * FROM company_stores WHERE store_id IN (SELECT store_id FROM company_store_group_stores WHERE store_group_id = {0}) AND company_id = {1}", store_group_id, LoginUser.company);
                dynamic csgstore_ids = new ExpandoObject();
                using (var db = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    csgstore_ids = db.Query<CompanyStore>(storeidsquery);
                }
                //All store_ids that are association with the query
                string storeIdstringlist = "";
                // Builds a comma-separated id list, for example "4,7,9," for stores 4, 7 and 9.
                foreach (var _csgstore_ids in csgstore_ids)
                {
                    storeIdstringlist = storeIdstringlist + _csgstore_ids.store_id + ",";
                }

                if (storeIdstringlist.Length > 0)
                {
                    // Removes the trailing comma, turning "4,7,9," into "4,7,9". When no stores
                    // match, the string stays empty and that empty value becomes the "in" filter.
                    storeIdstringlist = storeIdstringlist.Remove(storeIdstringlist.Length - 1);
                }

                Paging.filter.Add(new FilterNode() { key = "store_id", mark = "in", value = storeIdstringlist });                

                //Sorting Filter
                List<SortNode> sort = new List<SortNode>();
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sort = new List<SortNode>() { new SortNode() { key = Paging.sortField, order = (Paging.sortOrder.ToUpper() == "ASC" ? dbSortDirection.ASCENDING : dbSortDirection.DESCENDING) } };
                }

                PagingExtender Paging_extender = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = (from f in Paging.filter select new Binarytree.Data.Extenders.FilterNode() { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic Collection = new ExpandoObject();
                using (var db = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The second query reloads the stores through the extender, so the caller's
                    // filters, sort and paging apply on top of the store id restriction.
                    Collection = db.Select<CompanyStore>(Paging_extender.GetExtender<CompanyStore>(dbType.PostgreSQL), single: false);
                }
                return Collection;
            }
            catch (Exception ex)
            {
                SELMELIN.Data.ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:CompanyStoreGroupStores", "Filters" + Paging.filter);
                return null;
            }
        }
    }
}
