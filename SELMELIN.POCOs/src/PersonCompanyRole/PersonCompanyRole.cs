/*
 * Describes a link row that ties a person to a company under a role, and maps it to the
 * person_company_role table. The map binds each property to the column of the same name.
 * CompanyRoleDap pairs a role id and its code with a company id, and this file declares no map for
 * it.
 */
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Knockout;
using System.Data;
using System.Linq;

namespace SELMELIN.POCOs.PersonCompanyRole
{
    public class PersonCompanyRole
    {
        public int person_company_role_id { get; set; }
        public int person_id { get; set; }
        public int company_id { get; set; }
        public int role_id { get; set; }
    }

    public class PersonCompanyRoleMap : EntityMap<PersonCompanyRole>
    {
        public PersonCompanyRoleMap()
        {
            EntityName = "person_company_role";
            // The row id is the key and is marked read-only. It is also given a descending sort.
            Map(f => f.person_company_role_id)
                .Column("person_company_role_id")
                .Key()
                .ReadOnly()
                .OrderBy(Binarytree.Data.Enums.dbSortDirection.dbDescending, 0);
            Map(f => f.person_id).Column("person_id");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.role_id).Column("role_id");

            // AutoMap runs only after every explicit Map call has been made.
            AutoMap();
        }
    }

    public class CompanyRoleDap
    {
        public int role_id { get; set; }
        public string code { get; set; }
        public int company_id { get; set; }
    }

}
