/*
 * Defines three shapes for showing the product category hierarchy. A flat row carries counts and
 * raw image bytes, a nested node adds folder, expanded and children for a tree widget, and a small
 * class links a keyword to a category.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MyWallet.Product
{
    /// <summary>
    /// Root holder: only top-level nodes sit here, and deeper ones hang off each node's children
    /// list.
    /// </summary>
    public class MyWalletProductCategoryTree
    {
        public List<MyWalletProductCategoryTreeNode> nodes { get; set; }
    }

    /// <summary>
    /// Flat row with parent_id, so a hierarchy has to be rebuilt by matching parent_id to id.
    /// </summary>
    public class MyWalletProductCategoryTreeView
    {
        public int id { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Raw bytes here, whereas the tree node's image is a string, so building a node from this
        /// row needs a conversion.
        /// </summary>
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
        public int category_count { get; set; }
        public int product_count { get; set; }
        public int parent_id { get; set; }
        public int company_id { get; set; }
        public int widget_id { get; set; }
    }
    
    /// <summary>
    /// Recursive node: children holds the next level. folder and expanded are per-node display
    /// flags.
    /// </summary>
    public class MyWalletProductCategoryTreeNode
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
        /// <summary>
        /// Kept separate from category_count, so it can be set independently of the number of
        /// children.
        /// </summary>
        public bool folder { get; set; }
        public bool expanded { get; set; }
        public List<MyWalletProductCategoryTreeNode> children { get; set; }
        public List<MyWalletProductCategorySearchKeywordVM> ProductCategorySearchKeywords { get; set; }
    }

    /// <summary>
    /// Minimal pairing of a keyword id, its category id and a description, with no audit fields.
    /// </summary>
    public class MyWalletProductCategorySearchKeywordTreeNode
    {
        public int id { get; set; }
        public int product_category_id { get; set; }
        public string description { get; set; }
    }
}
