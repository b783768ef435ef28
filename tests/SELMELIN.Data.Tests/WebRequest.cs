using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using SELMELIN.Data.Entity;

namespace SELMELIN.Data.Tests
{
    internal static class WebRequest
    {
        /// <summary>
        /// Runs before any test: the first use of System.Web (HttpUtility, as the approval texts
        /// encode, or a request) puts System.Web's settings reader in place, which outside a hosted
        /// web application finds none of the application's settings; the application's own reader
        /// is kept.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void KeepApplicationSettings()
        {
            FieldInfo configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            object appConfig = configSystem.GetValue(null);
            HttpUtility.HtmlEncode("");
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(System.Web.Configuration.WebConfigurationManager).TypeHandle);
            configSystem.SetValue(null, appConfig);
            // HttpRuntime.Cache reads whether expiry is off from the site's settings, which cannot be opened
            // outside a hosted site (an Insert with an expiry then throws); the site's default (expiry on) is set.
            typeof(System.Web.Caching.Cache).GetField("disableExpiration", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(HttpRuntime.Cache, (bool?)false);
        }

        /// <summary>
        /// A signed-in web request of a user of the company, as the site has while a page is served.
        /// </summary>
        internal static void SignIn(int personID, int companyID)
        {
            string username = "user" + personID;
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()))
            {
                User = new GenericPrincipal(new GenericIdentity(username), new string[0])
            };
            CurrentProfile.usersCache[username] = new LoginInfo { person_id = personID, username = username, company = companyID, language = "en" };
        }
    }
}

namespace System.Runtime.CompilerServices
{
    // The attribute C# looks for to run a module initializer; .NET Framework 4.8 does not have it.
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
