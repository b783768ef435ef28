using Binarytree.Data.Mapping;
using Binarytree.Data;
using Binarytree.Data.Enums;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Knockout;

/*
    * USE THIS SEPARATELY FOR BINARYTREE DATA OBJECTS
    * DO NOT USE THIS FOR EXTERNAL KNOCKOUT OBJECTS
    * THIS MAPPING IS NECESSARY IF THE SQL FIELDS ARE DIFFERENT FROM THE POCO FIELDS
    * ONLY PLACE THE FIELDS WHICH ARE DIFFERENT IN THIS DEFINITION - OTHERWISE AUTOMAP
    */

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Per-company settings for the oil pages. The two edit windows and the decimal precision are
    /// plain ints, so no range or unit is enforced here.
    /// </summary>
    public class RalreTroSettings
    {
        public int settings_id { get; set; }
        public int company_id { get; set; }
        public string input_currency { get; set; }
        public int platts_edit_time_window { get; set; }
        public int results_decimal_precision { get; set; }
        public int admin_edit_time_window { get; set; }
        /// <summary>
        /// platt_files_mandatory and bypass_restrictions default to false when a new instance is
        /// built, until they are loaded from the table.
        /// </summary>
        public bool platt_files_mandatory { get; set; }
        public bool bypass_restrictions { get; set; }

        public RalreTroSettings()
        {
        }
    }

    /// <summary>
    /// Maps RalreTroSettings onto the company settings table. Column names match the property names
    /// one to one.
    /// </summary>
    public class RalreTroSettingsMap : EntityMap<RalreTroSettings>
    {
        public RalreTroSettingsMap()
        {
            EntityName = "company_ralretro_settings";

            #region manual setting required when your field is named differently somewhere
            // settings_id is the key, marked ReadOnly with dbCommandType.None like the other keys
            // in this set.
            Map(f => f.settings_id).Column("settings_id").Key().ReadOnly(dbCommandType.None);
            Map(f => f.company_id).Column("company_id");
            Map(f => f.input_currency).Column("input_currency");
            Map(f => f.platts_edit_time_window).Column("platts_edit_time_window");
            Map(f => f.results_decimal_precision).Column("results_decimal_precision");
            Map(f => f.admin_edit_time_window).Column("admin_edit_time_window");
            Map(f => f.platt_files_mandatory).Column("platt_files_mandatory");
            Map(f => f.bypass_restrictions).Column("bypass_restrictions");
            // Runs after the explicit maps, so it only picks up properties not listed above. It
            // adds none here, since every property is already listed.
            AutoMap(); //automatically pop in the remainders of the fields using camelcase2snakecase rule - otherwise fieldnames will be the same as the attribute names we've chosen in the poco
            #endregion
        }
    }
}
