/*
 * Defines the stored rule record SmartControlerule and its Detail form, both carrying 24 data
 * fields: title and description, activity flag and order, an event trigger id with event_title,
 * two validity windows, reward type ids and amount, action codes, target, module, and create and
 * update stamps. Each type's constructor copies all 24 from the other. State exists only on the
 * stored type, which has id as Key and marks State with IgnoreMap so AutoMapper skips it.
 */
using System;
using AutoMapper;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MyWallet
{
    public class SmartControlerule : IObjectWithState
    {
        [Key]
        public int id { get; set;}
        public String title { get; set;}
        public String description { get; set;}
        public bool is_active { get; set;}
        public int order_no { get; set;}
        /// <summary>
        /// event_trigger_id and event_title are held separately; the title is copied as given and
        /// is not looked up from EventTriggers here.
        /// </summary>
        public int event_trigger_id { get; set;}
        /// <summary>
        /// Two independent windows, rule_valid_from and rule_valid_to, and reward_valid_from and
        /// reward_valid_to; none of the four dates is compared here, and unset ones read as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime rule_valid_from { get; set;}
        public DateTime rule_valid_to { get; set;}
        /// <summary>
        /// action and starting_action are plain ints with no enum or range check here, so any int
        /// value is accepted.
        /// </summary>
        public int action { get; set;}
        public int rewardtype_group_id { get; set;}
        public int rewardtype_id { get; set;}
        /// <summary>
        /// amount is an int, as on MyWalletEntries, so fractional amounts cannot be held.
        /// </summary>
        public int amount { get; set;}
        public DateTime reward_valid_from { get; set;}
        public DateTime reward_valid_to { get; set;}
        /// <summary>
        /// Here target is an int, unlike the string target on EnteriesTarget_Detail.
        /// </summary>
        public int target { get; set;}
        public DateTime create_date { get; set;}
        public int create_user { get; set;}
        public DateTime last_update { get; set;}
        public int last_user { get; set;}
        public int company_id { get; set;}
        public int starting_action { get; set; }
        public bool is_deleted { get; set;}
        public String event_title { get; set; }
        public int module { get; set; }

        [IgnoreMap]
        public State State { get; set; }


        /// <summary>
        /// Leaves ints at 0, bools false, dates at DateTime.MinValue and strings null.
        /// </summary>
        public SmartControlerule()
        { }

        /// <summary>
        /// Copies all 24 fields; State stays unset and a null data throws NullReferenceException.
        /// </summary>
        public SmartControlerule(SmartControleruleDetail data)
        {
            this.id = data.id;
            this.title = data.title;
            this.description = data.description;
            this.is_active = data.is_active;
            this.order_no = data.order_no;
            this.event_trigger_id = data.event_trigger_id;
            this.rule_valid_from = data.rule_valid_from;
            this.rule_valid_to = data.rule_valid_to;
            this.action = data.action;
            this.rewardtype_group_id = data.rewardtype_group_id;
            this.rewardtype_id = data.rewardtype_id;
            this.amount = data.amount;
            this.reward_valid_from = data.reward_valid_from;
            this.reward_valid_to = data.reward_valid_to;
            this.target = data.target;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.starting_action = data.starting_action;
            this.event_title = data.event_title;
            this.module = data.module;
        }
    }



    /// <summary>
    /// Has no Key and no State; its property names and types match SmartControlerule one for one.
    /// </summary>
    public class SmartControleruleDetail  
    {
        public int id { get; set; }
        public String title { get; set; }
        public String description { get; set; }
        public bool is_active { get; set; }
        public int order_no { get; set; }
        public int event_trigger_id { get; set; }
        public DateTime rule_valid_from { get; set; }
        public DateTime rule_valid_to { get; set; }
        public int action { get; set; }
        public int rewardtype_group_id { get; set; }
        public int rewardtype_id { get; set; }
        public int amount { get; set; }
        public DateTime reward_valid_from { get; set; }
        public DateTime reward_valid_to { get; set; }
        public int target { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public int starting_action { get; set; }
        public String event_title { get; set; }
        public int module { get; set; }
        public SmartControleruleDetail()
        { }

        /// <summary>
        /// Reverse copy; the assignments pair up with the constructor above, so converting both
        /// ways keeps every value except State.
        /// </summary>
        public SmartControleruleDetail(SmartControlerule data)
        {
            this.id = data.id;
            this.title = data.title;
            this.description = data.description;
            this.is_active = data.is_active;
            this.order_no = data.order_no;
            this.event_trigger_id = data.event_trigger_id;
            this.rule_valid_from = data.rule_valid_from;
            this.rule_valid_to = data.rule_valid_to;
            this.action = data.action;
            this.rewardtype_group_id = data.rewardtype_group_id;
            this.rewardtype_id = data.rewardtype_id;
            this.amount = data.amount;
            this.reward_valid_from = data.reward_valid_from;
            this.reward_valid_to = data.reward_valid_to;
            this.target = data.target;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.starting_action = data.starting_action;
            this.event_title = data.event_title;
            this.module = data.module;
        }
    }
}
