/*
 * Mirrors MyWalletProductCategory for editing and display. It adds an image string, a status
 * label, an attachment id and a list of search keywords. It can be built from an entity by copying
 * the shared columns. A small view-model class describes one search keyword entry.
 */
namespace SELMELIN.POCOs.MyWallet.Product
{    using System;
    using System.Collections.Generic;
    using BTInfra.Data;
 
    public class MyWalletProductCategoryDetail
    {
        public int id { get; set; }
        public int parent_id { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Not filled by the entity constructor, so it stays null until a caller sets it.
        /// </summary>
        public string image { get; set; }
        public int order { get; set; }
        public bool active { get; set; }
        public int status { get; set; }
        /// <summary>
        /// Text for status that the constructor leaves null; only the numeric status comes from the
        /// entity.
        /// </summary>
        public string status_label { get; set; }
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
        /// Not filled by the entity constructor, so it stays 0 unless assigned later.
        /// </summary>
        public int attachmentId { get; set; }
        public byte[] file_data { get; set; }
        /// <summary>
        /// Stays null after the entity constructor runs. Code that reads it must handle null as
        /// well as an empty list.
        /// </summary>
        public List<MyWalletProductCategorySearchKeywordVM> MyWalletProductCategorySearchKeywords { get; set; }
        
        public MyWalletProductCategoryDetail() { }

        /// <summary>
        /// Copies nineteen shared columns, including the file_data array reference, so both objects
        /// share the bytes. image, status_label, attachmentId and the keyword list keep their
        /// defaults.
        /// </summary>
        public MyWalletProductCategoryDetail(MyWalletProductCategory data)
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

    /// <summary>
    /// One keyword attached to a category, with a label, a description and a visible flag. It is
    /// reused by the tree nodes.
    /// </summary>
    public class MyWalletProductCategorySearchKeywordVM
    {
        public int id { get; set; }
        public string label { get; set; }
        public string description { get; set; }
        public bool visible { get; set; }
    }
}
