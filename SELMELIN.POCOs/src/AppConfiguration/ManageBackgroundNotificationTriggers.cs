/*
 * Describes a background notification trigger by its title and on/off status, plus audit and
 * soft-delete fields. The entity carries a change-tracking State, and the Detail class is the
 * plain transfer shape. Each class can be built from the other by copying all nine shared fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using BTInfra.Data;

namespace SELMELIN.POCOs.AppConfiguration
{
    public class ManageBackgroundNotificationTriggers : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public string notification_title { get; set; }
        public bool status { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        /// <summary>
        /// Excluded from AutoMapper, so a mapped or copied trigger keeps its own State.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public ManageBackgroundNotificationTriggers() { }

        /// <summary>
        /// constructor
        /// </summary>
        public ManageBackgroundNotificationTriggers(ManageBackgroundNotificationTriggersDetail data)
        {
            // All nine fields are copied one to one, so a trigger to detail to trigger round trip
            // loses nothing but State.
            this.id = data.id;
            this.notification_title = data.notification_title;
            this.status = data.status;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    /// <summary>
    /// wrapper Poco
    /// </summary>
    public class ManageBackgroundNotificationTriggersDetail
    {
        public int id { get; set; }
        public string notification_title { get; set; }
        public bool status { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        public ManageBackgroundNotificationTriggersDetail() { }

        /// <summary>
        /// constructor
        /// </summary>
        public ManageBackgroundNotificationTriggersDetail(ManageBackgroundNotificationTriggers data)
        {
            // Mirrors the entity's constructor field for field; add any new column to both
            // constructors.
            this.id = data.id;
            this.notification_title = data.notification_title;
            this.status = data.status;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }
}
