/*
 * A gift catalogue entity and its mirror detail class, each with a constructor that copies all
 * seventeen fields from the other. Besides stored columns, both carry helper values such as
 * rewardtypename, icon and file_data bytes, an image string, attachment_id and count. Byte arrays
 * are copied by reference, so an entity and the detail built from it share the same icon and
 * file_data arrays until one of them is replaced. Adding a field means changing both classes and
 * both constructors.
 */
using System;
using BTInfra.Data;
using AutoMapper;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MarketplaceNew.Giftitem
{
    /// <summary>
    /// A redeemable gift with its name, points value and reward type, plus audit fields and
    /// separate soft-delete and active flags.
    /// </summary>
    public class Gifts : IObjectWithState
    {
        [Key]
        public int id { get; set; }          
        public string name { get; set; }       
        public int points { get; set; }                                     
        public int reward_type_id { get; set; }                         
        public DateTime create_date { get; set; }           
        public int create_user { get; set; }                  
        public DateTime last_update { get; set; }             
        public int last_user { get; set; }                    
        public int company_id { get; set; }                            
        public bool is_deleted { get; set; }                 
        public bool isactive { get; set; }
        /// <summary>
        /// Image data appears both as raw bytes (icon, file_data) and as a string (image). Nothing
        /// here converts between them, so each has to be set on its own.
        /// </summary>
        public byte[] icon { get; set; }
        public string image { get; set; }
        public int attachment_id { get; set; }
        public string rewardtypename { get; set; }
        public byte[] file_data { get; set; }
        public int count { get; set; }

        /// <summary>
        /// Ignored by AutoMapper and not copied by either constructor.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public Gifts()
        {
        }

        /// <summary>
        /// Copies the detail field by field, and State keeps its default. For example, a detail
        /// with points 500 and count 3 gives an entity with the same 500 and 3.
        /// </summary>
        public Gifts(GiftsDetail data)
        {
            this.id = data.id;
            this.name = data.name;
            this.reward_type_id = data.reward_type_id;
            this.points = data.points;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.isactive = data.isactive;
            this.rewardtypename = data.rewardtypename;
            this.icon = data.icon;
            this.image = data.image;
            this.attachment_id = data.attachment_id;
            this.file_data = data.file_data;
            this.count = data.count;
        }  
    }

    //Detail
    public class GiftsDetail
    {
        public int id { get; set; }          
        public string name { get; set; }       
        public int points { get; set; }                             
        public int reward_type_id { get; set; }                         
        public DateTime create_date { get; set; }           
        public int create_user { get; set; }                  
        public DateTime last_update { get; set; }             
        public int last_user { get; set; }                    
        public int company_id { get; set; }                            
        public bool is_deleted { get; set; }    
        public bool isactive { get; set; }
        public string rewardtypename { get; set; }
        public byte[] icon { get; set; }
        public string image { get; set; }
        public int attachment_id { get; set; }
        public byte[] file_data { get; set; }
        public int count { get; set; }

        public GiftsDetail()
        {
        }

        /// <summary>
        /// Reverse copy of the same seventeen fields. Because the arrays are shared, changing bytes
        /// inside icon or file_data on one object shows through the other.
        /// </summary>
        public GiftsDetail(Gifts data)
        {
            this.id = data.id;
            this.name = data.name;
            this.reward_type_id = data.reward_type_id;
            this.points = data.points ;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.isactive = data.isactive;
            this.rewardtypename = data.rewardtypename;
            this.icon = data.icon;
            this.image = data.image;
            this.attachment_id = data.attachment_id;
            this.file_data = data.file_data;
            this.count = data.count;
        }  
    }
}
