/*
 * Wraps the marketplace order, order-line and item repositories. Most methods pass straight
 * through, or catch exceptions, log them through ErrorHandler and return null, false or 0 instead.
 * Two methods do real work. AddMarketplaceOrderItem upserts one order line, then rebuilds the
 * order's final_price and subtotal from every line the repository returns.
 * UpsertMarketplaceOrderByApi prices the requested items and saves the order, then saves it again
 * with a CODE128 barcode PNG that holds the new order id and code, and finally saves each line
 * against that id.
 */
using BTInfra.Data;
using SELMELIN.POCOs;
using SELMELIN.Data.Repositories.Classes.MarketPlaceItem;
using SELMELIN.Data.Repositories.Classes.Marketplacenew;
using SELMELIN.Data.Services.CAT;
using SELMELIN.POCOs.MarketplaceNew;
using SELMELIN.POCOs.MarketplaceNew.Giftitem;
using SELMELIN.POCOs.MarketPlaceItem;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using BarcodeLib;
using Binarytree.Data.Extenders;
using GiftOrderDto = SELMELIN.POCOs.MarketplaceNew.Giftitem.GiftordersDetail.GiftOrderDto;

namespace SELMELIN.Data.Services.Marketplacenew
{
    public class MarketplaceOrderService
    {
        #region Called by Web API
        /// <summary>
        /// Main constructor, called by Web API project
        /// </summary>
        /// <param name="dbConnString"></param>
        /// <param name="DbProvider"></param>
        /// <param name="dbConnStringFiles"></param>
        /// <param name="dbProviderFiles"></param>
        ///

        private string dbconnstr { get; set; }
        /// <summary>
        /// The connection fields are read only by the constructors to build repositories, and the
        /// mocking constructor leaves them and notificationsSrv null.
        /// </summary>
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private MarketplaceOrderRepository marketplaceOrderRepo { get; set; }
        private MarketplaceOrderDetailRepository marketplaceOrderDetailRepo { get; set; }
        private MarketPlaceItemRepository marketplaceItemRepo { get; set; }

        /// <summary>
        /// Every repository gets the same connection and provider plus the key column name "id";
        /// the files connection pair goes only to NotificationService.
        /// </summary>
        public MarketplaceOrderService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            marketplaceOrderRepo = new MarketplaceOrderRepository(dbconnstr, dbprovider, "id");
            marketplaceOrderDetailRepo = new MarketplaceOrderDetailRepository(dbconnstr, dbprovider, "id");
            marketplaceItemRepo = new MarketPlaceItemRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        #endregion

        #region not used yet
        /// <summary>
        /// Builds the same three repositories as the main constructor but creates no
        /// NotificationService.
        /// </summary>
        public MarketplaceOrderService(string dbConnString, string dbProvider)
        {

            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            marketplaceOrderRepo = new MarketplaceOrderRepository(dbconnstr, dbprovider, "id");
            marketplaceOrderDetailRepo = new MarketplaceOrderDetailRepository(dbconnstr, dbprovider, "id");
            marketplaceItemRepo = new MarketPlaceItemRepository(dbconnstr, dbprovider, "id");
        }
        #endregion

        /// <summary>
        /// Constructor for Mocking
        /// </summary>
        /// <param name="marketplaceOrderRepo"></param>
        public MarketplaceOrderService(MarketplaceOrderRepository marketplaceOrderRepo, MarketplaceOrderDetailRepository marketplaceOrdeDetailRepo, MarketPlaceItemRepository marketPlaceItemRepo)
        {
            // Uses the repositories exactly as given so tests can pass substitutes; nothing else
            // is initialised.
            this.marketplaceOrderRepo = marketplaceOrderRepo;
            this.marketplaceOrderDetailRepo = marketplaceOrdeDetailRepo;
            this.marketplaceItemRepo = marketPlaceItemRepo;
        }

        #region Methods
        public dynamic SearchPOIOrder(PagingQuery Paging, int companyID)
        {
            string filter = string.Empty;
            dynamic itemList = 0;
            dynamic filterList = new ExpandoObject();
            int count = 0;


            // These two filters are appended to the caller's own PagingQuery, which is changed as
            // a result, and they scope every search to one company and to rows that are not
            // deleted.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            // pageIndex and pageSize arrive as strings and go through int.Parse, which throws on
            // non-numeric text. Sorting is descending when sortOrder is empty or exactly "DESC",
            // and ascending for any other value, including "desc".
            PagingParams<string> pagingParams = new PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { Paging.SortFieldOr("id") },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : (Paging.sortOrder == "DESC" ? true : false),
            };

