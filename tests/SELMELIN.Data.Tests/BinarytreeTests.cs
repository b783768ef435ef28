using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using Xunit;

namespace SELMELIN.Data.Tests
{
    /// <summary>
    /// The data library's select, filter and insert rules that the managers rest on, called as the web site
    /// calls the managers.
    /// </summary>
    public class BinarytreeTests
    {
        private static readonly Random rnd = new Random();
        private static int NewId() { lock (rnd) return rnd.Next(100000, int.MaxValue); }

        /// <summary>
        /// A signed-in web request of a user of the company, as the site has while a page is served.
        /// </summary>
        private static void SignIn(int personID, int companyID)
        {
            string username = "btree" + personID;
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

        // A select without "single" whose caller keeps one row (getPeriodTemplatePeriodforDelByID) gets that row.
        [Fact]
        public void CompanyManager_ReadsOnePeriodOfATemplateById()
        {
            int templateID = NewId();
            var user = new LoginInfo { person_id = NewId(), company = NewId(), username = "btree" + NewId() };
            var manager = new CompanyManager(new ApplicationDbContext());
            manager.AddUpdatePeriodTemplatePeriods(new[] { new PeriodTemplatePeriods { code = "Q1", description = "First", start_date = DateTime.Today, end_date = DateTime.Today.AddDays(90) } }.ToList(), user, templateID);
            int periodID = Assert.Single(manager.getPeriodTemplatePeriodByID(templateID)).period_id;

            PeriodTemplatePeriods period = manager.getPeriodTemplatePeriodforDelByID(periodID);

            Assert.NotNull(period);
            Assert.Equal("Q1", period.code);
            Assert.Equal(templateID, period.template_id);
        }

        // The callers lower-case the code they look for, so "equals" on text ignores case: a ship code taken in
        // capitals is refused again.
        [Fact]
        public void RalreTroManager_RefusesAShipCodeTakenInCapitals()
        {
            int companyID = NewId(), personID = NewId();
            string code = "SHIP" + NewId();
            SignIn(personID, companyID);
            var manager = new RalreTroManager(new ApplicationDbContext());

            Assert.NotNull(manager.AddUpdateShip(new Ship { ship_code = code, company_id = companyID, ship_description = "Tanker", enabled = true }));

            Assert.Null(manager.AddUpdateShip(new Ship { ship_code = code, company_id = companyID, ship_description = "Other", enabled = true }));
            Assert.Single(manager.GetCompanyShipsTypes(companyID));
        }

        // A generated key of -1 marks a new row: the default settings of two new companies get keys of their own.
        [Fact]
        public void RalreTroManager_CreatesDefaultSettingsForTwoNewCompanies()
        {
            var manager = new RalreTroManager(new ApplicationDbContext());
            int first = NewId(), second = NewId();

            SignIn(NewId(), first);
            RalreTroSettings a = manager.GetRalreTroSettingsByCompanyID(first);
            SignIn(NewId(), second);
            RalreTroSettings b = manager.GetRalreTroSettingsByCompanyID(second);

            Assert.NotNull(a);
            Assert.NotNull(b);
            Assert.True(a.settings_id > 0 && b.settings_id > 0 && a.settings_id != b.settings_id);
            Assert.Equal(second, manager.GetRalreTroSettingsByCompanyID(second).company_id);
            Assert.Equal(b.settings_id, manager.GetRalreTroSettingsByCompanyID(second).settings_id);
        }
    }
}
