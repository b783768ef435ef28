/*
 * Binds SPIFReward to spif_reward. spif_reward_id is the read-only key, the remaining scalar
 * fields are named against same-named columns, and ScaleSteps is ignored before AutoMap runs.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class SPIFRewardMap : EntityMap<SPIFReward>
    {
        public SPIFRewardMap()
        {
            EntityName = "spif_reward";

            Map(f => f.spif_reward_id).Column("spif_reward_id").Key().ReadOnly();
            Map(f => f.spif_id).Column("spif_id");
            Map(f => f.reward_type).Column("reward_type");
            // reward_quantity is a decimal while calculation_quantity is an int, so the two
            // columns hold different numeric types.
            Map(f => f.reward_quantity).Column("reward_quantity");
            Map(f => f.calculation_method).Column("calculation_method");
            Map(f => f.calculation_quantity).Column("calculation_quantity");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.company_id).Column("company_id");

            Map(f => f.ScaleSteps).Ignore();
            
            AutoMap();
        }
    }
}
