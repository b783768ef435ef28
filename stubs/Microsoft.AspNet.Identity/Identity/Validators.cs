// Stand-in for ASP.NET Identity 2 (Microsoft.AspNet.Identity, not served): the user name and password rules.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity.EntityFramework;

namespace Microsoft.AspNet.Identity
{
    public interface IIdentityValidator<in T>
    {
        Task<IdentityResult> ValidateAsync(T item);
    }

    public class UserValidator<TUser> : IIdentityValidator<TUser> where TUser : IdentityUser
    {
        private readonly UserManager<TUser> manager;

        public UserValidator(UserManager<TUser> manager)
        {
            this.manager = manager;
            AllowOnlyAlphanumericUserNames = true;
        }

        /// <summary>
        /// When set, a user name may hold letters, digits, '@', '_' and '.' only.
        /// </summary>
        public bool AllowOnlyAlphanumericUserNames { get; set; }

        public bool RequireUniqueEmail { get; set; }

        public Task<IdentityResult> ValidateAsync(TUser item)
        {
            var errors = new List<string>();
            if (string.IsNullOrWhiteSpace(item.UserName))
            {
                errors.Add("Name cannot be null or empty.");
            }
            else
            {
                if (AllowOnlyAlphanumericUserNames && !Regex.IsMatch(item.UserName, @"^[A-Za-z0-9@_.]+$"))
                {
                    errors.Add(string.Format("User name {0} is invalid, can only contain letters or digits.", item.UserName));
                }
                TUser owner = manager.FindByName(item.UserName);
                if (owner != null && owner.Id != item.Id)
                {
                    errors.Add(string.Format("Name {0} is already taken.", item.UserName));
                }
            }
            if (RequireUniqueEmail)
            {
                // This stub checks only that an address is present and unused. ASP.NET Identity 2
                // also rejects an address that System.Net.Mail.MailAddress cannot parse.
                if (string.IsNullOrWhiteSpace(item.Email))
                {
                    errors.Add("Email cannot be null or empty.");
                }
                else
                {
                    TUser owner = manager.FindByEmail(item.Email);
                    if (owner != null && owner.Id != item.Id)
                    {
                        errors.Add(string.Format("Email '{0}' is already taken.", item.Email));
                    }
                }
            }
            return Task.FromResult(errors.Count == 0 ? IdentityResult.Success : IdentityResult.Failed(errors.ToArray()));
        }
    }

    public class PasswordValidator : IIdentityValidator<string>
    {
        public int RequiredLength { get; set; }

        public bool RequireNonLetterOrDigit { get; set; }

        public bool RequireDigit { get; set; }

        public bool RequireLowercase { get; set; }

        public bool RequireUppercase { get; set; }

        public Task<IdentityResult> ValidateAsync(string item)
        {
            var errors = new List<string>();
            // A null password is checked as empty here, while ASP.NET Identity 2 throws
            // ArgumentNullException for it.
            string password = item ?? "";
            if (password.Length < RequiredLength)
            {
                errors.Add(string.Format("Passwords must be at least {0} characters.", RequiredLength));
            }
            // char.IsLetterOrDigit, IsDigit, IsLower and IsUpper accept any Unicode letter or
            // digit, so 'é' counts as lowercase here. ASP.NET Identity 2 counts only ASCII
            // '0'-'9', 'a'-'z' and 'A'-'Z'.
            if (RequireNonLetterOrDigit && password.All(char.IsLetterOrDigit))
            {
                errors.Add("Passwords must have at least one non letter or digit character.");
            }
            if (RequireDigit && !password.Any(char.IsDigit))
            {
                errors.Add("Passwords must have at least one digit ('0'-'9').");
            }
            if (RequireLowercase && !password.Any(char.IsLower))
            {
                errors.Add("Passwords must have at least one lowercase ('a'-'z').");
            }
            if (RequireUppercase && !password.Any(char.IsUpper))
            {
                errors.Add("Passwords must have at least one uppercase ('A'-'Z').");
            }
            return Task.FromResult(errors.Count == 0 ? IdentityResult.Success : IdentityResult.Failed(errors.ToArray()));
        }
    }
}
