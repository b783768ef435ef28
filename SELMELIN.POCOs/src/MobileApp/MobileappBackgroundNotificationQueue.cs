/*
 * Persisted queue entry that delivers a notification message to one person. It holds a read flag,
 * status, audit columns and a link back to the background notification, plus a tracking State that
 * AutoMapper skips. It is built from its detail form by copying each field.
 */
using System;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

namespace SELMELIN.POCOs.MobileApp
{
    public class MobileappBackgroundNotificationQueue : BTInfra.Data.IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int person_id { get; set; }
        public string message { get; set; }
        /// <summary>
        /// data is plain text kept alongside message; no structure is imposed on it here.
        /// </summary>
        public string data { get; set; }
        /// <summary>
        /// is_read and status are separate fields, so marking an entry read does not by itself
        /// change status.
        /// </summary>
        public bool is_read { get; set; }
        public int status { get; set; }
        public DateTime? create_date { get; set; }
        public int create_user { get; set; }
        public DateTime? last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public int background_notification_id { get; set; }
        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }

        public MobileappBackgroundNotificationQueue()
        {
        }
        public MobileappBackgroundNotificationQueue(MobileappBackgroundNotificationQueueDetail model)
        {
            this.id = model.id;
            this.person_id = model.person_id;
            this.message = model.message;
            this.data = model.data;
            this.is_read = model.is_read;
            this.background_notification_id = model.background_notification_id;
            this.status = model.status;
            this.create_date = model.create_date;
            this.create_user = model.create_user;
            this.last_update = model.last_update;
            this.last_user = model.last_user;
            this.company_id = model.company_id;
            this.is_deleted = model.is_deleted;
            this.background_notification_id = model.background_notification_id;
        }
    }
}
