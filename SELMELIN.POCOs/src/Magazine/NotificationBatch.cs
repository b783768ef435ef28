/*
 * Defines the stored notification batch record and a wider detail shape that carries it together
 * with display and delivery figures. Hand-written copy constructors convert between the two. The
 * record implements IObjectWithState and uses IgnoreMap to keep its State and two display names
 * out of AutoMapper mappings. Each constructor copies only the columns both classes share. A round
 * trip therefore keeps those columns and loses anything that exists on one side only, such as
 * status_label, the audience counters, the target audience list and timezone_name.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine
{
	/// <summary>
	/// Persisted notification batch; the two constructors let it be built empty or filled from a
	/// NotificationBatchDetail.
	/// </summary>
	public class NotificationBatch : IObjectWithState
	{
		/// <summary>
		/// Marks id as the key property for components that read DataAnnotations.
		/// </summary>
		[Key]
		public int id { get; set; }

		public string title { get; set; }

		public int notification_category_id { get; set; }

		public string content { get; set; }

		public DateTime? start_on { get; set; }

		public DateTime? end_on { get; set; }

		public DateTime? sending_time { get; set; }

		public int status { get; set; }

		public DateTime? next_push_date { get; set; }

		public DateTime? create_date { get; set; }

		public int create_user { get; set; }

		public DateTime? last_update { get; set; }

		public int last_user { get; set; }

		public int company_id { get; set; }

		public bool is_deleted { get; set; }

		public int total_count { get; set; }

		public int entity_type { get; set; }

		public int entity_category_id { get; set; }

		public int timezone_id { get; set; }

		public int entity_id { get; set; }

		/// <summary>
		/// IgnoreMap keeps AutoMapper from mapping State, and neither constructor sets it, so a new
		/// instance keeps State at its default value until the caller assigns one.
		/// </summary>
		[IgnoreMap]
		public State State { get; set; }


		/// <summary>
		/// AutoMapper skips category_name, but the copy constructor fills it from the detail, so
		/// only the hand-written path carries it.
		/// </summary>
		[IgnoreMap]
		public string category_name { get; set; }

		/// <summary>
		/// Neither constructor fills timezone_name and AutoMapper skips it, so it stays null unless
		/// the caller sets it; only timezone_id travels between the two classes.
		/// </summary>
		[IgnoreMap]
		public string timezone_name { get; set; }


		public NotificationBatch()
		{

		}

		/// <summary>
		/// Copies every column the detail shares with the entity; model is dereferenced without a
		/// check, so passing null throws a NullReferenceException.
		/// </summary>
		public NotificationBatch(NotificationBatchDetail model)
		{
			this.id = model.id;
			this.title = model.title;
			this.notification_category_id = model.notification_category_id;
			this.category_name = model.category_name;
			this.content = model.content;
			this.start_on = model.start_on;
			this.end_on = model.end_on;
			this.sending_time = model.sending_time;
			this.status = model.status;
			this.next_push_date = model.next_push_date;
			this.create_date = model.create_date;
			this.create_user = model.create_user;
			this.last_update = model.last_update;
			this.last_user = model.last_user;
			this.company_id = model.company_id;
			this.is_deleted = model.is_deleted;
			this.total_count = model.total_count;
			this.entity_type = model.entity_type;
			this.entity_category_id = model.entity_category_id;
			this.entity_id = model.entity_id;
			this.timezone_id = model.timezone_id;
		}
	}

	/// <summary>
	/// Detail shape of a batch, with a status label, audience figures and the target audience list
	/// alongside the stored columns.
	/// </summary>
	public class NotificationBatchDetail
	{
		public int id { get; set; }

		public string title { get; set; }

		public int notification_category_id { get; set; }

		public string category_name { get; set; }

		public string content { get; set; }

		public DateTime? start_on { get; set; }

		public DateTime? end_on { get; set; }

		public DateTime? sending_time { get; set; }

		public int status { get; set; }

		public DateTime? next_push_date { get; set; }

		public string status_label { get; set; }

		public DateTime? create_date { get; set; }

		public int create_user { get; set; }

		public DateTime? last_update { get; set; }

		public int last_user { get; set; }

		public int company_id { get; set; }

		public bool is_deleted { get; set; }

		/// <summary>
		/// total_audience, received and read are long, unlike the int total_count, and no
		/// constructor here fills them, so they stay 0 unless set by the caller.
		/// </summary>
		public long total_audience { get; set; }

		public long received { get; set; }

		public long read { get; set; }

		public DateTime? min_start_date { get; set; }

		public int total_count { get; set; }

		public int entity_type { get; set; }

		public int entity_category_id { get; set; }

		public int entity_id { get; set; }

		public int timezone_id { get; set; }

		/// <summary>
		/// Both constructors leave this list null; callers must build it, for example from
		/// NotificationTargetAudience rows through the NotificationTargetAudienceDetail
		/// constructor.
		/// </summary>
		public List<NotificationTargetAudienceDetail> notification_target_audience { get; set; }

		public NotificationBatchDetail()
		{

		}

		/// <summary>
		/// Reverse copy of the entity constructor over the same column set; status_label, the
		/// counters, min_start_date and the audience list keep their defaults.
		/// </summary>
		public NotificationBatchDetail(NotificationBatch model)
		{
			this.id = model.id;
			this.title = model.title;
			this.notification_category_id = model.notification_category_id;
			this.category_name = model.category_name;
			this.content = model.content;
			this.start_on = model.start_on;
			this.end_on = model.end_on;
			this.sending_time = model.sending_time;
			this.status = model.status;
			this.next_push_date = model.next_push_date;
			this.create_date = model.create_date;
			this.create_user = model.create_user;
			this.last_update = model.last_update;
			this.last_user = model.last_user;
			this.company_id = model.company_id;
			this.is_deleted = model.is_deleted;
			this.total_count = model.total_count;
			this.entity_type = model.entity_type;
			this.entity_category_id = model.entity_category_id;
			this.entity_id = model.entity_id;
			this.timezone_id = model.timezone_id;
		}
	}
}
