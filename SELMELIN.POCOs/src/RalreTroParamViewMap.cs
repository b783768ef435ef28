/*
 * Maps RalreTroParamView to a company parameters view. Every property is bound to the column of
 * the same name.
 */
using Binarytree.Data;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs
{
    public class RalreTroParamViewMap : EntityMap<RalreTroParamView>
    {
        public RalreTroParamViewMap()
        {
            // Note the view name uses "oil_params", unlike the "ralretro" prefix of other tables.
            EntityName = "company_oil_params_view";
            // No column in this map is marked Key. The daily platts, files, archive, period,
            // fixing and history maps all mark one, but this view map does not.
            Map(f => f.param_id).Column("param_id");
            Map(f => f.port_description).Column("port_description");
            Map(f => f.oiler_description).Column("oiler_description");
            Map(f => f.fuel_description).Column("fuel_description");
            Map(f => f.param_value).Column("param_value");
            Map(f => f.param_code).Column("param_code");
            Map(f => f.company_id).Column("company_id");
            // The period link is called rule_period_id here. In RalreTroRuleArchive the same link
            // is called period_id, and in RalreTroRulePeriod it is the key.
            Map(f => f.rule_period_id).Column("rule_period_id");
            Map(f => f.enabled).Column("enabled");
            AutoMap();
        }
    }
}