            if (Paging.filter.Count > 0)
            {

                // FiltersAndWhere fills filterList and the filter string by ref from Paging, and
                // both calls then use them so the page and the count see the same conditions.
                CATFilterAndWhere.FiltersAndWhere(ref filterList, ref filter, Paging);
                itemList = marketplaceOrderRepo.GetData(filterList, filter, pagingParams: pagingParams);
                count = marketplaceOrderRepo.GetTotalCount(filterList, filter, pagingParams: pagingParams);
            }
            else
            {
                count = marketplaceOrderRepo.GetTotalCount(null, pagingParams);
                itemList = marketplaceOrderRepo.GetData(null, pagingParams).ToList();
            }

            // totalPages is a ceiling division: 45 rows with pageSize 10 give (45 + 9) / 10 = 5,
            // and 0 rows give 0. A pageSize of 0 throws DivideByZeroException.
            return new { totalPages = (count + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize), total = count, list = itemList };

        }

        //GET Item
        public MarketplaceOrder_Detail GetOrders(int productID, int companyID, LoginInfo loginInfo)
        {
            try
            {
                // A productID of 0 or less skips the lookup and returns this new, empty object,
                // and a null from the repository is passed through as is.
                MarketplaceOrder_Detail data = new MarketplaceOrder_Detail();
                if (productID > 0)
                {
                    data = marketplaceOrderRepo.GetMarketPlacePOIOrderdetails(productID, companyID);
                    if (data != null && data.deliver_option_id > 0)
                    {
                        // The numeric deliver_option_id is cast to MarketPlaceOrderDeliveryOption
                        // and its enum description becomes delivery_option_label; ids of 0 or less
                        // get no label.
                        var deliveryOption = (Enums.MarketPlaceOrderDeliveryOption)data.deliver_option_id;
                        data.delivery_option_label = deliveryOption.GetEnumDescription();
                    }
                  
                }
                return data;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MarketPlaceItemService:GetProduct", "Product ID: " + productID);
                return null;
            }
        }

        public dynamic SearchItemlist(PagingQuery paging, int id, int companyID)
        {
            return marketplaceOrderRepo.GetAllItem(paging, id, companyID);

        }



        public bool DeleteMarketplaceItem(int personID)
        {
            return marketplaceOrderRepo.DeleteMarketplaceItem(personID);
        }

        //Order Deliver status update
        public MarketplaceOrder_Detail UpdatePoiOrderStatus(MarketplaceOrder_Detail personID, int userid)
        {
            return marketplaceOrderRepo.UpdatePoiOrderstatus(personID);
        }

        /// <summary>
        /// update Marketplace Order Queue
        /// </summary>
        /// <param name="data"></param>
        /// <param name="PersonID"></param>
        /// <returns></returns>
        public MarketplaceOrder_Detail UpdateOrderQueue(MarketplaceOrder_Detail data, int PersonID)
        {
            // Any repository exception is logged with the person id and turned into a null result.
            try
            {

                return marketplaceOrderRepo.UpdateOrderQueue(data, PersonID);
               
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MarketplaceOrderService:UpdateOrderQueue", " PersonID : " + PersonID);
                return null;
            }
        }

