/*
 * Describes a person record and binds it to the person entity. Person holds identity, contact,
 * account and activation data. Several of its timestamps are split into a DateTime date part and a
 * TimeSpan time part. PersonMap maps each of its 32 properties to the column of the same name,
 * with person_id as the read-only key carrying a descending sort, and calls AutoMap last. Other
 * maps in this namespace also name the person entity but bind narrower classes to it.
 */
namespace SELMELIN.POCOs.Profile
{
    using System;
    using System.Linq;
    using Binarytree.Data.Mapping;

    /// <summary>
    /// Each moment is kept as a pair: activation_date with activation_time, create_date with
    /// create_time, and last_update with last_time. A caller that needs one instant must combine
    /// the two halves, for example create_date.Date + create_time.
    /// </summary>
    public class Person
    {
        public string username { get; set; }
        public string email { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public int title { get; set; }
        public DateTime activation_date { get; set; }
        public string activation_code { get; set; }
        /// <summary>
        /// activated is an int, while is_public and windows_authentication are bools; nothing here
        /// limits which int values it may hold.
        /// </summary>
        public int activated { get; set; }
        public TimeSpan activation_time { get; set; }
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        public DateTime last_update { get; set; }
        public TimeSpan last_time { get; set; }
        /// <summary>
        /// birthdate is a string, so no date parsing or validation happens at this level.
        /// </summary>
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
        public bool windows_authentication { get; set; }
        public string address { get; set; }
        public string city { get; set; }
        public int country { get; set; }
        /// <summary>
        /// age is a separate int column, and nothing here derives it from birthdate, so the two
        /// values can disagree.
        /// </summary>
        public int age { get; set; }

    }

    public class PersonMap : EntityMap<Person>
    {
        public PersonMap()
        {
            this.EntityName = "person";

            // OrderBy(Descending, 0) attaches a descending sort on person_id to the key mapping.
            // The same call appears on the other person-based maps in this namespace, so keep them
            // in step when changing it.
            this.Map(f => f.person_id)
                .Column("person_id")
                .Key()
                .ReadOnly()
                .OrderBy(Binarytree.Data.Enums.dbSortDirection.Descending, 0);
            this.Map(f => f.username)
                .Column("username");
            this.Map(f => f.email)
                .Column("email");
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
            this.Map(f => f.windows_authentication)
                .Column("windows_authentication");
            this.Map(f => f.address)
                .Column("address");
            this.Map(f => f.city)
                .Column("city");
            this.Map(f => f.country)
                .Column("country");
            this.Map(f => f.age)
                .Column("age");
            // AutoMap is called after all 32 explicit mappings.
            AutoMap();
        }
    }
}
