/*
 * Holds a product category in two shapes: ProductCategory is the stored row that the data layer
 * tracks through State, and ProductCategoryDetail is the editing model. Each class has a
 * constructor that copies the same eighteen data members from the other, so a round trip keeps
 * every column value. State takes no part in either copy. ProductCategoryOrder only carries two
 * category ids, each paired with an order value, and applies nothing itself.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine.Products
{
    /// <summary>
    /// Persisted node of the product category tree (mag_product_category). parent_id links each node
    /// to its parent.
    /// </summary>
    public class ProductCategory : IObjectWithState
    {
        /// <summary>
        /// The [Key] attribute marks id as the primary key for DataAnnotations-aware mapping.
        /// </summary>
        [Key]
        public int id { get; set; }
        public string description { get; set; }
        public int order { get; set; }
        public bool active { get; set; }
        public int parent_id { get; set; }
        public int status { get; set; }
        public bool is_auto_publish { get; set; }
        /// <summary>
        /// auto_publish_date is nullable and separate from the is_auto_publish flag, and nothing
        /// here requires a date when the flag is set; the archive pair works the same way.
        /// </summary>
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
        /// [IgnoreMap] keeps AutoMapper from mapping State, and neither copy constructor touches
        /// it, so a ProductCategory built from a detail starts with State at its default.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public ProductCategory() { }

        /// <summary>
        /// Copies field by field rather than through AutoMapper. A column added to only one class,
        /// or left out of one of the two constructors, is silently lost in that direction of
        /// conversion.
        /// </summary>
        public ProductCategory(ProductCategoryDetail data)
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
    /// Editing model for a product category.
    /// </summary>
    public class ProductCategoryDetail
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

        public ProductCategoryDetail() { }

        /// <summary>
        /// Mirror of the copy in ProductCategory; since ProductCategoryDetail has no State member,
        /// tracking state is dropped when a row becomes a detail.
        /// </summary>
        public ProductCategoryDetail(ProductCategory data)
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
    /// A pair of category ids, each with an order value. The two values are plain ints, and nothing
    /// here checks that the categories differ or share a parent.
    /// </summary>
    public class ProductCategoryOrder
    {
        public int firstProductCategoryId { get; set; }
        public int secondProductCategoryId { get; set; }
        public int firstProductCategoryOrder { get; set; }
        public int secondProductCategoryOrder { get; set; }
    }
}
