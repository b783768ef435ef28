/*
 * Shapes for showing event categories as a tree. EventCategoryTreeView is a flat row that points
 * to its parent through parent_id. EventCategoryTreeNode nests its subcategories in children and
 * adds folder and expanded flags, and EventCategoryTree wraps a list of top-level nodes. The row
 * holds image as bytes, the node holds it as a string, and only the row has widget_id and
 * company_id. EventCategorySearchKeywordTreeNode pairs a keyword id and description with its
 * category id.
 */
using SELMELIN.POCOs.Magazine.Products;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using BTInfra.Data;

namespace SELMELIN.POCOs.Magazine.Events
{
    public class EventCategoryTree
    {
        public List<EventCategoryTreeNode> nodes { get; set; }
    }

    public class EventCategoryTreeView 
    {
        public int id { get; set; } 
        public string description { get; set; } 
        public byte[] image { get; set; } 
        public int order { get; set; } 
        public bool active { get; set; }
        public string status { get; set; } 
        
        public string status_label { get; set; } 
        public bool is_auto_publish { get; set; } 
        public DateTime? auto_publish_date { get; set; } 
        public bool is_auto_archive { get; set; } 
        public DateTime? auto_archive_date { get; set; } 
        public int rendering_layout_template_id { get; set; } 
        public int widget_id { get; set; } 

        /// <summary>
        /// category_count and event_count are plain stored values; nothing in these classes
        /// computes them from the tree.
        /// </summary>
        public int category_count { get; set; }

        public int event_count { get; set; }
        public int parent_id { get; set; } 
        public int company_id { get; set; }
    }
    
     public class EventCategoryTreeNode 
    {
         public int id { get; set; } 
         public string description { get; set; } 
         public string image { get; set; } 
         public int order { get; set; } 
         public bool active { get; set; }
         public string status { get; set; } 
        
         public string status_label { get; set; } 
         public bool is_auto_publish { get; set; } 

         public DateTime? auto_publish_date { get; set; } 
         public bool is_auto_archive { get; set; } 
         public DateTime? auto_archive_date { get; set; } 
         public int rendering_layout_template_id { get; set; } 

         public int category_count { get; set; }
         public int event_count { get; set; } 
         public int parent_id { get; set; } 
          
        public bool folder { get; set; }
        public bool expanded { get; set; }
         /// <summary>
         /// children has the node's own type, so the tree can nest to any depth. The list is null
         /// until assigned, so a leaf may have a null list rather than an empty one.
         /// </summary>
         public List<EventCategoryTreeNode> children { get; set; } 
        public List<EventCategorySearchKeywordVM> EventCategorySearchKeywords { get; set; } 
    }



    public class EventCategorySearchKeywordTreeNode
    {
        public int id { get; set; }

        public int event_category_id { get; set; }

        public string description { get; set; }
    }
}
