using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;
using System;
using System.Linq;

namespace SELMELIN.POCOs.Authentication
{
    /// <summary>
    /// Class that defines Registration Company Team Entity in the database.
    /// </summary>
    public class RegistrationCompanyTeam
    {
        /// <summary>
        /// Key; read-only on insert and used for descending default ordering in the map.
        /// </summary>
        public int registration_company_team_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        /// <summary>
        /// Creation time of day is stored separately from create_date.
        /// </summary>
        public TimeSpan create_time { get; set; }
        public int registration_id { get; set; }
        public int registration_company_id { get; set; }

    }
    /// <summary>
    /// Class that maps the Registration Company Team POCO entity with the database.
    /// </summary>
    public class RegistrationCompanyTeamMap : EntityMap<RegistrationCompanyTeam>
    {
        /// <summary>
        /// Constructor of the RegistrationCompanyTeamMap class.
        /// </summary>
        public RegistrationCompanyTeamMap()
        {
            EntityName = "registration_company_team";

            // Key is excluded from inserts and sorted descending, so listings return the highest
            // ids first.
            Map(f => f.registration_company_team_id).Column("registration_company_team_id").Key().ReadOnly(dbCommandType.Insert, r => r.ToString()).OrderBy(Binarytree.Data.Enums.dbSortDirection.Desc);
            Map(f => f.code).Column("code");
            Map(f => f.description).Column("description");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_time).Column("create_time");
            Map(f => f.registration_id).Column("registration_id");
            Map(f => f.registration_company_id).Column("registration_company_id");

            // AutoMap runs after the explicit mappings; any property not listed above is left to
            // it.
            this.AutoMap();
        }
    }
}
