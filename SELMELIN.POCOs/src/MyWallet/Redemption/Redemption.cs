/*
 * Defines a redemption detail record in two shapes: RedemptionDetail, which has a [Key] id and a
 * State that AutoMapper is told to skip, and RedemptionDetail_Detail, a plain class with the same
 * eighteen values. Each class has a constructor that takes the other and copies those eighteen
 * values one by one. State is never carried across in either direction.
 */
using System;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using BTInfra.Data;

namespace SELMELIN.POCOs.MyWallet.Redemption
{
    public class RedemptionDetail : IObjectWithState
    {
        /// <summary>
        /// [Key] marks id as the identifying property for frameworks that read data annotations.
        /// </summary>
        [Key]
        public int id { get; set; }
        public int redemption_header_id { get; set; }
        public int item_id { get; set; }
        public DateTime date_from { get; set; }
        public DateTime date_to { get; set; }
        public int reward_type_id { get; set; }
        public string comment { get; set; }
        public bool is_active { get; set; }
        public int reward_value_required { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public string itemname {get;set;}
        public string titlename {get;set;}
        public string title {get;set;}

 /// <summary>
 /// [IgnoreMap] makes AutoMapper skip State, and the copy constructor below does not set it either,
 /// so a RedemptionDetail built from a _Detail keeps its type's default State.
 /// </summary>
 [IgnoreMap]
        public State State { get; set; }

        /// <summary>
        /// Leaves every field at its language default: 0 for ids, false for flags,
        /// DateTime.MinValue for dates and null for strings.
        /// </summary>
        public RedemptionDetail()
        { 
        
        }
        /// <summary>
        /// Copies all eighteen values from data; a null data throws NullReferenceException at the
        /// first read. Strings are assigned as shared references.
        /// </summary>
        public RedemptionDetail(RedemptionDetail_Detail data)
        {
            this.id = data.id;
            this.redemption_header_id = data.redemption_header_id;
            this.item_id = data.item_id;
            this.date_from = data.date_from;
            this.date_to = data.date_to;
            this.reward_type_id = data.reward_type_id;
            this.comment = data.comment;
            this.is_active = data.is_active;
            this.reward_value_required = data.reward_value_required;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.itemname = data.itemname;
            this.titlename = data.titlename;
            this.title = data.title;

        }
    
    }

    public class RedemptionDetail_Detail
    {
        public int id { get; set; }
        public int redemption_header_id { get; set; }
        public int item_id { get; set; }
        public DateTime date_from { get; set; }
        public DateTime date_to { get; set; }
        public int reward_type_id { get; set; }
        public string comment { get; set; }
        public bool is_active { get; set; }
        public int reward_value_required { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public string itemname { get; set; }
        public string titlename { get; set; }
        public string title { get; set; }
        public RedemptionDetail_Detail()
        { 
        
        }
        /// <summary>
        /// Reverse of the RedemptionDetail(RedemptionDetail_Detail) constructor: it copies the same
        /// eighteen values and drops State, because this class has none. A field added to one class
        /// must be added to both constructors, or it is lost when copying in one direction.
        /// </summary>
        public RedemptionDetail_Detail(RedemptionDetail data)
        {
            this.id = data.id;
            this.redemption_header_id = data.redemption_header_id;
            this.item_id = data.item_id;
            this.date_from = data.date_from;
            this.date_to = data.date_to;
            this.reward_type_id = data.reward_type_id;
            this.comment = data.comment;
            this.is_active = data.is_active;
            this.reward_value_required = data.reward_value_required;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.itemname = data.itemname;
            this.titlename = data.titlename;
            this.title = data.title;
        }
    
    }
}
