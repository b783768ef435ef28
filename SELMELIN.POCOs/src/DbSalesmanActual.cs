/*
 * Holds one row of per-salesman actual figures for a store and category at a transaction date and
 * time. Value and margin each come in a plain, a _wif and a _weight variant.
 */
using System;
using System.ComponentModel.DataAnnotations;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Summarizes the transaction tables that the retailers send in
    /// </summary>
    public class DbSalesmanActual : SelmelinBaseEntity
    {
        /// <summary>
        /// table_id carries the PrimaryKey marker, and DbSalesmanActualMap binds the class to
        /// company_store_salesman_actual.
        /// </summary>
        [PrimaryKey]
        public int table_id { get; set; }
        public string store { get; set; }
        public string category { get; set; }
        public DateTime trndate { get; set; }
        public TimeSpan trntime { get; set; }
        public string employee { get; set; }
        public decimal actual_value { get; set; }
        public decimal actual_value_wif { get; set; }
        public decimal actual_value_weight { get; set; }
        public decimal actual_margin { get; set; }
        public decimal actual_margin_wif { get; set; }
        public decimal actual_margin_weight { get; set; }
        public int balance_id { get; set; }
    }
}
