using AutoMapper;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine.Products
{
    /// <summary>
    /// Image stored for a product; flag tells the list image from the detail image.
    /// </summary>
    public class ProductAttachment : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int product_id { get; set; }
        public string file_extension { get; set; }
        public byte[] file_data { get; set; }
        public string file_name { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public int flag { get; set; }

        [IgnoreMap]
        public State State { get; set; }
        public ProductAttachment() { }

        /// <summary>
        /// Values of flag; they are those of Enums.ProductImageType.
        /// </summary>
        public enum ListOrDetailEnum
        {
            List = 10,
            Detail = 20
        }
    }

    /// <summary>
    /// A product image ready for an img src.
    /// </summary>
    public class ProductImage
    {
        public int attachment_id { get; set; }
        public string file_name { get; set; }
        public string image { get; set; }
    }

    /// <summary>
    /// A product detail image ready for an img src.
    /// </summary>
    public class ProductDetailImage
    {
        public int attachment_id { get; set; }
        public string file_name { get; set; }
        public string image { get; set; }
    }
}
