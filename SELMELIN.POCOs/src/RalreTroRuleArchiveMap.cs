/*
 * Binds RalreTroRuleArchive to company_ralretro_archive, with archive_id as the read-only key and
 * each other property on the column of the same name.
 */
using Binarytree.Data;
using Binarytree.Data.Enums;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// The base table behind company_ralretro_archive_view.
    /// </summary>
    public class RalreTroRuleArchiveMap : EntityMap<RalreTroRuleArchive>
    {
        public RalreTroRuleArchiveMap()
        {
            // Several column names here match those read by RalreTroArchiveViewMap, such as
            // reference_date, rule_code, the four price columns and both rule results. Renaming
            // one of them should be checked against that map and RalreTroFuelPriceMap.
            EntityName = "company_ralretro_archive";

            Map(f => f.archive_id).Column("archive_id").Key().ReadOnly();
            Map(f => f.reference_date).Column("reference_date");
            Map(f => f.rule_code).Column("rule_code");
            Map(f => f.rule_id).Column("rule_id");
            Map(f => f.port_id).Column("port_id");
            Map(f => f.port_code).Column("port_code");
            Map(f => f.oiler_id).Column("oiler_id");
            Map(f => f.oiler_code).Column("oiler_code");
            Map(f => f.fuel_id).Column("fuel_id");
            Map(f => f.fuel_code).Column("fuel_code");
            // coefficient, rule_id and the id and code columns are mapped here but not in
            // RalreTroArchiveViewMap.
            Map(f => f.coefficient).Column("coefficient");
            Map(f => f.fixing_price).Column("fixing_price");
            Map(f => f.gas_oil_price).Column("gas_oil_price");
            Map(f => f.fuel_hs_price).Column("fuel_hs_price");
            Map(f => f.fuel_ls_price).Column("fuel_ls_price");
            Map(f => f.rule_result_dollar).Column("rule_result_dollar");
            Map(f => f.rule_result_euro).Column("rule_result_euro");
            // The period link is called period_id here, while the parameter types call it
            // rule_period_id.
            Map(f => f.period_id).Column("period_id");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.ifo_180_ls_price).Column("ifo_180_ls_price");
            Map(f => f.mgo_01_ld_price).Column("mgo_01_ld_price");
            AutoMap();
        }
    }
}
