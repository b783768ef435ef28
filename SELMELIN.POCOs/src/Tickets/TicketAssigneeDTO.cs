/*
 * Assignee record enriched for display with the person's thumbnail bytes, employee code and full
 * name. TicketAssignee(TicketAssigneeDTO) converts it back to the stored form.
 */
using System;
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.Tickets
{
    public class TicketAssigneeDTO : IObjectWithState
    {
        #region DataBinding        
        public int record_id { get; set; }

        public int ticket_id { get; set; }

        public int person_id { get; set; }

        public DateTime create_date { get; set; }

        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }
        public byte[] image_thumbnail { get; set; }
        public string employee_code { get; set; }
        public string full_name { get; set; }
        #endregion
        #region Context
        /// <summary>
        /// Left out of AutoMapper maps, so the picture path has to be set by hand after mapping.
        /// </summary>
        [IgnoreMap]
        public string profile_picture_path { get; set; }
        [IgnoreMap]
        public State State { get; set; }
        #endregion
    }
}
