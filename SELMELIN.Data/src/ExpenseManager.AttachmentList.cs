/*
 * Lists the active attachments of every item in one expense, limited to the caller's company, and
 * returns null rather than throwing on error.
 */
using SELMELIN.Data.EntityModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public partial class ExpenseManager
    {
        public List<expense_attachment> getExpenseAttachments(int expenseID, LoginInfo loginUser)
        {
            try
            {
                List<expense_attachment> obj;
                // Attachments point at items, not expenses, so the join with expense_item supplies
                // expense_id for the filter; only the attachment side is projected.
                var result = db.expense_attachment
                    .Join(db.expense_item, a => a.expense_item_id, j => j.expense_item_id, (a, j) => new { a, j })
                    .Where(h => h.j.expense_id == expenseID & h.a.company_id == loginUser.company & h.a.active == true)
                    .Select(h => h.a);

                // The query runs only at ToList, and no matching rows gives an empty list.
                if (result == null) obj = new List<expense_attachment>(); else obj = result.ToList();
                return obj;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:getExpenseAttachments", loginUser.company.ToString());
                // A failure returns null, unlike the empty list for no matches.
                return null;
            }
        }
    }
}
