/*
 * Pairs an activity type and its module with per-person favourite and pinned fields, mapped to
 * analytics_types. No key is declared, unlike the other activity maps. The integer isfavourite and
 * ispinned come from the table, while the bool is_favourite and is_pinned, like reference_code,
 * reference_id, batch_id and saved_id, are ignored by the mapping and left for calling code to
 * fill.
 */
using Binarytree.Data.Mapping;
using Newtonsoft.Json;

namespace Selmelin.Data.Services
{
    public class LogUserTypes
    {
        public int type_id { get; set; }
        public int module_id { get; set; }
        public string type_name { get; set; }
        public string module_name { get; set; }
        public int isfavourite { get; set; }
        public int ispinned { get; set; }
        public bool is_object { get; set; }
        public int person_id_fav { get; set; }
        public int person_id_pin { get; set; }
        public string reference_code { get; set; }
        public int reference_id { get; set; }
        public int entity_type { get; set; }
        public int batch_id { get; set; }
        public bool is_favourite { get; set; }
        public bool is_pinned { get; set; }
        public int saved_id { get; set; }
    }

    public class LogUserTypesMap : EntityMap<LogUserTypes>
    {
        public LogUserTypesMap()
        {
            EntityName = "analytics_types";


            Map(f => f.type_id);
            Map(f => f.module_id);
            Map(f => f.type_name);
            Map(f => f.module_name);
            Map(f => f.isfavourite);
            Map(f => f.ispinned);
            Map(f => f.person_id_pin);
            Map(f => f.person_id_fav);
            Map(f => f.is_object);
            // Each Ignore keeps its property out of the column mapping before AutoMap runs.
            Map(f => f.reference_code).Ignore();
            Map(f => f.reference_id).Ignore();
            Map(f => f.entity_type);
            Map(f => f.batch_id).Ignore();
            Map(f => f.is_favourite).Ignore();
            Map(f => f.is_pinned).Ignore();
            Map(f => f.saved_id).Ignore();
            AutoMap();
        }
    }
}
