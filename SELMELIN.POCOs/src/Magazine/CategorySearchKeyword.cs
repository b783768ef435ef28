using AutoMapper;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine
{
	/// <summary>
	/// Join row between a category and a search keyword, kept per company.
	/// </summary>
	public class CategorySearchKeyword : IObjectWithState
	{
		[Key]
		public int id { get; set; }
		public int category_id { get; set; }
		public int search_keyword_id { get; set; }
		public DateTime? create_date { get; set; }
		public int create_user { get; set; }
		public DateTime? last_update { get; set; }
		public int last_user { get; set; }
		public int company_id { get; set; }
		public bool is_deleted { get; set; }

		[IgnoreMap]
		public State State { get; set; }
	}
}
