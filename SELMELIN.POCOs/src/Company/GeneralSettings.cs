/*
 * Maps a company's general settings, two team names and audit fields, onto
 * company_general_settings, keyed by company_id. GeneralSettingsViewModel carries page identifiers
 * and the settings as one string.
 */
using Binarytree.Data;
using Binarytree.Data.Mapping;
using System;

namespace SELMELIN.POCOs.Company
{
    public class GeneralSettings
    {
        public string team_name { get; set; }
        public string team_name_2 { get; set; }
        public int company_id { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
    }

    public class GeneralSettingsMap : EntityMap<GeneralSettings>
    {
        public GeneralSettingsMap()
        {
            EntityName = "company_general_settings";

            Map(f => f.team_name).Column("team_name");
            Map(f => f.team_name_2).Column("team_name_2");
            // company_id is the only key, so each company has at most one settings row.
            Map(f => f.company_id).Column("company_id").Key();
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");

            AutoMap();
        }
    }

    /// <summary>
    /// No map is defined for this type. general_settings is a single string, not a GeneralSettings
    /// object.
    /// </summary>
    public class GeneralSettingsViewModel
    {
        public string language { get; set; }
        public string pageid { get; set; }
        public string pagecode { get; set; }
        public string winid { get; set; }
        public int company_id { get; set; }
        public string general_settings { get; set; }
    }

}
