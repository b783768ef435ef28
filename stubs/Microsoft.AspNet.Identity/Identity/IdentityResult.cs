// Stand-in for ASP.NET Identity 2 (Microsoft.AspNet.Identity, not served): the outcome of a user manager operation.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AspNet.Identity
{
    public class IdentityResult
    {
        private static readonly IdentityResult success = new IdentityResult(true, new string[0]);

        private IdentityResult(bool succeeded, IEnumerable<string> errors)
        {
            Succeeded = succeeded;
            Errors = errors.ToList();
        }

        /// <summary>
        /// One shared instance, so callers may compare a result with it.
        /// </summary>
        public static IdentityResult Success
        {
            get { return success; }
        }

        public bool Succeeded { get; private set; }

        public IEnumerable<string> Errors { get; private set; }

        public static IdentityResult Failed(params string[] errors)
        {
            return new IdentityResult(false, errors);
        }
    }
}
