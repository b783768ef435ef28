/*
 * Models the product category hierarchy for display. MyWalletProductCategoryTree holds a list of
 * nodes, each of which nests its own children. MyWalletProductCategoryTreeView is a flat row
 * carrying a parent_id, from which such a tree can be assembled, together with child category and
 * product counts.
 */
using System;
using System.Web;
using System.Runtime.Serialization.Json;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using System.Collections.Generic;


namespace SELMELIN.POCOs.MyWallet.Product.ProductVersion
{
    public class MyWalletProductCategoryTree
    {

        /// <summary>
        /// Null until assigned, since there is no initializer; deeper levels hang off each node's
        /// children rather than this list.
        /// </summary>
        public List<MyWalletProductCategoryTreeNode> nodes { get; set; } // nodes

        public MyWalletProductCategoryTree() { }
    }

	public class MyWalletProductCategoryTreeView
	{
		public int id { get; set; } // id
        public string description { get; set; } // description
		/// <summary>
		/// Here image is raw bytes, whereas the tree node carries it as a string, so moving a row
		/// into a node needs a conversion.
		/// </summary>
		public byte[] image { get; set; } // image
		public int order { get; set; } // order
		public bool active { get; set; } // active
		public int status { get; set; } // status
        public string status_label { get; set; } // status_label
		public bool is_auto_publish { get; set; } // is_auto_publish
		public DateTime? auto_publish_date { get; set; } // auto_publish_date
		public bool is_auto_archive { get; set; } // is_auto_archive
		public DateTime? auto_archive_date { get; set; } // auto_archive_date
		public int rendering_layout_template_id { get; set; } // rendering_layout_template_id
		public int category_count { get; set; } // category_count
		public int product_count { get; set; } // product_count
		public int parent_id { get; set; } // parent_id
		public int company_id { get; set; } // company_id
		public int widget_id { get; set; } // widget_id

		public MyWalletProductCategoryTreeView() { }
	}
}
