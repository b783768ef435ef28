/*
 * Snapshot of a ticket's own columns under a separate record_id. It mirrors Ticket's columns
 * except is_deleted, and has no State and no constructor beyond the empty one.
 */
using System;
using System.ComponentModel.DataAnnotations; 
using System.Web;
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.Tickets
{
    public class TicketHistoryRecord
    {
        #region DataBinding        
        /// <summary>
        /// record_id keys the snapshot, while ticket_id names the ticket it copies, so one ticket
        /// can appear in many rows.
        /// </summary>
        [Key]
        public int record_id { get; set; }

        public int ticket_id { get; set; }
        public string subject { get; set; }
        public string description { get; set; }
        public int category { get; set; }        
        public int status { get; set; }
        public int priority { get; set; }
        public DateTime create_date { get; set; }        
        public int cancelled_by { get; set; }
        public int store_id { get; set; }
        public DateTime? start_date { get; set; }
        public DateTime? due_date { get; set; }
        public int estimated_time { get; set; }
        public DateTime? response_date { get; set; }
        public DateTime? completion_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        #endregion
        #region Context
        #endregion

        public TicketHistoryRecord() { }
    }
}
