namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Stores one int view status for a person and an expense.
    /// </summary>
    public class expense_view_status
    {
        public int expense_id { get; set; }
        public int person_id { get; set; }
        public int view_status { get; set; }
    }
}
