/*
 * Returns a company's active expense categories as ExpenseCategoryVM for the mobile client, or
 * null after logging if the query fails.
 */
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.Mobile.Objects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public partial class ExpenseManager
    {
        public List<ExpenseCategoryVM> Mobile_GetExpenseCategories(int company_id)
        {
            try
            {
                List<ExpenseCategoryVM> obj;
                // Filtering and projection run in the database; ID is 0 for every row, and the
                // category's own key is in category_id.
                var result = db.expense_category
                        .Where(c => c.company_id == company_id && c.active == true)
                        .Select(c => new ExpenseCategoryVM
                        { 
                            ID = 0,
                            category_id = c.category_id,
                            code = c.code,
                            description = c.description,
                            comments = c.comments,
                            company_id = c.company_id,
                            active = c.active
                        });

                // ToList runs the query, and no matching categories gives an empty list.
                if (result == null) obj = new List<ExpenseCategoryVM>(); else obj = result.ToList();
                return obj;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:Mobile_GetExpenseCategories", "");
                return null;
            }
        }
    }
}
