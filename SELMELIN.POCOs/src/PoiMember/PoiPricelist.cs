/*
 * Holds one price list row for an item: header and detail ids, the item, price values, a validity
 * window from date_from to date_to, flags and audit fields. Its constructor copies from
 * PoiPricelist_Detail, and PoiPricelist_Detail has a matching constructor going the other way.
 */
using System;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using BTInfra.Data;

namespace SELMELIN.POCOs.PoiMember
{
    public class PoiPricelist : IObjectWithState
    {
        [Key]
        public int id { get; set; }

        public int pricelist_header_id { get; set; }

        public int pricelist_detail_id { get; set; }

        public int Item_ID { get; set; }

        public string title { get; set; }

        public int price_value { get; set; }

        public int price_list_value { get; set; }

        public DateTime date_from { get; set; }

        public DateTime date_to { get; set; }

        public string item_full_title { get; set; }   

        public DateTime create_date { get; set; }

        public int create_user { get; set; }

        public DateTime last_update { get; set; }
        
        public int  last_user { get; set; }

        public int  company_id { get; set; }

        public bool is_deleted { get; set; }

        public bool is_active { get; set; }

        /// <summary>
        /// IgnoreMap makes AutoMapper skip State when mapping this type.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public PoiPricelist()
        { }

        /// <summary>
        /// Copies fifteen properties from the detail; title and price_list_value are not copied and
        /// stay null and 0 even when the detail has them set, and State stays at its default.
        /// </summary>
        public PoiPricelist(PoiPricelist_Detail data)
        {
            this.id = data.id;
            this.pricelist_header_id = data.pricelist_header_id;
            this.Item_ID = data.Item_ID;
            this.pricelist_detail_id = data.pricelist_detail_id;
            this.price_value = data.price_value;
            this.date_from = data.date_from;
            this.date_to = data.date_to;
            this.item_full_title = data.item_full_title;
            this.is_active = data.is_active;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }
}
