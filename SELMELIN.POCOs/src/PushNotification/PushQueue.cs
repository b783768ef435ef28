/*
 * Models queued push notifications in three shapes. PushQueue is the stored row, keyed by a 64-bit
 * id and carrying a State for the BTInfra data layer. PushQueueDetail mirrors it with an added
 * device_token, and PushQueueDTO is a reduced view with a name and delivery flags. The two copy
 * constructors move every shared field between PushQueue and PushQueueDetail, so a new field must
 * go into both classes and both constructors or it is lost on conversion.
 */
using System;
using System.ComponentModel.DataAnnotations;
using BTInfra.Data;
using AutoMapper;


namespace SELMELIN.POCOs.PushNotification
{
    public class PushQueue : IObjectWithState
    { 
        [Key]
        public Int64 id { get; set; }
        public int notification_id { get; set; }
        public int user_device_id { get; set; }
        /// <summary>
        /// sent_date is nullable and separate from is_sent, is_received and is_read. Nothing here
        /// keeps these flags, status and the date consistent with one another.
        /// </summary>
        public DateTime? sent_date { get; set; }
        public string message_json { get; set; }
        public string data_json { get; set; }
        public int status { get; set; }
        public bool is_sent { get; set; }
        public bool is_received { get; set; }
        public bool is_read { get; set; }
        public string error_message { get; set; }
        public DateTime? create_date { get; set; }
        public int create_user { get; set; }
        public DateTime? last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        /// <summary>
        /// AutoMapper skips this field because of [IgnoreMap], and neither constructor copies it,
        /// so it keeps its default after conversion.
        /// </summary>
        [IgnoreMap]public State State { get; set; }

        public PushQueue() { }
        public PushQueue(PushQueueDetail data) 
        {
            id = data.id;
            notification_id = data.notification_id;
            user_device_id = data.user_device_id;
            sent_date = data.sent_date;
            message_json = data.message_json;
            data_json = data.data_json;
            status = data.status;
            is_sent = data.is_sent;
            is_received = data.is_received;
            is_read = data.is_read;
            error_message = data.error_message;
            create_date = data.create_date;
            create_user = data.create_user;
            last_update = data.last_update;
            last_user = data.last_user;
            company_id = data.company_id;
            is_deleted = data.is_deleted;

        }
    }

    public  class PushQueueDetail 
    {
        public Int64 id { get; set; }
        public int notification_id { get; set; }
        public int user_device_id { get; set; }
        /// <summary>
        /// device_token has no counterpart on PushQueue. Building a detail from a row leaves it
        /// null, and converting back drops it.
        /// </summary>
        public string device_token { get; set; }
        public DateTime? sent_date { get; set; }
        public string message_json { get; set; }
        public string data_json { get; set; }
        public int status { get; set; }
        public bool is_sent { get; set; }
        public bool is_received { get; set; }
        public bool is_read { get; set; }
        public string error_message { get; set; }
        public DateTime? create_date { get; set; }
        public int create_user { get; set; }
        public DateTime? last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public PushQueueDetail() { }
        /// <summary>
        /// data must be non-null. Each shared field is copied by plain assignment, and State is not
        /// part of the detail.
        /// </summary>
        public PushQueueDetail(PushQueue data)
        {
            this.id = data.id;
            this.notification_id = data.notification_id;
            this.user_device_id = data.user_device_id;
            this.sent_date = data.sent_date;
            this.message_json = data.message_json;
            this.data_json = data.data_json;
            this.status = data.status;
			this.is_sent = data.is_sent;
            this.is_received = data.is_received;
            this.is_read = data.is_read;
            this.error_message = data.error_message;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }

    }

	public class PushQueueDTO
	{

		public string name { get; set; }		
		/// <summary>
		/// Unlike the nullable sent_date on PushQueue, this one is a non-nullable DateTime, so an
		/// unset value reads as DateTime.MinValue.
		/// </summary>
		public DateTime sent_date { get; set; }
        public bool is_sent { get; set; }
        public bool is_received { get; set; }
        public bool is_read { get; set; }
	}
}
