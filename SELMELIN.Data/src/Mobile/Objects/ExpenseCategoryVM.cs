/*
 * Expense category record; with no constructor, its strings start null, its ids 0 and active
 * false.
 */
namespace SELMELIN.Data.Mobile.Objects
{
    public class ExpenseCategoryVM
    {
        public int ID { get; set; }
        public int category_id { get; set; }
        public int company_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string comments { get; set; }

        public bool active { get; set; }
    }
}
