/*
 * Serves paged search results for the rewards area, and each method returns an anonymous object
 * with pageCount, count and Records. The two search methods scope the caller's PagingQuery to one
 * company and to non-deleted rows. They turn it into where text and parameters through
 * CATFilterAndWhere, then pass those and the same paging settings to a repository for both the
 * page and the total. The two transaction-list methods instead append the company id, order and
 * LIMIT/OFFSET to fixed SQL strings run on the entity context, and return null after logging when
 * anything throws. Caller-supplied sort columns go through SafeSortColumn on every path.
 */
using BTInfra.Data;
using System;
using System.Collections.Generic;
using RestSharp;
using System.Linq;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Services.CAT;
using SELMELIN.POCOs;
using System.Configuration;
using System.Data;
using System.Data.Entity;
using System.Linq.Dynamic;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;
using System.Dynamic;
using Dapper;
using Npgsql;
using POCO = SELMELIN.POCOs;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.POCOs.MyWallet.RewardTransaction;
using SELMELIN.Data.Repositories.Classes.Magazine;
using SELMELIN.POCOs.Magazine;
using SELMELIN.POCOs.MarketPlaceItem;
using SELMELIN.Data.Repositories.Classes.MarketPlaceItem;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        //Start - [Use search engine and get result]

        public object SearchRewardTypeGroup(PagingQuery Paging, int companyID)
        {
            string Sql = string.Empty;
            dynamic Records = 0;
            dynamic Exdo = new ExpandoObject { };
            int totalrecords;

            // Both nodes are appended to the caller's own filter list, so reusing one PagingQuery
            // for a second call adds them again. They restrict results to companyID and to rows
            // whose is_deleted is false.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            var repo = new SELMELIN.Data.Repositories.Classes.CAT.RewardTypeGroupRepository(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", "category_id");
            // Sort falls back to id when no sortField is given. Direction is descending when
            // sortOrder is empty or exactly "DESC" and ascending for any other value, so
            // lower-case "desc" sorts ascending. Int32.Parse throws on non-numeric pageIndex or
            // pageSize text.
            var pagingParams = new PagingParams<string>()
            {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string> { string.IsNullOrEmpty(Paging.sortField) ? "id" : SafeSortColumn(Paging.sortField.Trim()) },
                orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder) ? 1 : (Paging.sortOrder == "DESC" ? 1 : 0)) == 1 ? true : false
            };

            if (Paging.filter.Count > 0)
            {
                // Exdo and Sql are filled by reference, and the same pair goes to both GetData and
                // GetTotalCount, so the page and the total are computed under one filter.
                CATFilterAndWhere.FiltersAndWhere(ref Exdo, ref Sql, Paging);
                Records = repo.GetData(Exdo, Sql, pagingParams: pagingParams);
                totalrecords = repo.GetTotalCount(Exdo, Sql, pagingParams: pagingParams);

            }
            else
            {
                totalrecords = repo.GetTotalCount(null, pagingParams: pagingParams);
                Records = repo.GetData(null, pagingParams: pagingParams).ToList();

            }
            // Rounds up: 45 records with pageSize 10 gives (45 + 9) / 10 = 5 pages. A pageSize of
            // 0 throws DivideByZeroException, which this method does not catch.
            int pageCount = (totalrecords + Int32.Parse(Paging.pageSize) - 1) / Int32.Parse(Paging.pageSize);

            return new { pageCount = pageCount, count = totalrecords, Records };
        }
        /// <summary>
        /// Same steps as SearchRewardTypeGroup, with MarketPlaceItemRepository as the data source.
        /// </summary>
        public object SearchMarketPlaceItem(PagingQuery Paging, int companyID)
        {
            string Sql = string.Empty;
            dynamic Records = 0;
            dynamic Exdo = new ExpandoObject { };
            int totalrecords;

            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            var repo = new MarketPlaceItemRepository(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", "category_id");
            var pagingParams = new PagingParams<string>()
            {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string> { string.IsNullOrEmpty(Paging.sortField) ? "id" : SafeSortColumn(Paging.sortField.Trim()) },
                orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder) ? 1 : (Paging.sortOrder == "DESC" ? 1 : 0)) == 1 ? true : false
            };

            if (Paging.filter.Count > 0)
            {
                CATFilterAndWhere.FiltersAndWhere(ref Exdo, ref Sql, Paging);
                Records = repo.GetData(Exdo, Sql, pagingParams: pagingParams);
                totalrecords = repo.GetTotalCount(Exdo, Sql, pagingParams: pagingParams);

            }
            else
            {
                totalrecords = repo.GetTotalCount(null, pagingParams: pagingParams);
                Records = repo.GetData(null, pagingParams: pagingParams).ToList();

            }
            int pageCount = (totalrecords + Int32.Parse(Paging.pageSize) - 1) / Int32.Parse(Paging.pageSize);

            return new { pageCount = pageCount, count = totalrecords, Records };
        }
        //End - [Use search engine and get result]

        public object GetTempRewardTransactionList(PagingQuery Paging, int companyID)
        {
            try
            {

                string filter = "";
                string orderby = " ";
                // A null sortField throws here and ends in the catch below, which returns null. An
                // empty or blank one leaves orderby as a single space, so no ORDER BY is added.
                // The trailing ", id" keeps rows with equal sort values in a fixed order from page
                // to page.
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    orderby = " ORDER BY " + SafeSortColumn(Paging.sortField.ToString().Trim()) + " " + SafeSortOrder(Paging.sortOrder) + ", id  ";
                }

                string sql_data = "";
                sql_data += companyID.ToString();
                sql_data = sql_data + filter + orderby;
                // pageIndex is 1-based: pageSize 10 with pageIndex 3 gives OFFSET 20, skipping the
                // first two pages. pageIndex 0 gives a negative OFFSET, which PostgreSQL rejects,
                // so the catch returns null.
                sql_data = sql_data + " LIMIT " + Convert.ToInt32(Paging.pageSize) + " OFFSET " + (Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1)) + "";


                string sql_total = "";
                sql_total += companyID.ToString();
                // The count text gets only the company id and filter, with no ORDER BY or LIMIT,
                // so count(*) covers every matching row rather than one page.
                sql_total = sql_total + filter;

                // sql_data begins with the company id because this query text ends at
                // "det.company_id = ". The ORDER BY and LIMIT/OFFSET follow that id, each after a space.
                List<RewardTransactionDetailDetail> dataModel = db.Database.SqlQuery<RewardTransactionDetailDetail>("select det.id id,det.mywallet_reward_trans_header_id, det.wallet_id, det.reward_type_id, p.username as user, reward.title as rewardtype, det.reward_value, det.transaction_status_id, det.approval_status_id, det.comment from mywallet_reward_trans_detail_temp det inner join person p on p.person_id = det.wallet_id inner join mywallet_reward_type_header reward on reward.id = det.reward_type_id WHERE det.is_deleted = false and det.company_id = " + sql_data + " ").ToList();
                List<int> totaldataModel = db.Database.SqlQuery<int>("SELECT count(*) from mywallet_reward_trans_detail_temp WHERE is_deleted = false and company_id = " + sql_total + " ").ToList();

                // count(*) yields exactly one row, so index 0 holds the total.
                int totalItems = totaldataModel[0];
                int remainder = 0;
                // Integer division plus one extra page for any remainder: 45 items at size 10
                // gives 4 with remainder 5, so 5 pages. Size 0 throws and the method returns null.
                int pageCount = totalItems / Convert.ToInt32(Paging.pageSize);
                Math.DivRem(totalItems, Convert.ToInt32(Paging.pageSize), out remainder);
                if (remainder > 0)
                {
                    pageCount++;
                }

                return new { pageCount = pageCount, count = totalItems, Records = dataModel };

            }
            catch (Exception ex)
            {
                // Callers receive null rather than an exception and must check for it before
                // reading pageCount or Records.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:GetTempRewardTransactionList", "Filters" + Paging.filter);
                return null;
            }

        }

        /// <summary>
        /// Builds its query text, pages and counts in the same steps as
        /// GetTempRewardTransactionList.
        /// </summary>
        public object GetRewardTransactionList(PagingQuery Paging, int companyID)
        {
            try
            {
                string filter = "";
                string orderby = " ";
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    orderby = " ORDER BY " + SafeSortColumn(Paging.sortField.ToString().Trim()) + " " + SafeSortOrder(Paging.sortOrder) + ", id  ";
                }

                string sql_data = "";
                sql_data += companyID.ToString();
                sql_data = sql_data + filter + orderby;
                // As above, OFFSET is pageSize times (pageIndex - 1), so page 1 starts at row 0.
                sql_data = sql_data + " LIMIT " + Convert.ToInt32(Paging.pageSize) + " OFFSET " + (Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1)) + "";


                string sql_total = "";
                sql_total += companyID.ToString();
                sql_total = sql_total + filter;

                List<RewardTransactionDetailDetail> dataModel = db.Database.SqlQuery<RewardTransactionDetailDetail>("select det.id id,det.mywallet_reward_trans_header_id, det.wallet_id, det.reward_type_id, p.username as user, reward.title as rewardtype, det.reward_value, det.transaction_status_id, det.approval_status_id, det.comment from mywallet_reward_trans_detail_temp det inner join person p on p.person_id = det.wallet_id inner join mywallet_reward_type_header reward on reward.id = det.reward_type_id WHERE det.is_deleted = false and det.company_id = " + sql_data + " ").ToList();
                List<int> totaldataModel = db.Database.SqlQuery<int>("SELECT count(*) from mywallet_reward_trans_detail_temp WHERE is_deleted = false and company_id = " + sql_total + " ").ToList();

                int totalItems = totaldataModel[0];
                int remainder = 0;
                int pageCount = totalItems / Convert.ToInt32(Paging.pageSize);
                Math.DivRem(totalItems, Convert.ToInt32(Paging.pageSize), out remainder);
                if (remainder > 0)
                {
                    pageCount++;
                }

                return new { pageCount = pageCount, count = totalItems, Records = dataModel };

            }
            catch (Exception ex)
            {
                // The entry names this method, so failures in the two list methods can be told
                // apart in the log.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:GetRewardTransactionList", "Filters" + Paging.filter);
                return null;
            }


        }

        private static string SafeSortColumn(string column)
        {
            // Accepts names that begin with a letter or underscore, followed by letters, digits,
            // underscores or dots. For example, "det.reward_value" passes, while "id desc" or
            // "id;" becomes "id". The result is concatenated straight into SQL text, so only this
            // shape of name reaches a query.
            return Regex.IsMatch(column, "^[A-Za-z_][A-Za-z0-9_.]*$") ? column : "id";
        }

    }
}
