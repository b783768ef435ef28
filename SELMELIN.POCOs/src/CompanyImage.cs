/*
 * Holds one company image as three byte arrays (full, thumbnail and icon), identified by image_id.
 */
namespace SELMELIN.POCOs
{
    public class CompanyImage
    {
        public int image_id { get; set; }

        public int company_id { get; set; }

        public byte[] image { get; set; }

        public byte[] image_thumbnail { get; set; }

        public byte[] image_icon { get; set; }
    }
}
