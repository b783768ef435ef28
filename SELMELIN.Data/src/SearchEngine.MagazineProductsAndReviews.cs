/*
 * Paged searches over Google reviews, magazine products and CAT question choices (live and
 * temporary), each returning an anonymous object with TotalPages, TotalRows and List, or null
 * after logging any exception. The Google review and question choice searches share one pattern:
 * build PagingParams from the PagingQuery, let FiltersAndWhere turn the query's filters into a
 * filter object and WHERE text, then ask a repository for the page and the total count. The
 * magazine product search instead builds its own WHERE, ORDER BY and LIMIT text and passes it to
 * the mag_search_product database function. It then converts each row's last_update into the
 * user's time zone.
 */
using SynoTo.Data;
using SELMELIN.Data.Entity;

using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Notifications;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Entity;
using System.Dynamic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Binarytree.Data;
using SELMELIN.POCOs.Company;
using System.Data;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.GoogleReviews;
using SELMELIN.Data.Repositories.Classes.GoogleReview;
using static SELMELIN.Data.Repositories.Classes.GoogleReview.GoogleReviewsRepository;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.POCOs.CAT;
using SELMELIN.Data.Repositories.Classes.CAT;
using Npgsql;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        /// <summary>
        /// Returns the text before the first space, or an empty string for null or empty input; for
        /// example "UTC+2 Europe" gives "UTC+2".
        /// </summary>
        string SplitTimeZoneString(string timezone)
        {
            string ret = "";
            if (!string.IsNullOrEmpty(timezone))
            {
                string[] tzArr = timezone.Split(' ');
                if (tzArr != null && tzArr.Length > 0)
                {
                    ret = tzArr[0];
                }
            }

            return ret;
        }

        #region Google Reviews
        /// <summary>
        /// WhereCondition reaches the repository only when at least one filter is present, because
        /// the unfiltered branch queries without it.
        /// </summary>
        public object GoogleReviews(PagingQuery Paging, int companyID, string WhereCondition = null)
        {
            try
            {
                string where = WhereCondition;
                object lstData;
                dynamic filters = new ExpandoObject();
                int intTotalCount;
                var searchRepository = new GoogleReviewsRepository(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", "name");
                // orderByDesc is true when sortOrder is empty or exactly "DESC"; the comparison is
                // case-sensitive, so "desc" or "ASC" both sort ascending.
                var pagingparms = new PagingParams<string>
                {
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    orderByColumns = new List<string> { Paging.SortFieldOr(string.Empty) },
                    orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
                };

                if (Paging.filter.Count > 0)
                {
                    // FiltersAndWhere fills both filters and where through ref, so the data and
                    // count calls below must follow it and receive the same values.
                    FiltersAndWhere(ref filters, ref where, Paging);

                    lstData = searchRepository.GetData(filters, where, pagingParams: pagingparms);

                    intTotalCount = searchRepository.GetTotalCount(filters, where, pagingParams: pagingparms);
                }
                else
                {
                    intTotalCount = searchRepository.GetTotalCount(pagingParams: pagingparms);
                    lstData = searchRepository.GetData(pagingParams: pagingparms).ToList();
                }



                // Ceiling division gives the page count: 25 rows with pageSize 10 gives (25 + 9) /
                // 10 = 3. A pageSize of 0 throws DivideByZeroException here, which the catch turns
                // into a null result.
                return new
                {
                    TotalPages = (intTotalCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize),
                    TotalRows = intTotalCount,
                    List = lstData
                };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:GoogleReviews", "");
                return null;
            }
        }
        #endregion

        #region
        public object MagazineProducts(PagingQuery Paging, int companyID, LoginInfo loginInfo)
        {
            try
            {
                // Each recognised filter appends an " and ..." fragment, so the text can be placed
                // after an existing condition inside mag_search_product.
                string where = "";
                foreach (FilterNode filter in Paging.filter)
                {
                    // A leading "*" becomes a SQL "%" wildcard and the rest is lowercased, so
                    // "*Ab" becomes "%ab" and matches any name ending in "ab".
                    if (filter.value.IndexOf("*") == 0)
                    {
                        filter.value = "%" + filter.value.Substring(1).ToLower();
                    }
                    switch (filter.key)
                    {
                        case "name":
                            if (filter.mark == "like")
                            {
                                // Escaping "_" stops LIKE from treating it as a single-character
                                // wildcard.
                                if (filter.value.Contains("_"))
                                {
                                    filter.value = filter.value.Replace("_", "\\_");
                                }

                                int intValue;
                                // A purely numeric name search matches on the product id instead
                                // of the name.
                                if (int.TryParse(filter.value, out intValue))
                                {
                                    where += " and p.id = " + intValue;
                                }
                                else
                                {
                                    // Backslashes are doubled because the E'' string literal
                                    // consumes one level of escaping. A "\_" from above therefore
                                    // reaches LIKE as "\_", a literal underscore. Doubling single
                                    // quotes keeps the value inside the literal.
                                    string likeValue = filter.value.ToLower().Replace("\\", "\\\\").Replace("'", "''");
                                    where += " and LOWER(p.name) like E'%" + likeValue + "%'";
                                }
                            }
                            break;
                        case "category_id":

                            // The value is converted before the mark is checked, so a non-numeric
                            // category_id throws even when the mark is not "equals", and the
                            // method returns null.
                            int cateIntValue = Convert.ToInt32(filter.value);
                            if (filter.mark == "equals")
                            {
                                where += " and mpc.product_category_id = " + cateIntValue + " ";
                            }
                            break;
                        case "status":
                            int i = Convert.ToInt32(filter.value);
                            if (filter.mark == "equals")
                            {
                                where += " and p.status = " + i;
                            }
                            break;
                    }//switch 
                }
                string orderby = " ORDER BY id ";
                // The sort field is spliced into the SQL only if it is made of letters, digits,
                // underscores and dots; otherwise sorting falls back to id.
                if (!string.IsNullOrWhiteSpace(Paging.sortField) && Regex.IsMatch(Paging.sortField.ToString().Trim(), @"^[A-Za-z0-9_\.]+$"))
                {
                    // Appending id as a second key gives rows with equal sort values a fixed
                    // order, so pages do not overlap or skip rows.
                    orderby = " ORDER BY " + Paging.sortField.ToString().Trim() + " " + (string.Equals(Paging.sortOrder, "DESC", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC") + ", id  ";
                }
                string whereClause = where + orderby;
                // pageIndex is 1-based: pageSize 20 and pageIndex 3 give LIMIT 20 OFFSET 40.
                string limitClause = " LIMIT " + Convert.ToInt32(Paging.pageSize) + " OFFSET " + (Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1));

                var lstData = db.Database.SqlQuery<POCOs.Magazine.Products.ProductDetail>
                    ("select * from mag_search_product(@company_id, @where_clause, @limit_clause)",
                    new NpgsqlParameter("company_id", companyID),
                    new NpgsqlParameter("where_clause", whereClause),
                    new NpgsqlParameter("limit_clause", limitClause)).ToList();


                // The count wraps the same function with an empty limit clause, so it counts every
                // matching row rather than just the current page.
                var rowCount = db.Database.SqlQuery<int>("select count(*) from mag_search_product(@company_id, @where_clause, @limit_clause)",
                    new NpgsqlParameter("company_id", companyID),
                    new NpgsqlParameter("where_clause", whereClause),
                    new NpgsqlParameter("limit_clause", "")).ToList()[0];

                int remainder = 0;
                // Integer division plus one for any remainder: 45 rows at pageSize 20 gives 2,
                // remainder 5, so 3 pages. Only the remainder out value of DivRem is used.
                int totalPages = rowCount / Convert.ToInt32(Paging.pageSize);
                Math.DivRem(rowCount, Convert.ToInt32(Paging.pageSize), out remainder);
                if (remainder > 0)
                {
                    totalPages += 1;
                }

                if (lstData != null)
                {
                    // Rows are handled as dynamic so last_update can be read and reassigned. Each
                    // non-null value is converted from UTC to the logged-in user's timezonecode in
                    // place.
                    foreach (dynamic obj in lstData)
                    {
                        if (obj.last_update != null)
                        {
                            obj.last_update = new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, obj.last_update);
                        }
                    }
                }

                return new
                {
                    TotalPages = totalPages,
                    TotalRows = rowCount,
                    List = lstData
                };

            }
            catch (Exception ex)
            {
                // The log entry appends the filter list to the exception message; the caller only
                // sees null.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:Users", "Filters" + Paging.filter);
                return null;
            }

        }
        #endregion

        #region
        public object SearchCATQuestionChoices(LoginInfo LoginUser, PagingQuery Paging, string language = "en", string id = "")
        {
            try
            {
                // The id argument becomes the initial WHERE text, which FiltersAndWhere can
                // extend; it is used only when filters are present.
                string where = id;
                object lstData;
                dynamic filters = new ExpandoObject();
                int intTotalCount;
                var searchRepository = new CATQuestionChoiceRepository(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", "name");
                var pagingparms = new PagingParams<string>
                {
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    orderByColumns = new List<string> { Paging.SortFieldOr(string.Empty) },
                    orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
                };

                if (Paging.filter.Count > 0)
                {
                    FiltersAndWhere(ref filters, ref where, Paging);

                    lstData = searchRepository.GetData(filters, where, pagingParams: pagingparms);

                    intTotalCount = searchRepository.GetTotalCount(filters, where, pagingParams: pagingparms);
                }
                else
                {
                    intTotalCount = searchRepository.GetTotalCount(pagingParams: pagingparms);
                    lstData = searchRepository.GetData(pagingParams: pagingparms).ToList();
                }



                // Same ceiling page count as the Google review search: 7 rows at pageSize 5 gives
                // (7 + 4) / 5 = 2.
                return new
                {
                    TotalPages = (intTotalCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize),
                    TotalRows = intTotalCount,
                    List = lstData
                };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchQuestionnaireQuestionChoices", "");
                return null;
            }
        }

        public object SearchTempCATQuestionChoices(LoginInfo LoginUser, PagingQuery Paging, string language = "en", string id = "")
        {
            try
            {
                string where = id;
                object lstData;
                dynamic filters = new ExpandoObject();
                // The is_deleted filter is added to the caller's own list before the count check,
                // so the filtered branch below always runs. Calling again with the same
                // PagingQuery adds the filter a second time.
                Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
                int intTotalCount;
                var searchRepository = new Temp_CATQuestionChoiceRepository(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", "name");
                var pagingparms = new PagingParams<string>
                {
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    orderByColumns = new List<string> { Paging.SortFieldOr(string.Empty) },
                    orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
                };

                if (Paging.filter.Count > 0)
                {
                    FiltersAndWhere(ref filters, ref where, Paging);

                    lstData = searchRepository.GetData(filters, where, pagingParams: pagingparms);

                    intTotalCount = searchRepository.GetTotalCount(filters, where, pagingParams: pagingparms);
                }
                else
                {
                    intTotalCount = searchRepository.GetTotalCount(pagingParams: pagingparms);
                    lstData = searchRepository.GetData(pagingParams: pagingparms).ToList();
                }



                // The page count uses ceiling division and the same pageSize, so the total matches
                // the filtered count returned by the repository.
                return new
                {
                    TotalPages = (intTotalCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize),
                    TotalRows = intTotalCount,
                    List = lstData
                };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchTempCATQuestionChoices", "");
                return null;
            }
        }
        #endregion
    }
}
