/*
 * Maps CompanyPerson to "company_people" with a two-part key of company_id plus person_id.
 */
using System.Linq;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    #region Company People

    public class CompanyPersonMap : EntityMap<CompanyPerson>
    {
        public CompanyPersonMap()
        {
            this.EntityName = "company_people";

            // company_id is the sort column. Neither key part is marked ReadOnly, unlike the
            // single keys in the other maps.
            Map(f => f.company_id).Column("company_id").Key().OrderBy();
            Map(f => f.person_id).Column("person_id").Key();
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_time).Column("create_time");
            Map(f => f.employee_category).Column("employee_category");
			AutoMap();

        }
    }

    #endregion Company People
}
