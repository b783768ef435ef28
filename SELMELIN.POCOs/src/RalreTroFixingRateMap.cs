/*
 * Maps FixingRate to sys_euro_dollar_fixing, with fixing_id as the read-only key. No company_id is
 * mapped, because the type does not have one.
 */
using Binarytree.Data;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs
{
    public class RalreTroFixingRateMap : EntityMap<FixingRate>
    {
        public RalreTroFixingRateMap()
        {
            EntityName = "sys_euro_dollar_fixing";
            Map(f => f.fixing_id).Column("fixing_id").Key().ReadOnly();
            Map(f => f.reference_date).Column("reference_date");
            Map(f => f.fixing_price).Column("fixing_price");
            AutoMap();
        }
    }
}
