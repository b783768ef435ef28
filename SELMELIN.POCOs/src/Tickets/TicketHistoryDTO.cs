/*
 * Timeline entry for display. It holds the history event with the actor's code and name, a type
 * description, optional rows for each changed column, and message and file fields.
 * TicketHistoryRecordDTO describes one changed column.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.Tickets
{
    public class TicketHistoryDTO
    {
        #region DataBinding
        public int record_id { get; set; }

        public int ticket_id { get; set; }

        public string code { get; set; }

        public int person_id { get; set; }

        public string employee_code { get; set; } 

        public string person_full_name { get; set; }

        public DateTime action_date { get; set; }

        public int action_type { get; set; }

        public bool is_private { get; set; }

        public string type_description { get; set; }

        public string extras { get; set; }

        public int company_id { get; set; }

        public int target_id { get; set; }

        /// <summary>
        /// Excluded from AutoMapper and without an initializer, so ListDetail is null until
        /// assigned.
        /// </summary>
        [IgnoreMap]
        public List<TicketHistoryRecordDTO> ListDetail { get; set; }
        
        #endregion
        #region Context
        public string message { get; set; }        
        public string file_extension { get; set; }
        public string file_name { get; set; }        
        #endregion
    }

    /// <summary>
    /// One column change: both the old and new values are held as text, and column_type carries the
    /// column's type separately.
    /// </summary>
    public class TicketHistoryRecordDTO
    {
        public int ticket_id { get; set; }

        public int change_id { get; set; }

        public string column_name { get; set; }
        public int action_type { get; set; }
        public string column_type { get; set; }
        public string previus_value { get; set; }
        public string current_value { get; set; }
    }
}
