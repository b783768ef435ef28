/*
 * Holds one stored rule result for a company on a reference date. It carries the prices that were
 * used and the results in dollars and euros.
 */
using System;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// This class does not extend SelmelinBaseEntity, so it declares its own company_id and
    /// last_update.
    /// </summary>
    public class RalreTroRuleArchive
    {
        public int archive_id { get; set; }
        public DateTime reference_date { get; set; }
        public string rule_code { get; set; }
        public int rule_id { get; set; }
        /// <summary>
        /// Port, oiler and fuel each appear twice, once as an id and once as a code.
        /// </summary>
        public int port_id { get; set; }
        public string port_code { get; set; }
        public int oiler_id { get; set; }
        public string oiler_code { get; set; }
        public int fuel_id { get; set; }
        public string fuel_code { get; set; }
        public decimal coefficient { get; set; }
        public decimal fixing_price { get; set; }
        public decimal gas_oil_price { get; set; }
        public decimal fuel_hs_price { get; set; }
        public decimal fuel_ls_price { get; set; }
        /// <summary>
        /// Results are kept in two currencies, next to the fixing_price on the same row.
        /// </summary>
        public decimal rule_result_dollar { get; set; }
        public decimal rule_result_euro { get; set; }
        public int period_id { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public decimal ifo_180_ls_price { get; set; }
        public decimal mgo_01_ld_price { get; set; }
    }
}
