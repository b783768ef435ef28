/*
 * Binds CompanyDepartments to company_department, marking id as a read-only key that also carries
 * a descending sort.
 */
using System.Linq;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs.Company
{
    public class CompanyDepartmentsMap : EntityMap<CompanyDepartments>
    {
        public CompanyDepartmentsMap()
        {

            EntityName = "company_department";

            // OrderBy with dbSortDirection.Desc asks the mapper to order by id from highest to
            // lowest.
            Map(f => f.id).Column("id").Key().ReadOnly().OrderBy(dbSortDirection.Desc);
            Map(f => f.code).Column("code");
            Map(f => f.description).Column("description");
            Map(f => f.comment).Column("comment");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.company_id).Column("company_id");
            // is_deleted is mapped like any other column. Nothing in this map filters out deleted
            // rows.
            Map(f => f.is_deleted).Column("is_deleted");
            AutoMap();

        }
    }
}
