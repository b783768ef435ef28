/*
 * Stored ticket conversation message, marked public or private and carrying an is_deleted flag. It
 * is built either empty or from a TicketConversationDTO.
 */
using System;
using BTInfra.Data;
using AutoMapper;
namespace SELMELIN.POCOs.Tickets
{
    public class TicketConversation : IObjectWithState
    {
        #region DataBinding
        public int record_id { get; set; }

        public int ticket_id { get; set; }

        public int person_id { get; set; }

        public string message { get; set; }

        public DateTime create_date { get; set; }

        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        public bool is_private { get; set; }

        public bool is_deleted { get; set; }
        #endregion
        #region Context
        [IgnoreMap]
        public State State { get; set; }
        #endregion
        public TicketConversation() { }

        /// <summary>
        /// Copies the stored columns and State from the DTO. is_deleted has no counterpart in the
        /// DTO and stays false, and the DTO's thumbnail, employee code, full name and picture path
        /// are dropped.
        /// </summary>
        public TicketConversation(TicketConversationDTO ticketConversationDTO)
        {
            record_id = ticketConversationDTO.record_id;
            ticket_id = ticketConversationDTO.ticket_id;
            person_id = ticketConversationDTO.person_id;
            message = ticketConversationDTO.message;
            create_date = ticketConversationDTO.create_date;
            create_user = ticketConversationDTO.create_user;
            last_update = ticketConversationDTO.last_update;
            last_user = ticketConversationDTO.last_user;
            company_id = ticketConversationDTO.company_id;
            is_private = ticketConversationDTO.is_private;
            State = ticketConversationDTO.State;
        }
    }
}
