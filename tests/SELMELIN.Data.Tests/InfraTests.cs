/*
 * Integration tests that call the data layer's managers and services against the PostgreSQL
 * databases named by the PgSqlServices and FilesDb connection strings, then check the results
 * through the code under test and by direct SQL through Scalar. Code that reads the current
 * request gets one on HttpContext.Current from SignedIn, and disposing SignedIn clears it again.
 * Code that needs a real ASP.NET host goes through HostedSite.Run, which passes plain values in
 * and gets plain values back. Each test makes its own ids, names or far-apart dates with NewId and
 * NewName, so its filtered queries match only its own rows. Sheet builds the spreadsheets that the
 * import tests load.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using Npgsql;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.Management;
using SELMELIN.Data.Mobile.Authorization;
using SELMELIN.Data.Services;
using SELMELIN.Data.Services.Magazine;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Magazine;
using SELMELIN.POCOs.Targets;
using Xunit;
using ShiftRecord = SELMELIN.POCOs.Shift.Shift;
using PersonShiftView = SELMELIN.POCOs.Shift.PersonShiftView;
using ShiftManager = SELMELIN.Data.Shift.ShiftManager;

namespace SELMELIN.Data.Tests
{
    /// <summary>
    /// The table maps' upsert, and roles, org chart, master lists, POIs, campaigns, shifts, targets,
    /// imports, data transfers, Shopify intake and notification batches, called as the web site calls them.
    /// </summary>
    public class InfraTests
    {
        /// <summary>
        /// One generator is shared by every test. NewId locks on it because concurrent calls can
        /// corrupt Random's state, and xUnit may run tests of different classes at the same time.
        /// </summary>
        private static readonly Random rnd = new Random();
        // Read before the code under test runs (and before any request is made).
        private static readonly string Db = ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString;
        /// <summary>
        /// This is the second database, which the TargetsService tests pass as the files
        /// connection. The replace test queries its company_store_target_daily_agenda_data table
        /// directly.
        /// </summary>
        private static readonly string FilesDb = ConfigurationManager.ConnectionStrings["FilesDb"].ConnectionString;
        /// <summary>
        /// Next's upper bound is exclusive, so ids range from 100000 to int.MaxValue - 1. Tests
        /// that add to an id must leave room, which is why the answer sheets test halves its ids
        /// before adding up to 4.
        /// </summary>
        private static int NewId() { lock (rnd) return rnd.Next(100000, int.MaxValue); }
        /// <summary>
        /// The prefix is followed by the first 12 hex digits of a dashless GUID. For example,
        /// NewName("ml") gives a 14-character code such as "ml" plus 12 hex digits.
        /// </summary>
        private static string NewName(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 12); }

        /// <summary>
        /// Each call opens and disposes its own connection and runs one statement with no explicit
        /// transaction, so every insert is committed on its own. Tests use it both for reads and
        /// for inserts that end in "returning …" just to execute them.
        /// </summary>
        internal static T Scalar<T>(string connection, string sql, params object[] values)
        {
            using (var conn = new NpgsqlConnection(connection))
            using (var cmd = new NpgsqlCommand(sql, conn))
            {
                // Parameters are named by position, p0, p1 and so on, and the SQL refers to them
                // as @p0, @p1. One value can therefore be used several times, as @p3 fills three
                // value columns of the company_store_target insert. A null value is sent as
                // DBNull.
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
                // The connection is opened only after all parameters are bound. The using blocks
                // close it even when the command throws.
                conn.Open();
                object value = cmd.ExecuteScalar();
                // The cast is an unbox, so T must match the column type exactly: count(*) comes
                // back as bigint and needs Scalar<long>, while an integer id needs Scalar<int>. No
                // row or a SQL NULL yields default(T), such as 0 or null.
                return value == null || value is DBNull ? default(T) : (T)value;
            }
        }

        /// <summary>
        /// A signed-in web request of the given user, as CurrentProfile sees it: HttpContext.Current with the
        /// user's identity and the profile in CurrentProfile's cache.
        /// </summary>
        internal sealed class SignedIn : IDisposable
        {
            /// <summary>
            /// The profile is cached under the username before any code reads CurrentProfile. Code
            /// under test therefore sees this LoginInfo, with its company, person_id and timezone,
            /// rather than one loaded from the database.
            /// </summary>
            public SignedIn(LoginInfo user) : this(user.username)
            {
                CurrentProfile.setLoginUserData(user.username, user);
            }

            /// <summary>
            /// A request of a user whose profile is not cached yet; the request's OWIN context holds its
            /// ApplicationDbContext, as the site's start-up puts it there.
            /// </summary>
            public SignedIn(string username)
            {
                // The request is for the root URL with an empty file name and query string. The
                // response writes to TextWriter.Null, so anything rendered is discarded.
                var context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
                // An empty role array means the principal is in no role. Only the identity's name
                // identifies the user.
                context.User = new GenericPrincipal(new GenericIdentity(username), new string[0]);
                // The key is the one ASP.NET Identity's OWIN Get<T> looks up:
                // "AspNet.Identity.Owin:" plus the type's assembly-qualified name, inside the
                // environment stored at Items["owin.Environment"]. Without it, code that asks the
                // request's OWIN context for ApplicationDbContext finds nothing. Each SignedIn
                // gets a new context.
                context.Items["owin.Environment"] = new Dictionary<string, object> { { "AspNet.Identity.Owin:" + typeof(ApplicationDbContext).AssemblyQualifiedName, new ApplicationDbContext() } };
                // HttpContext.Current is set only after the user and items are in place, so code
                // reading it never sees a half-built request. Any request set earlier is replaced.
                HttpContext.Current = context;
            }

            /// <summary>
            /// Dispose does not dispose the ApplicationDbContext placed in the OWIN environment. It
            /// only removes the request.
            /// </summary>
            public void Dispose()
            {
                // After the using block, code runs with no request and no signed-in user. For
                // example, DeleteMasterListItem in the master list test is called that way. A
                // later SignedIn replaces this state anyway.
                HttpContext.Current = null;
            }
        }

        /// <summary>
        /// A company of 0 means a new random company. Passing one places several users in the same
        /// company, as the logins report and dashboard tests need.
        /// </summary>
        private static LoginInfo NewUser(int company = 0)
        {
            int person = NewId();
            // The username is "infra" plus the person id, so it is as unique as the id. The zone
            // is fixed at UTC with id 1, and a test that needs another zone changes timezonecode
            // before signing in, as the notification batch test does.
            return new LoginInfo { company = company == 0 ? NewId() : company, person_id = person, username = "infra" + person, language = "en", timezone_id = 1, timezonecode = "UTC" };
        }

        // A map whose key the caller gives (score_scorecard_kpi_constraint) is inserted by UpSert when its
        // row is not there yet, and updated in place when it is.
        [Fact]
        public void ScorecardManager_SavesTheKpiConstraintOfANewKpiThenUpdatesIt()
        {
            // No request is needed here, because the company and person are passed to each save
            // explicitly.
            var manager = new ScorecardManager(new ApplicationDbContext());
            int company = NewId(), person = NewId();
            var kpi = new ScorecardKPI { scorecard_id = NewId(), category_id = NewId(), code = NewName("k"), title = "KPI", Constraint = new ScorecardKPIConstraint { maxpoints = 10, minpoints = 2 } };

            // The first save has no kpi_id, so the constraint row is inserted. The returned KPI
            // carries the id the database gave it, and its Constraint object is the one changed
            // below.
            ScorecardKPI saved = manager.SaveScorecardKPI(kpi, company, person);
            ScorecardKPIConstraint first = manager.GetScorecardKPIConstraint(saved.kpi_id);
            // Only maxpoints changes, so the second save must find the existing constraint row by
            // the KPI's id.
            saved.Constraint.maxpoints = 20;
            manager.SaveScorecardKPI(saved, company, person);
            ScorecardKPIConstraint second = manager.GetScorecardKPIConstraint(saved.kpi_id);

            Assert.NotNull(first);
            Assert.Equal(10, first.maxpoints);
            // The constraint row takes the KPI's scorecard id even though the test set
            // scorecard_id only on the KPI.
            Assert.Equal(saved.scorecard_id, first.scorecard_id);
            Assert.Equal(20, second.maxpoints);
            // After two saves there is exactly one row for the KPI, which shows the second save
            // updated the first row rather than inserting another.
            Assert.Equal(1L, Scalar<long>(Db, "select count(*) from score_scorecard_kpi_constraint where kpi_id = @p0", saved.kpi_id));
        }

        // A master list and its items are saved for the signed-in user's company; a deleted item leaves the list.
        [Fact]
        public void MasterListManager_SavesListAndItemsAndDeletesAnItem()
        {
            LoginInfo user = NewUser();
            var manager = new MasterListManager();
            MasterList list;
            MasterListItem keep, drop;
            // The saves run inside the request because the list's company and creator come from
            // the signed-in profile. The test never sets company_id or create_user, yet the
            // asserts below expect them to equal the user's company and person id.
            using (new SignedIn(user))
            {
                list = manager.SaveMasterItem(new MasterList { code = NewName("ml"), title = "Colours" });
                keep = manager.SaveMasterListItem(new MasterListItem { master_list_id = list.id, code = "R", title = "Red" });
                drop = manager.SaveMasterListItem(new MasterListItem { master_list_id = list.id, code = "G", title = "Green" });
                // The list object now carries the id from the first save, so this second save
                // changes its title in place.
                list.title = "Colours 2";
                manager.SaveMasterItem(list);
            }
            // The delete runs with no request and returns the number of rows removed, which is
            // expected to be 1.
            int deleted = manager.DeleteMasterListItem(drop);

            // Both getters are static and read the database with no request.
            MasterList stored = MasterListManager.GetMasterList(list.id);
            List<MasterListItem> items = MasterListManager.GetMasterListItemsByMasterListID(list.id);

            Assert.Equal(1, deleted);
            Assert.Equal("Colours 2", stored.title);
            Assert.Equal(user.company, stored.company_id);
            Assert.Equal(user.person_id, stored.create_user);
            // Assert.Single returns the only item, so its code is checked in the same step: only
            // "R" remains, and it has the id of the item that was kept.
            Assert.Equal("R", Assert.Single(items).code);
            Assert.Equal(keep.id, items[0].id);
        }

        // An item in use is kept when deleted.
        [Fact]
        public void MasterListManager_KeepsAnItemInUse()
        {
            LoginInfo user = NewUser();
            var manager = new MasterListManager();
            MasterListItem used;
            int listID;
            using (new SignedIn(user))
            {
                listID = manager.SaveMasterItem(new MasterList { code = NewName("ml"), title = "Sizes" }).id;
                // is_used marks the item as in use, which is the state the delete below is
                // expected to respect.
                used = manager.SaveMasterListItem(new MasterListItem { master_list_id = listID, code = "S", title = "Small", is_used = true });
            }

            manager.DeleteMasterListItem(used);

            // The item is still listed after the delete, so the list has exactly one item.
            Assert.Single(MasterListManager.GetMasterListItemsByMasterListID(listID));
        }

        // A shift is defined, users are put in it and a person's shifts are read back.
        [Fact]
        public void ShiftManager_DefinesShiftAndAssignsUsers()
        {
            LoginInfo user = NewUser();
            // The worker is a random person id with no person row. Only the ids are stored in the
            // assignment.
            int worker = NewId();
            var manager = new ShiftManager();
            ShiftRecord shift;
            List<PersonShiftView> assigned;
            using (new SignedIn(user))
            {
                shift = manager.AddUpdateShift(new ShiftRecord { company_id = user.company, code = NewName("s"), description = "Morning", start_time = new TimeSpan(6, 0, 0), end_time = new TimeSpan(14, 0, 0) });
                // The batch call returns the assignments with the shift_person_id each row was
                // given, which the asserts expect to be positive.
                assigned = manager.AddUpdateUsersInShift(new List<PersonShiftView> { new PersonShiftView { person_id = worker, shift_id = shift.shift_id } });
            }

            // The shifts are read outside the request, and the company comes from the LoginInfo
            // passed in. Because the company is new, exactly one shift is found.
            List<ShiftRecord> shifts = manager.GetShiftsByCompanyID(user);
            // The result is the ids of the shifts the worker is in, which here is only the shift
            // just made.
            List<int> ofWorker = manager.SearchPersonShifts(user, worker);

            Assert.Equal("Morning", Assert.Single(shifts).description);
            Assert.Equal(new TimeSpan(14, 0, 0), shifts[0].end_time);
            Assert.True(Assert.Single(assigned).shift_person_id > 0);
            Assert.Equal(new[] { shift.shift_id }, ofWorker);
        }

        // A shift that starts when it ends is refused, and a second save of a known shift updates it.
        [Fact]
        public void ShiftManager_RefusesEmptyShiftAndUpdatesKnownOne()
        {
            LoginInfo user = NewUser();
            var manager = new ShiftManager();
            ShiftRecord empty, first, again;
            using (new SignedIn(user))
            {
                // Start and end are both 08:00, a zero-length shift. AddUpdateShift returns null,
                // and the list below shows it was not stored.
                empty = manager.AddUpdateShift(new ShiftRecord { company_id = user.company, code = "e", description = "Empty", start_time = new TimeSpan(8, 0, 0), end_time = new TimeSpan(8, 0, 0) });
                // A shift from 22:00 to 06:00 ends before it starts by the clock, crossing
                // midnight, and is accepted.
                first = manager.AddUpdateShift(new ShiftRecord { company_id = user.company, code = "n", description = "Night", start_time = new TimeSpan(22, 0, 0), end_time = new TimeSpan(6, 0, 0) });
                first.description = "Night shift";
                // first now carries its shift_id, so this save updates that shift and returns the
                // same id.
                again = manager.AddUpdateShift(first);
            }

            Assert.Null(empty);
            Assert.Equal(first.shift_id, again.shift_id);
            // Only the night shift exists for the new company: the refused shift added no row and
            // the update added none either.
            Assert.Equal("Night shift", Assert.Single(manager.GetShiftsByCompanyID(user)).description);
        }

        // An empty selection saved for a user clears the user's shifts, and the cleared shifts are not read back.
        [Fact]
        public void ShiftManager_EmptySelectionClearsAUsersShifts()
        {
            LoginInfo user = NewUser();
            int before, after, current;
            using (new SignedIn(user))
            {
                // Shift ids are given as a comma-separated string, so "4,5" gives two entries. The
                // count read back is 2 even though those ids were not created here.
                ShiftManager.SaveShiftsForUser("4,5", user.person_id, user.company);
                before = ShiftManager.GetShiftsForUserByID(user.person_id).Count;
                // An empty string clears the user's shifts, so the next read returns none.
                ShiftManager.SaveShiftsForUser("", user.person_id, user.company);
                after = ShiftManager.GetShiftsForUserByID(user.person_id).Count;
                // This overload takes no user and reads the signed-in user from the request, so it
                // must run inside the using block.
                current = ShiftManager.GetShiftsForCurrentUser().Count;
            }

            Assert.Equal(2, before);
            Assert.Equal(0, after);
            Assert.Equal(0, current);
        }

        // A user's place in a shift is not taken over by a save of another company that names its id.
        [Fact]
        public void ShiftManager_KeepsAnotherCompanysUserInShift()
        {
            LoginInfo owner = NewUser(), other = NewUser();
            var manager = new ShiftManager();
            PersonShiftView placed, taken;
            using (new SignedIn(owner))
                placed = manager.AddUpdateUserInShift(new PersonShiftView { person_id = NewId(), shift_id = NewId() });
            using (new SignedIn(other))
                taken = manager.AddUpdateUserInShift(new PersonShiftView { shift_person_id = placed.shift_person_id, person_id = NewId(), shift_id = NewId() });

            Assert.Null(taken);
            Assert.Equal(owner.company, Scalar<int>(Db, "select company_id from person_shift where shift_person_id = @p0", placed.shift_person_id));
        }

        // A daily agenda file is stored for a day and the days up to its end; each day's file comes back
        // with its bytes from the files database.
        [Fact]
        public void TargetsService_StoresDailyAgendaFileForEachDay()
        {
            // The arguments are the main connection string and provider, then the files connection
            // string and provider.
            var service = new TargetsService(Db, "Npgsql", FilesDb, "Npgsql");
            // NewId() % 30000 gives 0 to 29999, so the day falls anywhere from 2200-01-01 up to
            // about 82 years later. A date-range read then finds only this test's rows.
            DateTime day = new DateTime(2200, 1, 1).AddDays(NewId() % 30000);
            // The bytes include 0 and 250 to 255, so the round trip is checked at both ends of the
            // byte range.
            byte[] bytes = { 0, 1, 2, 250, 255 };
            int company = NewId();

            // The second argument is the last day. The range from day to day+2 inclusive stores
            // three records, each with the given company and file name.
            service.InsertAgendaRecord(new DailyAgendaRecord { company_id = company, reference_date = day, file_name = "agenda", file_extension = ".pdf", file_data = bytes, create_user = 7 }, day.AddDays(2));
            List<DailyAgendaRecord> records = service.GetDailyAgendaRecords(day, day.AddDays(2));
            // The day+2 record is picked from the list by its date, and its bytes are then fetched
            // by record_id through GetDailyAgendaFile.
            DailyAgendaRecord last = service.GetDailyAgendaFile(records.Single(r => r.reference_date == day.AddDays(2)).record_id);

            Assert.Equal(3, records.Count);
            Assert.All(records, r => Assert.Equal(company, r.company_id));
            Assert.Equal(bytes, last.file_data);
            Assert.Equal("agenda", last.file_name);
        }

        // A new file for a day replaces the day's file.
        [Fact]
        public void TargetsService_ReplacesTheFileOfADay()
        {
            var service = new TargetsService(Db, "Npgsql", FilesDb, "Npgsql");
            DateTime day = new DateTime(2200, 1, 1).AddDays(NewId() % 30000);

            // The last day equals the first, so each call covers one day. Both calls target the
            // same day.
            service.InsertAgendaRecord(new DailyAgendaRecord { company_id = 1, reference_date = day, file_name = "old", file_extension = ".pdf", file_data = new byte[] { 1 } }, day);
            service.InsertAgendaRecord(new DailyAgendaRecord { company_id = 1, reference_date = day, file_name = "new", file_extension = ".pdf", file_data = new byte[] { 2 } }, day);
            // Only one record is read back for the day, and it is the second file.
            DailyAgendaRecord record = Assert.Single(service.GetDailyAgendaRecords(day, day));

            Assert.Equal("new", record.file_name);
            Assert.Equal(new byte[] { 2 }, service.GetDailyAgendaFile(record.record_id).file_data);
            // This checks the whole files table, not just this day's rows: it counts data rows
            // whose record_id has no row with non-null file_data, and expects 0.
            Assert.Equal(0L, Scalar<long>(FilesDb, "select count(*) from company_store_target_daily_agenda_data d where not exists (select 1 from company_store_target_daily_agenda_data x where x.record_id = d.record_id and x.file_data is not null)"));
        }

        // A daily agenda file active until the next day is stored for that day too.
        [Fact]
        public void TargetsService_StoresDailyAgendaFileUpToTheNextDay()
        {
            var service = new TargetsService(Db, "Npgsql", FilesDb, "Npgsql");
            DateTime day = new DateTime(2200, 1, 1).AddDays(NewId() % 30000);

            // Ending at day+1 stores the file for two days. The dates are sorted before they are
            // compared with day and day+1.
            service.InsertAgendaRecord(new DailyAgendaRecord { company_id = 1, reference_date = day, file_name = "agenda", file_extension = ".pdf", file_data = new byte[] { 1 } }, day.AddDays(1));

            Assert.Equal(new[] { day, day.AddDays(1) }, service.GetDailyAgendaRecords(day, day.AddDays(1)).Select(r => r.reference_date).OrderBy(d => d));
        }

        // Each visit of a person to the targets page is logged as a row of its own.
        [Fact]
        public void TargetsManager_LogsEachTargetVisit()
        {
            int person = NewId();
            var targets = new TargetsManager(new ApplicationDbContext());

            // The same person is logged twice in a row, and each call returns its own new log row.
            LogPersonTargetVisit first = targets.LogPersonTargetVisit(person);
            LogPersonTargetVisit second = targets.LogPersonTargetVisit(person);

            Assert.True(first.log_id > 0);
            Assert.NotEqual(first.log_id, second.log_id);
            // Two rows for the person show that the second visit added a row rather than updating
            // the first.
            Assert.Equal(2L, Scalar<long>(Db, "select count(*) from log_person_target_visit where person_id = @p0", person));
        }

        // A store's target is read with the opening hours kept under the store's own company; a raised
        // MDA target submitted before the time limit is kept, and the AC target stays as it was; each salesman's
        // row takes its employee category's share (HOME: MDA+AC+SDA, TECH: BG+COM, TELECOMS: TEL) split over
        // that category's rows of the store and day, as GetSalesmenTargetInfo reads it back per salesman.
        [Fact]
        public void StoreTargetReadAndSubmittedUnderTheStoresCompany()
        {
            // The new user's company owns the store, its hours and its targets. GetStoreTarget
            // runs under that company's request.
            LoginInfo user = NewUser();
            string store = NewName("st");
            DateTime day = new DateTime(2031, 3, 3);
            Scalar<int>(Db, "insert into company_stores (company_id, store_code, description, active) values (@p0, @p1, 'Main street', true) returning store_id", user.company, store);
            // The opening hours are 9 to 21 on every weekday, so 21 − 9 = 12 hours, which is what
            // store_oper_hours_total is expected to be for the day.
            Scalar<int>(Db, "insert into company_store_oper_hours (company_id, store, monday_from, monday_to, tuesday_from, tuesday_to, wednesday_from, wednesday_to, thursday_from, thursday_to, friday_from, friday_to, saturday_from, saturday_to, sunday_from, sunday_to) values (@p0, @p1, 9, 21, 9, 21, 9, 21, 9, 21, 9, 21, 9, 21, 9, 21) returning table_id", user.company, store);
            // This is the store's header row for the day: budget 1500, margin 300 and 20 work
            // hours.
            Scalar<int>(Db, "insert into company_store_target_header (store, trndate, budget_value, budget_value_wif, budget_value_adj, budget_margin, budget_margin_wif, total_workhours, create_date) values (@p0, @p1, 1500, 1500, 1500, 300, 300, 20, now()) returning table_id", store, day);
            // There are four category targets: MDA 1000, AC 500, BG 300 and TEL 200. Each
            // category's margin is a fifth of its value through @p3 / 5, for example 200 for MDA.
            foreach (var category in new[] { new object[] { "01 MDA", 1000m }, new object[] { "04 AC", 500m }, new object[] { "02 BG", 300m }, new object[] { "07 TEL", 200m } })
                Scalar<int>(Db, "insert into company_store_target (store, category, trndate, budget_value, budget_value_wif, budget_value_adj, budget_margin, budget_margin_wif, budget_margin_adj, budget_margin_pct, create_date) values (@p0, @p1, @p2, @p3, @p3, @p3, @p3 / 5, @p3 / 5, @p3 / 5, 0.2, now()) returning table_id", store, category[0], day, category[1]);
            string[] employees = { NewName("e"), NewName("e"), NewName("e"), NewName("e") };
            // Each salesman is a person row whose employee_code equals its username. The salesman
            // target rows below refer to them by that code.
            foreach (string employee in employees)
                Scalar<int>(Db, "insert into person (username, first_name, last_name, employee_code) values (@p0, 'Sam', 'Lee', @p0) returning person_id", employee);
            // Five salesman rows start at 100 each: two HOME rows for employees 0 and 1, two TECH
            // rows for employee 2 at 10:00 and 11:00, and one TELECOMS row for employee 3.
            foreach (var row in new[] { new[] { "HOME", employees[0], "10:00" }, new[] { "HOME", employees[1], "10:00" }, new[] { "TECH", employees[2], "10:00" }, new[] { "TECH", employees[2], "11:00" }, new[] { "TELECOMS", employees[3], "10:00" } })
                Scalar<int>(Db, "insert into company_store_salesman_target (store, category, trndate, trntime, employee, budget_value, budget_value_wif, budget_margin_wif, create_date) values (@p0, @p1, @p2, @p3::time, @p4, 100, 100, 20, now()) returning table_id", store, row[0], day, row[2], row[1]);
            var targets = new TargetsManager(new ApplicationDbContext());
            StoreTarget read, submitted;
            var salesmen = new List<SalesmanTargetInfo>();
            using (new SignedIn(user))
            {
                read = targets.GetStoreTarget(store, day, user.person_id);
                // MDA is raised from the stored 1000 to 1050 before submitting. AC is left at 500.
                read.mda_sales_target = 1050m;
                submitted = targets.SubmitTarget(read, user.person_id, user.company, day);
                // There is one call per employee category, and all results are gathered so each
                // employee's total can be picked below.
                foreach (string category in new[] { "HOME", "TECH", "TELECOMS" })
                    salesmen.AddRange(targets.GetSalesmenTargetInfo(submitted, store, day, user.company, user.person_id, category));
            }

            // The _init value keeps the stored 1000, while mda_sales_target carries the submitted
            // 1050.
            Assert.Equal(1000m, read.mda_sales_target_init);
            Assert.Equal(500m, read.ac_sales_target);
            Assert.Equal(12, read.store_oper_hours_total);
            Assert.Equal(1050m, submitted.mda_sales_target);
            Assert.Equal(500m, submitted.ac_sales_target);
            // HOME gets MDA+AC+SDA = 1050 + 500 + 0, since there is no SDA row, which is 1550
            // split over two HOME rows, so 775 each. TECH gets BG+COM = 300 + 0 over employee 2's
            // two rows, 150 each, which totals 300 for that employee. TELECOMS gets TEL 200 over
            // one row.
            Assert.Equal(new[] { 775m, 775m, 300m, 200m }, employees.Select(e => salesmen.Single(s => s.employee_code == e).total_sales_target));
            // This reads the stored rows directly, ordered by category and then time, with values
            // rounded. Each row holds its share, and the two TECH rows hold 150 each.
            Assert.Equal("HOME 775, HOME 775, TECH 150, TECH 150, TELECOMS 200", Scalar<string>(Db, "select string_agg(category || ' ' || round(budget_value_wif), ', ' order by category, trntime) from company_store_salesman_target where store = @p0", store));
        }

        // The target hint rules grid lists the company's rules, each with its priority's name.
        [Fact]
        public void TargetHintRulesGridNamesEachRulesPriority()
        {
            LoginInfo user = NewUser();
            var targets = new TargetsManager(new ApplicationDbContext());
            // There is no filter, the sort is by priority ascending, and the request is for page 1
            // of 10 rows. The paging counts are strings.
            var paging = new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode>(), sortField = "priority", sortOrder = "ASC", totalPages = "0", totalRows = "0", pageIndex = "1", pageSize = "10" };
            // The day is 2040-01-01 plus the company id modulo 20000, so different new companies
            // mostly save on different days.
            DateTime day = new DateTime(2040, 1, 1).AddDays(user.company % 20000); // a similar rule of any company blocks a save
            dynamic grid;
            using (new SignedIn(user))
            {
                // Two rules for the same day and category carry the priorities Highest and Normal.
                // Both are saved under the signed-in company.
                foreach (var priority in new[] { TargetHintPriority.Highest, TargetHintPriority.Normal })
                    targets.SaveTargetHintRule(new TargetHintRule { date_from = day, date_to = day, hint = "call first", employee_category = 1, groups = "", stores = "", priority = (int)priority }, user.company, user.person_id, "en", "");
                grid = new SearchEngine(new ApplicationDbContext()).SearchTargetHintRules(user, paging);
            }

            // The grid is dynamic and is cast to read its rows. Under the ascending priority sort
            // the expected names come as Normal, then Highest.
            Assert.Equal(new[] { "Normal", "Highest" }, ((IEnumerable<SearchTargetHintRule>)grid).Select(r => r.priority_description));
        }

        // A store with no hint rule of its own or of its groups is given the general hint, not one bound to
        // another store.
        [Fact]
        public void StoreWithoutItsOwnHintRuleIsGivenTheGeneralHint()
        {
            LoginInfo user = NewUser();
            string store = NewName("st");
            int category = NewId();
            DateTime day = new DateTime(2060, 1, 1).AddDays(NewId() % 20000);
            Scalar<int>(Db, "insert into company_stores (company_id, store_code, active) values (@p0, @p1, true) returning store_id", user.company, store);
            // Two rules share the day, category and company. The general rule has empty stores and
            // priority 1, and the other rule names another store and has priority 5.
            foreach (var rule in new[] { new object[] { "", "general", 1 }, new object[] { NewName("st"), "other store", 5 } })
                Scalar<int>(Db, "insert into company_store_target_hint_rule (date_from, date_to, employee_category, groups, stores, hint, priority, company_id) values (@p0, @p0, @p1, '', @p2, @p3, @p4, @p5) returning rule_id", day, category, rule[0], rule[1], rule[2], user.company);

            // No request is needed, since the category, store, day and company are all passed. The
            // general hint is expected even though the other rule has the higher number.
            TargetHintRule hint = new TargetsManager(new ApplicationDbContext()).GetTargetHintRule(category, store, day, user.company);

            Assert.Equal("general", hint.hint);
        }

        // The target submissions grid lists the stores' targets submitted in a time range, each with its store
        // and the person who submitted it, and not a store whose target was not submitted.
        [Fact]
        public void TargetSubmitsGridListsEachSubmissionWithItsStoreAndPerson()
        {
            LoginInfo user = NewUser();
            DateTime day = new DateTime(2031, 3, 3);
            // The person row uses the user's own person_id, so each submission can be joined to
            // the submitter's last name and employee code, which is the username.
            Scalar<int>(Db, "insert into person (person_id, username, first_name, last_name, employee_code) values (@p0, @p1, 'Ann', 'Lee', @p1) returning person_id", user.person_id, user.username);
            string[] stores = { NewName("st"), NewName("st"), NewName("st") };
            var targets = new TargetsManager(new ApplicationDbContext());
            foreach (string store in stores)
            {
                Scalar<int>(Db, "insert into company_stores (company_id, store_code, active) values (@p0, @p1, true) returning store_id", user.company, store);
                // Only Monday's hours are given here.
                Scalar<int>(Db, "insert into company_store_oper_hours (company_id, store, monday_from, monday_to) values (@p0, @p1, 9, 21) returning table_id", user.company, store);
                Scalar<int>(Db, "insert into company_store_target_header (store, trndate, budget_value, create_date) values (@p0, @p1, 1000, now()) returning table_id", store, day);
                Scalar<int>(Db, "insert into company_store_target (store, category, trndate, budget_value, budget_value_wif, create_date) values (@p0, '01 MDA', @p1, 1000, 1000, now()) returning table_id", store, day);
                // A new request is made for each store. The third store's target is not submitted,
                // so it must not appear in the grid.
                using (new SignedIn(user))
                    if (store != stores[2])
                        targets.SubmitTarget(targets.GetStoreTarget(store, day, user.person_id), user.person_id, user.company, day);
            }
            // The filters keep the three stores and the submissions made from today's start up to
            // tomorrow's start. The rows are sorted by store code ascending.
            var paging = new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode> { new Binarytree.Data.Extenders.FilterNode(string.Join(",", stores), "store_code", "in"), new Binarytree.Data.Extenders.FilterNode(DateTime.Today.ToString("yyyy-MM-dd"), "submit_time", ">="), new Binarytree.Data.Extenders.FilterNode(DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"), "submit_time", "<") }, sortField = "store_code", sortOrder = "ASC", totalPages = "0", totalRows = "0", pageIndex = "1", pageSize = "10" };
            var rows = (List<TargetSubmitAdminView>)new SearchEngine(new ApplicationDbContext()).TargetSubmits(user, paging);

            // The expected rows are the first two stores in ordinal order. The third, unsubmitted
            // store is absent.
            Assert.Equal(stores.Take(2).OrderBy(s => s, StringComparer.Ordinal), rows.Select(r => r.store_code));
            // Each row joins the submitter's person row, whose last name is "Lee" and whose
            // employee code is the username.
            Assert.All(rows, r => Assert.Equal("Lee/" + user.username, r.last_name + "/" + r.employee_code));
        }

        // A batch is composed with its audience; read back, its times are in the batch's zone and its
        // audience is the one given.
        [Fact]
        public void NotificationBatchService_ComposesBatchWithAudience()
        {
            LoginInfo user = NewUser();
            // The zone is set before SignedIn caches this LoginInfo, so the profile the services
            // read carries Europe/Athens.
            user.timezonecode = "Europe/Athens";
            var batches = new NotificationBatchService(Db, "Npgsql");
            var audiences = new NotificationTargetAudienceService(Db, "Npgsql");
            // The start is 10:00 local time in the batch's zone.
            DateTime start = new DateTime(2031, 7, 1, 10, 0, 0);
            NotificationBatchDetail saved;
            List<NotificationTargetAudienceDetail> audience;
            using (new SignedIn(user))
            {
                saved = batches.UpsertNotificationBatch(new NotificationBatchDetail { title = "Sale", content = "Today only", start_on = start, sending_time = start, status = 1, timezone_id = user.timezone_id }, user.person_id, user.company, user);
                // The first audience has two entries. The next upsert, for the same batch, gives
                // only one of them.
                audiences.UpsertNotificationBatch(new List<NotificationTargetAudienceDetail> { new NotificationTargetAudienceDetail { audience_type = 1, item_id = 5 }, new NotificationTargetAudienceDetail { audience_type = 2, item_id = 9 } }, saved.id, user.person_id, user.company);
                // After the second upsert only item 9 is left, both in the list returned here and
                // in the batch read below.
                audience = audiences.UpsertNotificationBatch(new List<NotificationTargetAudienceDetail> { new NotificationTargetAudienceDetail { audience_type = 2, item_id = 9 } }, saved.id, user.person_id, user.company);
            }
            // The read runs outside the request and takes the LoginInfo, with its zone, as an
            // argument.
            NotificationBatchDetail read = batches.GetNotificationBatch(saved.id, user.company, user);

            Assert.Equal("Sale", read.title);
            Assert.Equal(start, read.start_on);
            // 10:00 on 1 July in Europe/Athens, which is UTC+3 in summer, is stored as 07:00. Read
            // back through the service it is 10:00 again.
            Assert.Equal(new DateTime(2031, 7, 1, 7, 0, 0), Scalar<DateTime>(Db, "select start_on from mag_notification_batch where id = @p0", saved.id));
            var member = Assert.Single(read.notification_target_audience);
            Assert.Equal(9, member.item_id);
            Assert.Single(audience);
        }
        // The audience of a notification batch and of a background notification reads back
        // with each entry's name by its type: the member group's title, the segment's name, the
        // person's name.
        [Fact]
        public void NotificationAudiencesAreLabelledWithTheirNames()
        {
            LoginInfo user = NewUser();
            // The group, segment and person rows give the labels that types 10, 20 and 30 are
            // expected to resolve to.
            int group = Scalar<int>(Db, "insert into mag_member_group(title, company_id, is_deleted) values ('VIP clients', @p0, false) returning id", user.company);
            int segment = Scalar<int>(Db, "insert into mag_my_product_member_segment(name, company_id, is_deleted) values ('Young adults', @p0, false) returning id", user.company);
            int person = Scalar<int>(Db, "insert into person(first_name, last_name, username) values ('Ann', 'Lee', @p0) returning person_id", NewName("u"));
            // Argument 0 inserts a notification batch, and any other value inserts a background
            // notification. Either way it returns the new row's id for the audience to hang on.
            Func<int, int> batch = table => Scalar<int>(Db, table == 0 ? "insert into mag_notification_batch(title, company_id) values ('Sale', @p0) returning id" : "insert into mobileapp_background_notification(title, company_id) values ('Sale', @p0) returning id", user.company);
            // This builds one audience entry from a type and an item id.
            Func<int, int, NotificationTargetAudienceDetail> entry = (type, item) => new NotificationTargetAudienceDetail { audience_type = type, item_id = item };

            List<NotificationTargetAudienceDetail> audience;
            List<SELMELIN.POCOs.MobileApp.BackgroundNotificationTargetAudienceDetail> background;
            using (new SignedIn(user))
            {
                // The types 10, 20 and 30 name the group, the segment and the person in turn. The
                // labels come back in the returned list.
                audience = new NotificationTargetAudienceService(Db, "Npgsql").UpsertNotificationBatch(new List<NotificationTargetAudienceDetail> { entry(10, group), entry(20, segment), entry(30, person) }, batch(0), user.person_id, user.company);
                background = new SELMELIN.Data.Services.MobileApp.BackgroundNotificationTargetAudienceService(Db, "Npgsql").UpsertBackgroundNotificationTargetAudience(new List<SELMELIN.POCOs.MobileApp.BackgroundNotificationTargetAudienceDetail> { new SELMELIN.POCOs.MobileApp.BackgroundNotificationTargetAudienceDetail { audience_type = 30, item_id = person } }, batch(1), user.person_id, user.company);
            }

            // Sorted by type, the labels are the group's title, the segment's name and the
            // person's first and last name.
            Assert.Equal(new[] { "VIP clients", "Young adults", "Ann Lee" }, audience.OrderBy(a => a.audience_type).Select(a => a.label));
            Assert.Equal("Ann Lee", Assert.Single(background).label);
        }
        // A role is saved with its module permissions and a related role; another company cannot delete it.
        [Fact]
        public void AdministrationService_SavesRoleWithPermissionsAndRelatedRole()
        {
            int company = NewId(), person = NewId();
            var service = new AdministrationService(Db, "Npgsql", new ApplicationDbContext());
            // The lead role is saved first so that its code can be named as the related role
            // below.
            Role lead = service.SaveRole(new Role { code = NewName("r"), description = "Lead", active = true, relatedRoles = new List<string>() }, company, person);

            // Two module permissions are given: pcode 100 with 2000 and pcode 200 with 1000. The
            // saved role lists the lead role as related.
            RoleDTO saved = service.SaveRoleWithPermissions(new RoleDTO
            {
                role = new Role { code = NewName("r"), description = "Seller", active = true, relatedRoles = new List<string> { lead.code } },
                permissions = new List<RolePermissionDTO> { new RolePermissionDTO { pcode = 100, permission_type = 2000 }, new RolePermissionDTO { pcode = 200, permission_type = 1000 } }
            }, person, company);
            // Deleting under another company id returns false, and the role row stays.
            bool byOther = service.DeleteRole(saved.role.role_id, company + 1);

            Assert.True(saved.role.role_id > 0);
            // The related role is stored by the lead's role id, even though it was given by code.
            Assert.Equal(new List<int> { lead.role_id }, service.GetCompanyRoleRelatedRoleIDsByRoleID(saved.role.role_id));
            Assert.Equal(2L, Scalar<long>(Db, "select count(*) from company_role_module_permissions where role_id = @p0 and company_id = @p1", saved.role.role_id, company));
            // The value is cast to bigint so the maximum compares numerically and Scalar<long> can
            // unbox it. 2000 comes from pcode 100.
            Assert.Equal(2000L, Scalar<long>(Db, "select max(permission_value_pcode::bigint) from company_role_module_permissions where role_id = @p0", saved.role.role_id));
            Assert.False(byOther);
            Assert.Equal(1L, Scalar<long>(Db, "select count(*) from company_role where role_id = @p0", saved.role.role_id));
            // Under its own company the delete returns true and the row is gone.
            Assert.True(service.DeleteRole(saved.role.role_id, company));
            Assert.Equal(0L, Scalar<long>(Db, "select count(*) from company_role where role_id = @p0", saved.role.role_id));
        }

        // A new role saved without related roles is saved.
        [Fact]
        public void AdministrationService_SavesNewRoleWithoutRelatedRoles()
        {
            int company = NewId(), person = NewId();
            // relatedRoles is left unset, unlike in the test above, and the role is still stored
            // under the company.
            Role role = new AdministrationService(Db, "Npgsql", new ApplicationDbContext()).SaveRole(new Role { code = NewName("r"), description = "Clerk", active = true }, company, person);

            Assert.Equal(1L, Scalar<long>(Db, "select count(*) from company_role where role_id = @p0 and company_id = @p1", role.role_id, company));
        }

        // A users-bridge category maps to one role; a second record for the same source category is refused.
        [Fact]
        public void AdministrationService_MapsBridgeCategoryOnce()
        {
            int company = NewId();
            string source = NewName("cat");
            var service = new AdministrationService(Db, "Npgsql", new ApplicationDbContext());

            // The source category is padded with spaces on both sides, but a lookup by the bare
            // value finds it, as the asserts below expect.
            SELMELIN.POCOs.Company.UsersBridgeMapRecord first = service.AddUpdateUsersBridgeMap(new SELMELIN.POCOs.Company.UsersBridgeMapRecord { source_category = " " + source + " ", selmelin_role = "SALES" }, 5, company);
            // The same category without the spaces is refused with null, so the padding does not
            // make it a second category.
            SELMELIN.POCOs.Company.UsersBridgeMapRecord second = service.AddUpdateUsersBridgeMap(new SELMELIN.POCOs.Company.UsersBridgeMapRecord { source_category = source, selmelin_role = "HQ" }, 5, company);

            Assert.True(first.category_id > 0);
            Assert.Null(second);
            var stored = Assert.Single(service.GetUserBridgeMapRecordBySource(source));
            Assert.Equal("SALES", stored.selmelin_role);
            Assert.Equal(company, stored.company_id);
        }
        // A deleted users-bridge mapping frees its source category for a new mapping.
        [Fact]
        public void AdministrationService_MapsDeletedBridgeCategoryAgain()
        {
            string source = NewName("cat");
            int company = NewId();
            var service = new AdministrationService(Db, "Npgsql", new ApplicationDbContext());
            // The mapping is added and then deleted, so its category can be mapped again below.
            service.DeleteUsersBridgeMap(service.AddUpdateUsersBridgeMap(new SELMELIN.POCOs.Company.UsersBridgeMapRecord { source_category = source, selmelin_role = "SALES" }, 5, company));

            SELMELIN.POCOs.Company.UsersBridgeMapRecord again = service.AddUpdateUsersBridgeMap(new SELMELIN.POCOs.Company.UsersBridgeMapRecord { source_category = source, selmelin_role = "HQ" }, 5, company);

            Assert.NotNull(again);
            Assert.Equal("HQ", Assert.Single(service.GetUserBridgeMapRecordBySource(source)).selmelin_role);
        }

        // A job title is added and changed for the signed-in company; a title placed in a chart is not deleted.
        [Fact]
        public void AdmininistrationManager_MaintainsTitlesAndKeepsCharted()
        {
            LoginInfo user = NewUser();
            var titles = new AdmininistrationManager(new ApplicationDbContext());
            company_titles added = titles.AddUpdateTitle(new company_titles { code = NewName("t"), description = "Clerk", active = true }, user);
            company_titles charted = titles.AddUpdateTitle(new company_titles { code = NewName("t"), description = "Manager", active = true }, user);
            // Passing the title_id of the first title updates its description in place.
            titles.AddUpdateTitle(new company_titles { title_id = added.title_id, code = added.code, description = "Senior clerk", active = true }, user);
            using (var db = new ApplicationDbContext())
            {
                // A chart row refers to the charted title, and that row is what the delete below
                // is expected to respect.
                db.company_titles_chart.Add(new company_titles_chart { title_id = charted.title_id, company_id = user.company, chart_id = NewId() });
                db.SaveChanges();
            }

            // A new manager with a fresh context reads from the database rather than from entities
            // the first context already tracks.
            var next = new AdmininistrationManager(new ApplicationDbContext());
            int keptCharted = next.DeleteTitle(charted, user);

            Assert.Equal("Senior clerk", next.getTitleByID(added.title_id).description);
            Assert.Equal(user.company, next.getTitleByID(added.title_id).company_id);
            // A title placed in a chart gets -1 from the delete and is still found. The uncharted
            // title gets 1 and is gone.
            Assert.Equal(-1, keptCharted);
            Assert.NotNull(next.getTitleByID(charted.title_id));
            Assert.Equal(1, next.DeleteTitle(added, user));
            Assert.Null(new AdmininistrationManager(new ApplicationDbContext()).getTitleByID(added.title_id));
        }

        // A user group is added and its people are listed; a group of another company is not changed.
        [Fact]
        public void AdmininistrationManager_AddsUserGroupWithPeople()
        {
            LoginInfo user = NewUser();
            var manager = new AdmininistrationManager(new ApplicationDbContext());
            company_groups group = manager.AddUpdateUserGroup(new company_groups { code = NewName("g"), description = "Night team", active = true }, user);
            int personID;
            using (var db = new ApplicationDbContext())
            {
                // The person is added through EF, and its person_id is filled in when SaveChanges
                // inserts the row.
                var member = new person { first_name = "Ann", last_name = NewName("L"), username = NewName("u") };
                db.person.Add(member);
                db.SaveChanges();
                personID = member.person_id;
            }
            // Only the person's id is needed to add them to the group.
            manager.addNewgroupPerson(new person { person_id = personID }, group.group_id, user);
            // A user of another company names the same group_id. The call returns null, and the
            // description stays "Night team".
            company_groups other = new AdmininistrationManager(new ApplicationDbContext()).AddUpdateUserGroup(new company_groups { group_id = group.group_id, code = group.code, description = "Taken over" }, NewUser());

            List<person> people = new AdmininistrationManager(new ApplicationDbContext()).getgroupPeopleById(group.group_id);

            Assert.Equal(personID, Assert.Single(people).person_id);
            Assert.Null(other);
            Assert.Equal("Night team", new AdmininistrationManager(new ApplicationDbContext()).getUserGroupByID(group.group_id).description);
        }

        // POIs are saved and grouped; the group lists them and a POI added twice stays once; a POI's detail names its type.
        [Fact]
        public void PoiService_GroupsPoisAndListsThem()
        {
            LoginInfo user = NewUser();
            int company = user.company, person = user.person_id;
            var service = new SELMELIN.Data.Poi.PoiService(Db, "Npgsql");
            PoiType type;
            using (new SignedIn(user))
            {
                // The POI type is saved inside a request. The POIs and the group are saved outside
                // one, with the company and person passed.
                type = service.AddUpdatePoiType(new PoiType { type_name = "Shops", type_code = "SH", company_id = company }, person, company);
            }
            SELMELIN.POCOs.Poi shop = service.SavePoi(new SELMELIN.POCOs.Poi { type = type.id, name = "Shop", description = "Corner shop", latitude = 37.9m, longitude = 23.7m }, person, company);
            SELMELIN.POCOs.Poi kiosk = service.SavePoi(new SELMELIN.POCOs.Poi { type = type.id, name = "Kiosk", description = "Station kiosk", latitude = 38.0m, longitude = 23.8m }, person, company);
            PoiGroup group = service.AddUpdatePoiGroup(new PoiGroup { company_id = company, code = NewName("pg"), title = "Centre" }, company, person);
            // A second group with the same code in the same company is refused with null.
            PoiGroup sameCode = service.AddUpdatePoiGroup(new PoiGroup { company_id = company, code = group.code, title = "Again" }, company, person);

            // The shop is listed twice in one call. Only two detail rows are stored, so the
            // duplicate is kept once.
            service.AddPoisInPoiGroup(new List<PoiGroupDetail> { new PoiGroupDetail { company_group_poi_id = group.company_group_poi_id, poi_id = shop.id }, new PoiGroupDetail { company_group_poi_id = group.company_group_poi_id, poi_id = kiosk.id }, new PoiGroupDetail { company_group_poi_id = group.company_group_poi_id, poi_id = shop.id } }, person, company);
            List<Generic_ListItemCustom> inGroup = service.GetPoiByGroup(group.company_group_poi_id, company, "");

            Assert.Equal(2, service.GetPois(company).Count);
            Assert.Null(sameCode);
            // In the list, idPlus holds each POI's id and id holds its type id.
            Assert.Equal(new[] { kiosk.id, shop.id }.OrderBy(i => i), inGroup.Select(i => i.idPlus).OrderBy(i => i));
            Assert.All(inGroup, i => Assert.Equal(type.id, i.id));
            Assert.Equal(2L, Scalar<long>(Db, "select count(*) from company_group_poi_detail where company_group_poi_id = @p0", group.company_group_poi_id));
            Assert.Equal("Shops", service.GetPoiDetailByID(shop.id).type_name);
        }

        // A POI's answer sheets grid lists the sheets answered at the POI, not a deleted one nor another POI's.
        [Fact]
        public void PoiAnswerSheetsGridListsThePoisSheets()
        {
            LoginInfo user = NewUser();
            // Both ids are halved so that poi + 1 and first + 3 stay within int.
            int poi = NewId() / 2, first = NewId() / 2;
            // There are four answer rows: two live ones at the POI, one deleted one, and one at
            // the next POI id. first increases by one per row.
            foreach (var row in new[] { new object[] { poi, false }, new object[] { poi, false }, new object[] { poi, true }, new object[] { poi + 1, false } })
                Scalar<int>(Db, "insert into questionnaire_answer (questionnaire_answer_id, company_id, person_id, poi_id, is_deleted, finished, create_date) values (@p0, @p1, @p2, @p3, @p4, true, now()) returning questionnaire_answer_id", first++, user.company, user.person_id, row[0], row[1]);
            var paging = new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode>(), sortField = "answer_id", sortOrder = "ASC", totalPages = "0", totalRows = "0", pageIndex = "1", pageSize = "10" };

            var rows = (List<CompanyPoiAnswerHeader>)new SearchEngine(new ApplicationDbContext()).SearchCompanyPoiAnwerHeader(user, paging, "en", poi);

            // After the loop first has moved on by 4, so first - 4 and first - 3 are the two live
            // sheets, in ascending id order.
            Assert.Equal(new[] { first - 4, first - 3 }, rows.Select(r => r.answer_id));
            Assert.All(rows, r => Assert.Equal(poi, r.company_poi_id));
        }

        // A campaign is created with a task on a POI group; each POI of the group gets an equal share of the
        // task's load, the task lists all its POIs, one of a deleted type too, and the closed campaign is listed as closed.
        [Fact]
        public void CampaignManager_CreatesCampaignWithTaskPoisAndClosesIt()
        {
            LoginInfo user = NewUser();
            var pois = new SELMELIN.Data.Poi.PoiService(Db, "Npgsql");
            PoiGroup group = pois.AddUpdatePoiGroup(new PoiGroup { company_id = user.company, code = NewName("pg"), title = "Route" }, user.company, user.person_id);
            var poiIDs = new List<int>();
            PoiType gone;
            using (new SignedIn(user))
                gone = pois.AddUpdatePoiType(new PoiType { type_name = "Gone", type_code = "GO", company_id = user.company }, user.person_id, user.company);
            for (int i = 0; i < 3; i++)
            {
                // Only the first POI gets the type that is deleted later. The others have type 0.
                int id = pois.SavePoi(new SELMELIN.POCOs.Poi { name = "P" + i, type = i == 0 ? gone.id : 0, latitude = 1, longitude = 1 }, user.person_id, user.company).id;
                poiIDs.Add(id);
                pois.AddPoiInPoiGroup(new PoiGroupDetail { company_group_poi_id = group.company_group_poi_id, poi_id = id }, user.person_id, user.company);
            }
            var campaign = new SELMELIN.POCOs.Campaign.Campaign { code = NewName("c"), title = "Summer", start_date = DateTime.Today, end_date = DateTime.Today.AddDays(30) };
            // The task's total_load of 10 is to be shared over the group's three POIs.
            var task = new SELMELIN.POCOs.Campaign.CampaignTask { person_id = user.person_id, questionnaire_id = NewId(), total_load = 10, poi_group_id = group.company_group_poi_id, start_date = DateTime.Today, end_date = DateTime.Today.AddDays(7), description = "Visit" };
            using (new SignedIn(user))
            {
                // The campaign is created inside the request, which supplies its company. The
                // campaign object comes back with campaign_id set, and the SQL below uses it.
                CampaignManager.CreateCampaign(campaign, new List<SELMELIN.POCOs.Campaign.CampaignTask> { task }, new List<SELMELIN.POCOs.Campaign.CampaignAssignment>(), new List<SELMELIN.POCOs.Campaign.CampaignTaskPoi>());
            }
            int taskID = Scalar<int>(Db, "select task_id from campaign_task where campaign_id = @p0", campaign.campaign_id);
            List<SELMELIN.POCOs.Campaign.CampaignTaskPoi> taskPois = CampaignManager.GetTaskPoisByTaskId(taskID);
            // The type is deleted before the task's POIs are listed, so the listing still has to
            // include the first POI.
            pois.DeletePoiType(gone);
            List<Generic_ListItemCustom> listed;
            using (new SignedIn(user))
                listed = CampaignManager.GetPoisOfATaskWithLangLong(taskID);
            CampaignManager.CloseCampaign(campaign.campaign_id);
            SELMELIN.POCOs.Campaign.Campaign stored = CampaignManager.GetCampaignByCampaignId(campaign.campaign_id);

            Assert.Equal(user.company, stored.company_id);
            Assert.Equal("Summer", stored.title);
            Assert.Equal(poiIDs.OrderBy(i => i), taskPois.Select(p => p.poi_id).OrderBy(i => i));
            // 10 over 3 POIs, with the fraction dropped, gives 3 each.
            Assert.All(taskPois, p => Assert.Equal(3, p.load));
            // All three POIs are listed in the order they were added, including the one whose type
            // was deleted.
            Assert.Equal(poiIDs, listed.Select(p => p.idPlus));
            Assert.Equal((int)Enums.CampaignStatus.Closed, stored.status);
            Assert.Contains(CampaignManager.GetCampaigns((int)Enums.CampaignStatus.Closed), c => c.campaign_id == campaign.campaign_id);
        }

        // A POI taken out of a group is no longer listed in it; a group that has a member user is
        // kept when deleted while one without members goes; the company's groups list holds only its own.
        [Fact]
        public void PoiGroupsListRemovedPoisMembersAndCompany()
        {
            LoginInfo user = NewUser(), other = NewUser();
            int company = user.company, person = user.person_id;
            var service = new SELMELIN.Data.Poi.PoiService(Db, "Npgsql");
            PoiGroup unstaffed = service.AddUpdatePoiGroup(new PoiGroup { company_id = company, code = NewName("pg"), title = "Unstaffed" }, company, person);
            // A group of another company is made so the list below can show it is left out.
            service.AddUpdatePoiGroup(new PoiGroup { company_id = other.company, code = NewName("pg"), title = "Other" }, other.company, other.person_id);
            PoiGroup staffed = service.AddUpdatePoiGroup(new PoiGroup { company_id = company, code = NewName("pg"), title = "Staffed" }, company, person);
            PoiType type;
            using (new SignedIn(user))
            {
                type = service.AddUpdatePoiType(new PoiType { type_name = "Shops", type_code = "SH", company_id = company }, person, company);
            }
            int shop = service.SavePoi(new SELMELIN.POCOs.Poi { type = type.id, name = "Shop", latitude = 1, longitude = 1 }, person, company).id;
            int kiosk = service.SavePoi(new SELMELIN.POCOs.Poi { type = type.id, name = "Kiosk", latitude = 2, longitude = 2 }, person, company).id;
            service.AddPoisInPoiGroup(new List<PoiGroupDetail> { new PoiGroupDetail { company_group_poi_id = staffed.company_group_poi_id, poi_id = shop }, new PoiGroupDetail { company_group_poi_id = staffed.company_group_poi_id, poi_id = kiosk } }, person, company);
            // The signed-in user becomes a member of the staffed group, which is the state the
            // group delete below checks against.
            service.AddUpdateUserInGroupPoi(new PoiGroupUserView { person_id = person, company_group_poi = staffed.company_group_poi_id, company_id = company }, person, company);
            // The kiosk's detail row id is read, because the removal is done by that id.
            int kioskRow = Scalar<int>(Db, "select company_group_poi_detail_id from company_group_poi_detail where company_group_poi_id = @p0 and poi_id = @p1", staffed.company_group_poi_id, kiosk);

            service.DeletePoiInGroupPoi(new PoiGroupDetail { company_group_poi_detail_id = kioskRow }, person);
            List<Generic_ListItemCustom> inGroup = service.GetPoiByGroup(staffed.company_group_poi_id, company, "");
            int staffedDeleted = service.DeletePoiGroup(staffed, company, person);
            int unstaffedDeleted = service.DeletePoiGroup(unstaffed, company, person);
            // The groups are sorted by id, so the unstaffed group, made first, comes before the
            // staffed one.
            List<PoiGroup> groups = service.GetPoiGroups(company).OrderBy(g => g.company_group_poi_id).ToList();

            Assert.Equal(new[] { shop }, inGroup.Select(i => i.idPlus));
            // The staffed group, which has a member, returns 0 and stays. The unstaffed group
            // returns 1 but is still listed, with is_deleted true.
            Assert.Equal(0, staffedDeleted);
            Assert.Equal(1, unstaffedDeleted);
            Assert.Equal(new[] { unstaffed.company_group_poi_id, staffed.company_group_poi_id }, groups.Select(g => g.company_group_poi_id));
            Assert.Equal(new[] { true, false }, groups.Select(g => g.is_deleted));
        }

        // The POIs listed for a task add their loads to the task's total once each, and publishing a
        // draft campaign publishes it while another draft stays a draft.
        [Fact]
        public void TaskLoadSumsItsPoisAndDraftCampaignIsPublished()
        {
            LoginInfo user = NewUser();
            var campaign = new SELMELIN.POCOs.Campaign.Campaign { code = NewName("c"), title = "Autumn", start_date = DateTime.Today, end_date = DateTime.Today.AddDays(30) };
            var task = new SELMELIN.POCOs.Campaign.CampaignTask { person_id = user.person_id, questionnaire_id = NewId(), start_date = DateTime.Today, end_date = DateTime.Today.AddDays(7), description = "Visit" };
            // The task has no total_load of its own. Its POI loads are 2 and 3.
            var taskPois = new List<SELMELIN.POCOs.Campaign.CampaignTaskPoi>
            {
                new SELMELIN.POCOs.Campaign.CampaignTaskPoi { questionnaire_id = task.questionnaire_id, person_id = user.person_id, poi_id = NewId(), load = 2 },
                new SELMELIN.POCOs.Campaign.CampaignTaskPoi { questionnaire_id = task.questionnaire_id, person_id = user.person_id, poi_id = NewId(), load = 3 }
            };
            SELMELIN.POCOs.Campaign.Campaign draft, otherDraft;
            using (new SignedIn(user))
            {
                CampaignManager.CreateCampaign(campaign, new List<SELMELIN.POCOs.Campaign.CampaignTask> { task }, new List<SELMELIN.POCOs.Campaign.CampaignAssignment>(), taskPois);
                var manager = new CampaignManager(new ApplicationDbContext());
                // Two drafts are saved for the same company. Only the first is published below.
                draft = manager.UpdateCampaign(new SELMELIN.POCOs.Campaign.Campaign { company_id = user.company, code = NewName("d"), title = "Draft", status = (int)Enums.CampaignStatus.Draft, start_date = DateTime.Today, end_date = DateTime.Today.AddDays(30) });
                otherDraft = manager.UpdateCampaign(new SELMELIN.POCOs.Campaign.Campaign { company_id = user.company, code = NewName("d"), title = "Later", status = (int)Enums.CampaignStatus.Draft, start_date = DateTime.Today, end_date = DateTime.Today.AddDays(30) });
            }

            CampaignManager.PublishCampaign(draft.campaign_id, false);

            // The task's total_load is 2 + 3 = 5.
            Assert.Equal(5, Scalar<int>(Db, "select total_load from campaign_task where campaign_id = @p0", campaign.campaign_id));
            Assert.Equal((int)Enums.CampaignStatus.Published, CampaignManager.GetCampaignByCampaignId(draft.campaign_id).status);
            Assert.Equal((int)Enums.CampaignStatus.Draft, CampaignManager.GetCampaignByCampaignId(otherDraft.campaign_id).status);
        }

        // Connection strings are stored and tested, and running a transfer records an execution with copies of
        // the transfer and its connection strings, waiting to be picked up.
        [Fact]
        public void DataTransferManager_RecordsExecutionOfATransfer()
        {
            int company = NewId(), person = NewId();
            var manager = new DataTransferManager(new ApplicationDbContext());
            // The source connection is the test database itself, so testing it succeeds.
            DataTransferConnectionString source = manager.SaveConnectionString(new DataTransferConnectionString { description = "Here", connection_string = Db, db_type_code = (int)DatabaseTypeCode.PostgreSQL, active = true }, company, person);
            // Port 1 with Timeout=2 makes the connection attempt fail within about two seconds.
            DataTransferConnectionString target = manager.SaveConnectionString(new DataTransferConnectionString { description = "Nowhere", connection_string = "Host=localhost;Port=1;Database=none;Username=none;Password=none;Timeout=2", db_type_code = (int)DatabaseTypeCode.PostgreSQL, active = true }, company, person);
            string table = "t_" + NewId();

            // The transfer is saved and run in one call. The execution is then found by its
            // transfer_id among those waiting with status Ready.
            DataTransfer run = manager.ExecuteDataTransfer(new DataTransfer { description = "Nightly", source_connection_string = source.id, target_connection_string = target.id, target_table_name = table, query_string = "select 1" }, company, person, "/bin/true", 100, "en", "");
            DataTransferExecution execution = manager.GetDataTransferExecutions(DataTransferExecutionStatus.Ready).Single(e => e.transfer_id == run.transfer_id);

            Assert.True(manager.TestConnection(manager.GetConnectionString(source.id)));
            Assert.False(manager.TestConnection(target));
            Assert.Equal("Nightly", manager.GetDataTransfer(run.transfer_id).description);
            Assert.Equal(table, execution.target_table_name);
            Assert.Equal("Nightly", execution.transfer_description);
            // The execution holds its own copies of the connection strings, read back by the ids
            // stored on the execution.
            Assert.Equal(Db, manager.GetExecutionConnectionString(execution.source_connection_string).connection_string);
            Assert.Equal("Nowhere", manager.GetExecutionConnectionString(execution.target_connection_string).description);
        }

        // A target table name with capitals or spaces is refused and nothing is stored.
        [Fact]
        public void DataTransferManager_RefusesBadTargetTableName()
        {
            int company = NewId();
            var manager = new DataTransferManager(new ApplicationDbContext());

            // "My Table" has a capital letter and a space. The save returns the transfer with a
            // validation result for target_table_name, and no row is stored for the company.
            DataTransfer refused = manager.SaveDataTransfer(new DataTransfer { description = "Bad", target_table_name = "My Table", query_string = "select 1" }, company, 1, "/bin/true", 100, "en", "");

            Assert.False(refused.IsValid);
            Assert.Contains(refused.ValidationResults, r => r.Field == "target_table_name");
            Assert.Equal(0L, Scalar<long>(Db, "select count(*) from data_transfer where company_id = @p0", company));
        }

        // A Shopify product payload replaces the stored products, and an API call is logged.
        [Fact]
        public void ShopifyManager_ReloadsProductsAndLogsCall()
        {
            LoginInfo user = NewUser();
            string vendor = NewName("v");
            using (new SignedIn(user))
            {
                var manager = new ShopifyManager(new ApplicationDbContext());
                // The first payload stores "Old" for the new vendor.
                manager.AddShopifyProducts(new SELMELIN.POCOs.MarketplaceNew.Products { products = new List<SELMELIN.POCOs.MarketplaceNew.shopify_product> { new SELMELIN.POCOs.MarketplaceNew.shopify_product { id = 1, title = "Old", vendor = vendor, created_at = DateTime.Today, updated_at = DateTime.Today } } });
                // The second payload replaces the first, so only "Cup" and "Mug" remain for the
                // vendor.
                manager.AddShopifyProducts(new SELMELIN.POCOs.MarketplaceNew.Products { products = new List<SELMELIN.POCOs.MarketplaceNew.shopify_product> { new SELMELIN.POCOs.MarketplaceNew.shopify_product { id = 2, title = "Mug", vendor = vendor, created_at = DateTime.Today, updated_at = DateTime.Today }, new SELMELIN.POCOs.MarketplaceNew.shopify_product { id = 3, title = "Cup", vendor = vendor, created_at = DateTime.Today, updated_at = DateTime.Today } } });
                // One API call is logged with the username and the GET method, and the SQL below
                // counts it.
                manager.ShopifyApiLog("https://shop.example/products", "GET", "{}", "tests", user.username, "200");
            }

            using (var db = new ApplicationDbContext())
            {
                Assert.Equal(new[] { "Cup", "Mug" }, db.shopify_product.Where(p => p.vendor == vendor).Select(p => p.title).OrderBy(t => t).ToArray());
            }
            Assert.Equal(1L, Scalar<long>(Db, "select count(*) from api_log where users = @p0 and action = 'GET'", user.username));
        }
        // A signed-in user's profile is loaded once from the database (company, permission level, roles)
        // and then served from the cache, whatever the case of the name.
        [Fact]
        public void CurrentProfile_LoadsSignedInUsersProfileOnce()
        {
            string name = NewName("User");
            int company = NewId(), role = NewId();
            // The OWIN environment lets ApplicationUserManager.Create find its
            // ApplicationDbContext outside any request.
            var env = new Dictionary<string, object> { { "AspNet.Identity.Owin:" + typeof(ApplicationDbContext).AssemblyQualifiedName, ApplicationDbContext.Create() } };
            // The Identity user is created first. The person, company, permission and role rows
            // below then give the profile its data.
            Assert.True(ApplicationUserManager.Create(new Microsoft.AspNet.Identity.Owin.IdentityFactoryOptions<ApplicationUserManager>(), new Microsoft.Owin.OwinContext(env)).Create(new ApplicationUser { UserName = name, Email = name + "@example.com" }, "Start#123").Succeeded);
            int person = Scalar<int>(Db, "insert into person (username, first_name, last_name, timezone_id) values (@p0, 'Ann', 'Lee', 0) returning person_id", name);
            Scalar<int>(Db, "insert into company_people (person_id, company_id, create_date) values (@p0, @p1, now()) returning person_id", person, company);
            // user_type 3 is expected to become the profile's permission level.
            Scalar<int>(Db, "insert into person_permissions (person_id, company_id, user_type) values (@p0, @p1, 3) returning person_id", person, company);
            Scalar<int>(Db, "insert into person_company_role (person_id, company_id, role_id) values (@p0, @p1, @p2) returning person_id", person, company, role);

            LoginInfo loaded, again;
            // The name is sent upper-cased with a trailing space. The profile must still be found
            // for the stored name.
            using (new SignedIn(name.ToUpper() + " "))
            {
                loaded = CurrentProfile.LoginUser;
            }
            using (new SignedIn(name.ToLower()))
            {
                // In lower case the same profile comes back. Assert.Same checks that it is the
                // very same cached object.
                again = CurrentProfile.LoginUser;
            }

            Assert.Equal(person, loaded.person_id);
            Assert.Equal(company, loaded.company);
            Assert.Equal(3, loaded.permission);
            // The name is built as last name, then first name.
            Assert.Equal("Lee Ann", loaded.name);
            Assert.Equal(role, Assert.Single(loaded.PersonCompanyRoles).role_id);
            Assert.Same(loaded, again);
        }

        // A user's permissions are read from person_permissions, each company's row for its company.
        [Fact]
        public void PermissionsAreReadForTheUserInTheCompany()
        {
            int person = NewId(), company = NewId(), other = NewId();
            // The same person has two rows, one per company, with different user and license types
            // and active flags.
            Scalar<int>(Db, "insert into person_permissions (person_id, company_id, user_type, license_type, active) values (@p0, @p1, 2, 1, true) returning person_id", person, company);
            Scalar<int>(Db, "insert into person_permissions (person_id, company_id, user_type, license_type, active) values (@p0, @p1, 3, 2, false) returning person_id", person, other);

            SELMELIN.POCOs.Profile.PersonPermissions inCompany = ProfileRepo.Permissions(person, company);
            SELMELIN.POCOs.Profile.PersonPermissions inOther = ProfileRepo.Permissions(person, other);

            Assert.Equal(2, inCompany.user_type);
            Assert.True(inCompany.active);
            Assert.True(inCompany.permission_id > 0);
            Assert.Equal(3, inOther.user_type);
            Assert.False(inOther.active);
        }

        // A person with no permissions row gets one stored under a generated key of his own, read back on the
        // next call, with no error logged.
        [Fact]
        public void PermissionsRowIsStoredForEachNewPerson()
        {
            LoginInfo user = NewUser();
            int[] people = { NewId(), NewId() };
            // The error log count is taken before the calls and compared after them.
            long errors = Scalar<long>(Db, "select count(*) from log_error_bucket");
            List<SELMELIN.POCOs.Profile.PersonPermissions> stored;
            using (new SignedIn(user))
            {
                // The first calls store a row for each person who has none.
                foreach (int person in people)
                    ProfileRepo.Permissions(person, user.company);
                // The second calls read those rows back. Each has its own id, and the stored rows
                // are not active.
                stored = people.Select(person => ProfileRepo.Permissions(person, user.company)).ToList();
            }

            Assert.True(stored[0].permission_id > 0 && stored[1].permission_id > 0 && stored[0].permission_id != stored[1].permission_id);
            Assert.Equal(people, stored.Select(p => p.person_id));
            Assert.False(stored[1].active);
            Assert.Equal(errors, Scalar<long>(Db, "select count(*) from log_error_bucket"));
        }

        // In the site's host, each user's app authorization token gives back its name and person id and is
        // valid; a tampered token is not.
        [Fact]
        public void AuthorizationTokensCarryTheirUserAndAreChecked()
        {
            int first = NewId(), second = NewId();
            // The lambda captures nothing and reads its ids from the values array, where they
            // cross into the site's domain as boxed ints. Only the joined string comes back, by
            // value.
            string seen = HostedSite.Run(people => string.Join("|", people.Select(person =>
            {
                string token = AuthorizationTokenManager.GenerateAuthorizationToken(new AuthorizationToken("user" + person, "pw", (int)person));
                AuthorizationToken back = AuthorizationTokenManager.DecryptAuthorizationToken(token);
                // Only the last character is changed: a 0 becomes 1, and any other character
                // becomes 0, so the token always differs from the original.
                string tampered = token.Substring(0, token.Length - 1) + (token.EndsWith("0") ? "1" : "0");
                return back.Username + "/" + back.PersonID + "/" + AuthorizationTokenManager.AuthorizationTokenIsValid(token) + "/" + AuthorizationTokenManager.AuthorizationTokenIsValid(tampered);
            })), first, second);

            // Each user gets name, id, True for its own token and False for the tampered one,
            // joined with "|".
            Assert.Equal($"user{first}/{first}/True/False|user{second}/{second}/True/False", seen);
        }

        // Each sign-in (and a sign-out) is logged and the logins report lists the day's sign-ins, once a
        // user, a failed sign-in apart, with the user's store.
        [Fact]
        public void LoginsReportListsEachSignInLogged()
        {
            int company = NewId();
            // Both users share one company, so the report and the logout share it too.
            LoginInfo[] users = { NewUser(company), NewUser(company) };
            foreach (LoginInfo user in users)
            {
                Scalar<int>(Db, "insert into person (person_id, username, first_name, last_name) values (@p0, @p1, 'Ann', 'Lee') returning person_id", user.person_id, user.username);
                Scalar<int>(Db, "insert into company_people (person_id, company_id, create_date) values (@p0, @p1, now()) returning person_id", user.person_id, company);
                using (new SignedIn(user))
                {
                    // The sign-in page's request, served by a worker request that gives the client's address.
                    HttpContext.Current = new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("/", AppDomain.CurrentDomain.BaseDirectory, "", "", TextWriter.Null)) { User = HttpContext.Current.User };
                    LoggerRepo.Login_Success(user.username, new HttpRequestWrapper(HttpContext.Current.Request));
                    LoggerRepo.Login_Failure(user.username, new HttpRequestWrapper(HttpContext.Current.Request));
                }
            }
            // The sign-out runs outside any request and takes its company from the LoginInfo.
            LoggerRepo.Logout(users[0]);
            string store = NewName("st");
            int storeID = Scalar<int>(Db, "insert into company_stores (company_id, store_code, description, active) values (@p0, @p1, 'Main street', true) returning store_id", company, store);
            // Only the second user is linked to a store, so that user's report row carries the
            // store's code and description.
            Scalar<int>(Db, "insert into company_store_users (store_id, company_id, user_id) values (@p0, @p1, @p2) returning store_id", storeID, company, users[1].person_id);
            // This polls every 100 ms, at most 100 times, until the users' log_logins rows plus
            // the first user's log_logouts rows reach 3. If they never do, it gives up after about
            // ten seconds and the asserts report what is missing.
            for (int i = 0; i < 100 && Scalar<long>(Db, "select count(*) from log_logins where person_id in (@p0, @p1)", users[0].person_id, users[1].person_id) + Scalar<long>(Db, "select count(*) from log_logouts where person_id = @p0", users[0].person_id) < 3; i++)
                System.Threading.Thread.Sleep(100);

            string today = DateTime.Today.ToString("yyyy-MM-dd");
            var book = new C1.C1Excel.C1XLBook();
            book.Load(new MemoryStream(new AdmininistrationManager(new ApplicationDbContext()).LoginsReport(today, today)));
            C1.C1Excel.XLSheet sheet = book.Sheets[0];
            // Row 0 is the header, so names are read from column 3 of rows 1 to the last.
            var names = Enumerable.Range(1, sheet.Rows.Count - 1).Select(r => Convert.ToString(sheet[r, 3].Value)).ToList();

            Assert.Single(names, n => n == users[0].username);
            // The +1 turns an index into the names list back into a sheet row.
            int row = names.IndexOf(users[1].username) + 1;
            Assert.Equal(store + "/Main street", sheet[row, 4].Value + "/" + sheet[row, 5].Value);
            Assert.Single(names, n => n == users[1].username);
            Assert.Equal("127.0.0.1", Scalar<string>(Db, "select ip from log_logins where person_id = @p0", users[0].person_id));
            Assert.Equal(company, Scalar<int>(Db, "select company_id from log_logouts where person_id = @p0", users[0].person_id));
        }

        // A user pins pages to the dashboard, renames one and unpins another; only the user's own remaining
        // pins are listed.
        [Fact]
        public void DashboardManager_PinsRenamesAndUnpinsItems()
        {
            LoginInfo user = NewUser(), colleague = NewUser(user.company);
            List<Dashboards.DashboardPinnedItems> pins;
            using (new SignedIn(colleague))
            {
                // A colleague in the same company pins an item, which must not appear in the
                // user's list.
                DashboardManager.AddPinnedItem("/stores", "Stores", "");
            }
            using (new SignedIn(user))
            {
                var first = DashboardManager.AddPinnedItem("/targets", "Targets", "mine");
                var second = DashboardManager.AddPinnedItem("/shifts", "Shifts", "");
                // The first pin is renamed by its dashboard_id. Its link stays "/targets".
                DashboardManager.UpdatePinnedItem(first.dashboard_id, "My targets");
                DashboardManager.RemovePinnedItem(second.dashboard_id);
                pins = DashboardManager.GetPinnedItems();
            }

            var pin = Assert.Single(pins);
            Assert.Equal("My targets", pin.name);
            Assert.Equal("/targets", pin.link);
        }

        // The activity chart counts the company's events of its type per day, a label a day; the view
        // pinned to the home page is listed with its type's name.
        [Fact]
        public void ActivityChartCountsEventsPerDayAndPinnedViewIsListed()
        {
            LoginInfo user = NewUser();
            DateTime day = new DateTime(2026, 3, 10, 9, 0, 0);
            int type = Scalar<int>(Db, "insert into analytics_activity_event_type(module_id, code, description, active) values (99, 'login', 'Logins', true) returning type_id");
            // Two events for the company fall on 10 March and one on 11 March. The fourth is in
            // company + 1 and is not counted.
            Scalar<int>(Db, "insert into analytics_activity(company_id, user_id, event_time, type_id) values (@p0, @p1, @p2, @p3), (@p0, @p1, @p2, @p3), (@p0, @p1, @p4, @p3), (@p5, @p1, @p4, @p3)",
                user.company, user.person_id, day, type, day.AddDays(1), user.company + 1);
            var manager = new AnalyticsManager(new ApplicationDbContext());
            Analytics chart;
            List<Selmelin.Data.Services.SavedEvents> saved;
            using (new SignedIn(user))
            {
                // aggreLevel 2 counts per day from 10 to 11 March, giving the labels "10 Mar" and
                // "11 Mar" and the counts 2 and 1.
                chart = manager.CalculateChart(new Analytics { type_id = type, aggreLevel = 2, start_date = day.Date, end_date = day.Date.AddDays(1) });
                // The type is pinned to the home page, and GetSaved then lists it with the type's
                // description.
                manager.PinToHomePage(user.person_id, type, name: "Logins", addAsPin: true);
                saved = Selmelin.Data.Services.SavedEvents.GetSaved();
            }

            Assert.Equal(new[] { "10 Mar", "11 Mar" }, chart.labels);
            Assert.Equal(new[] { 2, 1 }, chart.event_counter);
            Assert.Equal("Logins", Assert.Single(saved).type_descr);
            using (new SignedIn(user))
                Assert.Null(manager.CalculateChart(new Analytics { type_id = type, aggreLevel = 2 }, "10/03/2026", "11/03/2026"));
        }

        // A person edits their own saved view, with or without dates; another person's edit with the same view's id leaves it as it was.
        [Fact]
        public void SavedViewIsEditedByItsOwnerOnly()
        {
            LoginInfo owner = NewUser(), other = NewUser();
            var manager = new AnalyticsManager(new ApplicationDbContext());
            using (new SignedIn(owner))
                manager.PinToHomePage(owner.person_id, 1, name: "Logins", addAsPin: true);
            int id = Scalar<int>(Db, "select id from analytics_user_pinned where person_id = @p0", owner.person_id);

            using (new SignedIn(owner))
                manager.PinToHomePage(owner.person_id, 1, start_time: "2026-03-10", end_time: "2026-03-11", name: "My logins", isUpdateStatement: true, id: id);
            using (new SignedIn(other))
                manager.PinToHomePage(other.person_id, 1, start_time: "2026-03-10", end_time: "2026-03-11", name: "Taken", isUpdateStatement: true, id: id);

            Assert.Equal("My logins", Scalar<string>(Db, "select name from analytics_user_pinned where id = @p0", id));

            using (new SignedIn(owner))
                manager.PinToHomePage(owner.person_id, 1, name: "All logins", isUpdateStatement: true, id: id);
            Assert.Equal("All logins", Scalar<string>(Db, "select name from analytics_user_pinned where id = @p0 and start_date is null", id));
        }

        // The activity chart of one source counts that source's events only.
        [Fact]
        public void ActivityChartOfASourceCountsThatSourcesEvents()
        {
            LoginInfo user = NewUser();
            DateTime day = new DateTime(2026, 3, 10, 9, 0, 0);
            int type = Scalar<int>(Db, "insert into analytics_activity_event_type(module_id, code, description, active) values (99, 'login', 'Logins', true) returning type_id");
            // Events come from sources 1 and 2. Only the two from source 2 should be counted.
            Scalar<int>(Db, "insert into analytics_activity(company_id, user_id, event_time, type_id, source_id) values (@p0, @p1, @p2, @p3, 1), (@p0, @p1, @p2, @p3, 2), (@p0, @p1, @p2, @p3, 2)", user.company, user.person_id, day, type);
            Analytics chart;
            using (new SignedIn(user))
                chart = new AnalyticsManager(new ApplicationDbContext()).CalculateChart(new Analytics { type_id = type, aggreLevel = 2, start_date = day.Date, end_date = day.Date }, source_id: 2);

            Assert.Equal(new[] { 2 }, chart.event_counter);
        }

        // The events of the listed types are read within the range's start and end.
        [Fact]
        public void EventsOfTheListedTypesAreReadWithinTheRange()
        {
            LoginInfo user = NewUser();
            DateTime day = new DateTime(2026, 3, 10, 9, 0, 0);
            int type = Scalar<int>(Db, "insert into analytics_activity_event_type(module_id, code, description, active) values (99, 'login', 'Logins', true) returning type_id");
            // The second event is 40 days later, outside the range of the read below.
            Scalar<int>(Db, "insert into analytics_activity(company_id, user_id, event_time, type_id) values (@p0, @p1, @p2, @p3), (@p0, @p1, @p4, @p3)", user.company, user.person_id, day, type, day.AddDays(40));

            // The second type id has no events and adds nothing. Only the event on the first day
            // lies within day to day + 2.
            var events = Selmelin.Data.Services.ActivityService.GetEventsActivity(new List<int> { type, type + 100000 }, day.Date, day.Date.AddDays(2), 2);

            Assert.Equal(day, Assert.Single(events).event_time);
        }

        // An application module is listed by its description and read with its text code.
        [Fact]
        public void ApplicationModuleIsReadWithItsTextCodeAndDescription()
        {
            int module = Scalar<int>(Db, "insert into analytics_activity_module(code, description, active) values ('wallet', 'Wallet', true) returning module_id");

            // Modules are listed with the module id as value and the description as text.
            Assert.Contains(new listManager(new ApplicationDbContext()).GetApplicationModules(), m => m.value == module && m.text == "Wallet");
            // This reads the module row through the data library's SQLExecute with a raw where
            // clause on the new id. Its code is "wallet".
            using (var exe = new Binarytree.Data.SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                Assert.Equal("wallet", exe.Select<Selmelin.Data.Services.LogUserActivityModule>(new Binarytree.Data.Extenders.QueryExtender { Where = "module_id = " + module }, true).code);
        }
        /// <summary>
        /// Each inner array is one sheet row, starting at row 0. The first array is the header.
        /// </summary>
        internal static byte[] Sheet(params string[][] rows)
        {
            var book = new C1.C1Excel.C1XLBook();
            C1.C1Excel.XLSheet sheet = book.Sheets[0];
            for (int i = 0; i < rows.Length; i++)
                for (int j = 0; j < rows[i].Length; j++)
                    sheet[i, j].Value = rows[i][j] == "" ? null : rows[i][j];
            using (var stream = new MemoryStream())
            {
                // The book is saved as OpenXml, .xlsx, into memory, and the bytes are returned for
                // LoadExcel or an upload.
                book.Save(stream, C1.C1Excel.FileFormat.OpenXml);
                return stream.ToArray();
            }
        }

        private static SELMELIN.Data.DataImport.ExcelImportService MasterListImport(LoginInfo user, SELMELIN.Data.DataImport.DataImportRequest request)
        {
            var service = new SELMELIN.Data.DataImport.ExcelImportService(request, user.person_id, user.company, "brands.xlsx", Db, "Npgsql", "@", new ApplicationDbContext());
            // The service needs the import template of the entity type before it loads or
            // validates.
            service.template = new DataTransferManager(new ApplicationDbContext()).GetExcelDataImportTemplateByTypeID(request.entityType);
            return service;
        }

        // A master list's items are imported from a sheet: loaded, validated, staged with the batch's header
        // and moved into the list by the import procedure; a known code takes the sheet's title, a new one is added.
        [Fact]
        public void ExcelImportService_ImportsMasterListItemsFromSheet()
        {
            LoginInfo user = NewUser();
            var lists = new MasterListManager();
            int listID;
            using (new SignedIn(user))
            {
                listID = lists.SaveMasterItem(new MasterList { code = NewName("ml"), title = "Brands" }).id;
                // The list already has code A, so the import below must update it and add B.
                lists.SaveMasterListItem(new MasterListItem { master_list_id = listID, code = "A", title = "Old A" });
            }
            byte[] file = Sheet(new[] { "code", "title", "description", "comments" }, new[] { "A", "Alpha", "first", "" }, new[] { "B", "Beta", "second", "" });
            var request = new SELMELIN.Data.DataImport.DataImportRequest { entityID = listID, entityType = (int)Enums.SysEntityType.MasterListItem, excelFile = file, batchGuid = Guid.NewGuid() };
            var service = MasterListImport(user, request);

            // The steps run in the order the import needs: load, validate, write the batch header,
            // stage the rows, then run the procedure. Each step returns whether it succeeded.
            bool loaded = service.LoadExcel(file);
            bool valid = service.ValidateImportData();
            bool logged = service.LogDataImportHeader(new SELMELIN.Data.DataImport.DataImportHeader(request.batchGuid, file, 2, 1, listID, user.person_id, user.company, "brands.xlsx", false, Db, "Npgsql", "@"));
            bool staged = service.InsertToIntermediate();
            bool imported = service.ExecuteImportProcedure();
            List<MasterListItem> items = MasterListManager.GetMasterListItemsByMasterListID(listID);

            // If any step failed, the service's messages become the failure text.
            Assert.True(loaded && valid && logged && staged && imported, string.Join("; ", service.response.messages));
            Assert.Equal(2, service.response.importedCount);
            // B is inserted and A is updated, so 2 rows are imported.
            Assert.Equal(1, service.response.insertedCount);
            Assert.Equal(1, service.response.updatedCount);
            Assert.Equal(new[] { "Alpha", "Beta" }, items.OrderBy(i => i.code).Select(i => i.title));
            // Both sheet rows stay staged under the batch's guid and the company.
            Assert.Equal(2L, Scalar<long>(Db, "select count(*) from import_master_list_items where batch_id = @p0 and company_id = @p1", request.batchGuid, user.company));
        }

        // The site's upload handler, in the site's host, imports a posted sheet: two new items and a known one
        // are stored, the batch's header is marked succeeded and the backup file kept; a sheet with a row that fails
        // validation is cancelled with its messages.
        [Fact]
        public void UploadHandlerImportsPostedSheetOrCancelsIt()
        {
            LoginInfo user = NewUser();
            var lists = new MasterListManager();
            int listID;
            using (new SignedIn(user))
            {
                listID = lists.SaveMasterItem(new MasterList { code = NewName("ml"), title = "Brands" }).id;
                lists.SaveMasterListItem(new MasterListItem { master_list_id = listID, code = "A", title = "Old A" });
            }
            byte[] good = Sheet(new[] { "code", "title" }, new[] { "A", "Alpha" }, new[] { "B", "Beta" }, new[] { "C", "Gamma" });
            // The second data row has an empty title, which validation refuses.
            byte[] bad = Sheet(new[] { "code", "title" }, new[] { "D", "Delta" }, new[] { "E", "" });

            // v carries the list id, person, company and both sheets, in that order. Each upload
            // returns an object array, and the results come back by value.
            object[][] seen = HostedSite.Run(v => new[] { Upload(v, (byte[])v[3]), Upload(v, (byte[])v[4]) }, listID, user.person_id, user.company, good, bad);

            Assert.True((bool)seen[0][0], (string)seen[0][1]);
            // Skip(3) leaves inserted 2 (B and C), updated 1 (A) and whether the backup file
            // exists.
            Assert.Equal(new object[] { 2, 1, true }, seen[0].Skip(3));
            Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, MasterListManager.GetMasterListItemsByMasterListID(listID).OrderBy(i => i.code).Select(i => i.title));
            // The batch's header row is marked with result status 1. The filename was taken from
            // the posted file.
            Assert.Equal(1, Scalar<int>(Db, "select result_status from import_header_master_list where batch_id = @p0 and filename = 'brands.xlsx'", seen[0][2]));
            Assert.False((bool)seen[1][0]);
            Assert.Contains("Error at Row:2, Title field not valid!", (string)seen[1][1]);
            // The cancelled import ends its messages with this text, and no header row is left for
            // that batch.
            Assert.EndsWith("Import cancelled.Please review the import log!", (string)seen[1][1]);
            Assert.Equal(0L, Scalar<long>(Db, "select count(*) from import_header_master_list where batch_id = @p0", seen[1][2]));
        }

        // Inside the site: the posted sheet goes through the upload handler, as the site's page runs it.
        private static object[] Upload(object[] v, byte[] file)
        {
            // The sheet is posted as the excelFile field and becomes the current request, so
            // Request.Files can read it back.
            HostedSite.Post("excelFile", "brands.xlsx", file);
            // The request is built from the posted file, as the site's page builds it, and
            // request.fileName names the backup.
            var request = new SELMELIN.Data.DataImport.DataImportRequest((int)v[0], (int)Enums.SysEntityType.MasterListItem, HttpContext.Current.Request.Files["excelFile"]);
            var service = new SELMELIN.Data.DataImport.ExcelImportService(request, (int)v[1], (int)v[2], "brands.xlsx", Db, "Npgsql", "@", new ApplicationDbContext());
            // HandleDataImport runs the whole import and collects success, messages and counts in
            // the response.
            SELMELIN.Data.DataImport.DataImportResponse response = service.HandleDataImport(false);
            // Only plain values go back: success, messages, batch guid, counts, and whether the
            // backup exists under the site's Files folder.
            return new object[] { response.importSuccess, string.Join("\n", response.messages), request.batchGuid, response.insertedCount, response.updatedCount, File.Exists(HttpContext.Current.Request.MapPath("/Files/UserUploadedFiles/ExcelUploads/" + request.fileName)) };
        }

        // A row with a code but no title fails the master list's validation.
        [Fact]
        public void ExcelImportService_RefusesRowWithoutTitle()
        {
            LoginInfo user = NewUser();
            // Row B has a code but an empty cell for its title.
            byte[] file = Sheet(new[] { "code", "title" }, new[] { "A", "Alpha" }, new[] { "B", "" });
            var request = new SELMELIN.Data.DataImport.DataImportRequest { entityID = NewId(), entityType = (int)Enums.SysEntityType.MasterListItem, excelFile = file, batchGuid = Guid.NewGuid() };
            var service = MasterListImport(user, request);

            service.LoadExcel(file);

            // Validation runs right after loading, with no header or staging.
            Assert.False(service.ValidateImportData());
            Assert.Contains("Error at Row:2, Title field not valid!", service.response.messages);
        }
    }
}
