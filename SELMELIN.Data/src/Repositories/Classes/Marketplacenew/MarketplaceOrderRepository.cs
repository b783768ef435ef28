/*
 * Reads and writes marketplace orders, their line items, gift point-redemption orders and
 * reward-point totals through a Dapper-based repository. The CRUD templates below use
 * colon-prefixed named parameters and braced tokens such as {where} and {page_limit}, which must
 * be replaced before the text is valid SQL. The hand-written methods build SQL with string.Format
 * and run it through QueryContext or ExecuteQuery. History methods make further queries for each
 * row: GetMarketPlaceOrderHistory calls the label helpers, the item-id lookup and the
 * reward-transaction sum for every order, and GetOrderGifts calls GetOrderTotalPoint and
 * GetGiftOrderItems, which fetches one image per gift. Many methods catch exceptions, log them
 * with ErrorHandler.ErrorLog and return null, an empty value, zero or false instead of throwing.
 */
using SELMELIN.POCOs.MarketplaceNew;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using System.Linq;
using System.Linq.Dynamic;
using System.Security.Cryptography;
using System.Text;

using SELMELIN.Data.Repositories.Interfaces;
using SynoTo.Data.Dapper;
using SELMELIN.POCOs;
using SynoTo;
using Dapper;
using SELMELIN.POCOs.MarketplaceNew.Giftitem;
using SELMELIN.POCOs.MarketPlaceItem;
using static SELMELIN.POCOs.MarketplaceNew.Giftitem.GiftordersDetail;
using RestSharp;
using Newtonsoft.Json;

namespace SELMELIN.Data.Repositories.Classes.Marketplacenew
{
    /// <summary>
    /// Repository for market_place_order rows, typed on MarketplaceOrder, plus related detail,
    /// cart, gift and reward tables that it queries directly with raw SQL.
    /// </summary>
    public class MarketplaceOrderRepository : DapperRepository<MarketplaceOrder>
    {
        /// <summary>
        /// Builds the repository from a connection string and provider name; keyColumn is passed
        /// straight to the base.
        /// </summary>
        public MarketplaceOrderRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        /// <summary>
        /// Builds the repository on an existing DapperContext; keyColumn is passed straight to the
        /// base.
        /// </summary>
        public MarketplaceOrderRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }

