/*
 * Layout and content of one dashboard tile: size, position, row and column, order, texts, image,
 * link and custom layout settings.
 */
using System;

namespace SELMELIN.Data.objects
{
    [Serializable()]
    public class DashboardTile
    {
        /// <summary>
        /// Members are public fields with no constructor, so strings start null and numbers 0;
        /// active is an int, not a bool.
        /// </summary>
        public int dashboard_id;
        public int group_id;
        public int width;
        public int height;
        public int top;
        public int left;
        public string background;
        public string description;
        public int active;
        public int order_by;
        public int row;
        public int column;
        public string title;
        public string tabtitle;
        public string image;
        public string subtitle;
        public string link;
        public string custom_layout;
        public int custom_control;
    }
}
