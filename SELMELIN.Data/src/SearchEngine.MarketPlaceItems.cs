/*
 * Runs a paged, filtered search over marketplace items for one company and returns the page of
 * items with the total item and page counts. Each filter adds an SQL condition, and that one
 * condition string serves both the page query and the count query. The count query reuses the page
 * query's parameter array, so its placeholder indexes line up. Any exception is logged and the
 * method returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs;
using SELMELIN.Data.Entity;
using Binarytree.Data.Extenders;
using SELMELIN.POCOs.Tasks;
using SELMELIN.POCOs.MarketPlaceItem;
using SELMELIN.Data.EntityModels;
using System.Data.Entity;
using Npgsql;
using System.Text.RegularExpressions;
using SELMELIN.POCOs.ScorecardsNew;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        public object SearcMarketPlaceItem(PagingQuery Paging, int companyID)
        {
            try
            {
                String whereQuery = "";
                bool isMultipleCategory = false;
                var parameters = new List<object>();
                foreach (var filter in Paging.filter)
                {
                    // A leading "*" becomes "%" and the rest is lowercased. A like filter then
                    // wraps it again, so "*Abc" becomes "%%abc%".
                    if (filter.value.IndexOf("*") == 0)
                        filter.value = "%" + filter.value.Substring(1).ToLower();

                    switch (filter.key)
                    {
                        case "title":
                            if (filter.mark == "like")
                            {
                                // The placeholder index is taken before the value is added, so {n}
                                // is the value's position in the array passed to SqlQuery. Filters
                                // with unknown keys or other marks add nothing.
                                whereQuery += " and LOWER(title) like {" + parameters.Count + "}";
                                parameters.Add("%" + filter.value.ToLower() + "%");
                            }
                            break;
                        case "item_full_title":
                            if (filter.mark == "like")
                            {
                                whereQuery += " and LOWER(item_full_title) like {" + parameters.Count + "}";
                                parameters.Add("%" + filter.value.ToLower() + "%");
                            }
                            break;
                        case "item_code":
                            if (filter.mark == "like")
                            {
                                whereQuery += " and LOWER(item_code) like {" + parameters.Count + "}";
                                parameters.Add("%" + filter.value.ToLower() + "%");
                            }
                            break;
                        case "description":
                            if (filter.mark == "like")
                            {
                                whereQuery += " and LOWER(description) like {" + parameters.Count + "}";
                                parameters.Add("%" + filter.value.ToLower() + "%");
                            }
                            break;
                        case "item_group_id":
                            // The value is converted before the mark is checked. A non-numeric
                            // value throws, and the method then returns null even when the mark is
                            // not "equals". The parsed integer goes straight into the SQL text.
                            var item_group_id = Convert.ToInt32(filter.value);
                            if (filter.mark == "equals")
                            {
                                whereQuery += " and item_group_id = " + item_group_id + " ";
                            }
                            break;
                        case "item_family_id":
                            var item_family_id = Convert.ToInt32(filter.value);
                            if (filter.mark == "equals")
                            {
                                whereQuery += " and item_family_id = " + item_family_id + " ";
                            }
                            break;
                        case "item_subfamily_id":
                            var item_subfamily_id = Convert.ToInt32(filter.value);
                            if (filter.mark == "equals")
                            {
                                whereQuery += " and item_subfamily_id = " + item_subfamily_id + " ";
                            }
                            break;
                        case "item_category_id":
                            var item_category_id = Convert.ToInt32(filter.value);
                            if (filter.mark == "equals")
                            {
                                whereQuery += " and item_category_id = " + item_category_id + " ";
                            }
                            // This is set for any mark, so a category filter always switches the
                            // search to the multiple-category view.
                            isMultipleCategory = true;
                            break;
                    }
                }
                var orderQuery = " ORDER BY id ";
                // Only a sort field shaped like a plain identifier is placed in ORDER BY. Anything
                // else keeps the default sort by id. Any sort order other than "desc" gives ASC.
                if (Paging.sortField.ToString().Trim().Length > 0 && Regex.IsMatch(Paging.sortField.ToString().Trim(), "^[A-Za-z_][A-Za-z0-9_]*$"))
                {
                    var sortOrder = Convert.ToString(Paging.sortOrder).Trim().ToLower() == "desc" ? "DESC" : "ASC";
                    orderQuery = " ORDER BY " + Paging.sortField.ToString().Trim() + " " + sortOrder;
                }
                String query = "";
                // The company id continues the "company_id = " predicate written at the end of the
                // select text. For company 7 with one title filter this gives "7 and LOWER(title)
                // like {0} ORDER BY id LIMIT ...".
                query += companyID.ToString();
                query += whereQuery + orderQuery;
                // pageIndex is 1-based: a page size of 20 and page index 3 give OFFSET 40.
                query += " LIMIT " + Convert.ToInt32(Paging.pageSize) + " OFFSET " + Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1);
                String queryCount = "";
                // The count uses the same conditions without ORDER BY or LIMIT, so it counts every
                // match, not just one page.
                queryCount += companyID.ToString();
                queryCount += whereQuery;
                String viewName = "";
                if (isMultipleCategory == false)
                {
                    viewName = "marketplace_item_view";
                }
                else if (isMultipleCategory == true)
                {
                    viewName = "marketplace_item_multiple_category_view";
                }
                var listVar = db.Database.SqlQuery<MarketPlaceItem>("select * from " + viewName + " where is_deleted = false and company_id = " + query + "", parameters.ToArray()).ToList();
                var count = db.Database.SqlQuery<int>("select count(*) from " + viewName + " where is_deleted = false and company_id = " + queryCount + "", parameters.ToArray()).ToList()[0];
                int pages = 0;
                // Rounds the page count up: 45 items at 20 per page give 2, remainder 5, so 3
                // pages. A page size of zero throws here and the method returns null.
                int pgcount = count / Convert.ToInt32(Paging.pageSize);
                Math.DivRem(count, Convert.ToInt32(Paging.pageSize), out pages);

                if (pages > 0)
                {
                    pgcount++;
                }
                return new
                {
                    pages_count = pgcount,
                    items_count = count,
                    items = listVar
                };
            }
            catch (Exception ex)
            {
                // The collection is concatenated straight onto the "Filters" text in the log
                // entry.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearcMarketPlaceItem", "Filters" + Paging.filter);
                return null;
            }
        }
    }
}
