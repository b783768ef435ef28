/*
 * Binds sysSPIFRewardType to sys_spif_reward_type. reward_type_id is marked as the read-only key,
 * and description and active are named before AutoMap.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class sysSPIFRewardTypeMap : EntityMap<sysSPIFRewardType>
    {
        public sysSPIFRewardTypeMap()
        {
            EntityName = "sys_spif_reward_type";

            Map(f => f.reward_type_id).Column("reward_type_id").Key().ReadOnly();
            Map(f => f.description).Column("description");
            Map(f => f.active).Column("active");
            
            AutoMap();
        }
    }
}
