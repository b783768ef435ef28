/*
 * Runs paged searches over several lookup and price tables for the signed-in company and returns
 * each page as a dynamic value, or null after logging if anything throws. Six of the searches
 * share one recipe. Each appends a company_id equality filter taken from CurrentProfile, uses
 * either a default sort or the caller's single sort field, and parses the string paging values
 * into a PagingExtender. It then calls SQLExecute.Select for its entity type inside a using scope.
 * SearchRalreTroRulePeriods uses fixed paging instead of caller input. SearchSalesBudget goes
 * through a Dapper repository, reshapes Date filters, and computes its own page count.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Dynamic;
using System.Linq;
using System.Web;
using Binarytree.Data.Extenders;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using Binarytree.Data.Enums;
using Binarytree.Data;
using BTInfra.Data.Dapper;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        #region Ports
        /// <summary>
        /// Returns Port rows that match the caller's filters plus the current company, newest
        /// port_id first unless a sort field is supplied. Any exception is logged and turned into
        /// null, including one from a paging value that cannot be parsed.
        /// </summary>
        public dynamic SearchPorts(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                // The company id is read from CurrentProfile.LoginUser. The node is appended to
                // the caller's own filter list, so it is still there after the call, and a reused
                // PagingQuery gains another copy on each call.
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                List<SortNode> sort = new List<SortNode>
                {
                    new SortNode{ key = "port_id", order = dbSortDirection.DESC }
                };
                // Only one sort column is ever used, and a non-blank sortField replaces the
                // default entirely. sortOrder is upper-cased, so "desc" or "DESC" sorts descending
                // and any other value, including empty, sorts ascending. A null sortField throws
                // here and ends in the catch.
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sort = new List<SortNode>
                    {
                        new SortNode{ key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC  }
                    };
                }
                // Paging values arrive as strings and are parsed here. A totalPages of 0 or less
                // becomes 1, so "0" gives 1 and "4" stays 4, while the other three values pass
                // through as parsed. Filters are copied field by field into the Extenders
                // FilterNode type that PagingExtender holds.
                PagingExtender extPending = new PagingExtender
                {
                    totalPages = ((Int32.Parse(Paging.totalPages) > 0 ? Int32.Parse(Paging.totalPages) : 1)),
                    totalRows = (Int32.Parse(Paging.totalRows)),
                    pageIndex = (Int32.Parse(Paging.pageIndex)),
                    pageSize = (Int32.Parse(Paging.pageSize)),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };
                dynamic _ports = new ExpandoObject();
                // A new SQLExecute is opened for each call and disposed by the using block once
                // Select has returned.
                using (var scope = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    _ports = scope.Select<Port>(extPending.GetExtender<Port>(), false);
                }
                return _ports;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, under a fixed location label. Callers get
                // null and must treat it as the failure signal.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchPorts", "");
                return null;
            }
        }
        #endregion Ports
        #region FuelTypes
        /// <summary>
        /// Same recipe as SearchPorts, applied to FuelType rows, with fuel_id ascending as the
        /// default order.
        /// </summary>
        public dynamic SearchFuelTypes(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                List<SortNode> sort = new List<SortNode>
                {
                    new SortNode{ key = "fuel_id", order = dbSortDirection.ASC }
                };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sort = new List<SortNode>
                    {
                        new SortNode{ key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC  }
                    };
                }
                PagingExtender extPending = new PagingExtender
                {
                    totalPages = ((Int32.Parse(Paging.totalPages) > 0 ? Int32.Parse(Paging.totalPages) : 1)),
                    totalRows = (Int32.Parse(Paging.totalRows)),
                    pageIndex = (Int32.Parse(Paging.pageIndex)),
                    pageSize = (Int32.Parse(Paging.pageSize)),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };
                dynamic _fuels = new ExpandoObject();
                using (var scope = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    _fuels = scope.Select<FuelType>(extPending.GetExtender<FuelType>(), false);
                }
                return _fuels;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchFuelTypes", "");
                return null;
            }
        }
        #endregion FuelTypes
        #region Oilers
        /// <summary>
        /// Same recipe as SearchPorts, applied to Oiler rows, with the highest oiler_id first by
        /// default.
        /// </summary>
        public dynamic SearchOilers(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                List<SortNode> sort = new List<SortNode>
                {
                    new SortNode{ key = "oiler_id", order = dbSortDirection.DESC }
                };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sort = new List<SortNode>
                    {
                        new SortNode{ key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC  }
                    };
                }
                PagingExtender extOilers = new PagingExtender
                {
                    totalPages = ((Int32.Parse(Paging.totalPages) > 0 ? Int32.Parse(Paging.totalPages) : 1)),
                    totalRows = (Int32.Parse(Paging.totalRows)),
                    pageIndex = (Int32.Parse(Paging.pageIndex)),
                    pageSize = (Int32.Parse(Paging.pageSize)),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };
                dynamic _oilers = new ExpandoObject();
                using (var scope = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    _oilers = scope.Select<Oiler>(extOilers.GetExtender<Oiler>(), false);
                }
                return _oilers;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchFuelTypes", "");
                return null;
            }
        }
        #endregion Oilers
        #region RalreTroParams
        /// <summary>
        /// Same recipe as SearchPorts, run against the RalreTroParamView type, with param_code
        /// ascending as the default order.
        /// </summary>
        public dynamic SearchRalreTroParams(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                List<SortNode> sort = new List<SortNode>
                {
                    new SortNode{ key = "param_code", order = dbSortDirection.ASC }
                };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sort = new List<SortNode>
                    {
                        new SortNode{ key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC  }
                    };
                }
                PagingExtender extOilParams = new PagingExtender
                {
                    totalPages = ((Int32.Parse(Paging.totalPages) > 0 ? Int32.Parse(Paging.totalPages) : 1)),
                    totalRows = (Int32.Parse(Paging.totalRows)),
                    pageIndex = (Int32.Parse(Paging.pageIndex)),
                    pageSize = (Int32.Parse(Paging.pageSize)),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };
                dynamic _oilParams = new ExpandoObject();
                using (var scope = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    _oilParams = scope.Select<RalreTroParamView>(extOilParams.GetExtender<RalreTroParamView>(), false);
                }
                return _oilParams;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchRalreTroParams", "");
                return null;
            }
        }
        #endregion RalreTroParams
        #region RalreTroDailyPlatts
        /// <summary>
        /// Same recipe as SearchPorts, applied to RalreTroDailyPlatts rows, with the latest
        /// platt_date first by default.
        /// </summary>
        public dynamic SearchRalreTroDailyPlatts(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                Paging.filter.Add(new FilterNode() { key = "company_id",mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                List<SortNode> sort = new List<SortNode>
                {
                    new SortNode{ key = "platt_date", order = dbSortDirection.DESC }
                };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sort = new List<SortNode>
                    {
                        new SortNode{ key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC  }
                    };
                }
                PagingExtender extDailyPlatts = new PagingExtender
                {
                    totalPages = ((Int32.Parse(Paging.totalPages) > 0 ? Int32.Parse(Paging.totalPages) : 1)),
                    totalRows = (Int32.Parse(Paging.totalRows)),
                    pageIndex = (Int32.Parse(Paging.pageIndex)),
                    pageSize = (Int32.Parse(Paging.pageSize)),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };
                dynamic _dailyPlatts = new ExpandoObject();
                using (var scope = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    _dailyPlatts = scope.Select<RalreTroDailyPlatts>(extDailyPlatts.GetExtender<RalreTroDailyPlatts>(), false);
                }
                return _dailyPlatts;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchRalreTroDailyPlatts", "");
                return null;
            }
        }

        /// <summary>
        /// Takes no paging, filters or sort from the caller. The company filter is built directly
        /// into the extender, so no caller-owned list is changed.
        /// </summary>
        public dynamic SearchRalreTroRulePeriods(LoginInfo LoginUser, string language = "en")
        {
            try
            {
                List<SortNode> sort = new List<SortNode>
                {
                    new SortNode{ key = "valid_until", order = dbSortDirection.DESC }
                };
                // Fixed settings request page index 0 with page size 5, ordered by valid_until
                // descending. totalPages and totalRows are set to 1 rather than taken from input.
                PagingExtender extRulePeriods = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 5,
                    filter = new List<Binarytree.Data.Extenders.FilterNode>() { new Binarytree.Data.Extenders.FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() } },
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };
                // The result is held as a typed List<RalreTroRulePeriod> but still returned as
                // dynamic, like the other searches.
                List<RalreTroRulePeriod> _rulePeriods;
                using (var scope = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    _rulePeriods = scope.Select<RalreTroRulePeriod>(extRulePeriods.GetExtender<RalreTroRulePeriod>(), false);
                }
                return _rulePeriods;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchRalreTroDailyPlatts", "");
                return null;
            }
        }

        /// <summary>
        /// Same recipe as SearchPorts, run against RalreTroArchiveView, with the latest
        /// reference_date first by default.
        /// </summary>
        public dynamic SearchPlattsArchive(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                List<SortNode> sort = new List<SortNode>
                {
                    new SortNode{ key = "reference_date", order = dbSortDirection.DESC }
                };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sort = new List<SortNode>
                    {
                        new SortNode{ key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC  }
                    };
                }
                PagingExtender extPlattsArchive = new PagingExtender
                {
                    totalPages = ((Int32.Parse(Paging.totalPages) > 0 ? Int32.Parse(Paging.totalPages) : 1)),
                    totalRows = (Int32.Parse(Paging.totalRows)),
                    pageIndex = (Int32.Parse(Paging.pageIndex)),
                    pageSize = (Int32.Parse(Paging.pageSize)),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };
                dynamic _plattsArchive = new ExpandoObject();
                using (var scope = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    _plattsArchive = scope.Select<RalreTroArchiveView>(extPlattsArchive.GetExtender<RalreTroArchiveView>(), false);
                }
                return _plattsArchive;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchRalreTroDailyPlatts", "");
                return null;
            }
        }
        #endregion RalreTroDailyPlatts
        #region HSMonthlyCalcView

        /// <summary>
        /// Pages sales budget rows through a Dapper repository instead of SQLExecute. It returns an
        /// anonymous object with TotalPages, TotalRows and Results, or null after logging on any
        /// exception. Unlike the other searches, it adds no company_id filter and works out the
        /// page count itself.
        /// </summary>
        public dynamic SearchSalesBudget(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {                             
                // The connection string comes from the MSSQLServices entry in configuration. If
                // that entry is missing, the indexer yields null, ToString throws, and the method
                // returns null.
                var dapperContext = new DapperContext(ConfigurationManager.ConnectionStrings["MSSQLServices"].ToString(), "System.Data.SqlClient");
                var SalesBudgetRepository = new SalesBudgetDapperRepo(dapperContext, "id");
                string wherefilter = string.Empty;
                dynamic mylist;
                dynamic sqlParam = new ExpandoObject();
                int totalRows;
                int totalPages = 0;
                var pp = new BTInfra.Data.PagingParams<string>();

                // pageIndex and pageSize are parsed from strings, so non-numeric input throws and
                // ends in the catch. The sort column comes from SortFieldOr, given "PL_Group".
                pp.pageIndex = Int32.Parse(Paging.pageIndex);
                pp.pageSize = Int32.Parse(Paging.pageSize);
                pp.orderByColumns.Add(Paging.SortFieldOr("PL_Group"));
                // Only the exact string "ASC" sorts ascending. Any other value, including
                // lowercase "asc" or an empty string, sets orderByDesc to true.
                pp.orderByDesc = (Paging.sortOrder == "ASC" ? 0 : 1) > 0;

                // Date filter values are rewritten in place, before FiltersAndWhere reads them. A
                // month abbreviation plus a four-digit year becomes the first day of that month in
                // MM/dd/yyyy form. A value in any other shape throws FormatException and the
                // method returns null. The rewritten value stays in the caller's filter list.
                foreach (FilterNode f in Paging.filter)
                {
                    if (f.key == "Date")
                    {
                        f.value = DateTime.ParseExact(f.value, "MMM yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("MM/dd/yyyy");
                    }
                }


                // When filters exist, FiltersAndWhere fills sqlParam and wherefilter by reference,
                // and both the data and count calls use them. The filtered result is passed on as
                // GetData returns it. The unfiltered branch materialises its result as a
                // List<RalreTroSalesBudget>.
                if (Paging.filter.Count > 0)
                {
                    FiltersAndWhere(ref sqlParam, ref wherefilter, Paging);
                    mylist = SalesBudgetRepository.GetData(sqlParam, wherefilter, pagingParams: pp);
                    totalRows = SalesBudgetRepository.GetTotalCount(sqlParam, wherefilter, pagingParams: pp);
                }
                else
                {
                    totalRows = SalesBudgetRepository.GetTotalCount(null, pp);
                    mylist = SalesBudgetRepository.GetData(null, pp).ToList<RalreTroSalesBudget>();
                }
                // No rows gives 0 pages, unlike the minimum of 1 used by the other searches.
                if(totalRows == 0)
                {
                    totalPages = 0;
                    
                }
                else
                {
                    int pageSize = int.Parse(Paging.pageSize);
                    // Ceiling division: for example, 45 rows at pageSize 20 gives (45 + 19) / 20 =
                    // 3. A pageSize of 0 with rows present throws DivideByZeroException, and the
                    // method returns null.
                    totalPages = (totalRows + pageSize - 1) / pageSize;
                }

                // The anonymous type cannot be named outside this method, so callers read
                // TotalPages, TotalRows and Results through dynamic access or reflection.
                return new { TotalPages = totalPages, TotalRows = totalRows, Results = mylist };
            }

            catch (Exception ex)
            {
                // Logged under its own location label, and null is returned in place of the result
                // object.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchSalesBudget", "");
                return null;
            }
        }
        #endregion HSMonthlyCalcView
    }
}
