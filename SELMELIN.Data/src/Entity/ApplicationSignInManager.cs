using Microsoft.Owin.Security;

namespace SELMELIN.Data.Entity
{
    // Signs in the application's users: the user manager that checks them and the OWIN
    // authentication manager that issues their cookie.
    public class ApplicationSignInManager
    {
        public ApplicationUserManager UserManager { get; private set; }
        public IAuthenticationManager AuthenticationManager { get; private set; }

        public ApplicationSignInManager(ApplicationUserManager userManager, IAuthenticationManager authenticationManager)
        {
            UserManager = userManager;
            AuthenticationManager = authenticationManager;
        }
    }
}
