/*
 * Full record of one expense report: ids, requestor, category, status, folder, title and text, the
 * period, sync and delete flags, totals and a mileage value. Category, status and folder each
 * appear twice, as an int and as display text in a Str member.
 */
using System;

namespace SELMELIN.Data.Mobile.Objects
{
    public class ExpenseDetails
    {
        public ExpenseDetails()
        {
            ID = 0;
            expense_id = 0;
            company_id = 0;
            person_id = 0;
            requestor = string.Empty;
            category_id = 0;
            categoryStr = string.Empty;
            status = 0;
            statusStr = string.Empty;
            folder = 0;
            folderStr = string.Empty;
            title = string.Empty;
            description = string.Empty;
            comments = string.Empty;
            // Both dates start at DateTime.MinValue, and their order is not checked.
            startdate = new DateTime();
            enddate = new DateTime();
            is_away = false;
            synced = false;
            total_expense_value = decimal.Zero;
            total_approved_value = decimal.Zero;
            deleted = false;
            // mileage_finalized is an int starting at 0; this type sets no range for it.
            mileage_finalized = 0;
        }

        public int ID { get; set; }
        public int expense_id { get; set; }
        public int company_id { get; set; }
        public int person_id { get; set; }
        public string requestor { get; set; }
        public int category_id { get; set; }
        public string categoryStr { get; set; }
        public int status { get; set; }
        public string statusStr { get; set; }
        public int folder { get; set; }
        public string folderStr { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public DateTime startdate { get; set; }
        public DateTime enddate { get; set; }
        public bool is_away { get; set; }
        public bool synced { get; set; }
        /// <summary>
        /// approval_date and approval_comments are the only strings the constructor skips, so they
        /// start null while the rest start empty.
        /// </summary>
        public string approval_date { get; set; }
        public string approval_comments { get; set; }

        public decimal total_expense_value { get; set; }
        public decimal total_approved_value { get; set; }

        public bool deleted { get; set; }
        public int mileage_finalized { get; set; }
    }
}
