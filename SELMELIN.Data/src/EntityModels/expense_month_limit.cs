namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Sets a monthly limit value for one expense category in a company, with an int action.
    /// </summary>
    public class expense_month_limit
    {
        public int limit_id { get; set; }
        public int category_id { get; set; }
        public int company_id { get; set; }
        public decimal limit_value { get; set; }

        public int limit_action { get; set; }
    }
}
