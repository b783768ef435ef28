/*
 * Runs paged searches for several kinds of records, plus a user lookup, and returns null after
 * logging any exception. The first three methods build a Dapper repository over the MSSQLServices
 * connection string and turn the caller's PagingQuery into PagingParams. When filters exist, they
 * pass them through FiltersAndWhere, then wrap the rows, total count and page count in an
 * anonymous object. The next three copy the PagingQuery into a PagingExtender with one sort node
 * and run it through SQLExecute with a PostgreSQL extender built from a POCO type, while
 * SearchUsers composes raw SQL text. Several methods append filter nodes to, or rewrite filter
 * values on, the caller's PagingQuery in place.
 */
using Binarytree.Data.Enums;
using BTInfra.Data;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Profile;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Dynamic;
using System.Linq;
using System.Web;

using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs.RalreTroManagement.DapperRepoModels;
using Binarytree.Data.Extenders;

#pragma warning disable 1574,1591

namespace SELMELIN.Data
{

    public partial class SearchEngine
    {
        /// <summary>
        /// Get Search List - Search based on value 
        /// </summary>

        public object SearchFinancialBudget(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            // Any exception, from parsing the paging strings to running the queries, is logged and
            // turned into a null return, so callers must check for null.
            try
            {
                // Each call creates its own repository and context over the MSSQLServices
                // connection string with the SqlClient provider.
                var dapper = new FinancialBudgetDapperRepo(new DapperContext(ConfigurationManager.ConnectionStrings["MSSQLServices"].ToString(), "System.Data.SqlClient"), "id");
                var where = string.Empty;
                dynamic filters;
                dynamic data;
                int count;
                int totalpage = 0;

                // pageIndex and pageSize arrive as strings, and int.Parse throws on non-numeric
                // text, which ends in the catch. vessel is the fallback handed to SortFieldOr. Any
                // sortOrder other than exactly "ASC", including "asc" or an empty string, sorts
                // descending.
                var pagingParams = new PagingParams<string>
                {
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    orderByColumns = { Paging.SortFieldOr("vessel") },
                    orderByDesc = Paging.sortOrder == "ASC" ? false : true
                };
                // FiltersAndWhere takes both the expando and the where string by ref so it can
                // fill them. The same pair then feeds both the data query and the count query, so
                // both count the same matching rows.
                if (Paging.filter.Count > 0)
                {
                    filters = new ExpandoObject();
                    FiltersAndWhere(ref filters, ref where, Paging);
                    data = dapper.GetData(filters, where, pagingParams: pagingParams);
                    count = dapper.GetTotalCount(filters, where, pagingParams: pagingParams);
                }
                else
                {
                    // Without filters, null is passed for the filter object, and ToList
                    // materializes the rows here; the filtered branch keeps whatever GetData
                    // returned.
                    count = dapper.GetTotalCount(null, pagingParams);
                    data = dapper.GetData(null, pagingParams).ToList();
                }
                if (count == 0)
                {
                    totalpage = 0;
                }
                else
                {
                    // Ceiling division: 45 rows at page size 20 gives (45 + 19) / 20 = 3 pages,
                    // and 40 rows gives 59 / 20 = 2. A page size of 0 divides by zero and ends in
                    // the catch.
                    totalpage = (count + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize);
                }
                // All three Dapper searches return this shape, with totalpage, totalRow and Search
                // as the property names.
                return new { totalpage, totalRow = count, Search = data };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchFinancialBudget", "");
                return null;
            }
        }
        public object SearchEmployeeWorkingHours(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                // Same flow as SearchFinancialBudget, using record_id for the repository and
                // employee_code as the fallback sort column.
                var dapper = new EmployeeWorkingHoursDapperRepo(new DapperContext(ConfigurationManager.ConnectionStrings["MSSQLServices"].ToString(), "System.Data.SqlClient"), "record_id");
                var where = string.Empty;
                dynamic filters;
                dynamic data;
                int count;
                int totalpage = 0;

                var pagingParams = new PagingParams<string>
                {
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    orderByColumns = { Paging.SortFieldOr("employee_code") },
                    orderByDesc = Paging.sortOrder == "ASC" ? false : true
                };
                if (Paging.filter.Count > 0)
                {
                    // action_date values arrive as day/month/year text and are rewritten in place
                    // to the round-trip "o" format before the where clause is built. Any other
                    // text makes ParseExact throw, and the method returns null. Because the
                    // caller's filter nodes are changed, running this method again on the same
                    // PagingQuery tries to parse an already converted value and fails.
                    for (var i = 0; i < Paging.filter.Count; i++)
                    {
                        if (Paging.filter[i].key.Equals("action_date"))
                        {
                            Paging.filter[i].value = DateTime.ParseExact(Paging.filter[i].value.ToString(), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("o");
                        }
                    }
                    filters = new ExpandoObject();
                    FiltersAndWhere(ref filters, ref where, Paging);
                    data = dapper.GetData(filters, where, pagingParams: pagingParams);
                    count = dapper.GetTotalCount(filters, where, pagingParams: pagingParams);
                }
                else
                {
                    count = dapper.GetTotalCount(null, pagingParams);
                    data = dapper.GetData(null, pagingParams).ToList();
                }
                if (count == 0)
                {
                    totalpage = 0;
                }
                else
                {
                    totalpage = (count + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize);
                }
                return new { totalpage, totalRow = count, Search = data };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchEmployeeWorkingHours", "");
                return null;
            }
        }
        public object SearchCompanyCompetition(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                var dapper = new CompanyCompetitionDapperRepo(new DapperContext(ConfigurationManager.ConnectionStrings["MSSQLServices"].ToString(), "System.Data.SqlClient"), "record_id");
                var where = string.Empty;
                dynamic filters;
                dynamic data;
                int count;
                int totalpage = 0;

                var pagingParams = new PagingParams<string>
                {
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    orderByColumns = { Paging.SortFieldOr("rival") },
                    orderByDesc = Paging.sortOrder == "ASC" ? false : true
                };
                // The login's company and an is_deleted value of 0 are appended to the caller's
                // filter list, so results are limited to that company. The list itself is mutated,
                // so reusing the same PagingQuery adds these nodes again.
                Paging.filter.Add(new FilterNode { key = "company_id", mark = "equals", value = LoginUser.company.ToString() });
                Paging.filter.Add(new FilterNode { key = "is_deleted", mark = "equals", value = "0" });
                if (Paging.filter.Count > 0)
                {
                    for (var i = 0; i < Paging.filter.Count; i++)
                    {
                        // These four date keys are converted the same way as action_date above,
                        // while the appended company_id and is_deleted nodes pass through
                        // unchanged.
                        if (Paging.filter[i].key.Equals("action_date_from") || Paging.filter[i].key.Equals("action_date_to") || Paging.filter[i].key.Equals("scheduled_date") || Paging.filter[i].key.Equals("real_date"))
                        {
                            Paging.filter[i].value = DateTime.ParseExact(Paging.filter[i].value.ToString(), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("o");
                        }
                    }
                    filters = new ExpandoObject();
                    FiltersAndWhere(ref filters, ref where, Paging);
                    data = dapper.GetData(filters, where, pagingParams: pagingParams);
                    count = dapper.GetTotalCount(filters, where, pagingParams: pagingParams);
                }
                else
                {
                    count = dapper.GetTotalCount(null, pagingParams);
                    data = dapper.GetData(null, pagingParams).ToList();
                }
                if (count == 0)
                {
                    totalpage = 0;
                }
                else
                {
                    totalpage = (count + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize);
                }
                return new { totalpage, totalRow = count, Search = data };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchCompanyCompetition", "");
                return null;
            }
        }
        /// <summary>
        /// Pages target submissions through SQLExecute instead of Dapper; the caller's totalPages
        /// and totalRows strings are parsed and passed along.
        /// </summary>
        public object TargetSubmits(LoginInfo loginInfo, PagingQuery PagingRequest)
        {
            try
            {
                // The default order is submit_time descending, newest first; the initializer
                // overwrites the constructor's empty key and ascending order.
                var sorts = new List<Binarytree.Data.Extenders.SortNode>
                {
                    new Binarytree.Data.Extenders.SortNode("", dbSortDirection.Ascending)
                    {
                        key = "submit_time",
                        order = dbSortDirection.Descending
                    }
                };
                // A non-blank sortField replaces the default with a single node. Only a sortOrder
                // equal to DESC, in any letter case, sorts descending here, the opposite default
                // from the Dapper searches, where anything but ASC is descending. A null sortField
                // throws at this point, so the method returns null.
                if (PagingRequest.sortField.ToString().Trim().Length > 0)
                    sorts = new List<Binarytree.Data.Extenders.SortNode>()
                    {
                        new Binarytree.Data.Extenders.SortNode("", dbSortDirection.Ascending)
                        {
                            key = PagingRequest.sortField,
                            order =PagingRequest.sortOrder.ToUpper() == "DESC"
                                ? dbSortDirection.Descending
                                : dbSortDirection.Ascending
                        }
                    };
                // totalPages below 1 is raised to 1, so "0" becomes 1 and "3" stays 3. Filter
                // nodes are copied field by field into the extender's own FilterNode type, and no
                // quick filters are passed.
                var extension = new Binarytree.Data.Extenders.PagingExtender
                {
                    totalPages = (int.Parse(PagingRequest.totalPages) > 0 ? int.Parse(PagingRequest.totalPages) : 1),
                    totalRows = int.Parse(PagingRequest.totalRows),
                    pageIndex = int.Parse(PagingRequest.pageIndex),
                    pageSize = int.Parse(PagingRequest.pageSize),
                    filter = PagingRequest.filter
                        .Select(f => new Binarytree.Data.Extenders.FilterNode("", "", "", "")
                        {
                            key = f.key,
                            mark = f.mark,
                            value = f.value
                        }).ToList(),
                    sort = sorts,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };
                dynamic results = new ExpandoObject();
                // The extender is generated for PostgreSQL from the TargetSubmitAdminView mapping,
                // and the connection is disposed as soon as Select returns. The Select result
                // replaces the initial ExpandoObject.
                using (var sqlExec = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    results = sqlExec.Select<SELMELIN.POCOs.TargetSubmitAdminView>(extension.GetExtender<SELMELIN.POCOs.TargetSubmitAdminView>(dbType.PostgreSQL), false);
                return results;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:TargetSubmits", "");
                return null;
            }
        }
        public object SearchScorecardsKPIDefinition(LoginInfo loginInfo, PagingQuery Paging, string query)
        {
            try
            {
                // The company filter value is read from CurrentProfile.LoginUser and appended to
                // the caller's filter list.
                Paging.filter.Add(new FilterNode { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });

                var sorts = new List<Binarytree.Data.Extenders.SortNode>
                {
                    new Binarytree.Data.Extenders.SortNode("", dbSortDirection.Ascending)
                    {
                        // The default order is kpi_bucket_id descending; a non-blank sortField
                        // overrides it by the same rules as in TargetSubmits.
                        key = "kpi_bucket_id",
                        order = dbSortDirection.Descending
                    }
                };
                if (Paging.sortField.ToString().Trim().Length > 0)
                    sorts = new List<Binarytree.Data.Extenders.SortNode>()
                    {
                        new Binarytree.Data.Extenders.SortNode("", dbSortDirection.Ascending)
                        {
                            key = Paging.sortField,
                            order =Paging.sortOrder.ToUpper() == "DESC"
                                ? dbSortDirection.Descending
                                : dbSortDirection.Ascending
                        }
                    };
                var extension = new Binarytree.Data.Extenders.PagingExtender
                {
                    totalPages = (int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1),
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter
                        .Select(f => new Binarytree.Data.Extenders.FilterNode("", "", "", "")
                        {
                            key = f.key,
                            mark = f.mark,
                            value = f.value
                        }).ToList(),
                    sort = sorts,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };
                dynamic results = new ExpandoObject();
                // Rows map to ScorecardKPIBucket through a PostgreSQL extender, over a connection
                // that lives only for this Select.
                using (var sqlExec = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    results = sqlExec.Select<SELMELIN.POCOs.ScorecardKPIBucket>(extension.GetExtender<SELMELIN.POCOs.ScorecardKPIBucket>(dbType.PostgreSQL), false);
                return results;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchScorecardsKPIDefinition", "");
                return null;
            }
        }
        /// <summary>
        /// Finds active users of one company whose username, first or last name, employee code,
        /// role code or role description contains param, ignoring case, optionally narrowed by
        /// store code.
        /// </summary>
        public List<PersonSearchResults> SearchUsers(string param, int companyID, string storeCode = "")
        {
            try
            {
                // {0} is param with single quotes removed, so o'neil searches for oneil, and {1}
                // is companyID. The OR terms share one pair of parentheses, so the store condition
                // appended below applies to every alternative rather than only the last one.
                var sql = string.Format(@"SELECT p.person_id id,
										p.username as text,
										p.first_name,p.last_name,
										p.employee_code,
										cs.description|| ' - ' || cr.description as description
										FROM person p
											JOIN company_store_users csu ON csu.user_id=p.person_id AND csu.company_id={1}
											JOIN person_permissions pp ON p.person_id = pp.person_id AND csu.company_id = pp.company_id AND pp.active=true
											JOIN company_role cr ON cr.role_id = csu.role_id AND cr.company_id={1} AND cr.active=true
											JOIN company_stores cs ON cs.store_id = csu.store_id AND cs.active=true
										WHERE  (lower(p.username) like lower('%{0}%')
												OR lower(p.first_name) like lower('%{0}%')
												OR lower(p.last_name) like lower('%{0}%')
												OR lower(p.employee_code) like lower('%{0}%')
												OR lower(cr.code) like lower('%{0}%')
												OR lower(cr.description) like lower('%{0}%'))", param.Replace("'", ""), companyID.ToString());
                if (!string.IsNullOrEmpty(storeCode))
                {
                    // The store condition has to be appended before GROUP BY, because a WHERE term
                    // placed after GROUP BY would not be valid SQL.
                    sql = string.Format("{0} AND cs.store_code like '%{1}%'", sql, storeCode.Replace("'", ""));
                }

                // Grouping on every selected column folds identical rows from the joins into one.
                // A person with several store and role pairs still yields one row per distinct
                // description.
                sql = string.Format("{0} GROUP BY p.person_id,p.username,p.first_name,p.last_name,p.employee_code,cs.description|| ' - ' || cr.description", sql);
                var results = new List<POCOs.Profile.PersonSearchResults>();
                using (var sqlExec = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    results = sqlExec.Query<POCOs.Profile.PersonSearchResults>(sql);
                return results;
            }
            catch (Exception ex)
            {
                // The log entry includes the search text alongside the exception message.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchUsers", "Search Parameter: " + param);
                return null;
            }
        }
        /// <summary>
        /// Pages bridge exclusions for the login's company, sorted by person_bridge_exclusion_id
        /// descending unless sortField is set.
        /// </summary>
        public object SearchUsersBridgeExlusion(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                // Appends the company filter to the caller's own filter list, which affects any
                // later reuse of the same PagingQuery.
                Paging.filter.Add(new FilterNode { key = "company_id", mark = "equals", value = LoginUser.company.ToString() });

                var sorts = new List<Binarytree.Data.Extenders.SortNode>
                {
                    new Binarytree.Data.Extenders.SortNode("", dbSortDirection.Ascending)
                    {
                        key = "person_bridge_exclusion_id",
                        order = dbSortDirection.Descending
                    }
                };
                if (Paging.sortField.ToString().Trim().Length > 0)
                    sorts = new List<Binarytree.Data.Extenders.SortNode>()
                    {
                        new Binarytree.Data.Extenders.SortNode("", dbSortDirection.Ascending)
                        {
                            key = Paging.sortField,
                            order =Paging.sortOrder.ToUpper() == "DESC"
                                ? dbSortDirection.Descending
                                : dbSortDirection.Ascending
                        }
                    };
                var extension = new Binarytree.Data.Extenders.PagingExtender
                {
                    totalPages = (int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1),
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter
                        .Select(f => new Binarytree.Data.Extenders.FilterNode("", "", "", "")
                        {
                            key = f.key,
                            mark = f.mark,
                            value = f.value
                        }).ToList(),
                    sort = sorts,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };
                dynamic results = new ExpandoObject();
                // Rows map to PersonBridgeExclusion; paging, filter copying and sort handling
                // match TargetSubmits.
                using (var sqlExec = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    results = sqlExec.Select<POCOs.Profile.PersonBridgeExclusion>(extension.GetExtender<POCOs.Profile.PersonBridgeExclusion>(dbType.PostgreSQL), false);
                return results;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchBridgeExclusion", "");
                return null;
            }
        }
    }
}
