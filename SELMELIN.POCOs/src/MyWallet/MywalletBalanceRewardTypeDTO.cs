/*
 * Holds one wallet's figures for a single reward type as plain integers, keyed by wallet id,
 * current-balance id and reward type id. The figures are the balance, gained and redeemed values
 * and their pending counterparts. Each reads as 0 until set.
 */
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet
{
    public class MywalletBalanceRewardTypeDTO
    {
        #region DataProperties
        public int wallet_id { get; set; }
        public int mywallet_balance_current_id { get; set; }
        public int reward_type_id { get; set; }
        public int balance_value { get; set; }
        public int gained_value { get; set; }
        public int redeemed_value { get; set; }
        public int balance_pending_value { get; set; }
        public int gained_pending_value { get; set; }
        public int redeemed_peding_value { get; set; }
        #endregion

        #region Constructors

        public MywalletBalanceRewardTypeDTO()
        { }

        #endregion

    }
}
