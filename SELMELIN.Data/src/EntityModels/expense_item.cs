/*
 * Holds one line of an expense report, linked to its header by expense_id: item type, supplier,
 * claimed and approved amounts, invoice data, payment type, tax category, three grouping ids, fuel
 * figures, vehicle, voucher type and location, plus lock, accountable and hidden flags. Audit
 * stamps are split into date and time pairs, while expense_date is a DateTime on its own.
 */
using System;

namespace SELMELIN.Data.EntityModels
{
    public class expense_item
    {
        public int expense_item_id { get; set; }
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
        /// <summary>
        /// The approved amount is stored apart from expense_amount, so an approved value can differ
        /// from the claimed one.
        /// </summary>
        public decimal expense_amount_approved { get; set; }
        public int tax_category { get; set; }
        public bool is_locked { get; set; }
        public bool is_accountable { get; set; }
        /// <summary>
        /// fuel_vehicle is an int, the same type as vehicle_id on company_vehicle and
        /// expense_mileage.
        /// </summary>
        public int fuel_vehicle { get; set; }
        public int voucher_type { get; set; }
        public int person_location { get; set; }
        public bool is_hidden { get; set; }
    }
}
