/*
 * Gives a reduced view of a person bound to the same person entity as PersonMap. It mixes person
 * fields with others such as skin_type, preferences, timezone_id and default_pharmacy_id.
 */
namespace SELMELIN.POCOs.Profile
{
    using System.Linq;
    using Binarytree.Data.Mapping;

    public class PersonProfile
    {
        public int person_id { get; set; }
        public string username { get; set; }
        public int gender { get; set; }
        public string image { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string email { get; set; }
        public string birthdate { get; set; }
        public int skin_type { get; set; }
        public int interestedin { get; set; }
        public string preferences { get; set; }
        public string mobile { get; set; }
        public int timezone_id { get; set; }
        public int default_pharmacy_id { get; set; }
        public int default_mobile_language_id { get; set; }
    }

    /// <summary>
    /// Only person_id, first_name and last_name are mapped explicitly. Every other property has no
    /// explicit Map call, including image as a string rather than bytes, so how it binds depends on
    /// AutoMap.
    /// </summary>
    public class PersonProfileMap : EntityMap<PersonProfile>
    {
        public PersonProfileMap()
        {
            this.EntityName = "person";
            this.Map(f => f.person_id)
                .Column("person_id")
                .Key()
                .ReadOnly()
                .OrderBy(Binarytree.Data.Enums.dbSortDirection.Descending, 0);
            this.Map(f => f.first_name)
                .Column("first_name");
            this.Map(f => f.last_name)
                .Column("last_name");
            AutoMap();
        }
    }
}
