/*
 * One expense item, carrying ids for the item, its expense, company and person, the amounts,
 * invoice references, three group ids, fuel figures and several state flags. Status, type, payment
 * and tax category each come as an int with a matching Str text member, which this type does not
 * keep in step.
 */
using System;

namespace SELMELIN.Data.Mobile.Objects
{
    public class ExpenseItemVM
    {
        public int ID { get; set; }
        public int expense_item_id { get; set; }
        public int expense_id { get; set; }
        public int expense_mobile_id { get; set; }
        public int company_id { get; set; }
        public int person_id { get; set; }

        public int status { get; set; }
        public string statusStr { get; set; }

        public int type_id { get; set; }
        public string typeStr { get; set; }

        public int internal_supplier_id { get; set; }
        public string internal_supplier { get; set; }

        public string description { get; set; }
        public string comments { get; set; }
        public decimal expense_amount { get; set; }

        public string invoice_code { get; set; }
        public string invoice_number { get; set; }

        public int group_a { get; set; }
        public int group_b { get; set; }
        public int group_c { get; set; }

        public DateTime expense_date { get; set; }
        public bool is_away { get; set; }
        public int payment_type { get; set; }
        public string payment_typeStr { get; set; }

        /// <summary>
        /// expense_amount_approved is a separate value and is not derived from expense_amount here.
        /// </summary>
        public decimal expense_amount_approved { get; set; }

        public int tax_category { get; set; }
        public string tax_categoryStr { get; set; }

        public decimal fuel_liters { get; set; }
        public decimal fuel_kilometers { get; set; }

        /// <summary>
        /// With no constructor, every flag starts false, strings start null and expense_date starts
        /// at DateTime.MinValue.
        /// </summary>
        public bool is_locked { get; set; }

        public bool is_accountable { get; set; }

        public bool is_hidden { get; set; }

        public bool deleted { get; set; }

        public int fuel_vehicle { get; set; }
        public int voucher_type { get; set; }
    }
}
