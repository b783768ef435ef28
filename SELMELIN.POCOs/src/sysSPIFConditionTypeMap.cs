/*
 * Binds sysSPIFConditionType to sys_spif_condition_type. condition_type_id is marked as the
 * read-only key, and the description and active columns are named before AutoMap.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class sysSPIFConditionTypeMap : EntityMap<sysSPIFConditionType>
    {
        public sysSPIFConditionTypeMap()
        {
            EntityName = "sys_spif_condition_type";

            Map(f => f.condition_type_id).Column("condition_type_id").Key().ReadOnly();
            Map(f => f.description).Column("description");
            Map(f => f.active).Column("active");
            
            AutoMap();
        }
    }
}
