/*
 * Two matching shapes of a flow rule condition, a state-carrying one marked with the PrimaryKey
 * attribute and a detail one, convert into each other through constructors that copy thirteen
 * shared fields one to one. The detail type adds display_value, which neither constructor fills,
 * so it stays null after conversion and is dropped when converting back. State is likewise set by
 * neither constructor.
 */
namespace SELMELIN.POCOs.CAT
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using AutoMapper;
    using DataAnnotationsExtensions;
    using BTInfra.Data;
    using SELMELIN.POCOs.Helpers;

    public class CATFlowRuleCondition : IObjectWithState
    {
        [PrimaryKey]
        public Int32 id { get; set; }

        public Int32 cat_flow_rule_id { get; set; }

        public Int32 parameter_id { get; set; }

        public String operator_value { get; set; }

        public String value { get; set; }

        public String operator_name { get; set; }

        public DateTime create_date { get; set; }

        public Int32 create_user { get; set; }

        public DateTime last_update { get; set; }

        public Int32 last_user { get; set; }

        public Int32 company_id { get; set; }

        public Boolean is_deleted { get; set; }

        public Int32 cat_rule_id { get; set; }

        /// <summary>
        /// AutoMapper skips State because of IgnoreMap, and the constructor below leaves it unset,
        /// so it holds its default until something assigns it.
        /// </summary>
        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }


        public CATFlowRuleCondition() { }


        /// <summary>
        /// Field-by-field copy with no validation. operator_value, value and operator_name are
        /// copied as given, null included, and the source's display_value is not carried over.
        /// </summary>
        public CATFlowRuleCondition(CATFlowRuleConditionDetail model)
        {
            id = model.id;
            cat_flow_rule_id = model.cat_flow_rule_id;
            parameter_id = model.parameter_id;
            operator_value = model.operator_value;
            value = model.value;
            operator_name = model.operator_name;
            create_date = model.create_date;
            create_user = model.create_user;
            last_update = model.last_update;
            last_user = model.last_user;
            company_id = model.company_id;
            is_deleted = model.is_deleted;
            cat_rule_id = model.cat_rule_id;

        }

      
    }


    public class CATFlowRuleConditionDetail
    {
        public Int32 id { get; set; }

        public Int32 cat_flow_rule_id { get; set; }

        public Int32 parameter_id { get; set; }

        public String operator_value { get; set; }

        public String value { get; set; }

        /// <summary>
        /// Exists only on this side and is set by neither constructor, so it is null unless the
        /// caller assigns it after conversion.
        /// </summary>
        public String display_value { get; set; }

        public String operator_name { get; set; }

        public DateTime create_date { get; set; }

        public Int32 create_user { get; set; }

        public DateTime last_update { get; set; }

        public Int32 last_user { get; set; }

        public Int32 company_id { get; set; }

        public Boolean is_deleted { get; set; }

        public Int32 cat_rule_id { get; set; }

        public CATFlowRuleConditionDetail() { }


        /// <summary>
        /// Reverse copy of the same thirteen fields; a null model throws NullReferenceException.
        /// </summary>
        public CATFlowRuleConditionDetail(CATFlowRuleCondition model)
        {
            id = model.id;
            cat_flow_rule_id = model.cat_flow_rule_id;
            parameter_id = model.parameter_id;
            operator_value = model.operator_value;
            value = model.value;
            operator_name = model.operator_name;
            create_date = model.create_date;
            create_user = model.create_user;
            last_update = model.last_update;
            last_user = model.last_user;
            company_id = model.company_id;
            is_deleted = model.is_deleted;
            cat_rule_id = model.cat_rule_id;
        }
    }
}
