/*
 * Expense search row with the same member names as ExpensesDbProcMapClass, but with dates and
 * times as strings, so their format is whatever the producer wrote and nothing here parses or
 * checks them. Ids, amounts and status stay numeric; with no constructor, every string starts
 * null.
 */
namespace SELMELIN.Data.objects
{
    public class SearchExpense
    {
        public int company_id { get; set; }

        public int status { get; set; }

        public int folder { get; set; }

        public int expense_id { get; set; }

        public string enddate { get; set; }

        public string endtime { get; set; }

        public string startdate { get; set; }

        public string starttime { get; set; }

        public string create_date { get; set; }

        public string create_time { get; set; }

        public string title { get; set; }

        public string description { get; set; }

        public string comments { get; set; }

        public int person_id { get; set; }

        public decimal expense_amount { get; set; }

        public decimal approved_amount { get; set; }

        public string status_descr { get; set; }

        public int view_status { get; set; }

        public int create_user { get; set; }

        public string create_user_description { get; set; }

        public string person_description { get; set; }
    }
}
