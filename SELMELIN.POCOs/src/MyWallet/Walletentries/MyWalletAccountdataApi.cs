/*
 * Defines wallet account shapes: a MyWallateAccount entity and its partner
 * MyWallateAccount_Detail, whose constructors copy eleven members between them, plus list wrappers
 * for account data. MyWalletAccountdataApi and user_favorite_poi_Dto each wrap a list of
 * MyWallateAccountdata rows; the second also carries a poi id and name. A separate class named
 * MyWalletAccountdata is nested inside MyWallateAccount_Detail and wraps entity rows. It is a
 * different type from MyWalletAccountdataApi and is referred to as
 * MyWallateAccount_Detail.MyWalletAccountdata.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using BTInfra.Data;

namespace SELMELIN.POCOs.MyWallet.Walletentries
{
    public class MyWalletAccountdataApi
    {
        /// <summary>
        /// data is null after construction and must be assigned before rows are added.
        /// </summary>
        public List<MyWallateAccountdata> data { get; set; }
        public MyWalletAccountdataApi()
        {
        }



    }
    public class MyWallateAccountdata
    {
        public int id { get; set; }

        /// <summary>
        /// total_reward_balance is an int, so it holds whole values only.
        /// </summary>
        public int total_reward_balance { get; set; }
        public string title { get; set; }
        public int poi_id { get; set; }

        public MyWallateAccountdata()
        {

        }



    }
    public class user_favorite_poi_Dto
    {
        public int poi_id { get; set; }
        public string Poi_name { get; set; }
        /// <summary>
        /// data starts as null, like the list in MyWalletAccountdataApi.
        /// </summary>
        public List<MyWallateAccountdata> data { get; set; }
        public user_favorite_poi_Dto()
        { 
        }
    }


    /// <summary>
    /// [Key] sits on the opening-brace line but still applies to id, the next member.
    /// </summary>
    public class MyWallateAccount : IObjectWithState
    {[Key]
        public int id { get; set; }
        public int user_id { get; set; }
        public int reward_type { get; set; }
        public int mywallet_entries_id { get; set; }
        public int total_reward_balance { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public string title { get; set; }
        public string username { get; set; }
        /// <summary>
        /// [IgnoreMap] hides State from AutoMapper, and the constructor below does not set it.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }


        public MyWallateAccount()
        {

        }
        /// <summary>
        /// Copies all 11 members from data; a null data throws NullReferenceException.
        /// </summary>
        public MyWallateAccount(MyWallateAccount_Detail data)
        {
            this.id = data.id;
            this.mywallet_entries_id = data.mywallet_entries_id;
            this.user_id = data.user_id;
            this.reward_type = data.reward_type;
            this.total_reward_balance = data.total_reward_balance;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.title = data.title;
            this.username = data.username;
        }

    }

    public class MyWallateAccount_Detail
    {
        public int id { get; set; }
        public int user_id { get; set; }
        public int reward_type { get; set; }
        public int mywallet_entries_id { get; set; }
        public int total_reward_balance { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public string title { get; set; }
        public string username { get; set; }
        /// <summary>
        /// This DTO has its own State that AutoMapper skips, but neither constructor copies it.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }


        public MyWallateAccount_Detail()
        {

        }
        /// <summary>
        /// Reverse copy of the same 11 members; the entity's State is not carried over.
        /// </summary>
        public MyWallateAccount_Detail(MyWallateAccount data)
        {
            this.id = data.id;
            this.mywallet_entries_id = data.mywallet_entries_id;
            this.user_id = data.user_id;
            this.reward_type = data.reward_type;
            this.total_reward_balance = data.total_reward_balance;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.title = data.title;
            this.username = data.username;
        }
        /// <summary>
        /// Nested wrapper for a list of MyWallateAccount entities. Its name differs from the outer
        /// MyWalletAccountdataApi only by the Api suffix, and its list is null until assigned.
        /// </summary>
        public class MyWalletAccountdata
        {
            public List<MyWallateAccount> data { get; set; }
            public MyWalletAccountdata()
            {
            }



        }

    }

}
