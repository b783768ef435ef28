/*
 * Returns a company's active payment types as ExpensePaymentTypeVM for mobile, carrying both
 * type_id and base_type_id, or null after logging on failure.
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
        public List<ExpensePaymentTypeVM> Mobile_GetExpensePaymentTypes(int company_id)
        {
            try
            {
                List<ExpensePaymentTypeVM> obj;
                // Filtering and projection run in the database; ID is 0 for every row, and the
                // type's own key travels in type_id.
                var result = db.expense_payment_type
                        .Where(c => c.company_id == company_id && c.active == true)
                        .Select(c => new ExpensePaymentTypeVM
                        {
                            ID = 0,
                            type_id = c.type_id,
                            base_type_id = c.base_type_id,
                            code = c.code,
                            description = c.description,
                            comments = c.comments,
                            company_id = c.company_id,
                            active = c.active
                        });

                // ToList runs the query, and no matching types gives an empty list rather than
                // null.
                if (result == null) obj = new List<ExpensePaymentTypeVM>(); else obj = result.ToList();
                return obj;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:Mobile_GetExpensePaymentTypes", "");
                // The caller cannot tell a failure from other outcomes except by this null.
                return null;
            }
        }
    }
}
