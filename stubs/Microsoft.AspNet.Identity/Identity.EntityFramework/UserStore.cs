// Stand-in for ASP.NET Identity 2's Entity Framework store (Microsoft.AspNet.Identity.EntityFramework, not served):
// keeps the users of a UserManager in an EF6 DbContext.
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Microsoft.AspNet.Identity.EntityFramework
{
    /// <summary>
    /// Unlike the UserStore of ASP.NET Identity 2, whose methods are asynchronous (FindByIdAsync,
    /// CreateAsync, UpdateAsync and the like, returning tasks), this stub does each lookup and save
    /// synchronously and returns its result directly.
    /// </summary>
    public class UserStore<TUser> : IUserStore<TUser> where TUser : IdentityUser
    {
        public UserStore(DbContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            Context = context;
        }

        public DbContext Context { get; private set; }

        public TUser FindById(string userId)
        {
            return Context.Set<TUser>().FirstOrDefault(u => u.Id == userId);
        }

        /// <summary>
        /// User names and e-mail addresses match without regard to case.
        /// </summary>
        public TUser FindByName(string userName)
        {
            string name = (userName ?? "").ToLower();
            return Context.Set<TUser>().FirstOrDefault(u => u.UserName.ToLower() == name);
        }

        public TUser FindByEmail(string email)
        {
            string address = (email ?? "").ToLower();
            return Context.Set<TUser>().FirstOrDefault(u => u.Email.ToLower() == address);
        }

        public void Create(TUser user)
        {
            Context.Set<TUser>().Add(user);
            Context.SaveChanges();
        }

        public void Update(TUser user)
        {
            if (Context.Entry(user).State == EntityState.Detached)
            {
                Context.Set<TUser>().Attach(user);
                Context.Entry(user).State = EntityState.Modified;
            }
            Context.SaveChanges();
        }

        public void Delete(TUser user)
        {
            Context.Set<TUser>().Remove(user);
            Context.SaveChanges();
        }

        public IList<UserLoginInfo> GetLogins(TUser user)
        {
            string userId = user.Id;
            return Context.Set<IdentityUserLogin>()
                .Where(l => l.UserId == userId)
                .ToList()
                .Select(l => new UserLoginInfo(l.LoginProvider, l.ProviderKey))
                .ToList();
        }
    }
}
