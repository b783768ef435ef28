// Stand-in for ASP.NET Identity 2's OWIN part (Microsoft.AspNet.Identity.Owin, not served): the per-request objects
// of the OWIN context, the factory options and the token provider that uses the host's data protection.
using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.Owin;
using Microsoft.Owin.Security.DataProtection;

namespace Microsoft.AspNet.Identity.Owin
{
    public static class OwinContextExtensions
    {
        private const string KeyPrefix = "AspNet.Identity.Owin:";

        /// <summary>
        /// The object of type T that the host keeps for this request (a context, a user manager ...); null if none.
        /// </summary>
        public static T Get<T>(this IOwinContext context)
        {
            return context.Get<T>(KeyPrefix + typeof(T).AssemblyQualifiedName);
        }
    }

    public class IdentityFactoryOptions<T> where T : class
    {
        public IDataProtectionProvider DataProtectionProvider { get; set; }
    }

    /// <summary>
    /// A token that carries its creation time, the user id, the purpose and the security stamp, protected by the
    /// host's data protector; it holds for TokenLifespan and until the stamp changes.
    /// </summary>
    public class DataProtectorTokenProvider<TUser> : IUserTokenProvider<TUser> where TUser : IdentityUser
    {
        public DataProtectorTokenProvider(IDataProtector protector)
        {
            if (protector == null)
            {
                throw new ArgumentNullException("protector");
            }
            Protector = protector;
            TokenLifespan = TimeSpan.FromDays(1);
        }

        public IDataProtector Protector { get; private set; }

        public TimeSpan TokenLifespan { get; set; }

        public string Generate(string purpose, UserManager<TUser> manager, TUser user)
        {
            string content = string.Join("\n", DateTime.UtcNow.Ticks, user.Id, purpose, user.SecurityStamp ?? "");
            return Convert.ToBase64String(Protector.Protect(Encoding.UTF8.GetBytes(content)));
        }

        public bool Validate(string purpose, string token, UserManager<TUser> manager, TUser user)
        {
            try
            {
                string[] parts = Encoding.UTF8.GetString(Protector.Unprotect(Convert.FromBase64String(token))).Split('\n');
                DateTime created = new DateTime(long.Parse(parts[0]), DateTimeKind.Utc);
                return parts.Length == 4
                    && created + TokenLifespan >= DateTime.UtcNow
                    && parts[1] == user.Id
                    && parts[2] == purpose
                    && parts[3] == (user.SecurityStamp ?? "");
            }
            catch (FormatException)
            {
                return false;
            }
            catch (CryptographicException)
            {
                return false;
            }
        }
    }
}
