/*
 * Transfer form of a reward type, mirroring RewardType's fields without the key attribute or
 * state. It adds Reward_type_id, titlename and a Detail list. Its constructor copies RewardType
 * field by field, the reverse of RewardType's own constructor, so both classes and both
 * constructors must be edited together when a field changes.
 */
using System;
using System.Collections.Generic;
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet
{
    public class RewardTypeDetail
    {
        #region DataProperties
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
        public byte[] icon { get; set; }
        public string image { get; set; }
        
        /// <summary>
        /// Reward_type_id and titlename exist only in this class and neither constructor fills
        /// them. After a conversion from RewardType they hold 0 and null, and converting back to
        /// RewardType drops them.
        /// </summary>
        public int Reward_type_id { get; set; }
        public string titlename { get; set; }
        
        /// <summary>
        /// Not copied by either constructor, so after a conversion it stays null until the caller
        /// sets it.
        /// </summary>
        public List<RewardTypeDet> Detail { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Explicit because the copy constructor otherwise removes the implicit parameterless
        /// constructor.
        /// </summary>
        public RewardTypeDetail()
        { }

        /// <summary>
        /// Copies every field that RewardType shares with this class. icon is copied as a
        /// reference, so both objects point at one byte array. A null data throws
        /// NullReferenceException.
        /// </summary>
        public RewardTypeDetail(RewardType data)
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
