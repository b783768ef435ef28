/*
 * Holds an app's appearance and notification settings as a state-tracked database row, with
 * AppConfigurationSettingsDetail as the matching transfer shape. Each class has a constructor that
 * copies the other field by field, so data moves between entity and transfer object without a
 * mapper. The detail also carries three attachment ids that the entity lacks, while the entity's
 * display_image has no place in the detail.
 */
using System;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using BTInfra.Data;

namespace SELMELIN.POCOs.AppConfiguration
{
    public class AppConfigurationSettings : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public string colour { get; set; }
        public string font { get; set; }
        public string logo { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        
        public string app_icon { get; set; }
        
        public string app_display_name { get; set; }

        public string bottom_tab_icon { get; set; }

        public string bottom_tab_names { get; set; }

        public string server_key { get; set; }

        public string sender_id { get; set; }

        public bool active { get; set; }

        public Int32 min_favorite_pharmacy { get; set; }

        /// <summary>
        /// Neither copying constructor touches display_image, so a settings object built from a
        /// detail has it null.
        /// </summary>
        public byte[] display_image { get; set; }

        /// <summary>
        /// AutoMapper ignores State, and the copying constructor does not set it, so a new instance
        /// starts with the default State value.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public AppConfigurationSettings() { }

        /// <summary>
        /// Constructor for mapping between Dto and POCO 
        /// </summary>
        public AppConfigurationSettings(AppConfigurationSettingsDetail data)
        {
            // Plain field-by-field copy; create and update stamps and is_deleted pass through
            // unchanged rather than being refreshed.
            this.id = data.id;
            this.colour = data.colour;
            this.font = data.font;
            this.logo = data.logo;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.app_icon = data.app_icon;
            this.app_display_name = data.app_display_name;
            this.bottom_tab_icon = data.bottom_tab_icon;
            this.bottom_tab_names = data.bottom_tab_names;
            this.server_key = data.server_key;
            this.sender_id = data.sender_id;
            this.active = data.active;
            // A new column has to be added to both classes and to both constructors, or a round
            // trip silently drops it.
            this.min_favorite_pharmacy = data.min_favorite_pharmacy;
        }
    }

    /// <summary>
    /// Pöco created to be used in the Dto 
    /// </summary>
    public class AppConfigurationSettingsDetail
    {
        public int id { get; set; }
        public string colour { get; set; }
        public string font { get; set; }
        public string logo { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public string app_icon { get; set; }
        public string app_display_name { get; set; }
        public string bottom_tab_icon { get; set; }
        public string bottom_tab_names { get; set; }
        public string server_key { get; set; }
        public string sender_id { get; set; }
        public bool active { get; set; }
        /// <summary>
        /// The copying constructor below leaves these three ids at 0; they hold values only if
        /// assigned afterwards.
        /// </summary>
        public int attachmentId { get; set; }       //image
        public int attachmentId2 { get; set; }      //icon
        public int attachmentId3 { get; set; }      //bottom icon
        public Int32 min_favorite_pharmacy { get; set; }

        public AppConfigurationSettingsDetail() { }

        /// <summary>
        /// Constructor for mapping between Dto and POCO 
        /// </summary>
        public AppConfigurationSettingsDetail(AppConfigurationSettings data)
        {
            // Copies the same fields as the reverse constructor, so settings to detail and back
            // keeps everything except display_image and State.
            this.id = data.id;
            this.colour = data.colour;
            this.font = data.font;
            this.logo = data.logo;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.app_icon = data.app_icon;
            this.app_display_name = data.app_display_name;
            this.bottom_tab_icon = data.bottom_tab_icon;
            this.bottom_tab_names = data.bottom_tab_names;
            this.server_key = data.server_key;
            this.sender_id = data.sender_id;
            this.active = data.active;
            this.min_favorite_pharmacy = data.min_favorite_pharmacy;
        }
    }
}
