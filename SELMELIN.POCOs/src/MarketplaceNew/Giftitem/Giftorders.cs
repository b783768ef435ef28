/*
 * Pairs a gift order line entity with a detail class that mirrors its fields. Each class has a
 * constructor that copies every data field from the other, so values can move between the stored
 * shape and the shape used elsewhere. The detail class also nests two read shapes that list gift
 * orders with their lines. A new column has to be added to both classes and both copy
 * constructors, or it is dropped on conversion.
 */
using System;
using BTInfra.Data;
using AutoMapper;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;

namespace SELMELIN.POCOs.MarketplaceNew.Giftitem
{
    /// <summary>
    /// One gift line of an order: which gift, how many, and a points value, with audit fields and
    /// separate soft-delete and active flags.
    /// </summary>
    public class Giftorders : IObjectWithState
    {
        [Key]
        public int id { get; set; }          
        public int order_id { get; set; }       
        public int quantity { get; set; }       
        public int points { get; set; }       
        public int gift_id { get; set; }                          
        public DateTime create_date { get; set; }           
        public int create_user { get; set; }                  
        public DateTime last_update { get; set; }             
        public int last_user { get; set; }                    
        public int company_id { get; set; }                            
        public bool is_deleted { get; set; }   
        public bool isactive { get; set; }

        /// <summary>
        /// Ignored by AutoMapper. The copy constructors skip it too, so a converted entity starts
        /// with State at its default.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public Giftorders()
        {
        }

        /// <summary>
        /// Copies all twelve data fields one by one. The detail class has no State, so State is
        /// left unset.
        /// </summary>
        public Giftorders(GiftordersDetail data)
        {
            this.id = data.id;
            this.order_id = data.order_id;
            this.gift_id = data.gift_id;
            this.quantity = data.quantity;
            this.points  = data.points;
            this.isactive = data.isactive;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    //Detail
    public class GiftordersDetail
    {
        public int id { get; set; }          
        public int quantity { get; set; }    
        public int order_id { get; set; }          
        public int points { get; set; }  
        public int gift_id { get; set; }                        
        public DateTime create_date { get; set; }           
        public int create_user { get; set; }                  
        public DateTime last_update { get; set; }             
        public int last_user { get; set; }                    
        public int company_id { get; set; }                            
        public bool is_deleted { get; set; }      
        public bool isactive { get; set; }  

        public GiftordersDetail()
        {
        }

        /// <summary>
        /// Performs the same twelve-field copy in the reverse direction. Together the two
        /// constructors give a round trip that keeps every field except State.
        /// </summary>
        public GiftordersDetail(Giftorders data)
        {
            this.id = data.id;
            this.order_id = data.order_id;
            this.gift_id = data.gift_id;
            this.quantity = data.quantity;
            this.points = data.points ;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.isactive = data.isactive;
        }  

        /// <summary>
        /// Nested inside GiftordersDetail, so outside code must name it
        /// GiftordersDetail.GiftOrderDto. total_point is nullable, so an order with no total can
        /// carry null instead of 0.
        /// </summary>
        public class GiftOrderDto
        {
            public int id { get; set; }
            public int person_id { get; set; }
            public int? total_point { get; set; }
            public DateTime create_date { get; set; }
            public DateTime shipping_date { get; set; }
            public List<GiftOrderDetail> orderDetail { get; set; }
        }

        /// <summary>
        /// One line of a GiftOrderDto, adding the gift's name and image for display.
        /// </summary>
        public class GiftOrderDetail
        {
            public int id { get; set; }
            public int gift_id { get; set; }
            public int points { get; set; }
            public string name { get; set; }
            public string image { get; set; }
        }
    }
}
