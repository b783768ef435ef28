/*
 * Defines the header of a reward transaction as an entity, RewardTransactionHeader, and a DTO,
 * RewardTransactionHeaderDetail, whose constructors copy fifteen members between them. The DTO
 * also has a Detail list of RewardTransactionDetail rows and a userList, which the copy leaves
 * null. idDTO pairs a header id with a title and has no copy logic.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using BTInfra.Data;

namespace SELMELIN.POCOs.MyWallet.RewardTransaction
{
    public class RewardTransactionHeader : IObjectWithState
    {
        /// <summary>
        /// [Key] marks id as the identifying property for frameworks that read data annotations.
        /// </summary>
        [Key]
        public int id { get; set; }
        public int poi_id { get; set; }
        public string title { get; set; }
        public string comment { get; set; }
        public int module_id { get; set; }
        public DateTime transaction_date { get; set; }
        public int transaction_type { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public string transaction_name { get; set; }
        public string poi_name { get; set; }

        /// <summary>
        /// [IgnoreMap] keeps AutoMapper from mapping State, and the constructor below does not set
        /// it.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }


        public RewardTransactionHeader()
        {

        }
        /// <summary>
        /// Copies all 15 header members of data. The DTO's Detail and userList are not read, so a
        /// header built from a DTO carries no detail rows.
        /// </summary>
        public RewardTransactionHeader(RewardTransactionHeaderDetail data)
        {
            this.id = data.id;
            this.title = data.title;
            this.comment = data.comment;
            this.module_id = data.module_id;
            this.transaction_date = data.transaction_date;
            this.transaction_type = data.transaction_type;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.transaction_name = data.transaction_name;
            this.poi_id = data.poi_id;
            this.poi_name = data.poi_name;
        }

    }

    public class RewardTransactionHeaderDetail
    {
        public int id { get; set; }
        public int poi_id { get; set; }
        public string title { get; set; }
        public string comment { get; set; }
        public int module_id { get; set; }
        public DateTime transaction_date { get; set; }
        public int transaction_type { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        /// <summary>
        /// Detail holds the header's rows as entity objects; it stays null until a caller assigns
        /// it.
        /// </summary>
        public List<RewardTransactionDetail> Detail { get; set; }
        public string transaction_name { get; set; }
        public string poi_name { get; set; }
        public List<string> userList { get; set; }

        public RewardTransactionHeaderDetail()
        {

        }
        /// <summary>
        /// Copies the 15 header members. Detail and userList stay null because the entity has
        /// neither.
        /// </summary>
        public RewardTransactionHeaderDetail(RewardTransactionHeader data)
        {
            this.id = data.id;
            this.title = data.title;
            this.comment = data.comment;
            this.module_id = data.module_id;
            this.transaction_date = data.transaction_date;
            this.transaction_type = data.transaction_type;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.transaction_name = data.transaction_name;
            this.poi_id = data.poi_id;
            this.poi_name = data.poi_name;
        }

    }

    /// <summary>
    /// Pairs a reward transaction header id with a title. Its constructor sets nothing, so the id
    /// starts at 0 and the title at null.
    /// </summary>
    public class idDTO
    {
        public int mywallet_reward_trans_header_id { get; set; }
        public string title { get; set; }

        public idDTO()
        {


        }

    }


}
