/*
 * Describes per-company poi settings rows in the poi_settings entity. Each row names a field_name
 * and a parametre_field and has an active flag; id is the read-only key.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class PoiSettings
    {
        public int id { get; set; }
        public string field_name { get; set; }
        public int company_id { get; set; }
        public bool active { get; set; }
        public string parametre_field { get; set; }
        public int counter { get; set; }
        public string type { get; set; }
    }

    public class PoiSettingsMap : EntityMap<PoiSettings>
    {
        public PoiSettingsMap()
        {
            EntityName = "poi_settings";

            Map(f => f.id).Key().ReadOnly();
            Map(f => f.field_name);
            Map(f => f.company_id);
            Map(f => f.active);
            Map(f => f.parametre_field);
            // counter and type are mapped with Ignore(), unlike every other property in this file.
            Map(f => f.counter).Ignore();
            Map(f => f.type).Ignore();

            AutoMap();
        }
    }
}
