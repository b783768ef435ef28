/*
 * Binds PoiGroupUserView to the poi_group_user_view source column by column, with no key declared.
 */
using Binarytree.Data.Mapping;
using System.Data.Common;
using System.Linq.Expressions;

namespace SELMELIN.POCOs
{
    public class PoiGroupUserViewMap : EntityMap<PoiGroupUserView>
    {
        public PoiGroupUserViewMap()
        {
            EntityName = "poi_group_user_view";

            Map(f => f.company_group_poi_user).Column("company_group_poi_user");
            // person_id is read from user_id, the only property in this map whose column name
            // differs, so any query against the source must use user_id for this value.
            Map(f => f.person_id).Column("user_id");
            Map(f => f.company_group_poi).Column("company_group_poi");
            Map(f => f.username).Column("username");
            Map(f => f.first_name).Column("first_name");
            Map(f => f.last_name).Column("last_name");
            Map(f => f.email).Column("email");
            Map(f => f.phone).Column("phone");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.is_deleted).Column("is_deleted");
            AutoMap();
        }
    }
}
