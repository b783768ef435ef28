/*
 * Shapes a product category for display and editing. MyWalletProductCategoryDetail adds a status
 * label, an attachment id and a list of search keywords to the stored columns. It can be built
 * from a MyWalletProductCategory, which in turn can be built from it. The keyword view model and
 * the order pair are plain carriers with only default constructors.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace SELMELIN.POCOs.MyWallet.Product.ProductVersion
{
    public class MyWalletProductCategoryDetail
    {
		public int id { get; set; } // Id (Primary key)
		public int parent_id { get; set; } // parent_id
		public string description { get; set; } // description
        public string image { get; set; } // image
		public int order { get; set; } // order
		public bool active { get; set; } // active
		public int status { get; set; } // status
        /// <summary>
        /// status_label sits beside the numeric status, and no constructor here fills it, so
        /// whoever builds the detail must set it.
        /// </summary>
        public string status_label { get; set; } // status_label
		public bool is_auto_publish { get; set; } // is_auto_publish
		public DateTime? auto_publish_date { get; set; } // auto_publish_date
		public bool is_auto_archive { get; set; } // is_auto_archive
		public DateTime? auto_archive_date { get; set; } // auto_archive_date
		public int rendering_layout_template_id { get; set; } // rendering_layout_template_id
		public int widget_id { get; set; } // widget_id
		public DateTime create_date { get; set; } // create_date
		public int create_user { get; set; } // create_user
		public DateTime last_update { get; set; } // last_update
		public int last_user { get; set; } // last_user
		public int company_id { get; set; } // company_id
		public bool is_deleted { get; set; } // is_deleted

		/// <summary>
		/// attachmentId and file_data relate to the category's image attachment; only file_data is
		/// copied from or to the entity.
		/// </summary>
		public int attachmentId { get; set; }
		public byte[] file_data { get; set; }

        /// <summary>
        /// This list has no initializer, so it stays null unless a caller assigns it; the
        /// entity-taking constructor below leaves it null.
        /// </summary>
        public List<MyWalletProductCategorySearchKeywordVM> MyWalletProductCategorySearchKeywords {get;set;}

        public MyWalletProductCategoryDetail() { }

        /// <summary>
        /// Copies the stored columns from the entity; image is not copied, so a detail built from
        /// an entity starts with a null image string.
        /// </summary>
        public MyWalletProductCategoryDetail(MyWalletProductCategory data)
        {
			id = data.id;
			parent_id = data.parent_id;
			description = data.description;
			order = data.order;
			active = data.active;
			status = data.status;
			is_auto_publish = data.is_auto_publish;
			auto_publish_date = data.auto_publish_date;
			is_auto_archive = data.is_auto_archive;
			auto_archive_date = data.auto_archive_date;
			rendering_layout_template_id = data.rendering_layout_template_id;
			widget_id = data.widget_id;
			create_date = data.create_date;			
			create_user = data.create_user;
			last_update = data.last_update;
			last_user = data.last_user;
			company_id = data.company_id;
			is_deleted = data.is_deleted;
			file_data = data.file_data;
		}
    }

	/// <summary>
	/// A reduced keyword view with an id, label, description and visibility flag; the detail's
	/// keyword list and each tree node's keyword list hold this type.
	/// </summary>
	public class MyWalletProductCategorySearchKeywordVM
	{
		public int id { get; set; }
		public string label { get; set; }
		public string description { get; set; }
		public bool visible { get; set; }

		public MyWalletProductCategorySearchKeywordVM() { }
	}

    /// <summary>
    /// Pairs two category ids with an order value for each, so one object carries the positions of
    /// both categories together.
    /// </summary>
    public class MyWalletProductCategoryOrder
    {
        public int firstMyWalletProductCategoryId { get; set; }
        public int secondMyWalletProductCategoryId { get; set; }
        public int firstMyWalletProductCategoryOrder { get; set; }
        public int secondMyWalletProductCategoryOrder { get; set; }

        public MyWalletProductCategoryOrder() { }

    }
}
