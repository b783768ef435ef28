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
        /// A signed-in web request of a user of the company, as the site has while a page is served.
        /// </summary>
        internal static void SignIn(int personID, int companyID)
        {
            string username = "user" + personID;
            // System.Web puts its own settings reader in place, which outside a hosted web
            // application finds none of the application's settings; the application's own reader
            // is kept.
            FieldInfo configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            object appConfig = configSystem.GetValue(null);
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()))
            {
                User = new GenericPrincipal(new GenericIdentity(username), new string[0])
            };
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(System.Web.Configuration.WebConfigurationManager).TypeHandle);
            configSystem.SetValue(null, appConfig);
            CurrentProfile.usersCache[username] = new LoginInfo { person_id = personID, username = username, company = companyID, language = "en" };
        }
    }
}
