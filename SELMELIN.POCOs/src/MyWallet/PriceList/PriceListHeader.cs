/*
 * Holds a stored price-list header with descriptive text, store and marketplace flags, an item
 * link, active and default flags and audit fields. It implements IObjectWithState through State.
 * It can be built empty or from a PriceListHeader_Detail, which has a matching constructor taking
 * this type, so the two convert in both directions.
 */
using System;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
namespace SELMELIN.POCOs.MyWallet.PriceList
{
    public class PriceListHeader : IObjectWithState
    {
        public PriceListHeader()
        {
        }
        /// <summary>
        /// Copies every property except itemname and State, so a header built this way has itemname
        /// null and State at its default. A null argument throws NullReferenceException.
        /// </summary>
        public PriceListHeader(PriceListHeader_Detail data)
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
        [Key()]
        public int id { get; set; }
        public string pricelist_description { get; set; }
        public string itemname { get; set; }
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
        /// <summary>
        /// Excluded from AutoMapper mapping, so State must be set on each object directly.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }
    }
}
