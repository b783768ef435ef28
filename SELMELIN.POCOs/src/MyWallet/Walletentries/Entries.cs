/*
 * Defines a wallet entry as an entity, Entries, and a DTO, Entries_Detail, whose constructors copy
 * sixteen members between them field by field. Entries_Detail also has a target list and its own
 * State, and the copy sets neither. The two classes declare their fields in different orders, but
 * the constructors match them by name, so the order does not matter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using BTInfra.Data;
namespace SELMELIN.POCOs.MyWallet.Walletentries
{
    public class Entries : IObjectWithState
    {
        /// <summary>
        /// [Key] marks id as the identifying property for frameworks that read data annotations.
        /// </summary>
        [Key]
        public int id { get; set; }
        public int action_id { get; set; }
        public int source_id { get; set; }
        public int status_id { get; set; }
        public int initial_status_id { get; set; }
        public int rewardtype_group_id { get; set; }
        public int rewardtype_id { get; set; }
        /// <summary>
        /// amount is an int, unlike the decimal reward values in the transaction classes, so it
        /// holds only whole numbers.
        /// </summary>
        public int amount { get; set; }
        /// <summary>
        /// reward_valid_from and reward_valid_to are stored as given; nothing here checks that the
        /// start comes before the end.
        /// </summary>
        public DateTime reward_valid_from { get; set; }
        public DateTime reward_valid_to { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        [IgnoreMap]
        public State State { get; set; }


        public Entries()
        {

        }
        /// <summary>
        /// Copies all 16 members from data; the DTO's target and State are ignored.
        /// </summary>
        public Entries(Entries_Detail data)
        {
            this.id = data.id;
            this.action_id = data.action_id;
            this.source_id = data.source_id;
            this.status_id = data.status_id;
            this.initial_status_id = data.initial_status_id;
            this.rewardtype_group_id = data.rewardtype_group_id;
            this.rewardtype_id = data.rewardtype_id;
            this.amount = data.amount;
            this.reward_valid_from = data.reward_valid_from;
            this.reward_valid_to = data.reward_valid_to;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }

    }


      public class Entries_Detail 
    {
         public int id { get; set; }
        public int action_id { get; set; }
        public int source_id { get; set; }
        public int status_id { get; set; }
        public int rewardtype_group_id { get; set; }
        public int rewardtype_id { get; set; }
        public int initial_status_id { get; set; }
        public int amount { get; set; }
        public DateTime reward_valid_from { get; set; }
        public DateTime reward_valid_to { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        /// <summary>
        /// target is null after either constructor and must be assigned before use.
        /// </summary>
        public List<EnteriesTarget_Detail> target { get; set; }
        /// <summary>
        /// Entries_Detail does not implement IObjectWithState but still has a State, which
        /// [IgnoreMap] hides from AutoMapper and neither constructor sets.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }


        public Entries_Detail()
        {

        }
        /// <summary>
        /// Copies the 16 members from the entity; the entity's State is not carried over.
        /// </summary>
        public Entries_Detail(Entries data)
        {
            this.id = data.id;
            this.action_id = data.action_id;
            this.source_id = data.source_id;
            this.status_id = data.status_id;
            this.initial_status_id = data.initial_status_id;
            this.rewardtype_group_id = data.rewardtype_group_id;
            this.rewardtype_id = data.rewardtype_id;
            this.amount = data.amount;
            this.reward_valid_from = data.reward_valid_from;
            this.reward_valid_to = data.reward_valid_to;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }

    }

}
