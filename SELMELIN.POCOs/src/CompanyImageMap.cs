/*
 * Maps CompanyImage to company_image, with image_id marked Key, ReadOnly and OrderBy and each of
 * the three byte arrays in its own column.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class CompanyImageMap : EntityMap<CompanyImage>
    {
        public CompanyImageMap()
        {
            EntityName = "company_image";

            Map(f => f.image_id).Column("image_id").Key().ReadOnly().OrderBy();
            Map(f => f.company_id).Column("company_id");
            Map(f => f.image).Column("image");
            Map(f => f.image_thumbnail).Column("image_thumbnail");
            Map(f => f.image_icon).Column("image_icon");

            AutoMap();
        }
    }
}
