/*
 * Access levels step by 1000, and no member is 0, the type's default.
 */
namespace SELMELIN.Data
{
    public enum PermissionType
    {
        Disabled = 1000,
        Enabled = 2000,
        Read = 3000,
        Write = 4000,
        Delete = 5000
    }
}
