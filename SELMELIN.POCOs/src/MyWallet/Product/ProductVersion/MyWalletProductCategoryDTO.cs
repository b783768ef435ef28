/*
 * Data shapes for a product category tree: the root holds a list of category nodes, and each node
 * nests its own subcategories and products along with layout settings such as column and row
 * counts, image size and a widget link. Nothing here builds or walks the tree, and every list
 * starts null.
 */
using System.Collections.Generic;
using BTInfra.Data;
using AutoMapper;
namespace SELMELIN.POCOs.MyWallet.Product.ProductVersion
{
    public class MyWalletProductCategoryDTO
    {
        public List<MyWalletProductCategoryNodeDTO> categories {
			get;set;
        }
    }

    /// <summary>
    /// Nodes recurse through subcategories, so code that walks the tree must stop at a null or
    /// empty list. parent_id stores the same parent link as a plain id.
    /// </summary>
    public class MyWalletProductCategoryNodeDTO
    {
 
        public int id {
			get;set;
        }
        public string description {
			get;set;
        }
        public string image {
			get;set;
        }
        public int order {
			get;set;
        }
        public int parent_id {
			get;set;
        }
        public int rendering_layout_template_id {
            get; set;
        }
        public string rendering_layout_template_code {
            get; set;
        }
        public string category_color {
            get; set;
        }
        public int title_alignment {
            get; set;
        }
        public int no_columns {
            get; set;
        }
        public int no_rows {
            get; set;
        }
        public int image_height {
            get; set;
        }
        public int image_width {
            get; set;
        }
        public bool render_inline {
            get; set;
        }
        public bool show_article_title_mobile {
            get; set;
        }
        public bool show_article_statistic {
            get; set;
        }
        public string category_description {
            get; set;
        }
        public int widget_id
        {
            get; set;
        }
        public List<MyWalletProductCategoryNodeDTO> subcategories {
			get;set;
        }
        public List<MyWallwtProductDTO> products {
			get;set;
        }
        public WidgetSettingDetail widgetSetting { get; set; }
    }
}
