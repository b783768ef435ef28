/*
 * Fetches the reward scales for a reward_id together with a second id.
 */
using System.Collections.Generic;
using SELMELIN.POCOs.SpifNew;

namespace SELMELIN.Data.Repositories.Interfaces
{
    public interface ISPIFScaleRepository
    {
        List<SPFRewardScale> GetScalesByRewardId(int id, int reward_id);
    }
}
