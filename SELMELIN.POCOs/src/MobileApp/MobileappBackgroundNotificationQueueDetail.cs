/*
 * Transfer types for the notification queue: the detail mirror of a queue entry with a converting
 * constructor, a paged result wrapper with a sync date and count, the per-notification DTO
 * returned to the app, and the paging input.
 */
using System;
using System.Collections.Generic;
using AutoMapper;
using System.Dynamic;


namespace SELMELIN.POCOs.MobileApp
{
    public class MobileappBackgroundNotificationQueueDetail
    {
        public int id { get; set; }
        public int person_id { get; set; }
        public string message { get; set; }
        public string data { get; set; }
        public bool is_read { get; set; }
        public int status { get; set; }
        public DateTime? create_date { get; set; }
        public int create_user { get; set; }
        public DateTime? last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public int background_notification_id { get; set; }


        public MobileappBackgroundNotificationQueueDetail()
        {
        }
        /// <summary>
        /// Copies every field of the entity. The two classes hold the same fields, so nothing is
        /// lost in either direction.
        /// </summary>
        public MobileappBackgroundNotificationQueueDetail(MobileappBackgroundNotificationQueue model)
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

    /// <summary>
    /// Wraps a page of notifications with the sync date and a count. The constructor sets nothing,
    /// so data is null until assigned.
    /// </summary>
    public class MobileappBackgroundNotificationData
    {
        public DateTime syncDate { get; set; }
        public int count { get; set; }
        public List<NotificationDTO> data { get; set; }
        public MobileappBackgroundNotificationData()
        {

        }
    }

    public class NotificationDTO
    {
        public int id { get; set; }
        public int person_id { get; set; }
        public string message { get; set; }
        public string data { get; set; }
        public bool is_read { get; set; }
        public int background_notification_id { get; set; }
        /// <summary>
        /// create_date is non-nullable here while the queue entity's is nullable, so filling it
        /// from an entity needs a value or a default.
        /// </summary>
        public DateTime create_date { get; set; }
        /// <summary>
        /// relative_time and code are text fields with no counterpart on the queue entry.
        /// </summary>
        public string relative_time { get; set; }
        public string code { get; set; }
    }

    public class InputNotificationDTO
    {
        /// <summary>
        /// create_date is a string, not a DateTime, so any date comparison needs it parsed first.
        /// page_size and page_no read 0 when not supplied.
        /// </summary>
        public string  create_date { get; set; }
        public int page_size { get; set; }
        public int page_no { get; set; }
    }
}
