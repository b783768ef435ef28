/*
 * Maps SPIFRelatedItemsCount rows. The entity name is a function call, so rows come from its
 * result set, and no key is declared.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class SPIFRelatedItemsCountMap : EntityMap<SPIFRelatedItemsCount>
    {
        public SPIFRelatedItemsCountMap()
        {
            EntityName = "spifs_active_spifs_itemcodes_lookup()";

            Map(f => f.condition_id).Column("condition_id");
            Map(f => f.is_included).Column("is_included");
            Map(f => f.count).Column("count");

            AutoMap();
        }
    }
}
