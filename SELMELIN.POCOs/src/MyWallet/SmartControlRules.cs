/*
 * Entity form of a rule. It holds the rule's ordering, triggering event id and validity window, an
 * active flag and an action code. It also holds the reward it names (group, type, amount and a
 * reward validity window), plus target, approval, module and audit fields. It converts to and from
 * SmartControlRulesDetail through paired copy constructors that carry all 25 data fields across
 * one by one. The condition, target and approval lists of the detail form have no counterpart
 * here, so they are lost on conversion.
 */
using System;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet
{
    public class SmartControlRules:IObjectWithState
    {
        #region DataProperties
        [Key]
        public int id  { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        /// <summary>
        /// order_no is a plain int; nothing here enforces uniqueness or a range.
        /// </summary>
        public int order_no { get; set; }
        public int event_trigger_id { get; set; }
        /// <summary>
        /// The rule and reward validity bounds are non-nullable DateTime, so an unset bound reads
        /// as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime rule_valid_from { get; set; }
        public DateTime rule_valid_to { get; set; }
        public Boolean is_active { get; set; }
        public int action { get; set; }
        public int rewardtype_group_id { get; set; }
        public int rewardtype_id { get; set; }
        /// <summary>
        /// amount is an int with no bound here; zero or negative values pass through both
        /// constructors unchanged.
        /// </summary>
        public int amount { get; set; }
        public DateTime reward_valid_from { get; set; }
        public DateTime reward_valid_to { get; set; }
        public int target_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public Boolean is_deleted { get; set; }
        public Boolean needs_approval { get; set; }
        public int initial_status_id { get; set; }
        public int module { get; set; }
        public string comment { get; set; }
        /// <summary>
        /// AutoMapper skips State, so a mapped destination keeps its own value, which is the
        /// default on a fresh object.
        /// </summary>
        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }
        #endregion

        #region Constructors

        public SmartControlRules()
        { }

        /// <summary>
        /// Copies all 25 data fields. State stays at its default. A null data throws
        /// NullReferenceException.
        /// </summary>
        public SmartControlRules(SmartControlRulesDetail data)
        {
            this.id = data.id;
            this.title = data.title;
            this.description = data.description;
            this.order_no = data.order_no;
            this.event_trigger_id = data.event_trigger_id;
            this.rule_valid_from = data.rule_valid_from;
            this.rule_valid_to = data.rule_valid_to;
            this.is_active = data.is_active;
            this.action = data.action;
            this.rewardtype_group_id = data.rewardtype_group_id;
            this.rewardtype_id = data.rewardtype_id;
            this.amount = data.amount;
            this.reward_valid_from = data.reward_valid_from;
            this.reward_valid_to = data.reward_valid_to;
            this.target_id = data.target_id;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.needs_approval = data.needs_approval;
            this.initial_status_id = data.initial_status_id;
            this.module = data.module;
            this.comment = data.comment;
        }
        #endregion


    }
}
