/*
 * Declares how CompanyProduct is stored: one Map call per property ties it to the column of the
 * same name, product_id alone is the key, and AutoMap runs after every explicit map.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs.Warehouse
{
    public class CompanyProductMap : EntityMap<CompanyProduct>
    {
        public CompanyProductMap()
        {
            // Maps to the company_product table.
            EntityName = "company_product";

            // product_id is the generated key, never written on update, and default ordering is
            // ascending by id.
            Map(f => f.product_id).Column("product_id").Key().ReadOnly().OrderBy(Binarytree.Data.Enums.dbSortDirection.Ascending);
            // Unlike product_id, code and every column after it have no ReadOnly or Key setting.
            Map(f => f.code).Column("code");
            Map(f => f.description).Column("description");
            Map(f => f.uom_id).Column("uom_id");
            // avg_price is mapped without conversion; it and gross_price are separate columns.
            Map(f => f.avg_price).Column("avg_price");
            Map(f => f.currency_id).Column("currency_id");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.global_id).Column("global_id");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.gross_price).Column("gross_price");

            Map(f => f.image_link).Column("image_link");
            // The group, category, subcategory and brand columns are plain values here, with no
            // relationship settings tying them to those entities' maps.
            Map(f => f.product_group).Column("product_group");
            Map(f => f.product_category).Column("product_category");
            Map(f => f.product_subcategory).Column("product_subcategory");
            Map(f => f.product_brand).Column("product_brand");
            Map(f => f.global_code).Column("global_code");
            Map(f => f.global_group_id).Column("global_group_id");
            Map(f => f.name).Column("name");
            Map(f => f.last_update).Column("last_update");
            // Called last so explicit mappings above are already registered.
            AutoMap();
        }
    }
}
