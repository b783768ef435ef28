/*
 * Stored link between a ticket and an assigned person, with audit columns and a State. It is built
 * either empty or from a TicketAssigneeDTO.
 */
using System;
using System.ComponentModel.DataAnnotations;
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.Tickets
{
    public class TicketAssignee : IObjectWithState
    {
        #region DataBinding        
        [Key]
        public int record_id { get; set; }

        public int ticket_id { get; set; }

        public int person_id { get; set; }

        public DateTime create_date { get; set; }

        public DateTime last_update { get; set; }

        public int create_user { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }        
        #endregion
        #region Context
        [IgnoreMap]
        public State State { get; set; }
        #endregion

        public TicketAssignee() { }

        /// <summary>
        /// Copies the stored columns and State from the DTO. The DTO's thumbnail, employee code,
        /// full name and picture path are dropped, and a null DTO throws NullReferenceException.
        /// </summary>
        public TicketAssignee(TicketAssigneeDTO ticketAssigneeDTO)
        {
            this.record_id = ticketAssigneeDTO.record_id;
            this.ticket_id = ticketAssigneeDTO.ticket_id;
            this.person_id = ticketAssigneeDTO.person_id;
            this.create_date = ticketAssigneeDTO.create_date;            
            this.create_user = ticketAssigneeDTO.create_user;
            this.last_update = ticketAssigneeDTO.last_update;
            this.last_user = ticketAssigneeDTO.last_user;
            this.company_id = ticketAssigneeDTO.company_id;
            this.State = ticketAssigneeDTO.State;
        }
    }
}
