/*
 * A VAT record entity and its mirror detail class, each with a constructor that copies all
 * fourteen fields from the other. A record links a vat value and code to an item through Item_ID
 * and bounds it with date_from and date_to. It also carries a description, an active flag, a
 * soft-delete flag and audit fields. Nothing here validates the values or relates the two dates.
 */
using System;
using BTInfra.Data;
using AutoMapper;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MarketplaceNew
{
    /// <summary>
    /// The stored form, tracked through State. Conversions to and from MarketplaceVat_Detail go
    /// through the two copy constructors.
    /// </summary>
    public class MarketplaceVat : IObjectWithState
    {
        [Key]
        public int id { get; set; }                          
        /// <summary>
        /// Kept as a string, so any code that calculates with it has to parse it first. A value
        /// that is not a number fails only at that point.
        /// </summary>
        public string vat { get; set; }                                      
        public string description { get; set; }                            
        public string code { get; set; }                                      
        /// <summary>
        /// Both dates are non-nullable DateTime, so an open-ended range cannot be stored as null. A
        /// date that was never set reads as DateTime.MinValue.
        /// </summary>
        public DateTime date_from { get; set; }                    
        public DateTime date_to { get; set; }                      
        public DateTime create_date { get; set; }                  
        public int create_user { get; set; }                       
        public DateTime last_update { get; set; }                  
        public int last_user { get; set; }                         
        public int company_id { get; set; }                                
        public bool is_deleted { get; set; }
        public bool IsActive { get; set; }                        
        public int Item_ID { get; set; }      

        /// <summary>
        /// Ignored by AutoMapper and not copied by either constructor.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public MarketplaceVat()
        {
        }

        /// <summary>
        /// Copies all fourteen fields. Nothing checks that date_from comes before date_to.
        /// </summary>
        public MarketplaceVat(MarketplaceVat_Detail data)
        {
            this.id = data.id;
            this.code = data.code;
            this.vat = data.vat;
            this.description = data.description;
            this.date_from = data.date_from;
            this.date_to = data.date_to;
            this.IsActive = data.IsActive;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.Item_ID = data.Item_ID;
        }
    }

    //Detail
    public class MarketplaceVat_Detail
    {
        public int id { get; set; }                          
        public string vat { get; set; }                                      
        public string description { get; set; }                            
        public string code { get; set; }                                      
        public DateTime date_from { get; set; }                    
        public DateTime date_to { get; set; }                      
        public DateTime create_date { get; set; }                  
        public int create_user { get; set; }                       
        public DateTime last_update { get; set; }                  
        public int last_user { get; set; }                         
        public int company_id { get; set; }                                
        public bool is_deleted { get; set; }
        public bool IsActive { get; set; }                        
        public int Item_ID { get; set; }

        public MarketplaceVat_Detail()
        {
        }

        /// <summary>
        /// Reverse copy of the same fourteen fields, keeping everything except State.
        /// </summary>
        public MarketplaceVat_Detail(MarketplaceVat data)
        {
            this.id = data.id;
            this.code = data.code;
            this.vat = data.vat;
            this.description = data.description;
            this.date_from = data.date_from;
            this.date_to = data.date_to;
            this.IsActive = data.IsActive;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.Item_ID = data.Item_ID;
        }
    }
}
