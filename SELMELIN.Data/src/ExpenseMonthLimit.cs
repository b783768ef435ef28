/*
 * Pairs a monthly limit value with an integer action; it is visible only inside this assembly.
 */
namespace SELMELIN.Data
{
    internal class ExpenseMonthLimit
    {
        public decimal limit_value;
        public int limit_action;
    }
}
