/*
 * Per-ticket parameter record with ten slots each for text, decimal, integer, master-list and
 * nullable date values, plus audit fields and company_id. It implements IObjectWithState so its
 * tracking State can travel with it. The second constructor builds it from a TicketParamsDetail by
 * copying every field except State. Adding or renaming a slot therefore means changing both types
 * and that constructor together.
 */
using AutoMapper;
using System;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Tickets
{
    public class TicketParams : IObjectWithState
    {
        /// <summary>
        /// ticket_id has no [Key] attribute here, unlike category_id in TicketCategory.
        /// </summary>
        public Int32 ticket_id { get; set; }

        /// <summary>
        /// Text slots are reference types, so an unset slot stays null.
        /// </summary>
        public String text_parametre_1 { get; set; }
        public String text_parametre_2 { get; set; }
        public String text_parametre_3 { get; set; }
        public String text_parametre_4 { get; set; }
        public String text_parametre_5 { get; set; }
        public String text_parametre_6 { get; set; }
        public String text_parametre_7 { get; set; }
        public String text_parametre_8 { get; set; }
        public String text_parametre_9 { get; set; }
        public String text_parametre_10 { get; set; }

        /// <summary>
        /// Decimal slots are non-nullable, so an unset slot reads as 0 and cannot be told apart
        /// from a stored zero.
        /// </summary>
        public Decimal decimal_parametre_1 { get; set; }
        public Decimal decimal_parametre_2 { get; set; }
        public Decimal decimal_parametre_3 { get; set; }
        public Decimal decimal_parametre_4 { get; set; }
        public Decimal decimal_parametre_5 { get; set; }
        public Decimal decimal_parametre_6 { get; set; }
        public Decimal decimal_parametre_7 { get; set; }
        public Decimal decimal_parametre_8 { get; set; }
        public Decimal decimal_parametre_9 { get; set; }
        public Decimal decimal_parametre_10 { get; set; }

        /// <summary>
        /// Integer slots default to 0 when unset, with the same ambiguity as the decimal slots.
        /// </summary>
        public Int32 int_parametre_1 { get; set; }
        public Int32 int_parametre_2 { get; set; }
        public Int32 int_parametre_3 { get; set; }
        public Int32 int_parametre_4 { get; set; }
        public Int32 int_parametre_5 { get; set; }
        public Int32 int_parametre_6 { get; set; }
        public Int32 int_parametre_7 { get; set; }
        public Int32 int_parametre_8 { get; set; }
        public Int32 int_parametre_9 { get; set; }
        public Int32 int_parametre_10 { get; set; }

        /// <summary>
        /// Master-list slots are plain Int32 values and also default to 0 when unset.
        /// </summary>
        public Int32 master_list_parametre_1 { get; set; }
        public Int32 master_list_parametre_2 { get; set; }
        public Int32 master_list_parametre_3 { get; set; }
        public Int32 master_list_parametre_4 { get; set; }
        public Int32 master_list_parametre_5 { get; set; }
        public Int32 master_list_parametre_6 { get; set; }
        public Int32 master_list_parametre_7 { get; set; }
        public Int32 master_list_parametre_8 { get; set; }
        public Int32 master_list_parametre_9 { get; set; }
        public Int32 master_list_parametre_10 { get; set; }

        /// <summary>
        /// Date slots are nullable, so null marks an unset date rather than DateTime.MinValue.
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
        /// Audit fields are copied as-is by the detail constructor; nothing in this class stamps
        /// them.
        /// </summary>
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public Int32 create_user { get; set; }
        public Int32 last_user { get; set; }
        public Int32 company_id { set; get; }
        /// <summary>
        /// Excluded from AutoMapper mapping, so mapped copies do not carry over the tracking state.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        /// <summary>
        /// An empty instance in which every slot holds its type's default.
        /// </summary>
        public TicketParams()
        {
        }

        /// <summary>
        /// Copies field by field from the detail object, and a null data argument throws on the
        /// first access. State is not copied, so it keeps its default value.
        /// </summary>
        public TicketParams(TicketParamsDetail data)
        {
            // The ticket link is copied first, then each group of ten slots in the same order as
            // the declarations.
            this.ticket_id = data.ticket_id;

            this.text_parametre_1 = data.text_parametre_1;
            this.text_parametre_2 = data.text_parametre_2;
            this.text_parametre_3 = data.text_parametre_3;
            this.text_parametre_4 = data.text_parametre_4;
            this.text_parametre_5 = data.text_parametre_5;
            this.text_parametre_6 = data.text_parametre_6;
            this.text_parametre_7 = data.text_parametre_7;
            this.text_parametre_8 = data.text_parametre_8;
            this.text_parametre_9 = data.text_parametre_9;
            this.text_parametre_10 = data.text_parametre_10;

            // Decimal slots are copied unchanged, including zeros that may mean "unset".
            this.decimal_parametre_1 = data.decimal_parametre_1;
            this.decimal_parametre_2 = data.decimal_parametre_2;
            this.decimal_parametre_3 = data.decimal_parametre_3;
            this.decimal_parametre_4 = data.decimal_parametre_4;
            this.decimal_parametre_5 = data.decimal_parametre_5;
            this.decimal_parametre_6 = data.decimal_parametre_6;
            this.decimal_parametre_7 = data.decimal_parametre_7;
            this.decimal_parametre_8 = data.decimal_parametre_8;
            this.decimal_parametre_9 = data.decimal_parametre_9;
            this.decimal_parametre_10 = data.decimal_parametre_10;

            this.int_parametre_1 = data.int_parametre_1;
            this.int_parametre_2 = data.int_parametre_2;
            this.int_parametre_3 = data.int_parametre_3;
            this.int_parametre_4 = data.int_parametre_4;
            this.int_parametre_5 = data.int_parametre_5;
            this.int_parametre_6 = data.int_parametre_6;
            this.int_parametre_7 = data.int_parametre_7;
            this.int_parametre_8 = data.int_parametre_8;
            this.int_parametre_9 = data.int_parametre_9;
            this.int_parametre_10 = data.int_parametre_10;

            // Master-list values are copied as plain ints with no lookup.
            this.master_list_parametre_1 = data.master_list_parametre_1;
            this.master_list_parametre_2 = data.master_list_parametre_2;
            this.master_list_parametre_3 = data.master_list_parametre_3;
            this.master_list_parametre_4 = data.master_list_parametre_4;
            this.master_list_parametre_5 = data.master_list_parametre_5;
            this.master_list_parametre_6 = data.master_list_parametre_6;
            this.master_list_parametre_7 = data.master_list_parametre_7;
            this.master_list_parametre_8 = data.master_list_parametre_8;
            this.master_list_parametre_9 = data.master_list_parametre_9;
            this.master_list_parametre_10 = data.master_list_parametre_10;

            // Nullable dates keep null when the source slot is null.
            this.datetime_parametre_1 = data.datetime_parametre_1;
            this.datetime_parametre_2 = data.datetime_parametre_2;
            this.datetime_parametre_3 = data.datetime_parametre_3;
            this.datetime_parametre_4 = data.datetime_parametre_4;
            this.datetime_parametre_5 = data.datetime_parametre_5;
            this.datetime_parametre_6 = data.datetime_parametre_6;
            this.datetime_parametre_7 = data.datetime_parametre_7;
            this.datetime_parametre_8 = data.datetime_parametre_8;
            this.datetime_parametre_9 = data.datetime_parametre_9;
            this.datetime_parametre_10 = data.datetime_parametre_10;

            // Audit fields and company_id are copied last, so the copy keeps the source's creation
            // and update stamps.
            this.create_date = data.create_date;
            this.last_update = data.last_update;
            this.create_user = data.create_user;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
        }
	}
}
