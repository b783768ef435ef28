/*
 * Flat expense row whose member names match SearchExpense but hold typed values: dates as DateTime
 * and the times of day as separate TimeSpan members.
 */
using System;

namespace SELMELIN.Data.objects
{
    public class ExpensesDbProcMapClass
    {
        public int company_id { get; set; }

        public int status { get; set; }

        public int folder { get; set; }

        public int expense_id { get; set; }

        public DateTime enddate { get; set; }

        /// <summary>
        /// Each moment is held as a date plus a separate TimeSpan; nothing here joins them into one
        /// DateTime.
        /// </summary>
        public TimeSpan endtime { get; set; }
        
        public DateTime startdate { get; set; }

        public TimeSpan starttime { get; set; }

        public DateTime create_date { get; set; }

        public TimeSpan create_time { get; set; }

        public string title { get; set; }

        public string description { get; set; }

        public string comments { get; set; }

        public int person_id { get; set; }

        public decimal expense_amount { get; set; }

        public decimal approved_amount { get; set; }

        public string status_descr { get; set; }

        /// <summary>
        /// view_status and create_user are ints, while create_user_description and
        /// person_description carry the matching display text.
        /// </summary>
        public int view_status { get; set; }

        public int create_user { get; set; }

        public string create_user_description { get; set; }

        public string person_description { get; set; }
    }
}
