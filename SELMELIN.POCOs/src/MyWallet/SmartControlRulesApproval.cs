/*
 * Entity form of a rule's approval setting. It links a rule id to a needs-approval flag and an
 * initial status id, with audit fields and a BTInfra state that AutoMapper skips. It converts to
 * and from SmartControlRulesApprovalDetail through paired copy constructors that move the same ten
 * fields.
 */
using System;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet
{
    public class SmartControlRulesApproval:IObjectWithState
    {


        #region DataProperties
        [Key]
        public int id  { get; set; }
        /// <summary>
        /// Refers to a SmartControlRules id by value only; no navigation property or check ties the
        /// two together.
        /// </summary>
        public int smart_control_rule_id { get; set; }
        public Boolean needs_approval { get; set; }
        public int initial_status_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public Boolean is_deleted { get; set; }
        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }
        #endregion

        #region Constructors

        public SmartControlRulesApproval()
        { }

        /// <summary>
        /// Copies all ten fields. State stays at its default. A null data throws
        /// NullReferenceException.
        /// </summary>
        public SmartControlRulesApproval(SmartControlRulesApprovalDetail data)
        {
            this.id = data.id;
            this.smart_control_rule_id = data.smart_control_rule_id;
            this.needs_approval = data.needs_approval;
            this.initial_status_id = data.initial_status_id;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
        #endregion


    }
}
