/*
 * Binds SPIFFamily to spf_spif_family, declaring id as the read-only key before AutoMap is called.
 */
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using System.Linq;

namespace SELMELIN.POCOs.SpifNew
{
    public class SPIFFamilyMap : EntityMap<SPIFFamily>
    {
        public SPIFFamilyMap()
        {
            EntityName = "spf_spif_family";

            Map(f => f.id).Column("id").Key().ReadOnly().OrderBy(0);

            AutoMap();
        }
    }
}
