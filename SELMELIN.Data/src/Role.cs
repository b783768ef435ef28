/*
 * Describes a role, plus two containers that pair one role with its permissions, either as
 * PermissionNode entries or as numeric code and type pairs.
 */
using System.Collections.Generic;

namespace SELMELIN.Data
{
    public class Role
    {
        public int role_id { get; set; }
        public int company_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public bool active { get; set; }
        public string comments { get; set; }
        public bool show_in_my_team { get; set; }
        public bool is_default_member_role { get; set; }
        /// <summary>
        /// Has no initializer, so this list, like the permission lists below, is null until
        /// assigned.
        /// </summary>
        public List<string> relatedRoles { get; set; }


    }
    public class RolePermissionsInfo
    {
        public Role role { get; set; }
        public List<PermissionNode> rolePermissions { get; set; }
    }

    public class RoleDTO
    {
        public Role role { get; set; }
        public List<RolePermissionDTO> permissions { get; set; }
    }

    /// <summary>
    /// Both values are plain ints with no range checks here.
    /// </summary>
    public class RolePermissionDTO
    {
        public int pcode { get; set; }
        public int permission_type { get; set; }
    }

}
