// Stand-in for OWIN's Microsoft.Owin.Host.SystemWeb (Katana, not served): the OWIN context of an ASP.NET request.
using System.Collections.Generic;
using Microsoft.Owin;

namespace System.Web
{
    public static class HttpContextExtensions
    {
        private const string EnvironmentKey = "owin.Environment";

        /// <summary>
        /// The request's OWIN context; its environment is kept in the request's items, made on first use.
        /// </summary>
        public static IOwinContext GetOwinContext(this HttpContext context)
        {
            var environment = context.Items[EnvironmentKey] as IDictionary<string, object>;
            if (environment == null)
            {
                environment = new Dictionary<string, object>(StringComparer.Ordinal);
                context.Items[EnvironmentKey] = environment;
            }
            return new OwinContext(environment);
        }
    }
}
