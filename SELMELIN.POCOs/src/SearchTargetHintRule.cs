/*
 * Describes a target hint rule (hint text with a priority, applied over a date range to an
 * employee category and to groups and stores held as strings) and maps it onto the
 * search_company_store_target_hint_rules source. Unlike TargetHintRule, this shape maps
 * priority_description to a column, so rules read through it can carry that text filled in.
 */
using System;
using System.Linq;
using Binarytree.Data.Enums;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs
{
    public class SearchTargetHintRule : SelmelinBaseEntity
    {
        [PrimaryKey]
        public int rule_id { get; set; }
        public DateTime date_from { get; set; }
        public DateTime date_to { get; set; }
        public int employee_category { get; set; }
        public string groups { get; set; }
        public string stores { get; set; }
        public string hint { get; set; }
        public int priority { get; set; }
        public string priority_description { get; set; }
    }
    
    public class SearchTargetHintRuleMap : EntityMap<SearchTargetHintRule>
    {
        public SearchTargetHintRuleMap()
        {
            EntityName = "search_company_store_target_hint_rules";

            Map(f => f.rule_id).Column("rule_id").Key().ReadOnly(dbCommandType.Select);
            Map(f => f.date_from).Column("date_from");

            Map(f => f.date_to).Column("date_to");
            Map(f => f.employee_category).Column("employee_category");

            Map(f => f.groups).Column("groups");
            Map(f => f.stores).Column("stores");

            Map(f => f.hint).Column("hint");
            Map(f => f.priority).Column("priority");
            Map(f => f.priority_description).Column("priority_description");

            // company_id and the audit fields below are not declared in this class, so they are
            // inherited from SelmelinBaseEntity; create_time and last_time, also inherited, are
            // kept out of the mapping.
            Map(f => f.company_id).Column("company_id");

            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");

            Map(f => f.create_time).Ignore();
            Map(f => f.last_time).Ignore();

            AutoMap();
        }
    }
}
