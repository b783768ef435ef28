/*
 * Defines the stored search category record and a detail shape for editing it. The detail adds a
 * status label, an attachment id and a keyword list. Copy constructors move the twenty shared
 * columns in both directions and never touch the detail-only members. Those members therefore stay
 * at their defaults after conversion and are lost on the way back to the entity. Two small view
 * models carry a keyword row for a category and a pair of categories with their order values.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine
{
	/// <summary>
	/// Persisted search category; parent_id links it to another category to form a hierarchy.
	/// </summary>
	public class SearchCategory : IObjectWithState
	{
		/// <summary>
		/// Marks id as the key property for components that read DataAnnotations.
		/// </summary>
		[Key]
		public int id { get; set; }

		public string code { get; set; }

		public string description { get; set; }

		public string comment { get; set; }

		public string image { get; set; }

		public int order { get; set; }

		public bool active { get; set; }

		public int parent_id { get; set; }

		public int status { get; set; }

		/// <summary>
		/// is_auto_publish and is_auto_archive each pair with a nullable date; the flags and dates
		/// are separate columns, so nothing here keeps a date set when its flag is true.
		/// </summary>
		public bool is_auto_publish { get; set; }

		public DateTime? auto_publish_date { get; set; }

		public bool is_auto_archive { get; set; }

		public DateTime? auto_archive_date { get; set; }

		public int rendering_layout_template_id { get; set; }

		/// <summary>
		/// Unlike most entities in this namespace, create_date and last_update are non-nullable
		/// DateTime, so an unset value is DateTime.MinValue rather than null.
		/// </summary>
		public DateTime create_date { get; set; }

		public int create_user { get; set; }

		public DateTime last_update { get; set; }

		public int last_user { get; set; }

		public int company_id { get; set; }

		public bool is_deleted { get; set; }

		/// <summary>
		/// IgnoreMap keeps State out of AutoMapper mappings; neither constructor sets it.
		/// </summary>
		[IgnoreMap]
		public State State { get; set; }

		public SearchCategory()
		{
			
		}

		/// <summary>
		/// Copies the shared columns from the detail; null data throws, and status_label,
		/// attachmentId and SearchKeywords are not carried over.
		/// </summary>
		public SearchCategory(SearchCategoryDetail data)   
		{
			this.id = data.id;
			this.parent_id = data.parent_id;
			this.code = data.code;
			this.description = data.description;
			this.comment = data.comment;
			this.image = data.image;
			this.order = data.order;
			this.active = data.active;
			this.status = data.status;
			this.is_auto_publish = data.is_auto_publish;
			this.auto_publish_date = data.auto_publish_date;
			this.is_auto_archive = data.is_auto_archive;
			this.auto_archive_date = data.auto_archive_date;
			this.rendering_layout_template_id = data.rendering_layout_template_id;
			this.create_date = data.create_date;
			this.create_user = data.create_user;
			this.last_update = data.last_update;
			this.last_user = data.last_user;
			this.company_id = data.company_id;
			this.is_deleted = data.is_deleted;
		}

	}

	/// <summary>
	/// Editable shape of a search category with extra members that exist only here.
	/// </summary>
	public class SearchCategoryDetail 
	{
		public int id { get; set; }
		
		public int parent_id { get; set; }
		
		public string code { get; set; }
		
		public string description { get; set; }
		
		public string comment { get; set; }
		
		public string image { get; set; }
		
		public int order { get; set; }
		
		public bool active { get; set; }
		
		public int status { get; set; }

		/// <summary>
		/// No constructor fills status_label; it stays null after conversion from the entity.
		/// </summary>
		public string status_label { get; set; }

		public bool is_auto_publish { get; set; }
		
		public DateTime? auto_publish_date { get; set; }
		
		public bool is_auto_archive { get; set; }
		
		public DateTime? auto_archive_date { get; set; }
		
		public int rendering_layout_template_id { get; set; }
		
		public DateTime create_date { get; set; }
		
		public int create_user { get; set; }
		
		public DateTime last_update { get; set; }
		
		public int last_user { get; set; }
		
		public int company_id { get; set; }
		
		public bool is_deleted { get; set; }
		
		/// <summary>
		/// attachmentId is not copied by either constructor, so it stays 0 after conversion.
		/// </summary>
		public int attachmentId { get; set; }
		
		/// <summary>
		/// SearchKeywords stays null after the constructor from the entity; callers fill it
		/// separately.
		/// </summary>
		public List<SearchCategorySearchKeywordVM> SearchKeywords { get; set; }

		public SearchCategoryDetail()
		{
			
		}

		/// <summary>
		/// Mirror of the entity constructor over the same twenty columns.
		/// </summary>
		public SearchCategoryDetail(SearchCategory data)
		{
			this.id = data.id;
			this.parent_id = data.parent_id;
			this.code = data.code;
			this.description = data.description;
			this.comment = data.comment;
			this.image = data.image;
			this.order = data.order;
			this.active = data.active;
			this.status = data.status;
			this.is_auto_publish = data.is_auto_publish;
			this.auto_publish_date = data.auto_publish_date;
			this.is_auto_archive = data.is_auto_archive;
			this.auto_archive_date = data.auto_archive_date;
			this.rendering_layout_template_id = data.rendering_layout_template_id;
			this.create_date = data.create_date;
			this.create_user = data.create_user;
			this.last_update = data.last_update;
			this.last_user = data.last_user;
			this.company_id = data.company_id;
			this.is_deleted = data.is_deleted;
		}
	}

	/// <summary>
	/// Keyword entry as shown for a category, with a visible flag alongside its label and
	/// description.
	/// </summary>
	public class SearchCategorySearchKeywordVM
	{
		public int id { get; set; }
		public string label { get; set; }
		public string description { get; set; }
		public bool visible { get; set; }

		public SearchCategorySearchKeywordVM()
		{
		}
	}
	
	/// <summary>
	/// Carries two category ids and an order value for each, so one request can describe the
	/// positions of both categories.
	/// </summary>
	public class SearchCategoryOrder
	{
		public int firstSearchCategoryId { get; set; }
		
		public int secondSearchCategoryId { get; set; }
		
		public int firstSearchCategoryOrder { get; set; }
		
		public int secondSearchCategoryOrder { get; set; }
		public SearchCategoryOrder()
		{
			
		}
	}
}
