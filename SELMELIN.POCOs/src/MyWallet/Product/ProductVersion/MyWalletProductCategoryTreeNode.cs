/*
 * Defines a recursive tree node for product categories. Each node carries display columns, child
 * category and product counts, folder and expanded flags, its search keywords and a list of child
 * nodes of the same type. A second small type links a keyword description to a category id.
 */
using System;
using System.Web;
using System.Runtime.Serialization.Json;
using System.Collections.Generic;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace SELMELIN.POCOs.MyWallet.Product.ProductVersion
{
    public class MyWalletProductCategoryTreeNode
    {
		public int id { get; set; } // id
		public string description { get; set; } // description
        public string image { get; set; } // image
		public int order { get; set; } // order
		public bool active { get; set; } // active
		public int status { get; set; } // status
        public string status_label { get; set; } // status_label
		public bool is_auto_publish { get; set; } // is_auto_publish
		public DateTime? auto_publish_date { get; set; } // auto_publish_date
		public bool is_auto_archive { get; set; } // is_auto_archive
		public DateTime? auto_archive_date { get; set; } // auto_archive_date
		public int rendering_layout_template_id { get; set; } // rendering_layout_template_id
		/// <summary>
		/// category_count and product_count are plain values that nothing here computes, so they
		/// need not match the length of children.
		/// </summary>
		public int category_count { get; set; } // category_count
		public int product_count { get; set; } // product_count
		public int parent_id { get; set; } // parent_id
		/// <summary>
		/// folder and expanded are view flags only; nothing here derives folder from whether
		/// children is empty.
		/// </summary>
		public bool folder { get; set; } // folder
        public bool expanded { get; set; } // expanded
        /// <summary>
        /// Null unless assigned, so code walking the tree must treat a null children list as a
        /// leaf.
        /// </summary>
        public List<MyWalletProductCategoryTreeNode> children { get; set; } // children
        public List<MyWalletProductCategorySearchKeywordVM> ProductCategorySearchKeywords {get;set;}

        public MyWalletProductCategoryTreeNode() { }
    }

    /// <summary>
    /// A keyword entry tied to a category by product_category_id, holding only an id and a
    /// description.
    /// </summary>
    public class MyWalletProductCategorySearchKeywordTreeNode
    {
        public int id { get; set; } // id
        public int product_category_id { get; set; } // product_category_id
		public string description { get; set; } // description

        


        public MyWalletProductCategorySearchKeywordTreeNode() { }

    }
}
