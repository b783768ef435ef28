/*
 * Binds sysSPIFType to sys_spif_type. spif_type_id is marked as the read-only key, and code,
 * description and active are named against same-named columns before AutoMap.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class sysSPIFTypeMap : EntityMap<sysSPIFType>
    {
        public sysSPIFTypeMap()
        {
            EntityName = "sys_spif_type";

            Map(f => f.spif_type_id).Column("spif_type_id").Key().ReadOnly();
            Map(f => f.code).Column("code");
            Map(f => f.description).Column("description");
            Map(f => f.active).Column("active");
            
            AutoMap();
        }
    }
}
