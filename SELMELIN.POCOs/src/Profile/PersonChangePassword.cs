/*
 * Records one password-change entry for a person and binds its five properties to the same-named
 * columns of person_change_password. change_id is the read-only key and carries a descending sort.
 * The creation moment is split into a DateTime date and a TimeSpan time, as in Person.
 */
namespace SELMELIN.POCOs.Profile
{
    using System;
    using System.Linq;
    using Binarytree.Data.Mapping;
    
    public class PersonChangePassword
    {
        public int change_id { get; set; }
        public int person_id { get; set; }
        /// <summary>
        /// A bool column, so each entry holds only two states.
        /// </summary>
        public bool changed { get; set; }
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
    }


    public class PersonChangePasswordMap : EntityMap<PersonChangePassword>
    {
        public PersonChangePasswordMap()
        {
            this.EntityName = "person_change_password";

            this.Map(f => f.change_id)
                .Column("change_id")
                .Key()
                .ReadOnly()
                .OrderBy(Binarytree.Data.Enums.dbSortDirection.Descending, 0);
            this.Map(f => f.person_id)
                .Column("person_id");
            this.Map(f => f.changed)
                .Column("changed");
            this.Map(f => f.create_date)
                .Column("create_date");
            this.Map(f => f.create_time)
                .Column("create_time");
            AutoMap();
        }
    }
}
