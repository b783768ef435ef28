/*
 * Describes one reward of a SPIF, linked to its header by spif_id. It holds a reward type and
 * quantity, a calculation method and quantity, and audit fields.
 */
using System;
using System.Collections.Generic;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Spif;

namespace SELMELIN.POCOs
{
    public class SPIFReward
    {
        [PrimaryKey]
        public int spif_reward_id { get; set; }
        public int spif_id { get; set; }
        public int reward_type { get; set; }
        public decimal reward_quantity { get; set; }
        public int calculation_method { get; set; }
        public int calculation_quantity { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }

        /// <summary>
        /// SPIFRewardMap ignores ScaleSteps, so the scale steps are not part of the spif_reward
        /// row.
        /// </summary>
        public List<SPIFRewardScale> ScaleSteps { get; set; }
    }
}
