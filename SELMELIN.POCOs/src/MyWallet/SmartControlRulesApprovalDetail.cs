/*
 * Transfer form of a rule's approval setting with the ten fields of SmartControlRulesApproval and
 * no state. SmartControlRulesDetail holds a list of these. The constructor here and the one in
 * SmartControlRulesApproval mirror each other, so they must change together.
 */
using System;
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet
{
    public class SmartControlRulesApprovalDetail
    {
        #region DataProperties
        public int id  { get; set; }
        public int smart_control_rule_id { get; set; }
        public Boolean needs_approval { get; set; }
        public int initial_status_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public Boolean is_deleted { get; set; }
        #endregion

        #region Constructors

        public SmartControlRulesApprovalDetail()
        { }

        /// <summary>
        /// Copies every field, and the source's State is dropped. A null data throws
        /// NullReferenceException.
        /// </summary>
        public SmartControlRulesApprovalDetail(SmartControlRulesApproval data)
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
