/*
 * A marketplace order entity and its detail class, plus two item-level shapes. MarketplaceOrder
 * holds the stored order: decimal money amounts, reward redemption values, integer status codes,
 * the delivery choice with its addresses, and barcode data. MarketplaceOrder_Detail receives those
 * values through its copy constructor and adds label strings, a view form of the barcode image and
 * a list of item lines for display. POIOrderItemListDTO describes one of those lines, and
 * MarketPlaceOrderDetail carries an incoming cart order. Status and payment state are plain
 * integers, and their text labels exist only on the detail side.
 */
using System;
using BTInfra.Data;
using AutoMapper;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;

namespace SELMELIN.POCOs.MarketplaceNew
{
    /// <summary>
    /// A placed order. subtotal, discount_price, shipping_price, sales_tax and final_price are
    /// stored side by side, and nothing in this class computes one from the others, so whoever sets
    /// them keeps them consistent.
    /// </summary>
    public class MarketplaceOrder : IObjectWithState
    {
        [Key]
        public int id { get; set; }          
        public string order_code { get; set; }                             
        public decimal subtotal { get; set; }                                    
        public decimal discount_price { get; set; }                           
        public decimal shipping_price { get; set; }                             
        public decimal sales_tax { get; set; }                            
        public decimal final_price { get; set; }                             
        public string promo_code { get; set; }                     
        public int poi_id { get; set; }                            
        public string person_name { get; set; }                                     
        public string poi_name { get; set; }                                     
        public int redeem_reward_id { get; set; }
        public int redeem_reward_point { get; set; }   //for points these values will used           
        public int person_id { get; set; }                              
        public int order_status { get; set; }          
        public DateTime order_delivery_date { get; set; }
        public int deliver_option_id { get; set; }                     
        public string billing_address { get; set; }              
        public string deliver_address { get; set; }                             
        public string order_queue { get; set; }                                      
        public DateTime create_date { get; set; }                  
        public int create_user { get; set; }                       
        public DateTime last_update { get; set; }                  
        public int last_user { get; set; }                         
        public int company_id { get; set; }                                
        public bool is_deleted { get; set; }
        public string delay_time { get; set; }
        public int payment_status { get; set; }
        public string barcode_content { get; set; }
        /// <summary>
        /// A decimal, unlike the int redeem_reward_point, so arithmetic that mixes the two is
        /// carried out in decimal.
        /// </summary>
        public decimal total_reward_point { get; set; }

        /// <summary>
        /// Raw barcode image bytes, stored next to barcode_content. The array is shared by
        /// reference with any detail object built from this entity.
        /// </summary>
        public byte[] barcode_image { get; set; }

        /// <summary>
        /// Ignored by AutoMapper and not copied by either constructor.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public MarketplaceOrder()
        {
        }

        /// <summary>
        /// Copies every stored value except person_name and delay_time. Those stay null on the new
        /// entity even when the detail carries them.
        /// </summary>
        public MarketplaceOrder(MarketplaceOrder_Detail data)
        {
            this.id = data.id;
            this.order_code = data.order_code;
            this.subtotal = data.subtotal;
            this.discount_price = data.discount_price;
            this.shipping_price = data.shipping_price;
            this.sales_tax = data.sales_tax;
            this.final_price = data.final_price;
            this.promo_code = data.promo_code;
            this.poi_id = data.poi_id;
            this.redeem_reward_id = data.redeem_reward_id;
            this.redeem_reward_point = data.redeem_reward_point;
            this.person_id = data.person_id;
            this.poi_name = data.poi_name;
            this.order_status = data.order_status;
            this.order_delivery_date = data.order_delivery_date;
            this.deliver_option_id = data.deliver_option_id;
            this.billing_address = data.billing_address;
            this.deliver_address = data.deliver_address;
            this.order_queue = data.order_queue;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id =data.company_id;
            this.is_deleted = data.is_deleted;
            this.payment_status = data.payment_status;
            this.barcode_content = data.barcode_content;
            this.barcode_image = data.barcode_image;
            this.total_reward_point = data.total_reward_point;
            
        }
    }

