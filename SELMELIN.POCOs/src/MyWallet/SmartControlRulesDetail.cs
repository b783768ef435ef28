/*
 * Transfer form of a rule. It has the 25 fields of SmartControlRules plus lists of condition,
 * target and approval details that gather a rule's parts into one object. The constructor from
 * SmartControlRules copies only the scalar fields and leaves every list null, so callers must fill
 * the lists themselves. SmartControlRules has the reverse constructor, and a field added to either
 * class must be added to both constructors.
 */
using System;
using System.Collections.Generic;
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet
{
    public class SmartControlRulesDetail
    {
        #region DataProperties
        public int id  { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public int order_no { get; set; }
        public int event_trigger_id { get; set; }
        public DateTime rule_valid_from { get; set; }
        public DateTime rule_valid_to { get; set; }
        public Boolean is_active { get; set; }
        public int action { get; set; }
        public int rewardtype_group_id { get; set; }
        public int rewardtype_id { get; set; }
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
        /// No constructor here fills any of these five lists, so all are null after construction;
        /// check for null before iterating or adding.
        /// </summary>
        public List<SmartControlRulesConditionsDetail> Temp_conditions { get; set; }
        /// <summary>
        /// conditions and Temp_conditions share an element type but are independent lists; nothing
        /// here copies one into the other.
        /// </summary>
        public List<SmartControlRulesConditionsDetail> conditions { get; set; }
        /// <summary>
        /// target and targets likewise share an element type and are set separately.
        /// </summary>
        public List<SmartControlRulesTargetsDetail> target { get; set; }
        public List<SmartControlRulesApprovalDetail> approvalstatus { get; set; }
        public List<SmartControlRulesTargetsDetail> targets { get; set; }

        #endregion

        #region Constructors

        public SmartControlRulesDetail()
        { }

        /// <summary>
        /// Copies the 25 scalar fields; the source has no lists to copy. A null data throws
        /// NullReferenceException.
        /// </summary>
        public SmartControlRulesDetail(SmartControlRules data)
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
