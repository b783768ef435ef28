/*
 * Maps CompanyRoleDap onto the company_role entity: role_id is the key and the sort field, code
 * and company_id get explicit columns, and AutoMap is called last.
 */
using Binarytree.Data.Enums;
using Binarytree.Data.Mapping;
using System.Linq.Expressions;

namespace SELMELIN.POCOs.PersonCompanyRole
{
    public class CompanyRoleDapMap : EntityMap<CompanyRoleDap>
    {
        public CompanyRoleDapMap()
        {
            EntityName = "company_role";

            // role_id is flagged ReadOnly for the Insert command type and given ascending order at
            // position 0.
            Map(f => f.role_id).Column("role_id").Key()
                .ReadOnly(dbCommandType.Insert, null)
                .OrderBy(dbSortDirection.Ascending, 0);

            Map(f => f.code).Column("code");
            Map(f => f.company_id).Column("company_id");

            AutoMap();
        }
    }
}