    //Detail
    public class MarketplaceOrder_Detail
    {
        public int id { get; set; }
        public string order_code { get; set; }
        public string person_name { get; set; }
        public string poi_name { get; set; }
        public string reward_title { get; set; }        
        public decimal subtotal { get; set; }
        public decimal discount_price { get; set; }
        public decimal shipping_price { get; set; }
        public decimal sales_tax { get; set; }
        public decimal final_price { get; set; }
        public string promo_code { get; set; }
        public int poi_id { get; set; }
        public int redeem_reward_id { get; set; }
        public int redeem_reward_point { get; set; }
        public int person_id { get; set; }
        public int order_status { get; set; }
        /// <summary>
        /// order_status_label, delivery_option_label, payment_status_label and barcode_image_view
        /// have no counterpart on the entity. The copy constructor leaves them null, so a caller
        /// has to fill them for display.
        /// </summary>
        public string order_status_label { get; set; }
        public DateTime order_delivery_date { get; set; }
        public int deliver_option_id { get; set; }
        public string billing_address { get; set; }
        public string deliver_address { get; set; }
        public string order_queue { get; set; }
        public string delivery_option_label { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public string delay_time { get; set; }
        public int payment_status { get; set; }
        public string payment_status_label { get; set; }
        public string barcode_content { get; set; }
        public byte[] barcode_image { get; set; }
        public string barcode_image_view { get; set; }
        /// <summary>
        /// item_id, reward_title and OrderDetail are also left unset by the copy constructor.
        /// OrderDetail stays null, not an empty list, until it is assigned.
        /// </summary>
        public int item_id { get; set; }
        public decimal total_reward_point { get; set; }
        public List<POIOrderItemListDTO> OrderDetail { get; set; }
        public MarketplaceOrder_Detail()
        {
        }

        /// <summary>
        /// Mirrors the entity-from-detail constructor. It copies the same values but not
        /// person_name or delay_time, and every label, list and view field keeps its default.
        /// </summary>
        public MarketplaceOrder_Detail(MarketplaceOrder data)
        {
            this.id = data.id;
            this.order_code = data.order_code;
            this.subtotal = data.subtotal;
            this.discount_price = data.discount_price;
            this.shipping_price = data.shipping_price;
            this.sales_tax = data.sales_tax;
            this.final_price = data.final_price;
            this.promo_code = data.promo_code;
            this.poi_id = data.poi_id;
            this.redeem_reward_id = data.redeem_reward_id;
            this.redeem_reward_point = data.redeem_reward_point;
            this.person_id = data.person_id;
            this.poi_name = data.poi_name;
            this.order_status = data.order_status;
            this.order_delivery_date = data.order_delivery_date;
            this.deliver_option_id = data.deliver_option_id;
            this.billing_address = data.billing_address;
            this.deliver_address = data.deliver_address;
            this.order_queue = data.order_queue;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.payment_status = data.payment_status;
            this.barcode_content = data.barcode_content;
            this.barcode_image = data.barcode_image;
            this.total_reward_point = data.total_reward_point;
            
        }
    }

    //POI ORDER ITEM POCO
    public class POIOrderItemListDTO
    {
        /// <summary>
        /// One display line of an order: the item, its quantity and unit price, the reward type and
        /// value, and an image string.
        /// </summary>
        public string item_name { get; set; }
        public int item_id { get; set; }
        public int quantity { get; set; }
        /// <summary>
        /// A double here, while order amounts elsewhere are decimal, so converting a value such as
        /// 0.1 between the two can change it slightly.
        /// </summary>
        public double unit_price { get; set; }
        public string item_full_title { get; set; }
        public string reward_type { get; set; }
        public int reward_value { get; set; }
        public string image { get; set; }
    }

    /// <summary>
    /// An order placed from the mobile app: the cart's items and quantities, the shipping price
    /// and the delivery choice with its addresses.
    /// </summary>
    public class MarketPlaceOrderDetail
    {
        /// <summary>
        /// The class gives no default, so the list is null unless the sender supplies items.
        /// </summary>
        public List<itemcartDTO> itemList { get; set; }
        public decimal shipping_price { get; set; }
        public int deliver_option_id { get; set; }
        public string billing_address { get; set; }
        public string deliver_address { get; set; }
    }
}
