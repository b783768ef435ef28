/*
 * Defines the stored search item, which places an entity in a search category, together with a
 * flat detail shape. The entity's two display names are excluded from AutoMapper through IgnoreMap
 * but are copied by its constructor from the detail. The conversion only goes from detail to
 * entity; no constructor builds a detail from an entity.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine
{
	public class SearchItem : IObjectWithState
	{
		[Key]
		public int id { get; set; }

		public int search_category_id { get; set; }

		public int entity_type_id { get; set; }

		public int entity_category_id { get; set; }

		public int entity_id { get; set; }

		public DateTime? create_date { get; set; }

		public int create_user { get; set; }

		public DateTime? last_update { get; set; }

		public int last_user { get; set; }

		public int company_id { get; set; }

		public bool is_deleted { get; set; }

		[IgnoreMap]
		public State State { get; set; }
        
		/// <summary>
		/// The two names are ignored by AutoMapper, so they are filled only through the detail
		/// constructor or by direct assignment.
		/// </summary>
		[IgnoreMap]
        public string entity_category_name { get; set; }

        [IgnoreMap]
        public string entity_name { get; set; }


        public SearchItem()
		{
		}

		/// <summary>
		/// Copies every member of the detail, including the two display names; null data throws.
		/// </summary>
		public SearchItem(SearchItemDetail data)
		{
			this.id = data.id;
			this.search_category_id = data.search_category_id;
			this.entity_type_id = data.entity_type_id;
			this.entity_category_id = data.entity_category_id;
			this.entity_category_name = data.entity_category_name;
			this.entity_id = data.entity_id;
			this.entity_name = data.entity_name;
			this.create_date = data.create_date;
			this.create_user = data.create_user;
			this.last_update = data.last_update;
			this.last_user = data.last_user;
			this.company_id = data.company_id;
			this.is_deleted = data.is_deleted;
		}
	}

	/// <summary>
	/// Detail shape with the same columns plus entity_category_name and entity_name, without State.
	/// </summary>
	public class SearchItemDetail
	{
		public int id { get; set; }
		public int search_category_id { get; set; }
		public int entity_type_id { get; set; }
		public int entity_category_id { get; set; }
		public string entity_category_name { get; set; }
		public int entity_id { get; set; }
		public string entity_name { get; set; }
		public DateTime? create_date { get; set; }
		public int create_user { get; set; }
		public DateTime? last_update { get; set; }
		public int last_user { get; set; }
		public int company_id { get; set; }
		public bool is_deleted { get; set; }

		public SearchItemDetail()
		{
		}
	}
}
