/*
 * Short expense-approval entry with expense, role and company ids, a title, the period and a
 * folder name; the constructor zeroes ids, empties strings and sets both dates to
 * DateTime.MinValue, so no member is null.
 */
using System;

namespace SELMELIN.Data.Mobile.Objects
{
    [Serializable()]
    public class ExpenseApprovalInfo
    {
        public ExpenseApprovalInfo()
        {
            ID = 0;
            title = string.Empty;
            startdate = new DateTime();
            enddate = new DateTime();
            folder = string.Empty;
            expense_id = 0;
            expense_role_id = 0;
            company_id = 0;
        }

        public int ID { get; set; }
        public int expense_id { get; set; }
        public int expense_role_id { get; set; }
        public int company_id { get; set; }
        public string title { get; set; }
        public DateTime startdate { get; set; }
        public DateTime enddate { get; set; }
        public string folder { get; set; }
    }
}
