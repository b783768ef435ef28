/*
 * Stores a notification category: a company-scoped title with audit columns, an is_deleted flag,
 * and an IObjectWithState State that IgnoreMap excludes from AutoMapper.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine
{
    public class NotificationCategory : IObjectWithState
	{
		[Key]
		public int id { get; set; }

		public string title { get; set; }

		public DateTime? create_date { get; set; }

		public int create_user { get; set; }

		public DateTime? last_update { get; set; }

		public int last_user { get; set; }

		public int company_id { get; set; }

		public bool is_deleted { get; set; }

		[IgnoreMap]
		public State State { get; set; }

		public NotificationCategory()
		{

		}
	}
}
