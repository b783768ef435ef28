/*
 * Detail form of a notification audience entry, adding a display label to the entity's fields. The
 * second constructor converts from the entity by copying each shared field.
 */
using System;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using System.Dynamic;

namespace SELMELIN.POCOs.MobileApp
{
    public class BackgroundNotificationTargetAudienceDetail
    {
        public int id { get; set; }
        public int background_notification_id { get; set; }
        public int audience_type { get; set; }
        public int item_id { get; set; }
        /// <summary>
        /// label has no counterpart on the entity, so conversions in either direction do not carry
        /// it.
        /// </summary>
        public string label { get; set; }
        public DateTime? create_date { get; set; }
        public int create_user { get; set; }
        public DateTime? last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        public BackgroundNotificationTargetAudienceDetail()
        {

        }
        /// <summary>
        /// After this constructor, label is null.
        /// </summary>
        public BackgroundNotificationTargetAudienceDetail(BackgroundNotificationTargetAudience data)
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
