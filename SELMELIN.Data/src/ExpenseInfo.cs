/*
 * Bundles an expense header with its items, ids of items to delete, a month-limit warning switch,
 * over-limit totals and a success flag.
 */
using System;
using System.Collections.Generic;

namespace SELMELIN.Data
{
    public class ExpenseInfo
    {
        public ExpenseMain Header { get; set; }
        public List<ExpenseItem> Details { get; set; }
        public List<Int32> DetailIdsToDelete { get; set; }
        public Boolean EnableMonthLimitWarning { get; set; }
        public List<ExpensePersonPeriodTotals> MonthExpenseTypeOverLimit { get; set; }

        public Boolean success { get; set; }
    }
}
