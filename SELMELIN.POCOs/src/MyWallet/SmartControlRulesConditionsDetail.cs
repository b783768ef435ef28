/*
 * Transfer form of a rule condition, matching SmartControlRulesConditions field for field but
 * without a key attribute or state. SmartControlRulesDetail holds lists of these. The constructor
 * below mirrors the entity's, so a condition passes between the two forms with only State lost.
 */
using System;
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet
{
    public class SmartControlRulesConditionsDetail
    {
        #region DataProperties
        public int id  { get; set; }
        public int smart_control_rule_id { get; set; }
        public int parameter_id { get; set; }
        public string operator_value { get; set; }
        /// <summary>
        /// value and display_value are separate strings that both constructors copy independently,
        /// so keeping them consistent falls to whoever sets them.
        /// </summary>
        public string value { get; set; }
        public string display_value { get; set; }
        public string operator_name { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public Boolean is_deleted { get; set; }
        public int trigger_id { get; set; }
        public string trigger_name { get; set; }
        public string parameter_name { get; set; }
        #endregion

        #region Constructors

        public SmartControlRulesConditionsDetail()
        { }

        /// <summary>
        /// Copies all 16 fields. Setting the display value and the trigger and parameter fields
        /// after the audit fields is harmless, since the assignments are independent. A null data
        /// throws NullReferenceException.
        /// </summary>
        public SmartControlRulesConditionsDetail(SmartControlRulesConditions data)
        {
            this.id = data.id;
            this.smart_control_rule_id = data.smart_control_rule_id;
            this.parameter_id = data.parameter_id;
            this.operator_value = data.operator_value;
            this.value = data.value;
            this.operator_name = data.operator_name;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.display_value = data.display_value;
            this.trigger_id = data.trigger_id;
            this.parameter_name = data.parameter_name;
            this.trigger_name = data.trigger_name;
        }
        #endregion

    }
}
