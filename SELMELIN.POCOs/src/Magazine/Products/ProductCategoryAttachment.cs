/*
 * Holds one image file of a product category as a stored row: raw bytes with name and extension,
 * audit and company columns, an is_deleted flag, and State for the data layer.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine.Products
{
    /// <summary>
    /// Image stored for a product category. The file bytes are kept in file_data.
    /// </summary>
    public class ProductCategoryAttachment : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        /// <summary>
        /// Unlike ProductAttachment, this row has no flag column, so a category image carries no
        /// list or detail distinction.
        /// </summary>
        public int product_category_id { get; set; }
        public string file_extension { get; set; }
        public byte[] file_data { get; set; }
        public string file_name { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        [IgnoreMap]
        public State State { get; set; }
        public ProductCategoryAttachment() { }
    }
}
