/*
 * Map marker for one point of interest, flattened from a Poi plus its type's name and icon.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using SELMELIN.Utilities;
using BTInfra.Data;

namespace SELMELIN.POCOs
{
    public class PoiMarker
    {
        public int id { get; set; }
        public decimal latitude { get; set; }
        public decimal longitude { get; set; }
        public int type { get; set; }
        public string typeName { get; set; }
        public string icon { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public decimal heatmapValue { get; set; }

        public PoiMarker() { }
        public PoiMarker(Poi src, List<PoiType> poiTypes, string poiImagesBasePath, decimal heatmapValue)
        {
            id = src.id;
            latitude = src.latitude;
            longitude = src.longitude;
            name = src.name;
            description = src.description;
            type = src.type;
            // Both lookups scan poiTypes for the entry whose id equals src.type and take the first
            // match. With no match, typeName and icon stay null; with duplicate ids, the earlier
            // entry wins. A null poiTypes throws ArgumentNullException.
            typeName = poiTypes.Where(t => t.id == src.type).Select(t => t.type_name).FirstOrDefault();
            icon = poiTypes.Where(t => t.id == src.type).Select(t => t.image_path).FirstOrDefault();
            this.heatmapValue = heatmapValue;
        }

    }
}
