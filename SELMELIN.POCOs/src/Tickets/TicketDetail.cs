/*
 * Read model that gathers what is shown for one ticket. It holds the ticket's columns with names
 * and descriptions, creator and assignee details, conversations, parameters with their settings,
 * attachments and timeline. It does not implement IObjectWithState and has no key attribute.
 * Ticket(TicketDetail) turns it back into an editable Ticket.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.Tickets
{
    public class TicketDetail
    {
        #region DataBinding        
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

        public string cancelled_by_full_name { get; set; }

        public string custom_status_code { get; set; }

        public string custom_status_description { get; set; }

        public int sys_ticket_status_id { get; set; }

        public int store_id { get; set; }

        public DateTime? start_date { get; set; }

        public DateTime? due_date { get; set; }

        public int estimated_time { get; set; }        

        public string store_description { get; set; }

        public string category_description { get; set; }

        public string create_user_full_name { get; set; }

        public string create_user_code { get; set; }
        /// <summary>
        /// Only this picture path is excluded from AutoMapper; the thumbnail bytes beside it are
        /// mapped.
        /// </summary>
        [IgnoreMap]
        public string create_user_profile_picture_path { get; set; }
        public byte[] create_user_image_thumbnail { get; set; }

        public int assignee_person_id { get; set; }
        public string assignee_full_name { get; set; }
        public string assignee_employee_code { get; set; }

        /// <summary>
        /// These three are auto-properties without initializers, so they stay null until filled,
        /// unlike the collections below.
        /// </summary>
        public List<TicketConversationDTO> PublicConversation { get; set; }
        public List<TicketConversationDTO> PrivateConversation { get; set; }
        public TicketAssigneeDTO Assignee { get; set; }

        /// <summary>
        /// These public fields start as empty instances, so a new detail has no null parameters,
        /// settings, attachments or timeline unless a caller assigns null. Ticket(TicketDetail)
        /// reads TicketParametres directly.
        /// </summary>
        public TicketParamsDetail TicketParametres = new TicketParamsDetail();

        public List<TicketParamSettings> TicketParameterSettings = new List<TicketParamSettings>();

        public List<TicketAttachment> PublicAttachments = new List<TicketAttachment>();
        public List<TicketAttachment> PrivateAttachments = new List<TicketAttachment>();
        public List<TicketHistoryDTO> Timeline = new List<TicketHistoryDTO>();
        #endregion

        public TicketDetail() { }
    }
}
