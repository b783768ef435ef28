using SELMELIN.Data.EntityModels;
using System;
using System.Linq;

namespace SELMELIN.Data
{
    public partial class ExpenseManager
    {
        /// <summary>
        /// Like the list and delete methods, this lookup is limited to the caller's company; the
        /// item ID and urlcode select the attachment within it. Returns null when nothing matches
        /// or on error.
        /// </summary>
        public expense_attachment getExpenseAttachment(int expenseItemID, string urlcode, LoginInfo loginUser)
        {
            try
            {
                var result = (from x in db.expense_attachment
                              where x.company_id == loginUser.company & x.expense_item_id == expenseItemID & x.urlcode == urlcode & x.active == true
                              select x).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:getExpenseAttachment", urlcode);
                return null;
            }
        }
    }
}
