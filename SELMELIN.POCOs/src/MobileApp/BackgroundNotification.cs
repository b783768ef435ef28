/*
 * Persisted background notification entity with a key, audit columns and a tracking State. It can
 * be built from a BackgroundNotificationDetail by copying the shared fields, and the detail class
 * has the reverse constructor.
 */
using System;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

namespace SELMELIN.POCOs.MobileApp
{
    public class BackgroundNotification : BTInfra.Data.IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public string title { get; set; }
        public string content { get; set; }
        public int entity_type { get; set; }
        public int entity_category_id { get; set; }
        public int entity_id { get; set; }
        public DateTime? start_on { get; set; }
        public int status { get; set; }
        public DateTime? create_date { get; set; }
        public int create_user { get; set; }
        public DateTime? last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        /// <summary>
        /// AutoMapper mappings skip State and total_count, so those two must be assigned by hand.
        /// </summary>
        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }
        [IgnoreMap]
        public int total_count { get; set; }

        public BackgroundNotification()
        {

        }
        /// <summary>
        /// Copies every field the entity has. Detail-only fields such as status_label,
        /// min_start_date and notification_target_audience are not carried over.
        /// </summary>
        public BackgroundNotification(BackgroundNotificationDetail model)
        {
            this.id = model.id;
            this.title = model.title;
            this.content = model.content;
            this.entity_type = model.entity_type;
            this.entity_category_id = model.entity_category_id;
            this.entity_id = model.entity_id;
            this.start_on = model.start_on;
            this.status = model.status;
            this.create_date = model.create_date;
            this.create_user = model.create_user;
            this.last_update = model.last_update;
            this.last_user = model.last_user;
            this.company_id = model.company_id;
            this.is_deleted = model.is_deleted;
            // total_count is copied here even though mapping ignores it, so the count survives
            // this conversion.
            this.total_count = model.total_count;
        }
    }
}
