/*
 * Declares how CompanyProductCategory is stored: each Map call ties one property to the column of
 * the same name, the key gets extra settings, and AutoMap runs once after all explicit maps.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs.Warehouse
{
    public class CompanyProductCategoryMap : EntityMap<CompanyProductCategory>
    {
        public CompanyProductCategoryMap()
        {
            // Maps to the company_product_category table.
            EntityName = "company_product_category";

            // Generated read-only key; lists come back ascending by category_id.
            Map(f => f.category_id).Column("category_id").Key().ReadOnly().OrderBy(Binarytree.Data.Enums.dbSortDirection.Ascending);
            Map(f => f.code).Column("code");
            Map(f => f.description).Column("description");
            Map(f => f.comments).Column("comments");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.active).Column("active");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            // Keep AutoMap after the explicit Map calls; new columns go above this line.
            AutoMap();
        }
    }
}
