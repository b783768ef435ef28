/*
 * Pairs a decimal total_value with the reward_type_id it is grouped under.
 */
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs.SpifNew
{
    public class SpifRewardTotalDto
    {
        public decimal total_value { get; set; }   //decimal
        public int reward_type_id { get; set; } //int

    }
}
