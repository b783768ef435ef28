/*
 * Holds an expense header: owner, category, status with its description, folder, text fields, a
 * string date range, an away flag, total claimed and approved values, and an integer
 * mileage_finalized marker. The totals are stored values and are not computed from items here.
 */
using System;

namespace SELMELIN.Data
{
    public class ExpenseMain
    {
        public int expense_id { get; set; }
        public int company_id { get; set; }
        public int person_id { get; set; }
        public int category_id { get; set; }
        public int status { get; set; }
        public string status_descr { get; set; }
        public int folder { get; set; }
        public String title { get; set; }
        public String description { get; set; }
        public String comments { get; set; }
        public String startdate { get; set; }
        public String enddate { get; set; }
        public Boolean is_away { get; set; }
        public decimal total_expense_value { get; set; }
        public decimal total_approved_value { get; set; }
        public int mileage_finalized { get; set; }

    }
}
