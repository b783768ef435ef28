/*
 * Maps a minimal person record, with its id, first and last names and employee code, to the person
 * table.
 */
using Binarytree.Data.Mapping;
using System.Data.Common;
using System.Linq.Expressions;

namespace SELMELIN.POCOs
{
    public class CompanyPersons
    {
        public int person_id { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string employee_code { get; set; }
    }

    public class CompanyPersonsMap : EntityMap<CompanyPersons>
    {
        public CompanyPersonsMap()
        {
            EntityName = "person";

            // Unlike the event and POI type maps, person_id is mapped without Key() or ReadOnly(),
            // so this map declares no key column.
            Map(f => f.person_id).Column("person_id");
            Map(f => f.first_name).Column("first_name");
            Map(f => f.last_name).Column("last_name");
            Map(f => f.employee_code).Column("employee_code");
            AutoMap();
        }
    }
}