        //Delete Marketplace order item
        public MarketplaceOrderAddItem DeleteMarketplaceOrderItem(int itemId, int orderId)
        {
            try
            {
                return marketplaceOrderRepo.DeleteMarketplaceOrderItem(itemId, orderId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MarketplaceOrderService:DeleteMarketplaceOrderItem", "item_id : " + itemId);
                return null;
            }
        }

        public bool VeryfyBarCode(int order_id, string order_code)
        {
            try
            {
                // False comes back both when the repository rejects the id and code pair and when
                // the check throws, so callers cannot tell the two apart.
                return marketplaceOrderRepo.VeryfyBarCode(order_id, order_code);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MarketplaceOrderService:VeryfyBarCode", "Order Id : " + order_id);
                return false;
            }

        }
        //Add Marketplace Order Item
        public MarketplaceOrderAddItem AddMarketplaceOrderItem(MarketplaceOrderAddItem itemData, int personID, int companyID)
        {
            // itemData.id is the order id here, not a line id. The order, any non-deleted lines
            // already holding this item and the item's store price are all fetched before anything
            // is written.
            try
            {
                MarketplaceOrderDetail_Detail orderLine = new MarketplaceOrderDetail_Detail();
                itemDetailDTO itemdata = new itemDetailDTO();
                //get current order
                MarketplaceOrder_Detail marketplaceOrder = marketplaceOrderDetailRepo.GetMarketplaceOrderDetail(itemData.id, companyID);
                //duplicate item in current order
                var orderdetail = marketplaceOrderDetailRepo.GetData("market_place_order_id = '" + itemData.id + "' and item_id = '" + itemData.item_id + "' and is_deleted = false ", null).ToList();
                //get item details
                itemdata = marketplaceItemRepo.GetItemDetail(itemData.item_id, companyID
                 );
                orderLine = new MarketplaceOrderDetail_Detail();
                // When the item lookup returns null, both branches are skipped and orderLine stays
                // blank.
                if (itemdata != null)
                {
                    // isNew adds the requested quantity to an existing line for the same item, and
                    // the other branch replaces that line's quantity.
                    if (itemData.isNew)
                    {
                        //current order final and subtotal calculate
                        marketplaceOrder.final_price += itemdata.store_price_value * itemData.quantity;
                        // This running total is provisional, because final_price and subtotal are
                        // rebuilt from all stored lines after the upsert below.
                        marketplaceOrder.subtotal = marketplaceOrder.final_price;

                        orderLine.item_id = itemData.item_id;
                        orderLine.quantity = itemData.quantity;
                        orderLine.unit_price = itemdata.store_price_value;

                        // update inerface
                        itemData.final_price = marketplaceOrder.final_price;
                        itemData.subtotal = marketplaceOrder.subtotal;
                        itemData.unit_price = itemdata.store_price_value;

                        //duplicate item update quantity & price
                        foreach (var item in orderdetail)
                        {
                            // A matching line lends its id, so the upsert updates that line
                            // instead of inserting one, and its quantity is added: 3 stored plus 2
                            // requested saves 5. With several matches the last id wins and all
                            // their quantities are summed.
                            orderLine.id = item.id;
                            orderLine.quantity = orderLine.quantity + item.quantity;
                        }
                        orderLine.market_place_order_id = marketplaceOrder.id;

                        //duplicate ot new item to order detail
                    }
                    else
                    {
                        orderLine.item_id = itemData.item_id;
                        orderLine.market_place_order_id = marketplaceOrder.id;
                        orderLine.quantity = itemData.quantity;
                        orderLine.unit_price = itemdata.store_price_value;

                        //duplicate ot new item to order detail
                        foreach (var item in orderdetail)
                        {
                            // Only the id is taken here, so the stored quantity is overwritten: 3
                            // stored and 2 requested saves 2.
                            orderLine.id = item.id;
                        }
                        itemData.final_price = marketplaceOrder.final_price;
                        itemData.subtotal = marketplaceOrder.subtotal;
                        marketplaceOrderDetailRepo.UpsertMarketplaceOrderDetailApi(orderLine, personID, companyID);
                    }
                }
                // The upsert result supplies market_place_order_id, which is used to reload every
                // line of the order, including the one just written.
                var orderdata = marketplaceOrderDetailRepo.UpsertMarketplaceOrderDetailApi(orderLine, personID, companyID);
                //get duplicate & new order item
                var orderItemdetail = marketplaceOrderDetailRepo.GetOrderItemDetailByOrderId(orderdata.market_place_order_id, companyID)
                .ToList();

                // Totals are rebuilt from the saved unit prices of all lines: 2 × 4.50 and 5 ×
                // 1.00 give final_price and subtotal 14.00. No shipping, tax or discount is added
                // here.
                marketplaceOrder.final_price = 0;
                //reset current order
                foreach (var item in orderItemdetail)
                {
                    marketplaceOrder.final_price += item.unit_price * item.quantity;
                    marketplaceOrder.subtotal = marketplaceOrder.final_price;
                    orderLine.quantity = itemData.quantity;

                }
                itemData.final_price = marketplaceOrder.final_price;
                itemData.subtotal = marketplaceOrder.subtotal;
                // The unit_price reported back is the item's current store price, not a value read
                // from the stored line.
                itemData.unit_price = itemdata.store_price_value;
                // The rebuilt totals are saved on the order before itemData is returned carrying
                // them.
                marketplaceOrderRepo.UpsertMarketplaceOrderByApi(marketplaceOrder, personID, companyID);
                return itemData;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MarketplaceOrderService:AddMarketplaceOrderItem", "Company ID |" + companyID);
                return null;
            }
        }

        //Get marketPlace Order History
        public MarketplaceOrder_Detail GetMarketPlaceOrderHistoryDetail(int order_id, int company_id)
        {
            try
            {
                // company_id is used only to load the items. A null header from the repository
                // makes the next assignment throw, which the catch turns into null.
                MarketplaceOrder_Detail data = marketplaceOrderRepo.GetMarketPlaceOrderHistoryDetail(order_id);

                data.OrderDetail = marketplaceOrderRepo.GetAllOrderHistoryItems(order_id, company_id);
                return data;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MarketplaceOrderService:GetMarketPlaceOrderHistoryDetail", "Company ID |" + company_id);
                return null;
            }
        }

        //Get marketPlace Order gifts

        public List<GiftOrderDto> GetOrderGifts( int personID, int companyID)
        {
            try
            {
                List<GiftOrderDto> returnData = new List<GiftOrderDto>();
                // A personID of 0 returns an empty list without querying, and errors return null
                // rather than an empty list.
                if (personID != 0)
                {
                    returnData = marketplaceOrderRepo.GetOrderGifts( personID, companyID);
                }
                return returnData;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MarketplaceOrderService:GetMarketPlaceOrderHistoryDetail", "Company ID |" + companyID);
                return null;
            }
        }
        //Get Total Reward Point for Current Order

        public decimal GetCurrentOrderRewardPoint(int person_id, int comapnyId)
        {
            try
            {
                decimal totalRewardPoint = 0;
                // An order id of 0 means the person has no current order, so the total stays 0;
                // errors also yield 0.
                int orderId = marketplaceOrderRepo.GetCurrentOrder(person_id, comapnyId);
                if (orderId != 0)
                {
                    totalRewardPoint = marketplaceOrderRepo.GetTotalRewardPoint(orderId, comapnyId);

                }
                return totalRewardPoint;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MarketplaceOrderService:GetCurrentOrderRewardPoint", "Company ID |" + comapnyId);
                return 0;
            }
        }

        //upsert order & orderitem by Api
        public int UpsertMarketplaceOrderByApi(MarketPlaceOrderDetail orderDetail, int personID, int companyID)
        {
            try
            {
                MarketplaceOrder_Detail newOrder = new MarketplaceOrder_Detail();
                MarketplaceOrderDetail_Detail rateDetailData = new MarketplaceOrderDetail_Detail();
                List<MarketplaceOrderDetail_Detail> rateDetailDatalist = new List<MarketplaceOrderDetail_Detail>();
                itemDetailDTO itemdata = new itemDetailDTO();

                //Generate 5 digit number, call marketPlace Order Repo to verify uniqueness.
                string order_code = marketplaceOrderRepo.GenerateOrderCode(5);
                //default POI
                int POIid = marketplaceOrderRepo.GetDefaultPOIId(personID);
                //List for items in order

                decimal total_price = 0;
                // Items the repository cannot find are skipped. The subtotal sums price_list_value
                // × quantity over the rest, so 2 × 10.00 and 1 × 5.00 give 25.00.
                // AddMarketplaceOrderItem prices with store_price_value instead.
                foreach (var item in orderDetail.itemList)
                {
                    itemdata = marketplaceItemRepo.GetItemDetail(item.item_id, companyID);
                    if (itemdata != null)
                    {
                        rateDetailData = new MarketplaceOrderDetail_Detail();
                        total_price += itemdata.price_list_value * item.quantity;
                        rateDetailData.item_id = item.item_id;
                        rateDetailData.quantity = item.quantity;
                        rateDetailData.unit_price = itemdata.price_list_value;
                        rateDetailDatalist.Add(rateDetailData);
                    }
                }
                // If no item resolves, 0 is returned before anything is saved, and the order code
                // and POI id already fetched are dropped.
                if (rateDetailDatalist == null || rateDetailDatalist.Count == 0)
                {
                    return 0;
                }
                //Upsert Marketplace order
                newOrder.order_code = order_code;
                newOrder.subtotal = total_price;
                newOrder.discount_price = 0;
                newOrder.sales_tax = 0;
                // final_price is the subtotal plus shipping, so 25.00 with 4.00 shipping gives
                // 29.00. Discount, tax and reward fields start at 0 and the promo code is empty.
                newOrder.final_price = (total_price + orderDetail.shipping_price);
                newOrder.shipping_price = orderDetail.shipping_price;
                newOrder.promo_code = "";
                newOrder.poi_id = POIid;
                newOrder.redeem_reward_id = 0;
                newOrder.redeem_reward_point = 0;
                newOrder.person_id = personID;
                newOrder.company_id = companyID;
                // New orders start as Pending, order_queue holds the default POI id as text, and
                // the delivery date is set to the creation time.
                newOrder.order_status = Convert.ToInt16(Enums.OrderStatus.Pending);
                newOrder.order_delivery_date = DateTime.Now;
                newOrder.deliver_option_id = orderDetail.deliver_option_id;
                newOrder.billing_address = orderDetail.billing_address;
                newOrder.deliver_address = orderDetail.deliver_address;
                newOrder.order_queue = Convert.ToString(POIid);
                newOrder.create_date = DateTime.Now;
                newOrder.create_user = personID;
                newOrder.last_user = personID;
                newOrder.last_update = DateTime.Now;
                // blank insert for barcode image
                newOrder.barcode_content = "";
                // The barcode needs the id that the insert produces, so the first save goes out
                // with empty barcode fields.
                newOrder.barcode_image = null;

                // The returned order carries the generated id that the barcode content and every
                // order line depend on.
                MarketplaceOrder_Detail marketplaceOrder = marketplaceOrderRepo.UpsertMarketplaceOrderByApi(newOrder, personID, companyID); //Return order id

                int orderid = marketplaceOrder.id;

                // update barcode datd & image
                marketplaceOrder.barcode_content = "order_id="+ marketplaceOrder.id+"&order_code="+ order_code;
                // The content placed just above has the form "order_id=42&order_code=12345", the
                // same two values that VeryfyBarCode takes.
                try
                {
                    Barcode barcodeEncoder = new BarcodeLib.Barcode();
                    // Encodes a CODE128 symbol in black on white at 590 by 244 pixels, which is
                    // then stored as PNG bytes.
                    Image barcodeImage = barcodeEncoder.Encode(TYPE.CODE128, marketplaceOrder.barcode_content, Color.Black, Color.White, 590, 244);
                    using (MemoryStream barcodeStream = new MemoryStream())
                    {
                        barcodeImage.Save(barcodeStream, ImageFormat.Png);
                        marketplaceOrder.barcode_image = barcodeStream.ToArray();
                    }
                }
                catch (Exception ex)
                {
                    // A barcode failure is only logged; the order is still saved below with
                    // barcode_image left null.
                    ErrorHandler.ErrorLog(ex.Message, "Data:MarketplaceOrderService:UpsertMarketplaceOrderByApi-GenerateBarcode", "Company ID |" + companyID);  
                }
                // This second save of the same order adds the barcode content and, if encoding
                // succeeded, the image.
                marketplaceOrderRepo.UpsertMarketplaceOrderByApi(marketplaceOrder, personID, companyID);
                //Upsert Marketplace order detail
                foreach (var item in rateDetailDatalist)
                {
                    // Lines are written only once the order exists, and each one is pointed at the
                    // new order id.
                    item.market_place_order_id = marketplaceOrder.id;
                    marketplaceOrderDetailRepo.UpsertMarketplaceOrderDetailApi(item, personID, companyID);
                }
                // Returns the new order id; 0 means no item resolved or an exception reached the
                // outer catch.
                return orderid;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MarketplaceOrderService:UpsertMarketplaceOrderByApi", "Company ID |" + companyID);
                return 0;
            }
        }


        public string GetOrderHistoryBarCode(int order_id)
        {
            return marketplaceOrderRepo.GetMarketPlaceOrderHistoryBarCode(order_id);
        }

    

        public List<MarketplaceOrder_Detail> GetMarketPlaceOrderHistory(int personID, int companyID)
        {
            // Passes 0 in the place where GetMarketPlaceOrderHistorybysearchdevlivertype passes
            // its id argument.
            return marketplaceOrderRepo.GetMarketPlaceOrderHistory(personID, companyID,0);
        }

        public List<MarketplaceOrder_Detail> GetMarketPlaceOrderHistorybysearchdevlivertype(int personID, int companyID,int id)
        {
            return marketplaceOrderRepo.GetMarketPlaceOrderHistory(personID, companyID, id);
        }

        //Get History detail for redeem point

        public PointRedemptionDetail GetGiftOrderDetail(int order_id, int company_id)
        {
            // This method has no try/catch, so a null result here makes the next line throw to the
            // caller.
            PointRedemptionDetail data = marketplaceOrderRepo.GetGiftOrderDetail(order_id, company_id);

            data.orderDetail = marketplaceOrderRepo.GetGiftOrderItems(order_id, company_id);
            return data;
        }

        #endregion
    }
}
