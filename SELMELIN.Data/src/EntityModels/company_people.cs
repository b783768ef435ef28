/*
 * Records that a person belongs to a company with an employee category. The map class ties the
 * properties to table columns.
 */
using System;
using System.Linq;
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;

namespace SELMELIN.Data.EntityModels
{
    public class company_people
    {
        public int company_id { get; set; }
        public string create_user { get; set; }
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        public int person_id { get; set; }
        public int employee_category { get; set; }
    }
    public class company_peopleMap : EntityMap<company_people>
    {
        public company_peopleMap()
        {
            this.EntityName = "company_people";
            // The property company_id is read from the column "companyid", so renaming either side
            // breaks the link. It forms a composite key with person_id and sets ascending order.
            Map(f => f.company_id).Column("companyid").Key().OrderBy(dbSortDirection.Ascending);
            Map(f => f.person_id).Column("person_id").Key();
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_time).Column("create_time");
            Map(f => f.employee_category).Column("employee_category");
            // AutoMap is called after the explicit column mappings.
            AutoMap();
        }
    }
}
