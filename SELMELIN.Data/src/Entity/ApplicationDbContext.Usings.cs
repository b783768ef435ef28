using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.Owin;
using System.Security.Claims;
using System.Web;
using SELMELIN.Data.Entity;
using Microsoft.AspNet.Identity;

namespace SELMELIN.Data.Entity
{
    public partial class ApplicationDbContext : IdentityDbContext<ApplicationUser>
    {
    }
}
