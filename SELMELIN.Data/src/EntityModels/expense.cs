/*
 * Holds the header of one expense report for a person in a company: category, status, title,
 * description, the period from startdate to enddate, away flag, folder and the claimed and
 * approved totals. Line items in expense_item point back to it through expense_id.
 */
using System;

namespace SELMELIN.Data.EntityModels
{
    public class expense
    {
        public int expense_id { get; set; }
        public int company_id { get; set; }
        public int person_id { get; set; }
        public int category_id { get; set; }
        public int status { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public DateTime startdate { get; set; }
        public DateTime enddate { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public TimeSpan last_time { get; set; }
        public bool is_away { get; set; }
        public int folder { get; set; }
        /// <summary>
        /// Both totals are plain stored decimals; nothing in this class sums them from the items,
        /// so they keep whatever value was last written.
        /// </summary>
        public decimal total_expense_value { get; set; }
        public decimal total_approved_value { get; set; }
        public int mileage_finalized { get; set; }

    }
}
