/*
 * Row-shaped record for a loyalty reward attribution: who created and last changed it and when,
 * the company, the total points it used, a resolved flag, a proccess_on date and a numeric status.
 * The State member comes with IObjectWithState.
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
    public class LoyaltyRewardAttribution : IObjectWithState
    {
        public int attribution_id { get; set; }
        public string loyalty_id { get; set; }
        public decimal total_points_used { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public bool attribution_resolved { get; set; }
        public DateTime proccess_on { get; set; }
        public int attribution_status { get; set; }
        public State State { get; set; }
    }
}
