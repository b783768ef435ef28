/*
 * Groups a SPIF header with its condition and reward lists. prepareDetails then stamps the
 * header's spif_id onto every condition and reward.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs
{
    public class SPIFund
    {
        public SPIFHeader Header { get; set; }
        public List<SPIFCondition> Conditions { get; set; }
        public List<SPIFReward> Rewards { get; set; }

        public SPIFund(SPIFHeader head, List<SPIFCondition> conditions, List<SPIFReward> rewards)
        {
            this.Header = head;
            this.Conditions = conditions;
            this.Rewards = rewards;
        }

        /// <summary>
        /// Call this after Header.spif_id holds its final value; for example, a header id of 42
        /// sets spif_id to 42 on each item. A null Conditions or Rewards list throws.
        /// </summary>
        public void prepareDetails()
        {
            Conditions.ForEach(x => x.spif_id = Header.spif_id);
            Rewards.ForEach(x => x.spif_id = Header.spif_id);
        }
    }
}
