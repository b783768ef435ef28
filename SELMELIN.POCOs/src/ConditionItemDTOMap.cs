/*
 * Binds ConditionItemDTO to the spif_condition_items_details entity. Each stored property is tied
 * to a same-named column, and the four in-memory or query-only fields are ignored before AutoMap
 * runs.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class ConditionItemDTOMap : EntityMap<ConditionItemDTO>
    {
        public ConditionItemDTOMap()
        {
            EntityName = "spif_condition_items_details";

            Map(f => f.condition_id).Column("condition_id");
            Map(f => f.id).Column("id");
            Map(f => f.code).Column("code");
            Map(f => f.brand).Column("brand");
            Map(f => f.item_name).Column("item_name");
            Map(f => f.is_excluded).Column("is_excluded");
            Map(f => f.type).Column("type");

            Map(f => f.level_of_exclusion).Ignore();
            Map(f => f.allowed_pct).Ignore();
            Map(f => f.spif_id).Ignore();
            Map(f => f.company_id).Ignore();

            AutoMap();
        }
    }
}
