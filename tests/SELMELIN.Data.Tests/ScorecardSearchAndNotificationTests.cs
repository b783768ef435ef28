/*
 * Integration tests that seed a live PostgreSQL database, through raw Npgsql commands or the
 * entity context, then call the data layer's managers, search engine and notification services the
 * way the web site does, and check what comes back or what is stored. Each test draws fresh random
 * ids from NewId so that its rows can be told apart in a shared database. Several tests also seed
 * rows for the id plus one, to show that another company's data stays out. Tests that depend on
 * the signed-in user call WebRequest.SignIn first, and the sheet import runs inside HostedSite so
 * that ImportStoreValues has HttpContext.Current. Grids are driven by PagingQuery objects whose
 * paging and sort values are strings, and anonymous results are read back by reflection.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web;
using Npgsql;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Profile;
using Xunit;

namespace SELMELIN.Data.Tests
{
    /// <summary>
    /// Subscriptions, the search engine's grids, scorecards, notifications and profile settings, called as the web site calls them.
    /// </summary>
    public class ScorecardSearchAndNotificationTests
    {
        /// <summary>
        /// Shared by every test in the class and read only through NewId, under its lock.
        /// </summary>
        private static readonly Random rnd = new Random();
        /// <summary>
        /// Read once, when the class is first used. The raw seeding and the direct count queries go
        /// to this database, while each manager is handed its own new ApplicationDbContext.
        /// </summary>
        private static readonly string Db = ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString;
        /// <summary>
        /// Next excludes its upper bound, so ids run from 100000 to int.MaxValue - 1. They stay
        /// clear of the small literal ids used in these tests, and id + 1 still fits in an int.
        /// Random is not meant for concurrent callers, so the lock serializes draws.
        /// </summary>
        private static int NewId() { lock (rnd) return rnd.Next(100000, int.MaxValue); }

        // A live plan on sale today is offered with its users per licence type; a plan not live is not.
        [Fact]
        public void SubscriptionManager_OffersLivePlansWithTheirUsers()
        {
            // The random suffix keeps the plan code unique to this run, so the single-match check
            // below looks only at this run's plan.
            string code = "T2" + NewId();
            int liveID, hiddenID;
            using (var db = new ApplicationDbContext())
            {
                // Live, active and dated from yesterday to thirty days out, so it is on sale
                // today. The plan must report price 99, not original_price 120.
                var live = new sys_subscription { code = code, description = "Plan " + code, datefrom = DateTime.Now.AddDays(-1), dateto = DateTime.Now.AddDays(30), active = 1, live = 1, months = 12, original_price = 120, price = 99 };
                // Active and already started, but live = 0. The test expects this plan to be left
                // out of the offer.
                var hidden = new sys_subscription { code = code + "h", description = "Hidden", datefrom = DateTime.Now.AddDays(-1), active = 1, live = 0, months = 1, original_price = 10, price = 9 };
                db.sys_subscription.Add(live);
                db.sys_subscription.Add(hidden);
                // Saved before the details so that the context fills in the generated ids, which
                // the detail rows need as subscription_id.
                db.SaveChanges();
                liveID = live.id;
                hiddenID = hidden.id;
                // One detail per licence type with distinct user counts. The assertions expect
                // type 1 to surface as power_users (5), type 2 as simple_users (20) and type 3 as
                // viewers (50).
                db.sys_subscription_detail.Add(new sys_subscription_detail { subscription_id = liveID, license_type_id = 1, users = 5, active = true });
                db.sys_subscription_detail.Add(new sys_subscription_detail { subscription_id = liveID, license_type_id = 2, users = 20, active = true });
                db.sys_subscription_detail.Add(new sys_subscription_detail { subscription_id = liveID, license_type_id = 3, users = 50, active = true });
                db.SaveChanges();
            }

            // A fresh context, so the plans are read from the database and not from the seeding
            // context's tracked entities.
            var offered = new SubscriptionManager(new ApplicationDbContext()).GetAllSubscriptions();

            // Single with a predicate also fails if the live plan came back more than once, for
            // example once per detail row.
            var plan = Assert.Single(offered, s => s.id == liveID);
            Assert.Equal(code, plan.code);
            Assert.Equal(12, plan.months);
            Assert.Equal(99f, plan.price);
            // The three user counts must be folded into one plan row.
            Assert.Equal(5, plan.power_users);
            Assert.Equal(20, plan.simple_users);
            Assert.Equal(50, plan.viewers);
            // The hidden plan shares the code prefix and is active; only live = 0 tells it apart.
            Assert.DoesNotContain(offered, s => s.id == hiddenID);
        }

        // The no-work-days grid shows its company's days only, a page at a time, in key order.
        [Fact]
        public void SearchEngine_PagesCompanyNoWorkDays()
        {
            // companyID + 1 is a neighbouring company whose 'other' day must not show in either
            // page.
            int companyID = NewId();
            // One insert for three days of the company and one of its neighbour. now() is the same
            // value for the whole statement, so the expected order cannot come from the date.
            using (var conn = new NpgsqlConnection(Db))
            using (var cmd = new NpgsqlCommand("insert into company_noworkdays (company_id, date, description) values (@p0, now(), 'day 1'), (@p0, now(), 'day 2'), (@p0, now(), 'day 3'), (@p1, now(), 'other')", conn))
            {
                cmd.Parameters.AddWithValue("p0", companyID);
                cmd.Parameters.AddWithValue("p1", companyID + 1);
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            var search = new SearchEngine(new ApplicationDbContext());
            // Page size 2 over three rows: page "1" holds two rows and page "2" holds the one left
            // over. Empty sort values leave the engine's default order.
            Func<string, PagingQuery> page = index => new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode>(), sortField = "", sortOrder = "", totalPages = "0", totalRows = "0", pageIndex = index, pageSize = "2" };
            // The company is the value that scopes the grid. The other fields are filled as a
            // signed-in site user would have them.
            var login = new LoginInfo { company = companyID, person_id = 1, username = "tests2", language = "en" };

            // Pages are 1-based strings. The cast to a concrete list makes a change in the
            // returned type fail here, before any assertion.
            var first = (List<SELMELIN.POCOs.Company.CompanyNoWorkDays>)search.SearchCompanyNoWorkDays(login, page("1"));
            var second = (List<SELMELIN.POCOs.Company.CompanyNoWorkDays>)search.SearchCompanyNoWorkDays(login, page("2"));

            Assert.Equal(new[] { "day 1", "day 2" }, first.Select(d => d.description));
            Assert.Equal(new[] { "day 3" }, second.Select(d => d.description));
            // Every row on both pages belongs to the asked company.
            Assert.All(first.Concat(second), d => Assert.Equal(companyID, d.company_id));
        }

        // The periods grid of a period template, sorted by code ascending, lists the periods in that order.
        [Fact]
        public void SearchEngine_SortsTemplatePeriodsAscending()
        {
            // No template row is inserted for this id; the periods are stored under it directly.
            int templateID = NewId();
            var user = new LoginInfo { person_id = NewId(), company = NewId(), username = "tests2" };
            // Each period gets its code as its description and the same 90-day span, so only the
            // code tells them apart.
            Func<string, SELMELIN.POCOs.Company.PeriodTemplatePeriods> period = code => new SELMELIN.POCOs.Company.PeriodTemplatePeriods { code = code, description = code, start_date = DateTime.Today, end_date = DateTime.Today.AddDays(90) };
            // Saved through CompanyManager, the path the site uses, rather than by raw SQL.
            new CompanyManager(new ApplicationDbContext()).AddUpdatePeriodTemplatePeriods(new List<SELMELIN.POCOs.Company.PeriodTemplatePeriods> { period("Q1"), period("Q2") }, user, templateID);
            // sortField "code" with "ASC" asks for ascending codes. A page of 10 holds both
            // periods, so paging does not affect the order.
            var paging = new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode>(), sortField = "code", sortOrder = "ASC", totalPages = "0", totalRows = "0", pageIndex = "1", pageSize = "10" };

            // Read through a new context after the save, so the grid sees the stored rows.
            var periods = (List<SELMELIN.POCOs.Company.PeriodTemplatePeriods>)new SearchEngine(new ApplicationDbContext()).PeriodTemplatePeriods(user, paging, "", templateID);

            Assert.Equal(new[] { "Q1", "Q2" }, periods.Select(p => p.code));
        }

        // The site search finds public companies, their products and open requests by the term, of the categories
        // asked, a page at a time; the tasks grid, like the search, counts a part-filled last page as a page.
        [Fact]
        public void SearchesFindByTermAndCountThePartLastPage()
        {
            // The "zq" prefix plus a random number gives a term that other rows are unlikely to
            // hold, so the counts below cover this run's rows.
            string term = "zq" + NewId();
            int companyID;
            using (var conn = new NpgsqlConnection(Db))
            {
                conn.Open();
                // Runs one statement with @t bound to the term and returns the first column of its
                // first row as an int. Every statement passed in must therefore end in a returning
                // clause that yields an int id.
                Func<string, int> insert = sql => { using (var cmd = new NpgsqlCommand(sql, conn)) { cmd.Parameters.AddWithValue("t", term); return (int)cmd.ExecuteScalar(); } };
                // A public company whose name holds the term in lower case.
                companyID = insert("insert into company (name, description, is_public) values ('Acme ' || @t, 'tools', true) returning company_id");
                // Not public, so it must not be found even though its name holds the term.
                insert("insert into company (name, is_public) values ('Hidden ' || @t, false) returning company_id");
                // The description holds the term upper-cased, and the filter below also sends it
                // upper-cased. The company name is lower case, so matching must ignore case for
                // both to be found.
                insert("insert into company_product (company_id, name, code, description) values (" + companyID + ", 'Drill', 'D1', 'a ' || upper(@t) || ' drill') returning product_id");
                // A request with status 10 that holds the term; the test expects it to be found.
                insert("insert into quote_request (company_id, quote_descr, status) values (" + companyID + ", 'Need ' || @t, 10) returning quote_id");
                // The same term with status 20; the expected count of 3 leaves this request out.
                insert("insert into quote_request (company_id, quote_descr, status) values (" + companyID + ", 'Ended ' || @t, 20) returning quote_id");
                // Three tasks with three different statuses, all titled with the term. The tasks
                // grid below filters on the InProgress folder and still expects all three.
                foreach (var status in new[] { Enums.TaskStatus.InProgress, Enums.TaskStatus.MYINPROGRESS, Enums.TaskStatus.PROJECT })
                    insert("insert into company_task (company_id, title, status, priority) values (" + companyID + ", @t, " + (int)status + ", 20) returning task_id");
            }
            var search = new SearchEngine(new ApplicationDbContext());
            // Two filter nodes: the term, and a category key set to "1". With "none" the test
            // expects companies, products and requests alike; with "categoryRequests" it expects
            // the one open request only.
            Func<string, string, PagingQuery> paging = (index, category) => new PagingQuery
            {
                filter = new List<Binarytree.Data.Extenders.FilterNode> { new Binarytree.Data.Extenders.FilterNode { key = "term", value = term.ToUpper() }, new Binarytree.Data.Extenders.FilterNode { key = category, value = "1" } },
                sortField = "", sortOrder = "", totalPages = "0", totalRows = "0", pageIndex = index, pageSize = "2"
            };
            // The search results are anonymous objects, so properties are read by name. A renamed
            // property makes GetProperty return null and the call throw.
            Func<object, string, object> read = (o, name) => o.GetType().GetProperty(name).GetValue(o);

            // Page 1 and page 2 of the same search, which is not narrowed to a category.
            object first = search.GlobalSearch(paging("1", "none"), "tests", "127.0.0.1", 1);
            object last = search.GlobalSearch(paging("2", "none"), "tests", "127.0.0.1", 1);
            object requests = search.GlobalSearch(paging("1", "categoryRequests"), "tests", "127.0.0.1", 1);
            // The folder is InProgress with mark "equals", plus the company. The page size is 2
            // over three tasks.
            var tasksPaging = new PagingQuery
            {
                filter = new List<Binarytree.Data.Extenders.FilterNode> { new Binarytree.Data.Extenders.FilterNode { key = "folder", value = ((int)Enums.TaskStatus.InProgress).ToString(), mark = "equals" }, new Binarytree.Data.Extenders.FilterNode { key = "company_id", value = companyID.ToString(), mark = "equals" } },
                sortField = "", sortOrder = "", totalPages = "0", totalRows = "0", pageIndex = "1", pageSize = "2"
            };
            object tasks = search.SearchCompanyTasks(tasksPaging, companyID);

            // Three matches at two per page: ceil(3 / 2) = 2 pages, so the part-filled last page
            // counts.
            Assert.Equal(3, read(first, "resultCount"));
            Assert.Equal(2, read(first, "pages"));
            // Page 1 holds the public company first and then its product; the hidden company is
            // absent.
            Assert.Equal(new[] { "Acme " + term, "Drill" }, ((List<SearchResult>)read(first, "SearchResults")).Select(r => r.title));
            // Page 1 holds the company and the product, so page 2's single result is the third
            // match, the open request, and it carries category 400.
            Assert.Equal(new[] { 400 }, ((List<SearchResult>)read(last, "SearchResults")).Select(r => r.category));
            SearchResult request = Assert.Single((List<SearchResult>)read(requests, "SearchResults"));
            Assert.Equal("Need " + term, request.title);
            // Three tasks at page size 2: totalRows 3 and totalPages 2, by the same rounding up as
            // the search.
            Assert.Equal(3, read(tasks, "totalRows"));
            Assert.Equal(2, read(tasks, "totalPages"));
        }

        // The certifications grid marks the system certifications the company enabled as active, the others not.
        [Fact]
        public void CertificationsGridMarksTheCompanysEnabledOnesActive()
        {
            int companyID = NewId();
            // A random tag, so that the title filter below picks out only this run's two
            // certifications.
            string tag = "Cert" + NewId();
            // One statement seeds everything through writable CTEs: two active system
            // certifications, titled tag + " on" and tag + " off", an English translation of each,
            // and a company link for the " on" one only.
            using (var conn = new NpgsqlConnection(Db))
            using (var cmd = new NpgsqlCommand("with c as (insert into sys_company_certification (title, active) values (@t || ' on', true), (@t || ' off', true) returning certification_id, title), "
                + "tr as (insert into sys_company_certification_translation (certification_id, language, title) select certification_id, 'en', title from c) "
                + "insert into company_certification (certification_id, company_id) select certification_id, @c from c where title like '% on'", conn))
            {
                cmd.Parameters.AddWithValue("t", tag);
                cmd.Parameters.AddWithValue("c", companyID);
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            // Built through the three-argument constructor with the tag, "title" and "like", which
            // narrows the grid to the two seeded titles. pageSize 10 holds both.
            var paging = new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode> { new Binarytree.Data.Extenders.FilterNode(tag, "title", "like") }, sortField = "", sortOrder = "", pageIndex = "1", pageSize = "10" };

            // Only the company is set in the login. Language "en" matches the translations seeded
            // above.
            object grid = new SearchEngine(new ApplicationDbContext()).Certifications(new LoginInfo { company = companyID }, paging, "en");

            // The grid is anonymous, so its certifications list is read by reflection.
            var certs = (List<company_custom_certification>)grid.GetType().GetProperty("certifications").GetValue(grid);
            // Each entry is rendered as title plus bool, which prints as True or False. Both sides
            // are sorted as strings, so the grid's own order does not matter.
            Assert.Equal(new[] { tag + " off False", tag + " on True" }, certs.Select(c => c.title + " " + c.active).OrderBy(t => t));
        }

        // The users search by name lists the signed-in company's people only.
        [Fact]
        public void UsersSearchByNameListsTheCompanysPeopleOnly()
        {
            // personID is filled in from the insert below.
            int companyID = NewId(), personID;
            string name = "zu" + NewId();
            // Two people share the searched first name. The one last-named 'Mine' joins companyID
            // and the other joins companyID + 1. The returning subquery yields the 'Mine' person's
            // id on each row, and ExecuteScalar reads the first.
            using (var conn = new NpgsqlConnection(Db))
            using (var cmd = new NpgsqlCommand("with p as (insert into person (first_name, last_name) values (@n, 'Mine'), (@n, 'Other') returning person_id, last_name) "
                + "insert into company_people (company_id, person_id) select case last_name when 'Mine' then @c else @c + 1 end, person_id from p returning (select person_id from p where last_name = 'Mine')", conn))
            {
                cmd.Parameters.AddWithValue("n", name);
                cmd.Parameters.AddWithValue("c", companyID);
                conn.Open();
                personID = (int)cmd.ExecuteScalar();
            }

            // Searches by the shared name, with only the company in the login. Exactly one person,
            // the 'Mine' one, must come back.
            var found = (List<Person>)new SearchEngine(new ApplicationDbContext()).SearchUsersDynamic(new LoginInfo { company = companyID }, "en", name);

            Assert.Equal(personID, Assert.Single(found).person_id);
        }

        // The people of a messaging role are listed only to the role's own company.
        [Fact]
        public void MessagingRolePeopleListedOnlyToTheRolesCompany()
        {
            int companyID = NewId(), personID, roleID;
            using (var db = new ApplicationDbContext())
            {
                // Added through the entity context, so the generated person_id is known before the
                // raw insert that links it.
                var ann = new person { first_name = "Ann" };
                db.person.Add(ann);
                db.SaveChanges();
                personID = ann.person_id;
            }
            // Creates role 'R1' in companyID and links the person to it under the same company.
            // The role id comes back through the returning clause.
            using (var conn = new NpgsqlConnection(Db))
            using (var cmd = new NpgsqlCommand("with r as (insert into messaging_roles (company_id, code) values (@c, 'R1') returning role_id) "
                + "insert into messaging_roles_people (role_id, company_id, person_id) select role_id, @c, @p from r returning role_id", conn))
            {
                cmd.Parameters.AddWithValue("c", companyID);
                cmd.Parameters.AddWithValue("p", personID);
                conn.Open();
                roleID = (int)cmd.ExecuteScalar();
            }
            // An empty filter and a page of 10, so the count below is the role's whole membership.
            var paging = new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode>(), sortField = "", sortOrder = "", pageIndex = "1", pageSize = "10" };
            // Lists the role's people as seen from the given company. The role id is passed as a
            // string.
            Func<int, int> listed = company =>
            {
                // Signs the request in with the same person and company that the LoginInfo below
                // carries, so both views of the caller agree.
                WebRequest.SignIn(personID, company);
                object grid = new SearchEngine(new ApplicationDbContext()).MessagesRolesPeople(new LoginInfo { company = company, person_id = personID }, paging, roleID.ToString());
                // The grid is anonymous; its data list is read by reflection and only its size is
                // returned.
                return ((List<person>)grid.GetType().GetProperty("data").GetValue(grid)).Count;
            };

            // The role's own company sees its one member. companyID + 1 sees none, though the
            // person and the role id are the same.
            Assert.Equal(1, listed(companyID));
            Assert.Equal(0, listed(companyID + 1));
        }

        // A new KPI is saved with its scales, and read back with them under its new id; the scorecard's
        // constraints give one line for each scale, with its id, description and achievement.
        [Fact]
        public void ScorecardManager_SavesKpiWithScalesAndReadsItBack()
        {
            // All three ids are random and none is inserted as a row first. The KPI is stored
            // under scorecardID as given.
            int companyID = NewId(), personID = NewId(), scorecardID = NewId();
            var manager = new ScorecardManager(new ApplicationDbContext());
            // Two scales in order, with achievements 10 and 90. They have no kpi_id yet, which the
            // save must fill in.
            var kpi = new ScorecardKPI
            {
                scorecard_id = scorecardID, company_id = companyID, code = "K" + scorecardID, title = "Sales", valuetype = 1, order_number = 1,
                Scales = new List<ScorecardKPIScale>
                {
                    new ScorecardKPIScale { order_number = 1, description = "low", limitfrom = 0, limitto = 50, achievement_pct = 10 },
                    new ScorecardKPIScale { order_number = 2, description = "high", limitfrom = 50, limitto = 100, achievement_pct = 90 }
                }
            };

            // Returns the stored KPI carrying its new kpi_id.
            var saved = manager.SaveScorecardKPI(kpi, companyID, personID);
            Assert.NotNull(saved);
            Assert.True(saved.kpi_id > 0);

            // Read back by the new id, with its scales.
            var read = manager.GetScorecardKPI(saved.kpi_id);
            Assert.NotNull(read);
            Assert.Equal("K" + scorecardID, read.code);
            Assert.Equal(scorecardID, read.scorecard_id);
            // Ordered by order_number, so the check does not depend on the order in which the
            // scales are read.
            Assert.Equal(new[] { "low", "high" }, read.Scales.OrderBy(x => x.order_number).Select(x => x.description));
            // Each scale read back points at the new KPI.
            Assert.All(read.Scales, x => Assert.Equal(saved.kpi_id, x.kpi_id));
            // The scorecard id is fresh, so this KPI must be its only one.
            Assert.Equal(saved.kpi_id, Assert.Single(manager.GetScorecardKPIs(scorecardID)).kpi_id);
            // "line_id" is passed as the last argument. Each line returned must stand for one
            // scale.
            var lines = manager.GetKPIConstraintsByScorecardID(scorecardID, companyID, "line_id");
            // Both sides are built as "id description achievement" strings, for example scale_id +
            // " low 10". The scales are ordered by scale_id, so the lines must come back in that
            // order, one per scale.
            Assert.Equal(read.Scales.OrderBy(x => x.scale_id).Select(x => x.scale_id + " " + x.description + " " + x.achievement_pct), lines.Select(l => l.line_id + " " + l.line_description + " " + l.achievement_pct));
        }

        // The KPI scales grid, asked with no folder, lists the signed-in company's scale bands, the last in order first.
        [Fact]
        public void SearchEngine_ListsKpiScalesWithoutAFolder()
        {
            int companyID = NewId();
            // Two scale rows for companyID with order numbers 1 and 2, attached to no KPI.
            InfraTests.Scalar<object>(Db, "insert into score_scorecard_kpi_scales (company_id, order_number, description, create_date, last_update) values (@p0, 1, 'low', now(), now()), (@p0, 2, 'high', now(), now())", companyID);
            // The grid call below passes null and a paging object only, so this random sign-in
            // under companyID is the only link between the call and the seeded rows.
            WebRequest.SignIn(NewId(), companyID);

            var scales = (List<ScorecardKPIScale>)new SearchEngine(new ApplicationDbContext()).SearchScorecardKPIScales(null, new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode>(), sortField = "", sortOrder = "", totalPages = "0", totalRows = "0", pageIndex = "1", pageSize = "10" });

            // The higher order number comes first: 'high' (2) before 'low' (1).
            Assert.Equal(new[] { "high", "low" }, scales.Select(s => s.description));
        }

        // A scorecard whose two KPIs share a code is refused on save with the uniqueness message and not stored.
        [Fact]
        public void ScorecardWithTwoKpisOfOneCodeNotSaved()
        {
            int companyID = NewId();
            // The random number in the title lets the count below find this save's rows alone.
            string title = "Dup " + NewId();
            // Both KPIs get code "K1" and differ only in title. With a Constraint and empty lists
            // set, the one expected validation message is the code clash.
            Func<string, ScorecardKPI> kpi = name => new ScorecardKPI { code = "K1", title = name, category_id = 1, Constraint = new ScorecardKPIConstraint(), Scales = new List<ScorecardKPIScale>() };
            // A full ScorecardInfo with empty categories and periods, as the site would send for a
            // new scorecard.
            var scorecard = new ScorecardInfo { Header = new Scorecard { title = title }, Details = new List<ScorecardKPI> { kpi("Sales"), kpi("Visits") }, Categories = new List<ScorecardKPICategory>(), Periods = new List<ScorecardPeriod>() };

            // Saved with 0 as the second argument, as in the other plain saves; the copy test
            // passes 1.
            ScorecardInfo result = new ScorecardManager(new ApplicationDbContext()).SaveScorecard(scorecard, 0, companyID, NewId(), "en", "");

            // A refused save still returns the ScorecardInfo, marked invalid.
            Assert.False(result.IsValid);
            // Exactly one validation result is expected, carrying the uniqueness message.
            Assert.Equal("Field code cannot be the same in more than one KPIs.", Assert.Single(result.ValidationResults).ErrorMessage);
            // Counted through a separate connection. Zero rows with this title means nothing of
            // the refused save was stored.
            using (var conn = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString))
            using (var cmd = new NpgsqlCommand("select count(*) from score_scorecard where title = @t", conn))
            {
                cmd.Parameters.AddWithValue("t", title);
                conn.Open();
                Assert.Equal(0L, (long)cmd.ExecuteScalar());
            }
        }

        // A scorecard whose KPI has no scales is saved with that KPI.
        [Fact]
        public void ScorecardWithAKpiWithoutScalesIsSaved()
        {
            int companyID = NewId(), personID = NewId();
            // Signed in with the same person and company that are passed to SaveScorecard.
            WebRequest.SignIn(personID, companyID);
            // An empty Scales list, the case under test.
            var kpi = new ScorecardKPI { code = "K1", title = "Sales", category_id = 1, Constraint = new ScorecardKPIConstraint(), Scales = new List<ScorecardKPIScale>() };
            var scorecard = new ScorecardInfo { Header = new Scorecard { title = "No scales" }, Details = new List<ScorecardKPI> { kpi }, Categories = new List<ScorecardKPICategory>(), Periods = new List<ScorecardPeriod>() };
            var manager = new ScorecardManager(new ApplicationDbContext());

            ScorecardInfo result = manager.SaveScorecard(scorecard, 0, companyID, personID, "en", "");

            Assert.NotNull(result);
            // The returned header carries the new scorecard id, and K1 must be its only KPI.
            Assert.Equal("K1", Assert.Single(manager.GetScorecardKPIs(result.Header.scorecard_id)).code);
        }

        // A scorecard saved as a copy gets its own period, scale and category message; the original keeps its own.
        [Fact]
        public void ScorecardCopyLeavesTheOriginalsPeriodScaleAndMessage()
        {
            int companyID = NewId(), personID = NewId();
            WebRequest.SignIn(personID, companyID);
            // The KPI and the category both carry category_id -1, which links them before the save
            // assigns real ids. The single scale reaches up to 50.
            var kpi = new ScorecardKPI { code = "K1", title = "Sales", category_id = -1, Constraint = new ScorecardKPIConstraint(), Scales = new List<ScorecardKPIScale> { new ScorecardKPIScale { description = "low", limitto = 50 } } };
            // One category message reaching up to 50, so the message count below can be checked
            // per category.
            var category = new ScorecardKPICategory { category_id = -1, title = "Shop", Messages = new List<ScorecardKPICategoryMessage> { new ScorecardKPICategoryMessage { message = "Well done", limitto = 50 } } };
            // One quarter-long period starting today, so each scorecard should end with exactly
            // one period row.
            var scorecard = new ScorecardInfo { Header = new Scorecard { title = "Original" }, Details = new List<ScorecardKPI> { kpi }, Categories = new List<ScorecardKPICategory> { category }, Periods = new List<ScorecardPeriod> { new ScorecardPeriod { code = "Q1", date_from = DateTime.Today, date_to = DateTime.Today.AddDays(90) } } };
            var manager = new ScorecardManager(new ApplicationDbContext());
            // kpi.kpi_id and category.category_id are read from the same objects after the first
            // save. The test relies on that save writing the new ids back into them.
            int original = manager.SaveScorecard(scorecard, 0, companyID, personID, "en", "").Header.scorecard_id, originalKpi = kpi.kpi_id, originalCategory = category.category_id;

            // The same ScorecardInfo saved again with 1, which must produce a new scorecard id.
            int copy = manager.SaveScorecard(scorecard, 1, companyID, personID, "en", "").Header.scorecard_id;

            Assert.NotEqual(original, copy);
            // Each scorecard holds exactly one period, so the copy neither moved nor shared the
            // original's.
            foreach (int id in new[] { original, copy })
                Assert.Equal(1L, InfraTests.Scalar<long>(Db, "select count(*) from score_scorecard_period where scorecard_id = @p0", id));
            // The original KPI keeps its one scale, and the original category keeps its one
            // message, after the copy.
            Assert.Equal(1L, InfraTests.Scalar<long>(Db, "select count(*) from score_scorecard_kpi_scales where kpi_id = @p0", originalKpi));
            Assert.Equal(1L, InfraTests.Scalar<long>(Db, "select count(*) from score_scorecard_kpi_categories_message where category_id = @p0", originalCategory));
        }

        // A store scorecard that names no stores and no roles keeps every target it is given.
        [Fact]
        public void StoreScorecardWithNoStoresOrRolesKeepsEveryTarget()
        {
            int companyID = NewId(), scorecardID;
            // target and target_stores are empty strings and target_type is 2, the store type used
            // by the other store cards here.
            using (var conn = new NpgsqlConnection(Db))
            using (var cmd = new NpgsqlCommand("insert into score_scorecard(company_id, title, target, target_stores, target_type) values (@c, 'Stores', '', '', 2) returning scorecard_id", conn))
            {
                cmd.Parameters.AddWithValue("c", companyID);
                conn.Open();
                scorecardID = (int)cmd.ExecuteScalar();
            }
            // Two targets, which must both survive the filter.
            var targets = new List<ScorecardTarget> { new ScorecardTarget { target_id = 1 }, new ScorecardTarget { target_id = 2 } };

            // The last two arguments are random ids that match no seeded row.
            var kept = new ScorecardManager(new ApplicationDbContext()).FilterScorecardTargets(targets, scorecardID, companyID, NewId(), NewId());

            // Both targets are kept, in the order given.
            Assert.Equal(new[] { 1, 2 }, kept.Select(t => t.target_id));
        }

        // A store card naming the person's store and a group holding it, for a role the person has there, is listed once.
        [Fact]
        public void StoreCardNamingTheStoreAndItsGroupIsListedOnce()
        {
            int companyID = NewId(), personID = NewId(), groupID = NewId(), roleID = NewId(), storeID;
            // Seeds one store and reads its id. The same command then links the store to the group
            // and gives the person a role there.
            using (var conn = new NpgsqlConnection(Db))
            using (var cmd = new NpgsqlCommand("insert into company_stores(company_id, store_code) values (@c, 'S1') returning store_id", conn))
            {
                cmd.Parameters.AddWithValue("c", companyID);
                conn.Open();
                storeID = (int)cmd.ExecuteScalar();
                // Parameter c is still bound from the first insert; g, s, p and r are added for
                // this two-statement batch.
                cmd.CommandText = "insert into company_store_group_stores(store_group_id, store_id) values (@g, @s); insert into company_store_users(store_id, company_id, user_id, role_id) values (@s, @c, @p, @r)";
                cmd.Parameters.AddWithValue("g", groupID);
                cmd.Parameters.AddWithValue("s", storeID);
                cmd.Parameters.AddWithValue("p", personID);
                cmd.Parameters.AddWithValue("r", roleID);
                cmd.ExecuteNonQuery();
            }
            // target_stores lists the store as "s_" + id and the group as "g_" + id,
            // comma-separated, for example "s_123,g_456". target names the role as "r_" + id. Both
            // entries lead to the person's store.
            var card = new Scorecard { scorecard_id = 1, target_type = 2, target_stores = "s_" + storeID + ",g_" + groupID, target = "r_" + roleID };

            // storeID is passed again as the store to check against. The card matches through both
            // the store and the group, yet must be listed once.
            Assert.Single(new ScorecardManager(new ApplicationDbContext()).FilterScorecards(new List<Scorecard> { card }, personID, companyID, storeID));
        }

        // The scores grid of an active scorecard, given no sort (its default order is by KPI bucket), lists
        // each person's value with the person's code, and a store group's value with the group's code and name.
        [Fact]
        public void ScoresGridListsEachPersonsAndGroupsValueWithNoSortGiven()
        {
            int companyID = NewId(), personID = NewId(), scorecardID;
            string code = "E" + NewId();
            // One statement seeds a scorecard with status 20 and one KPI, two people with employee
            // codes of code + "a" and code + "b", a value of 5 of 10 for each, and a store group
            // with code code + "g" and value 7 of 10. The cross joins k, p and k, g give one value
            // row per person and one for the group, and the final select returns the scorecard id.
            using (var conn = new NpgsqlConnection(Db))
            using (var cmd = new NpgsqlCommand("with sc as (insert into score_scorecard (company_id, title, status, target_type, target) values (@c, 'Scores', 20, 1, '') returning scorecard_id), "
                + "k as (insert into score_scorecard_kpi (scorecard_id, code, title, company_id) select scorecard_id, 'K1', 'Sales', @c from sc returning scorecard_id, kpi_id), "
                + "p as (insert into person (first_name, last_name, employee_code) values ('Ann', 'A', @e || 'a'), ('Bob', 'B', @e || 'b') returning person_id, employee_code), "
                + "v as (insert into score_scorecard_values_person (scorecard_id, kpi_id, person_id, value, target) select k.scorecard_id, k.kpi_id, p.person_id, 5, 10 from k, p), "
                + "g as (insert into company_store_group (company_id, group_code, description) values (@c, @e || 'g', 'North') returning store_group_id), "
                + "gv as (insert into score_scorecard_values_group (scorecard_id, kpi_id, group_id, value, target) select k.scorecard_id, k.kpi_id, g.store_group_id, 7, 10 from k, g) select scorecard_id from sc", conn))
            {
                cmd.Parameters.AddWithValue("c", companyID);
                cmd.Parameters.AddWithValue("e", code);
                conn.Open();
                scorecardID = (int)cmd.ExecuteScalar();
            }
            // Empty sortField and sortOrder, the case under test.
            var paging = new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode>(), sortField = "", sortOrder = "", totalPages = "0", totalRows = "0", pageIndex = "1", pageSize = "10" };

            var search = new SearchEngine(new ApplicationDbContext());
            // The last argument is 1 for the people's values and 3 for the group's, as the results
            // are read back as PersonScore and GroupScore.
            dynamic people = search.ScorecardValue(new LoginInfo { company = companyID, person_id = personID }, paging, "", scorecardID, 1);
            dynamic groups = search.ScorecardValue(new LoginInfo { company = companyID, person_id = personID }, paging, "", scorecardID, 3);

            // Sorted before comparing, so only the set of employee codes counts.
            Assert.Equal(new[] { code + "a", code + "b" }, ((IEnumerable<PersonScore>)people).Select(s => s.table_code).OrderBy(c => c));
            GroupScore group = Assert.Single((IEnumerable<GroupScore>)groups);
            // The group's code and its description, 'North', stand in the table code and
            // description.
            Assert.Equal(new[] { code + "g", "North" }, new[] { group.table_code, group.table_description });
        }

        // A store scorecard's values imported from a sheet (ImportExcelValues, in the site's host): a sheet with an
        // unknown store is refused with that row's message; a sheet of two stores' values sets them and their
        // percentages of the stores' targets.
        [Fact]
        public void StoreValuesImportFromSheet()
        {
            int companyID = NewId(), personID = NewId(), statusID = NewId(), scorecardID;
            // Seeds a status with an English name, stores S1 and S2, and a store scorecard under
            // that status. Only the last insert returns a row, and ExecuteScalar reads it.
            using (var conn = new NpgsqlConnection(Db))
            using (var cmd = new NpgsqlCommand(@"insert into sys_scorecard_status(status_id) values (@s); insert into sys_scorecard_status_translation(status_id, language, status_name) values (@s, 'en', 'Active');
                insert into company_stores(company_id, store_code) values (@c, 'S1'), (@c, 'S2');
                insert into score_scorecard(company_id, title, status, target, target_stores, target_type) values (@c, 'Stores', @s, '', '', 2) returning scorecard_id", conn))
            {
                cmd.Parameters.AddWithValue("s", statusID);
                cmd.Parameters.AddWithValue("c", companyID);
                conn.Open();
                scorecardID = (int)cmd.ExecuteScalar();
                // A second batch on the same command adds period P1, KPI K1, and one value row per
                // store at value 0, with target 200 for S1 and 50 for S2.
                cmd.CommandText = @"insert into score_scorecard_period(scorecard_id, code) values (@i, 'P1'); insert into score_scorecard_kpi(scorecard_id, code) values (@i, 'K1');
                    insert into score_scorecard_values_store(scorecard_id, kpi_id, store_id, period_id, value, target)
                    select @i, k.kpi_id, s.store_id, p.period_id, 0, case s.store_code when 'S1' then 200 else 50 end
                      from score_scorecard_kpi k, score_scorecard_period p, company_stores s where k.scorecard_id = @i and p.scorecard_id = @i and s.company_id = @c";
                // s and c stay bound from the first batch; only i is new.
                cmd.Parameters.AddWithValue("i", scorecardID);
                cmd.ExecuteNonQuery();
            }
            // The second row names store X9, which the company does not have.
            byte[] unknown = InfraTests.Sheet(new[] { "store", "period", "kpi", "value" }, new[] { "S1", "P1", "K1", "150" }, new[] { "X9", "P1", "K1", "40" });
            // A valid sheet: 150 for S1 and 40 for S2, same period and KPI.
            byte[] good = InfraTests.Sheet(new[] { "store", "period", "kpi", "value" }, new[] { "S1", "P1", "K1", "150" }, new[] { "S2", "P1", "K1", "40" });

            // Both imports run inside one hosted run, in order. v holds the values passed after
            // the lambda, so v[3] is the sheet with the unknown store and v[4] is the good one.
            string[][] seen = HostedSite.Run(v => new[] { ImportStoreValues(v, (byte[])v[3]), ImportStoreValues(v, (byte[])v[4]) }, scorecardID, personID, companyID, unknown, good);

            // The response comes first, then one message for the X9 row, naming its store, period
            // and KPI.
            Assert.Equal(new[] { "validation_error", "Validation error in row [X9 - P1 - K1 - 0].  unknown store" }, seen[0]);
            // The good sheet gives a bare success with no row messages.
            Assert.Equal(new[] { "success" }, seen[1]);
            var values = new List<string>();
            using (var conn = new NpgsqlConnection(Db))
            using (var cmd = new NpgsqlCommand("select s.store_code, v.value, v.percentage from score_scorecard_values_store v join company_stores s on s.store_id = v.store_id where v.scorecard_id = @i order by s.store_code", conn))
            {
                cmd.Parameters.AddWithValue("i", scorecardID);
                conn.Open();
                using (var reader = cmd.ExecuteReader())
                    while (reader.Read())
                        values.Add(reader.GetString(0) + " " + reader.GetDecimal(1) + " " + reader.GetDecimal(2));
            }
            // The percentage is value over target times 100: 150 / 200 gives 75.00 for S1, and 40
            // / 50 gives 80.00 for S2.
            Assert.Equal(new[] { "S1 150 75.00", "S2 40 80.00" }, values);
        }

        // Inside the site: the signed-in user posts the sheet and the scorecard's values import takes it.
        private static string[] ImportStoreValues(object[] v, byte[] file)
        {
            // Puts the sheet into the current request's files under "file", the name read back
            // below.
            HostedSite.Post("file", "values.xlsx", file);
            // v[1] is the person id, so each person gets a distinct user name.
            string username = "user" + v[1];
            // Sets the request's user to that name, with no roles.
            HttpContext.Current.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity(username), new string[0]);
            // Caches a login under the same name, so the name set on the request maps to this
            // person, company and language.
            CurrentProfile.usersCache[username] = new LoginInfo { person_id = (int)v[1], username = username, company = (int)v[2], language = "en" };
            // v[0] is the scorecard id, and the uploaded file is taken from the request.
            ScorecardExcelImportResult result = new ScorecardManager(new ApplicationDbContext()).ImportExcelValues((int)v[0], HttpContext.Current.Request.Files["file"]);
            // Response first, then any row messages; a null list gives the response alone.
            return new[] { result.response }.Concat(result.row_messages ?? new List<string>()).ToArray();
        }

        // A notification dispatched to a user shows in the user's list and unread count until it is read.
        [Fact]
        public void NotificationService_DispatchedNotificationIsListedAndCountedUntilRead()
        {
            int companyID = NewId(), issuerID = NewId(), targetID = NewId(), taskID = NewId();
            // Built on the FilesDb connection, not on the database that the other tests seed.
            var service = new SELMELIN.Data.Services.NotificationService(ConfigurationManager.ConnectionStrings["FilesDb"].ConnectionString, "Npgsql");

            // From issuer to target, with the task id carried as the related object.
            var sent = service.DispatchNotification(issuerID, targetID, taskID, SELMELIN.POCOs.Enums.NotificationType.MyTasks_UserMadeComment, companyID, "Comment", "A comment on your task");
            Assert.True(sent.notification_id > 0);

            // The target has exactly one notification in this company, the one just sent.
            var listed = Assert.Single(service.GetNotificationsForUser(targetID, companyID));
            Assert.Equal(sent.notification_id, listed.notification_id);
            Assert.Equal("Comment", listed.title);
            Assert.Equal(taskID, listed.related_object_id);
            // New notifications start unread.
            Assert.False(listed.read_by_target);
            // The unread count covers this one notification.
            Assert.Equal(1, service.GetUnreadUnseenCount(targetID, companyID).total_unread);

            // Marked read by notification id and company; the user is not passed.
            Assert.True(service.MarkNotificationAsRead(sent.notification_id, companyID));
            // Reading it brings the unread count back to 0.
            Assert.Equal(0, service.GetUnreadUnseenCount(targetID, companyID).total_unread);
        }

        // A company's first save of its notification settings keeps the send channels chosen for each; a
        // notification created as sticky is listed as sticky.
        [Fact]
        public void NotificationSettingsKeepTheirChannelsAndNotificationsTheirSticky()
        {
            int companyID = NewId(), personID = NewId();
            int done, late;
            // Two app notification rows. The first returned id is taken as "done" and the second
            // as "late".
            using (var conn = new NpgsqlConnection(Db))
            using (var cmd = new NpgsqlCommand("insert into app_notification (title) values ('Task done'), ('Task late') returning id", conn))
            {
                conn.Open();
                using (var reader = cmd.ExecuteReader())
                {
                    reader.Read(); done = reader.GetInt32(0);
                    reader.Read(); late = reader.GetInt32(0);
                }
            }
            // Signed in with the same person and company that the settings calls below use.
            WebRequest.SignIn(personID, companyID);
            // The two-connection form: FilesDb and the seeded database, each with its provider
            // name, plus the company.
            var settings = new SELMELIN.Data.Services.NotificationService(ConfigurationManager.ConnectionStrings["FilesDb"].ConnectionString, "Npgsql", Db, "Npgsql", companyID);
            // Each setting uses the app notification's id both as its id and as its type. "done"
            // picks channels 1 and 2, "late" picks channel 2 only.
            var saved = settings.UpsertCompanyNotifications(personID, companyID, new List<SELMELIN.POCOs.Notifications.CompanyNotification>
            {
                new SELMELIN.POCOs.Notifications.CompanyNotification { id = done, app_notification_type = done, title = "Done", active = true, notif_send_type_lst = new List<int> { 1, 2 } },
                new SELMELIN.POCOs.Notifications.CompanyNotification { id = late, app_notification_type = late, title = "Late", active = true, notif_send_type_lst = new List<int> { 2 } }
            });
            // Filters id "in" the comma-joined pair and sorts by id ascending. The expected row
            // order follows from that sort.
            var paging = new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode> { new Binarytree.Data.Extenders.FilterNode { key = "id", value = done + "," + late, mark = "in" } }, sortField = "id", sortOrder = "ASC", totalPages = "0", totalRows = "0", pageIndex = "1", pageSize = "10" };
            object grid = settings.GetCompanyNotifications(paging, companyID);
            // The grid is anonymous; its data rows are read by reflection.
            var rows = ((IEnumerable<SELMELIN.POCOs.Notifications.CompanyNotification>)grid.GetType().GetProperty("data").GetValue(grid)).ToList();
            var notifications = new notificationManager(new ApplicationDbContext());
            // The argument 1 before the company asks for a sticky notification; the other
            // notification test passes 0.
            Assert.True(notifications.CreateNewNotification(personID, "Request", "Approved", "Request #1", "Approval", 1, companyID));

            // Both settings are returned from the first save.
            Assert.Equal(2, saved.Count);
            // The channel lists come back comma-joined: { 1, 2 } as "1,2" and { 2 } as "2".
            Assert.Equal(new[] { "1,2", "2" }, rows.Select(r => r.notif_send_type));
            // Asked with "1", the person has one notification, and it reads back as sticky "1".
            Assert.Equal("1", Assert.Single(notifications.GetnotificationsByPerson(new LoginInfo { person_id = personID, company = companyID, username = "tests15" }, "1")).sticky);
        }

        // A person's unread notifications are counted for the company asked for only.
        [Fact]
        public void UnreadNotificationsAreCountedPerCompany()
        {
            int personID = NewId(), companyID = NewId(), otherID = NewId();
            var notifications = new notificationManager(new ApplicationDbContext());
            // One notification in companyID and one in otherID, for the same person, both with 0
            // in the sticky position.
            Assert.True(notifications.CreateNewNotification(personID, "Request", "Approved", "Request #1", "Approval", 0, companyID));
            Assert.True(notifications.CreateNewNotification(personID, "Request", "Approved", "Request #2", "Approval", 0, otherID));

            // The count is a static generic over the notifications entity. Only the companyID
            // notification counts, so the result is 1.
            Assert.Equal(1, notificationManager.Count<notifications>(personID, companyID));
        }

        // A user's company settings start as the defaults, stored under the user's id, and an update changes
        // that user's settings alone.
        [Fact]
        public void CompanySettingsAreKeptUnderTheUsersId()
        {
            string[] names = { "set" + NewId(), "set" + NewId() };
            int[] ids = new int[2];
            using (var db = new ApplicationDbContext())
            {
                // Two people with random usernames, saved through one context so that both ids are
                // generated together.
                var people = names.Select(n => db.person.Add(new person { username = n, email = n + "@example.com", first_name = "Set", last_name = "Tings" })).ToList();
                db.SaveChanges();
                // The ids are read after the save, in the same order as names.
                ids = people.Select(p => p.person_id).ToArray();
            }

            // Each name is read through its own context. Before any update, both users get the
            // defaults.
            var defaults = names.Select(n => new ProfileSettingsManager(new ApplicationDbContext()).getCurrentCompanySettings(n)).ToList();
            // Only the first user's copy changes: currency goes from the default 100 to 200, and
            // the decimal mark from "." to ",".
            defaults[0].currency = 200;
            defaults[0].decimalMark = ",";
            // The update is keyed by the LoginInfo's person_id alone.
            Assert.True(new ProfileSettingsManager(new ApplicationDbContext()).updateCurrentCompanySettings(defaults[0], new LoginInfo { person_id = ids[0] }));
            var read = names.Select(n => new ProfileSettingsManager(new ApplicationDbContext()).getCurrentCompanySettings(n)).ToList();

            // Each settings row carries its own user's person id, in name order.
            Assert.Equal(ids, read.Select(r => r.person_id));
            // The second user keeps the default currency 100, so the update touched one user only.
            Assert.Equal(new[] { 200, 100 }, read.Select(r => r.currency));
            Assert.Equal(new[] { ",", "." }, read.Select(r => r.decimalMark));
            using (var db = new ApplicationDbContext())
            {
                // Exactly one settings row per person: the repeated reads and the update added no
                // second row.
                Assert.Equal(2, db.person_general_setting.Count(s => ids.Contains(s.person_id)));
            }
        }

        // A user's skills are set, then changed: a dropped skill goes, a kept one stays, a new one is added.
        [Fact]
        public void ProfileManager_UpdatesPersonSkillsToTheListGiven()
        {
            int personID = NewId(), skill = NewId();
            // ProfileManager is built without a context, unlike the other managers here.
            var manager = new ProfileManager();

            // The first set holds skill and skill + 1.
            Assert.True(manager.updatePersonSkills(personID, new List<SystemPersonSkills> { new SystemPersonSkills { skill_id = skill }, new SystemPersonSkills { skill_id = skill + 1 } }));
            var first = manager.getSelectedPersonSkills(personID);
            // The row id of the skill that will be kept, saved to check that the update keeps the
            // row instead of making a new one.
            int keptRowID = first.Single(s => s.skill_id == skill + 1).id;

            // The second set drops skill, keeps skill + 1 and adds skill + 2.
            Assert.True(manager.updatePersonSkills(personID, new List<SystemPersonSkills> { new SystemPersonSkills { skill_id = skill + 1 }, new SystemPersonSkills { skill_id = skill + 2 } }));
            var second = manager.getSelectedPersonSkills(personID);

            // Only the second list's skills remain, compared sorted.
            Assert.Equal(new[] { skill + 1, skill + 2 }, second.Select(s => s.skill_id).OrderBy(s => s));
            // The kept skill still has its original row id.
            Assert.Equal(keptRowID, second.Single(s => s.skill_id == skill + 1).id);
            // Every remaining row belongs to this person.
            Assert.All(second, s => Assert.Equal(personID, s.person_id));
        }
    }
}
