/*
 * Maps CompanyProductSubcategory properties to same-named columns of the
 * company_product_subcategory entity. subcategory_id is marked as key and read-only and carries an
 * ascending sort order. AutoMap runs after the explicit mappings.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs.Warehouse
{
    public class CompanyProductSubcategoryMap : EntityMap<CompanyProductSubcategory>
    {
        public CompanyProductSubcategoryMap()
        {
            EntityName = "company_product_subcategory";

            // The ascending OrderBy is attached to the key column, so it sorts by subcategory_id.
            Map(f => f.subcategory_id).Column("subcategory_id").Key().ReadOnly().OrderBy(Binarytree.Data.Enums.dbSortDirection.Ascending);
            Map(f => f.code).Column("code");
            Map(f => f.description).Column("description");
            Map(f => f.comments).Column("comments");
            Map(f => f.parent_category).Column("parent_category");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.active).Column("active");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.create_date).Column("create_date");
            AutoMap();
        }
    }
}
