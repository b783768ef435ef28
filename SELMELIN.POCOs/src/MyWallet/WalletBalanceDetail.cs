/*
 * Transfer form of a wallet balance row with the 22 fields it shares with WalletBalance, lacking
 * that class's trans-header id and state. The constructor here copies from WalletBalance and
 * WalletBalance copies back, so the two classes and both constructors must change together.
 */
using System;
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet
{
    public class WalletBalanceDetail
    {
        #region DataProperties
        public int id  { get; set; }
        public int mywallet_balance_current_id { get; set; }
        public int entity_id { get; set; }
        public int wallet_id { get; set; }
        public int reward_type_id { get; set; }
        /// <summary>
        /// Stored as two independent ints and copied unchanged by both constructors, with no range
        /// check.
        /// </summary>
        public int year { get; set; }
        public int month { get; set; }
        /// <summary>
        /// The pending values sit beside the others as independent ints; the constructors copy each
        /// one unchanged and compute nothing from them.
        /// </summary>
        public int balance_value { get; set; }
        public int gained_value { get; set; }
        public int redeemed_value { get; set; }
        public int balance_pending_value { get; set; }
        public int gained_pending_value { get; set; }
        public int redeemed_peding_value { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public string username { get; set; }
        public string rewardtypename { get; set; }
        public int poi_id { get; set; }
        public string poi_name { get; set; }
        #endregion

        #region Constructors

        public WalletBalanceDetail()
        { }

        /// <summary>
        /// Copies the 22 shared fields. The source's mywallet_reward_trans_header_id and State are
        /// dropped. A null data throws NullReferenceException.
        /// </summary>
        public WalletBalanceDetail(WalletBalance data)
        {
            this.id = data.id;
            this.mywallet_balance_current_id = data.mywallet_balance_current_id;
            this.entity_id = data.entity_id;
            this.wallet_id = data.wallet_id;
            this.reward_type_id = data.reward_type_id;
            this.year = data.year;
            this.month = data.month;
            this.balance_value = data.balance_value;
            this.gained_value = data.gained_value;
            this.redeemed_value = data.redeemed_value;
            this.balance_pending_value = data.balance_pending_value;
            this.gained_pending_value = data.gained_pending_value;
            this.redeemed_peding_value = data.redeemed_peding_value;
            this.create_user = data.create_user;
            this.create_date = data.create_date;
            this.last_user = data.last_user;
            this.last_update = data.last_update;
            this.company_id = data.company_id;
            this.username = data.username;
            this.rewardtypename = data.rewardtypename;
            this.poi_id = data.poi_id;
            this.poi_name = data.poi_name;
        }
        #endregion

    }
}
