// Stand-in for ASP.NET Identity 2 (Microsoft.AspNet.Identity, not served): reads the user id from a signed-in
// identity.
using System.Security.Claims;
using System.Security.Principal;

namespace Microsoft.AspNet.Identity
{
    public static class IdentityExtensions
    {
        /// <summary>
        /// The NameIdentifier claim of a claims identity; null for an identity without it.
        /// </summary>
        public static string GetUserId(this IIdentity identity)
        {
            var claimsIdentity = identity as ClaimsIdentity;
            Claim claim = claimsIdentity == null ? null : claimsIdentity.FindFirst(ClaimTypes.NameIdentifier);
            return claim == null ? null : claim.Value;
        }
    }
}
