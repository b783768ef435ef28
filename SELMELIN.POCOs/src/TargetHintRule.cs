/*
 * Defines the editable target hint rule, its table mapping to company_store_target_hint_rule, and
 * its Knockout view-model definition. Server-side attributes require a hint on save and require
 * date_to to be on or after date_from. The Knockout map repeats those checks in the browser by
 * marking hint and both dates required and attaching a laterThan extender. groups_list and
 * stores_list sit beside the groups and stores strings but are ignored by the table map, as is
 * priority_description, so only the strings are stored.
 */
using Binarytree.Data.Enums;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace SELMELIN.POCOs
{
    public class TargetHintRule : SelmelinBaseEntity
    {
        [PrimaryKey]
        public int rule_id { get; set; }

        [TranslationKey("TargetHintRule.StartDate", "Start date")]
        public DateTime date_from { get; set; }

        [TranslationKey("TargetHintRule.EndDate", "End date")]
        [CustomCompareDatetime("date_from", ValidationCompareOperator.GreaterThanOrEqual, ValidationType = ValidationType.Always)]
        public DateTime date_to { get; set; }

        public int employee_category { get; set; }

        public string groups { get; set; }
        public List<string> groups_list { get; set; }

        public string stores { get; set; }
        public List<string> stores_list { get; set; }

        [TranslationKey("TargetHintRule.Hint", "Hint")]
        [CustomRequired(ValidationType = ValidationType.Save)]
        public string hint { get; set; }

        public int priority { get; set; }
        public string priority_description { get; set; }
    }

    public class TargetHintRuleMap : EntityMap<TargetHintRule>
    {
        public TargetHintRuleMap()
        {
            EntityName = "company_store_target_hint_rule";

            Map(f => f.rule_id).Column("rule_id").Key().ReadOnly(dbCommandType.Select);
            Map(f => f.date_from).Column("date_from");

            Map(f => f.date_to).Column("date_to");
            Map(f => f.employee_category).Column("employee_category");

            Map(f => f.groups).Column("groups");
            Map(f => f.stores).Column("stores");

            Map(f => f.hint).Column("hint");
            Map(f => f.priority).Column("priority");

            Map(f => f.company_id).Column("company_id");

            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");

            Map(f => f.create_time).Ignore();
            Map(f => f.last_time).Ignore();

            // These three properties have no column here, so they are not persisted through this
            // map and must be filled by other code after a load.
            Map(f => f.priority_description).Ignore();
            Map(f => f.groups_list).Ignore();
            Map(f => f.stores_list).Ignore();

            AutoMap();
        }
    }

    public class TargetHintRuleKo : KoObject<TargetHintRule>
    {
        public TargetHintRuleKo()
        {
            ObjectName = "TargetHintRule";

            Map(f => f.hint).Required();

            Map(f => f.date_from).Required().Format("moment(#Data#).format('DD/MM/YYYY')");

            Map(f => f.date_to).Required().Format("moment(#Data#).format('DD/MM/YYYY')");

            // Injected as raw script, it ties the date_to observable to the date_from observable
            // through laterThan with minHours 0, mirroring the server-side date rule.
            Extends = "\r\n\t\t\t\t\t\t self.date_to.extend({ laterThan: { refDateObs: self.date_from, refDateDescr: 'Date from', minHours: 0 } });\r\n                       ";

            AutoMap();
        }
    }
}
