using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security;

namespace SELMELIN.Data.Entity
{
    // Signs in the application's users through ApplicationUserManager.
    public class ApplicationSignInManager : SignInManager<ApplicationUser, string>
    {
        public ApplicationSignInManager(ApplicationUserManager userManager, IAuthenticationManager authenticationManager)
            : base(userManager, authenticationManager)
        {
        }
    }
}
