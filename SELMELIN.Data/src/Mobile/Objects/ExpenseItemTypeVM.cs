/*
 * Expense item type with a code, a description, a default amount, a base type, links to a supplier
 * category, a tax category and a payment type, and a price limit.
 */
namespace SELMELIN.Data.Mobile.Objects
{
    public class ExpenseItemTypeVM
    {
        public int ID { get; set; }
        public int type_id { get; set; }
        public int company_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public decimal amount { get; set; }

        public bool active { get; set; }

        public int base_type_id { get; set; }
        public string base_type_code { get; set; }

        public bool is_away { get; set; }
        public int company_internal_supplier_category_id { get; set; }
        public int tax_category_id { get; set; }
        public int payment_type_id { get; set; }

        /// <summary>
        /// No constructor runs, so price_limit and price_limit_action start at 0, and nothing here
        /// applies the limit to any amount.
        /// </summary>
        public decimal price_limit { get; set; }
        public int price_limit_action { get; set; }
    }
}
