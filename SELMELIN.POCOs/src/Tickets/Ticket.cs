/*
 * Editable ticket entity. It holds the database-bound columns and, outside mapping, the ticket's
 * parameter set, public and private attachments and a State. It can be built from a TicketDetail
 * view: the columns are filled, the detail's parameters are wrapped in a TicketParams, and the
 * detail's attachment lists are reused.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.Tickets
{
    public class Ticket : IObjectWithState
    {
        #region DataBinding        
        [Key]
        public int ticket_id { get; set; }

        public string subject { get; set; }

        public string description { get; set; }

        public int category { get; set; }

        public int status { get; set; }

        public int priority { get; set; }

        public DateTime create_date { get; set; }

        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        public int cancelled_by { get; set; }

        public int store_id { get; set; }

        public DateTime? start_date { get; set; }

        public DateTime? due_date { get; set; }

        public int estimated_time { get; set; }

        public DateTime? response_date { get; set; }

        public DateTime? completion_date { get; set; }
        public bool is_deleted { get; set; }
        #endregion
        #region Context
        [IgnoreMap]
        public TicketParams TicketParametres { get; set; }            
        [IgnoreMap]
        public List<TicketAttachment> PublicAttachments { get; set; }
        [IgnoreMap]
        public List<TicketAttachment> PrivateAttachments { get; set; }
        [IgnoreMap]
        public State State { get; set; }

        /// <summary>
        /// Returns a shallow copy of data, not of this instance. The copy shares TicketParametres
        /// and both attachment lists with data.
        /// </summary>
        public Ticket Clone(Ticket data)
        {
            return (Ticket)data.MemberwiseClone();
        }
        #endregion
        public Ticket() { }

        /// <summary>
        /// response_date, completion_date and is_deleted are not read from the detail, so they stay
        /// null, null and false, and State keeps its default. A null detail throws
        /// NullReferenceException.
        /// </summary>
        public Ticket(TicketDetail data)
        {
            this.ticket_id = data.ticket_id;
            this.subject = data.subject;
            this.description = data.description;
            this.category = data.category;
            this.status = data.status;
            this.priority = data.priority;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.cancelled_by = data.cancelled_by;
            this.store_id = data.store_id;
            this.start_date = data.start_date;
            this.due_date = data.due_date;
            this.estimated_time = data.estimated_time;
            this.TicketParametres = new TicketParams(data.TicketParametres);
            // The attachment lists are shared, not copied, so a change made through either object
            // shows in both.
            this.PublicAttachments = data.PublicAttachments;
            this.PrivateAttachments = data.PrivateAttachments;
        }
    }
}
