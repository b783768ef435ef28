/*
 * Binds SPFHeader to spf_spif_header, declaring id as the read-only key before AutoMap is called
 * for the other properties.
 */
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using System.Linq;

namespace SELMELIN.POCOs.SpifNew
{
    public class SPFHeaderMap : EntityMap<SPFHeader>
    {
        public SPFHeaderMap()
        {
            EntityName = "spf_spif_header";

            Map(f => f.id).Column("id").Key().ReadOnly().OrderBy(0);

            AutoMap();
        }
    }
}
