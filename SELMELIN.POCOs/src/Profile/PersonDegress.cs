/*
 * Defines a person's degree entry and its Binarytree mapping to the person_degrees table, keyed by
 * degree_id, which is marked read-only and sorted ascending; every property maps to a column of
 * the same name.
 */
using System.Linq;

namespace SELMELIN.POCOs.Profile
{
    using System.ComponentModel.DataAnnotations;
    using Binarytree.Data.Mapping;
    using System.ComponentModel;

    public class PersonDegrees
    {
        public int degree_id { get; set; }

        public string degree_description { get; set; }

        public string school_name { get; set; }

        /// <summary>
        /// date_from and date_to are ints rather than DateTime, and map straight to their columns.
        /// </summary>
        public int date_from { get; set; }

        public int date_to { get; set; }

        public int person_id { get; set; }
    }

    public class PersonDegreesMap : EntityMap<PersonDegrees>
    {
        public PersonDegreesMap()
        {
            this.EntityName = "person_degrees";

            this.Map(f => f.degree_id).Column("degree_id")
                .Key()
                .ReadOnly()
                .OrderBy(Binarytree.Data.Enums.dbSortDirection.Asc);

            this.Map(f => f.degree_description).Column("degree_description");

            this.Map(f => f.school_name).Column("school_name");

            this.Map(f => f.date_from).Column("date_from");

            this.Map(f => f.date_to).Column("date_to");

            this.Map(f => f.person_id).Column("person_id");

            this.AutoMap();
        }
    }
}
