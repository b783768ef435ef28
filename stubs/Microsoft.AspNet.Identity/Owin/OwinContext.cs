// Stand-in for OWIN's Microsoft.Owin (Katana, not served): the per-request OWIN context over its environment
// dictionary.
using System;
using System.Collections.Generic;
using Microsoft.Owin.Security;

namespace Microsoft.Owin
{
    public interface IOwinContext
    {
        IDictionary<string, object> Environment { get; }

        IAuthenticationManager Authentication { get; }

        T Get<T>(string key);
    }

    public class OwinContext : IOwinContext
    {
        public OwinContext(IDictionary<string, object> environment)
        {
            if (environment == null)
            {
                throw new ArgumentNullException("environment");
            }
            Environment = environment;
        }

        public IDictionary<string, object> Environment { get; private set; }

        public IAuthenticationManager Authentication
        {
            get { return new AuthenticationManager(this); }
        }

        /// <summary>
        /// The value the host put in the environment under the key; the default of T when there is none.
        /// </summary>
        public T Get<T>(string key)
        {
            object value;
            return Environment.TryGetValue(key, out value) ? (T)value : default(T);
        }
    }
}
