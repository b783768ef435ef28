/*
 * Request body wrapping a single PoiFilterCriteria; filter is null unless set.
 */
using SELMELIN.Utilities;
using BTInfra.Data;

namespace SELMELIN.POCOs
{
    public class PoiMapDataRequest
    {
        public PoiFilterCriteria filter { get; set; }
    }
}
