/*
 * Binds SPFReward to spf_spif_reward_systems with id as the read-only key. Scales is excluded by
 * an explicit Ignore call before AutoMap is called.
 */
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace SELMELIN.POCOs.SpifNew
{
    public class SPFRewardMap : EntityMap<SPFReward>
    {
        public SPFRewardMap()
        {
            EntityName = "spf_spif_reward_systems";

            Map(f => f.id).Column("id").Key().ReadOnly().OrderBy(0);

            Map(f => f.Scales).Ignore();

            AutoMap();
        }
    }
}
