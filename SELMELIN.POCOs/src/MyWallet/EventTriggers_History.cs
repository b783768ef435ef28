/*
 * Holds a change record: prev_status and changed_status hold two bools, changed_at_row a string,
 * with a modification date, modifier and company. EventTriggers_History implements
 * IObjectWithState with id as Key; EventTriggers_HistoryDetail has the same seven fields without
 * State, and each type's constructor copies all seven from the other.
 */
using System;
using AutoMapper;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MyWallet
{
    public class EventTriggers_History : IObjectWithState
    {
        [Key]
        public int id { get; set;}
        public String changed_at_row { get; set;}
        public bool prev_status { get; set;}
        public bool changed_status { get; set;}
        public DateTime modification_date { get; set;}
        public int modify_by { get; set;}
        public int company_id { get; set;}

        [IgnoreMap]
        public State State { get; set; }


        /// <summary>
        /// Leaves both status flags false and modification_date at DateTime.MinValue until set.
        /// </summary>
        public EventTriggers_History()
        { }

        /// <summary>
        /// Assigns the seven fields in a different order than they are declared; each assignment is
        /// independent, so the order has no effect.
        /// </summary>
        public EventTriggers_History(EventTriggers_HistoryDetail data)
        {
            this.id = data.id;
            this.changed_at_row = data.changed_at_row;
            this.prev_status = data.prev_status;
            this.changed_status = data.changed_status;
            this.modify_by = data.modify_by;
            this.modification_date = data.modification_date;
            this.company_id = data.company_id;
        }
    }



    public class EventTriggers_HistoryDetail  
    {
        public int id { get; set; }
        public String changed_at_row { get; set; }
        public bool prev_status { get; set; }
        public bool changed_status { get; set; }
        public DateTime modification_date { get; set; }
        public int modify_by { get; set; }
        public int company_id { get; set; }

        public EventTriggers_HistoryDetail()
        { }

        /// <summary>
        /// A null data argument throws NullReferenceException on the first property read.
        /// </summary>
        public EventTriggers_HistoryDetail(EventTriggers_History data)
        {
            this.id = data.id;
            this.changed_at_row = data.changed_at_row;
            this.prev_status = data.prev_status;
            this.changed_status = data.changed_status;
            this.modify_by = data.modify_by;
            this.modification_date = data.modification_date;
            this.company_id = data.company_id;
        }
    }
}
