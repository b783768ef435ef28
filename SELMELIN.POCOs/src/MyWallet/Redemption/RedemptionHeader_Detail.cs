/*
 * Mirrors RedemptionHeader without tracking state and adds a pricelistdetail list of
 * RedemptionDetail_Detail items. It builds itself from an entity by copying each header column.
 */
using BTInfra.Data;
using AutoMapper;
using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs.MyWallet.Redemption
{
    public class RedemptionHeader_Detail 
    {
        public int id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string comment { get; set; }
        public bool is_store { get; set; }
        public bool is_marketplace { get; set; }
        public bool is_active { get; set; }
        public bool default_redeem { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        /// <summary>
        /// The entity constructor never fills this list, so it is null until a caller loads the
        /// lines. Readers must handle null as well as an empty list.
        /// </summary>
        public List<RedemptionDetail_Detail> pricelistdetail { get; set; }

        public RedemptionHeader_Detail() { }

        /// <summary>
        /// Copies the fourteen header columns from the entity. pricelistdetail keeps its null
        /// default.
        /// </summary>
        public RedemptionHeader_Detail(RedemptionHeader data)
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
