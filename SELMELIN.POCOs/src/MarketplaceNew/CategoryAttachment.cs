/*
 * Holds one image file of a marketplace item category as a stored row: bytes, name and extension,
 * audit and company columns, is_deleted, an int flag, and State for the data layer.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MarketplaceNew
{
    /// <summary>
    /// Image stored for a marketplace item category (marketplace_category_attachment); cat_id is the
    /// category it belongs to.
    /// </summary>
    public class CategoryAttachment : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        /// <summary>
        /// Category that owns the image.
        /// </summary>
        public int cat_id { get; set; }
        public string file_extension { get; set; }
        public byte[] file_data { get; set; }
        public string file_name { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        /// <summary>
        /// Has the same shape as ProductAttachment.flag, whose values are listed in
        /// ListOrDetailEnum. No enum is attached here and nothing limits the values.
        /// </summary>
        public int flag { get; set; }

        [IgnoreMap]
        public State State { get; set; }
    }
}
