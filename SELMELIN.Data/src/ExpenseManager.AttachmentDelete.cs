/*
 * Removes one active attachment row, matched by company, expense item and urlcode, and reports
 * success as a boolean instead of throwing.
 */
using SELMELIN.Data.EntityModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public partial class ExpenseManager
    {
        public Boolean deleteExpenseAttachment(int expenseItemID, string urlcode, LoginInfo loginUser)
        {
            try
            {
                var attachment = (from x in db.expense_attachment
                                  where x.company_id == loginUser.company & x.expense_item_id == expenseItemID & x.urlcode == urlcode & x.active == true
                                  select x).FirstOrDefault();

                // The row is deleted outright rather than flagged inactive, and SaveChanges
                // commits it at once.
                db.expense_attachment.Remove(attachment);
                db.SaveChanges();

                return true;
            }
            catch (Exception ex)
            {
                // Any exception from the lookup, Remove or SaveChanges lands here and is logged
                // with the urlcode; the caller only sees false.
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:expense_attachment", urlcode);
                return false;
            }
        }
    }
}
