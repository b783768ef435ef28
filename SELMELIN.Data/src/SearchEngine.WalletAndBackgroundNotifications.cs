/*
 * Paged search over background notifications, wallet products, batch imports and member-segment
 * members, each scoped to one company, returning the page's rows and the page and row counts, or
 * null after logging any exception. Background notifications and batch imports turn the caller's
 * filter nodes into repository or extender queries, while wallet products and member segments
 * build SQL text from filter nodes. Client sort columns pass through the sort helpers at the end
 * before entering an ORDER BY. Several methods append company and deletion filters to the caller's
 * PagingQuery, so that object is changed after the call.
 */
using Dapper;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Repositories.Classes.MobileApp;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Magazine.Products;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web.Script.Serialization;
using System.Web.Security;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        #region [ Background Notification ]

        /// <summary>
        /// SearchBackgroundNotification.
        /// </summary>
        /// <param name="Paging"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public object SearchBackgroundNotification(PagingQuery Paging, int companyID, LoginInfo loginInfo)
        {
            try
            {
                var whereClause = string.Empty;
                dynamic items;
                dynamic queryParams = new System.Dynamic.ExpandoObject();

                // Both date-range keys collapse to the single column name, so the from and to
                // bounds end up as two filter nodes on published_date, each keeping its own mark.
                if (Paging.filter.Count > 0)
                {
                    foreach (FilterNode node in Paging.filter)
                    {
                        if (node.key == "published_date_from")
                        {
                            node.key = "published_date";
                        }
                        if (node.key == "published_date_to")
                        {
                            node.key = "published_date";
                        }
                    }
                }

                // These two nodes are added to the caller's list itself, so every query is scoped
                // to the company and to rows not marked deleted.
                Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
                Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

                // Event date bounds arrive in the user's local time and are shifted to UTC, then
                // cut to a short date string; blank values are left untouched.
                foreach (FilterNode node in Paging.filter)
                {
                    if (node.key.ToLower() == "event_date_from" && !string.IsNullOrWhiteSpace(node.value))
                    {
                        node.value = new TimeZoneConverter().ConvertTimeToUtc(loginInfo.timezonecode, Convert.ToDateTime(node.value)).Value.ToShortDateString();
                    }
                    if (node.key.ToLower() == "event_date_to" && !string.IsNullOrWhiteSpace(node.value))
                    {

                        node.value = new TimeZoneConverter().ConvertTimeToUtc(loginInfo.timezonecode, Convert.ToDateTime(node.value)).Value.ToShortDateString();
                    }
                }

                // The last argument names the repository's key column; the connection comes from
                // the PgSqlServices connection string with the Npgsql provider.
                var BackgroundNotifications = new BackgroundNotificationRepository(System.Configuration.ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", "category_id");
                // Paging numbers come as strings and int.Parse throws on bad input, which lands in
                // the catch and yields null; an empty sort order means descending.
                var pagingParams = new BTInfra.Data.PagingParams<string>
                {
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    orderByColumns = new List<string> { Paging.SortFieldOr("id") },
                    orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : (Paging.sortOrder == "DESC" ? true : false)
                };

                int totalcount;

                // The filter list holds at least the two scoping nodes added above at this point,
                // so the filtered path with a generated where clause is the one taken.
                if (Paging.filter.Count > 0)
                {
                    this.FiltersAndWhere(ref queryParams, ref whereClause, Paging);
                    items = BackgroundNotifications.GetData(queryParams, whereClause, pagingParams: pagingParams);
                    totalcount = BackgroundNotifications.GetTotalCount(queryParams, whereClause, pagingParams: pagingParams);
                }
                else
                {
                    totalcount = BackgroundNotifications.GetTotalCount(null, pagingParams);
                    items = BackgroundNotifications.GetData(null, pagingParams).ToList();
                }

                // Ceiling division: 25 rows with a page size of 10 gives (25 + 9) / 10 = 3 pages.
                var TotalPages = (totalcount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize);

                return new { totalPages = TotalPages, totalRows = totalcount, items = items };

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:Users", "Filters" + Paging.filter);

                return null;
            }
        }

        #endregion

        #region [ MyWallet ] 

        #region  MywalletProductSearch
        public object MYwalletProducts(PagingQuery Paging, int companyID, LoginInfo loginInfo)
        {
            try
            {
                string whereClause = "";
                // Each filter node can append one AND condition; keys other than name, category_id
                // and status are ignored.
                foreach (FilterNode node in Paging.filter)
                {
                    // A leading asterisk turns into a SQL wildcard and the rest is lowercased, so
                    // "*Gold" becomes "%gold".
                    if (node.value.IndexOf("*") == 0)
                        node.value = "%" + node.value.Substring(1).ToLower();
                    switch (node.key)
                    {
                        case "name":
                            if (node.mark == "like")
                            {
                                // Underscores are escaped with a backslash so LIKE matches them
                                // literally instead of as a single-character wildcard.
                                if (node.value.Contains("_"))
                                {
                                    node.value = node.value.Replace("_", "\\_");
                                }
                                // A purely numeric name search is treated as a product id lookup
                                // instead of a name match.
                                if (int.TryParse(node.value, out int id))
                                {
                                    whereClause += " and p.id = " + id;
                                }
                                else
                                {
                                    // The clause is later wrapped in a single-quoted string
                                    // argument, so quotes are doubled twice: the outer quoting
                                    // halves '''' to '' and ''%'' to '%', leaving a valid inner
                                    // literal.
                                    whereClause += " and LOWER(p.name) like ''%" + node.value.ToLower().Replace("'", "''''") + "%''";
                                }
                            }
                            break;
                        case "category_id":
                            // The value is converted before the mark is checked, so a non-numeric
                            // category throws even when the mark is not "equals".
                            int CategoryId = Convert.ToInt32(node.value);
                            if (node.mark == "equals")
                                whereClause += " and mpc.product_category_id = " + CategoryId + " ";
                            break;
                        case "status":
                            int status = Convert.ToInt32(node.value);
                            if (node.mark == "equals")
                                whereClause += " and p.status = " + status;

                            break;
                    }
                }

                string orderby = " ORDER BY id ";
                // A client sort column is used only if it passes the name pattern; id is added as
                // a tiebreaker so paging order stays stable among equal sort values.
                if (Paging.sortField.ToString().Trim().Length > 0 && IsSafeSortColumn(Paging.sortField.ToString().Trim()))
                {
                    orderby = "ORDER BY " + Paging.sortField.ToString().Trim() + " " + SafeSortDirection(Paging.sortOrder) + ", id  ";
                }
                // The function takes three arguments: company id, a quoted where-plus-order
                // string, and a quoted limit clause.
                string strsearch = "";
                strsearch += companyID.ToString();
                strsearch += ",'" + whereClause + orderby + "'";
                // pageIndex is one-based: page size 20 and page index 3 give OFFSET 40.
                strsearch += ",' LIMIT " + Paging.pageSize + " OFFSET " + Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1) + "'";

                string strsearchAll = "";
                strsearchAll += companyID.ToString();
                strsearchAll += ",'" + whereClause + orderby + "'";
                // The count call passes an empty third argument, so the count covers all matching
                // rows instead of one page.
                strsearchAll += ", '' ";

                List<ProductDetail> myProductTemp = db.Database.SqlQuery<ProductDetail>("select * from mywallet_search_product(" + strsearch + ")").ToList();
                int totalRows = db.Database.SqlQuery<int>("select count(*) from mywallet_search_product(" + strsearchAll + ")").ToList()[0];
                int pageOdd = 0;
                // Integer division plus a remainder check is a ceiling: 45 rows with page size 20
                // gives 2 pages plus 1 for the remaining 5, so 3.
                int totalPage = totalRows / Convert.ToInt32(Paging.pageSize);


                Math.DivRem(totalRows, Convert.ToInt32(Paging.pageSize), out pageOdd);
                if (pageOdd > 0)
                    totalPage++;


                // Stored last_update values are in UTC and are shifted to the user's time zone
                // before being returned.
                if (myProductTemp != null)
                {
                    foreach (dynamic item in myProductTemp)
                    {
                        if (item.last_update != null)
                        {
                            item.last_update = new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, item.last_update);
                        }
                    }
                }
                return new { totalPages = totalPage, totalRows = totalRows, items = myProductTemp };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:MYwalletProducts", "Filters" + Paging.filter);

                return null;
            }
        }
        #endregion

        #region  CartTotal 

        public List<POCOs.MyWallet.Product.MyWalletProductCart> CartTotal(int companyID, int personID)
        {
            // Builds a cart repository on the PgSqlServices connection with ticket_id as its key
            // column and returns its totals for the company and person.
            var TicketProductRepository = new SELMELIN.Data.Repositories.Classes.MyWallet.Product.MyWalletProductCartRepository(System.Configuration.ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", "ticket_id");
            return TicketProductRepository.CartTotal(companyID, personID);
        }


        #endregion

        #region TimeZone 

        /// <summary>
        /// Reads the date as wall-clock time in the user's zone and returns the same instant in
        /// UTC; FindSystemTimeZoneById throws if the code is not a known zone id.
        /// </summary>
        private DateTime ChangeTimeZoneToUTC(LoginInfo loginInfo, DateTime date)
        {
            TimeZoneInfo TZI = TimeZoneInfo.FindSystemTimeZoneById(loginInfo.timezonecode);
            date = DateTime.SpecifyKind(date, DateTimeKind.Unspecified);     //don't remove this, Converttimetoutc will convert s+9 sec to s. 
            // With an Unspecified kind, TimeZoneInfo.ConvertTimeToUtc treats the value as time in
            // the given zone; a Local or Utc kind that does not match the zone makes it throw
            // instead.
            date = TimeZoneInfo.ConvertTimeToUtc(date, TZI);

            return date;
        }

        #endregion
        #endregion

        #region [ PYABatchImport ]
        /// <summary>
        /// SearchPYABatchImport.
        /// </summary>
        /// <param name="Paging"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public object SearchPYABatchImport(PagingQuery Paging, int companyID)
        {
            try
            {
                // Defaults to ascending batch_id; a non-blank sort field replaces it, descending
                // only when the order reads DESC in any case.
                var sortNodes = new List<Binarytree.Data.Extenders.SortNode> { new Binarytree.Data.Extenders.SortNode { key = "batch_id", order = Binarytree.Data.Enums.dbSortDirection.Asc } };

                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sortNodes = new List<Binarytree.Data.Extenders.SortNode> { new Binarytree.Data.Extenders.SortNode { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? Binarytree.Data.Enums.dbSortDirection.Desc : Binarytree.Data.Enums.dbSortDirection.Asc } };
                }

                Paging.filter.Add(new FilterNode { key = "company_id", mark = "equals", value = companyID.ToString() });
                Paging.filter.Add(new FilterNode { key = "is_deleted", mark = "equals", value = "false" });

                // totalPages is forced to at least 1; every numeric paging field is parsed from a
                // string and throws on non-numeric input.
                var paging = new Binarytree.Data.Extenders.PagingExtender
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode { key = f.key, value = f.value, mark = f.mark }).ToList(),
                    sort = sortNodes,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };
                dynamic items = new System.Dynamic.ExpandoObject();

                // The using block disposes the executor once the select returns; the result is
                // returned as is, not wrapped with page counts.
                using (var sql = new Binarytree.Data.SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    items = sql.Select<SELMELIN.POCOs.PYABatchImport>(paging.GetExtender<POCOs.PYABatchImport>(Binarytree.Data.Enums.dbType.PostgreSQL), false);
                }
                return items;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchPYABatchImport", "");

                return null;
            }
        }
        #endregion

        #region [ MemberSegmentList ]

        /// <summary>
        /// GetMemberSegmentList
        /// </summary>
        /// <param name="Paging"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public object GetMemberSegmentList(PagingQuery Paging, int companyID)
        {
            try
            {
                string whereClause = "";

                // Only member_segment_id filters are honoured; its value is converted before the
                // mark check, so a non-numeric id throws.
                foreach (FilterNode node in Paging.filter)
                {
                    switch (node.key)
                    {
                        case "member_segment_id":
                            int message_id = Convert.ToInt32(node.value);
                            if (node.mark == "equals")
                                whereClause += " and pmsm.member_segment_id = " + message_id + " ";
                            break;
                    }
                }

                // Without a valid sort column no ORDER BY is emitted, so the row order of each
                // page is left to the database.
                string orderby = " ";
                if (Paging.sortField.ToString().Trim().Length > 0 && IsSafeSortColumn(Paging.sortField.ToString().Trim()))
                {
                    orderby = " ORDER BY " + Paging.sortField.ToString().Trim() + " " + SafeSortDirection(Paging.sortOrder) + ", id  ";
                }
                // The company id goes directly after "pmsm.company_id =" in the query, and the
                // where conditions, order and limit follow it as plain SQL text.
                string strsearch = "";
                strsearch += companyID.ToString();
                strsearch += whereClause + orderby;
                strsearch += " LIMIT " + Paging.pageSize + " OFFSET " + Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1);

                string strsearchAll = "";
                strsearchAll += companyID.ToString();
                strsearchAll += whereClause;

                // Inner joins drop segment members that have no matching person or no matching
                // title row.
                List<SELMELIN.POCOs.Magazine.MyProductMemberSegmentMemberDetail> getresult = db.Database.SqlQuery<SELMELIN.POCOs.Magazine.MyProductMemberSegmentMemberDetail>
                    ("SELECT st.title_description AS title , p.first_name, p.last_name, pmsm.member_id, p.email , p.username " +
                     "FROM mag_my_product_member_segment_member pmsm " +
                     "INNER JOIN person p ON pmsm.member_id = p.person_id " +
                     "INNER JOIN sys_title st ON p.title = st.title_id " +
                     "WHERE pmsm.company_id = " + strsearch + " ").ToList();

                // Same joins and conditions as the page query but without ordering or limit, so it
                // counts every matching member.
                int result = db.Database.SqlQuery<int>
                    ("SELECT count(*) " +
                     "FROM mag_my_product_member_segment_member pmsm " +
                     "INNER JOIN person p ON pmsm.member_id = p.person_id " +
                     "INNER JOIN sys_title st ON p.title = st.title_id " +
                     "WHERE pmsm.company_id = " + strsearchAll + " ").ToList()[0];

                int pageOdd = 0;
                int totalPage = result / Convert.ToInt32(Paging.pageSize);
                Math.DivRem(result, Convert.ToInt32(Paging.pageSize), out pageOdd);

                if (pageOdd > 0)
                    totalPage++;

                return new { totalPages = totalPage, totalRows = result, items = getresult };

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:GetMemberSegmentList", "Filters" + Paging.filter);

                return null;
            }
        }
        #endregion

        #region [ Sort Helpers ]

        /// <summary>
        /// Accepts identifiers that start with a letter or underscore and contain only letters,
        /// digits, underscores and dots: "p.name" passes, while "name desc" fails on the space.
        /// </summary>
        private static bool IsSafeSortColumn(string sortField)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(sortField, @"^[A-Za-z_][A-Za-z0-9_\.]*$");
        }

        /// <summary>
        /// Normalises the direction to DESC or ASC in any letter case; any other value, null
        /// included, returns an empty string, leaving PostgreSQL's default ascending order.
        /// </summary>
        private static string SafeSortDirection(string sortOrder)
        {
            if (string.Equals(sortOrder, "DESC", StringComparison.OrdinalIgnoreCase))
                return "DESC";
            if (string.Equals(sortOrder, "ASC", StringComparison.OrdinalIgnoreCase))
                return "ASC";
            return "";
        }

        #endregion
    }
}
