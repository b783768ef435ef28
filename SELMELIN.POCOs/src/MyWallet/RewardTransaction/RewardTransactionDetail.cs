/*
 * Defines reward transaction detail records as two entity and DTO pairs:
 * RewardTransactionDetail_Temp with RewardTransactionDetail_TempDetail, and
 * RewardTransactionDetail with RewardTransactionDetailDetail. Each entity has a [Key] id and a
 * State that AutoMapper skips, and its partner class holds plain values. The second constructor of
 * each class copies field by field from its partner. The pairs are not symmetric: some members
 * exist on only one side, so a round trip through the partner resets those members to defaults.
 * userList and targetList are copied as references, so the two objects share the same List
 * instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using BTInfra.Data;

namespace SELMELIN.POCOs.MyWallet.RewardTransaction
{
    /// <summary>
    /// Reward transaction detail without poi_id or person_id; RewardTransactionDetail below has the
    /// same members plus those two.
    /// </summary>
    public class RewardTransactionDetail_Temp : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int mywallet_reward_trans_header_id { get; set; }
        public int rule_id { get; set; }
        public int reward_type_id { get; set; }
        /// <summary>
        /// reward_value is decimal, so fractional amounts keep exact base-10 precision without
        /// binary floating-point rounding.
        /// </summary>
        public decimal reward_value { get; set; }
        public int transaction_status_id { get; set; }
        public int approval_status_id { get; set; }
        public int module_transaction_id { get; set; }
        public int entity_id { get; set; }
        public int wallet_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public string comment { get; set; }
        /// <summary>
        /// userList and targetList are references: a copy made by either constructor points at the
        /// same List, so adding to one object's list also changes the other's.
        /// </summary>
        public List<string> userList { get; set; }
        public List<string> targetList { get; set; }
        public int type { get; set; }
        public string user { get; set; }
        /// <summary>
        /// RewardTransactionDetail_TempDetail has no rewardtype, so an object built by the
        /// constructor that takes that class has rewardtype null.
        /// </summary>
        public string rewardtype { get; set; }


        /// <summary>
        /// [IgnoreMap] hides State from AutoMapper, and neither constructor copies it.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        /// <summary>
        /// Leaves every member at its default, including null lists, so userList and targetList
        /// must be assigned before anything is added to them.
        /// </summary>
        public RewardTransactionDetail_Temp()
        {

        }
        /// <summary>
        /// Copies all 21 members of data, from id through user; a null data throws
        /// NullReferenceException.
        /// </summary>
        public RewardTransactionDetail_Temp(RewardTransactionDetail_TempDetail data)
        {
            this.id = data.id;
            this.mywallet_reward_trans_header_id = data.mywallet_reward_trans_header_id;
            this.rule_id = data.rule_id;
            this.reward_type_id = data.reward_type_id;
            this.reward_value = data.reward_value;
            this.transaction_status_id = data.transaction_status_id;
            this.approval_status_id = data.approval_status_id;
            this.module_transaction_id = data.module_transaction_id;
            this.entity_id = data.entity_id;
            this.wallet_id = data.wallet_id;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.comment = data.comment;
            this.userList = data.userList;
            this.targetList = data.targetList;
            this.type = data.type;
            this.user = data.user;
        }
    }
    /// <summary>
    /// Plain counterpart of RewardTransactionDetail_Temp with the same 21 members; it has no
    /// rewardtype and no State.
    /// </summary>
    public class RewardTransactionDetail_TempDetail
    {
        public int id { get; set; }
        public int mywallet_reward_trans_header_id { get; set; }
        public int rule_id { get; set; }
        public int reward_type_id { get; set; }
        public decimal reward_value { get; set; }
        public int transaction_status_id { get; set; }
        public int approval_status_id { get; set; }
        public int module_transaction_id { get; set; }
        public int entity_id { get; set; }
        public int wallet_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public string comment { get; set; }
        public List<string> userList { get; set; }
        public List<string> targetList { get; set; }
        public int type { get; set; }
        public string user { get; set; }


        public RewardTransactionDetail_TempDetail()
        {

        }
        /// <summary>
        /// Copies the 21 shared members back. The source's rewardtype is dropped because this class
        /// has no field for it, so a Temp converted to a TempDetail and back loses its rewardtype.
        /// </summary>
        public RewardTransactionDetail_TempDetail(RewardTransactionDetail_Temp data)
        {
            this.id = data.id;
            this.mywallet_reward_trans_header_id = data.mywallet_reward_trans_header_id;
            this.rule_id = data.rule_id;
            this.reward_type_id = data.reward_type_id;
            this.reward_value = data.reward_value;
            this.transaction_status_id = data.transaction_status_id;
            this.approval_status_id = data.approval_status_id;
            this.module_transaction_id = data.module_transaction_id;
            this.entity_id = data.entity_id;
            this.wallet_id = data.wallet_id;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.comment = data.comment;
            this.userList = data.userList;
            this.targetList = data.targetList;
            this.type = data.type;
            this.user = data.user;
        }
    }

    /// <summary>
    /// Reward transaction detail entity. Unlike the _Temp class, it also holds poi_id and
    /// person_id, and its copy constructor fills rewardtype.
    /// </summary>
    public class RewardTransactionDetail : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int mywallet_reward_trans_header_id { get; set; }
        public int poi_id { get; set; }
        public int rule_id { get; set; }
        public int reward_type_id { get; set; }
        public decimal reward_value { get; set; }
        public int transaction_status_id { get; set; }
        public int approval_status_id { get; set; }
        public int module_transaction_id { get; set; }
        public int entity_id { get; set; }
        public int wallet_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public string comment { get; set; }
        public List<string> userList { get; set; }
        public List<string> targetList { get; set; }
        public int type { get; set; }
        public string user { get; set; }
        public string rewardtype { get; set; }
        /// <summary>
        /// person_id is a string, unlike the int ids around it, and both constructors copy it
        /// unchanged.
        /// </summary>
        public string person_id { get; set; }

        [IgnoreMap]
        public State State { get; set; }

        public RewardTransactionDetail()
        {

        }
        /// <summary>
        /// Copies 24 members from data, from id through user. The DTO's module_id has no matching
        /// field here and is dropped.
        /// </summary>
        public RewardTransactionDetail(RewardTransactionDetailDetail data)
        {
            this.id = data.id;
            this.mywallet_reward_trans_header_id = data.mywallet_reward_trans_header_id;
            this.poi_id = data.poi_id;
            this.rule_id = data.rule_id;
            this.reward_type_id = data.reward_type_id;
            this.reward_value = data.reward_value;
            this.transaction_status_id = data.transaction_status_id;
            this.approval_status_id = data.approval_status_id;
            this.module_transaction_id = data.module_transaction_id;
            this.entity_id = data.entity_id;
            this.wallet_id = data.wallet_id;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.comment = data.comment;
            this.userList = data.userList;
            this.targetList = data.targetList;
            this.type = data.type;
            this.person_id = data.person_id;
            this.rewardtype = data.rewardtype;
            this.user = data.user;
        }
    }
    /// <summary>
    /// DTO partner of RewardTransactionDetail. It adds module_id, which the constructor taking an
    /// entity never sets, so a DTO built that way always has module_id 0.
    /// </summary>
    public class RewardTransactionDetailDetail
    {
        public int id { get; set; }
        public int mywallet_reward_trans_header_id { get; set; }
        public int poi_id { get; set; }
        public int rule_id { get; set; }
        public int module_id { get; set; }
        public int reward_type_id { get; set; }
        public decimal reward_value { get; set; }
        public int transaction_status_id { get; set; }
        public int approval_status_id { get; set; }
        public int module_transaction_id { get; set; }
        public int entity_id { get; set; }
        public int wallet_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public string comment { get; set; }
        public List<string> userList { get; set; }
        public List<string> targetList { get; set; }
        public int type { get; set; }
        public string user { get; set; }
        public string rewardtype { get; set; }
        public string person_id { get; set; }

        public RewardTransactionDetailDetail()
        {

        }
        /// <summary>
        /// Copies the same 24 members from the entity. The lists are shared by reference, so
        /// editing the DTO's userList also changes the entity's list.
        /// </summary>
        public RewardTransactionDetailDetail(RewardTransactionDetail data)
        {
            this.id = data.id;
            this.mywallet_reward_trans_header_id = data.mywallet_reward_trans_header_id;
            this.poi_id = data.poi_id;
            this.rule_id = data.rule_id;
            this.reward_type_id = data.reward_type_id;
            this.reward_value = data.reward_value;
            this.transaction_status_id = data.transaction_status_id;
            this.approval_status_id = data.approval_status_id;
            this.module_transaction_id = data.module_transaction_id;
            this.entity_id = data.entity_id;
            this.wallet_id = data.wallet_id;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.comment = data.comment;
            this.userList = data.userList;
            this.targetList = data.targetList;
            this.type = data.type;
            this.person_id = data.person_id;
            this.rewardtype = data.rewardtype;
            this.user = data.user;
        }
    }
}
