using System;

namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Holds a versioned snapshot of an expense item: every property of expense_item up to
    /// is_accountable, plus version and action. It has no fuel_vehicle, voucher_type,
    /// person_location or is_hidden, so a snapshot does not keep those values. Copying from
    /// expense_item therefore has to skip those four properties.
    /// </summary>
    public class expense_item_history
    {
        public int expense_item_id { get; set; }
        /// <summary>
        /// version and action sit next to expense_item_id. action is free text, so only the code
        /// that writes it decides its values.
        /// </summary>
        public int version { get; set; }
        public string action { get; set; }
        public int expense_id { get; set; }
        public int company_id { get; set; }
        public int person_id { get; set; }
        public int status { get; set; }
        public int type_id { get; set; }
        public int internal_supplier_id { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public decimal expense_amount { get; set; }
        public string invoice_code { get; set; }
        public string invoice_number { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public TimeSpan last_time { get; set; }
        public int group_a { get; set; }
        public int group_b { get; set; }
        public int group_c { get; set; }
        public DateTime expense_date { get; set; }
        public bool is_away { get; set; }
        public int payment_type { get; set; }
        public string supplier_description { get; set; }
        public decimal fuel_liters { get; set; }
        public decimal fuel_kilometers { get; set; }
        public decimal expense_amount_approved { get; set; }
        public int tax_category { get; set; }
        public bool is_locked { get; set; }
        public bool is_accountable { get; set; }
    }
}
