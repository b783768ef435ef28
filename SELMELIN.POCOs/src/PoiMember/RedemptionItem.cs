/*
 * Defines a redeemable item in three shapes: RedemptionItem, the keyed record with State;
 * RedemptionItemDetail, which adds a decimal reward_value and a list of
 * RedemptionItemRewardPointDetail; and RedemptionItemId, a bare id and title pair. The first two
 * convert into each other through constructors that copy the sixteen fields they share. The values
 * outside that shared set, count on one side and reward_value and the list on the other, are not
 * carried by those constructors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes.PoiMember;

namespace SELMELIN.POCOs.PoiMember
{
    public class RedemptionItem : IObjectWithState
    {
        [Key]
        public int id { get; set; }

        public string title { get; set; }
        public string barcode { get; set; }

        public string item_full_title { get; set; }

        public string description { get; set; }

        public string item_manufacturer { get; set; }

        public bool is_active { get; set; }

        public string comment { get; set; }

        public DateTime create_date { get; set; }

        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        public bool is_deleted { get; set; }

        public string item_code { get; set; }

        public string alt_item_code { get; set; }

        /// <summary>
        /// Not set by the constructor from RedemptionItemDetail, so a converted item has count 0
        /// until assigned.
        /// </summary>
        public int count { get; set; }

        /// <summary>
        /// IgnoreMap makes AutoMapper skip State when mapping this type.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }
        public RedemptionItem()
        { }

        /// <summary>
        /// Copies id, both titles, barcode, description, manufacturer, the active and deleted
        /// flags, comment, the audit fields, company and both item codes; State stays at its
        /// default.
        /// </summary>
        public RedemptionItem(RedemptionItemDetail model)
        {
            this.id = model.id;
            this.title = model.title;
            this.item_full_title = model.item_full_title;
            this.barcode = model.barcode;
            this.description = model.description;
            this.item_manufacturer = model.item_manufacturer;
            this.is_active = model.is_active;
            this.comment = model.comment;
            this.create_date = model.create_date;
            this.create_user = model.create_user;
            this.last_user = model.last_user;
            this.last_update = model.last_update;
            this.is_deleted = model.is_deleted;
            this.company_id = model.company_id;
            this.item_code = model.item_code;
            this.alt_item_code = model.alt_item_code;
        }
    }
    public class RedemptionItemDetail
    {
        public int id { get; set; }

        public string title { get; set; }
        public string barcode { get; set; }

        public string item_full_title { get; set; }

        public string description { get; set; }

        public string item_manufacturer { get; set; }

        public bool is_active { get; set; }

        public string comment { get; set; }

        public DateTime create_date { get; set; }

        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        public bool is_deleted { get; set; }

        public string item_code { get; set; }

        public string alt_item_code { get; set; }

        /// <summary>
        /// A decimal while the other numeric members are ints; it is 0 after conversion from
        /// RedemptionItem.
        /// </summary>
        public decimal reward_value { get; set; }

        /// <summary>
        /// Null until assigned; neither constructor creates the list.
        /// </summary>
        public List<RedemptionItemRewardPointDetail> itemRewardPointdetail { get; set; }

        public RedemptionItemDetail()
        { }
        /// <summary>
        /// Mirrors RedemptionItem's constructor over the same sixteen fields, so turning an item
        /// with count 5 into a detail and back yields count 0.
        /// </summary>
        public RedemptionItemDetail(RedemptionItem model)
        {
            this.id = model.id;
            this.title = model.title;
            this.item_full_title = model.item_full_title;
            this.barcode = model.barcode;
            this.description = model.description;
            this.item_manufacturer = model.item_manufacturer;
            this.is_active = model.is_active;
            this.comment = model.comment;
            this.create_date = model.create_date;
            this.create_user = model.create_user;
            this.last_user = model.last_user;
            this.last_update = model.last_update;
            this.is_deleted = model.is_deleted;
            this.company_id = model.company_id;
            this.item_code = model.item_code;
            this.alt_item_code = model.alt_item_code;
        }
    }

    /// <summary>
    /// Holds only id and title, with no audit fields, State or conversion constructor.
    /// </summary>
    public class RedemptionItemId
    {
        public int id { get; set; }
        public string title { get; set; }
    }
}
