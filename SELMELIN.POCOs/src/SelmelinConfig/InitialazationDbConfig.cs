/*
 * Wraps the list of SysModulePermission entries under PermissionsConfig, one nesting level below
 * the root config object.
 */
using SELMELIN.POCOs.Company;
using System.Collections.Generic;

namespace SELMELIN.POCOs.SelmelinConfig
{
    public class InitialazationDbConfig
    {
        public PermissionsConfig PermissionsConfig { get; set; }
    }

    public class PermissionsConfig
    {
        public List<SysModulePermission> permissions { get; set; }
    }

}
