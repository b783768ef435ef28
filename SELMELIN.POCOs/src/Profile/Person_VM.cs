/*
 * Defines PersonVM, a person view bound to the person entity that copies most of Person and adds
 * role_id. Compared with Person, it has no email, windows_authentication, address, city, country
 * or age. PersonVMMap maps each of its 27 properties to the same-named column. It marks person_id
 * as the read-only key with a descending sort and calls AutoMap last.
 */
namespace SELMELIN.POCOs.Profile
{
    using System;
    using System.Linq;
    using Binarytree.Data.Mapping;

    /// <summary>
    /// Timestamps keep Person's split layout, a DateTime date plus a TimeSpan time for each event,
    /// so matching fields can be copied across one by one.
    /// </summary>
    public class PersonVM
    {
        public string username { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public int title { get; set; }
        public DateTime activation_date { get; set; }
        public string activation_code { get; set; }
        public int activated { get; set; }
        public TimeSpan activation_time { get; set; }
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        public DateTime last_update { get; set; }
        public TimeSpan last_time { get; set; }
        public string birthdate { get; set; }
        public string google_account { get; set; }
        public string msn_account { get; set; }
        public string facebook_account { get; set; }
        public int gender { get; set; }
        public string mobile { get; set; }
        public string phone { get; set; }
        public int person_id { get; set; }
        public string personal_description { get; set; }
        public string preferred_lang { get; set; }
        public bool is_public { get; set; }
        public string last_user { get; set; }
        public string employee_code { get; set; }
        public string pin_code { get; set; }
        /// <summary>
        /// role_id is the only property here that Person lacks.
        /// </summary>
        public int role_id { get; set; }
    }

    public class PersonVMMap : EntityMap<PersonVM>
    {
        public PersonVMMap()
        {
            // Shares the person entity name with PersonMap, PersonProfileMap and
            // PersonForSerializingMuchDataMap, so renaming a column here means checking those maps
            // too.
            this.EntityName = "person";

            this.Map(f => f.person_id)
                .Column("person_id")
                .Key()
                .ReadOnly()
                .OrderBy(Binarytree.Data.Enums.dbSortDirection.Descending, 0);
            this.Map(f => f.username)
                .Column("username");
            this.Map(f => f.first_name)
                .Column("first_name");
            this.Map(f => f.last_name)
                .Column("last_name");
            this.Map(f => f.title)
                .Column("title");
            this.Map(f => f.activation_date)
                .Column("activation_date");
            this.Map(f => f.activation_code)
                .Column("activation_code");
            this.Map(f => f.activated)
                .Column("activated");
            this.Map(f => f.activation_time)
                .Column("activation_time");
            this.Map(f => f.create_date)
                .Column("create_date");
            this.Map(f => f.create_time)
                .Column("create_time");
            this.Map(f => f.last_update)
                .Column("last_update");
            this.Map(f => f.last_time)
                .Column("last_time");
            this.Map(f => f.birthdate)
                .Column("birthdate");
            this.Map(f => f.google_account)
                .Column("google_account");
            this.Map(f => f.msn_account)
                .Column("msn_account");
            this.Map(f => f.facebook_account)
                .Column("facebook_account");
            this.Map(f => f.gender)
                .Column("gender");
            this.Map(f => f.mobile)
                .Column("mobile");
            this.Map(f => f.phone)
                .Column("phone");
            this.Map(f => f.personal_description)
                .Column("personal_description");
            this.Map(f => f.preferred_lang)
                .Column("preferred_lang");
            this.Map(f => f.is_public)
                .Column("is_public");
            this.Map(f => f.last_user)
                .Column("last_user");
            this.Map(f => f.employee_code)
                .Column("employee_code");
            this.Map(f => f.pin_code)
                .Column("pin_code");
            // Binds role_id to a role_id column under the person entity; PersonMap has no mapping
            // for this column.
            this.Map(f => f.role_id)
                .Column("role_id");
            AutoMap();
        }
    }
}
