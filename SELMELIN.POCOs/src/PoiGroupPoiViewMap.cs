/*
 * Binds PoiGroupPoiView properties to the poi_group_poi_view source, linking a group detail row,
 * POI id and group id with the POI's address, description, phone, company and is_deleted flag.
 */
using Binarytree.Data.Mapping;
using System.Data.Common;
using System.Linq.Expressions;

namespace SELMELIN.POCOs
{
    public class PoiGroupPoiViewMap : EntityMap<PoiGroupPoiView>
    {
        public PoiGroupPoiViewMap()
        {
            EntityName = "poi_group_poi_view";

            Map(f => f.company_group_poi_detail_id).Column("company_group_poi_detail_id");
            Map(f => f.poi_id).Column("poi_id");
            Map(f => f.company_group_poi_id).Column("company_group_poi_id");
            Map(f => f.address).Column("address");
            Map(f => f.description).Column("description");
            Map(f => f.phone).Column("phone");
            Map(f => f.company_id).Column("company_id");
            // No column here is marked Key(), so the map declares no key.
            Map(f => f.is_deleted).Column("is_deleted");
            AutoMap();
        }
    }
}
