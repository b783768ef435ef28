/*
 * Binds SPIFCategory to spf_spif_category, declaring id as the read-only key before AutoMap is
 * called.
 */
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using System.Linq;

namespace SELMELIN.POCOs.SpifNew
{
    public class SPIFCategoryMap : EntityMap<SPIFCategory>
    {
        public SPIFCategoryMap()
        {
            EntityName = "spf_spif_category";

            Map(f => f.id).Column("id").Key().ReadOnly().OrderBy(0);

            AutoMap();
        }
    }
}
