/*
 * Binds sysSPIFRewardCalcMethod to sys_spif_calculation_method. calculation_method_id is the
 * read-only key, and description and active are named against same-named columns before AutoMap.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class sysSPIFRewardCalcMethodMap : EntityMap<sysSPIFRewardCalcMethod>
    {
        public sysSPIFRewardCalcMethodMap()
        {
            EntityName = "sys_spif_calculation_method";

            Map(f => f.calculation_method_id).Column("calculation_method_id").Key().ReadOnly();
            Map(f => f.description).Column("description");
            Map(f => f.active).Column("active");
            
            AutoMap();
        }
    }
}
