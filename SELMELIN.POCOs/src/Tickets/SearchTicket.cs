/*
 * Flat row for ticket search results. It holds a ticket's own columns, text shown beside the
 * numeric status, category and store, and the canceller's full name. It also holds the ticket's
 * generic parameters in ten numbered slots for each value kind. It carries no lists, so one object
 * stands for one result row.
 */
using System;
using System.ComponentModel.DataAnnotations;
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.Tickets
{
    public class SearchTicket : IObjectWithState
    {
        #region DataBinding       
        /// <summary>
        /// [Key] marks ticket_id as the entity key for tools that read data annotations; no other
        /// column here has a key role.
        /// </summary>
        [Key]
        public int ticket_id { get; set; }
        public string code { get; set; }
        public string subject { get; set; }
        public string description { get; set; }
        public int category { get; set; }
        public string category_description { get; set; }

        /// <summary>
        /// status is numeric, and status_code and status_description sit beside it as text; the
        /// class does nothing to keep the three consistent.
        /// </summary>
        public int status { get; set; }
        public string status_code { get; set; }
        public string status_description { get; set; }
        public int priority { get; set; }        
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        /// <summary>
        /// cancelled_by and assignee_person_id are non-nullable ints, so they cannot signal absence
        /// with null and read 0 by default.
        /// </summary>
        public int cancelled_by { get; set; }
        public int store_id { get; set; }
        public string store_description { get; set; }
        public int sys_status { get; set; }        
        public string cancelled_by_full_name { get; set; }
        public int assignee_person_id { get; set; }


        /// <summary>
        /// Ten text slots. Their names match TicketParamsDetail and TicketHistoryParamsRecord, so
        /// name-based mapping such as AutoMapper's fills each slot from its namesake.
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
        /// Decimal slots are non-nullable: an unset slot reads 0m and cannot be told apart from a
        /// stored zero.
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
        /// Int slots likewise read 0 when unset.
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
        /// The master list slots are ints, numbered like the master_list_title slots below; both
        /// sets share their names with TicketParamsDetail.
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
        /// TicketHistoryParamsRecord has no title slots matching these.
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
        /// Date slots, unlike the numeric ones, are nullable, so an unset date stays null instead
        /// of becoming DateTime.MinValue.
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

        #endregion
        #region Context
        /// <summary>
        /// [IgnoreMap] keeps AutoMapper from mapping State, so the maps it builds for this type
        /// neither read nor write it.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }
        #endregion
    }
}
