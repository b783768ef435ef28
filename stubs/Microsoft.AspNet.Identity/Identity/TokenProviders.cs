// Stand-in for ASP.NET Identity 2 (Microsoft.AspNet.Identity, not served): one-time codes for password resets and
// two-factor sign-in, derived from the user's security stamp.
using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNet.Identity.EntityFramework;

namespace Microsoft.AspNet.Identity
{
    public interface IUserTokenProvider<TUser> where TUser : IdentityUser
    {
        string Generate(string purpose, UserManager<TUser> manager, TUser user);

        bool Validate(string purpose, string token, UserManager<TUser> manager, TUser user);
    }

    /// <summary>
    /// A six-digit code from an HMAC of the current three-minute step, the purpose and the user id, keyed with
    /// the security stamp: it is good for the step it was made in and the one after, and no longer once the
    /// stamp changes (a new password).
    /// </summary>
    public class TotpSecurityStampBasedTokenProvider<TUser> : IUserTokenProvider<TUser> where TUser : IdentityUser
    {
        private static readonly TimeSpan Step = TimeSpan.FromMinutes(3);

        public virtual string Generate(string purpose, UserManager<TUser> manager, TUser user)
        {
            return Code(purpose, user, CurrentStep());
        }

        public virtual bool Validate(string purpose, string token, UserManager<TUser> manager, TUser user)
        {
            long step = CurrentStep();
            return token == Code(purpose, user, step) || token == Code(purpose, user, step - 1);
        }

        private static long CurrentStep()
        {
            return DateTime.UtcNow.Ticks / Step.Ticks;
        }

        private static string Code(string purpose, TUser user, long step)
        {
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(user.SecurityStamp ?? "")))
            {
                byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(step + "|" + purpose + "|" + user.Id));
                int number = ((hash[0] & 0x7f) << 24) | (hash[1] << 16) | (hash[2] << 8) | hash[3];
                return (number % 1000000).ToString("D6");
            }
        }
    }

    public class PhoneNumberTokenProvider<TUser> : TotpSecurityStampBasedTokenProvider<TUser> where TUser : IdentityUser
    {
        /// <summary>
        /// The text message that carries the code, with {0} for the code.
        /// </summary>
        public string MessageFormat { get; set; }
    }

    public class EmailTokenProvider<TUser> : TotpSecurityStampBasedTokenProvider<TUser> where TUser : IdentityUser
    {
        public string Subject { get; set; }

        /// <summary>
        /// The mail body that carries the code, with {0} for the code.
        /// </summary>
        public string BodyFormat { get; set; }
    }
}
