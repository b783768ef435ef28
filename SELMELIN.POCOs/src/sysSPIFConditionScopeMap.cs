/*
 * Binds sysSPIFConditionScope to sys_spif_condition_scope with scope_id as the read-only key.
 * Unlike the criteria map, it also names the condition_criteria_id column, and AutoMap runs after
 * all six explicit mappings.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class sysSPIFConditionScopeMap : EntityMap<sysSPIFConditionScope>
    {
        public sysSPIFConditionScopeMap()
        {
            EntityName = "sys_spif_condition_scope";

            Map(f => f.scope_id).Column("scope_id").Key().ReadOnly();
            Map(f => f.code).Column("code");
            Map(f => f.description).Column("description");
            Map(f => f.active).Column("active");
            Map(f => f.order).Column("order");
            Map(f => f.condition_criteria_id).Column("condition_criteria_id");
            
            AutoMap();
        }
    }
}