        #region SQL
        /// <summary>
        /// Reads from market_place_order_view rather than the table, so rows carry view-only
        /// columns such as poi_name, which GetMarketPlaceOrderHistory copies out.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return "SELECT	* FROM  market_place_order_view {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string insertSql
        {
            get
            {
                // id is not in the column list, and RETURNING * makes the statement yield the
                // stored row, including columns the insert leaves to the database such as id.
                return @"INSERT INTO market_place_order(
                            order_code,
                            subtotal,
                            discount_price,
                            shipping_price,
                            sales_tax,
                            final_price,
                            promo_code,
                            poi_id,
                            redeem_reward_id,
                            redeem_reward_point,
                            person_id,
                            order_status,
                            order_delivery_date,
                            order_queue,
                            create_date,
                            create_user,
                            last_update,
                            last_user,
                            company_id,
                            is_deleted,
                            deliver_option_id,
                            billing_address,
                            deliver_address,
                            payment_status,
                            barcode_content,
                            barcode_image
                            )
						VALUES (
                            :order_code,
                            :subtotal,
                            :discount_price,
                            :shipping_price,
                            :sales_tax,
                            :final_price,
                            :promo_code,
                            :poi_id,
                            :redeem_reward_id,
                            :redeem_reward_point,
                            :person_id,
                            :order_status,
                            :order_delivery_date,
                            :order_queue,
                            :create_date,
                            :create_user,
                            :last_update,
                            :last_user,
                            :company_id,
                            :is_deleted,
                            :deliver_option_id,
                            :billing_address,
                            :deliver_address,
                            :payment_status,
                            :barcode_content,
                            :barcode_image
                            )
                        RETURNING *;"
                       ;
            }
        }

        public override string updateSql
        {
            get
            {
                // create_date, create_user, company_id, billing_address and deliver_address are
                // not in the SET list, so an update keeps their stored values; every listed column
                // is overwritten, so the caller must pass the full current values, not just the
                // changed ones.
                return @"UPDATE market_place_order
                            SET order_code=:order_code,
                            subtotal=:subtotal,
                            discount_price=:discount_price,
                            shipping_price=:shipping_price,
                            sales_tax=:sales_tax,
                            final_price=:final_price,
                            promo_code=:promo_code,
                            poi_id=:poi_id,
                            redeem_reward_id=:redeem_reward_id,
                            redeem_reward_point=:redeem_reward_point,
                            person_id=:person_id,
                            order_status=:order_status,
                            order_delivery_date=:order_delivery_date,
                            order_queue=:order_queue,
                            last_update=:last_update,
                            last_user=:last_user,
                            is_deleted=:is_deleted,
                            deliver_option_id=:deliver_option_id,
                            payment_status=:payment_status,
                            barcode_content=:barcode_content,
                            barcode_image=:barcode_image
                         WHERE id=:id
                            RETURNING *;"
                       ;
            }
        }

        public override string deleteSql
        {
            get
            {
                // Removes the row outright, unlike the other methods here, which mark rows with
                // is_deleted = true.
                return "DELETE FROM market_place_order WHERE id=:id;";
            }
        }

        public override string countSql
        {
            get
            {
                // Counts over the same view and {where} token as selectSql, so a count uses the
                // same filter as the page it belongs to.
                return "SELECT count(id) FROM market_place_order_view {where};";
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// The parameter named product_id is matched against the order id, scoped to one company;
        /// when no row matches, FirstOrDefault yields null.
        /// </summary>
        public MarketplaceOrder_Detail GetMarketPlacePOIOrderdetails(int product_id, int companyID)
        {
            string sql;
            sql = string.Format(@"SELECT * FROM market_place_order_view WHERE id = {0} AND company_id = {1};", product_id, companyID);
            return this.QueryContext<MarketplaceOrder_Detail>(sql).FirstOrDefault();
        }

        /// <summary>
        /// Returns one page of line items for an order (item_id is the order id) as an anonymous
        /// object with totalPages, totalRecord and data, or null on any error.
        /// </summary>
        public object GetAllItem(PagingQuery Paging, int item_id, int companyID)
        {
            try
            {
                //Entity to DTO
                List<POIOrderItemListDTO> poiorderlist = new List<POIOrderItemListDTO>();
                List<POIOrderItemListDTO> poiorder = new List<POIOrderItemListDTO>();

                // Zero-based offset of the first row; with pageSize 10 and pageIndex 3 this is 10
                // * 2 = 20, so rows 21 to 30 come back, and pageIndex 1 gives 0.
                int rowIndex = Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1);// Pagenumber
                int pageSize = Convert.ToInt32(Paging.pageSize);
                long totalRecord = 0;
                // When item_id is zero or negative no query runs, the lists stay empty and
                // totalRecord stays 0, so totalPages works out to 0 for any positive page size.
                if (item_id > 0)
                {
                    string strsql = String.Format(@"SELECT  m.item_id,m.quantity,m.unit_price, mim.title as item_name,mim.item_full_title FROM market_place_order_detail m left  JOIN marketplace_item_master mim ON mim.id = m.item_id WHERE m.is_deleted = false AND m.market_place_order_id = {0} OFFSET {1} LIMIT {2};", item_id, rowIndex, pageSize);
                    //Fetch data based on ID
                    poiorder = this.QueryContext<POIOrderItemListDTO>(strsql).ToList();

                    // The total is found by loading every live line of the order without OFFSET or
                    // LIMIT and counting the rows in memory.
                    string sql_count = String.Format(@"SELECT  m.item_id,m.quantity,m.unit_price, mim.title as item_name FROM market_place_order_detail m left  JOIN marketplace_item_master mim ON mim.id = m.item_id WHERE m.is_deleted = false AND m.market_place_order_id = " + item_id + " order by m.id desc ;");
                    totalRecord = this.QueryContext<POIOrderItemListDTO>(sql_count).Count();
                }


                // Copies each fetched row into a fresh DTO holding only the five item fields.
                foreach (var item in poiorder)
                {
                    poiorderlist.Add(new POIOrderItemListDTO
                    {
                        item_id = item.item_id,
                        quantity = item.quantity,
                        unit_price = item.unit_price,
                        item_name = item.item_name,
                        item_full_title = item.item_full_title
                    });

                }
                // totalPages is a rounded-up division, e.g. 25 records with pageSize 10 gives (25
                // + 9) / 10 = 3; a pageSize of 0 throws here and the catch below returns null.
                return new
                {
                    totalPages = (totalRecord + Int32.Parse(Paging.pageSize) - 1) / Int32.Parse(Paging.pageSize),
                    totalRecord,
                    data = poiorderlist // your list  
                };
            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ItemReviewRepository:GetItemReviewdata", "item_id: " + item_id);
                return null;
            }
        }

        /// <summary>
        /// Sets order_status and payment_status of the order whose id is on the passed object (the
        /// parameter named personID is the order), then returns that same object unchanged; with id
        /// 0 nothing is written but the object is still returned.
        /// </summary>
        public MarketplaceOrder_Detail UpdatePoiOrderstatus(MarketplaceOrder_Detail personID)
        {
            try
            {
                string sql = string.Empty;

                if (personID.id != 0)
                {
                    // Format slots: {0} is the order id, {1} the new order_status and {2} the new
                    // payment_status.
                    sql = string.Format(@"UPDATE market_place_order SET order_status = {1}, payment_status = {2} WHERE id = {0};", personID.id, personID.order_status,personID.payment_status);
                    
                    this.ExecuteQuery(sql);
                }

                return personID;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:MarketplaceOrderRepository:DeleteMarketplaceItem", "person ID: " + personID);
                return null;
            }
        }

        /// <summary>
        /// Writes the fixed text "System Admin" into order_queue for the order with data.id,
        /// whatever else the object holds; PersonID is only used in the error log.
        /// </summary>
        public MarketplaceOrder_Detail UpdateOrderQueue(MarketplaceOrder_Detail data, int PersonID)
        {
            try
            {
                string sql = string.Empty;

                if (data.id != 0)
                {
                    var admin = "System Admin";

                    sql = string.Format(@"UPDATE market_place_order SET order_queue = '" + admin + "' WHERE id = {0};", data.id);
                    
                    this.ExecuteQuery(sql);
                }

                return data;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:MarketplaceOrderRepository:UpdateOrderQueue", "PersonID : " + PersonID);
                return null;
            }
        }

        /// <summary>
        /// Returns true only when an order row has both the given id and the given code; id 0, a
        /// null or empty code, no match or an error all give false.
        /// </summary>
        public bool VeryfyBarCode(int order_id, string order_code)
        {
            try
            {

                if (order_id != 0 && !string.IsNullOrEmpty(order_code))

                {
                    // Each single quote in the code is doubled so it stays inside the SQL literal,
                    // e.g. AB'C becomes 'AB''C'.
                    string sql = String.Format(@"SELECT COUNT(*) FROM market_place_order WHERE id = {0} AND order_code = '{1}'", order_id, order_code.Replace("'", "''"));
                    var count = this.QueryContext<int>(sql).FirstOrDefault();

                    if (count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:MarketplaceOrderRepository:UpdateOrderQueue", "Order Id : " + order_id.ToString());
                return false;
            }
        }

        /// <summary>
        /// Inserts when data.id is 0 and updates otherwise, stamping audit fields on the passed
        /// object before copying it into a MarketplaceOrder; nothing is caught here, so database
        /// errors reach the caller.
        /// </summary>
        public MarketplaceOrder_Detail UpsertMarketplaceOrderByApi(MarketplaceOrder_Detail data, int personID, int companyID)
        {
            MarketplaceOrder item = new MarketplaceOrder();
            if (data.id == 0)//Insert
            {
                // Only the insert path sets company_id and the create fields; the update path
                // leaves them as passed, and updateSql does not write them anyway.
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                item = new MarketplaceOrder(data);
                item = this.Insert(item);//Send to Repo
            }
            else//Update
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                item = new MarketplaceOrder(data);
                item = this.Update(item);//Send to Repo
            }
            // The row returned by Insert or Update is wrapped back into a detail object, so the
            // caller sees database-assigned values such as a new id.
            return new MarketplaceOrder_Detail(item);
        }



        /// <summary>
        /// One shared cryptographic generator is used by every GenerateOrderCode call across all
        /// instances.
        /// </summary>
        private static RandomNumberGenerator random = RandomNumberGenerator.Create();
        /// <summary>
        /// Builds a code of the given length from 36 symbols (A-Z then 0-9), drawing one random
        /// index per position; the default 5 gives 36^5 = 60,466,176 possible codes, and this
        /// method does not check whether a code is already in use.
        /// </summary>
        public string GenerateOrderCode(int length = 5)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

            // Enumerable.Repeat yields the alphabet once per position, and each copy contributes
            // one randomly picked character; a length of 0 gives an empty string.
            return new string(Enumerable.Repeat(chars, length)
            .Select(s => s[NextRandomIndex(s.Length)]).ToArray());
        }

        /// <summary>
        /// Draws four random bytes, reads them as an unsigned 32-bit number and reduces it modulo
        /// max; e.g. a drawn value of 1000 with max 36 gives 1000 % 36 = 28, which is the character
        /// '2'.
        /// </summary>
        private static int NextRandomIndex(int max)
        {
            byte[] buffer = new byte[4];
            random.GetBytes(buffer);
            return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)max);
        }

        /// <summary>
        /// Finds a person's point of interest: first person.default_pharmacy_id, and when that
        /// yields 0, mobile_app_POI_admin.mobile_app_poi_id; a personID of zero or less, or any
        /// error, gives 0.
        /// </summary>
        public int GetDefaultPOIId(int personID)
        {
            try
            {
                string sql = string.Empty;

                int pharmacy_id = 0;

                if (personID > 0)
                {
                    sql = string.Format(@"SELECT default_pharmacy_id FROM person WHERE person_id = {0};", personID);
                    pharmacy_id = this.QueryContext<int>(sql).FirstOrDefault();

                    // FirstOrDefault on an int query yields 0 when no row comes back, so a missing
                    // person row also leads to the second lookup.
                    if (pharmacy_id == 0)
                    {
                        sql = string.Format(@"SELECT mobile_app_poi_id FROM mobile_app_POI_admin WHERE person_id = {0};", personID);
                        pharmacy_id = this.QueryContext<int>(sql).FirstOrDefault();
                    }

                }

                return pharmacy_id;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:MarketplaceOrderRepository:GetDefaultPOIId", "person ID: " + personID);
                return 0;
            }
        }

        /// <summary>
        /// Marks every cart row created by the person as deleted; returns true even when personID
        /// is 0 and nothing runs, and false only when the update throws.
        /// </summary>
        public bool DeleteMarketplaceItem(int personID)
        {
            try
            {
                string sql = string.Empty;

                if (personID != 0)
                {
                    sql = string.Format(@"UPDATE marketplace_item_cart SET is_deleted = true WHERE create_user = {0};", personID);
                    this.ExecuteQuery(sql);
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:MarketplaceOrderRepository:DeleteMarketplaceItem", "person ID: " + personID);
                return false;
            }

        }

        /// <summary>
        /// Removes one item from an order by soft-deleting its detail rows and lowering the order
        /// total by that line's price times quantity; returns the read line with the new totals, or
        /// an empty object when either id is 0.
        /// </summary>
        public MarketplaceOrderAddItem DeleteMarketplaceOrderItem(int itemId, int orderId)
        {
            string sql = string.Empty;
            string sql1 = string.Empty;

            MarketplaceOrderAddItem marketplaceOrder = new MarketplaceOrderAddItem();

            if (itemId != 0 && orderId != 0)
            {
                // orderId fills both {0} and {2}: the join brings in final_price from the order
                // row with that id, and the filter selects the live detail line of that item in
                // that order.
                sql = String.Format(@"SELECT m.unit_price,m.quantity,mim.final_price FROM market_place_order_detail m left JOIN market_place_order mim ON mim.id = {0} WHERE m.is_deleted = false AND m.item_id = {1} AND m.market_place_order_id = {2};", orderId, itemId, orderId);
                marketplaceOrder = this.QueryContext<MarketplaceOrderAddItem>(sql).FirstOrDefault();

                // The item must be a live line of the order, otherwise the read above yields null
                // and this line throws. Example: final_price 100, unit_price 15, quantity 2 gives
                // 100 - 30 = 70.
                decimal order_total = marketplaceOrder.final_price - (marketplaceOrder.unit_price * marketplaceOrder.quantity);

                // Every detail row of this item in this order is marked deleted, not only the one
                // read above.
                sql = string.Format(@"UPDATE market_place_order_detail SET is_deleted = true WHERE item_id = {0} AND market_place_order_id = {1};", itemId, orderId);
                this.ExecuteQuery(sql);

                // final_price and subtotal are both set to the same new total.
                sql1 = string.Format(@"UPDATE market_place_order SET final_price = {0}, subtotal = {1} WHERE id = {2};", order_total, order_total, orderId);

                var orderTotal = this.QueryContext<MarketplaceOrder>(sql1).FirstOrDefault();

                // The returned object carries the new totals, so the caller need not read the
                // order again.
                marketplaceOrder.final_price = order_total;
                marketplaceOrder.subtotal = order_total;
            }

            return marketplaceOrder;
        }

        /// <summary>
        /// Lists a person's live orders within a company, newest first by id; an id of 0 returns
        /// all of them, any other value keeps only orders with that deliver_option_id. Any error
        /// gives an empty list.
        /// </summary>
        public List<MarketplaceOrder_Detail> GetMarketPlaceOrderHistory(int personID, int companyID, int id)
        {
            try
            {
                List<MarketplaceOrder> poiOrders = new List<MarketplaceOrder>();

                if (id == 0)
                {
                    string sql = string.Format(@"SELECT * FROM market_place_order_view WHERE person_id = {0} AND company_id = {1} AND is_deleted = false ORDER BY id DESC;", personID, companyID);
                    poiOrders = this.QueryContext<MarketplaceOrder>(sql).ToList();
                }
                else
                {
                    string sql = string.Format(@"SELECT * FROM market_place_order_view WHERE person_id = {0} AND company_id = {1} And deliver_option_id ={2} AND is_deleted = false ORDER BY id DESC;", personID, companyID, id);
                    poiOrders = this.QueryContext<MarketplaceOrder>(sql).ToList();
                }

                // For each order this runs two more queries, one for its item ids and one or two
                // for its reward total, and adds readable labels for delivery option, status and
                // payment status; addresses and the barcode image are not copied here.
                return poiOrders.Select(o => new MarketplaceOrder_Detail()
                {
                    id = o.id,
                    order_code = o.order_code,
                    subtotal = o.subtotal,
                    discount_price = o.discount_price,
                    sales_tax = o.sales_tax,
                    final_price = o.final_price,
                    shipping_price = o.shipping_price,
                    promo_code = o.promo_code,
                    poi_id = o.poi_id,
                    redeem_reward_id = o.redeem_reward_id,
                    redeem_reward_point = o.redeem_reward_point,
                    person_id = o.person_id,
                    order_status = o.order_status,
                    order_delivery_date = o.order_delivery_date,
                    deliver_option_id = o.deliver_option_id,
                    order_queue = o.order_queue,
                    create_date = o.create_date,
                    create_user = o.create_user,
                    last_update = o.last_update,
                    last_user = o.last_user,
                    company_id = o.company_id,
                    is_deleted = o.is_deleted,
                    payment_status = o.payment_status,
                    barcode_content = o.barcode_content,
                    delivery_option_label = GetOrderDeliveryOptionLabel(o.deliver_option_id),
                    order_status_label = GetOrderStatusLabel(o.order_status),
                    payment_status_label = GetOrderPaymentStatusLabel(o.payment_status),
                    poi_name = o.poi_name,
                    OrderDetail = GetOrderDetailsandproductdetailsbyorderid(o.id),
                    total_reward_point = GetTotalRewardPointByRewardtransactiontable(o.id, companyID)
                }).ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:MarketplaceOrderRepository:GetMarketPlaceOrderHistory", "Person Id: " + personID);
                return new List<MarketplaceOrder_Detail>();
            }
        }

        /// <summary>
        /// Returns the description GetEnumDescription gives for the matching Enums.OrderStatus
        /// value, or an empty string for 0 or negative ids.
        /// </summary>
        public string GetOrderStatusLabel(int order_status_id)
        {
            string order_status_label = "";

            if (order_status_id > 0)
            {
                order_status_label = ((Enums.OrderStatus)order_status_id).GetEnumDescription().ToString();
            }

            return order_status_label;
        }

        /// <summary>
        /// Same pattern for Enums.MarketPlaceOrderDeliveryOption: empty string for ids of 0 or
        /// less.
        /// </summary>
        public string GetOrderDeliveryOptionLabel(int order_delivery_option_id)
        {
            string order_delivery_option_label = "";

            if (order_delivery_option_id > 0)
            {
                order_delivery_option_label = ((Enums.MarketPlaceOrderDeliveryOption)order_delivery_option_id).GetEnumDescription().ToString();
            }

            return order_delivery_option_label;
        }

        /// <summary>
        /// Same pattern for Enums.MarketPlaceOrderPaymentStatus: empty string for ids of 0 or less.
        /// </summary>
        public string GetOrderPaymentStatusLabel(int order_payment_status_id)
        {
            string payment_status_label = "";

            if (order_payment_status_id > 0)
            {
                payment_status_label = ((Enums.MarketPlaceOrderPaymentStatus)order_payment_status_id).GetEnumDescription().ToString();
            }

            return payment_status_label;
        }

        /// <summary>
        /// Works out an order's reward points from the price lists in effect today: for each live
        /// line, the reward_value of the first matching active, non-deleted price-list row for that
        /// item and company is multiplied by the line quantity and added up.
        /// </summary>
        public decimal GetTotalRewardPoint(int order_id, int companyID)
        {
            DateTime dt = DateTime.Now;
            // Today's date as text in year/month/day form, with the day written without a leading
            // zero; it is spliced into the date_from and date_to comparisons.
            var StringDate = dt.ToString("yyyy/MM/d");

            decimal TotalRewardPoint;

            TotalRewardPoint = 0;

            string sql = string.Format(@"SELECT * FROM market_place_order_detail WHERE market_place_order_id = {0} AND is_deleted = false;", order_id);
            var marketOrderDetail = this.QueryContext<POIOrderItemListDTO>(sql).ToList();

            foreach (var data in marketOrderDetail)
            {
                sql = string.Format(@"select c.initial_price, c.price_list_value,c.reward_value,mrth.title from mywallet_pricelists_detail c INNER JOIN mywallet_reward_type_header mrth ON mrth.id = c.Reward_type_id where c.item_id = {0} and c.date_from <= '" + StringDate + "' and c.date_to >= '" + StringDate + "' and c.company_id = {1} and  c.is_deleted = false and c.isactive = true;", data.item_id, companyID);
                SELMELIN.POCOs.MarketPlaceItem.MarketPlaceItem rewarddetail = this.QueryContext<SELMELIN.POCOs.MarketPlaceItem.MarketPlaceItem>(sql).FirstOrDefault();

                // Lines with no current price-list row add nothing. Example: item A quantity 2 at
                // reward 5 and item B quantity 1 at reward 3 give 10 + 3 = 13.
                if (rewarddetail != null)
                {
                    TotalRewardPoint = TotalRewardPoint + (rewarddetail.reward_value * data.quantity);
                }


            }


            return TotalRewardPoint;
        }
        /// <summary>
        /// Reads the reward points already booked for an order: finds the live reward-transaction
        /// header titled "Store Purchase - " plus the order id (order 42 gives "Store Purchase -
        /// 42") and sums the reward_value of its detail rows.
        /// </summary>
        public decimal GetTotalRewardPointByRewardtransactiontable(int order_id, int companyID)
        {
            string desc = "Store Purchase - " + order_id;


            decimal TotalRewardPoint;

            TotalRewardPoint = 0;

            string sql = string.Format(@"SELECT id FROM mywallet_reward_trans_header WHERE title = '{0}' AND is_deleted = false;", desc);
            String RewardRuleDetailIdWithHeader = this.QueryContext<string>(sql).FirstOrDefault();
            // With no matching header, or a NULL sum when the header has no detail rows, the
            // result stays 0; only the first matching header is used.
            if (RewardRuleDetailIdWithHeader != null)
            {
                sql = string.Format(@"Select sum(reward_value) from mywallet_reward_trans_detail where mywallet_reward_trans_header_id = {0};", RewardRuleDetailIdWithHeader, companyID);
                string totalrewardvalue = this.QueryContext<string>(sql).FirstOrDefault();

                if (totalrewardvalue != null)
                {
                    // The sum is read as text and parsed with Convert.ToInt32, which accepts only
                    // whole-number text; a parse failure is not caught here.
                    TotalRewardPoint = Convert.ToInt32
                        (
                        totalrewardvalue);
                }
            }
            return TotalRewardPoint;
        }



        /// <summary>
        /// Returns the id of the person's newest live order, taken as the highest id; the person
        /// must have at least one such order, otherwise the null row makes the return line throw.
        /// </summary>
        public int GetCurrentOrder(int person_id, int companyID)
        {
            string sql = string.Format(@"SELECT * FROM market_place_order WHERE person_id = {0} AND is_deleted = false order by id desc limit 1;", person_id);
            MarketplaceOrder marketplaceOrder = this.QueryContext<MarketplaceOrder>(sql).FirstOrDefault();

            return marketplaceOrder.id;
        }

        /// <summary>
        /// Loads one live order from the view with addresses, labels and the barcode as a PNG data
        /// URI; a missing order makes poiOrder null, the copy throws, and the catch returns an
        /// empty detail object.
        /// </summary>
        public MarketplaceOrder_Detail GetMarketPlaceOrderHistoryDetail(int order_id)
        {
            try
            {
                MarketplaceOrder poiOrder = new MarketplaceOrder();

                string sql = string.Format(@"SELECT * FROM market_place_order_view WHERE id = {0} AND is_deleted = false;", order_id);
                poiOrder = this.QueryContext<MarketplaceOrder>(sql).FirstOrDefault();

                return new MarketplaceOrder_Detail()
                {
                    id           =      poiOrder.id,
            order_code              =  poiOrder.order_code,
            subtotal                =  poiOrder.subtotal,
            discount_price          =  poiOrder.discount_price,
            shipping_price          =  poiOrder.shipping_price,
            sales_tax               =  poiOrder.sales_tax,
            final_price             =  poiOrder.final_price,
            promo_code              =  poiOrder.promo_code,
            poi_id                  =  poiOrder.poi_id,
            redeem_reward_id        =  poiOrder.redeem_reward_id,
            redeem_reward_point     =  poiOrder.redeem_reward_point,
            billing_address         =  poiOrder.billing_address,
            deliver_address          = poiOrder.deliver_address,
            person_id               =  poiOrder.person_id,
            order_status            =  poiOrder.order_status,
            order_delivery_date     =  poiOrder.order_delivery_date,
            deliver_option_id       =  poiOrder.deliver_option_id,
            order_queue             =  poiOrder.order_queue,
            create_date             =  poiOrder.create_date,
            create_user             =  poiOrder.create_user,
            last_update             =  poiOrder.last_update,
            last_user               =  poiOrder.last_user,
            company_id              =  poiOrder.company_id,
            is_deleted              =  poiOrder.is_deleted,
            payment_status          =  poiOrder.payment_status,
            barcode_content         =  poiOrder.barcode_content,
            barcode_image_view      =  poiOrder.barcode_image !=null && poiOrder.barcode_image.Length>0 ? "data:image/png;base64," + Convert.ToBase64String(poiOrder.barcode_image) : "",
            delivery_option_label   =	GetOrderDeliveryOptionLabel(poiOrder.deliver_option_id),
            order_status_label      =	GetOrderStatusLabel(poiOrder.order_status),
            payment_status_label    =   GetOrderPaymentStatusLabel(poiOrder.payment_status)
                };

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:MarketplaceOrderRepository:GetMarketPlaceOrderHistoryDetail", "Order Id: " + order_id);
                return new MarketplaceOrder_Detail();
            }
        }

        /// <summary>
        /// Loads one live point-redemption order for a company with its total gift points; order_id
        /// 0 gives null, while a missing row throws on the copy and the catch returns an empty
        /// object instead.
        /// </summary>
        public PointRedemptionDetail GetGiftOrderDetail(int order_id, int companyId)
        {
            try
            {
                PointRedemptionDetail pointRedemptionDetail = null;

                if (order_id != 0)
                {
                    PointRedemptionDetail giftOrder = new PointRedemptionDetail();

                    string sql = string.Format(@"SELECT * FROM market_place_points_redemption WHERE id = {0} AND company_id = {1} AND is_deleted = false;", order_id, companyId);
                    giftOrder = this.QueryContext<PointRedemptionDetail>(sql).FirstOrDefault();

                    // order_date, shipping_date and create_date are all filled from the row's
                    // create_date.
                    pointRedemptionDetail = new PointRedemptionDetail()
                    {
                        id = giftOrder.id,
                        points = giftOrder.points,
                        total_point = GetOrderTotalPoint(giftOrder.id, companyId),
                        reward_type_id = giftOrder.reward_type_id,
                        person_id = giftOrder.person_id,
                        address_id = giftOrder.address_id,
                        default_pharmacy_id = giftOrder.default_pharmacy_id,
                        balance_points = giftOrder.balance_points,
                        address = giftOrder.address, name = giftOrder.name, post_code = giftOrder.post_code,
                        mobile = giftOrder.mobile, surname = giftOrder.surname, order_date = giftOrder.create_date,
                        shipping_date = giftOrder.create_date, create_date = giftOrder.create_date, create_user = giftOrder.create_user,
                        last_update = giftOrder.last_update, last_user = giftOrder.last_user, company_id = giftOrder.company_id,
                        is_deleted = giftOrder.is_deleted
                    };
                }

                return pointRedemptionDetail;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:MarketplaceOrderRepository:GetGiftOrderDetail", "Order Id: " + order_id);
                return new PointRedemptionDetail();
            }
        }

        /// <summary>
        /// Returns an order's stored barcode as a PNG data URI, or an empty string when the order
        /// is missing, has no image, or the read fails.
        /// </summary>
        public string GetMarketPlaceOrderHistoryBarCode(int order_id)
        {
            try
            {

                string sql = string.Format(@"SELECT * FROM market_place_order_view WHERE id = {0} AND is_deleted = false ORDER BY id DESC;", order_id);
                MarketplaceOrder poiOrder = this.QueryContext<MarketplaceOrder>(sql).FirstOrDefault();

                string barcode_image = "";

                // Unlike GetMarketPlaceOrderHistoryDetail, a zero-length image passes this check,
                // and because it encodes to an empty string the result is just the prefix.
                if (poiOrder != null && poiOrder.barcode_image !=null)
                {
                    barcode_image = "data:image/png;base64," + Convert.ToBase64String(poiOrder.barcode_image);
                }

                return barcode_image;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:MarketplaceOrderRepository:GetMarketPlaceOrderHistoryBarCode", "Order Id: " + order_id);
                return "";
            }
        }

        /// <summary>
        /// Lists the live lines of an order (item_id is the order id) with item titles and any
        /// reward booked against each line; an error gives null.
        /// </summary>
        public List<POIOrderItemListDTO> GetAllOrderHistoryItems(int item_id, int companyID)
        {
            try
            {
                //Entity to DTO
                List<POIOrderItemListDTO> poiorderlist = new List<POIOrderItemListDTO>();
                List<POIOrderItemListDTO> poiorder = new List<POIOrderItemListDTO>();

                // Reward rows join on entity_id equal to the detail row id, so a line with several
                // reward-detail rows comes back once per reward row, and a line with none has NULL
                // reward columns.
                string sql = string.Format(@"SELECT  m.item_id,m.quantity,m.unit_price, mim.title as item_name,mim.item_full_title, mrtd.reward_value, h.title as reward_type FROM market_place_order_detail m 
                                               left JOIN marketplace_item_master mim ON mim.id = m.item_id
                                               LEFT JOIN mywallet_reward_trans_detail mrtd ON mrtd.entity_id = m.id
                                               LEFT JOIN mywallet_reward_type_header h ON h.id = mrtd.reward_type_id 
                                               WHERE m.is_deleted = false AND m.market_place_order_id = {0};",item_id);
                //Fetch data based on ID
                poiorder = this.QueryContext<POIOrderItemListDTO>(sql).ToList();


                foreach (var item in poiorder)
                {
                    poiorderlist.Add(new POIOrderItemListDTO
                    {
                        item_id = item.item_id,
                        quantity = item.quantity,
                        unit_price = item.unit_price,
                        item_name = item.item_name,
                        item_full_title = item.item_full_title,
                        reward_type = item.reward_type != null ? item.reward_type : "",
                        reward_value = item.reward_value
                    });

                }
                return poiorderlist;
            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ItemReviewRepository:GetItemReviewdata", "item_id: " + item_id);
                return null;
            }
        }

        /// <summary>
        /// Lists the gifts in a point-redemption order (gift_id is that order's id, matched to
        /// market_place_gift_order.order_id), newest first, each with one image; id 0 gives an
        /// empty list and an error gives null.
        /// </summary>
        public List<GiftOrderDetail> GetGiftOrderItems(int gift_id, int companyID)
        {
            try
            {
                //Entity to DTO
                List<GiftOrderDetail> poiorderlist = new List<GiftOrderDetail>();
                List<GiftOrderDetail> poiorder = new List<GiftOrderDetail>();

                if (gift_id != 0)
                {
                    // The filter on g.is_deleted drops order rows whose gift is missing, since the
                    // left join leaves g.is_deleted NULL for them.
                    string sql = String.Format(@"select o.id, g.id as gift_id, g.name, g.points, o.quantity, g.reward_type_id , o.create_user, o.create_date, o.is_deleted, o.order_id from market_place_gift_order o 
                                             LEFT JOIN  market_place_gifts g ON g.id = o.gift_id where g.is_deleted = false  and o.order_id = {0} ORDER BY o.id DESC", gift_id);

                    //Fetch data based on ID
                    poiorder = this.QueryContext<GiftOrderDetail>(sql).ToList();

                    foreach (var item in poiorder)
                    {
                        // Only id, gift_id, points, name and image are copied, and each gift costs
                        // one more query for its image.
                        poiorderlist.Add(new GiftOrderDetail
                        {
                            id = item.id,
                            gift_id = item.gift_id,
                            points = item.points,
                            name = item.name,
                            image = GetGiftImages(item.gift_id)
                        });

                    }
                }
                return poiorderlist;
            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:MarketplaceOrderRepository:GetGiftOrderItems", "gift_id: " + gift_id);
                return null;
            }
        }

        /// <summary>
        /// Returns the first non-null, non-deleted attachment of a gift as a PNG data URI, or an
        /// empty string; no ORDER BY is given, so which attachment comes first is up to the
        /// database.
        /// </summary>
        public string GetGiftImages(int gift_id)
        {
            string sql = String.Format(@"SELECT file_data FROM marketplace_gift_attachment WHERE gift_id = {0} AND is_deleted = false AND file_data IS NOT NULL", gift_id);
            var imagebyte = this.QueryContext<byte[]>(sql).FirstOrDefault();

            string imagebase64 = "";
            if (imagebyte != null)
            {

                imagebase64 = imagebyte != null ? "data:image/png;base64," + Convert.ToBase64String(imagebyte) : "";
            }

            return imagebase64;
        }

        /// <summary>
        /// Maps live detail rows of an order onto MarketplaceOrder_Detail by column name, so id on
        /// each result is the detail row's id, not the order's; an error gives null.
        /// </summary>
        public List<MarketplaceOrder_Detail> GetOrderDetails(int orderId)
        {

            try
            {
                string sql = string.Format(@"SELECT * FROM market_place_order_detail WHERE is_deleted = false and market_place_order_id = {0};", orderId);
                return this.QueryContext<MarketplaceOrder_Detail>(sql).ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:MarketplaceOrderRepository:GetOrderDetails", "Order Id: " + orderId);
                return null;
            }
        }

        /// <summary>
        /// Returns only the item_id of each live line of the order, with the other DTO fields left
        /// at their defaults; used by GetMarketPlaceOrderHistory for every order, and an error
        /// gives null.
        /// </summary>
        public List<POIOrderItemListDTO> GetOrderDetailsandproductdetailsbyorderid(int orderId)
        {
            List<POIOrderItemListDTO> orderdetaillist = new List<POIOrderItemListDTO>();
            try
            {
                string sql = string.Format(@"SELECT item_id FROM market_place_order_detail WHERE is_deleted = false and market_place_order_id = {0};", orderId);
                return this.QueryContext<POIOrderItemListDTO>(sql).ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:MarketplaceOrderRepository:GetOrderDetailsandproductdetailsbyorderid", "Order Id: " + orderId);
                return null;
            }
        }

        /// <summary>
        /// Returns the first live attachment with data for an item whose flag column equals
        /// listOrDetail, as a PNG data URI, or an empty string when none matches.
        /// </summary>
        public string GetItemImages(int product_id, int listOrDetail)
        {

            string sql = String.Format(@"SELECT * FROM marketplace_item_attachment WHERE market_place_item_master_id = {0} AND is_deleted = false AND file_data IS NOT NULL AND flag = {1};", product_id, listOrDetail);
            List<MarketPlaceItemAttachment> marketplaceItemAttachments = this.QueryContext<MarketPlaceItemAttachment>(sql).ToList();

            string imagebase64 = "";
            if (marketplaceItemAttachments != null && marketplaceItemAttachments.Count > 0)
            {
                MarketPlaceItemAttachment imagebyte = marketplaceItemAttachments[0];

                imagebase64 = imagebyte.file_data != null ? "data:image/png;base64," + Convert.ToBase64String(imagebyte.file_data) : "";
            }
            return imagebase64;
        }

        /// <summary>
        /// Lists a person's live point-redemption orders in a company, newest first, each with its
        /// point total and gift lines; shipping_date is copied from create_date, and any error
        /// gives an empty list.
        /// </summary>
        public List<GiftOrderDto> GetOrderGifts(int personID, int companyID)
        {
            try
            {
                List<GiftOrderDto> poiOrders = new List<GiftOrderDto>();

                string sql = string.Format(@"SELECT * from  market_place_points_redemption WHERE person_id = {0} AND company_id = {1} AND is_deleted = false ORDER BY id DESC;", personID, companyID);
                // Each redemption row costs one query for the total, one for its gifts and one
                // more per gift for that gift's image.
                return this.QueryContext<GiftOrderDto>(sql).ToList().Select(o => new GiftOrderDto()
                {
                    id = o.id,
                    person_id = o.person_id,
                    total_point = GetOrderTotalPoint(o.id, companyID),
                    create_date = o.create_date,
                    shipping_date = o.create_date,
                    orderDetail = GetGiftOrderItems(o.id, companyID)
                }).ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:MarketplaceOrderRepository:GetOrderGifts", "Person Id: " + personID);
                return new List<GiftOrderDto>();
            }
        }

        /// <summary>
        /// Sums the points of the active, non-deleted gifts in a redemption order, e.g. rows for
        /// gifts worth 100 and 50 give 150; quantity is not multiplied in. An order_id of 0 or an
        /// error gives 0.
        /// </summary>
        public int? GetOrderTotalPoint(int order_id, int companyID)
        {
            int? TotalPoint = new int?(0);
            try
            {
                if (order_id != 0)
                {
                    string sql = String.Format(@"SELECT SUM(g.points) as total_point FROM market_place_gift_order o
                                          left join  market_place_gifts g ON o.gift_id = g.id where o.order_id = {0} and g.is_deleted = false and g.isactive = true;", order_id, companyID);

                    // With no matching rows SUM returns NULL, so this path yields null rather than
                    // 0; int? lets that come through.
                    return this.QueryContext<int?>(sql).FirstOrDefault();
                }
                return TotalPoint;


            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:MarketplaceOrderRepository:GetOrderTotalPoint", "order_id: " + order_id);
                return TotalPoint;
            }
        }
        #endregion Function
    }

}
