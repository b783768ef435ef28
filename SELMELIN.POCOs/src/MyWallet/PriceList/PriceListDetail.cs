/*
 * Holds one stored line of a price list, linked to a header by pricelist_header_id and to an item
 * and a reward type by their ids, with audit and company fields. It implements IObjectWithState
 * through its State property. It can be built empty or from a PriceListDetail_Detail, whose own
 * constructor copies the same fields back, so the two types convert in both directions.
 */
using System;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;
using AutoMapper;


namespace SELMELIN.POCOs.MyWallet.PriceList
{
    public class PriceListDetail : IObjectWithState
    {
        public PriceListDetail()
        {
        }
        /// <summary>
        /// Copies every property except State, one field at a time, so State keeps its default
        /// until the caller sets it. A null argument throws NullReferenceException on the first
        /// read.
        /// </summary>
        public PriceListDetail(PriceListDetail_Detail data)
        {
            this.id = data.id;
            this.pricelist_header_id = data.pricelist_header_id;
            this.Item_ID = data.Item_ID;
            this.Reward_type_id = data.Reward_type_id;
            this.price_list_value = data.price_list_value;
            this.initial_price = data.initial_price;         
            this.reward_value = data.reward_value;
            this.date_from = data.date_from;
            this.date_to = data.date_to;
            this.comment = data.comment;
            this.isactive = data.isactive; 
            
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
                 
             
        }      
         [Key()]
        public int id { get; set; }
        public int pricelist_header_id { get; set; }
        public int Item_ID { get; set; }
        public int Reward_type_id { get; set; }
        public decimal price_list_value { get; set; }
        public decimal initial_price { get; set; }
        public int reward_value { get; set; }
        public DateTime date_from { get; set; }
        public DateTime date_to { get; set; }
        public string comment { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public bool isactive { get; set; }
        /// <summary>
        /// Excluded from AutoMapper mapping, so a State set on one object is not carried onto a
        /// mapped destination.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }
    }
}
