/*
 * Defines a stored reward type detail row, keyed by id and linked by
 * mywallet_reward_type_header_id, plus a RewardTypeDetDetail with the same twelve fields, and
 * constructors that copy every field across in both directions. State exists only on the stored
 * type, and AutoMapper skips it through IgnoreMap.
 */
using System;
using AutoMapper;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MyWallet
{
    public class RewardTypeDet : IObjectWithState
    {
        [Key]
        public int id { get; set;}
        public int mywallet_reward_type_header_id { get; set;}
        /// <summary>
        /// from_date and to_date are plain DateTime values; nothing here checks that from_date
        /// comes before to_date.
        /// </summary>
        public DateTime from_date { get; set;}
        public DateTime to_date { get; set;}
        /// <summary>
        /// decimal keeps exact base-10 values, so a weight such as 0.1 round-trips without binary
        /// rounding.
        /// </summary>
        public decimal weight_vs_money { get; set;}
        /// <summary>
        /// A bool here, while RewardTypeHeader declares a String with the same name, so the two
        /// types differ for this field.
        /// </summary>
        public bool mandatory_equiv { get; set;}
        public DateTime create_date { get; set;}
        public int create_user { get; set;}
        public DateTime last_update { get; set;}
        public int last_user { get; set;}
        public int company_id { get; set;}
        public bool is_deleted { get; set;}

        [IgnoreMap]
        public State State { get; set; }


        public RewardTypeDet()
        { }

        /// <summary>
        /// Copies all twelve fields; a null data throws NullReferenceException and State stays
        /// unset.
        /// </summary>
        public RewardTypeDet(RewardTypeDetDetail data)
        {
            this.id = data.id;
            this.mywallet_reward_type_header_id = data.mywallet_reward_type_header_id;
            this.from_date = data.from_date;
            this.to_date = data.to_date;
            this.weight_vs_money = data.weight_vs_money;
            this.mandatory_equiv = data.mandatory_equiv;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }



    public class RewardTypeDetDetail  
    {
        public int id { get; set; }
        public int mywallet_reward_type_header_id { get; set; }
        public DateTime from_date { get; set; }
        public DateTime to_date { get; set; }
        public decimal weight_vs_money { get; set; }
        public bool mandatory_equiv { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        public RewardTypeDetDetail()
        { }

        /// <summary>
        /// Reverse copy with the same twelve assignments, so the two constructors undo each other
        /// apart from State.
        /// </summary>
        public RewardTypeDetDetail(RewardTypeDet data)
        {
            this.id = data.id;
            this.mywallet_reward_type_header_id = data.mywallet_reward_type_header_id;
            this.from_date = data.from_date;
            this.to_date = data.to_date;
            this.weight_vs_money = data.weight_vs_money;
            this.mandatory_equiv = data.mandatory_equiv;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }
}
