/*
 * Entity form of one condition of a rule. It holds a parameter id, an operator and a comparison
 * value as strings, display names for the trigger, parameter and operator, and audit fields. It
 * carries a BTInfra state that AutoMapper skips. It converts to and from
 * SmartControlRulesConditionsDetail through paired constructors that copy all 16 data fields.
 */
using System;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet
{
    public class SmartControlRulesConditions:IObjectWithState
    {



        #region DataProperties
        [Key]
        public int id  { get; set; }
        /// <summary>
        /// Links the condition to its rule by id only; SmartControlRulesDetail gathers several
        /// conditions under one rule.
        /// </summary>
        public int smart_control_rule_id { get; set; }
        public int parameter_id { get; set; }
        /// <summary>
        /// operator_value and value are strings, so this class checks no type or format; any
        /// string, including null, is accepted and copied as is.
        /// </summary>
        public string operator_value { get; set; }
        public string value { get; set; }
        public string operator_name { get; set; }
        public string display_value { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public Boolean is_deleted { get; set; }
        public int trigger_id { get; set; }
        public string trigger_name { get; set; }
        public string parameter_name { get; set; }
        /// <summary>
        /// AutoMapper skips State, so the destination of a mapping keeps its own value.
        /// </summary>
        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }
        #endregion

        #region Constructors

        public SmartControlRulesConditions()
        { }

        /// <summary>
        /// Copies all 16 fields in a different order from their declarations. The order has no
        /// effect because each assignment is independent. State stays at its default. A null data
        /// throws NullReferenceException.
        /// </summary>
        public SmartControlRulesConditions(SmartControlRulesConditionsDetail data)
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
            this.trigger_name = data.trigger_name;
            this.parameter_name = data.parameter_name;
        }
        #endregion


    }
}
