/*
 * A subset of ModulePermission that keeps the same names and numbers, from the platform and
 * settings codes through master lists. Because it is a separate enum type, a value converts to
 * ModulePermission only through an int cast, which lands on the same-named member, for example 607
 * RolesPermissions.
 */
namespace SELMELIN.Data
{
    public enum ModulePermissionForNewCompanies
    {
        SelmelinStore_Platform = 100,
        SelmelinStore_Questionnaires = 200,
        SelmelinBusiness_Platform = 300,
        SelmelinBusiness_Questionnaires = 400,
        SelmelinBusiness_Settings = 500,

        SelmelinBusiness_Administer = 600,
        SelmelinBusiness_Administer_Users = 601,
        /// <summary>
        /// Of the Administer items, this list leaves out 602, 606, 608 and 611 to 614.
        /// </summary>
        SelmelinBusiness_Administer_Positions = 603,
        SelmelinBusiness_Administer_UserGroups = 604,
        SelmelinBusiness_Administer_SupplierGroups = 605,
        SelmelinBusiness_Administer_RolesPermissions = 607,
        SelmelinBusiness_Administer_Monitor_Logins = 609,
        SelmelinBusiness_AdministerImei = 610,
        SelmelinBusiness_Administer_UserLog = 615,

        SelmelinStore_AccessAllStores = 1300,
        SelmelinStore_CreateQRCode = 1400,
        SelmelinStore_ChangePassword = 1500,
        SelmelinStore_StoreProfile = 1700,
        SelmelinStore_Team = 2000,

        SelmelinBusiness_DataTransfer = 2400,
        SelmelinBusiness_Support = 2500,

        SelmelinBusiness_Warehousing = 2900,
        SelmelinBusiness_MasterLists = 3300,
    }
}
