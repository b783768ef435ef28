/*
 * One expense line shown for approval, with a description, type, payment, date, claimed and
 * approved amounts, tax category, invoice references, three group ids, fuel figures and an
 * internal supplier. The constructor gives every member a value, so a fresh row has no nulls.
 */
using System;

namespace SELMELIN.Data.Mobile.Objects
{
    [Serializable()]
    public class ExpenseApprovalItem
    {
        public ExpenseApprovalItem()
        {
            ID = 0;
            expense_id = 0;
            description = string.Empty;
            type = string.Empty;
            payment = string.Empty;
            date = new DateTime();
            amount = decimal.Zero;
            // approved_amount starts at 0 rather than copying amount, so a new row shows nothing
            // approved until the value is set.
            approved_amount = decimal.Zero;
            tax_category = string.Empty;
            is_away = false;
            // is_accountable is the only flag here that defaults to true; a row counts as
            // accountable unless it is cleared.
            is_accountable = true;
            invoice_code = string.Empty;
            invoice_number = string.Empty;
            // group_a, group_b and group_c hold plain ids with 0 as the default; nothing here
            // checks them against any group list.
            group_a = 0;
            group_b = 0;
            group_c = 0;
            comments = string.Empty;
            type_id = 0;
            fuel_liters = decimal.Zero;
            fuel_kilometers = decimal.Zero;
            internal_supplier_id = 0;
            internal_supplier = string.Empty;
            expense_item_id = 0;
            company_id = 0;
            fuel_vehicle = 0;
            voucher_type = 0;
        }

        public int ID { get; set; }
        public int expense_id { get; set; }
        public string description { get; set; }
        public string type { get; set; }
        public string payment { get; set; }
        public DateTime date { get; set; }
        public decimal amount { get; set; }
        public decimal approved_amount { get; set; }
        public string tax_category { get; set; }
        public bool is_away { get; set; }
        public bool is_accountable { get; set; }
        public string invoice_code { get; set; }
        public string invoice_number { get; set; }
        public int group_a { get; set; }
        public int group_b { get; set; }
        public int group_c { get; set; }
        public string comments { get; set; }
        public int type_id { get; set; }
        public decimal fuel_liters { get; set; }
        public decimal fuel_kilometers { get; set; }
        public int internal_supplier_id { get; set; }
        public string internal_supplier { get; set; }
        public int expense_item_id { get; set; }
        public int company_id { get; set; }

        public int fuel_vehicle { get; set; }
        public int voucher_type { get; set; }
    }
}
