/*
 * Payment type record with a code, description, comments, an active flag and a base type id; with
 * no constructor, strings start null.
 */
namespace SELMELIN.Data.Mobile.Objects
{
    public class ExpensePaymentTypeVM
    {
        public int ID { get; set; }
        public int type_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string comments { get; set; }

        public bool active { get; set; }

        public int base_type_id { get; set; }
        public int company_id { get; set; }
    }
}
