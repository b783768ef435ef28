using System;
using System.Data.Entity;
using System.Security.Cryptography;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Microsoft.Owin.Security.DataProtection;
using SELMELIN.Data.Messaging;

namespace SELMELIN.Data.Entity
{
    // Configure the application user manager used in this application. UserManager is defined in ASP.NET Identity and is used by the application.
    public class ApplicationUserManager : UserManager<ApplicationUser>
    {
        public ApplicationUserManager(IUserStore<ApplicationUser> store)

            : base(store)
        {
        }


        /// <summary>
        /// Builds a manager bound to the ApplicationDbContext of the current OWIN context, so each
        /// context gets its own manager and store.
        /// </summary>
        public static ApplicationUserManager Create(IdentityFactoryOptions<ApplicationUserManager> options, IOwinContext context)
        {

            // The ApplicationDbContext must already be registered on the OWIN context when this
            // factory runs.
            var manager = new ApplicationUserManager(new UserStore<ApplicationUser>(context.Get<ApplicationDbContext>()));
            // Stored password hashes are verified with this hasher, so replacing it affects every
            // existing password.
            manager.PasswordHasher = new MembershipPasswordHasher();

            // Configure validation logic for usernames
            manager.UserValidator = new UserValidator<ApplicationUser>(manager)
            {
                AllowOnlyAlphanumericUserNames = true,
                RequireUniqueEmail = false
            };

            // Configure validation logic for passwords
            manager.PasswordValidator = new PasswordValidator
            {
                RequiredLength = 6,
                RequireNonLetterOrDigit = true,
                RequireDigit = true,
                RequireLowercase = true,
                RequireUppercase = true
            };

            // Configure user lockout defaults
            manager.UserLockoutEnabledByDefault = true;
            // With these two settings, the fifth failed attempt locks the account for five
            // minutes.
            manager.DefaultAccountLockoutTimeSpan = TimeSpan.FromMinutes(5);
            manager.MaxFailedAccessAttemptsBeforeLockout = 5;

            // Register two factor authentication providers. This application uses Phone and Emails as a step of receiving a code for verifying the user
            // You can write your own provider and plug it in here.
            manager.RegisterTwoFactorProvider("Phone Code", new PhoneNumberTokenProvider<ApplicationUser>
            {
                MessageFormat = "Your security code is {0}"
            });
            // Provider names are the keys callers use to pick a two factor provider, so renaming
            // one changes what callers must pass.
            manager.RegisterTwoFactorProvider("Email Code", new EmailTokenProvider<ApplicationUser>
            {
                Subject = "Security Code",
                BodyFormat = "Your security code is {0}"
            });
            manager.EmailService = new EmailService();
            manager.SmsService = new SmsService();
            var dataProtectionProvider = options.DataProtectionProvider;
            // Without a data protection provider no UserTokenProvider is set, and
            // ResetUserPassword has nothing to generate its token with.
            if (dataProtectionProvider != null)
            {
                // Tokens are protected under this purpose string; changing it stops already issued
                // tokens from validating.
                manager.UserTokenProvider = new DataProtectorTokenProvider<ApplicationUser>(dataProtectionProvider.Create("ASP.NET Identity"));
            }
            return manager;
        }

        /// <summary>
        /// Force Reset User Password(for admin side change)
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="newPassword"></param>
        /// <returns></returns>
        public IdentityResult ResetUserPassword(string userID, string newPassword)
        {
            // Issues a reset token and spends it at once, so the old password is never needed.
            var userToken = GeneratePasswordResetToken(userID);
            return ResetPassword(userID, userToken, newPassword);
        }

        /// <summary>
        /// Change User Password(for user side change)
        /// </summary>
        /// <param name="oldPass"></param>
        /// <param name="userID"></param>
        /// <param name="newPassword"></param>
        /// <returns></returns>
        public IdentityResult ChangeUserPassword(string userID, string oldPass, string newPassword)
        {
            // Succeeds only when oldPass matches the stored password.
            return ChangePassword(userID, oldPass, newPassword);
        }

        /// <summary>
        /// change check password against user from the old packages encryption
        /// </summary>
        /// <param name="user"></param>
        /// <param name="pwd"></param>
        /// <returns></returns>
        public bool CheckPasswordAgainstUser(ApplicationUser user, string pwd)
        {
            return CheckPassword(user, pwd);
        }
    }
}
