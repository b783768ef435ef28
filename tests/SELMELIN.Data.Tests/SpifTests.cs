using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using Xunit;

namespace SELMELIN.Data.Tests
{
    /// <summary>
    /// SPIF, scorecard, RalreTro and loyalty jobs, called as the web site calls them.
    /// </summary>
    public class SpifTests
    {
        private static readonly Random rnd = new Random();
        private static readonly string Db = ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString;
        private static int NewId() { lock (rnd) return rnd.Next(100000, int.MaxValue); }

        /// <summary>
        /// A signed-in web request of a user of the company, as the site has while a page is served.
        /// </summary>
        private static void SignIn(int personID, int companyID)
        {
            string username = "spif" + personID;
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

        // J32: a ship is saved for the signed-in user's company and listed with it; a second ship
        // with the same code is refused.
        [Fact]
        public void RalreTroManager_SavesShipAndRefusesItsCodeTwice()
        {
            int companyID = NewId(), personID = NewId();
            string code = "s" + NewId();
            SignIn(personID, companyID);
            var manager = new RalreTroManager(new ApplicationDbContext());

            var saved = manager.AddUpdateShip(new Ship { ship_code = code, company_id = companyID, ship_description = "Tanker", enabled = true });

            Assert.NotNull(saved);
            Assert.True(saved.ship_id > 0);
            var listed = Assert.Single(manager.GetCompanyShipsTypes(companyID, true));
            Assert.Equal(code, listed.ship_code);
            Assert.Equal(personID, listed.create_user);
            Assert.Null(manager.AddUpdateShip(new Ship { ship_code = code, company_id = companyID, ship_description = "Other", enabled = true }));
            Assert.Single(manager.GetCompanyShipsTypes(companyID));
        }
    }
}
