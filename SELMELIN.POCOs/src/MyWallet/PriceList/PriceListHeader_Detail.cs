/*
 * Working model for a price-list header that adds three child lists to the header fields: detail
 * lines, role entries and SmartControlRulesTargetsDetail targets. The constructor fills it from a
 * PriceListHeader, so the lists and itemname start null and must be set by the caller.
 * PriceListHeader's constructor copies the scalar fields back but has no place for the lists.
 */
using System;
using System.Collections.Generic;
using BTInfra.Data;
using AutoMapper;
namespace SELMELIN.POCOs.MyWallet.PriceList
{
    public class PriceListHeader_Detail
    {
        public PriceListHeader_Detail()
        {
        }
        /// <summary>
        /// A null header throws NullReferenceException on the first read. No list is created here,
        /// so code that adds to pricelistdetail, roles or target must assign a list first.
        /// </summary>
        public PriceListHeader_Detail(PriceListHeader data)
        {
            this.id = data.id;
            this.pricelist_description = data.pricelist_description;
            this.store = data.store;
            this.marketplace = data.marketplace;
            this.comment = data.comment;
            this.title = data.title;
            this.IsActive = data.IsActive;

            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.Item_ID = data.Item_ID;
            this.default_price = data.default_price;
        }

        public int id { get; set; }
        public string itemname { get; set; }
        public string pricelist_description { get; set; }
        public string title { get; set; }
        public string comment { get; set; }
        public bool marketplace { get; set; }
        public bool store { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public bool IsActive { get; set; }
        public int Item_ID { get; set; }
        public bool default_price { get; set; }
        public List<PriceListDetail_Detail> pricelistdetail { get; set; }
        public List<PriceListRoles_Detail> roles { get; set; }
        public List<SmartControlRulesTargetsDetail> target { get; set; }

    }
}
