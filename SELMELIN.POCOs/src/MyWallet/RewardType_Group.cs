/*
 * Entity form of a reward type group, keyed by id and carrying a BTInfra state that AutoMapper
 * skips. Its constructor copies all ten data fields from RewardType_Group_Detail, and that class
 * copies them back. The two classes must keep the same field list, and both constructors must be
 * updated with them.
 */
using System;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet
{
    public class RewardType_Group:IObjectWithState
    {



        #region DataProperties
        [Key]
        public int id  { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public Boolean is_deleted { get; set; }
        public int reward_type_group_id { get; set; }
        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Explicit because the copy constructor would otherwise remove the implicit parameterless
        /// constructor.
        /// </summary>
        public RewardType_Group()
        { }

        /// <summary>
        /// Copies every data field but not State, which stays at its default. A null data throws
        /// NullReferenceException.
        /// </summary>
        public RewardType_Group(RewardType_Group_Detail data)
        {
            this.id = data.id;
            this.title = data.title;
            this.description = data.description;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.reward_type_group_id = data.reward_type_group_id;
        }
        #endregion


    }
}
