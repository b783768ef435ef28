/*
 * Stores one company image as three byte arrays, image, image_thumbnail and image_icon, found by
 * image_id and company_id.
 */
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;

namespace SELMELIN.Data.EntityModels
{
    public class company_image
    {
        public int image_id { get; set; }
        public int company_id { get; set; }
        public byte[] image { get; set; }
        public byte[] image_thumbnail { get; set; }
        public byte[] image_icon { get; set; }
    }
}
