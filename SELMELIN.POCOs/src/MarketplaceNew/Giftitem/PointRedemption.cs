/*
 * Holds one point-redemption record as a flat set of properties that also carries a State value
 * through IObjectWithState. Objects come either from the parameterless constructor, with every
 * field at its default, or from a PointRedemptionDetail whose values are copied field by field, so
 * a field added here needs a matching line in the copy constructor.
 */
using System;
using BTInfra.Data;
using AutoMapper;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MarketplaceNew.Giftitem
{
    /// <summary>
    /// Stored point redemption with delivery details and the resulting balance_points for
    /// person_id.
    /// </summary>
    public class PointRedemption : IObjectWithState
    {
        /// <summary>
        /// The [Key] attribute marks id as the key for tools that read DataAnnotations.
        /// </summary>
        [Key]
        public int id { get; set; }          
        public string address { get; set; }      
        public string name { get; set; }      
        public string post_code { get; set; }      
        public string mobile { get; set; }      
        public string surname { get; set; }      
        public int points { get; set; }       
        public int reward_type_id { get; set; }       
        public int gift_id { get; set; }       
        public int address_id { get; set; }       
        public int delivery_type_id { get; set; }       
        public int default_pharmacy_id { get; set; }       
        public int balance_points { get; set; }       
        public int person_id { get; set; }                  
        public DateTime create_date { get; set; }           
        public int create_user { get; set; }                  
        public DateTime last_update { get; set; }             
        public int last_user { get; set; }                    
        public int company_id { get; set; }                            
        public bool is_deleted { get; set; }    
        public bool isactive { get; set; }

        /// <summary>
        /// With [IgnoreMap], AutoMapper skips State, so mapping into an existing object keeps that
        /// object's State.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        /// <summary>
        /// Strings stay null, numbers 0, flags false and dates DateTime.MinValue until set.
        /// </summary>
        public PointRedemption()
        {
        }

        /// <summary>
        /// Every field except State is copied from the detail.
        /// </summary>
        public PointRedemption(PointRedemptionDetail data)
        {
            // data must not be null, or the first read throws NullReferenceException.
            this.id = data.id;
            this.address = data.address ;
            this.name = data.name ;
            this.post_code = data.post_code ;
            this.mobile = data.mobile ;
            this.surname = data.surname ;
            this.points = data.points ;
            this.reward_type_id = data.reward_type_id ;
            this.gift_id = data.gift_id ;
            this.address_id = data.address_id ;
            this.delivery_type_id = data.delivery_type_id ;
            this.default_pharmacy_id = data.default_pharmacy_id ;
            this.balance_points = data.balance_points ;
            this.person_id = data.person_id ;
            // Assignments here follow a different order from the declarations, so check the whole
            // list by name when adding a field.
            this.isactive = data.isactive;
            this.create_date = data.create_date ;
            this.create_user = data.create_user ;
            this.last_update = data.last_update ;
            this.last_user = data.last_user ;
            this.company_id = data.company_id ;
            // Since State is never assigned, it keeps its default until the caller sets it.
            this.is_deleted = data.is_deleted ;
        }  
    }
}
