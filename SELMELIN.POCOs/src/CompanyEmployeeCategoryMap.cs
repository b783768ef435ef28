/*
 * Maps CompanyEmployeeCategory onto the person_category entity, including the inherited company
 * and audit properties, with person_category_id marked Key, ReadOnly and OrderBy.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class CompanyEmployeeCategoryMap : EntityMap<CompanyEmployeeCategory>
    {
        public CompanyEmployeeCategoryMap()
        {
            EntityName = "person_category";

            Map(f => f.person_category_id).Column("person_category_id").Key().ReadOnly().OrderBy();
            Map(f => f.code).Column("code");
            Map(f => f.description).Column("description");
            Map(f => f.active).Column("active");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.comments).Column("comments");
			// create_time and last_time come from the base type, but here they are excluded with
			// Ignore and not mapped to columns.
			Map(f => f.create_time).Ignore();
			Map(f => f.last_time).Ignore();

			AutoMap();
        }
    }
}
