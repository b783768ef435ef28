/*
 * Entity Framework context for Identity users, bound to the "EntityContext" connection without
 * schema-version checks.
 */
using Microsoft.AspNet.Identity.EntityFramework;
using System.Data.Entity;

namespace SELMELIN.Data.Entity
{
    public partial class ApplicationDbContext : IdentityDbContext<ApplicationUser>
    {

        public ApplicationDbContext() : base("EntityContext", false)
        {
            // A null initializer stops Entity Framework from creating or migrating the database,
            // so the schema must already exist.
            Database.SetInitializer<ApplicationDbContext>(null);
        }

    }
}
