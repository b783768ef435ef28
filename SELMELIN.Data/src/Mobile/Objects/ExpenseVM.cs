/*
 * Groups one expense's details with its item, mileage and attachment lists, plus a company ID and
 * a language code, as a single mobile payload.
 */
using System.Collections.Generic;

namespace SELMELIN.Data.Mobile.Objects
{
    public class ExpenseVM
    {
        /// <summary>
        /// Every collection starts empty rather than null, and language defaults to "en".
        /// </summary>
        public ExpenseVM()
        {
            expense_details = new ExpenseDetails();
            expense_items = new List<ExpenseItemVM>();
            expense_mileage = new List<ExpenseMileageVM>();
            expense_attachments = new List<ExpenseItemAttachment>();

            company_id = 0;
            language = "en";
        }

        public ExpenseDetails expense_details { get; set; }
        public List<ExpenseItemVM> expense_items { get; set; }
        public List<ExpenseMileageVM> expense_mileage { get; set; }
        public List<ExpenseItemAttachment> expense_attachments { get; set; }

        public int company_id { get; set; }
        public string language { get; set; }
    }
}
