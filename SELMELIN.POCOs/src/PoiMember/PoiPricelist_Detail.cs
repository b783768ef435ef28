/*
 * Carries a price list row together with data the keyed row lacks: a reward type id, display names
 * (title, itemname, titlename, Marketplace, Store), an error message and URL, and two lists of
 * further detail rows. It has no Key or State, and converts to and from PoiPricelist through the
 * paired constructors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using BTInfra.Data;

namespace SELMELIN.POCOs.PoiMember
{
    public class PoiPricelist_Detail 
    {
        public int id { get; set; }
        public int pricelist_detail_id { get; set; }
        public int pricelist_header_id { get; set; }
        public int Item_ID { get; set; }
        public int Reward_type_id { get; set; }
        /// <summary>
        /// Neither conversion constructor copies price_list_value, so it reaches or leaves this
        /// class only through direct assignment.
        /// </summary>
        public int price_list_value { get; set; }
        public int price_value { get; set; }
        public DateTime date_from { get; set; }

        public DateTime date_to { get; set; }

        public string item_full_title { get; set; }

        public DateTime create_date { get; set; }

        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        public bool is_deleted { get; set; }

        public bool is_active { get; set; }

        public string Errormessage { get; set; }


        public string title { get; set; }

        public string itemname { get; set; }

        public string titlename { get; set; }

        public string Marketplace { get; set; }

        public string Store { get; set; }

        public string Nothing { get; set; }

        public string errorurl { get; set; }

        /// <summary>
        /// Both lists hold other PoiPricelist_Detail instances and are null until assigned; no
        /// constructor creates them.
        /// </summary>
        public List<PoiPricelist_Detail> rewardtypeListdata { get; set; }

        public List<PoiPricelist_Detail> ItemtypeListdata { get; set; }

        public PoiPricelist_Detail()
        { }

        /// <summary>
        /// Copies the same fifteen properties that PoiPricelist's constructor copies;
        /// Reward_type_id, price_list_value, title and every display, error and list member keep
        /// their defaults, so a converted row always has Reward_type_id 0 and a null Errormessage.
        /// </summary>
        public PoiPricelist_Detail(PoiPricelist data)
        {
            this.id = data.id;
            this.pricelist_header_id = data.pricelist_header_id;
            this.pricelist_detail_id = data.pricelist_detail_id;
            this.Item_ID = data.Item_ID;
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
