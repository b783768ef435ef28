/*
 * Runs the data library's managers against the shared PostgreSQL database the way the web site
 * calls them. Each test draws fresh random ids from NewId, so its rows do not meet those of other
 * tests or runs. Where a manager call takes no login, the test first signs in with
 * WebRequest.SignIn. Results are checked through the managers themselves or by reading the tables
 * they write with raw Npgsql queries. Assertions on single rows and counts depend on those ids
 * being new.
 */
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
        /// <summary>
        /// One generator shared by every test in the class. Random is not thread-safe, so each draw
        /// in NewId takes a lock on it.
        /// </summary>
        private static readonly Random rnd = new Random();
        /// <summary>
        /// Next(100000, int.MaxValue) gives 100000 up to int.MaxValue - 1. An id is therefore
        /// always positive and never equals a small fixed id such as the company 1 used by the
        /// wallet rows.
        /// </summary>
        private static int NewId() { lock (rnd) return rnd.Next(100000, int.MaxValue); }

        // A select without "single" whose caller keeps one row (getPeriodTemplatePeriodforDelByID) gets that row.
        [Fact]
        public void CompanyManager_ReadsOnePeriodOfATemplateById()
        {
            // The template has no row of its own here. The period is saved under the random
            // templateID and looked up again only to learn the period_id the database gave it.
            int templateID = NewId();
            var user = new LoginInfo { person_id = NewId(), company = NewId(), username = "btree" + NewId() };
            var manager = new CompanyManager(new ApplicationDbContext());
            manager.AddUpdatePeriodTemplatePeriods(new[] { new PeriodTemplatePeriods { code = "Q1", description = "First", start_date = DateTime.Today, end_date = DateTime.Today.AddDays(90) } }.ToList(), user, templateID);
            // Assert.Single both checks that the template holds exactly one period and returns it.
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
            // companyID is used both for sign-in and on the ship, so the refusal comes from the
            // code clash and not from a company mismatch.
            int companyID = NewId(), personID = NewId();
            string code = "SHIP" + NewId();
            // AddUpdateShip is passed only the ship, so the user is signed in first under the same
            // company.
            WebRequest.SignIn(personID, companyID);
            var manager = new RalreTroManager(new ApplicationDbContext());

            Assert.NotNull(manager.AddUpdateShip(new Ship { ship_code = code, company_id = companyID, ship_description = "Tanker", enabled = true }));

            // The second ship reuses the same code with another description. A null result,
            // together with a single listed ship, shows it was refused rather than saved as a
            // second row.
            Assert.Null(manager.AddUpdateShip(new Ship { ship_code = code, company_id = companyID, ship_description = "Other", enabled = true }));
            Assert.Single(manager.GetCompanyShipsTypes(companyID));
        }

        // A generated key of -1 marks a new row: the default settings of two new companies get keys of their own.
        [Fact]
        public void RalreTroManager_CreatesDefaultSettingsForTwoNewCompanies()
        {
            // Both companies are new, so neither has settings yet and each read has to create a
            // default row.
            var manager = new RalreTroManager(new ApplicationDbContext());
            int first = NewId(), second = NewId();

            WebRequest.SignIn(NewId(), first);
            RalreTroSettings a = manager.GetRalreTroSettingsByCompanyID(first);
            WebRequest.SignIn(NewId(), second);
            RalreTroSettings b = manager.GetRalreTroSettingsByCompanyID(second);

            Assert.NotNull(a);
            Assert.NotNull(b);
            // Keys above 0 that differ between the two companies show each row got a generated
            // key, rather than both keeping the new-row marker.
            Assert.True(a.settings_id > 0 && b.settings_id > 0 && a.settings_id != b.settings_id);
            Assert.Equal(second, manager.GetRalreTroSettingsByCompanyID(second).company_id);
            // A second read for the same company returns the same key, so the default row is made
            // once and not on every read.
            Assert.Equal(b.settings_id, manager.GetRalreTroSettingsByCompanyID(second).settings_id);

            // A company other than the signed-in user's gets its own default row, once.
            int third = NewId();
            // third is never signed in, while the session still belongs to second.
            RalreTroSettings c = manager.GetRalreTroSettingsByCompanyID(third);
            Assert.Equal(third, c.company_id);
            Assert.Equal(c.settings_id, manager.GetRalreTroSettingsByCompanyID(third).settings_id);
        }

        // The rules write filter dates day first (dd/MM/yyyy), and they are read so whatever the culture:
        // a changed rule prices the platts of its company in its period, and not one after it nor another company's.
        [Fact]
        public void RuleChangedReadsDayFirstFilterDatesInAnyCulture()
        {
            // ruleID is chosen here rather than generated, so the archive rows the rule produces
            // can be found by rule_id afterwards.
            int companyID = NewId(), ruleID = NewId();
            // Day 14 cannot be a month, so a date written 14/03/yyyy only reads right when taken
            // day first. The year, 2100 to 2799, changes from run to run.
            DateTime from = new DateTime(2100 + NewId() % 700, 3, 14);
            WebRequest.SignIn(NewId(), companyID);
            var manager = new RalreTroManager(new ApplicationDbContext());
            manager.AddUpdateRalreTroManagementSettings(new RalreTroSettings { company_id = companyID, results_decimal_precision = 5, bypass_restrictions = true });
            // The period covers from to from + 10 days inclusive of both ends as the platts below
            // assume.
            var period = manager.AddUpdateRalreTroRulePeriod(new RalreTroRulePeriod { code = "P" + ruleID, description = "", valid_from = from, valid_until = from.AddDays(10), company_id = companyID });
            using (var cnn = new Npgsql.NpgsqlConnection(ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString))
            {
                cnn.Open();
                // Four platts are inserted. Day 0 (648, fixing 1.085) and day 6 (700, fixing 1.1)
                // fall inside the period. Day 11 falls after valid_until. Day 3 belongs to another
                // random company. Only the first two may be priced.
                var cmd = new Npgsql.NpgsqlCommand("insert into company_daily_platts(platt_date, gas_oil, fixing_price, company_id) values (@d, 648, 1.085, @c), (@d + 6, 700, 1.1, @c), (@d + 11, 800, 1, @c), (@d + 3, 900, 1, @o)", cnn);
                cmd.Parameters.AddWithValue("d", NpgsqlTypes.NpgsqlDbType.Date, from);
                cmd.Parameters.AddWithValue("c", companyID);
                cmd.Parameters.AddWithValue("o", NewId());
                cmd.ExecuteNonQuery();
            }
            // The rule is passed straight to ruleChanged without being saved. Its fuel, port and
            // oiler ids match the one-entry lists passed with it.
            var rule = new RalreTroParam { param_id = ruleID, param_code = "R" + ruleID, param_value = 12.5m, fuel_id = 5, port_id = 1, oiler_id = 2, rule_period_id = period.period_id, company_id = companyID };

            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // The invariant culture reads numeric dates month first, so a parse that followed the
            // culture would fail on 14/03. The old culture is restored in finally so later tests
            // on this thread keep it.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            try
            {
                Assert.True(manager.ruleChanged(rule, new List<FuelType> { new FuelType { fuel_id = 5, fuel_code = "GO" } }, new List<Port> { new Port { port_id = 1, port_code = "PIR" } }, new List<Oiler> { new Oiler { oiler_id = 2, oiler_code = "OIL" } }));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }

            var prices = new List<string>();
            using (var cnn = new Npgsql.NpgsqlConnection(ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString))
            {
                cnn.Open();
                // The euro result is rounded to five places in SQL, and rows come out in date
                // order, so the strings compare exactly.
                var cmd = new Npgsql.NpgsqlCommand("select reference_date, rule_result_dollar, round(rule_result_euro, 5) from company_ralretro_archive where rule_id = @r order by reference_date", cnn);
                cmd.Parameters.AddWithValue("r", ruleID);
                using (var reader = cmd.ExecuteReader())
                    while (reader.Read())
                        prices.Add(reader.GetDateTime(0).ToString("yyyy-MM-dd") + " " + reader.GetDecimal(1) + " " + reader.GetDecimal(2));
            }
            // Worked figures: (648 + 12.5) / 1000 = 0.6605, and 0.6605 / 1.085 = 0.608756 rounds
            // to 0.60876. Likewise (700 + 12.5) / 1000 = 0.7125, and 0.7125 / 1.1 = 0.647727
            // rounds to 0.64773. No row for day 11 or day 3 is expected.
            Assert.Equal(new[] { from.ToString("yyyy-MM-dd") + " 0.6605 0.60876", from.AddDays(6).ToString("yyyy-MM-dd") + " 0.7125 0.64773" }, prices);
        }

        // A changed platt is priced with the rules of its company's period, though another company's period
        // covers the same day.
        [Fact]
        public void ChangedPlattIsPricedWithTheRulesOfItsCompanysPeriod()
        {
            int companyID = NewId(), otherID = NewId();
            // 300000 days is about 821 years, so the day falls between year 5000 and about 5821,
            // well inside the DateTime range.
            DateTime day = new DateTime(5000, 1, 1).AddDays(NewId() % 300000);
            var manager = new RalreTroManager(new ApplicationDbContext());
            WebRequest.SignIn(NewId(), otherID);
            // The other company's period is saved first on exactly the same dates, so choosing a
            // period by date alone would find it.
            manager.AddUpdateRalreTroRulePeriod(new RalreTroRulePeriod { code = "O", description = "", valid_from = day, valid_until = day.AddDays(10), company_id = otherID });
            WebRequest.SignIn(NewId(), companyID);
            manager.AddUpdateRalreTroManagementSettings(new RalreTroSettings { company_id = companyID, results_decimal_precision = 5, bypass_restrictions = true });
            var period = manager.AddUpdateRalreTroRulePeriod(new RalreTroRulePeriod { code = "P", description = "", valid_from = day, valid_until = day.AddDays(10), company_id = companyID });
            // The rule is saved through the manager, so param_id is generated and is read back
            // from the returned object.
            var rule = manager.AddUpdateRalreTroParam(new RalreTroParam { param_code = "R" + NewId(), param_value = 12.5m, fuel_id = 5, port_id = 1, oiler_id = 2, rule_period_id = period.period_id, company_id = companyID, enabled = true });

            Assert.True(manager.plattsChanged(new RalreTroDailyPlatts { platt_date = day, gas_oil = 648m, fixing_price = 1m, company_id = companyID },
                new List<FuelType> { new FuelType { fuel_id = 5, fuel_code = "GO" } }, new List<Port> { new Port { port_id = 1, port_code = "PIR" } }, new List<Oiler> { new Oiler { oiler_id = 2, oiler_code = "OIL" } }));

            using (var cnn = new Npgsql.NpgsqlConnection(ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString))
            {
                cnn.Open();
                var cmd = new Npgsql.NpgsqlCommand("select rule_result_dollar from company_ralretro_archive where rule_id = @r", cnn);
                cmd.Parameters.AddWithValue("r", rule.param_id);
                // (648 + 12.5) / 1000 = 0.6605. ExecuteScalar returns the single archive value,
                // compared as a decimal.
                Assert.Equal(0.6605m, cmd.ExecuteScalar());
            }
        }

        // The SPIF grid of a folder lists the company's SPIF headers (saved by SaveSPIFHeader) of that folder's
        // statuses (approved ones with drafts and adopted templates), newest first, and tells the folder it was read for.
        [Fact]
        public void SpifGridListsTheFoldersSpifsAndNamesTheFolder()
        {
            int companyID = NewId();
            WebRequest.SignIn(NewId(), companyID);
            var spifs = new SPIFundsManager(new ApplicationDbContext());
            // Four headers are saved: A (status 70), D (status 10) and P (status 30) for the
            // company, and O (status 70) for the next company id.
            foreach (var h in new[] { Tuple.Create("A", 70, companyID), Tuple.Create("D", 10, companyID), Tuple.Create("P", 30, companyID), Tuple.Create("O", 70, companyID + 1) })
                spifs.SaveSPIFHeader(new SPIFHeader { title = h.Item1, status = h.Item2 }, 1, h.Item3);
            // The folder filter carries "70" as text. All paging fields are strings, and a page of
            // 10 holds every header.
            var paging = new PagingQuery { filter = new System.Collections.Generic.List<Binarytree.Data.Extenders.FilterNode> { new Binarytree.Data.Extenders.FilterNode("70", "folder", "equals") }, sortField = "", sortOrder = "", totalPages = "0", totalRows = "0", pageIndex = "1", pageSize = "10" };

            // The result is read as dynamic because it is both enumerable and carries a Folder
            // property.
            dynamic grid = new SearchEngine(new ApplicationDbContext()).SearchSPIFunds(CurrentProfile.LoginUser, paging);

            Assert.NotNull(grid);
            Assert.Equal(70, (int)grid.Folder);
            // Trace: A (70) and D (10) belong in folder 70, P (30) does not, and O is another
            // company's. D was saved after A, so it comes first.
            Assert.Equal(new[] { "D", "A" }, ((System.Collections.Generic.IEnumerable<SPIFundSearch>)grid).Select(s => s.title));
        }

        // A person's wallet is read by the person's id (the wallet map's key), each person's own.
        [Fact]
        public void WalletReadByThePersonsId()
        {
            int first = NewId(), second = NewId();
            // The two wallets are inserted by raw SQL with 150 and 20, so each read below must
            // pick its own person's row.
            using (var cnn = new Npgsql.NpgsqlConnection(ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString))
            using (var cmd = new Npgsql.NpgsqlCommand("insert into mywallet_wallet_data (person_id, company_id, money_current) values (@a, 1, 150), (@b, 1, 20)", cnn))
            {
                cmd.Parameters.AddWithValue("a", first);
                cmd.Parameters.AddWithValue("b", second);
                cnn.Open();
                cmd.ExecuteNonQuery();
            }
            var manager = new MyWalletManager();

            Assert.Equal(150, manager.GetMyWallet(first).money_current);
            Assert.Equal(20, manager.GetMyWallet(second).money_current);
        }
    }
}
