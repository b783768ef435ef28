/*
 * Snapshot of a ticket's generic parameters, in ten numbered slots for each value kind, stored
 * under its own record_id with the ticket_id and audit columns. The slot names match
 * TicketParamsDetail and SearchTicket, so name-based mapping carries values across. Unlike those,
 * it has no master list titles and no create_date.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Tickets
{
    public class TicketHistoryParamsRecord
    {
        #region Model
        /// <summary>
        /// record_id is the snapshot's own key, separate from ticket_id, so snapshot rows are told
        /// apart by record_id rather than by ticket.
        /// </summary>
        [Key]
        public int record_id { get; set; }

        public int ticket_id { get; set; }

        /// <summary>
        /// Text slots are reference types, so an unset slot is null.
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
        /// Decimal slots cannot be null: an unset slot and a stored zero both read 0m.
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
        /// Int slots likewise default to 0.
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
        /// Master list slots are ints here too, without the title strings that TicketParamsDetail
        /// has beside them.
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
        /// Only the date slots are nullable, so a missing date stays null instead of becoming
        /// DateTime.MinValue.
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
        /// The audit block has create_user but no create_date, so last_update is the only time held
        /// for the snapshot.
        /// </summary>
        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }
        #endregion Model
    }
}
