/*
 * Defines the stored EventTriggers record and a plain EventTriggersDetail with the same nine data
 * fields, each with a constructor that copies all nine from the other type. Only the stored type
 * implements IObjectWithState; AutoMapper skips its State through IgnoreMap, and neither
 * constructor copies it.
 */
using System;
using AutoMapper;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MyWallet
{
    public class EventTriggers : IObjectWithState
    {
        [Key]
        public int id { get; set;}
        public String event_title { get; set;}
        public bool status { get; set;}
        public DateTime create_date { get; set;}
        public int create_user { get; set;}
        public DateTime last_update { get; set;}
        public int last_user { get; set;}
        public int company_id { get; set;}
        public bool is_deleted { get; set;}

        [IgnoreMap]
        public State State { get; set; }


        public EventTriggers()
        { }

        /// <summary>
        /// Field-by-field copy; a null data throws NullReferenceException, and State stays unset on
        /// the new object.
        /// </summary>
        public EventTriggers(EventTriggersDetail data)
        {
            this.id = data.id;
            this.event_title = data.event_title;
            this.status = data.status;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }



    /// <summary>
    /// Has no Key attribute and no State; its nine properties mirror EventTriggers one for one.
    /// </summary>
    public class EventTriggersDetail  
    {
        public int id { get; set; }
        public String event_title { get; set; }
        public bool status { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        public EventTriggersDetail()
        { }

        /// <summary>
        /// Copies all nine values, so converting to Detail and back reproduces them except State.
        /// </summary>
        public EventTriggersDetail(EventTriggers data)
        {
            this.id = data.id;
            this.event_title = data.event_title;
            this.status = data.status;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }
}
