/*
 * Runs paged, per-company searches over scorecards, schedules, targets and data transfer records
 * for list views. Most methods follow one path: add a company_id equals filter to the incoming
 * PagingQuery, choose a default or caller-given sort, copy the string paging fields into a
 * PagingExtender, and run Exe.Select for one entity type inside a disposed SQLExecute. The
 * scorecard methods first ask ScorecardManager which scorecards the user may see and restrict the
 * query to those ids. The salesman targets method instead loads all rows through TargetsManager
 * and pages them in memory. Several methods change the caller's Paging.filter list, so a
 * PagingQuery should not be reused across calls, and most methods log failures through
 * ErrorHandler and return null.
 */
using System;
using System.Web;
using System.Linq;
using System.Data;
using System.Security.Cryptography;
using Newtonsoft.Json;
using SELMELIN.POCOs;
using SELMELIN.Data.Entity;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;
using Binarytree.Data;
using System.Collections.Generic;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {

        #region AllScorecards
        /// <summary>
        /// Returns the paged scorecards the user may see. The visible ids come from
        /// ScorecardManager, and the query is limited to them with a single "in" filter, so no
        /// caller filter other than folder reaches the database.
        /// </summary>
        public dynamic SearchScorecardsOverview(LoginInfo LoginUser, PagingQuery Paging, string status, string language = "en")
        {
            try
            {
                int user_id = LoginUser.person_id;
                int company_id = LoginUser.company;
                int store_id = LoginUser.store;

                List<Scorecard> scorecards = new List<Scorecard>();
                CompanyManager Cm = new CompanyManager(db);
                ScorecardManager Im = new ScorecardManager(db);
                // -1 is the folder value passed to GetScorecardOverview when the request has no
                // folder filter; ScorecardValue passes the same value.
                int _folder = -1;

                // Only the first filter keyed "folder" is read. Its value must parse as an int;
                // otherwise int.Parse throws and the catch below returns null.
                if (Paging.filter.FirstOrDefault(f => f.key == "folder") != null)
                {
                    _folder = int.Parse(Paging.filter.FirstOrDefault(f => f.key == "folder").value);
                }

                // FilterScorecards narrows the overview with the same user, company and store, and
                // the ids that remain decide which rows the query may return.
                List<Scorecard> _result = Im.GetScorecardOverview(user_id, company_id, store_id, _folder);
                scorecards = Im.FilterScorecards(_result, user_id, company_id, store_id);

                // Paging fields arrive as strings and are parsed here. A totalPages of "0" or
                // below becomes 1, so "0" yields 1 and "4" stays 4, while a non-numeric value
                // throws and ends in the catch.
                PagingExtender Extender = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = new List<Binarytree.Data.Extenders.FilterNode>() {
                        new Binarytree.Data.Extenders.FilterNode() {
                            // The ids are joined with commas, so scorecards 3, 7 and 12 give the
                            // value "3,7,12" for the "in" comparison.
                            key = "scorecard_id",
                            mark = "in",
                            value = string.Join(",",scorecards.Select(s=>s.scorecard_id))
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };
                // Without a sort field the extender keeps its empty sort list. With one, any order
                // other than "ASC" in any letter case, such as "desc" or "x", sorts descending.
                if (!string.IsNullOrEmpty(Paging.sortField))
                {
                    Extender.sort.Add(new SortNode()
                    {
                        key = Paging.sortField,
                        order = Paging.sortOrder.ToUpper() == "ASC" ? dbSortDirection.ASC : dbSortDirection.DESC
                    });
                }

                dynamic Result = new System.Dynamic.ExpandoObject();

                // Connection info is fetched for each call, and the SQLExecute is disposed when
                // the block ends, after Select has produced the result.
                using (SQLExecute Exe = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    Result = Exe.Select<Scorecard>(Extender.GetExtender<Scorecard>(), false);
                }
                return Result;

            }
            catch (Exception bt)
            {
                // Only the exception message is logged, under this method's tag, and callers
                // receive null instead of an exception.
                ErrorHandler.ErrorLog(bt.Message, "Data:SearchEngine:SearchScorecardsOverview", "");
                return null;
            }
        }
        #endregion
        #region ScorecardValue
        /// <summary>
        /// Returns the score rows of one scorecard after checking that it is among the scorecards
        /// the user may see. sc_type chooses whether person, store or group scores are read.
        /// </summary>
        public dynamic ScorecardValue(LoginInfo LoginUser, PagingQuery Paging, string searchterm, int sc_id, int sc_type)
        {

            try
            {
                ScorecardManager Im = new ScorecardManager(db);
                // The visibility check uses the same -1 folder value the overview uses when no
                // folder is chosen, then FilterScorecards applies the same narrowing as the
                // overview.
                List<Scorecard> _overview = Im.GetScorecardOverview(LoginUser.person_id, LoginUser.company, LoginUser.store, -1);
                List<Scorecard> _visible = Im.FilterScorecards(_overview, LoginUser.person_id, LoginUser.company, LoginUser.store);
                // A null list, or a scorecard id outside the visible set, returns null before any
                // query runs. This is the same value the catch returns on errors, so callers
                // cannot tell the two apart.
                if (_visible == null || !_visible.Any(s => s.scorecard_id == sc_id))
                {
                    return null;
                }

                // This adds to the caller's own filter list, so the scorecard_id condition stays
                // on Paging after the call; every caller filter is then copied into the extender
                // below.
                Paging.filter.Add(new FilterNode()
                {
                    key = "scorecard_id",
                    mark = "equals",
                    value = sc_id.ToString()
                });


                // kpi_bucket_id ascending is the default order. A non-blank sortField replaces it
                // completely rather than adding a second key.
                List<SortNode> sort = new List<SortNode>() {
                    new SortNode() {
                        key = "kpi_bucket_id",
                        order = dbSortDirection.ASC
                    }
                };

                // Because of Trim, a sort field of only whitespace counts as blank. Here any order
                // other than "ASC" sorts descending.
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sort = new List<SortNode>() {
                    new SortNode(){
                        key = Paging.sortField,
                        order = Paging.sortOrder.ToUpper() == "ASC" ? dbSortDirection.ASC : dbSortDirection.DESC
                    }
                 };
                }

                PagingExtender Extender = new PagingExtender()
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
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic Result = new System.Dynamic.ExpandoObject();
                using (SQLExecute Exe = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // An sc_type other than 1, 2 or 3 runs no select, so the method returns the
                    // empty ExpandoObject created above.
                    if (sc_type == 1)
                    {
                        // sc_type 1 reads PersonScore rows, limited by the scorecard_id equals
                        // condition added above.
                        Result = Exe.Select<PersonScore>(Extender.GetExtender<PersonScore>(), false);
                    }
                    else if (sc_type == 2) {
                        // for stores
                        Result = Exe.Select<StoreScore>(Extender.GetExtender<StoreScore>(), false);
                    }
                    else if (sc_type == 3)
                    {
                        Result = Exe.Select<GroupScore>(Extender.GetExtender<GroupScore>(), false);
                    }

                }
                return Result;

            }
            catch (Exception bt)
            {
                ErrorHandler.ErrorLog(bt.Message, "Data:SearchEngine:AllStores", "");
                return null;
            }
        }
        #endregion

        #region SearchScoreCardRolePeriod
        /// <summary>
        /// Returns the role periods for the given company id, paged. Unlike the other searches it
        /// has no try block, so parse or query errors reach the caller, and it sets no sort on the
        /// extender.
        /// </summary>
        public dynamic SearchScoreCardRolePeriod(PagingQuery Paging, int companyID)
        {
            // The company here comes from the companyID argument rather than the current profile,
            // and it is appended to the caller's filter list.
            Paging.filter.Add(new FilterNode()
            {
                key = "company_id",
                mark = "equals",
                value = companyID.ToString()
            });
            if (Paging.sortField.ToString().Trim().Length > 0)
            {
            }

            // When the first "type" filter has the value "0", every "type" node is removed, so the
            // query then carries no type condition. Any other value is passed on as given.
            if (Paging.filter.Any(x => x.key == "type"))
            {
                if (Paging.filter.Where(x => x.key == "type").FirstOrDefault().value == "0")
                {
                    Paging.filter.RemoveAll(x => x.key == "type");
                }
            }
            // No sort list is assigned here, so the query uses whatever sort PagingExtender holds
            // when it is constructed.
            PagingExtender Extender = new PagingExtender()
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
                quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
            };

            dynamic Result = new System.Dynamic.ExpandoObject();

            using (SQLExecute Exe = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
            {
                Result = Exe.Select<ScoreScoreCardRolePeriod>(Extender.GetExtender<ScoreScoreCardRolePeriod>(), false);
            }
            return Result;

        }
        #endregion

        #region SearchCompanySchedule
        /// <summary>
        /// Returns the company schedules for the signed-in company, paged, with the highest
        /// schedule_id first unless the caller names a sort field.
        /// </summary>
        public dynamic SearchCompanySchedule(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                // The company id is read from CurrentProfile.LoginUser, not from the LoginUser
                // argument.
                Paging.filter.Add(new FilterNode()
                {
                    key = "company_id",
                    mark = "equals",
                    value = CurrentProfile.LoginUser.company.ToString()
                });

                List<SortNode> sort = new List<SortNode>() {
                    new SortNode() {
                        key = "schedule_id",
                        order = dbSortDirection.DESC
                    }
                };

                // This test is the reverse of the scorecard methods: only "DESC" in any case sorts
                // descending, and any other order, including an empty one, sorts ascending.
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sort = new List<SortNode>() {
                    new SortNode(){
                        key = Paging.sortField,
                        order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC
                    }
                 };
                }
                PagingExtender Extender = new PagingExtender()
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
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic Result = new System.Dynamic.ExpandoObject();

                using (SQLExecute Exe = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    Result = Exe.Select<CompanySchedule>(Extender.GetExtender<CompanySchedule>(), false);
                }
                return Result;

            }
            catch (Exception bt)
            {
                ErrorHandler.ErrorLog(bt.Message, "Data:SearchEngine:SearchCompanySchedule", "");
                return null;
            }
        }
        #endregion


        #region SearchSalesmenTargets
        /// <summary>
        /// Returns one page of salesman targets for a store target and date. TargetsManager builds
        /// the rows and this method pages them in memory, not in SQL. The result is an anonymous
        /// object with TotalPage, TotalRowCount and Items.
        /// </summary>
        public dynamic SearchSalesmenTargets(LoginInfo loginUser,PagingQuery Paging, StoreTarget st, DateTime targetDate)
        {
            // "HOME" is the category used when the request has no salesman_category filter; when
            // it has one, that filter's value is used as is.
            string defaultCategory = "HOME";
            TargetsManager salesmanTargetsDM = new TargetsManager(db);
            var categoryFilter = Paging.filter.FirstOrDefault(s => s.key == "salesman_category");
            if( categoryFilter != null)
            {
                defaultCategory = categoryFilter.value;
            }

            // The store code comes from the loginUser argument, while company and person come from
            // CurrentProfile.LoginUser.
            var ret = salesmanTargetsDM.GetAllSalesmenTargetFromPreviewData(st, loginUser.storecode,targetDate, CurrentProfile.LoginUser.company, CurrentProfile.LoginUser.person_id,defaultCategory);
            // A null from TargetsManager is returned as null rather than as an empty page.
            if (ret == null)
            {
                return null;
            }

            int totalPages = 0;
            int totalRows = 0;

            List < SalesmanTargetInfo >result  = null;

            if (ret != null)
            {
                // The page count is rows divided by page size, rounded up by the remainder check
                // below. For example, 23 rows with pageSize 10 give 2 with remainder 3, which adds
                // one page for a total of 3. A pageSize of "0" throws DivideByZeroException, which
                // nothing in this method catches.
                totalPages = ret.Count() / Convert.ToInt32(Paging.pageSize);
                totalRows = ret.Count();

                int rem = 0;
                Math.DivRem(ret.Count(), Convert.ToInt32(Paging.pageSize), out rem);

                if (rem > 0)
                    totalPages = totalPages + 1;

                // pageIndex is treated as 1-based. With pageSize 10 and pageIndex 3 the code skips
                // 20 rows and takes up to 10, so 23 rows leave 3 items; pageIndex 1 skips nothing.
                result = ret.Skip(Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1)).Take(Convert.ToInt32(Paging.pageSize)).ToList();
            }

            // With no rows, TotalPage is 0, because 0 divided by any page size leaves no remainder
            // to round up.
            return new { TotalPage = totalPages, TotalRowCount = totalRows, Items = result };
        }

        #endregion


        #region SearchTargetHintRules
        /// <summary>
        /// Returns the target hint rules for the current profile's company, paged, with the highest
        /// rule_id first by default.
        /// </summary>
        public dynamic SearchTargetHintRules(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                Paging.filter.Add(new FilterNode()
                {
                    key = "company_id",
                    mark = "equals",
                    value = CurrentProfile.LoginUser.company.ToString()
                });

                // A non-blank sortField replaces rule_id descending instead of extending it, and
                // then only "DESC" sorts descending.
                List<SortNode> sort = new List<SortNode>() {
                    new SortNode() {
                        key = "rule_id",
                        order = dbSortDirection.DESC
                    }
                };

                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sort = new List<SortNode>() {
                    new SortNode(){
                        key = Paging.sortField,
                        order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC
                    }
                 };
                }
                PagingExtender Extender = new PagingExtender()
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
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic Result = new System.Dynamic.ExpandoObject();

                using (SQLExecute Exe = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    Result = Exe.Select<SearchTargetHintRule>(Extender.GetExtender<SearchTargetHintRule>(), false);
                }
                return Result;

            }
            catch (Exception bt)
            {
                ErrorHandler.ErrorLog(bt.Message, "Data:SearchEngine:SearchTargetHintRules", "");
                return null;
            }
        }
        #endregion

        #region SearchDataTransferConnectionString
        /// <summary>
        /// Returns the data transfer connection strings for the current profile's company, paged,
        /// ordered by id ascending by default.
        /// </summary>
        public dynamic SearchDataTransferConnectionString( LoginInfo LoginUser, PagingQuery Paging, string searchterm)
        {
            try
            {
                Paging.filter.Add(new FilterNode()
                {
                    key = "company_id",
                    mark = "equals",
                    value = CurrentProfile.LoginUser.company.ToString()
                });

                List<SortNode> sort = new List<SortNode>() {
                    new SortNode() {
                        key = "id",
                        order = dbSortDirection.ASC
                    }
                };

                // This method follows the scorecard rule: only "ASC" in any case sorts ascending,
                // and any other order sorts descending.
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sort = new List<SortNode>() {
                    new SortNode(){
                        key = Paging.sortField,
                        order = Paging.sortOrder.ToUpper() == "ASC" ? dbSortDirection.ASC : dbSortDirection.DESC
                    }
                 };
                }
                PagingExtender Extender = new PagingExtender()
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
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic Result = new System.Dynamic.ExpandoObject();

                using (SQLExecute Exe = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    Result =  Exe.Select<DataTransferConnectionString>(Extender.GetExtender<DataTransferConnectionString>(), false);
                }
                return Result;

            }
            catch (Exception bt)
            {
                ErrorHandler.ErrorLog(bt.Message, "Data:SearchEngine:SearchDataTransferConnectionString", "");
                return null;
            }
        }
        #endregion

        #region SearchDataTransfers
        /// <summary>
        /// Returns the data transfers for the current profile's company, paged, with the newest
        /// create_date first unless a sort field is given.
        /// </summary>
        public dynamic SearchDataTransfers(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                // Filters keyed "folder" are removed by building a new list and assigning it to
                // Paging.filter. The caller's PagingQuery then holds the new list with company_id
                // added, and the old list object is left unchanged.
                Paging.filter = Paging.filter.Where(f => f.key != "folder").ToList();
                Paging.filter.Add(new FilterNode()
                {
                    key = "company_id",
                    mark = "equals",
                    value = CurrentProfile.LoginUser.company.ToString()
                });

                List<SortNode> sort = new List<SortNode>() {
                    new SortNode() {
                        key = "create_date",
                        order = dbSortDirection.DESC
                    }
                };

                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sort = new List<SortNode>() {
                    new SortNode(){
                        key = Paging.sortField,
                        order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC
                    }
                 };
                }
                PagingExtender Extender = new PagingExtender()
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
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic Result = new System.Dynamic.ExpandoObject();

                using (SQLExecute Exe = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    Result = Exe.Select<DataTransfer>(Extender.GetExtender<DataTransfer>(), false);
                }
                return Result;

            }
            catch (Exception bt)
            {
                ErrorHandler.ErrorLog(bt.Message, "Data:SearchEngine:SearchDataTransfers", "");
                return null;
            }
        }
        #endregion
        #region SearchDataTransferExecutions
        /// <summary>
        /// Returns the data transfer executions for the current profile's company, paged, with the
        /// highest execution_id first by default.
        /// </summary>
        public dynamic SearchDataTransferExecutions(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                // Only the first folder filter is renamed to status_id, in place, so its value is
                // compared against status_id. If the request has no "folder" filter,
                // FirstOrDefault returns null, the assignment throws, and the catch returns null.
                Paging.filter.FirstOrDefault(f => f.key == "folder").key = "status_id";
                Paging.filter.Add(new FilterNode()
                {
                    key = "company_id",
                    mark = "equals",
                    value = CurrentProfile.LoginUser.company.ToString()
                });

                // A non-blank sortField replaces the execution_id default, and only "DESC" sorts
                // descending, as in the other schedule searches.
                List<SortNode> sort = new List<SortNode>() {
					new SortNode() {
						key = "execution_id",
						order = dbSortDirection.DESC
					}
				};

                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sort = new List<SortNode>() {
					new SortNode(){
						key = Paging.sortField,
						order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC
					}
				 };
                }
                PagingExtender Extender = new PagingExtender()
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
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic Result = new System.Dynamic.ExpandoObject();

                using (SQLExecute Exe = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    Result = Exe.Select<DataTransferExecution>(Extender.GetExtender<DataTransferExecution>(), false);
                }
                return Result;

            }
            catch (Exception bt)
            {
                ErrorHandler.ErrorLog(bt.Message, "Data:SearchEngine:SearchDataTransferExecutions", "");
                return null;
            }
        }
        #endregion

        #region SearchSchedules
        /// <summary>
        /// Returns the schedules for the current profile's company, paged. Filter and sort handling
        /// match SearchDataTransfers, with Schedule as the entity.
        /// </summary>
        public dynamic SearchSchedules(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                // As in SearchDataTransfers, a new list without folder filters replaces
                // Paging.filter before company_id is appended.
                Paging.filter = Paging.filter.Where(f => f.key != "folder").ToList();
                Paging.filter.Add(new FilterNode()
                {
                    key = "company_id",
                    mark = "equals",
                    value = CurrentProfile.LoginUser.company.ToString()
                });

                List<SortNode> sort = new List<SortNode>() {
					new SortNode() {
						key = "create_date",
						order = dbSortDirection.DESC
					}
				};

                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sort = new List<SortNode>() {
					new SortNode(){
						key = Paging.sortField,
						order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC
					}
				 };
                }
                PagingExtender Extender = new PagingExtender()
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
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic Result = new System.Dynamic.ExpandoObject();

                using (SQLExecute Exe = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The caller receives Exe.Select's result for Schedule unchanged through the
                    // dynamic return type.
                    Result = Exe.Select<Schedule>(Extender.GetExtender<Schedule>(), false);
                }
                return Result;

            }
            catch (Exception bt)
            {
                ErrorHandler.ErrorLog(bt.Message, "Data:SearchEngine:SearchSchedules", "");
                return null;
            }
        }
        #endregion

    }
}
