/*
 * Defines the transfer and view shapes used to present search categories as trees.
 * SearchCategoryNodeDTO and SearchCategoryTreeNode each nest lists of their own type, so one root
 * holds a whole subtree. The classes are plain data, so building the nesting and setting parent_id
 * are left to the caller. Some members differ in type from the SearchCategory entity: status is a
 * string here, and SearchCategoryTreeView holds the image as bytes. Copying between these shapes
 * and the entity therefore needs explicit conversion.
 */
using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs.Magazine
{
	public class SearchCategoryDTO
	{
		public List<SearchCategoryNodeDTO> categories { get; set; }
		
		public SearchCategoryDTO()
		{
		}
	}

	/// <summary>
	/// Node of a search category tree for transfer, carrying its own search items as well as child
	/// nodes.
	/// </summary>
	public class SearchCategoryNodeDTO
	{
		public int id { get; set; }
		public string code { get; set; }
		public string description { get; set; }
		public string image { get; set; }
		public int order { get; set; }
		public int parent_id { get; set; }
		/// <summary>
		/// Recursive list of child nodes; depth is unbounded, so code that walks it must stop on
		/// null or empty lists.
		/// </summary>
		public List<SearchCategoryNodeDTO> subcategories { get; set; }
		public List<SearchItemDTO> searchitems { get; set; }

		public SearchCategoryNodeDTO()
		{
		}
	}

	public class SearchItemDTO
	{
		public int id { get; set; }
		public int entity_id { get; set; }
		public int search_category_id { get; set; }
		public string entity_type { get; set; }
		public string entity_name { get; set; }
		public SearchItemDTO()
		{
		}
	}

	/// <summary>
	/// Root holder of the editable tree, a list of top-level SearchCategoryTreeNode items.
	/// </summary>
	public class SearchCategoryTree
	{
		public List<SearchCategoryTreeNode> nodes { get; set; }

		public SearchCategoryTree()
		{
		}
	}
	/// <summary>
	/// Flat view row of a category with a category_count and parent_id, from which a tree can be
	/// rebuilt.
	/// </summary>
	public class SearchCategoryTreeView
	{
		public int id { get; set; }

		public string code { get; set; }

		public string description { get; set; }

		public string comment { get; set; }

		/// <summary>
		/// The image is raw bytes here but a string in SearchCategory and SearchCategoryTreeNode.
		/// </summary>
		public byte[] image { get; set; }

		public int order { get; set; }

		public bool active { get; set; }

		public string status { get; set; }

		public string status_label { get; set; }

		public bool is_auto_publish { get; set; }

		public DateTime? auto_publish_date { get; set; }

		public bool is_auto_archive { get; set; }

		public DateTime? auto_archive_date { get; set; }

		public int rendering_layout_template_id { get; set; }

		public int category_count { get; set; }

		public int parent_id { get; set; }

		public int company_id { get; set; }

		public SearchCategoryTreeView()
		{
		}
	}

	/// <summary>
	/// Editable tree node whose folder and expanded flags sit next to the category columns and a
	/// recursive children list.
	/// </summary>
	public class SearchCategoryTreeNode
	{
		public int id { get; set; }

		public string code { get; set; }

		public string description { get; set; }

		public string comment { get; set; }

		public string image { get; set; }

		public int order { get; set; }

		public bool active { get; set; }

		/// <summary>
		/// status is a string in this shape, while SearchCategory stores it as an int.
		/// </summary>
		public string status { get; set; }

		public string status_label { get; set; }

		public bool is_auto_publish { get; set; }

		public DateTime? auto_publish_date { get; set; }

		public bool is_auto_archive { get; set; }

		public DateTime? auto_archive_date { get; set; }

		public int rendering_layout_template_id { get; set; }

		public int category_count { get; set; }

		public int parent_id { get; set; }

		public bool folder { get; set; }

		public bool expanded { get; set; }

		public List<SearchCategoryTreeNode> children { get; set; }

		public List<CategorySearchKeywordVM> SearchKeywords { get; set; }

		public SearchCategoryTreeNode()
		{
		}
	}

	/// <summary>
	/// Keyword row tied to a category by category_id, for display under a tree node.
	/// </summary>
	public class SearchCategorySearchKeywordTreeNode
	{
		public int id { get; set; }

		public int category_id { get; set; }

		public string description { get; set; }

		public SearchCategorySearchKeywordTreeNode()
		{
		}
	}
}
