// Stand-in for ASP.NET Identity 2's Entity Framework store (Microsoft.AspNet.Identity.EntityFramework, not served):
// a row of the AspNetUsers table, and a row of AspNetUserLogins.
using System;

namespace Microsoft.AspNet.Identity.EntityFramework
{
    public class IdentityUser
    {
        public IdentityUser()
        {
            Id = Guid.NewGuid().ToString();
        }

        public virtual string Id { get; set; }

        public virtual string UserName { get; set; }

        public virtual string Email { get; set; }

        public virtual bool EmailConfirmed { get; set; }

        public virtual string PasswordHash { get; set; }

        /// <summary>
        /// Changes with every new password, which voids the codes made before.
        /// </summary>
        public virtual string SecurityStamp { get; set; }

        public virtual bool LockoutEnabled { get; set; }

        public virtual DateTime? LockoutEndDateUtc { get; set; }

        public virtual int AccessFailedCount { get; set; }
    }

    /// <summary>
    /// An outside login (provider and the user's key there) linked to a user.
    /// </summary>
    public class IdentityUserLogin
    {
        public virtual string LoginProvider { get; set; }

        public virtual string ProviderKey { get; set; }

        public virtual string UserId { get; set; }
    }
}
