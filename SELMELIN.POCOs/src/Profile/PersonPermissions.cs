/*
 * Links a person_id to a company_id, along with a user type, a license type, a subscription id and
 * an active flag. PersonPermissionsMap binds every property to the same-named column of
 * person_permissions, with permission_id as the read-only key. AutoMap is called after the
 * explicit mappings.
 */
namespace SELMELIN.POCOs.Profile
{
    using System;
    using Binarytree.Data.Mapping;

    public class PersonPermissions
    {
        public int permission_id { get; set; }
        public int person_id { get; set; }
        public int company_id { get; set; }
        public int user_type { get; set; }
        public int license_type { get; set; }
        /// <summary>
        /// active is a bool, so a row is either on or off; any history of changes lives only in
        /// last_update and last_user.
        /// </summary>
        public bool active { get; set; }
        public int company_subscription_id { get; set; }
        public DateTime last_update { get; set; }
        /// <summary>
        /// last_user is an int here, while Person and ImportUsersEntry store last_user as a string,
        /// so values can't be copied between them without conversion.
        /// </summary>
        public int last_user { get; set; }
    }
    public class PersonPermissionsMap : EntityMap<PersonPermissions>
    {
        public PersonPermissionsMap()
        {
            this.EntityName = "person_permissions";

            this.Map(f => f.permission_id)
                .Column("permission_id")
                .Key()
                .ReadOnly();
            this.Map(f => f.person_id)
                .Column("person_id");
            this.Map(f => f.company_id)
                .Column("company_id");
            this.Map(f => f.user_type)
                .Column("user_type");
            this.Map(f => f.license_type)
                .Column("license_type");
            this.Map(f => f.active)
                .Column("active");
            this.Map(f => f.company_subscription_id)
                .Column("company_subscription_id");
            this.Map(f => f.last_update)
                .Column("last_update");
            this.Map(f => f.last_user)
                .Column("last_user");
            AutoMap();
        }
    }
}
