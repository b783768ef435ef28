/*
 * Describes one expense line: its owning expense, company and person, type, supplier, amounts,
 * invoice data, three integer group fields, date, flags, payment and tax settings, fuel figures,
 * voucher type and month-limit flags.
 */
using System;

namespace SELMELIN.Data
{
    public class ExpenseItem
    {
        public int expense_item_id { get; set; }
        public int expense_id { get; set; }
        public int company_id { get; set; }
        public int person_id { get; set; }
        public int status { get; set; }

        public int type_id { get; set; }
        public string baseTypeCode { get; set; }


        public int internal_supplier_id { get; set; }
        public String supplier_description { get; set; }
        public String description { get; set; }
        public String comments { get; set; }
        public decimal expense_amount { get; set; }
        /// <summary>
        /// Kept separate from expense_amount, so the claimed and approved values can differ, and
        /// neither is derived from the other here.
        /// </summary>
        public decimal expense_amount_approved { get; set; }
        public String invoice_code { get; set; }
        public String invoice_number { get; set; }
        public int group_a { get; set; }
        public int group_b { get; set; }
        public int group_c { get; set; }
        /// <summary>
        /// Stored as a string; no date parsing or validation happens in this class.
        /// </summary>
        public string expense_date { get; set; }
        public bool is_away { get; set; }
        public bool is_locked { get; set; }
        public bool is_hidden { get; set; }
        public bool is_accountable { get; set; }
        public int payment_type { get; set; }
        public int tax_category { get; set; }

        public decimal fuel_liters { get; set; }
        public decimal fuel_kilometers { get; set; }
        public int fuel_vehicle { get; set; }
        
        public int voucher_type { get; set; }

        /// <summary>
        /// These three flags are set independently; this class does not derive them from any limit.
        /// </summary>
        public Boolean expense_month_limit_forbidden { get; set; }
        public Boolean expense_month_limit_commentRequired { get; set; }
        public Boolean expense_month_limit_warningShown { get; set; }
    }
}
