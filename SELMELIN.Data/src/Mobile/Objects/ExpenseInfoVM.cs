/*
 * Summary row of an expense with ids, a title, the period, status and folder each as an id plus
 * text, and sync and delete flags; with no constructor, strings start null, numbers 0 and dates
 * DateTime.MinValue.
 */
using System;

namespace SELMELIN.Data.Mobile.Objects
{
    public class ExpenseInfoVM
    {

        public int ID { get; set; }
        public int expense_id { get; set; }

        public int expense_mobile_id { get; set; }

        public int person_id { get; set; }
        public int company_id { get; set; }
        public string title { get; set; }
        public DateTime startdate { get; set; }
        public DateTime enddate { get; set; }

        public int status { get; set; }
        public string statusStr { get; set; }

        public int folder { get; set; }
        public string folderStr { get; set; }

        public bool synced { get; set; }
        public bool deleted { get; set; }
    }
}
