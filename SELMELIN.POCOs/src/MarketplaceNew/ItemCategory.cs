/*
 * Models marketplace item categories. ItemCategory is the stored row with the same eighteen
 * columns as ProductCategory, plus image and file_data that are excluded from mapping.
 * ItemCategoryDetail is its editing copy, with constructors in both directions. ItemCategoryOrder
 * and itemCategoryTreeView reuse other types by inheritance and add no members. ItemCategoryDTO
 * and ItemCategoryNodeDTO nest categories recursively through subcategories, each node carrying
 * its items.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MarketplaceNew
{
    /// <summary>
    /// Category of the marketplace items (marketplace_category); parent_id 0 marks a root.
    /// </summary>
    public class ItemCategory : IObjectWithState
    {
        /// <summary>
        /// Primary key of the category row.
        /// </summary>
        [Key]
        public int id { get; set; }
        public string description { get; set; }
        public int order { get; set; }
        public bool active { get; set; }
        public int parent_id { get; set; }
        public int status { get; set; }
        public bool is_auto_publish { get; set; }
        public DateTime? auto_publish_date { get; set; }
        public bool is_auto_archive { get; set; }
        public DateTime? auto_archive_date { get; set; }
        public int rendering_layout_template_id { get; set; }
        public int widget_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        /// <summary>
        /// Category image as a data URI, and the attachment bytes it is built from.
        /// </summary>
        [IgnoreMap]
        public string image { get; set; }
        /// <summary>
        /// [IgnoreMap] keeps AutoMapper from filling file_data, and neither copy constructor
        /// carries it.
        /// </summary>
        [IgnoreMap]
        public byte[] file_data { get; set; }

        /// <summary>
        /// State is also ignored by AutoMapper and by both copies.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public ItemCategory() { }

        /// <summary>
        /// Copies the eighteen stored columns. image, file_data and State are left null or default,
        /// so they must be set again after the conversion.
        /// </summary>
        public ItemCategory(ItemCategoryDetail data)
        {
            this.id = data.id;
            this.description = data.description;
            this.order = data.order;
            this.active = data.active;
            this.parent_id = data.parent_id;
            this.status = data.status;
            this.is_auto_publish = data.is_auto_publish;
            this.auto_publish_date = data.auto_publish_date;
            this.is_auto_archive = data.is_auto_archive;
            this.auto_archive_date = data.auto_archive_date;
            this.rendering_layout_template_id = data.rendering_layout_template_id;
            this.widget_id = data.widget_id;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    /// <summary>
    /// Same eighteen columns as ItemCategory, but it has no image, file_data or State.
    /// </summary>
    public class ItemCategoryDetail
    {
        public int id { get; set; }
        public string description { get; set; }
        public int order { get; set; }
        public bool active { get; set; }
        public int parent_id { get; set; }
        public int status { get; set; }
        public bool is_auto_publish { get; set; }
        public DateTime? auto_publish_date { get; set; }
        public bool is_auto_archive { get; set; }
        public DateTime? auto_archive_date { get; set; }
        public int rendering_layout_template_id { get; set; }
        public int widget_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        public ItemCategoryDetail() { }

        /// <summary>
        /// Reverse copy of the eighteen columns; any image or file_data already loaded on the row
        /// is dropped.
        /// </summary>
        public ItemCategoryDetail(ItemCategory data)
        {
            this.id = data.id;
            this.description = data.description;
            this.order = data.order;
            this.active = data.active;
            this.parent_id = data.parent_id;
            this.status = data.status;
            this.is_auto_publish = data.is_auto_publish;
            this.auto_publish_date = data.auto_publish_date;
            this.is_auto_archive = data.is_auto_archive;
            this.auto_archive_date = data.auto_archive_date;
            this.rendering_layout_template_id = data.rendering_layout_template_id;
            this.widget_id = data.widget_id;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    /// <summary>
    /// Request to exchange the positions of two sibling categories; same members as
    /// ProductCategoryOrder.
    /// </summary>
    public class ItemCategoryOrder : Magazine.Products.ProductCategoryOrder
    {
    }

    /// <summary>
    /// Flat category row from mag_item_category_view; same columns as
    /// MarketPlaceItem.ItemCategoryTreeView.
    /// </summary>
    public class itemCategoryTreeView : MarketPlaceItem.ItemCategoryTreeView
    {
    }

    /// <summary>
    /// Has the same three members as ProductCategorySearchKeywordTreeNode but is declared on its
    /// own rather than derived from it, so a change to one does not reach the other.
    /// </summary>
    public class itemCategorySearchKeywordTreeNode
    {
        public int id { get; set; }
        public int product_category_id { get; set; }
        public string description { get; set; }
    }

    /// <summary>
    /// Root of the item category tree sent to clients.
    /// </summary>
    public class ItemCategoryDTO
    {
        /// <summary>
        /// Top-level nodes of the tree; the list is null unless it is assigned.
        /// </summary>
        public List<ItemCategoryNodeDTO> categories { get; set; }
    }

    /// <summary>
    /// One item category node with its items and child categories.
    /// </summary>
    public class ItemCategoryNodeDTO
    {
        public int id { get; set; }
        public string description { get; set; }
        public string image { get; set; }
        public int order { get; set; }
        /// <summary>
        /// Items listed directly under this category.
        /// </summary>
        public List<MarketPlaceItem.ItemDTO> products { get; set; }
        /// <summary>
        /// Child nodes of the same type, so the tree can be as deep as the data. Each node also
        /// needs its own products list.
        /// </summary>
        public List<ItemCategoryNodeDTO> subcategories { get; set; }
    }
}
