/*
 * Holds an ApplicationDbContext handed in by the caller; no other members are defined.
 */
using SELMELIN.Data.Entity;

namespace SELMELIN.Data.Services
{
    public class ADService
    {
        ApplicationDbContext db { get; set; }
        
        public ADService(ApplicationDbContext dbCtx)
        {
            db = dbCtx;
        }
    }
}
