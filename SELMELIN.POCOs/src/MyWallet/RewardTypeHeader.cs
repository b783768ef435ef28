/*
 * Defines a stored reward type header keyed by id and a RewardTypeHeaderDetail with the same
 * twenty data fields, among them a byte array icon. Each constructor copies all twenty from the
 * other type in one pass. State exists only on the stored type, and AutoMapper skips it through
 * IgnoreMap.
 */
using System;
using AutoMapper;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MyWallet
{
    public class RewardTypeHeader : IObjectWithState
    {
        [Key]
        public int id { get; set;}
        public String title { get; set;}
        public String description { get; set;}
        public DateTime create_date { get; set;}
        public int create_user { get; set;}
        public DateTime last_update { get; set;}
        public int last_user { get; set;}
        public int company_id { get; set;}
        public bool is_deleted { get; set;}
        public int reward_type_group_id { get; set; }
        /// <summary>
        /// rewardgroupname is text held next to reward_type_group_id; the two are copied separately
        /// and nothing here keeps them consistent.
        /// </summary>
        public String rewardgroupname { get; set; }
        /// <summary>
        /// value is an int while redumion_price is a String, so a price arrives as text and is not
        /// parsed here.
        /// </summary>
        public int value { get; set; }
        public String redumion_price { get; set; }
        public String comment { get; set; }
        public DateTime from_date { get; set; }
        public DateTime to_date { get; set; }
        public bool visible_in_rules { get; set; }
        /// <summary>
        /// A decimal, like weight_vs_money on RewardTypeDet.
        /// </summary>
        public decimal weight_vs_money { get; set; }
        /// <summary>
        /// A String here, unlike the bool with the same name on RewardTypeDet, so moving this value
        /// between the two types needs an explicit conversion.
        /// </summary>
        public String mandatory_equiv { get; set; }
        /// <summary>
        /// Arrays are reference types, so both constructors share the same icon array instead of
        /// copying its bytes; changing the bytes in place through one object changes the other.
        /// </summary>
        public byte[] icon { get; set; }

        [IgnoreMap]
        public State State { get; set; }


        public RewardTypeHeader()
        { }

        /// <summary>
        /// Copies every field from data; a null data throws NullReferenceException on the first
        /// read.
        /// </summary>
        public RewardTypeHeader(RewardTypeHeaderDetail data)
        {
            this.id = data.id;
            this.title = data.title;
            this.description = data.description;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.reward_type_group_id = data.reward_type_group_id;
            this.rewardgroupname = data.rewardgroupname;
            this.value = data.value;
            this.redumion_price = data.redumion_price;
            this.comment = data.comment;
            this.from_date = data.from_date;
            this.to_date = data.to_date;
            this.visible_in_rules = data.visible_in_rules;
            this.weight_vs_money = data.weight_vs_money;
            this.mandatory_equiv = data.mandatory_equiv;
            this.icon = data.icon;
        }
    }



    /// <summary>
    /// Has no Key and no State; its properties match RewardTypeHeader name for name and type for
    /// type.
    /// </summary>
    public class RewardTypeHeaderDetail  
    {
        public int id { get; set; }
        public String title { get; set; }
        public String description { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public int reward_type_group_id { get; set; }
        public String rewardgroupname { get; set; }
        public int value { get; set; }
        public String redumion_price { get; set; }
        public String comment { get; set; }
        public DateTime from_date { get; set; }
        public DateTime to_date { get; set; }
        public bool visible_in_rules { get; set; }
        public decimal weight_vs_money { get; set; }
        public String mandatory_equiv { get; set; }
        public byte[] icon { get; set; }

        public RewardTypeHeaderDetail()
        { }

        /// <summary>
        /// Mirrors the copy above and again shares the icon array reference.
        /// </summary>
        public RewardTypeHeaderDetail(RewardTypeHeader data)
        {
            this.id = data.id;
            this.title = data.title;
            this.description = data.description;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.reward_type_group_id = data.reward_type_group_id;
            this.rewardgroupname = data.rewardgroupname;
            this.value = data.value;
            this.redumion_price = data.redumion_price;
            this.comment = data.comment;
            this.from_date = data.from_date;
            this.to_date = data.to_date;
            this.visible_in_rules = data.visible_in_rules;
            this.weight_vs_money = data.weight_vs_money;
            this.mandatory_equiv = data.mandatory_equiv;
            this.icon = data.icon;
        }
    }
}
