/*
 * Defines a reward point for a redemption item in two shapes that convert into each other through
 * constructors: a state-tracked one that can hold a list of details, and a plain detail one
 * without that list.
 */
using BTInfra.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.Data.Repositories.Classes.PoiMember
{
    /// <summary>
    /// Implements IObjectWithState, and of the two classes it alone carries the Key attribute on
    /// id.
    /// </summary>
    public class RedemptionItemRewardPoint : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int redemption_item_master_id { get; set; }
        public int item_id { get; set; }
        public int reward_type_id { get; set; }
        public int reward_value { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        /// <summary>
        /// The constructor from a detail leaves this list null, and the reverse conversion drops
        /// it, so a round trip loses any details.
        /// </summary>
        public List<RedemptionItemRewardPointDetail> rewardpointdetail { get; set; }
        public string titlename { get; set; }

        public string title { get; set; }

        /// <summary>
        /// Excluded from AutoMapper mapping by the attribute and never set by either constructor,
        /// so it keeps its default value after a conversion.
        /// </summary>
        [AutoMapper.IgnoreMap]
        public State State { get; set; }

        public RedemptionItemRewardPoint()
        {
        }

        /// <summary>
        /// Copies the thirteen shared scalar fields; a null model throws NullReferenceException,
        /// and a field added to both classes must be copied here and in the reverse constructor.
        /// </summary>
        public RedemptionItemRewardPoint(RedemptionItemRewardPointDetail model)
        {
            id = model.id;
            redemption_item_master_id = model.redemption_item_master_id;
            item_id = model.item_id;
            reward_type_id = model.reward_type_id;
            reward_value = model.reward_value;
            create_date = model.create_date;
            create_user = model.create_user;
            last_user = model.last_user;
            last_update = model.last_update;
            is_deleted = model.is_deleted;
            company_id = model.company_id;
            titlename = model.titlename;
            title = model.title;
        }
    }

    /// <summary>
    /// Has the same scalar fields as RedemptionItemRewardPoint but no State, no detail list and no
    /// Key attribute.
    /// </summary>
    public class RedemptionItemRewardPointDetail 
    {
        public int id { get; set; }
        public int redemption_item_master_id { get; set; }
        public int item_id { get; set; }
        public int reward_type_id { get; set; }
        public int reward_value { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public string titlename { get; set; }

        public string title { get; set; }

        public RedemptionItemRewardPointDetail()
        {
        }

        /// <summary>
        /// Mirrors the constructor above, copying the same thirteen fields in the same order.
        /// </summary>
        public RedemptionItemRewardPointDetail(RedemptionItemRewardPoint model)
        {
            id = model.id;
            redemption_item_master_id = model.redemption_item_master_id;
            item_id = model.item_id;
            reward_type_id = model.reward_type_id;
            reward_value = model.reward_value;
            create_date = model.create_date;
            create_user = model.create_user;
            last_user = model.last_user;
            last_update = model.last_update;
            is_deleted = model.is_deleted;
            company_id = model.company_id;
            titlename = model.titlename;
            title = model.title;
        }
    }
}
