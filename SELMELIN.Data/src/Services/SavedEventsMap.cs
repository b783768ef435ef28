/*
 * Maps SavedEvents onto analytics_user_pinned. id is the read-only key, and type_descr is excluded
 * from the table because GetSaved fills it in after loading. The other properties are mapped
 * explicitly, and AutoMap runs after those mappings.
 */
using Binarytree.Data.Mapping;
using Selmelin.Data.Services;
using SELMELIN.Data;
using SELMELIN.Data.Data_Helpers;

namespace Selmelin.Data.Services
{
    public class SavedEventsMap : EntityMap<SavedEvents>
    {
        public SavedEventsMap()
        {
            this.EntityName = "analytics_user_pinned";

            this.Map(f => f.id).Key().ReadOnly();
            this.Map(f => f.person_id);
            this.Map(f => f.type_id);
            this.Map(f => f.type_descr).Ignore();
            this.Map(f => f.json_data);
            this.Map(f => f.batch_id);
            this.Map(f => f.start_date);
            this.Map(f => f.end_date);
            this.Map(f => f.name);
            this.Map(f => f.entity_type);
            this.Map(f => f.reference_id);
            this.Map(f => f.is_favourite);
            this.Map(f => f.is_pinned);
            AutoMap();
        }
    }
}
