/*
 * Maps CompanyLoginsView onto activity_log_logins_view, with each column named after its property
 * and ip excluded, as in the Knockout mapping.
 */
using Binarytree.Data.Mapping;
using SELMELIN.POCOs;

namespace SELMELIN.POCOs
{
    public class CompanyLoginsViewMap : EntityMap<CompanyLoginsView>
    {
        public CompanyLoginsViewMap()
        {
            EntityName = "activity_log_logins_view";

            Map(f => f.last_name).Column("last_name");
            Map(f => f.first_name).Column("first_name");
            Map(f => f.employee_code).Column("employee_code");
            Map(f => f.store_code).Column("store_code");
            Map(f => f.description).Column("description");
            // log_id is the key and is read-only, but unlike the other keyed maps here it is not
            // marked OrderBy.
            Map(f => f.log_id).Column("log_id").Key().ReadOnly();
            Map(f => f.username).Column("username");
            Map(f => f.person_id).Column("person_id");
            Map(f => f.ip).Ignore();
            Map(f => f.in_date).Column("in_date");
            Map(f => f.in_time).Column("in_time");
            Map(f => f.company_id).Column("company_id");
            AutoMap();
        }
    }
}
