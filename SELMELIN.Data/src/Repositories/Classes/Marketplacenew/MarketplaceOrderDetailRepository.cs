/*
 * Stores marketplace order line items in market_place_order_detail, building on the Dapper base
 * repository whose Insert and Update run the SQL properties defined here. The lookups filter by
 * company and leave out soft-deleted rows; one of them reads the order header table
 * market_place_order instead of the line table. Both upsert methods stamp the audit fields the
 * same way. Only UpsertMarketplaceOrderDetail checks that an existing line belongs to the caller's
 * company before updating it.
 */
using SynoTo.Data.Dapper;
using SELMELIN.POCOs.MarketplaceNew;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.Marketplacenew
{
    public class MarketplaceOrderDetailRepository : DapperRepository<MarketplaceOrderDetail>
    {
        public MarketplaceOrderDetailRepository(
            string connstr,
            string providerName,
            string keyColumn
        ) : base(connstr, providerName, keyColumn) { }

        public MarketplaceOrderDetailRepository(
            DapperContext ctx,
            string keyColumn
        ) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // Carries only {where} and {orderby} placeholders, so selects through the base
                // class are not paged.
                return @"SELECT	* FROM market_place_order_detail {where} {orderby};";
            }
        }

        public override string insertSql
        {
            get
            {
                // Unlike the review insert, the timestamps and is_deleted are taken from the
                // entity, so the values set by the upsert methods are the ones stored.
                return @"INSERT INTO market_place_order_detail(
                            market_place_order_id,
                            item_id,
                            quantity,
                            unit_price,
                            create_date,
                            create_user, 
                            last_update,
                            last_user,
                            company_id,
                            is_deleted
                            )
						VALUES (
                            :market_place_order_id,
                            :item_id, 
                            :quantity,
                            :unit_price,
                            :create_date,
                            :create_user,
                            :last_update,
                            :last_user,
                            :company_id,
                            :is_deleted
                            )
                        RETURNING *;";
            }
        }
        public override string updateSql
        {
            get
            {
                // create_date, create_user and company_id are not in the SET list, so an update
                // keeps the row's original creator and company.
                return @"UPDATE market_place_order_detail
                            SET market_place_order_id=:market_place_order_id,
                            item_id=:item_id,
                            quantity=:quantity,
                            unit_price=:unit_price,
                            last_update=:last_update,
                            last_user=:last_user,
                            is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING *;";
            }
        }
        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM market_place_order_detail WHERE id=:id;";
            }
        }
        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM market_place_order_detail {where};";
            }
        }

        /// <summary>
        /// Reads the order header from market_place_order, not a line: detail_id is matched against
        /// the header's id. It returns null when the order is missing, deleted or belongs to
        /// another company.
        /// </summary>
        public MarketplaceOrder_Detail GetMarketplaceOrderDetail(int detail_id, int companyID)
        {
            var strsql = string.Format(@"SELECT * FROM market_place_order WHERE is_deleted = false AND id = {0} AND company_id = {1};",
                                        detail_id,
                                        companyID);
            return QueryContext<MarketplaceOrder_Detail>(strsql).FirstOrDefault();
        }

        /// <summary>
        /// detail_id is used as the order id and matched against market_place_order_id, giving
        /// every non-deleted line of that order in the company, or an empty list.
        /// </summary>
        public List<MarketplaceOrderDetail_Detail> GetOrderItemDetailByOrderId(int detail_id, int companyID)
        {
            var strsql = string.Format(@"SELECT * FROM market_place_order_detail WHERE is_deleted = false AND market_place_order_id = {0} AND company_id = {1};",
                                        detail_id,
                                        companyID);
            return QueryContext<MarketplaceOrderDetail_Detail>(strsql).ToList();
        }

        /// <summary>
        /// An id of 0 inserts with company, creator and timestamps stamped; is_deleted is left as
        /// data carries it. For any other id, the row is first looked up by id and company. For
        /// example, a caller in company 3 passing the id of a company 7 line gets
        /// UnauthorizedAccessException, and nothing is written.
        /// </summary>
        public MarketplaceOrderDetail_Detail UpsertMarketplaceOrderDetail(MarketplaceOrderDetail_Detail data, int personID, int companyID)
        {

            MarketplaceOrderDetail detail = new MarketplaceOrderDetail();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                detail = Insert(new MarketplaceOrderDetail(data));
            }
            else
            {
                // The lookup ignores is_deleted, so a soft-deleted line of the same company can
                // still be updated.
                var existing = QueryContext<MarketplaceOrderDetail_Detail>(string.Format(@"SELECT * FROM market_place_order_detail WHERE id = {0} AND company_id = {1};",
                                        data.id,
                                        companyID)).FirstOrDefault();
                if (existing == null)
                    throw new UnauthorizedAccessException();
                data.last_update = DateTime.Now;
                data.last_user = personID;
                detail = Update(new MarketplaceOrderDetail(data));
            }

            return new MarketplaceOrderDetail_Detail(detail);
        }

        /// <summary>
        /// Same stamping as UpsertMarketplaceOrderDetail, but an update goes straight to the base
        /// Update, matched by id alone, with no lookup by company first.
        /// </summary>
        public MarketplaceOrderDetail_Detail UpsertMarketplaceOrderDetailApi(MarketplaceOrderDetail_Detail data, int personID, int companyID)
        {

            MarketplaceOrderDetail detail = new MarketplaceOrderDetail();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                detail = Insert(new MarketplaceOrderDetail(data));
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                detail = Update(new MarketplaceOrderDetail(data));
            }

            return new MarketplaceOrderDetail_Detail(detail);
        }
    }
}
