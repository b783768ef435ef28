/*
 * Binds RalreTroRulePeriod to company_hsoilrule_period, with period_id as the read-only key.
 */
using Binarytree.Data;
using Binarytree.Data.Enums;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class RalreTroRulePeriodMap : EntityMap<RalreTroRulePeriod>
    {
        public RalreTroRulePeriodMap()
        {
            EntityName = "company_hsoilrule_period";

            Map(f => f.period_id).Column("period_id").Key().ReadOnly();
            Map(f => f.code).Column("code");
            Map(f => f.description).Column("description");
            // company_id, create_date, create_time, create_user, last_time, last_update and
            // last_user are declared on SelmelinBaseEntity, not on RalreTroRulePeriod.
            Map(f => f.company_id).Column("company_id");
            Map(f => f.valid_from).Column("valid_from");
            Map(f => f.valid_until).Column("valid_until");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_time).Column("create_time");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_time).Column("last_time");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");
            AutoMap();
        }
    }
}
