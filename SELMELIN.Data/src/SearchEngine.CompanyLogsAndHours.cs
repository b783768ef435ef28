/*
 * Runs paged, sorted searches over company records: cron schedules, logins, user logs and their
 * details, store operation and operating hours, user batch imports, no-work days, store info and
 * ships. It also runs one plain query that lists store ids. Each paged search turns the caller's
 * PagingQuery into a PagingExtender with a single sort column that has a per-method default, page
 * numbers parsed from strings, and the filter list copied node by node. It then opens a SQLExecute
 * on the connection from ConnectionHelpers and returns whatever Select<T> yields for its record
 * type. Several methods first append a company_id filter to the caller's own filter list, so the
 * PagingQuery passed in is changed by the call. Any exception, including a paging string that is
 * not a number, is logged through ErrorHandler under a tag and turns into a null result.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;
using SELMELIN.Data.Data_Helpers;

using System.Web.Script.Serialization;
using Npgsql;

using SELMELIN.POCOs;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        /// <summary>
        /// Paged search of CompanyCronSchedule rows. The company scope comes from
        /// CurrentProfile.LoginUser, not from the LoginUser argument, and the default order is
        /// schedule_id descending.
        /// </summary>
        public object SearchCronSchedules(
            LoginInfo LoginUser,
           PagingQuery Paging,
           string language = "en"
           )
        {
            try
            {             
                    // Appends to the caller's list rather than a copy, so calling twice with the
                    // same PagingQuery adds a second identical company_id node.
                    Paging.filter.Add(new FilterNode { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                // A non-blank sortField replaces this default with that one column. The direction
                // is DESC only when sortOrder, upper-cased, equals "DESC", so "desc" sorts
                // descending and any other text, including empty, sorts ascending. A null
                // sortField or sortOrder throws here and ends in the catch, which returns null.
                List<SortNode> Sort = new List<SortNode> { new SortNode { key = "schedule_id", order = dbSortDirection.DESC } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                    Sort = new List<SortNode> { new SortNode { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC } };

                // Each paging string goes through int.Parse. A totalPages of "0" or "-2" becomes
                // 1, and other values pass through unchanged. A null or non-numeric string throws,
                // which makes the whole search return null. Filter nodes are copied field by field
                // into the library's FilterNode type, keeping each caller mark.
                PagingExtender Filter = new PagingExtender
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = Sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>(),
                };

                dynamic Records = new ExpandoObject();
                // The connection lives only for this call; the using block disposes it whether
                // Select returns or throws.
                using (SQLExecute tran = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                  
                    Records = tran.Select<CompanyCronSchedule>(Filter.GetExtender<CompanyCronSchedule>(), false);
                }
                return Records;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the caller just receives null.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchCronSchedules", "");
                return null;
            }

        }

        /// <summary>
        /// Returns the store_id column of company_store_targets_settings for the login's company as
        /// a List&lt;int&gt; typed as object, or null when the query throws. The company value is
        /// formatted straight into the SQL text.
        /// </summary>
        public object CompanysOverridenStores(LoginInfo LoginUser)
        {
            try
            {
                string SQL = string.Format(@"select store_id from company_store_targets_settings where company_id = {0}", LoginUser.company);
                List<int> Data;
                using (SQLExecute tran = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Query<int> maps the single selected column of each row to an int; no paging
                    // or sorting is applied.
                    Data = tran.Query<int>(SQL);
                }

               
                    return Data;
                
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:CompanysOverridenStores", "");
                return null;
            }

        }

        /// <summary>
        /// Paged search of CompanyLoginsView rows, defaulting to log_id descending. Unlike the cron
        /// and ship searches, the company comes from the LoginUser argument.
        /// </summary>
        public object CompanyLogins(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                List<SortNode> Sort = new List<SortNode> { new SortNode { key = "log_id", order = dbSortDirection.DESC } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                    Sort = new List<SortNode> { new SortNode { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC } };
                // Added after the sort is built; the two steps are independent, so their order
                // does not change the result. Like the other searches, this mutates the caller's
                // filter list.
                Paging.filter.Add(new FilterNode { key = "company_id", mark = "equals", value = LoginUser.company.ToString() });
                PagingExtender Filter = new PagingExtender
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = Sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>(),
                };

                dynamic Records = new ExpandoObject();
                using (SQLExecute tran = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    Records = tran.Select<CompanyLoginsView>(Filter.GetExtender<CompanyLoginsView>(), false);
                }
                return Records;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:CompanyLogins", "");
                return null;
            }

        }

        /// <summary>
        /// Paged search of CompanyUserLogView rows, defaulting to create_date descending. No
        /// company filter is added here.
        /// </summary>
        public object CompanyUserLog(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                List<SortNode> Sort = new List<SortNode> { new SortNode { key = "create_date", order = dbSortDirection.DESC } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                    Sort = new List<SortNode> { new SortNode { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC } };
                // The today filter is used only when the caller sent no filters at all. Any
                // filter, even one on another column, suppresses it and lets the search span every
                // date.
                if (Paging.filter.Count == 0)
                {
                    // Uses the server's local clock in day/month/year form. For example, the fifth
                    // day of the third month gives "05/03" followed by the four-digit year.
                    string SQLDate = DateTime.Now.ToString("dd/MM/yyyy");
                    Paging.filter.Add(new FilterNode { key = "create_date", mark = "=", value = SQLDate });
                }
                // Every node's mark is forced to "=", so a caller mark such as "contains" or "in"
                // is replaced and the value is matched as an equality.
                PagingExtender Filter = new PagingExtender
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode
                    {
                        key = f.key,
                        mark = "=",
                        value = f.value
                    }).ToList(),
                    sort = Sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>(),
                };

                dynamic Records = new ExpandoObject();
                using (SQLExecute tran = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    Records = tran.Select<CompanyUserLogView>(Filter.GetExtender<CompanyUserLogView>(), false);
                }
                return Records;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:CompanyUserLogView", "");
                return null;
            }

        }

        /// <summary>
        /// Paged search of CompanyUserLogDetailView rows, defaulting to create_date descending. It
        /// adds neither a company filter nor a date default, so an empty filter list passes no
        /// filter nodes at all.
        /// </summary>
        public object CompanyUserLogDetail(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                List<SortNode> Sort = new List<SortNode> { new SortNode { key = "create_date", order = dbSortDirection.DESC } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                    Sort = new List<SortNode> { new SortNode { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC } };
                
                // As in CompanyUserLog, each incoming mark is replaced with "=" while the key and
                // value are kept.
                PagingExtender Filter = new PagingExtender
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode
                    {
                        key = f.key,
                        mark = "=",
                        value = f.value
                    }).ToList(),
                    sort = Sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>(),
                };

                dynamic Records = new ExpandoObject();
                using (SQLExecute tran = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    Records = tran.Select<CompanyUserLogDetailView>(Filter.GetExtender<CompanyUserLogDetailView>(), false);
                }
                return Records;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:CompanyUserLogDetailView", "");
                return null;
            }

        }


        /// <summary>
        /// Paged search of DbStoreOperationHours with the caller's filters passed through unchanged
        /// and no company filter added. The default order is the store column ascending.
        /// </summary>
        public object SearchCompanyStoreOperationHours(
           LoginInfo LoginUser,
          PagingQuery Paging
         )
        {
            try
            {

                // The default sort key here is "store", whereas the operating-hours search below
                // defaults to "store_id".
                List<SortNode> Sort = new List<SortNode> { new SortNode { key = "store", order = dbSortDirection.ASC } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                    Sort = new List<SortNode> { new SortNode { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC } };
                PagingExtender Filter = new PagingExtender
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = Sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>(),
                };

                dynamic Records = new ExpandoObject();
                using (SQLExecute tran = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    Records = tran.Select<POCOs.DbStoreOperationHours>(Filter.GetExtender<POCOs.DbStoreOperationHours>(), false);
                }
                return Records;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchCompanyStoreOperationHours", "");
                return null;
            }

        }

        /// <summary>
        /// Paged search of DbStoreOperatingHoursSearch scoped to the LoginUser company. Any
        /// group_id filters are first expanded into the set of stores belonging to those groups.
        /// </summary>
        public object SearchCompanyStoreOperatingHours(
           LoginInfo LoginUser,
          PagingQuery Paging
         )
        {
            try
            {
                // Appended first; the later RemoveAll drops only group_id nodes, so this company
                // filter survives into the search.
                Paging.filter.Add(new FilterNode { key = "company_id", mark = "equals", value = LoginUser.company.ToString() });

                // The group-to-store translation runs only when at least one group_id node is
                // present; otherwise the filters go through as given.
                if (Paging.filter.Any(x => x.key == "group_id"))
                {
                    List<string> StoreGroups = new List<string>();
                    foreach (var f in Paging.filter)
                    {
                        if (f.key == "group_id")
                        {
                            // Splits each group_id value on commas, trims each part and keeps only
                            // parts that parse as int. A null value counts as empty. For example,
                            // "3, x,7" yields "3" and "7", and several group_id nodes all feed the
                            // same list.
                            foreach (string part in (f.value ?? "").Split(','))
                            {
                                int groupId;
                                if (int.TryParse(part.Trim(), out groupId))
                                    StoreGroups.Add(groupId.ToString());
                            }
                        }
                    }
                    // Only text that came out of int.TryParse reaches the IN list, giving for
                    // example "3,7".
                    string StoreIDsSQL = string.Join(",", StoreGroups);
                    // Removes every group_id node so that none reaches the PagingExtender; they
                    // are replaced by the single store_id node added below.
                    Paging.filter.RemoveAll(x => x.key == "group_id"); // remove where group_id keys present

                    // PostgreSQL DISTINCT ON(store_id) keeps one row per store, so a store that
                    // belongs to several selected groups appears once.
                    string SQL = string.Format(@"select distinct on(store_id) store_id
												from company_store_group_stores
											where store_group_id in ({0})", StoreIDsSQL);
                    List<int> StoreIDs = new List<int>();
                    // This lookup uses its own connection, separate from the one opened later for
                    // the paged search.
                    using (SQLExecute tran = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        StoreIDs = tran.Query<int>(SQL);
                    }
                    // Store ids are joined as "12,15" under mark "in". When no store matches, the
                    // value is an empty string.
                    Paging.filter.Add(new FilterNode { key = "store_id", mark = "in", value = string.Join(",", StoreIDs) });

                }


                // The default sort is store_id ascending; a caller sortField replaces it under the
                // same DESC rule as the other searches.
                List<SortNode> Sort = new List<SortNode> { new SortNode { key = "store_id", order = dbSortDirection.ASC } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                    Sort = new List<SortNode> { new SortNode { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC } };
                PagingExtender Filter = new PagingExtender
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = Sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>(),
                };

                dynamic Records = new ExpandoObject();
                using (SQLExecute tran = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    Records = tran.Select<POCOs.DbStoreOperatingHoursSearch>(Filter.GetExtender<POCOs.DbStoreOperatingHoursSearch>(), false);
                }
                return Records;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchCompanyStoreOperatingHours", "");
                return null;
            }

        }

        /// <summary>
        /// Paged search of UserBatchImport rows from the Data_POCOS namespace, defaulting to
        /// username ascending. No company filter is added, so scoping depends on the filters the
        /// caller sends.
        /// </summary>
        public object SearchUserBatchImport(LoginInfo LoginInfo, PagingQuery Paging)
        {
            try
            {

                List<SortNode> Sort = new List<SortNode> { new SortNode { key = "username", order = dbSortDirection.ASC } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                    Sort = new List<SortNode> { new SortNode { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC } };
                // Same paging conversion as the other searches: totalPages at or below zero
                // becomes 1, and a parse failure ends in the catch with a null result.
                PagingExtender Filter = new PagingExtender
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = Sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>(),
                };

                dynamic Records = new ExpandoObject();
                using (SQLExecute tran = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The record type is fully qualified because it lives in
                    // SELMELIN.Data.Data_POCOS rather than in the POCOs namespace used elsewhere.
                    Records = tran.Select<SELMELIN.Data.Data_POCOS.UserBatchImport>(Filter.GetExtender<SELMELIN.Data.Data_POCOS.UserBatchImport>(), false);
                }
                return Records;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEnging:SearchUserBatchImport", "");
                return null;
            }
        }

        /// <summary>
        /// Paged search of CompanyNoWorkDays rows scoped to the LoginUser argument's company,
        /// defaulting to noworkday_id ascending.
        /// </summary>
        public object SearchCompanyNoWorkDays(
           LoginInfo LoginUser,
          PagingQuery Paging
         )
        {
            try
            {
                // Mutates the caller's filter list like the other company-scoped searches; reusing
                // the same PagingQuery stacks duplicate company_id nodes.
                Paging.filter.Add(new FilterNode { key = "company_id", mark = "equals", value = LoginUser.company.ToString() });
                List<SortNode> Sort = new List<SortNode> { new SortNode { key = "noworkday_id", order = dbSortDirection.ASC } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                    Sort = new List<SortNode> { new SortNode { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC } };
                PagingExtender Filter = new PagingExtender
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = Sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>(),
                };

                dynamic Records = new ExpandoObject();
                using (SQLExecute tran = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    Records = tran.Select<POCOs.Company.CompanyNoWorkDays>(Filter.GetExtender<POCOs.Company.CompanyNoWorkDays>(), false);
                }
                return Records;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchCompanyNoWorkDays", "");
                return null;
            }

        }

        /// <summary>
        /// Paged search that selects QuickResponseCode rows, scoped to the company of
        /// CurrentProfile.LoginUser rather than the LoginUser argument. The default order is
        /// store_info_id descending.
        /// </summary>
        public object SearchSystemStoreInfo(
            LoginInfo LoginUser,
           PagingQuery Paging)
        {
            try
            {
                Paging.filter.Add(new FilterNode { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                List<SortNode> Sort = new List<SortNode> { new SortNode { key = "store_info_id", order = dbSortDirection.DESC } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                    Sort = new List<SortNode> { new SortNode { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC } };

                PagingExtender Filter = new PagingExtender
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = Sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>(),
                };

                dynamic Records = new ExpandoObject();
                using (SQLExecute tran = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
    
                    // The record type passed to GetExtender and to Select must match, since both
                    // are built for the same T.
                    Records = tran.Select<QuickResponseCode>(Filter.GetExtender<QuickResponseCode>(),false);
                }
                return Records;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchSchedules", "");
                return null;
            }

        }

        /// <summary>
        /// Paged search of Ship rows, scoped to the company of CurrentProfile.LoginUser rather than
        /// the LoginUser argument. The default order is ship_id descending.
        /// </summary>
        public object SearchShips(
            LoginInfo LoginUser,
           PagingQuery Paging,
           string language = "en"
           )
        {
            try
            {
                // Like the cron and store-info searches, this reads the company from
                // CurrentProfile, so the LoginUser parameter does not affect which company's ships
                // are returned.
                Paging.filter.Add(new FilterNode { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                List<SortNode> Sort = new List<SortNode> { new SortNode { key = "ship_id", order = dbSortDirection.DESC } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                    Sort = new List<SortNode> { new SortNode { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC } };

                PagingExtender Filter = new PagingExtender
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = Sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>(),
                };

                dynamic Records = new ExpandoObject();
                using (SQLExecute tran = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    // Returns whatever Select<Ship> produces for the built extender; on any
                    // exception the catch below returns null instead.
                    Records = tran.Select<Ship>(Filter.GetExtender<Ship>(), false);
                }
                return Records;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchShips", "");
                return null;
            }

        }



    }
}
