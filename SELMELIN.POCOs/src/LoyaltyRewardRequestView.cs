/*
 * Read-side view of a reward request enriched with other data. It adds the requester's username,
 * names, tin and company title, contact details, the reward item's description and points_cost,
 * and a balance. Besides the resolved flag, it carries an int resolution_status.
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
    public class LoyaltyRewardRequestView : IObjectWithState
    {
        public int reward_request_id { get; set; }
        public string loyalty_id { get; set; }
        public int person_id { get; set; }

        public string username { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string tin { get; set; }
        public string company_title { get; set; }
        public string contact_manager { get; set; }

        public string contact_number { get; set; }
        public string contact_email { get; set; }

        public int reward_item_id { get; set; }
        public string description { get; set; }
        public decimal points_cost { get; set; }

        /// <summary>
        /// balance is a single decimal carried on each row; nothing here relates it to points_cost
        /// or quantity.
        /// </summary>
        public decimal balance { get; set; }

        public int quantity { get; set; }
        public bool resolved { get; set; }
        public int resolution_status { get; set; }

        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public State State { get; set; }
    }
}
