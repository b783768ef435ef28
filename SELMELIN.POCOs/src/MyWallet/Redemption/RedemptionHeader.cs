/*
 * Stores one redemption header as an entity: title, description, comment, store and marketplace
 * flags, an active flag, a default-redeem flag, audit columns and a soft-delete flag. It can be
 * built from a RedemptionHeader_Detail by copying the shared fields.
 */
using BTInfra.Data;
using AutoMapper;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MyWallet.Redemption
{
    public class RedemptionHeader : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string comment { get; set; }
        public bool is_store { get; set; }
        public bool is_marketplace { get; set; }
        public bool is_active { get; set; }
        /// <summary>
        /// A plain bool per header; nothing in this type keeps only one header marked as default.
        /// </summary>
        public bool default_redeem { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        /// <summary>
        /// IgnoreMap keeps AutoMapper from assigning State, so the caller sets it before saving.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public RedemptionHeader() { }

        /// <summary>
        /// Copies the fourteen shared columns. The detail's pricelistdetail list has no column here
        /// and is not carried over.
        /// </summary>
        public RedemptionHeader(RedemptionHeader_Detail data)
        {
            id = data.id;
            title = data.title;
            description = data.description;
            comment = data.comment;
            is_store = data.is_store;
            is_marketplace = data.is_marketplace;
            is_active = data.is_active;
            default_redeem = data.default_redeem;
            create_date = data.create_date;
            create_user = data.create_user;
            last_update = data.last_update;
            last_user = data.last_user;
            company_id = data.company_id;
            is_deleted = data.is_deleted;
        }
    }
}
