/*
 * Defines the stored SmartControlRulesTargets record and SmartControlRulesTargetsDetail, which
 * share fourteen data fields, including smart_control_rule_id, is_mandatory, and target and person
 * values. Each constructor copies all fourteen from the other type. State exists only on the
 * stored type, which implements IObjectWithState with id as Key, and IgnoreMap keeps AutoMapper
 * from mapping it.
 */
using System;
using AutoMapper;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MyWallet
{
    public class SmartControlRulesTargets : IObjectWithState
    {
        [Key]
        public int id { get; set;}
        /// <summary>
        /// A plain int; nothing here checks that a rule with this id exists.
        /// </summary>
        public int smart_control_rule_id { get; set;}
        /// <summary>
        /// Reads false when unset.
        /// </summary>
        public bool is_mandatory { get; set;}
        public int target_id { get; set;}
        public String target_name { get; set; }
        public DateTime create_date { get; set;}
        public int create_user { get; set;}
        public DateTime last_update { get; set;}
        public int last_user { get; set;}
        public int company_id { get; set;}
        public bool is_deleted { get; set;}
        /// <summary>
        /// person_id with person_name and target_id with target_name are independent pairs; each id
        /// and name is copied separately, and they are not checked against each other.
        /// </summary>
        public int person_id { get; set; }
        public String person_name { get; set; }
        public int type { get; set; }

        [IgnoreMap]
        public State State { get; set; }


        /// <summary>
        /// Leaves ints at 0, flags false, dates at DateTime.MinValue and strings null.
        /// </summary>
        public SmartControlRulesTargets()
        { }

        /// <summary>
        /// Copies the fourteen fields in declaration order; a null data throws
        /// NullReferenceException.
        /// </summary>
        public SmartControlRulesTargets(SmartControlRulesTargetsDetail data)
        {
            this.id = data.id;
            this.smart_control_rule_id = data.smart_control_rule_id;
            this.is_mandatory = data.is_mandatory;
            this.target_id = data.target_id;
            this.target_name = data.target_name;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.person_id = data.person_id;
            this.person_name = data.person_name;
            this.type = data.type;
        }
    }



    /// <summary>
    /// Has no Key and no State; otherwise a field-for-field copy of SmartControlRulesTargets.
    /// </summary>
    public class SmartControlRulesTargetsDetail  
    {
        public int id { get; set; }
        public int smart_control_rule_id { get; set; }
        public bool is_mandatory { get; set; }
        public int target_id { get; set; }
        public String target_name { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public int person_id { get; set; }
        public String person_name { get; set; }
        public int type { get; set; }

        public SmartControlRulesTargetsDetail()
        { }

        /// <summary>
        /// Reverse copy; together with the constructor above, a round trip keeps every value except
        /// State.
        /// </summary>
        public SmartControlRulesTargetsDetail(SmartControlRulesTargets data)
        {
            this.id = data.id;
            this.smart_control_rule_id = data.smart_control_rule_id;
            this.is_mandatory = data.is_mandatory;
            this.target_id = data.target_id;
            this.target_name = data.target_name;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.person_id = data.person_id;
            this.person_name = data.person_name;
            this.type = data.type;
        }
    }
}
