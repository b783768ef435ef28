/*
 * One page of map results: totals, paging figures and the markers. The constructor creates an
 * empty Pois list, so it is not null right after construction.
 */
using System.Collections.Generic;
using SELMELIN.Utilities;
using BTInfra.Data;

namespace SELMELIN.POCOs
{
    public class PoiMapData
    {
        public int TotalPoisNumber { get; set; }
        public int TotalPoisInMapNumber { get; set; }

        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public int TotalPages { get; set; }
        public bool HasMorePages { get; set; }

        public List<PoiMarker> Pois { get; set; }

        public PoiMapData()
        {
            Pois = new List<PoiMarker>();
        }
    }
}
