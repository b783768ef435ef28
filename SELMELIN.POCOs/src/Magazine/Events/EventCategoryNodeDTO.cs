/*
 * Holds one category's layout and display settings together with its child nodes and its events,
 * so a whole category tree can be passed as one object graph.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs.Magazine.Events
{
    /// <summary>
    /// One node of the category tree with its layout settings; subcategories nest recursively and
    /// events holds the events placed in this node.
    /// </summary>
    public class EventCategoryNodeDTO
    {
        public int id { get; set; }
        public string description { get; set; }
        public string image { get; set; }
        public int order { get; set; }
        /// <summary>
        /// A plain int, not nullable, so a node with no parent still carries a number here.
        /// </summary>
        public int parent_id { get; set; }
        public int rendering_layout_template_id { get; set; }
        /// <summary>
        /// Carried next to the template id; nothing in this class keeps the two in agreement.
        /// </summary>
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
        public List<EventCategoryNodeDTO> subcategories { get; set; }
        public List<MagEventDTO> events { get; set; }
        /// <summary>
        /// Sits beside widget_id; the two are set independently.
        /// </summary>
        public WidgetSettingDetail widgetSetting { get; set; }
    }
}
