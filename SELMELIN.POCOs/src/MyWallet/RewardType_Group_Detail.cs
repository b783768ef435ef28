/*
 * Transfer form of a reward type group with the same ten fields as RewardType_Group but no key
 * attribute or state. Its constructor is the reverse of the entity's, so a field added to one
 * class must also go into the other class and both constructors.
 */
using System;
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet
{
    public class RewardType_Group_Detail
    {
        #region DataProperties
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
        #endregion

        #region Constructors

        public RewardType_Group_Detail()
        { }

        /// <summary>
        /// Copies every field. The source's State has no counterpart here and is dropped. A null
        /// data throws NullReferenceException.
        /// </summary>
        public RewardType_Group_Detail(RewardType_Group data)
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
