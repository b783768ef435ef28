/*
 * Binds QuickResponseCode to sys_store_info_view. Each of its ten properties is named against a
 * same-named column before AutoMap runs.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class QuickResponseCodeMap : EntityMap<QuickResponseCode>
    {
        public QuickResponseCodeMap()
        {
            EntityName = "sys_store_info_view";

            Map(f => f.store_info_id).Column("store_info_id");
            Map(f => f.unique_id).Column("unique_id");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.store_code).Column("store_code");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_person_username).Column("create_person_username");
            Map(f => f.expire_date).Column("expire_date");
            Map(f => f.expire_usage_date).Column("expire_usage_date");
            // used_date is a non-nullable DateTime here, and QuickResponseCodeKo treats one fixed
            // value of it as meaning the code was not used.
            Map(f => f.used_date).Column("used_date");
            Map(f => f.used_person_username).Column("used_person_username");
            
            AutoMap();
        }
    }
}
