/*
 * One stored line of a marketplace order and its mirror detail class, with copy constructors that
 * move all eleven fields between them, plus two shapes for adding items to an order. A line points
 * to its order through market_place_order_id and records the item, quantity and unit price. No
 * line total is stored; quantity 3 at unit_price 2.50 would give 7.50. The entity name differs
 * only in the case of one letter from MarketPlaceOrderDetail, the cart order shape in the same
 * namespace.
 */
using System;
using BTInfra.Data;
using AutoMapper;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MarketplaceNew
{
    public class MarketplaceOrderDetail : IObjectWithState
    {
        [Key]
        public int id { get; set; }          
        public int market_place_order_id { get; set; }       
        public int item_id { get; set; }                                    
        public int quantity { get; set; }                           
        /// <summary>
        /// Decimal, unlike the double unit_price on POIOrderItemListDTO, so filling one from the
        /// other needs an explicit conversion.
        /// </summary>
        public decimal unit_price { get; set; }
        public DateTime create_date { get; set; }                  
        public int create_user { get; set; }                       
        public DateTime last_update { get; set; }                  
        public int last_user { get; set; }                         
        public int company_id { get; set; }                                
        public bool is_deleted { get; set; }      

        /// <summary>
        /// Ignored by AutoMapper and not copied by either constructor.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public MarketplaceOrderDetail()
        {
        }

        /// <summary>
        /// Copies all eleven fields; State keeps its default.
        /// </summary>
        public MarketplaceOrderDetail(MarketplaceOrderDetail_Detail data)
        {
            this.id = data.id;
            this.market_place_order_id = data.market_place_order_id;
            this.item_id = data.item_id;
            this.quantity = data.quantity;
            this.unit_price = data.unit_price;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    //Detail
    public class MarketplaceOrderDetail_Detail
    {
        public int id { get; set; }          
        public int market_place_order_id { get; set; }       
        public int item_id { get; set; }                                    
        public int quantity { get; set; }                           
        public decimal unit_price { get; set; }
        public DateTime create_date { get; set; }                  
        public int create_user { get; set; }                       
        public DateTime last_update { get; set; }                  
        public int last_user { get; set; }                         
        public int company_id { get; set; }                                
        public bool is_deleted { get; set; }       

        public MarketplaceOrderDetail_Detail()
        {
        }

        /// <summary>
        /// Reverse copy of the same eleven fields, giving a round trip that keeps everything except
        /// State.
        /// </summary>
        public MarketplaceOrderDetail_Detail(MarketplaceOrderDetail data)
        {
            this.id = data.id;
            this.market_place_order_id = data.market_place_order_id;
            this.item_id = data.item_id;
            this.quantity = data.quantity;
            this.unit_price = data.unit_price;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    /// <summary>
    /// An item with a quantity and two totals, final_price and subtotal, but no unit price. Nothing
    /// here relates these numbers to each other.
    /// </summary>
    public class MarketplaceProductOrderAddDetail
    {
        public int id { get; set; }          
        public int item_id { get; set; }                                    
        public int quantity { get; set; }                                                  
        public decimal final_price { get; set; }       
        public decimal subtotal { get; set; }
    }

    /// <summary>
    /// Like MarketplaceProductOrderAddDetail, but it also carries unit_price and an isNew flag. It
    /// has no logic of its own.
    /// </summary>
    public class MarketplaceOrderAddItem
    {
        public int id { get; set; }          
        public int item_id { get; set; }
        public bool isNew { get; set; }                                    
        public int quantity { get; set; }       
        public decimal unit_price { get; set; }                            
        public decimal final_price { get; set; }       
        public decimal subtotal { get; set; }
    }
}
