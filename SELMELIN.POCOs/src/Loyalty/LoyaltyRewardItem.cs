/*
 * Stored reward item: code, title, description, a decimal points cost and an integer stock count,
 * with audit fields and a company. It implements IObjectWithState with State excluded from
 * AutoMapper mappings. LoyaltyRewardItemView carries the same stored fields plus display extras.
 */
using AutoMapper;
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs.Loyalty
{
    public class LoyaltyRewardItem : IObjectWithState
    {
        //id
        public int reward_item_id { get; set; }
        public string code { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public decimal points_cost { get; set; }
        public int stock_ammount { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        #region IObjectWithState
        [IgnoreMap]
        public State State
        {
            get;
            set;
        }
        #endregion
    }
}
