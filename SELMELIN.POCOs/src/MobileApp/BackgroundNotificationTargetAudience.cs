/*
 * Persisted link from a background notification to one audience item, identified by
 * background_notification_id, audience_type and item_id. It carries audit columns and a tracking
 * State that AutoMapper skips, and is built from the detail form by copying each shared field.
 */
using System;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

namespace SELMELIN.POCOs.MobileApp
{
    public class BackgroundNotificationTargetAudience : BTInfra.Data.IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int background_notification_id { get; set; }
        public int audience_type { get; set; }
        public int item_id { get; set; }
        public DateTime? create_date { get; set; }
        public int create_user { get; set; }
        public DateTime? last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }

        public BackgroundNotificationTargetAudience()
        {

        }

        /// <summary>
        /// The detail's label has no column on the entity and is dropped here.
        /// </summary>
        public BackgroundNotificationTargetAudience(BackgroundNotificationTargetAudienceDetail data)
        {
            this.id = data.id;
            this.background_notification_id = data.background_notification_id;
            this.audience_type = data.audience_type;
            this.item_id = data.item_id;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }
}
