/*
 * Links a person to a poi_id as a favourite with an order_no, and mirrors the record in a detail
 * class. The copy constructors move all eleven fields in each direction. The is_deleted and active
 * flags are independent, so a record can be inactive without being deleted, and each has to be
 * checked on its own.
 */
using System;
using BTInfra.Data;
using AutoMapper;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MarketplaceNew
{
    public class UserFavouritePOI: IObjectWithState
    {
        [Key]
        public int id { get; set; }          
        public int poi_id { get; set; }                                      
        public int person_id { get; set; }                            
        /// <summary>
        /// A plain integer. Nothing here enforces uniqueness or ordering among one person's
        /// favourites.
        /// </summary>
        public int order_no { get; set; }                                  
        public DateTime create_date { get; set; }                  
        public int create_user { get; set; }                       
        public DateTime last_update { get; set; }                  
        public int last_user { get; set; }                         
        public int company_id { get; set; }                                
        public bool is_deleted { get; set; }     
        public bool active { get; set; }                                

        /// <summary>
        /// Unlike the other entities, State has no IgnoreMap attribute, so AutoMapper treats it as
        /// an ordinary member in any map that involves this type.
        /// </summary>
        public State State { get; set; }

        public UserFavouritePOI()
        {
        }

        /// <summary>
        /// Copies all eleven fields, and State keeps its default.
        /// </summary>
        public UserFavouritePOI(UserFavouritePOIDetail data)
        {
            this.id = data.id;
            this.poi_id = data.poi_id;
            this.person_id = data.person_id;
            this.order_no = data.order_no;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.active = data.active;
        }
    }

    //Detail
    public class UserFavouritePOIDetail
    {
        public int id { get; set; }          
        public int poi_id { get; set; }                                      
        public int person_id { get; set; }                            
        public int order_no { get; set; }                                  
        public DateTime create_date { get; set; }                  
        public int create_user { get; set; }                       
        public DateTime last_update { get; set; }                  
        public int last_user { get; set; }                         
        public int company_id { get; set; }                                
        public bool is_deleted { get; set; }     
        public bool active { get; set; }       

        public UserFavouritePOIDetail()
        {
        }

        /// <summary>
        /// Reverse copy of the same eleven fields, keeping everything except State.
        /// </summary>
        public UserFavouritePOIDetail(UserFavouritePOI data)
        {
            this.id = data.id;
            this.poi_id = data.poi_id;
            this.person_id = data.person_id;
            this.order_no = data.order_no;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.active = data.active;
        }
    }
}
