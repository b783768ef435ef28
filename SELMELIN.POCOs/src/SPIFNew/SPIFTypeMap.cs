/*
 * Binds SPIFType to spf_spif_type, declaring id as the read-only key before AutoMap is called.
 */
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using System.Linq;

namespace SELMELIN.POCOs.SpifNew
{
    public class SPIFTypeMap : EntityMap<SPIFType>
    {
        public SPIFTypeMap()
        {
            EntityName = "spf_spif_type";

            Map(f => f.id).Column("id").Key().ReadOnly().OrderBy(0);

            AutoMap();
        }
    }
}
