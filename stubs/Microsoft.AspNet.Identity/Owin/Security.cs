// Stand-in for OWIN's Microsoft.Owin.Security (Katana, not served): the request's authentication manager, which
// lists the outside sign-in types that the host has registered in the environment.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Owin.Security
{
    public class AuthenticationDescription
    {
        public string AuthenticationType { get; set; }

        public string Caption { get; set; }
    }

    public interface IAuthenticationManager
    {
        IEnumerable<AuthenticationDescription> GetExternalAuthenticationTypes();
    }

    public class AuthenticationManager : IAuthenticationManager
    {
        /// <summary>
        /// The environment key under which the host lists its sign-in types.
        /// </summary>
        public const string AuthenticationTypesKey = "security.AuthenticationTypes";

        private readonly IOwinContext context;

        public AuthenticationManager(IOwinContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// The registered types that have a caption to show, i.e. the ones a user signs in with elsewhere.
        /// </summary>
        public IEnumerable<AuthenticationDescription> GetExternalAuthenticationTypes()
        {
            var types = context.Get<IEnumerable<AuthenticationDescription>>(AuthenticationTypesKey) ?? Enumerable.Empty<AuthenticationDescription>();
            return types.Where(t => !string.IsNullOrEmpty(t.Caption)).ToList();
        }
    }
}
