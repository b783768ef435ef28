/*
 * Holds SPIF reward rows, their totals and the available reward types for one page.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.SpifNew;
using System.Collections.Generic;

namespace SELMELIN.Data.Data_POCOS.SpifNew
{ 
    public class SpifRewardsVM : BasePageConfig
    {
        public List<SpifRewardsDto> Spifs { get; set; }
        public List<SpifRewardTotalDto> Totals { get; set; }
        public List<SpifRewardTypeDto> reward_types { get; set; }
    }
}
