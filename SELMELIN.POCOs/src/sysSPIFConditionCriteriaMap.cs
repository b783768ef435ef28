/*
 * Binds sysSPIFConditionCriteria to sys_spif_condition_criteria. criteria_id is the read-only key,
 * and code, description, active and order are named against same-named columns before AutoMap.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class sysSPIFConditionCriteriaMap : EntityMap<sysSPIFConditionCriteria>
    {
        public sysSPIFConditionCriteriaMap()
        {
            EntityName = "sys_spif_condition_criteria";

            Map(f => f.criteria_id).Column("criteria_id").Key().ReadOnly();
            Map(f => f.code).Column("code");
            Map(f => f.description).Column("description");
            Map(f => f.active).Column("active");
            Map(f => f.order).Column("order");
            
            AutoMap();
        }
    }
}
