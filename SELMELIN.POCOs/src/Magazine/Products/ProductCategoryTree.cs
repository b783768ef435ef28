using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs.Magazine.Products
{
    /// <summary>
    /// Root list of product category nodes.
    /// </summary>
    public class ProductCategoryTree
    {
        public List<ProductCategoryTreeNode> nodes { get; set; }
    }

    /// <summary>
    /// Flat category row from mag_product_category_view with the image held as bytes.
    /// </summary>
    public class ProductCategoryTreeView
    {
        public int id { get; set; }
        public string description { get; set; }
        public byte[] image { get; set; }
        public int order { get; set; }
        public bool active { get; set; }
        public int status { get; set; }
        public string status_label { get; set; }
        public bool is_auto_publish { get; set; }
        public DateTime? auto_publish_date { get; set; }
        public bool is_auto_archive { get; set; }
        public DateTime? auto_archive_date { get; set; }
        public int rendering_layout_template_id { get; set; }
        public int widget_id { get; set; }
        public int category_count { get; set; }
        public int product_count { get; set; }
        public int parent_id { get; set; }
        public int company_id { get; set; }
    }

    /// <summary>
    /// Tree node form of a product category, with the image as a data URI and the nested nodes in
    /// children.
    /// </summary>
    public class ProductCategoryTreeNode
    {
        public int id { get; set; }
        public string description { get; set; }
        public string image { get; set; }
        public int order { get; set; }
        public bool active { get; set; }
        public int status { get; set; }
        public string status_label { get; set; }
        public bool is_auto_publish { get; set; }
        public DateTime? auto_publish_date { get; set; }
        public bool is_auto_archive { get; set; }
        public DateTime? auto_archive_date { get; set; }
        public int rendering_layout_template_id { get; set; }
        public int category_count { get; set; }
        public int product_count { get; set; }
        public int parent_id { get; set; }
        public bool folder { get; set; }
        public bool expanded { get; set; }
        public List<ProductCategoryTreeNode> children { get; set; }
        public List<ProductCategorySearchKeywordVM> ProductCategorySearchKeywords { get; set; }
    }

    /// <summary>
    /// Lightweight row for a keyword attached to a product category in the tree.
    /// </summary>
    public class ProductCategorySearchKeywordTreeNode
    {
        public int id { get; set; }
        public int product_category_id { get; set; }
        public string description { get; set; }
    }
}
