/*
 * Maps SPIFConditionItemBundle to the spif_condition_item_bundle table. It names each column
 * explicitly, with table_id as the read-only key, then calls AutoMap for any property not listed.
 */
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs.Spif
{
    public class SPIFConditionItemBundleMap : Binarytree.Data.Mapping.EntityMap<SPIFConditionItemBundle>
    {
        public SPIFConditionItemBundleMap()
        {
            EntityName = "spif_condition_item_bundle";
            // Unlike the SPIFNew maps, the key has no OrderBy setting.
            Map(f => f.table_id).Column("table_id").Key().ReadOnly();
            Map(f => f.spif_id).Column("spif_id");
            Map(f => f.spif_condition_id).Column("spif_condition_id");
            Map(f => f.item_id).Column("item_id");
            Map(f => f.item_code).Column("item_code");
            Map(f => f.is_excluded).Column("is_excluded");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");

            AutoMap();
        }
    }
}
