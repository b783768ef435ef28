/*
 * Holds a product category row: its parent link, display order, publishing and archiving schedule,
 * layout and widget references, audit columns and image data. It can be rebuilt from
 * MyWalletProductCategoryDetail. That constructor and the detail's constructor taking this type
 * copy the same column set, so a round trip between the two keeps those columns.
 */
using System;
using System.Web;
using System.Runtime.Serialization.Json;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using BTInfra.Data;
using AutoMapper;


namespace SELMELIN.POCOs.MyWallet.Product.ProductVersion
{
	public class MyWalletProductCategory : IObjectWithState
    {
		
		[Key]
		public int id { get; set; } // Id (Primary key)
		public string description { get; set; } // description
		public int order { get; set; } // order
		public bool active { get; set; } // active
		/// <summary>
		/// parent_id refers to another category's id; the tree view models in this folder carry the
		/// same field so the hierarchy can be rebuilt.
		/// </summary>
		public int parent_id { get; set; } // parent_id
		public int status { get; set; } // status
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
		public byte[] file_data { get; set; } // file_data
		public string image { get; set; } // image

		[AutoMapper.IgnoreMap]
		public BTInfra.Data.State State { get; set; }


		public MyWalletProductCategory() { }

        /// <summary>
        /// Copies the persisted columns from the detail view model; the detail's status_label,
        /// attachmentId and keyword list have no column here and are dropped.
        /// </summary>
        public MyWalletProductCategory(MyWalletProductCategoryDetail data)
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
			// image is not assigned, so a category built this way has a null image even when the
			// detail carries one, while the raw file_data bytes do come across.
			file_data = data.file_data;
		}
	}

}
