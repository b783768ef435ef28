using Microsoft.AspNet.Identity.EntityFramework;

namespace SELMELIN.Data.Entity
{
    // The Identity user of ApplicationDbContext; its account columns (UserName, Email, lockout ...) come from IdentityUser.
    public class ApplicationUser : IdentityUser
    {
    }
}
