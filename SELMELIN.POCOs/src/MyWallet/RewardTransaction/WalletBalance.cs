/*
 * Defines wallet balance records: the entities WalletBalanceCurrent and WalletBalance, each with a
 * [Key] id and a State that AutoMapper skips, and their DTO partners WalletBalanceCurrentDetail
 * and WalletBalanceDetail. The constructors copy field by field between each entity and its
 * partner. Both balance shapes hold six decimal figures: balance, gained and redeemed, each with a
 * pending counterpart. WalletBalance adds year, month and two display strings. Nothing here
 * computes or checks these figures. BalanceRecalculation is a separate shape holding an int code
 * and a list of user ids.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using BTInfra.Data;

namespace SELMELIN.POCOs.MyWallet.RewardTransaction
{
    /// <summary>
    /// Holds ids for a transaction detail, a current balance, an entity, a wallet and a reward
    /// type, but no year or month.
    /// </summary>
    public class WalletBalanceCurrent : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int mywallet_reward_trans_detail_id { get; set; }
        public int mywallet_balance_current_id { get; set; }
        public int entity_id { get; set; }
        public int wallet_id { get; set; }
        public int reward_type_id { get; set; }
        /// <summary>
        /// The six decimal figures are copied unchanged by both constructors; no code here keeps
        /// balance_value consistent with gained_value and redeemed_value.
        /// </summary>
        public decimal balance_value { get; set; }
        public decimal gained_value { get; set; }
        public decimal redeemed_value { get; set; }
        public decimal balance_pending_value { get; set; }
        public decimal gained_pending_value { get; set; }
        /// <summary>
        /// redeemed_peding_value has this exact spelling in all four balance classes. Renaming it
        /// in one class alone would break the copy constructors and AutoMapper's name-based
        /// matching.
        /// </summary>
        public decimal redeemed_peding_value { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        /// <summary>
        /// [IgnoreMap] excludes State from AutoMapper, and the constructor below leaves it unset.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public WalletBalanceCurrent()
        {

        }
        /// <summary>
        /// Copies all 18 members of data; a null data throws NullReferenceException.
        /// </summary>
        public WalletBalanceCurrent(WalletBalanceCurrentDetail data)
        { 
 this.id = data.id;
	this.mywallet_reward_trans_detail_id  = data.mywallet_reward_trans_detail_id;
	this.mywallet_balance_current_id = data.mywallet_balance_current_id;
	this.entity_id = data.entity_id;
	this.wallet_id = data.wallet_id;
	this.reward_type_id = data.reward_type_id;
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
	this.is_deleted = data.is_deleted;
        }

    }


    public class WalletBalanceCurrentDetail
    {
        public int id { get; set; }
        public int mywallet_reward_trans_detail_id { get; set; }
        public int mywallet_balance_current_id { get; set; }
        public int entity_id { get; set; }
        public int wallet_id { get; set; }
        public int reward_type_id { get; set; }
        public decimal balance_value { get; set; }
        public decimal gained_value { get; set; }
        public decimal redeemed_value { get; set; }
        public decimal balance_pending_value { get; set; }
        public decimal gained_pending_value { get; set; }
        public decimal redeemed_peding_value { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        public WalletBalanceCurrentDetail()
        {

        }
        /// <summary>
        /// Reverse copy of the same 18 members; State has no slot here and is dropped.
        /// </summary>
        public WalletBalanceCurrentDetail(WalletBalanceCurrent data)
        {
            this.id = data.id;
	this.mywallet_reward_trans_detail_id  = data.mywallet_reward_trans_detail_id;
	this.mywallet_balance_current_id = data.mywallet_balance_current_id;
	this.entity_id = data.entity_id;
	this.wallet_id = data.wallet_id;
	this.reward_type_id = data.reward_type_id;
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
	this.is_deleted = data.is_deleted;
        }

    }

    /// <summary>
    /// recalculation_type is a plain int code with no checks here. user_id is null after
    /// construction, so a list must be assigned before ids are added.
    /// </summary>
    public class BalanceRecalculation
    {
        public int recalculation_type { get; set; }
        public List<int> user_id { get; set; }

        public BalanceRecalculation()
        {

        }

    }






    /// <summary>
    /// Balance row for one year and month that also carries the username and rewardtypename
    /// strings.
    /// </summary>
    public class WalletBalance : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int mywallet_balance_current_id { get; set; }
        public int mywallet_reward_trans_detail_id { get; set; }
        public int entity_id { get; set; }
        public int wallet_id { get; set; }
        public int reward_type_id { get; set; }
        /// <summary>
        /// year and month are separate ints with no range check, so a month of 0 or 13 is stored as
        /// given.
        /// </summary>
        public int year { get; set; }
        public int month { get; set; }
        public decimal balance_value { get; set; }
        public decimal gained_value { get; set; }
        public decimal redeemed_value { get; set; }
        public decimal balance_pending_value { get; set; }
        public decimal gained_pending_value { get; set; }
        public decimal redeemed_peding_value { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        public string username { get; set; }

        public string rewardtypename { get; set; }


        /// <summary>
        /// [IgnoreMap] hides State from AutoMapper, and the constructor does not set it.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public WalletBalance()
        {

        }
        /// <summary>
        /// Copies all 22 members of data, including the username and rewardtypename strings.
        /// </summary>
        public WalletBalance(WalletBalanceDetail data)
        { 
 this.id = data.id;
	this.mywallet_balance_current_id = data.mywallet_balance_current_id;
	this.mywallet_reward_trans_detail_id  = data.mywallet_reward_trans_detail_id;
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
	this.rewardtypename= data.rewardtypename;
	this.is_deleted = data.is_deleted;
        }

    }


    public class WalletBalanceDetail
    {
        public int id { get; set; }
        public int mywallet_balance_current_id { get; set; }
        public int mywallet_reward_trans_detail_id { get; set; }
        public int entity_id { get; set; }
        public int wallet_id { get; set; }
        public int reward_type_id { get; set; }
        public int year { get; set; }
        public int month { get; set; }
        public decimal balance_value { get; set; }
        public decimal gained_value { get; set; }
        public decimal redeemed_value { get; set; }
        public decimal balance_pending_value { get; set; }
        public decimal gained_pending_value { get; set; }
        public decimal redeemed_peding_value { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public string username { get; set; }
        public string rewardtypename { get; set; }

        public WalletBalanceDetail()
        {

        }
        /// <summary>
        /// Reverse copy of the same 22 members; State is dropped.
        /// </summary>
        public WalletBalanceDetail(WalletBalance data)
        {
            this.id = data.id;
            this.mywallet_balance_current_id = data.mywallet_balance_current_id;
            this.mywallet_reward_trans_detail_id = data.mywallet_reward_trans_detail_id;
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
            this.is_deleted = data.is_deleted;
        }

    }
}
