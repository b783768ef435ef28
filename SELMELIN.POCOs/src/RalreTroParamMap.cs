/*
 * Registers the table name and seventeen explicit column mappings for RalreTroParam, then calls
 * AutoMap last, after every explicit mapping is in place.
 */
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Maps RalreTroParam onto the oil parameter table. Every column, including the base entity audit
    /// fields and enabled, is listed explicitly.
    /// </summary>
    public class RalreTroParamMap : EntityMap<RalreTroParam>
    {
        public RalreTroParamMap()
        {
            EntityName = "company_oil_param";

            // param_id is the key; it also gets ReadOnly(dbCommandType.None), the same call used
            // on every other key in this namespace's maps.
            Map(f => f.param_id).Column("param_id").Key().ReadOnly(dbCommandType.None);
            Map(f => f.port_id).Column("port_id");
            Map(f => f.oiler_id).Column("oiler_id");
            Map(f => f.fuel_id).Column("fuel_id");
            Map(f => f.param_value).Column("param_value");
            Map(f => f.param_code).Column("param_code");
            // company_id and the audit fields below come from SelmelinBaseEntity, not from
            // RalreTroParam itself.
            Map(f => f.company_id).Column("company_id");
            Map(f => f.rule_period_id).Column("rule_period_id");
            Map(f => f.recalculate).Column("recalculate");
            // A non-nullable DateTime, so an unset value is DateTime.MinValue.
            Map(f => f.last_calculation).Column("last_calculation");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_time).Column("create_time");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_time).Column("last_time");
            Map(f => f.enabled).Column("enabled");
            AutoMap();
        }
    }
}
