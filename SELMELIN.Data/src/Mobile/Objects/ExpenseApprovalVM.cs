/*
 * Pairs one ExpenseApprovalDetails header with its ExpenseApprovalItem rows; the constructor
 * creates both, so neither is null on a new instance.
 */
using System.Collections.Generic;

namespace SELMELIN.Data.Mobile.Objects
{
    public class ExpenseApprovalVM
    {
        public ExpenseApprovalVM()
        {
            ID = 0;
            approval = new ExpenseApprovalDetails();
            items = new List<ExpenseApprovalItem>();
        }

        public int ID { get; set; }
        public ExpenseApprovalDetails approval { get; set; }
        public List<ExpenseApprovalItem> items { get; set; }
    }
}
