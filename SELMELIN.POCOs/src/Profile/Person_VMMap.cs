/*
 * Binds the Person_VM type, which is distinct from PersonVM, to columns named after its
 * properties. Person_VMMap sets EntityName to an empty string rather than person. It then maps
 * person_id as the read-only key with a descending sort and maps the remaining fields one by one.
 * These include user_islockedout and user_lastlockoutdate, which neither Person nor PersonVM has.
 * AutoMap runs after all the explicit mappings.
 */
using System.Linq;
using System.Linq.Expressions;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs.Profile
{
    /// <summary>
    /// Covers the same columns as PersonMap plus the two user_ lockout columns. When PersonMap
    /// gains or renames a column, compare this list with it.
    /// </summary>
    public class Person_VMMap : EntityMap<Person_VM>
    {

        public Person_VMMap()
        {
            // Every other map in this namespace sets a named entity; this one sets EntityName to
            // an empty string.
            this.EntityName = "";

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
            // These two lockout columns appear in no other map in this namespace.
            this.Map(f => f.user_islockedout)
                .Column("user_islockedout");
            this.Map(f => f.user_lastlockoutdate)
                .Column("user_lastlockoutdate");
            this.Map(f => f.address)
                .Column("address");
            this.Map(f => f.city)
                .Column("city");
            this.Map(f => f.age)
                .Column("age");
            this.Map(f => f.country)
                .Column("country");
            AutoMap();
        }
    }
}
