/*
 * Holds one company role permission row and maps it to "company_role_module_permissions".
 */
using System.Linq;
using Binarytree.Data.Mapping;


namespace SELMELIN.POCOs
{
    #region Company Role Module Permissions

    /// <summary>
    /// role_id and company_id locate the role. pcode and permission_value_pcode are plain ints.
    /// </summary>
    public class CompanyRoleModulePermissions
    {     
        public int permission_id { get; set; }
        public int role_id { get; set; }
        public int company_id { get; set; }
        public string comments { get; set; }
		public int pcode { get; set; }
        public int permission_value_pcode { get; set; }
    }

    public class CompanyRoleModulePermissionsMap : EntityMap<CompanyRoleModulePermissions>
    {
        public CompanyRoleModulePermissionsMap()
        {
            this.EntityName = "company_role_module_permissions";

            // permission_id is the key, read-only and the sort column, and every other property
            // maps to a column with the same name.
            Map(f => f.permission_id).Column("permission_id").Key().ReadOnly().OrderBy();
            Map(f => f.role_id).Column("role_id");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.comments).Column("comments");
            Map(f => f.pcode).Column("pcode");
            Map(f => f.permission_value_pcode).Column("permission_value_pcode");
            AutoMap();
        }
    }

    #endregion Company Role Module Permissions
}
