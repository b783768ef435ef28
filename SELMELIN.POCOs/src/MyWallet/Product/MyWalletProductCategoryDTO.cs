/*
 * Describes the shape of a category tree with products for transfer. A root object holds a list of
 * category nodes, each node nests its own subcategories and products, and a separate class carries
 * a search keyword.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs.MyWallet.Product
{
    public class MyWalletProductCategoryDTO
    {
        /// <summary>
        /// Top-level nodes only; deeper levels sit in each node's subcategories list.
        /// </summary>
        public List<MyWalletProductCategoryNodeDTO> categories { get; set; }
    }

    public class MyWalletProductCategoryNodeDTO
    {
        public int id { get; set; }
        public string description { get; set; }
        public string image { get; set; }
        public int order { get; set; }
        public int parent_id { get; set; }
        public int rendering_layout_template_id { get; set; }
        public string rendering_layout_template_code { get; set; }
        public string category_color { get; set; }
        public int title_alignment { get; set; }
        public int no_columns { get; set; }
        public int no_rows { get; set; }
        public int image_height { get; set; }
        public int image_width { get; set; }
        public bool render_inline { get; set; }
        public bool show_article_title_mobile { get; set; }
        public bool show_article_statistic { get; set; }
        public string category_description { get; set; }
        public int widget_id { get; set; }

        /// <summary>
        /// The same node type is reused at every depth. A consumer walks the tree recursively
        /// through subcategories, and each node lists its own products.
        /// </summary>
        public List<MyWalletProductCategoryNodeDTO> subcategories { get; set; }
        public List<MyWallwtProductDTO> products { get; set; }
        public WidgetSettingDetail widgetSetting { get; set; }
    }

    /// <summary>
    /// One product entry on a category node, keyed by id and product_category_id. It carries prices
    /// and favourite counts.
    /// </summary>
    public class MyWallwtProductDTO
    {
        public int id { get; set; }
        public string title { get; set; }
        public int product_category_id { get; set; }
        public string image { get; set; }

        /// <summary>
        /// These four prices are float, unlike the int values used for redemption pricing.
        /// </summary>
        public float price_initial { get; set; }
        public float price_wholesale { get; set; }
        public float price_net { get; set; }
        public float price_final { get; set; }
        
        public int total_favorites { get; set; }
        public int min_favorite { get; set; }
    }

    public class MyWallwtProductSearch
    {
        public string keyword { get; set; }
    }
}
