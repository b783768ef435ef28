/*
 * Plain data holder for one euro–dollar fixing row, mapped to a table by RalreTroFixingRateMap.
 */
using System;

namespace SELMELIN.POCOs
{
    public class FixingRate
    {
        public int fixing_id { get; set; }
        public DateTime reference_date { get; set; }
        public decimal fixing_price { get; set; }
    }
}
