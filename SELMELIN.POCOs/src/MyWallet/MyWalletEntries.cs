/*
 * Defines the stored wallet entry, MyWalletEntries, and a Detail form, each built from the other
 * by copying 21 scalar values one field at a time. The stored type has id as Key and carries State
 * for IObjectWithState, which AutoMapper skips through IgnoreMap. The Detail adds a target list of
 * MyWalletEntriesTargetsDetail that neither constructor fills, so it stays null until assigned. A
 * field added to one class must be added to the other and to both constructors, or its value is
 * lost in conversion.
 */
using System;
using System.Collections.Generic;
using AutoMapper;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MyWallet
{
    public class MyWalletEntries : IObjectWithState
    {
        [Key]
        public int id { get; set;}
        public int action_id_id { get; set;}
        public int rewardtype_group_id { get; set;}
        public int rewardtype_id { get; set;}
        public int amount { get; set;}
        /// <summary>
        /// reward_valid_from and reward_valid_to are non-nullable, so an unset window reads as
        /// DateTime.MinValue for both.
        /// </summary>
        public DateTime reward_valid_from { get; set;}
        public DateTime reward_valid_to { get; set;}
        public int status_id { get; set;}
        public int source_id { get; set;}
        public DateTime create_date { get; set;}
        public int create_user { get; set;}
        public DateTime last_update { get; set;}
        public int last_user { get; set;}
        public int company_id { get; set;}
        public bool is_deleted { get; set;}
        public string rewardtype_name { get; set;}
        public string target_name { get; set;}
        public int type { get; set;}
        public int mywallet_entries_targets_id { get; set; }
        public int order_no { get; set; }
        /// <summary>
        /// count is an ordinary int copied like the rest; nothing here computes it.
        /// </summary>
        public int count { get; set; }
       
        
        
        [IgnoreMap]
        public State State { get; set; }


        /// <summary>
        /// Leaves ints at 0, dates at DateTime.MinValue, is_deleted false and strings null.
        /// </summary>
        public MyWalletEntries()
        { }

        /// <summary>
        /// Copies the 21 scalar fields; a null data throws NullReferenceException before any field
        /// is set.
        /// </summary>
        public MyWalletEntries(MyWalletEntriesDetail data)
        {
            this.id = data.id;
            this.action_id_id = data.action_id_id;
            this.rewardtype_group_id = data.rewardtype_group_id;
            this.rewardtype_id = data.rewardtype_id;
            this.amount = data.amount;
            this.reward_valid_from = data.reward_valid_from;
            this.reward_valid_to = data.reward_valid_to;
            this.status_id = data.status_id;
            this.source_id = data.source_id;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.rewardtype_name = data.rewardtype_name;
            this.target_name = data.target_name;
            this.type = data.type;
            this.order_no = data.order_no;
            this.mywallet_entries_targets_id = data.mywallet_entries_targets_id;
            this.count = data.count;
        }
    }



    /// <summary>
    /// Has no Key and no State, so it is not an IObjectWithState record; otherwise its scalar
    /// properties match MyWalletEntries name for name.
    /// </summary>
    public class MyWalletEntriesDetail  
    {
        public int id { get; set; }
        public int action_id_id { get; set; }
        public int rewardtype_group_id { get; set; }
        public int rewardtype_id { get; set; }
        public int amount { get; set; }
        public DateTime reward_valid_from { get; set; }
        public DateTime reward_valid_to { get; set; }
        public int status_id { get; set; }
        public int source_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public string rewardtype_name { get; set; }

        public string target_name { get; set; }
        public int type { get; set; }
        public int order_no { get; set; }
        public int mywallet_entries_targets_id { get; set; }
        public int count { get; set; }
        /// <summary>
        /// Stays null after either constructor; code that reads it must handle null or assign a
        /// list first.
        /// </summary>
        public List<MyWalletEntriesTargetsDetail> target { get; set; }
        public MyWalletEntriesDetail()
        { }

        /// <summary>
        /// Mirrors the copy above; the assignments match one for one, so a round trip keeps every
        /// scalar value.
        /// </summary>
        public MyWalletEntriesDetail(MyWalletEntries data)
        {
            this.id = data.id;
            this.action_id_id = data.action_id_id;
            this.rewardtype_group_id = data.rewardtype_group_id;
            this.rewardtype_id = data.rewardtype_id;
            this.amount = data.amount;
            this.reward_valid_from = data.reward_valid_from;
            this.reward_valid_to = data.reward_valid_to;
            this.status_id = data.status_id;
            this.source_id = data.source_id;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.rewardtype_name = data.rewardtype_name;
            this.target_name = data.target_name;
            this.type = data.type;
            this.order_no = data.order_no;
            this.mywallet_entries_targets_id = data.mywallet_entries_targets_id;
            this.count = data.count;
        }
    }
}
