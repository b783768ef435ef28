/*
 * Working model for a price-list line that adds lookup names, wallet balance fields, error text
 * and nested lists to the stored PriceListDetail fields. Its constructor copies a PriceListDetail
 * field by field, and PriceListDetail's constructor copies the same fields back, so only the
 * shared fields survive a round trip. The rewardtypeListdata and ItemtypeListdata lists hold
 * instances of this same type, alongside a list of SmartControlRulesTargetsDetail targets.
 */
using System;
using System.Collections.Generic;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet.PriceList
{
    public class PriceListDetail_Detail 
    {
        public PriceListDetail_Detail()
        {
        }
        /// <summary>
        /// Fills only the fields it shares with PriceListDetail. balance_value,
        /// mywallet_balance_current_id, module_id, transaction_type, the name and error strings,
        /// both int price values and all three lists stay at 0 or null, so callers must set them
        /// before reading. A null argument throws NullReferenceException.
        /// </summary>
        public PriceListDetail_Detail(PriceListDetail data)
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
       
        public int id { get; set; }
        public int balance_value { get; set; }
        public int mywallet_balance_current_id { get; set; }       
        public int pricelist_header_id { get; set; }
        public int Item_ID { get; set; }
        public int Reward_type_id { get; set; }
        public int module_id { get; set; }
        public int transaction_type { get; set; }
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
        public string Errormessage { get; set; }
        
        public string title { get; set; }
        public string itemname { get; set; }
        public string titlename { get; set; }
        public string Marketplace { get; set; }
        public string Store { get; set; }
        public string Nothing { get; set; }
        /// <summary>
        /// These are int, unlike the decimal price_list_value, so a decimal price needs an explicit
        /// cast, which drops the fraction: 12.75 becomes 12.
        /// </summary>
        public int store_price_value { get; set; }
        public int marketplace_price_value { get; set; }
        public string errorurl { get; set; }
        /// <summary>
        /// The lists start null, not empty, so code that adds to them must first assign a list.
        /// </summary>
        public List<PriceListDetail_Detail> rewardtypeListdata { get; set; }
        public List<PriceListDetail_Detail> ItemtypeListdata { get; set; }
        public List<SmartControlRulesTargetsDetail> target { get; set; }
    }
}
