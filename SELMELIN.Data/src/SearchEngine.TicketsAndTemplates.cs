/*
 * Runs paged, company-scoped searches over ticket statuses, ticket categories, master list items
 * and several scorecard template tables, and fetches active ticket parameter settings. The ticket
 * searches append company filters to the caller's PagingQuery, turn those filters into a
 * where-clause through FiltersAndWhere, run a repository's GetData and GetTotalCount with the same
 * paging, and work out the page count themselves. The scorecard searches instead copy the filters
 * and sort into a PagingExtender, which SQLExecute.Select runs for the requested row type. Every
 * search adds to Paging.filter, so the caller's PagingQuery holds the extra filters after the
 * call. The master list lookup builds its SQL text directly and returns null on any error.
 */
using Binarytree.Data;
using Binarytree.Data.Configuration;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using SELMELIN.Data;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using SELMELIN.POCOs.ScorecardsNew;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Dynamic;
using System.Linq;
namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        #region Tickets

        /// <summary>
        /// Returns an object with totalPages, totalRows and items holding the current page of
        /// custom statuses for the company, ordered by the requested field or custom_status_id by
        /// default.
        /// </summary>
        public dynamic SearchCustomStatuses(PagingQuery Paging, int companyID)
        {
            string query = string.Empty;

            dynamic customStatusItems = null;
            dynamic filters = new ExpandoObject();
            // Appends the company scope to the caller's filter list, so that list keeps this
            // filter after the call.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));

            int totalRows;

            // The last argument names custom_status_id as the repository's key column, which is
            // also the default sort column below.
            var TicketStatusRepository = new SELMELIN.Data.Repositories.Classes.TicketStatusRepository(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", "custom_status_id");
            // orderByDesc is true when sortOrder is null, empty or exactly "DESC"; "desc" in lower
            // case or "ASC" sorts ascending. int.Parse throws if pageIndex or pageSize is not a
            // number.
            var pagingParams = new BTInfra.Data.PagingParams<string>()
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { Paging.SortFieldOr("custom_status_id") },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) || Paging.sortOrder.Equals("DESC")
            };

            if (Paging.filter.Count > 0)
            {
                // Fills both filters and query from Paging, and GetData and GetTotalCount below
                // both take that pair, so the row count matches the rows returned.
                FiltersAndWhere(ref filters, ref query, Paging);

                customStatusItems = TicketStatusRepository.GetData(filters, query, pagingParams: pagingParams);
                totalRows = TicketStatusRepository.GetTotalCount(filters, query, pagingParams: pagingParams);
            }
            else
            {
                totalRows = TicketStatusRepository.GetTotalCount(wherePredicate: null, pagingParams: pagingParams);
                customStatusItems = TicketStatusRepository.GetData(wherePredicate: null, pagingParams: pagingParams).ToList();
            }

            // Ceiling division of rows by page size: 45 rows with a page size of 20 gives (45 + 20
            // - 1) / 20 = 3 pages, and 0 rows gives 0 pages. A page size of 0 throws
            // DivideByZeroException.
            int totalSize = ((totalRows + int.Parse(Paging.pageSize)) - 1) / int.Parse(Paging.pageSize);

            return new
            {
                totalPages = totalSize,
                totalRows,
                items = customStatusItems
            };
        }

        /// <summary>
        /// Works like SearchCustomStatuses, but over ticket categories keyed and sorted by default
        /// on category_id, and only for rows whose is_deleted is false.
        /// </summary>
        public dynamic SearchTicketCategories(PagingQuery Paging, int companyID)
        {
            string query = string.Empty;

            dynamic categories = null;
            dynamic filters = new ExpandoObject();
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            // Leaves out soft-deleted categories; this is passed as the text "false" and
            // FiltersAndWhere turns it into the filter.
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            int totalRows;

            var TicketCategoryRepository = new SELMELIN.Data.Repositories.Classes.TicketCategoryRepository(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", "category_id");
            var pagingParams = new BTInfra.Data.PagingParams<string>()
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { Paging.SortFieldOr("category_id") },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) || Paging.sortOrder.Equals("DESC")
            };

            if (Paging.filter.Count > 0)
            {
                FiltersAndWhere(ref filters, ref query, Paging);

                categories = TicketCategoryRepository.GetData(filters, query, pagingParams: pagingParams);
                totalRows = TicketCategoryRepository.GetTotalCount(filters, query, pagingParams: pagingParams);
            }
            else
            {
                totalRows = TicketCategoryRepository.GetTotalCount(wherePredicate: null, pagingParams: pagingParams);
                categories = TicketCategoryRepository.GetData(wherePredicate: null, pagingParams: pagingParams).ToList();
            }

            int totalSize = ((totalRows + int.Parse(Paging.pageSize)) - 1) / int.Parse(Paging.pageSize);

            return new
            {
                totalPages = totalSize,
                totalRows,
                items = categories
            };
        }

        /// <summary>
        /// Returns id and display-text pairs for the items of one master list in one company,
        /// optionally narrowed by a search text. Returns null rather than an empty list when
        /// anything fails.
        /// </summary>
        public List<Generic_ListItem> SearchTicketMasterListItemsByParam(string param, int master_list_header_id, int company_id)
        {
            try
            {
                List<Generic_ListItem> listItems = new List<Generic_ListItem>();

                string param_query = string.Empty;
                // With a null param no extra condition is added and every item of the list is
                // returned. An empty string still adds the condition, but '%%' matches every
                // non-null value.
                if (param != null)
                    param_query = string.Format("AND (LOWER(description) like '%{0}%' OR LOWER(code) like '%{0}%' OR LOWER(title) like '%{0}%')", param.Replace("'", "''").ToLower());

                // "(x = '') IS NOT FALSE" is true when x is empty or NULL. So the text is the code
                // when code is set and equals the title; the title when code is blank; the code
                // when title is blank; otherwise "code - title", as in code "A1" and title "Alpha"
                // giving "A1 - Alpha".
                string sql = string.Format(@"SELECT
                                                id,
                                                CASE WHEN NOT ((code = '') IS NOT FALSE) AND code = title THEN code WHEN (code = '') IS NOT FALSE THEN title WHEN (title = '') IS NOT FALSE THEN code ELSE code || ' - ' || title END as description
                                              FROM master_list_item
                                              WHERE master_list_id = {0} AND company_id = {1} {2};", master_list_header_id, company_id, param_query);

                using (var qe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    listItems = qe.Query<Generic_ListItem>(sql);
                }

                return listItems;

            }
            catch (Exception e)
            {
                // Logs the search text with the error so the failing call can be traced, then
                // returns null, which callers must check for.
                ErrorHandler.ErrorLog(e.Message, "Data:SearchEngine:SearchTicketMasterListItemsByParam", "Search Parameters: " + param);
                return null;
            }
        }

        #endregion Tickets

        /// <summary>
        /// Gets the active ticket parameter settings for a person in a company through
        /// TicketParamsRepository, passing a fixed true as its last argument.
        /// </summary>
        public List<TicketParamSettings> GetActiveTicketParamSettings(int personID, int companyID, bool privateAccess)
        {
            TicketParamsRepository TicketParametersRepository = new TicketParamsRepository(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", "ticket_id");
            return TicketParametersRepository.GetActiveTicketParamSettings(personID, companyID, privateAccess, true);
        }

        #region Scorecard New Data Reports

        /// <summary>
        /// Returns the company's category management rows that are not deleted, as one page chosen
        /// by the paging fields, a client sort and optional filters. The company comes from
        /// CurrentProfile.LoginUser, not from loginInfo.
        /// </summary>
        public dynamic SearchCategoriesManagement(LoginInfo loginInfo, PagingQuery Paging, string query)
        {
            try
            {
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                Paging.filter.Add(new FilterNode() { key = "is_deleted", mark = "equals", value = "false" });
                // Sorts by title ascending unless the client names a sort field.
                List<SortNode> sort = new List<SortNode>() { new SortNode() { key = "title", order = dbSortDirection.ASC } };

                if (!string.IsNullOrWhiteSpace(Paging.sortField))
                {
                    // Any sortOrder other than "desc" in any case sorts ascending. A null
                    // sortOrder with a sort field set throws here, and the catch below then
                    // returns null.
                    sort = new List<SortNode>() { new SortNode() { key = Paging.sortField, order = (Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC) } };
                }

                // A type filter with value "0" is dropped, so the search covers every type. Only
                // the first type filter's value is checked, but RemoveAll then removes every type
                // filter.
                if (Paging.filter.Any(x => x.key == "type"))
                {
                    if (Paging.filter.Where(x => x.key == "type").FirstOrDefault().value == "0")
                    {
                        Paging.filter.RemoveAll(x => x.key == "type");
                    }
                }

                // totalPages is raised to 1 when the client sends 0 or less. int.Parse throws on a
                // missing or non-numeric paging field, which the catch turns into a null result.
                PagingExtender p = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode() { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic result_json = new ExpandoObject();
                using (var qe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // GetExtender builds the query for CategoryManagement in the Npgsql dialect,
                    // and Select runs it while the connection is open. Whatever Select returns
                    // replaces the empty ExpandoObject.
                    result_json = qe.Select<CategoryManagement>(p.GetExtender<CategoryManagement>(dbType.NPGSQL));
                }

                return result_json;
                
            }
            catch (Exception e)
            {
                // Logs without search details and returns null, so a failed search looks like "no
                // result" to the caller.
                ErrorHandler.ErrorLog(e.Message, "Data:SearchEngine:SearchCategoriesManagement", "");
                return null;
            }
        }
        /// <summary>
        /// Same flow as SearchCategoriesManagement, but it pages PeriodsQuartalsTemplates rows that
        /// belong to the logged-in user's company and are not deleted.
        /// </summary>
        public dynamic SearchPeriodsQuartalsTemplates(LoginInfo loginInfo, PagingQuery Paging, string query)
        {
            try
            {
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                Paging.filter.Add(new FilterNode() { key = "is_deleted", mark = "equals", value = "false" });
                List<SortNode> sort = new List<SortNode>() { new SortNode() { key = "title", order = dbSortDirection.ASC } };

                if (!string.IsNullOrWhiteSpace(Paging.sortField))
                {
                    sort = new List<SortNode>() { new SortNode() { key = Paging.sortField, order = (Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC) } };
                }

                if (Paging.filter.Any(x => x.key == "type"))
                {
                    // As in the category search, a first type filter of "0" clears all type
                    // filters.
                    if (Paging.filter.Where(x => x.key == "type").FirstOrDefault().value == "0")
                    {
                        Paging.filter.RemoveAll(x => x.key == "type");
                    }
                }

                PagingExtender p = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode() { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic result_json = new ExpandoObject();
                using (var qe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The row type given to GetExtender and Select picks the table and columns of
                    // the query.
                    result_json = qe.Select<PeriodsQuartalsTemplates>(p.GetExtender<PeriodsQuartalsTemplates>(dbType.NPGSQL));
                }

                return result_json;
                
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SearchEngine:SearchPeriodsQuartalsTemplates", "");
                return null;
            }
        }

        /// <summary>
        /// Same flow as SearchCategoriesManagement, but it pages PeriodItemTemplates rows for the
        /// current company, leaving out deleted ones, with title ascending as the default order.
        /// </summary>
        public dynamic SearchPeriodItemTemplates(LoginInfo loginInfo, PagingQuery Paging, string query)
        {
            try
            {
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                Paging.filter.Add(new FilterNode() { key = "is_deleted", mark = "equals", value = "false" });
                List<SortNode> sort = new List<SortNode>() { new SortNode() { key = "title", order = dbSortDirection.ASC } };

                if (!string.IsNullOrWhiteSpace(Paging.sortField))
                {
                    // The sort field is passed to the extender exactly as the client sent it.
                    sort = new List<SortNode>() { new SortNode() { key = Paging.sortField, order = (Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC) } };
                }

                if (Paging.filter.Any(x => x.key == "type"))
                {
                    if (Paging.filter.Where(x => x.key == "type").FirstOrDefault().value == "0")
                    {
                        Paging.filter.RemoveAll(x => x.key == "type");
                    }
                }

                PagingExtender p = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode() { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic result_json = new ExpandoObject();
                using (var qe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Runs the built query for PeriodItemTemplates.
                    result_json = qe.Select<PeriodItemTemplates>(p.GetExtender<PeriodItemTemplates>(dbType.NPGSQL));
                }

                return result_json;
                
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SearchEngine:SearchPeriodItemTemplates", "");
                return null;
            }
        }
        /// <summary>
        /// Same flow as SearchCategoriesManagement, but it pages KpiScaleTemplates rows for the
        /// current company, leaving out deleted ones.
        /// </summary>
        public dynamic SearchKpiScaleTemplates(LoginInfo loginInfo, PagingQuery Paging, string query)
        {
            try
            {
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                Paging.filter.Add(new FilterNode() { key = "is_deleted", mark = "equals", value = "false" });
                List<SortNode> sort = new List<SortNode>() { new SortNode() { key = "title", order = dbSortDirection.ASC } };

                if (!string.IsNullOrWhiteSpace(Paging.sortField))
                {
                    sort = new List<SortNode>() { new SortNode() { key = Paging.sortField, order = (Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC) } };
                }

                if (Paging.filter.Any(x => x.key == "type"))
                {
                    // FirstOrDefault cannot be null here because Any has just confirmed that a
                    // type filter exists.
                    if (Paging.filter.Where(x => x.key == "type").FirstOrDefault().value == "0")
                    {
                        Paging.filter.RemoveAll(x => x.key == "type");
                    }
                }

                PagingExtender p = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode() { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic result_json = new ExpandoObject();
                using (var qe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Runs the built query for KpiScaleTemplates; any exception from it is caught
                    // below.
                    result_json = qe.Select<KpiScaleTemplates>(p.GetExtender<KpiScaleTemplates>(dbType.NPGSQL));
                }

                return result_json;
            }
            catch (Exception e)
            {
                // Returns null after logging, as every scorecard search does on failure.
                ErrorHandler.ErrorLog(e.Message, "Data:SearchEngine:SearchKpiScaleTemplates", "");
                return null;
            }
        }

        #endregion Scorecard New Data Reports
    }
}
