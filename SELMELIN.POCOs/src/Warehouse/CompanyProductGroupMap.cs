/*
 * Declares how CompanyProductGroup is stored, mapping each property to the column of the same name
 * with group_id as the only key, then calling AutoMap once the explicit maps are set.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs.Warehouse
{
    public class CompanyProductGroupMap : EntityMap<CompanyProductGroup>
    {
        public CompanyProductGroupMap()
        {
            // Maps to the company_product_group table.
            EntityName = "company_product_group";

            // Generated read-only key; lists come back ascending by group_id.
            Map(f => f.group_id).Column("group_id").Key().ReadOnly().OrderBy(Binarytree.Data.Enums.dbSortDirection.Ascending);
            Map(f => f.code).Column("code");
            Map(f => f.description).Column("description");
            Map(f => f.comments).Column("comments");
            // parent_subcategory is a plain column; nothing here links it to the subcategory map
            // or checks that the parent exists.
            Map(f => f.parent_subcategory).Column("parent_subcategory");
            Map(f => f.active).Column("active");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            AutoMap();
        }
    }
}
