/*
 * Binds SPIFStatus to spf_sys_status. The explicit Column("id") is needed because the key property
 * status_id is named differently from its column.
 */
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using System.Linq;

namespace SELMELIN.POCOs.SpifNew
{
    public class SPIFStatusMap : EntityMap<SPIFStatus>
    {
        public SPIFStatusMap()
        {
            EntityName = "spf_sys_status";

            Map(f => f.status_id).Column("id").Key().ReadOnly().OrderBy(0);

            AutoMap();
        }
    }
}
