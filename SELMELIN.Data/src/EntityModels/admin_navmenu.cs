/*
 * Holds one navigation menu entry. node_id and parent_node_id link entries into a tree, and
 * order_by and menu_level sit alongside them.
 */
using System;
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;

namespace SELMELIN.Data.EntityModels
{
    public class admin_navmenu
    {
        public int node_id { get; set; }
        public int parent_node_id { get; set; }
        public string description { get; set; }
        public string link { get; set; }
        public string create_user { get; set; }
        public DateTime create_date { get; set; }
        /// <summary>
        /// create_time is a DateTime rather than a TimeSpan, so it carries a date part as well as
        /// the time.
        /// </summary>
        public DateTime create_time { get; set; }
        public int order_by { get; set; }
        public int active { get; set; }
        public int menu_level { get; set; }
    }
}
