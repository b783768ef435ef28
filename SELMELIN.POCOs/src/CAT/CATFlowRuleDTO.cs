/*
 * A flow rule appears in two shapes that convert into each other through constructors copying
 * sixteen scalar fields one to one, including the is_selected flag. Only the detail shape has a
 * conditions list of CATFlowRuleConditionDetail. A rule read through the constructor therefore has
 * no conditions until the caller attaches them, and converting back drops whatever list was set.
 * The state slot and its AutoMapper exclusion exist only on the first shape.
 */
namespace SELMELIN.POCOs.CAT
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Collections.Generic;
    using AutoMapper;
    using DataAnnotationsExtensions;
    using BTInfra.Data;
    using SELMELIN.POCOs.Helpers;

    public class CATFlowRule : IObjectWithState
    {
        [PrimaryKey]
        public Int32 id { get; set; }

        public Int32 cat_setting_id { get; set; }

        public String title { get; set; }

        public String description { get; set; }

        public bool active { get; set; }

        public Int32 action { get; set; }

        public Int32 level { get; set; }

        public Int32 display_order { get; set; }

        public DateTime create_date { get; set; }

        public Int32 create_user { get; set; }

        public DateTime last_update { get; set; }

        public Int32 last_user { get; set; }

        public Int32 company_id { get; set; }

        public Boolean is_deleted { get; set; }

        public Int32 cat_rule_id { get; set; }

        public Boolean is_selected { get; set; }

        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }


        public CATFlowRule() { }


        /// <summary>
        /// Copies each field as given, ignores the detail's conditions list and leaves State at its
        /// default. A null model throws NullReferenceException.
        /// </summary>
        public CATFlowRule(CATFlowRuleDetail model)
        {
            id = model.id;
            cat_setting_id = model.cat_setting_id;
            title = model.title;
            description = model.description;
            active = model.active;
            action = model.action;
            level = model.level;
            display_order = model.display_order;
            create_date = model.create_date;
            create_user = model.create_user;
            last_update = model.last_update;
            last_user = model.last_user;
            company_id = model.company_id;
            is_deleted = model.is_deleted;
            cat_rule_id = model.cat_rule_id;
            is_selected = model.is_selected;

        }

      
    }


    public class CATFlowRuleDetail
    {
        public Int32 id { get; set; }

        public Int32 cat_setting_id { get; set; }

        public String title { get; set; }

        public String description { get; set; }

        public bool active { get; set; }

        public Int32 action { get; set; }

        public Int32 level { get; set; }

        public Int32 display_order { get; set; }

        public DateTime create_date { get; set; }

        public Int32 create_user { get; set; }

        public DateTime last_update { get; set; }

        public Int32 last_user { get; set; }

        public Int32 company_id { get; set; }

        public Boolean is_deleted { get; set; }

        public Int32 cat_rule_id { get; set; }

        public Boolean is_selected { get; set; }

        /// <summary>
        /// Set by neither constructor, so it is null right after conversion rather than an empty
        /// list, and code that loops over it has to check for null first.
        /// </summary>
        public List<CATFlowRuleConditionDetail> conditions { get; set; }

        public CATFlowRuleDetail() { }


        /// <summary>
        /// For example, a rule with display_order 2 and is_selected true gives a detail with
        /// display_order 2, is_selected true and conditions null.
        /// </summary>
        public CATFlowRuleDetail(CATFlowRule model)
        {
            id = model.id;
            cat_setting_id = model.cat_setting_id;
            title = model.title;
            description = model.description;
            active = model.active;
            action = model.action;
            level = model.level;
            display_order = model.display_order;
            create_date = model.create_date;
            create_user = model.create_user;
            last_update = model.last_update;
            last_user = model.last_user;
            company_id = model.company_id;
            is_deleted = model.is_deleted;
            cat_rule_id = model.cat_rule_id;
            is_selected = model.is_selected;
        }
    }
}
