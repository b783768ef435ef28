using System;

namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Holds one company-defined kind of expense item and its defaults: base type, away flag,
    /// supplier category, tax category and payment type. It also holds a per-item price limit, a
    /// daily limit and a monthly limit. The per-item and monthly limits each pair with an int
    /// action, but the daily limit has no action property of its own.
    /// </summary>
    public class expense_item_type
    {
        public int type_id { get; set; }
        public int company_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public bool active { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public TimeSpan last_time { get; set; }
        /// <summary>
        /// base_type_id is a plain int, the same type as base_type_id on expense_payment_type.
        /// </summary>
        public int base_type_id { get; set; }
        public bool is_away { get; set; }
        public int company_internal_supplier_category_id { get; set; }
        public int tax_category_id { get; set; }
        public int payment_type_id { get; set; }
        public decimal price_limit { get; set; }
        public int price_limit_action { get; set; }
        public decimal price_daily_limit { get; set; }
        public bool can_delete { get; set; }
        public decimal price_month_limit { get; set; }
        public int month_limit_action { get; set; }
    }
}
