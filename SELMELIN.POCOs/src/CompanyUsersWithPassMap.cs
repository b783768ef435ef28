/*
 * Maps CompanyUsersWithPass onto the tempuptable entity. Explicit Map calls tie nine properties to
 * columns of the same name, and AutoMap is called last.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class CompanyUsersWithPassMap : EntityMap<CompanyUsersWithPass>
    {
        /// <summary>
        /// Maps Users
        /// </summary>
        public CompanyUsersWithPassMap()
        {
            // This entity name, not the class name, chooses the table the rows come from.
            EntityName = "tempuptable";

            Map(f => f.employee_code).Column("employee_code");
            Map(f => f.username).Column("username");
            Map(f => f.password).Column("password");
            Map(f => f.email).Column("email");
            Map(f => f.description).Column("description");
            Map(f => f.store_code).Column("store_code");
            Map(f => f.first_name).Column("first_name");
            Map(f => f.last_name).Column("last_name");
            Map(f => f.role_desc).Column("role_desc");

            // AutoMap runs only after every explicit column mapping has been declared.
            AutoMap();
        }
    }
}
