/*
 * Ticket category record keyed by category_id, with code, text, audit fields and the owning
 * company_id. State exposes its tracking state through IObjectWithState.
 */
using AutoMapper;
using System;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Tickets
{
    public class TicketCategory:IObjectWithState
    {
        [Key]
        public Int32 category_id { get; set; }
        public String code { get; set; }
        public String description { get; set; }
        public String comment { get; set; }
        public DateTime create_date { get; set; }
        public Int32 create_user { get; set; }
        public DateTime last_update { get; set; }
        public Int32 last_user { get; set; }
        public Boolean is_deleted { set; get; }
        public Int32 company_id { set; get; }
        /// <summary>
        /// IgnoreMap keeps AutoMapper from copying the tracking state between objects.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }
    }
}
