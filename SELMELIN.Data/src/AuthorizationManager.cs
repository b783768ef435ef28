using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;

namespace SELMELIN.Data
{
    /// <summary>
    /// Answers whether a person's roles grant a module permission. A role grants it when its
    /// company_role_module_permissions row for the module (pcode) holds at least the asked level
    /// (permission_value_pcode), the levels being ranked by number.
    /// </summary>
    public class AuthorizationManager
    {
        private ApplicationDbContext db { get; set; }
        private CompanyManager companyMng { get; set; }

        public AuthorizationManager(ApplicationDbContext dbCtx)
        {
            db = dbCtx;
            companyMng = new CompanyManager(db);
        }

        /// <summary>
        /// Checks the permission against a list already loaded, such as LoginInfo.PersonRolePermissions.
        /// </summary>
        public bool UserHasPermission(ModulePermission permission, PermissionType type, List<CompanyRoleModulePermissions> permissions)
        {
            if (permissions == null)
            {
                return false;
            }
            return permissions.Any(p => p.pcode == (int)permission && p.permission_value_pcode >= (int)type);
        }

        /// <summary>
        /// Loads the person's role permissions in the company (store_id -1: no store) and checks the
        /// permission. Unless ignorePermissionToysInstallation is set, a module left out of the
        /// installation's allowedRolePermissions setting is never granted. With copyToSession the
        /// loaded list replaces the permissions of the logged-in profile when it is this person's.
        /// </summary>
        public bool UserHasPermission(ModulePermission permission, PermissionType type, int personID, int companyID, int storeID = -1, bool copyToSession = false, bool ignorePermissionToysInstallation = false)
        {
            try
            {
                if (!ignorePermissionToysInstallation && !string.IsNullOrEmpty(ConfigurationManager.AppSettings["allowedRolePermissions"]))
                {
                    List<int> allowedPCodesOnInstallation = ConfigurationManager.AppSettings["allowedRolePermissions"].ToString().Split(',').Select(x => int.Parse(x)).ToList();
                    if (!allowedPCodesOnInstallation.Contains((int)permission))
                    {
                        return false;
                    }
                }

                List<CompanyRoleModulePermissions> permissions = companyMng.GetCompanyRoleModulePermissions(personID, companyID, storeID);

                if (copyToSession && permissions != null)
                {
                    LoginInfo loginUser = CurrentProfile.LoginUser;
                    if (loginUser != null && loginUser.person_id == personID && loginUser.company == companyID)
                    {
                        loginUser.PersonRolePermissions = permissions;
                    }
                }

                return UserHasPermission(permission, type, permissions);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:AuthorizationManager:UserHasPermission", "person: " + personID + " company: " + companyID + " permission: " + permission);
                return false;
            }
        }
    }
}
