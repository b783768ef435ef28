/*
 * Binds SPIFGroup to spf_spif_group, declaring id as the read-only key before AutoMap is called.
 */
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using System.Linq;

namespace SELMELIN.POCOs.SpifNew
{
    public class SPIFGroupMap : EntityMap<SPIFGroup>
    {
        public SPIFGroupMap()
        {
            EntityName = "spf_spif_group";

            Map(f => f.id).Column("id").Key().ReadOnly().OrderBy(0);

            AutoMap();
        }
    }
}
