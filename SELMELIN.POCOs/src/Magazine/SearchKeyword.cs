/*
 * Defines a stored search keyword and its detail shape. The entity's audit dates are nullable,
 * while the detail's are not. Only a detail-to-entity constructor exists; it copies all eight
 * columns and leaves State at its default.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine
{
	public class SearchKeyword : IObjectWithState
	{
		[Key]
		public int id { get; set; }
		public string description { get; set; }
		public DateTime? create_date { get; set; }
		public int create_user { get; set; }
		public DateTime? last_update { get; set; }
		public int last_user { get; set; }
		public int company_id { get; set; }
		public bool is_deleted { get; set; }

		[IgnoreMap]
		public State State { get; set; }

		public SearchKeyword()
		{
		}

		/// <summary>
		/// Because the detail dates are non-nullable, the copied create_date and last_update always
		/// have a value; an unset detail date arrives as DateTime.MinValue rather than null.
		/// </summary>
		public SearchKeyword(SearchKeywordDetail data)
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

	public class SearchKeywordDetail
	{
		public int id { get; set; }
		public string description { get; set; }
		/// <summary>
		/// Non-nullable here, unlike the nullable columns on SearchKeyword.
		/// </summary>
		public DateTime create_date { get; set; }
		public int create_user { get; set; }
		public DateTime last_update { get; set; }
		public int last_user { get; set; }
		public int company_id { get; set; }
		public bool is_deleted { get; set; }

		public SearchKeywordDetail()
		{
		}
	}
}
