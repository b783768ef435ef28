/*
 * Shapes a product catalogue as a tree of plain data objects: each ProductCategoryNodeDTO holds
 * its own list of ProductDTO entries and nests further category nodes in subcategories, so a whole
 * catalogue hangs from its top-level nodes.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs.Magazine.Products
{
    /// <summary>
    /// One product category node with its layout, products and child categories; it nests through
    /// subcategories.
    /// </summary>
    public class ProductCategoryNodeDTO
    {
        public int id { get; set; }
        public string description { get; set; }
        public string image { get; set; }
        public int order { get; set; }
        public int parent_id { get; set; }
        public int rendering_layout_template_id { get; set; }
        public string rendering_layout_template_code { get; set; }
        public int widget_id { get; set; }
        /// <summary>
        /// Holds nodes of this same type, so the tree can nest to any depth.
        /// </summary>
        public List<ProductCategoryNodeDTO> subcategories { get; set; }
        public List<ProductDTO> products { get; set; }
        public WidgetSettingDetail widgetSetting { get; set; }
    }

    /// <summary>
    /// A product as listed under its category.
    /// </summary>
    public class ProductDTO
    {
        public int id { get; set; }
        public string title { get; set; }
        public int product_category_id { get; set; }
        public string image { get; set; }
        /// <summary>
        /// The four prices are separate float fields; this class derives none of them from another.
        /// </summary>
        public float price_initial { get; set; }
        public float price_wholesale { get; set; }
        public float price_net { get; set; }
        public float price_final { get; set; }
        public int total_favorites { get; set; }
        public int min_favorite { get; set; }
    }
}
