/*
 * A person's request for a quantity of one reward item under a loyalty id, with a resolved flag,
 * creation and update dates and the company. Unlike the attribution records, it has no create_user
 * or last_user fields.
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
    public class LoyaltyRewardRequest : IObjectWithState
    {
        public int reward_request_id { get; set; }
        public string loyalty_id { get; set; }
        public int person_id { get; set; }
        public int reward_item_id { get; set; }
        public int quantity { get; set; }
        public bool resolved { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public State State { get; set; }
    }
}
