// Stand-in for ASP.NET Identity 2 (Microsoft.AspNet.Identity, not served): the user manager, which checks and sets
// passwords through its hasher and keeps users in its store.
using System;
using System.Collections.Generic;
using Microsoft.AspNet.Identity.EntityFramework;

namespace Microsoft.AspNet.Identity
{
    public class UserLoginInfo
    {
        public UserLoginInfo(string loginProvider, string providerKey)
        {
            LoginProvider = loginProvider;
            ProviderKey = providerKey;
        }

        public string LoginProvider { get; set; }

        public string ProviderKey { get; set; }
    }

    public interface IUserStore<TUser> where TUser : IdentityUser
    {
        TUser FindById(string userId);

        TUser FindByName(string userName);

        TUser FindByEmail(string email);

        void Create(TUser user);

        void Update(TUser user);

        void Delete(TUser user);

        IList<UserLoginInfo> GetLogins(TUser user);
    }

    public class UserManager<TUser> where TUser : IdentityUser
    {
        private const string ResetPasswordPurpose = "ResetPassword";

        private readonly Dictionary<string, IUserTokenProvider<TUser>> twoFactorProviders = new Dictionary<string, IUserTokenProvider<TUser>>();

        public UserManager(IUserStore<TUser> store)
        {
            if (store == null)
            {
                throw new ArgumentNullException("store");
            }
            Store = store;
            PasswordHasher = new PasswordHasher();
            UserValidator = new UserValidator<TUser>(this);
            // ASP.NET Identity 2 leaves UserTokenProvider null, so there
            // GeneratePasswordResetToken throws NotSupportedException until a host sets a
            // provider. This stub starts with a TotpSecurityStampBasedTokenProvider instead.
            UserTokenProvider = new TotpSecurityStampBasedTokenProvider<TUser>();
        }

        protected IUserStore<TUser> Store { get; private set; }

        public IPasswordHasher PasswordHasher { get; set; }

        public IIdentityValidator<TUser> UserValidator { get; set; }

        /// <summary>
        /// Checked on every new password when set.
        /// </summary>
        public IIdentityValidator<string> PasswordValidator { get; set; }

        /// <summary>
        /// Makes the token for a password reset; a host may put a DataProtectorTokenProvider here.
        /// </summary>
        public IUserTokenProvider<TUser> UserTokenProvider { get; set; }

        public IIdentityMessageService EmailService { get; set; }

        public IIdentityMessageService SmsService { get; set; }

        /// <summary>
        /// New users get lockout enabled when this is set.
        /// </summary>
        public bool UserLockoutEnabledByDefault { get; set; }

        /// <summary>
        /// Nothing in this stub reads this or MaxFailedAccessAttemptsBeforeLockout, and it keeps no
        /// count of failed attempts. In ASP.NET Identity 2, AccessFailedAsync uses both to lock a
        /// user out.
        /// </summary>
        public TimeSpan DefaultAccountLockoutTimeSpan { get; set; }

        public int MaxFailedAccessAttemptsBeforeLockout { get; set; }

        public void RegisterTwoFactorProvider(string twoFactorProvider, IUserTokenProvider<TUser> provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            twoFactorProviders[twoFactorProvider] = provider;
        }

        public TUser FindById(string userId)
        {
            return Store.FindById(userId);
        }

        public TUser FindByName(string userName)
        {
            return Store.FindByName(userName);
        }

        public TUser FindByEmail(string email)
        {
            return Store.FindByEmail(email);
        }

        public IdentityResult Create(TUser user, string password)
        {
            // A null password goes on to the PasswordValidator, which reads it as empty and may
            // fail it; otherwise HashPassword throws ArgumentNullException. ASP.NET Identity 2
            // throws ArgumentNullException for a null password before any validation.
            IdentityResult result = Validate(user, password);
            if (!result.Succeeded)
            {
                return result;
            }
            user.PasswordHash = PasswordHasher.HashPassword(password);
            user.SecurityStamp = NewSecurityStamp();
            if (UserLockoutEnabledByDefault)
            {
                user.LockoutEnabled = true;
            }
            Store.Create(user);
            return IdentityResult.Success;
        }

        public IdentityResult Delete(TUser user)
        {
            Store.Delete(user);
            return IdentityResult.Success;
        }

        public bool IsLockedOut(string userId)
        {
            TUser user = FindExisting(userId);
            return user.LockoutEnabled && user.LockoutEndDateUtc.HasValue && user.LockoutEndDateUtc.Value > DateTime.UtcNow;
        }

        public IList<UserLoginInfo> GetLogins(string userId)
        {
            return Store.GetLogins(FindExisting(userId));
        }

        public bool CheckPassword(TUser user, string password)
        {
            if (user == null || user.PasswordHash == null)
            {
                return false;
            }
            return PasswordHasher.VerifyHashedPassword(user.PasswordHash, password) != PasswordVerificationResult.Failed;
        }

        public IdentityResult ChangePassword(string userId, string currentPassword, string newPassword)
        {
            TUser user = FindExisting(userId);
            if (!CheckPassword(user, currentPassword))
            {
                return IdentityResult.Failed("Incorrect password.");
            }
            return SetPassword(user, newPassword);
        }

        public string GeneratePasswordResetToken(string userId)
        {
            TUser user = FindExisting(userId);
            if (string.IsNullOrEmpty(user.SecurityStamp))
            {
                user.SecurityStamp = NewSecurityStamp();
                Store.Update(user);
            }
            return UserTokenProvider.Generate(ResetPasswordPurpose, this, user);
        }

        public IdentityResult ResetPassword(string userId, string token, string newPassword)
        {
            TUser user = FindExisting(userId);
            if (!UserTokenProvider.Validate(ResetPasswordPurpose, token, this, user))
            {
                return IdentityResult.Failed("Invalid token.");
            }
            return SetPassword(user, newPassword);
        }

        private IdentityResult SetPassword(TUser user, string newPassword)
        {
            IdentityResult result = Validate(null, newPassword);
            if (!result.Succeeded)
            {
                return result;
            }
            user.PasswordHash = PasswordHasher.HashPassword(newPassword);
            user.SecurityStamp = NewSecurityStamp();
            Store.Update(user);
            return IdentityResult.Success;
        }

        private IdentityResult Validate(TUser user, string password)
        {
            var errors = new List<string>();
            if (user != null && UserValidator != null)
            {
                errors.AddRange(UserValidator.ValidateAsync(user).Result.Errors);
            }
            if (PasswordValidator != null)
            {
                errors.AddRange(PasswordValidator.ValidateAsync(password).Result.Errors);
            }
            return errors.Count == 0 ? IdentityResult.Success : IdentityResult.Failed(errors.ToArray());
        }

        private TUser FindExisting(string userId)
        {
            TUser user = Store.FindById(userId);
            if (user == null)
            {
                throw new InvalidOperationException(string.Format("UserId not found: {0}.", userId));
            }
            return user;
        }

        private static string NewSecurityStamp()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
