/*
 * A ticket's generic parameters: ten numbered slots each for text, decimal, int, master list
 * values, master list titles and dates, plus audit columns. TicketDetail holds one as
 * TicketParametres. Ticket(TicketDetail) passes it to the TicketParams constructor, and
 * TicketParamsResult pairs one with a timeline entry.
 */
using System;

namespace SELMELIN.POCOs.Tickets
{
    public class TicketParamsDetail
    {
        #region Model
        /// <summary>
        /// ticket_id ties the parameters to a ticket. There is no [Key] attribute here, unlike
        /// TicketHistoryParamsRecord.
        /// </summary>
        public int ticket_id { get; set; }

        /// <summary>
        /// Text slots start null. The same names appear in SearchTicket and
        /// TicketHistoryParamsRecord, so name-based mapping moves each slot to its namesake.
        /// </summary>
        public string text_parametre_1 { get; set; }

        public string text_parametre_2 { get; set; }

        public string text_parametre_3 { get; set; }

        public string text_parametre_4 { get; set; }

        public string text_parametre_5 { get; set; }

        public string text_parametre_6 { get; set; }

        public string text_parametre_7 { get; set; }

        public string text_parametre_8 { get; set; }

        public string text_parametre_9 { get; set; }

        public string text_parametre_10 { get; set; }

        /// <summary>
        /// Decimal slots are non-nullable, so an empty slot reads 0m, the same as a stored zero.
        /// </summary>
        public decimal decimal_parametre_1 { get; set; }

        public decimal decimal_parametre_2 { get; set; }

        public decimal decimal_parametre_3 { get; set; }

        public decimal decimal_parametre_4 { get; set; }

        public decimal decimal_parametre_5 { get; set; }

        public decimal decimal_parametre_6 { get; set; }

        public decimal decimal_parametre_7 { get; set; }

        public decimal decimal_parametre_8 { get; set; }

        public decimal decimal_parametre_9 { get; set; }

        public decimal decimal_parametre_10 { get; set; }

        /// <summary>
        /// Int slots behave alike and default to 0.
        /// </summary>
        public int int_parametre_1 { get; set; }

        public int int_parametre_2 { get; set; }

        public int int_parametre_3 { get; set; }

        public int int_parametre_4 { get; set; }

        public int int_parametre_5 { get; set; }

        public int int_parametre_6 { get; set; }

        public int int_parametre_7 { get; set; }

        public int int_parametre_8 { get; set; }

        public int int_parametre_9 { get; set; }

        public int int_parametre_10 { get; set; }

        /// <summary>
        /// Master list values are plain ints and read 0 when unset.
        /// </summary>
        public int master_list_parametre_1 { get; set; }

        public int master_list_parametre_2 { get; set; }

        public int master_list_parametre_3 { get; set; }

        public int master_list_parametre_4 { get; set; }

        public int master_list_parametre_5 { get; set; }

        public int master_list_parametre_6 { get; set; }

        public int master_list_parametre_7 { get; set; }

        public int master_list_parametre_8 { get; set; }

        public int master_list_parametre_9 { get; set; }

        public int master_list_parametre_10 { get; set; }
        
        /// <summary>
        /// Titles numbered like the master list slots above. SearchTicket has the same names, but
        /// TicketHistoryParamsRecord has none, so the titles do not carry into it.
        /// </summary>
        public string master_list_title_1 { get; set; }

        public string master_list_title_2 { get; set; }

        public string master_list_title_3 { get; set; }

        public string master_list_title_4 { get; set; }

        public string master_list_title_5 { get; set; }

        public string master_list_title_6 { get; set; }

        public string master_list_title_7 { get; set; }

        public string master_list_title_8 { get; set; }

        public string master_list_title_9 { get; set; }

        public string master_list_title_10 { get; set; }

        /// <summary>
        /// Date slots are nullable and stay null when unset.
        /// </summary>
        public DateTime? datetime_parametre_1 { get; set; }

        public DateTime? datetime_parametre_2 { get; set; }

        public DateTime? datetime_parametre_3 { get; set; }

        public DateTime? datetime_parametre_4 { get; set; }

        public DateTime? datetime_parametre_5 { get; set; }

        public DateTime? datetime_parametre_6 { get; set; }

        public DateTime? datetime_parametre_7 { get; set; }

        public DateTime? datetime_parametre_8 { get; set; }

        public DateTime? datetime_parametre_9 { get; set; }

        public DateTime? datetime_parametre_10 { get; set; }

        /// <summary>
        /// The audit dates are non-nullable and read DateTime.MinValue until set.
        /// </summary>
        public DateTime create_date { get; set; }

        public DateTime last_update { get; set; }

        public int create_user { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }
        #endregion Model
    }
}
