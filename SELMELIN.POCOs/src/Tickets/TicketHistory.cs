/*
 * One timeline event for a ticket: who acted and when, the numeric action type, a target id, a
 * privacy flag and free-form extras.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using BTInfra.Data;
using AutoMapper;
namespace SELMELIN.POCOs.Tickets
{
    public class TicketHistory
    {
        #region DataBinding        
        [Key]
        public int record_id { get; set; }

        public int ticket_id { get; set; }

        public int person_id { get; set; }
                
        public DateTime action_date { get; set; }

        public int action_type { get; set; }
        public bool is_private { get; set; }

        public DateTime last_update { get; set; }

        public string extras { get; set; }

        public int company_id { get; set; }

        public int target_id { get; set; }
        #endregion
        #region Context

        #endregion

        public TicketHistory() { }

        /// <summary>
        /// Copy constructor. Every column except last_update is copied, so the copy's last_update
        /// is DateTime.MinValue, and a null source throws NullReferenceException.
        /// </summary>
        public TicketHistory(TicketHistory ticketHistory)
        {
            this.record_id = ticketHistory.record_id;
            this.person_id = ticketHistory.person_id;
            this.ticket_id = ticketHistory.ticket_id;
            this.action_date = ticketHistory.action_date;
            this.action_type = ticketHistory.action_type;
            this.is_private = ticketHistory.is_private;
            this.extras = ticketHistory.extras;
            this.company_id = ticketHistory.company_id;
            this.target_id = ticketHistory.target_id;
        }
    }
}
