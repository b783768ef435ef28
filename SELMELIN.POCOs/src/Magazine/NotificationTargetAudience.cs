/*
 * Defines the stored target audience row of a notification and a detail shape that adds a label.
 * Copy constructors convert between them in each direction. Each constructor copies id,
 * notification_id, audience_type, item_id, the audit columns, company_id and is_deleted. As a
 * result, label is dropped when going to the entity and stays null when coming back. State is
 * excluded from AutoMapper, and neither constructor sets it.
 */
using AutoMapper;
using BTInfra.Data;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine
{
	/// <summary>
	/// One audience entry of a notification; notification_id links it to its batch and item_id is
	/// read according to audience_type.
	/// </summary>
	public class NotificationTargetAudience : IObjectWithState
	{
		[Key]
		public int id { get; set; }

		public int notification_id { get; set; }

		public int audience_type { get; set; }

		public int item_id { get; set; }

		public DateTime? create_date { get; set; }

		public int create_user { get; set; }

		public DateTime? last_update { get; set; }

		public int last_user { get; set; }

		public int company_id { get; set; }

		public bool is_deleted { get; set; }

		[IgnoreMap]
		public State State { get; set; }

        public NotificationTargetAudience()
		{

		}

		/// <summary>
		/// Builds the entity from a detail; data is dereferenced directly, so null input throws.
		/// </summary>
		public NotificationTargetAudience(NotificationTargetAudienceDetail data)
		{
			this.id = data.id;
			this.notification_id  = data.notification_id;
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

	public class NotificationTargetAudienceDetail
	{
		public int id { get; set; }

		public int notification_id { get; set; }

		public int audience_type { get; set; }

		public int item_id { get; set; }

		/// <summary>
		/// Only the detail has label, and the constructor from the entity leaves it null.
		/// </summary>
		public string label { get; set; }

		public DateTime? create_date { get; set; }

		public int create_user { get; set; }

		public DateTime? last_update { get; set; }

		public int last_user { get; set; }

		public int company_id { get; set; }

		public bool is_deleted { get; set; }

		public NotificationTargetAudienceDetail()
		{

		}

		public NotificationTargetAudienceDetail(NotificationTargetAudience data)
		{
			this.id = data.id;
			this.notification_id = data.notification_id;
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
