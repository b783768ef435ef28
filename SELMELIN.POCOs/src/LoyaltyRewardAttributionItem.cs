/*
 * One line of an attribution. It links attribution_id to a reward_request_id and reward_item_id
 * with a quantity, and repeats loyalty_id and company_id alongside its own audit columns. The
 * State member comes with IObjectWithState.
 */
using Binarytree.Data.Mapping;
using DataAnnotationsExtensions;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using BTInfra.Data;
using Binarytree.Data.Enums;
using SELMELIN.Utilities;

namespace SELMELIN.POCOs
{
    public class LoyaltyRewardAttributionItem : IObjectWithState
    {
        public int attribution_item_id { get; set; }
        public int attribution_id { get; set; }
        public string loyalty_id { get; set; }
        public int reward_request_id { get; set; }
        public int reward_item_id { get; set; }
        public int quantity { get; set; }

        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public State State { get; set; }
    }
}
