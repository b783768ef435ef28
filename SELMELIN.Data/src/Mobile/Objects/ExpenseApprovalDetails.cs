/*
 * Header of an expense awaiting approval, with identifiers, requestor, category, status, period,
 * amounts and approval notes. The constructor gives every member a neutral value, so a fresh
 * instance carries no nulls. It pairs with ExpenseApprovalItem rows inside ExpenseApprovalVM.
 */
using System;

namespace SELMELIN.Data.Mobile.Objects
{
    [Serializable()]
    public class ExpenseApprovalDetails
    {
        public ExpenseApprovalDetails()
        {
            ID = 0;
            expense_id = 0;
            reponse_person_id = 0;
            company_id = 0;
            folder = string.Empty;
            // Both ends of the period start at DateTime.MinValue; nothing here checks that enddate
            // is not earlier than startdate.
            startdate = new DateTime();
            enddate = new DateTime();
            title = string.Empty;
            description = string.Empty;
            comments = string.Empty;
            expense_amount = decimal.Zero;
            requestor = string.Empty;
            category = string.Empty;
            // status_id and status are held separately, and this type does not keep them in step.
            status_id = 0;
            status = string.Empty;
            is_away = false;
            synced = false;
            approval_date = string.Empty;
            approval_comments = string.Empty;
            // The two totals start at zero and are not computed from the item rows here; whoever
            // fills this object must set them.
            total_expense_value = decimal.Zero;
            total_approved_value = decimal.Zero;
        }

        public int ID { get; set; }
        public int expense_id { get; set; }
        public int reponse_person_id { get; set; }
        public int company_id { get; set; }
        public string folder { get; set; }
        public DateTime startdate { get; set; }
        public DateTime enddate { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public decimal expense_amount { get; set; }
        public string requestor { get; set; }
        public string category { get; set; }
        public int status_id { get; set; }
        public string status { get; set; }
        public bool is_away { get; set; }
        public bool synced { get; set; }
        public string approval_date { get; set; }
        public string approval_comments { get; set; }
        public decimal total_expense_value { get; set; }
        public decimal total_approved_value { get; set; }
    }
}
