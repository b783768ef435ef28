/*
 * Maps each CompanyProductBrand property to a same-named column of the company_product_brand
 * entity. brand_id is flagged as both key and read-only. AutoMap is called after all explicit
 * mappings.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs.Warehouse
{
    public class CompanyProductBrandMap : EntityMap<CompanyProductBrand>
    {
        public CompanyProductBrandMap()
        {
            EntityName = "company_product_brand";

            // Marking brand_id read-only and as the key ties row identity to it while leaving it
            // out of values written back.
            Map(f => f.brand_id).Column("brand_id").ReadOnly().Key();
            Map(f => f.code).Column("code");
            Map(f => f.title).Column("title");
            Map(f => f.description).Column("description");
            Map(f => f.comments).Column("comments");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.active).Column("active");
            Map(f => f.brand_logo).Column("brand_logo");

            AutoMap();
        }
    }
}
