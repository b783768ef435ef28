using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public partial class ExpenseManager
    {
        /// <summary>
        /// Sums the person's accountable items per item type and month, the report's own items
        /// (as sent, less DetailIdsToDelete) with those of the person's other reports, and returns
        /// the sums over the type's price_month_limit (types with a limit and a limit action only).
        /// Only when the report asks for the warning (EnableMonthLimitWarning) or the caller does
        /// (getWarningInAnyCase); a sum whose items have all shown the warning already is left out
        /// unless getWarningInAnyCase. Null when nothing is over the limit.
        /// </summary>
        public List<ExpensePersonPeriodTotals> CheckExpenseMonthlyLimits(ExpenseInfo expenseInfo, int company_id, int person_id, bool getWarningInAnyCase = false)
        {
            if (!(expenseInfo.EnableMonthLimitWarning || getWarningInAnyCase) || expenseInfo.Details == null)
                return null;

            var serverDateFormat = languagefunctions.convertDateFormat_ClnToSrv("dd/MM/yyyy");
            var limitedTypes = db.expense_item_type.Where(t => t.company_id == company_id && t.price_month_limit > 0 && t.month_limit_action != 0).ToList();
            if (limitedTypes.Count == 0)
                return null;

            var current = expenseInfo.Details.Where(i => i.is_accountable && (expenseInfo.DetailIdsToDelete == null || !expenseInfo.DetailIdsToDelete.Contains(i.expense_item_id)))
                .Select(i => new { i.type_id, date = languagefunctions.parseDate(i.expense_date, serverDateFormat), i.expense_amount, i.expense_month_limit_warningShown }).ToList();

            var typeIds = limitedTypes.Select(t => t.type_id).ToList();
            var expenseId = expenseInfo.Header == null ? 0 : expenseInfo.Header.expense_id;
            var others = db.expense_item.Where(i => i.company_id == company_id && i.person_id == person_id && i.expense_id != expenseId && i.is_accountable && typeIds.Contains(i.type_id))
                .Select(i => new { i.type_id, date = i.expense_date, i.expense_amount }).ToList();

            var overLimit = new List<ExpensePersonPeriodTotals>();
            foreach (var period in current.Where(c => typeIds.Contains(c.type_id)).GroupBy(c => new { c.type_id, c.date.Year, c.date.Month }))
            {
                if (!getWarningInAnyCase && period.All(c => c.expense_month_limit_warningShown))
                    continue;

                var total = period.Sum(c => c.expense_amount) + others.Where(o => o.type_id == period.Key.type_id && o.date.Year == period.Key.Year && o.date.Month == period.Key.Month).Sum(o => o.expense_amount);
                if (total > limitedTypes.First(t => t.type_id == period.Key.type_id).price_month_limit)
                    overLimit.Add(new ExpensePersonPeriodTotals { expense_type = period.Key.type_id, year = period.Key.Year, month = period.Key.Month, total = total });
            }

            return overLimit.Count > 0 ? overLimit : null;
        }
    }
}
