// Stand-in for ASP.NET Identity 2's Entity Framework store (Microsoft.AspNet.Identity.EntityFramework, not served):
// an EF6 DbContext that maps the users to AspNetUsers and their outside logins to AspNetUserLogins.
using System.Data.Entity;

namespace Microsoft.AspNet.Identity.EntityFramework
{
    public class IdentityDbContext<TUser> : DbContext where TUser : IdentityUser
    {
        /// <summary>
        /// Opens the database named by a connection string (or its name in the config). The tables are used
        /// as they are: throwIfV1Schema asks for a check of the old Identity 1 schema, which is not made here.
        /// </summary>
        public IdentityDbContext(string nameOrConnectionString, bool throwIfV1Schema)
            : base(nameOrConnectionString)
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<TUser>().ToTable("AspNetUsers").HasKey(u => u.Id);
            modelBuilder.Entity<IdentityUserLogin>().ToTable("AspNetUserLogins").HasKey(l => new { l.LoginProvider, l.ProviderKey, l.UserId });
        }
    }
}
