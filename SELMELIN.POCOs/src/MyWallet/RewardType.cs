/*
 * Entity form of a reward type. It carries a primary key, dates, a group id and name, value and
 * price fields, an icon and image, and a BTInfra state. The constructor below builds it from
 * RewardTypeDetail, and RewardTypeDetail has the reverse constructor, so the two convert field by
 * field in both directions. A field added here must also be added to RewardTypeDetail and to both
 * constructors, or it silently stays at its default after a conversion.
 */
using System;
using System.Collections.Generic;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet
{
    public class RewardType:IObjectWithState
    {



        #region DataProperties
        /// <summary>
        /// Marks id as the primary key under the DataAnnotations convention; no other field here
        /// carries a key attribute.
        /// </summary>
        [Key]
        public int id  { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public Boolean is_deleted { get; set; }
        public int reward_type_group_id { get; set; }
        public string rewardgroupname { get; set; }
        public int value { get; set; }
        public string redumion_price { get; set; }
        public string comment { get; set; }
        public DateTime from_date { get; set; }
        public DateTime to_date { get; set; }
        public Boolean visible_in_rules { get; set; }
        public decimal weight_vs_money { get; set; }
        public Boolean mandatory_equiv { get; set; }
        public int attachmentId { get; set; }
        public int detail_id { get; set; }


        /// <summary>
        /// Arrays are reference types, so both copy constructors share this byte array instead of
        /// cloning it, and a change to its bytes shows in both objects.
        /// </summary>
        public byte[] icon { get; set; }
        public string image { get; set; }
        /// <summary>
        /// Neither copy constructor touches Detail, so it stays null after a conversion in either
        /// direction and must be set by the caller.
        /// </summary>
        public List<RewardTypeDet> Detail { get; set; }
        /// <summary>
        /// AutoMapper skips State when mapping, so the destination keeps its own value, which is
        /// the default on a fresh object. RewardTypeDetail has no State at all.
        /// </summary>
        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Kept explicit because declaring the copy constructor removes the implicit parameterless
        /// one, and new RewardType() depends on it.
        /// </summary>
        public RewardType()
        { }

        /// <summary>
        /// Copies every scalar field plus icon and image from data, but not Detail or State. A null
        /// data throws NullReferenceException on the first read.
        /// </summary>
        public RewardType(RewardTypeDetail data)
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
            this.attachmentId = data.attachmentId;
            this.detail_id = data.detail_id;
            this.icon = data.icon;
            this.image = data.image;
        }
        #endregion


    }
}
