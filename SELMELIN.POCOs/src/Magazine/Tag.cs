/*
 * Defines the stored tag and two detail shapes. Tag is built from EventTagDetail, which has the
 * same eight columns with non-nullable dates, so the copy is one to one apart from State.
 * MagEventTagDetail adds tag_id, label and is_new, and no constructor here converts it to or from
 * Tag.
 */
using AutoMapper;

using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine
{
	public class Tag : IObjectWithState
	{
		[Key]
		public int id { get; set; }
		public string description { get; set; }
		public DateTime create_date { get; set; }
		public int create_user { get; set; }
		public DateTime last_update { get; set; }
		public int last_user { get; set; }
		public int company_id { get; set; }
		public bool is_deleted { get; set; }

		[IgnoreMap]
		public State State { get; set; }

		public Tag()
		{
		}

		/// <summary>
		/// Copies each column of EventTagDetail; null data throws, and State is left at its
		/// default.
		/// </summary>
		public Tag(EventTagDetail data)
		{
			this.id = data.id;
			this.description = data.description;
			this.create_date = data.create_date;
			this.create_user = data.create_user;
			this.last_update = data.last_update;
			this.last_user = data.last_user;
			this.company_id = data.company_id;
			this.is_deleted = data.is_deleted;
		}
	}

	public class EventTagDetail
	{
		public int id { get; set; }
		public string description { get; set; }
		public DateTime create_date { get; set; }
		public int create_user { get; set; }
		public DateTime last_update { get; set; }
		public int last_user { get; set; }
		public int company_id { get; set; }
		public bool is_deleted { get; set; }

		public EventTagDetail()
		{
		}
	}

	/// <summary>
	/// Richer tag shape with its own id plus tag_id, a label and an is_new flag; callers map it by
	/// hand.
	/// </summary>
	public class MagEventTagDetail
	{
		public int id { get; set; }
		public int tag_id { get; set; }
		public string label { get; set; }
		public string description { get; set; }
		public bool is_new { get; set; }
		public DateTime create_date { get; set; }
		public int create_user { get; set; }
		public DateTime last_update { get; set; }
		public int last_user { get; set; }
		public int company_id { get; set; }
		public bool is_deleted { get; set; }

		public MagEventTagDetail()
		{
		}
	}
}
