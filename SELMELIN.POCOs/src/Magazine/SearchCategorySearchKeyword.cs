/*
 * Links a search category to a search keyword by their ids, with audit columns, an is_deleted flag
 * and an IObjectWithState State that AutoMapper ignores.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine
{
	public class SearchCategorySearchKeyword : IObjectWithState
	{
		[Key]
		public int id { get; set; }
		public int search_category_id { get; set; }
		public int search_keyword_id { get; set; }
		public DateTime? create_date { get; set; }
		public int create_user { get; set; }
		public DateTime? last_update { get; set; }
		public int last_user { get; set; }
		public int company_id { get; set; }
		public bool is_deleted { get; set; }

		[IgnoreMap]
		public State State { get; set; }
		public SearchCategorySearchKeyword()
		{

		}
	}
}
