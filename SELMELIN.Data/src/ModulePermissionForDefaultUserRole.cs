/*
 * Three store codes that match the same-named ModulePermission values: 100, 200 and 1500.
 */
namespace SELMELIN.Data
{
    public enum ModulePermissionForDefaultUserRole
    {
        SelmelinStore_Platform = 100,
        SelmelinStore_Questionnaires = 200,
        SelmelinStore_ChangePassword = 1500,
    }
}
