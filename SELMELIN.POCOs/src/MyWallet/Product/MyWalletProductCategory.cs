/*
 * Stores one product category as an entity: a parent link, an order value, active and status
 * flags, optional auto-publish and auto-archive dates, layout and widget ids, audit columns and
 * image data. It can be filled from a MyWalletProductCategoryDetail by copying most of its fields.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MyWallet.Product
{
    public class MyWalletProductCategory : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public string description { get; set; }
        /// <summary>
        /// The int values used for ordering siblings are read from and written to this field.
        /// </summary>
        public int order { get; set; }
        public bool active { get; set; }
        /// <summary>
        /// Declared as int, not nullable, so the type itself cannot express "no parent" as null.
        /// </summary>
        public int parent_id { get; set; }
        public int status { get; set; }
        public bool is_auto_publish { get; set; }
        /// <summary>
        /// Nullable, so a category can have the auto-publish flag set while no date is stored.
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
        public byte[] file_data { get; set; }
        public string image { get; set; }
        [AutoMapper.IgnoreMap]
        public State State { get; set; }

        public MyWalletProductCategory() { }

        /// <summary>
        /// Copies the columns from the detail, including the shared file_data reference. image is
        /// not assigned here, so it stays null on a newly built entity.
        /// </summary>
        public MyWalletProductCategory(MyWalletProductCategoryDetail data)
        {
            id = data.id;
            parent_id = data.parent_id;
            description = data.description;
            order = data.order;
            active = data.active;
            status = data.status;
            is_auto_publish = data.is_auto_publish;
            auto_publish_date = data.auto_publish_date;
            is_auto_archive = data.is_auto_archive;
            auto_archive_date = data.auto_archive_date;
            rendering_layout_template_id = data.rendering_layout_template_id;
            widget_id = data.widget_id;
            create_date = data.create_date;
            create_user = data.create_user;
            last_update = data.last_update;
            last_user = data.last_user;
            company_id = data.company_id;
            is_deleted = data.is_deleted;
            file_data = data.file_data;
        }
    }
}
