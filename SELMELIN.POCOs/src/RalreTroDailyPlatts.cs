/*
 * Holds one day's recorded fuel prices and the fixing price for one company.
 * RalreTroDailyPlattsMap maps it to company_daily_platts, and RalreTroDailyPlattsKO exposes it to
 * the browser.
 */
using SELMELIN.POCOs.Knockout;
using System;

namespace SELMELIN.POCOs
{
    public class RalreTroDailyPlatts : SelmelinBaseEntity
    {
        public int platts_id { get; set; }
        public DateTime platt_date { get; set; }
        public decimal gas_oil { get; set; }
        public decimal fuel_ls { get; set; }
        public decimal fuel_hs { get; set; }
        public decimal fixing_price { get; set; }
        /// <summary>
        /// This is an int rather than a bool, and the shown code gives no range for it.
        /// </summary>
        public int recalculate { get; set; }
        public DateTime last_calculation { get; set; }
        public decimal ifo_180_ls { get; set; }
        public decimal mgo_01_ld { get; set; }

    }
}
