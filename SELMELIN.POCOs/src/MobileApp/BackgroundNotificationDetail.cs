/*
 * Detail form of a background notification. It adds a status label, an earliest start date, a
 * total count and the list of target audiences to the entity's fields. The second constructor
 * converts from the entity by copying the shared fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using System.Dynamic;

namespace SELMELIN.POCOs.MobileApp
{
    public class BackgroundNotificationDetail
    {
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
        public string status_label { get; set; }
        /// <summary>
        /// min_start_date is a non-nullable DateTime, unlike start_on, so it reads
        /// DateTime.MinValue when unset.
        /// </summary>
        public DateTime min_start_date { get; set; }
        public int total_count { get; set; }
        /// <summary>
        /// Each audience entry is the detail form, which carries a label not stored on the entity.
        /// </summary>
        public List<BackgroundNotificationTargetAudienceDetail> notification_target_audience { get; set; }

        public BackgroundNotificationDetail()
        {

        }
        /// <summary>
        /// Only the entity's fields are copied. After this constructor, status_label and
        /// notification_target_audience are null and min_start_date is DateTime.MinValue.
        /// </summary>
        public BackgroundNotificationDetail(BackgroundNotification model)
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
            this.total_count = model.total_count;
        }

    }
}
