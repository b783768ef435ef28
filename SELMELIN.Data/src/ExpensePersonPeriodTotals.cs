/*
 * Holds an expense total per type and date, as public fields rather than properties.
 */
using System;

namespace SELMELIN.Data
{
    public class ExpensePersonPeriodTotals
    {
        public int expense_type;
        public int year;
        public int month;
        public int day;
        public Decimal total;
    }
}
