/*
 * Runs paged searches over magazine articles, search items and member segments, and returns each
 * page as an anonymous object with totalPages, totalRecords and rows. Articles and search items
 * add company and not-deleted conditions to the caller's filter list. FiltersAndWhere turns that
 * list into a WHERE clause plus parameters, which a repository uses for both the page and the
 * count. Member segments build SQL condition text directly and pass it, with a LIMIT/OFFSET
 * clause, to a database function. Article date filters are shifted from the user's timezone to
 * UTC, and returned publish dates are shifted back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;
using System.Text.RegularExpressions;
using System.Configuration;
using System.Globalization;
using BTInfra.Data;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs.Helpers;
using System.Dynamic;
using SELMELIN.POCOs.Magazine;
using System.Data.Entity.Core.EntityClient;
using Newtonsoft.Json.Linq;
using SELMELIN.Data.Repositories.Classes.Magazine;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        /// <summary>
        /// Returns one page of the company's non-deleted articles. Both the filters and the
        /// returned dates are adjusted for the user's timezone taken from loginInfo.
        /// </summary>
        public object MagazineArticles(PagingQuery Paging, Int32 companyID, LoginInfo loginInfo)
        {
            var filterationCondition = String.Empty;
            object Articles;
            dynamic filterParams = new ExpandoObject();
            Int32 TotalCount;
            // The repository is created on every call from the "PgSqlServices" connection string
            // with the Npgsql provider.
            var articleRepository = new ArticleRepository(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", "category_id");
            // int.Parse throws on a non-numeric page index or size. The sort is descending when
            // sortOrder is empty or exactly "DESC", so a lowercase "desc" gives ascending order.
            PagingParams<string> pagingParams = new PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<String>()
                {
                    Paging.SortFieldOr("id")
                },
                orderByDesc = String.IsNullOrEmpty(Paging.sortOrder) ? true : (Paging.sortOrder == "DESC" ? true : false)
            };

            if (Paging.filter.Count > 0)
            {
                // Both published_date_from and published_date_to are renamed to published_date, so
                // only each filter's mark tells the lower bound from the upper one.
                foreach (var filter in Paging.filter)
                {
                    if (filter.key == "published_date_from")
                    {
                        filter.key = "published_date";
                        // The value is read as a local date and moved to UTC. ToShortDateString
                        // then keeps only the date part, in the current culture's format. The
                        // .Value call requires the converter to return a value.
                        filter.value = new TimeZoneConverter().ConvertTimeToUtc(loginInfo.timezonecode, Convert.ToDateTime(filter.value)).Value.ToShortDateString();
                    }
                    if (filter.key == "published_date_to")
                    {
                        filter.key = "published_date";
                        filter.value = new TimeZoneConverter().ConvertTimeToUtc(loginInfo.timezonecode, Convert.ToDateTime(filter.value)).Value.ToShortDateString();
                    }
                }
            }

            // These conditions are added after the renaming loop, so it never sees them. They go
            // into the caller's own list, so calling again with the same PagingQuery adds them a
            // second time.
            Paging.filter.Add(new FilterNode
                {
                    mark = "equals",
                    key = "company_id",
                    value = companyID.ToString(),
                    options = ""
                });

            Paging.filter.Add(new FilterNode
            {
                mark = "equals",
                key = "is_deleted",
                value = "false",
                options = ""
            });

            if (Paging.filter.Count > 0)
            {
                // filterParams and filterationCondition are filled by reference. The same pair is
                // passed to both GetData and GetTotalCount, so the count matches the rows' filter.
                FiltersAndWhere(ref filterParams, ref filterationCondition, Paging);

                Articles = articleRepository.GetData(pagingParams: pagingParams, where: filterationCondition, filterParams: filterParams);

                TotalCount = articleRepository.GetTotalCount(pagingParams: pagingParams, where: filterationCondition, filterParams: filterParams);
            }
            else
            {
                TotalCount = articleRepository.GetTotalCount(pagingParams: pagingParams);
                Articles = articleRepository.GetData(pagingParams: pagingParams).ToList();
            }
            if (Articles != null)
            {
                // Each row is treated as dynamic, and a non-null published_date is replaced by its
                // conversion from UTC into the user's timezone.
                foreach (dynamic a in (System.Collections.IEnumerable)Articles)
                {
                    if (a.published_date != null)
                    {
                        a.published_date = new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, a.published_date);
                    }
                }
            }

            // Ceiling division: 45 records at page size 20 gives (45 + 19) / 20 = 3 pages, 40
            // records gives 59 / 20 = 2, and 0 records gives 0. A page size of 0 throws
            // DivideByZeroException.
            return new
            {
                totalPages = (TotalCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize),
                totalRecords = TotalCount,
                rows = Articles
            };
        }

        /// <summary>
        /// Same flow as MagazineArticles for search items, but with no date-filter rewriting and no
        /// timezone conversion of the results.
        /// </summary>
        public object MagazineSearchItems(PagingQuery Paging, Int32 companyID)
        {

            var filterationCondition = String.Empty;
            object SearchItems;
            dynamic filterParams = new ExpandoObject();

            // The company and not-deleted conditions are appended to the caller's filter list
            // before FiltersAndWhere reads it.
            Paging.filter.Add(new FilterNode
            {
                mark = "equals",
                key = "company_id",
                value = companyID.ToString(),
                options = ""
            });

            Paging.filter.Add(new FilterNode
            {
                mark = "equals",
                key = "is_deleted",
                value = "false",
                options = ""
            });
            Int32 TotalCount;
            var searchItemRepository = new SearchItemRepository(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", "category_id");
            PagingParams<string> pagingParams = new PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<String>()
                {
                    Paging.SortFieldOr("id")
                },
                orderByDesc = String.IsNullOrEmpty(Paging.sortOrder) ? true : (Paging.sortOrder == "DESC" ? true : false)
            };

            if (Paging.filter.Count > 0)
            {
                FiltersAndWhere(ref filterParams, ref filterationCondition, Paging);

                SearchItems = searchItemRepository.GetData(pagingParams: pagingParams, where: filterationCondition, filterParams: filterParams);

                TotalCount = searchItemRepository.GetTotalCount(pagingParams: pagingParams, where: filterationCondition, filterParams: filterParams);
            }
            else
            {
                TotalCount = searchItemRepository.GetTotalCount(pagingParams: pagingParams);
                SearchItems = searchItemRepository.GetData(pagingParams: pagingParams).ToList();
            }

            return new
            {
                totalPages = (TotalCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize),
                totalRecords = TotalCount,
                rows = SearchItems
            };
        }

        /// <summary>
        /// Builds an SQL condition from the member-segment filters and runs a database function
        /// twice: once for the page and once for the count. Any exception is logged and turned into
        /// a null return.
        /// </summary>
        public object MagazineMemberSegment(PagingQuery Paging, Int32 companyID)
        {
            try
            {
                var filterationCondition = "";
                foreach (var filter in Paging.filter)
                {
                    // A leading "*" becomes the SQL wildcard "%", and the rest is lowercased, so
                    // "*Abc" becomes "%abc". An asterisk anywhere else is left as it is.
                    if (filter.value.IndexOf("*") == 0)
                    {
                        filter.value = "%" + filter.value.Substring(1).ToLower();
                    }
                    // Values are placed inside quoted SQL literals, so single quotes are doubled:
                    // O'Neil becomes O''Neil.
                    filter.value = filter.value.Replace("'", "''");
                    switch (filter.key)
                    {
                        case "name":
                            if (filter.mark == "like")
                            {
                                if (filter.value.Contains("_"))
                                {
                                    // Escaping the underscore makes LIKE match it literally, so
                                    // "a_b" becomes "a\_b". The condition then wraps the value in
                                    // "%" on both sides and compares it with the lowercased
                                    // ms.name.
                                    filter.value = filter.value.Replace("_", "\\_");
                                }
                                filterationCondition += " and LOWER(ms.name) like '%" + filter.value.ToLower() + "%'";
                            }
                            break;
                        case "create_date_from":
                            if (filter.mark == ">=")
                            {
                                // Each date filter is added only when its mark matches the bound
                                // it stands for. Filter keys not listed in this switch are
                                // ignored.
                                filterationCondition += " and ms.create_date >= '" + DateLiteral(filter.value) + "' ";
                            }
                            break;
                        case "create_date_to":
                            if (filter.mark == "<=")
                            {
                                filterationCondition += " and ms.create_date <= '" + DateLiteral(filter.value) + "' ";
                            }
                            break;
                        case "status":
                            // The value is converted before the mark is checked. A non-numeric
                            // status therefore throws even when the mark is not "equals", and the
                            // catch below returns null.
                            var status = Convert.ToInt32(filter.value);
                            if (filter.mark == "equals")
                            {
                                filterationCondition += " and  ms.status = " + status + " ";
                            }
                            break;
                        case "member":
                            var member = Convert.ToInt32(filter.value);
                            if (filter.mark == "equals")
                            {
                                filterationCondition += " and msm.member_id = " + member + " ";
                            }
                            break;
                        case "start_date_on":
                            if (filter.mark == ">=")
                            {
                                filterationCondition += " and ms.auto_active_date >= '" + DateLiteral(filter.value) + "' ";
                            }
                            break;
                        case "start_date_to":
                            if (filter.mark == "<=")
                            {
                                filterationCondition += " and ms.auto_active_date <= '" + DateLiteral(filter.value) + "' ";
                            }
                            break;
                        case "end_date_on":
                            if (filter.mark == ">=")
                            {
                                filterationCondition += " and ms.auto_archive_date >= '" + DateLiteral(filter.value) + "' ";
                            }
                            break;
                        case "end_date_to":
                            if (filter.mark == "<=")
                            {
                                filterationCondition += " and ms.auto_archive_date <= '" + DateLiteral(filter.value) + "' ";
                            }
                            break;
                        case "count_start":
                            var count_start = Convert.ToInt32(filter.value);
                            if (filter.mark == ">=")
                            {
                                filterationCondition += " and ms.member_count >= " + count_start + " ";
                            }
                            break;
                        case "count_end":
                            var count_end = Convert.ToInt32(filter.value);
                            if (filter.mark == "<=")
                            {
                                filterationCondition += " and ms.member_count <= " + count_end + " ";
                            }
                            break;
                    }

                }


                // With no usable sort field, the order is "ORDER BY id" with no direction. Any
                // sortOrder other than "DESC" (in any letter case) becomes ASC.
                var sortfield = " ORDER BY id ";
                var sortOrder = String.Equals(Paging.sortOrder, "DESC", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";
                // Only identifier-like fields are accepted: "ms.name" passes, while "name desc"
                // fails and falls back to ordering by id. id is appended as a tiebreaker.
                if (!String.IsNullOrWhiteSpace(Paging.sortField) && Regex.IsMatch(Paging.sortField.ToString().Trim(), @"^[A-Za-z_][A-Za-z0-9_.]*$"))
                    sortfield = "ORDER BY " + Paging.sortField.ToString().Trim() + " " + sortOrder + ", id  ";

                string query = filterationCondition + sortfield;
                // pageIndex is 1-based: page size 20 and page index 3 give "LIMIT 20 OFFSET 40".
                string limit = " LIMIT " + Convert.ToInt32(Paging.pageSize) + " OFFSET " + (Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1));

                // The count call reuses the same condition and sort with an empty limit, so it
                // counts every matching segment.
                string queryCount = filterationCondition + sortfield;
                // The company, the condition text and the limit are passed as parameters to
                // mag_search_member_segment, which receives the condition as a string.
                var SearchItems = db.Database.SqlQuery<MyProductMemberSegmentDTO>("select * from mag_search_member_segment({0}, {1}, {2})", companyID, query, limit).ToList();
                // count(*) returns a single row, read here with [0].
                var countQuery = db.Database.SqlQuery<int>("select count(*) from mag_search_member_segment({0}, {1}, {2})", companyID, queryCount, "").ToList()[0];
                int requiredExtraPageForRemainingRecord = 0;
                int requiredNumberOfPages = countQuery / Convert.ToInt32(Paging.pageSize); //calculate number of page required for paging
                // Math.DivRem returns the quotient and puts the remainder into the out argument.
                // For 45 records at page size 20, that is 2 full pages with a remainder of 5, so
                // one more page is added below, giving 3.
                int remainder = Math.DivRem(countQuery, Convert.ToInt32(Paging.pageSize), out requiredExtraPageForRemainingRecord);  //calculate remaining record that are not fit into pages
                if (requiredExtraPageForRemainingRecord > 0) //if remaining record exist required one more extra page
                {
                    requiredNumberOfPages++;
                }

                return new
                {
                    totalPages = requiredNumberOfPages,
                    totalRecords = countQuery,
                    rows = SearchItems
                };

            }
            catch (Exception ex)
            {
                // Every failure, including bad numbers, bad dates and database errors, is logged
                // and ends in a null return, so callers must handle null instead of an exception.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:Users", "Filters" + Paging.filter);
                return null;
            }
        }

        /// <summary>
        /// Parses the text with the current culture, then writes it in a fixed invariant format
        /// with milliseconds. A date-only input gains the time 00:00:00.000. Text that cannot be
        /// parsed throws, and the catch above turns that into a null return.
        /// </summary>
        private static string DateLiteral(string value)
        {
            return Convert.ToDateTime(value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }
    }
}
