/*
 * Plain data holders for item categories. ItemCategoryTree wraps a list of root
 * ItemCategoryTreeNode objects, and each node nests its sub-categories in its own children list of
 * the same type. ItemCategoryTreeView carries the same category fields in flat form, keyed to its
 * parent through parent_id and also holding company_id and widget_id. Search keywords come in two
 * shapes: one tied to a category by item_category_id, and one with a label and a visible flag that
 * hangs off tree nodes.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace SELMELIN.POCOs.MarketPlaceItem
{
    public class ItemCategoryTree
    {
        public List<ItemCategoryTreeNode> nodes { get; set; }
    }

    public class ItemCategoryTreeView
    {
        public int id { get; set; }

        public string description { get; set; }

        /// <summary>
        /// Raw image bytes here, whereas ItemCategoryTreeNode keeps image as a string, so moving a
        /// category between the two shapes needs a conversion.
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

    public class ItemCategoryTreeNode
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

        /// <summary>
        /// Nodes nest recursively through this list, so walking the whole tree means recursing into
        /// each node's children; nothing here sets the list, so a leaf may hold null rather than an
        /// empty list.
        /// </summary>
        public List<ItemCategoryTreeNode> children { get; set; }
        public List<ItemCategorySearchKeywordVM> ProductCategorySearchKeywords { get; set; }
    }

    public class ItemCategorySearchKeywordTreeNode
    {
        public int id { get; set; }

        public int item_category_id { get; set; }

        public string description { get; set; }
    }

    public class ItemCategorySearchKeywordVM
    {
        public int id { get; set; }

        public string label { get; set; }

        public string description { get; set; }

        public bool visible { get; set; }
    }
}
