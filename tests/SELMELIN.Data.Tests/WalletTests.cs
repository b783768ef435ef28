/*
 * Runs integration tests of the wallet, rewards, marketplace, catalogue, POI and mobile-app
 * services against a live PostgreSQL database named by the PgSqlServices connection string. Each
 * test takes a random company id from NewCompany and seeds rows, either with raw SQL through
 * Scalar or with the services' own upserts. It then calls the service under test and checks both
 * its return value and the rows it left behind. NewPerson, NewRole and PriceItem build the shared
 * fixtures: a person, a role linked to that person, and a price list row valid around the current
 * time. Tests share only the database and the Random behind NewCompany. A few tests also sign in a
 * user or run inside a hosted web request before calling the service.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Binarytree.Data.Extenders;
using Npgsql;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Services.CAT;
using SELMELIN.Data.Services.MarketPlaceItem;
using SELMELIN.Data.Services.Marketplacenew;
using SELMELIN.Data.Services.Marketplacenew.GiftsServ;
using SELMELIN.Data.Services.MobileApp;
using SELMELIN.Data.Services.MobileApp.HomePage;
using SELMELIN.Data.Services.MobileApp.Language;
using SELMELIN.Data.Services.MyWallet;
using SELMELIN.Data.Services.MyWallet.Product;
using SELMELIN.Data.Services.MyWallet.RewardTransaction;
using SELMELIN.Data.Services.PoiMembers;
using SELMELIN.POCOs.CAT;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.MarketPlaceItem;
using SELMELIN.POCOs.MarketplaceNew;
using SELMELIN.POCOs.MarketplaceNew.Giftitem;
using SELMELIN.POCOs.MobileApp;
using SELMELIN.POCOs.MobileApp.HomePage;
using SELMELIN.POCOs.MobileApp.Language;
using SELMELIN.POCOs.MyWallet;
using SELMELIN.POCOs.MyWallet.Product;
using SELMELIN.POCOs.MyWallet.RewardTransaction;
using SELMELIN.POCOs.PoiMember;
using SELMELIN.POCOs.Profile;
using Xunit;

namespace SELMELIN.Data.Tests
{
    /// <summary>
    /// The wallet (CAT assignment, rewards, wallet ledger, rewards catalogue,
    /// marketplace, POI members, mobile app), through their services as the web site builds them.
    /// </summary>
    public class WalletTests
    {
        /// <summary>
        /// Read from the application configuration on every access, so the connection string must
        /// be present there or every test fails before reaching the database. Every service below
        /// is built from this string plus the provider name "Npgsql".
        /// </summary>
        private static string Db { get { return ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString; } }
        /// <summary>
        /// Shared by every test in the class; NewCompany locks on it because System.Random is not
        /// thread-safe when called from several threads at once.
        /// </summary>
        private static readonly Random rnd = new Random();
        /// <summary>
        /// Returns a value in [100000, int.MaxValue). Tests also use it for any id that only needs
        /// to be unlikely to match existing rows, such as item, question, level, category, product
        /// and reward type ids. Rows left by earlier runs in the same database then do not show up
        /// in this test's company-filtered queries.
        /// </summary>
        private static int NewCompany() { lock (rnd) return rnd.Next(100000, int.MaxValue); }

        private static T Scalar<T>(string sql, params object[] values)
        {
            // A fresh connection per call with no transaction, so each insert is committed before
            // the service under test opens its own connection and reads it.
            using (var conn = new NpgsqlConnection(Db))
            {
                conn.Open();
                using (var cmd = new NpgsqlCommand(sql, conn))
                {
                    for (int i = 0; i < values.Length; i++)
                        cmd.Parameters.AddWithValue("p" + i, values[i]);
                    // The insert statements all end with a returning clause so that ExecuteScalar
                    // has a value to give back; the value is ignored where the caller only needs
                    // the row to exist.
                    object result = cmd.ExecuteScalar();
                    // Convert.ChangeType turns, for example, a bigint count(*) or a numeric sum
                    // into int, and a text aggregate into string, so callers can ask for the CLR
                    // type they compare against.
                    return result == null || result is DBNull ? default(T) : (T)Convert.ChangeType(result, typeof(T));
                }
            }
        }

        private static int NewPerson(int company, int poi = 0)
        {
            return Scalar<int>("insert into person(first_name, last_name, username, email, default_pharmacy_id) values ('Ann', @p0, @p0, @p0 || '@x.test', @p1) returning person_id", "u" + Guid.NewGuid().ToString("N"), poi);
        }

        /// <summary>
        /// Creates a role for the company and links the person to it through person_company_role,
        /// returning the role id. The custom field tests attach field visibility to this role, so
        /// it is the role through which the person sees those fields.
        /// </summary>
        private static int NewRole(int company, int person)
        {
            int role = Scalar<int>("insert into company_role(company_id, code, description, active) values (@p0, 'R', 'Cashier', true) returning role_id", company);
            // The link's id is returned only to give Scalar a value; it is discarded.
            Scalar<int>("insert into person_company_role(person_id, company_id, role_id) values (@p0, @p1, @p2) returning person_company_role_id", person, company, role);
            return role;
        }

        // Price list row of today for an item: its price and the reward points one unit earns.
        private static int PriceItem(int company, int item, decimal price, int points)
        {
            // Each call makes its own reward type titled Stars for the company, so two items
            // priced in one company would earn under two different reward types.
            int rewardType = Scalar<int>("insert into mywallet_reward_type_header(title, company_id, is_deleted) values ('Stars', @p0, false) returning id", company);
            // The row is active and not deleted, with initial price and price list value both set
            // to price and reward_value set to the points one unit earns. Its window runs from two
            // days before now to two days after, so the current day falls inside it whatever the
            // hour or time zone of the run.
            Scalar<int>("insert into mywallet_pricelists_detail(item_id, company_id, is_deleted, isactive, initial_price, price_list_value, reward_value, reward_type_id, date_from, date_to) values (@p0, @p1, false, true, @p2, @p2, @p3, @p4, now() - interval '2 days', now() + interval '2 days') returning id", item, company, price, points, rewardType);
            // Returns the reward type id rather than the price list row id, because callers check
            // balances by reward type; for example PriceItem(company, item, 10m, 5) makes each
            // unit of item cost 10 and earn 5 points of the returned type.
            return rewardType;
        }

        // A CAT assigned to a store and to a role is stored with those targets, by type, and
        // read back with their labels; its title is found as taken.
        [Fact]
        public void CatAssignedToAStoreAndARoleIsReadBackWithItsTargets()
        {
            int company = NewCompany();
            // A store and a role of the company give the team and user targets ids that exist for
            // this company.
            int store = Scalar<int>("insert into company_stores(company_id, description, active) values (@p0, 'Main street', true) returning store_id", company);
            int role = Scalar<int>("insert into company_role(company_id, code, description, active) values (@p0, 'C', 'Cashier', true) returning role_id", company);
            // Every service in this class takes the connection string and the provider name.
            var service = new Assign_CAT_To_Entities_Service(Db, "Npgsql");

            // Saved by user 5 for the company; cat_to_assign is 7 with no cat_setting row behind
            // it, and an empty notified list is passed rather than null.
            var saved = service.UpsertEntities(new Assign_CAT_To_Entities_Detail
            {
                assignment_title = "Safety " + company,
                cat_to_assign = 7,
                valid_from = DateTime.Today,
                valid_to = DateTime.Today.AddDays(30),
                teams_target_list = new List<Assign_CAT_To_Entities_Teams_Target> { new Assign_CAT_To_Entities_Teams_Target { id = store, label = "s : Main street" } },
                users_target_list = new List<Assign_CAT_To_Entities_Users_Target> { new Assign_CAT_To_Entities_Users_Target { id = role, label = "r : Cashier" } },
                notified_user_list = new List<Assign_CAT_To_Entities_Notified_Users>()
            }, 5, company);
            // Reloads the assignment by the id the upsert returned, scoped to the company.
            var read = service.GetDATA(saved.id, company);

            // IsExist_List looks the title up by its text alone; the company id inside the title
            // makes it unique across runs, so exactly one match is expected.
            Assert.Equal(saved.id, service.IsExist_List("Safety " + company).Single().id);
            // Targets come back as a combined string of prefixed ids: "s_" before the store id and
            // "r_" before the role id.
            Assert.Equal("s_" + store, read.teams_target);
            Assert.Equal("r_" + role, read.users_target);
            // Assert.Single also proves the upsert did not store a target twice.
            var team = Assert.Single(read.teams_target_list);
            Assert.Equal("s : Main street", team.label);
            var user = Assert.Single(read.users_target_list);
            Assert.Equal("r : Cashier", user.label);
            // The stored target types are read straight from the two target tables: the team type
            // compared as the text "30", the user type as the integer 20.
            Assert.Equal("30", Scalar<string>("select teams_target_type from cat_assign_entities_teams_target where assign_cat_to_entities_id = @p0", saved.id));
            Assert.Equal(20, Scalar<int>("select users_target_type from cat_assign_entities_users_target where assign_cat_to_entities_id = @p0", saved.id));
            // Saved again as read, its validity window stays as given.
            Assert.Equal(DateTime.Today, saved.valid_from);
            // The object GetDATA returned is saved unchanged, as an edit screen would send it
            // back; both the upsert's result and a later fresh read are checked.
            Assert.Equal(DateTime.Today, service.UpsertEntities(read, 5, company).valid_from);
            Assert.Equal(DateTime.Today.AddDays(30), service.GetDATA(saved.id, company).valid_to);
        }

        // A CAT assigned to a person of the company is in that person's list of tests.
        [Fact]
        public void CatAssignedToAPersonIsListedForThem()
        {
            // The person row itself carries no company; the company_people row inserted next is
            // what puts the person in this company.
            int company = NewCompany(), person = NewPerson(company);
            Scalar<int>("insert into company_people(companyid, person_id, company_id) values (@p0, @p1, @p0) returning person_id", company, person);
            // A real, active cat_setting row is needed here because the per-user list returns
            // settings and its id is what the assertion compares.
            int setting = Scalar<int>("insert into cat_setting(title, company_id, is_active) values ('Safety', @p0, true) returning id", company);
            // The person is the only user target, with an empty team list; the label is free text.
            new Assign_CAT_To_Entities_Service(Db, "Npgsql").UpsertEntities(new Assign_CAT_To_Entities_Detail
            {
                assignment_title = "Safety " + company, cat_to_assign = setting, valid_from = DateTime.Today, valid_to = DateTime.Today.AddDays(30),
                teams_target_list = new List<Assign_CAT_To_Entities_Teams_Target>(), notified_user_list = new List<Assign_CAT_To_Entities_Notified_Users>(),
                users_target_list = new List<Assign_CAT_To_Entities_Users_Target> { new Assign_CAT_To_Entities_Users_Target { id = person, label = "u : Ann" } }
            }, 5, company);

            // Called with the person id and 0; exactly one setting must come back, the one just
            // assigned.
            Assert.Equal(setting, Assert.Single(new CATSettingService(Db, "Npgsql").Get_CAT_List_UserWise(person, 0)).id);
        }

        // A copied CAT's level question gives its choices the points they have on the original.
        [Fact]
        public void CopiedCatKeepsTheChoicePointsOfItsLevelQuestions()
        {
            // The question id is random: no cat_question row is made, only choices and a level
            // link that refer to it.
            int company = NewCompany(), question = NewCompany();
            // A signed-in request for user 5 of the company is set up before CopyCAT runs.
            WebRequest.SignIn(5, company);
            // Inserts a code generation row only when the table holds none, so the shared table
            // keeps a single row however many runs came before; when nothing is inserted no row is
            // returned and Scalar gives 0.
            Scalar<int>("insert into cat_code_generation_setting(cat_prefix, cat_last_seq_no, cat_manual_input, is_deleted) select 'CAT', 0, false, false where not exists (select 1 from cat_code_generation_setting) returning id");
            int setting = Scalar<int>("insert into cat_setting(title, company_id, is_active) values ('Safety', @p0, true) returning id", company);
            int difficulty = Scalar<int>("insert into cat_difficulty_level(title, company_id, is_deleted) values ('Easy', @p0, false) returning id", company);
            // One active level of weight 1 under the setting, with its difficulty.
            int level = Scalar<int>("insert into cat_setting_level(cat_setting_id, title, difficulty_level, weight, active, company_id, is_deleted) values (@p0, 'Easy', @p1, 1, true, @p2, false) returning id", setting, difficulty, company);
            int asked = Scalar<int>("insert into cat_level_question(cat_question_id, cat_setting_level_id, company_id, is_deleted) values (@p0, @p1, @p2, false) returning id", question, level, company);
            // Two statements in one command: the choices Yes and No are inserted for the question,
            // then each is linked to the level question with points picked by its description, 4
            // for Yes and 1 for anything else.
            Scalar<int>("insert into cat_question_choice(description, question_id, company_id, is_deleted) values ('Yes', @p0, @p1, false), ('No', @p0, @p1, false);"
                + "insert into cat_level_question_choice(cat_question_choice_id, cat_level_question_id, point, company_id, is_deleted) select choice_id, @p2, case description when 'Yes' then 4 else 1 end, @p1, false from cat_question_choice where question_id = @p0 returning id", question, company, asked);

            // CopyCAT returns the new setting, whose id is followed below through its copied
            // levels and questions.
            var copy = new CATSettingService(Db, "Npgsql").CopyCAT(setting, company);

            // Joins choice points to level questions and then to levels of the copy, listed by
            // choice id. Yes was inserted before No, so it has the lower id, and a copy that keeps
            // its points reads "4,1"; lost or duplicated links would change the text.
            Assert.Equal("4,1", Scalar<string>("select string_agg(c.point::text, ',' order by c.cat_question_choice_id) from cat_level_question_choice c join cat_level_question q on q.id = c.cat_level_question_id join cat_setting_level s on s.id = q.cat_setting_level_id where s.cat_setting_id = @p0", copy.id));
        }

        // A level's question search lists the company's questions that match the text, once
        // each with the names of their libraries, the one on the level marked selected.
        [Fact]
        public void LevelQuestionSearchMarksTheQuestionsOnTheLevel()
        {
            // No cat_setting_level row is made for the random level id; only the
            // cat_level_question row below refers to it.
            int company = NewCompany(), level = NewCompany();
            // One statement inserts an active question of type 1 and a Yes choice for it, and
            // returns the question id.
            Func<string, int> question = text => Scalar<int>("with q as (insert into cat_question(que_description, que_type, is_active, is_deleted, company_id) values (@p0, 1, true, false, @p1) returning id),"
                + " c as (insert into cat_question_choice(description, question_id, company_id, is_deleted) select 'Yes', id, @p1, false from q) select id from q", text, company);
            // Fire exits and Fire drill both contain "fire"; Hygiene is there to be left out.
            int exits = question("Fire exits"), drill = question("Fire drill");
            question("Hygiene");
            // Only Fire exits is put on the level.
            Scalar<int>("insert into cat_level_question(cat_question_id, cat_setting_level_id, scoring_type, display_order, company_id, is_deleted) values (@p0, @p1, 1, 1, @p2, false) returning id", exits, level, company);
            // Two libraries are created and both linked to Fire exits, so the search has to fold
            // them into one row for that question rather than list it twice.
            Scalar<int>("with l as (insert into cat_question_library(title, company_id, is_deleted) values ('Safety', @p1, false), ('Basics', @p1, false) returning id)"
                + " insert into cat_question_add_library(cat_que_id, library_id, company_id, is_deleted) select @p0, id, @p1, false from l returning id", exits, company);

            // The search text is upper case while the questions are not, so the expected matches
            // require a case-insensitive search; code and reference code are empty, and rows sort
            // by description ascending.
            object found = new CATLevelQuestionService(Db, "Npgsql").SearchCATLevelQuestion(new CATLevelQuestionSearch { cat_setting_level_id = level, question_description = "FIRE", code = "", reference_code = "", sort_by = "que_description", order = "asc" }, company);
            // The result is an untyped object; its aaData property is read by reflection and cast
            // to the row DTO.
            var rows = ((IEnumerable<DTOLevlQuestionDTO>)found.GetType().GetProperty("aaData").GetValue(found)).ToList();

            // Fire drill sorts before Fire exits, and Hygiene is absent.
            Assert.Equal(new[] { drill, exits }, rows.Select(r => r.cat_question_id).ToArray());
            // Only the question linked to the level is marked selected.
            Assert.Equal(new[] { false, true }, rows.Select(r => r.is_selected).ToArray());
            // Library names come sorted and joined with a comma and a space: Basics before Safety.
            Assert.Equal("Basics, Safety", rows[1].library_names);
        }

        // A level's question search counts only the questions that match its text.
        [Fact]
        public void LevelQuestionSearchCountsTheMatchingQuestions()
        {
            int company = NewCompany();
            // Each text gets an active question and one Yes choice in a single statement.
            foreach (string text in new[] { "Fire drill", "Hygiene" })
                Scalar<int>("with q as (insert into cat_question(que_description, que_type, is_active, is_deleted, company_id) values (@p0, 1, true, false, @p1) returning id)"
                    + " insert into cat_question_choice(description, question_id, company_id, is_deleted) select 'Yes', id, @p1, false from q", text, company);

            // A random level id with no questions on it, so only the text filter decides what
            // matches.
            object found = new CATLevelQuestionService(Db, "Npgsql").SearchCATLevelQuestion(new CATLevelQuestionSearch { cat_setting_level_id = NewCompany(), question_description = "FIRE", code = "", reference_code = "", sort_by = "que_description", order = "asc" }, company);

            // Only Fire drill matches. The count is compared as an object, so it must be a boxed
            // int: a boxed long 1 would not equal the int literal.
            Assert.Equal(1, found.GetType().GetProperty("iTotalDisplayRecords").GetValue(found));
        }

        // A smart-control rule of the scorecard module is read back and offered in the
        // scorecards' reward list only, until it is deleted.
        [Fact]
        public void ScorecardRuleListedForScorecardsOnlyUntilDeleted()
        {
            int company = NewCompany();
            var service = new SmartControlRuleService(Db, "Npgsql");

            // The rule belongs to the Scorecard module, stored as the enum's int value, with
            // amount 25 and a ten-day window.
            var saved = service.UpsertSmartControlRule(new SmartControlRulesDetail
            {
                title = "Ten sales",
                is_active = true,
                rule_valid_from = DateTime.Today,
                rule_valid_to = DateTime.Today.AddDays(10),
                amount = 25,
                module = (int)POCOs.Enums.Modules.Scorecard
            }, 5, company);

            // Read back by id within the company.
            Assert.Equal("Ten sales", service.GetRule(saved.id, company).title);
            // The scorecard list holds value/label items; its single item's value is the rule id.
            var offered = Assert.Single(service.GetRewardListForScorecards(company));
            Assert.Equal(saved.id, offered.value);
            // The same rule is not offered for tasks.
            Assert.Empty(service.GetRewardListForTasks(company));

            // Deleted by id alone; afterwards the scorecard list no longer offers it.
            service.DeleteSmartControlRule(saved.id);
            Assert.Empty(service.GetRewardListForScorecards(company));
        }

        // A store purchase credits the buyer's wallet with the item's points times the
        // quantity, under the item's reward type, on one transaction header.
        [Fact]
        public void StorePurchaseCreditsPointsTimesQuantityToTheBuyersBalance()
        {
            int company = NewCompany();
            int person = NewPerson(company);
            // A random item id: no marketplace item row is needed, only the price list row
            // PriceItem makes for it.
            int item = NewCompany();
            // Price 10 per unit, 5 points per unit.
            int rewardType = PriceItem(company, item, 10m, 5);
            // A transaction type titled Credit with operator 1 is made for the company before the
            // purchase.
            Scalar<int>("insert into transaction_type(title, operator, is_active, company_id, is_deleted) values ('Credit', 1, true, @p0, false) returning id", company);
            var service = new Services.MyWallet.WalletBalanceServices(Db, "Npgsql");

            // The cart holds three units of the priced item; the call returns true when the
            // purchase was recorded for the person.
            bool done = service.UpsertcalculateBalanceByApi(new List<itemcartDTO> { new itemcartDTO { item_id = item, quantity = 3 } }, 0, person, company);

            Assert.True(done);
            // Expected balance: 5 points per unit × 3 units = 15, summed over the buyer's current
            // balance rows (wallet id = person id) of that reward type.
            Assert.Equal(15, Scalar<int>("select sum(balance_value) from mywallet_balance_current where wallet_id = @p0 and reward_type_id = @p1 and company_id = @p2", person, rewardType, company));
            // Exactly one header for the whole purchase, its title starting with Store Purchase;
            // the like pattern allows any suffix.
            Assert.Equal(1, Scalar<int>("select count(*) from mywallet_reward_trans_header where company_id = @p0 and title like 'Store Purchase%'", company));
        }

        // A transaction type is read back by its own company only.
        [Fact]
        public void TransactionTypeIsReadByItsOwnCompanyOnly()
        {
            int company = NewCompany();
            int credit = Scalar<int>("insert into transaction_type(title, operator, is_active, company_id, is_deleted) values ('Credit', 1, true, @p0, false) returning id", company);
            var service = new TransactionTypeService(Db, "Npgsql");

            // Read with the company that owns the type.
            Assert.Equal("Credit", service.GetTransactionType(credit, company).title);
            // The same id asked for by company + 1 gives null, not the row.
            Assert.Null(service.GetTransactionType(credit, company + 1));
        }

        // A store purchase with an item that earns no points saves a line only for the item
        // that does.
        [Fact]
        public void StorePurchaseSavesNoLineForAnItemWithoutPoints()
        {
            int company = NewCompany();
            int person = NewPerson(company);
            int item = NewCompany();
            // Only item has a price list row.
            int rewardType = PriceItem(company, item, 10m, 5);
            var service = new Services.MyWallet.WalletBalanceServices(Db, "Npgsql");

            // item + 1 has no price list row, so it earns nothing.
            Assert.True(service.UpsertcalculateBalanceByApi(new List<itemcartDTO> { new itemcartDTO { item_id = item, quantity = 3 }, new itemcartDTO { item_id = item + 1, quantity = 1 } }, 0, person, company));

            // Aggregates the reward type ids of every purchase line of this company; the text must
            // be exactly the priced item's reward type, once, so no line was written for the
            // unpriced item.
            Assert.Equal(rewardType.ToString(), Scalar<string>("select string_agg(d.reward_type_id::text, ',') from mywallet_reward_trans_detail d join mywallet_reward_trans_header h on h.id = d.mywallet_reward_trans_header_id where h.company_id = @p0", company));
        }

        // A transactions sheet row for a team, with no user and no statuses, gives each of the
        // team's members a line of the row's reward.
        [Fact]
        public void TransactionsSheetRowForATeamGivesItsMembersALine()
        {
            int company = NewCompany();
            int person = NewPerson(company);
            // The sheet names the team by its text, so the store description is made unique with
            // the company id.
            string team = "Team " + company;
            int store = Scalar<int>("insert into company_stores(company_id, description, active) values (@p0, @p1, true) returning store_id", company, team);
            // The person is the store's only member.
            Scalar<int>("insert into company_store_users(store_id, company_id, user_id) values (@p0, @p1, @p2) returning store_id", store, company, person);
            // The reward type is named Stars, the title the sheet refers to.
            int rewardType = Scalar<int>("insert into mywallet_reward_type_header(title, company_id, is_deleted) values ('Stars', @p0, false) returning id", company);
            // The workbook is built in memory with C1Excel: a sheet named DATA whose first row
            // holds the column headers.
            var book = new C1.C1Excel.C1XLBook();
            C1.C1Excel.XLSheet sheet = book.Sheets[0];
            sheet.Name = "DATA";
            string[] header = { "User Target", "Teams Target", "Reward Type", "Reward Type Value", "Transaction Status", "Approval Status" };
            for (int c = 0; c < header.Length; c++)
                sheet[0, c].Value = header[c];
            // Row 1 leaves the user target column and both status columns empty, and gives the
            // team name, the reward type title and the value 10 as text.
            sheet[1, 1].Value = team;
            sheet[1, 2].Value = "Stars";
            sheet[1, 3].Value = "10";
            byte[] file;
            using (var stream = new System.IO.MemoryStream())
            {
                // Saved as OpenXml bytes, which are posted below as an upload.
                book.Save(stream, C1.C1Excel.FileFormat.OpenXml);
                file = stream.ToArray();
            }

            // HostedSite.Run runs the lambda inside a hosted web request, passing person, company
            // and file as v[0], v[1] and v[2].
            string response = HostedSite.Run(v =>
            {
                // The bytes are posted as the form file "file" named transactions.xlsx, read back
                // from Request.Files for the import.
                HostedSite.Post("file", "transactions.xlsx", (byte[])v[2]);
                // Creates the error list folder under the site root before the import runs.
                System.IO.Directory.CreateDirectory(System.Web.HttpContext.Current.Request.MapPath("/Files/ErrorListFiles"));
                string username = "user" + v[0];
                // The request's user is named "user" + person, and a LoginInfo for the same name
                // is cached with this person, company and language en, so the current profile
                // resolves to them.
                System.Web.HttpContext.Current.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity(username), new string[0]);
                CurrentProfile.usersCache[username] = new LoginInfo { person_id = (int)v[0], username = username, company = (int)v[1], language = "en" };
                // The import gets company, person and the posted file; its response text, or null
                // when it returns null, is handed out of the hosted request.
                return new RewardTransactionHeaderService(Db, "Npgsql").ImportTransactionDetail((int)v[1], (int)v[0], System.Web.HttpContext.Current.Request.Files["file"])?.response;
            }, person, company, file);

            Assert.Equal("Success", response);
            // The import writes to the temp detail table one line for the team's one member:
            // wallet = person, reward type = the Stars id, value 10.
            Assert.Equal(person + ":" + rewardType + ":10", Scalar<string>("select string_agg(wallet_id || ':' || reward_type_id || ':' || reward_value, ',') from mywallet_reward_trans_detail_temp where company_id = @p0", company));
        }

        // A rewards product is saved with its custom fields; its marketplace view shows the
        // fields the person's role may see, by their titles, and hides the others.
        [Fact]
        public void ProductCustomFieldsShownByTitleOnlyToTheRolesAllowed()
        {
            int company = NewCompany();
            int person = NewPerson(company);
            int role = NewRole(company, person);
            // Colour is stored in text_parametre_1 and made visible to the person's role; Cost is
            // stored in int_parametre_2 with no role row.
            int colour = Scalar<int>("insert into mywallet_product_custom_field_setting(param_name, param_column, param_type, active, title, company_id, is_deleted, visible_during_create_product) values ('colour', 'text_parametre_1', 1, true, 'Colour', @p0, false, true) returning id", company);
            Scalar<int>("insert into mywallet_product_custom_field_setting(param_name, param_column, param_type, active, title, company_id, is_deleted, visible_during_create_product) values ('cost', 'int_parametre_2', 2, true, 'Cost', @p0, false, true) returning id", company);
            // The visibility row takes the field setting's id as its own id.
            Scalar<int>("insert into mywallet_product_custom_field_role_visible(id, role_id, company_id) values (@p0, @p1, @p2) returning id", colour, role, company);
            var service = new MyWalletProductService(Db, "Npgsql");

            var product = new MyWalletProductDetail { name = "Mug", code = "M" + company, description = "A mug" };
            product.MyWalletProductParametres.text_parametre_1 = "Red";
            product.MyWalletProductParametres.int_parametre_2 = 7;
            // Saved with an empty LoginInfo; the parameters set above go to the product's params
            // row.
            var saved = service.UpsertProduct(product, person, company, new LoginInfo());
            // Read for the person, so field visibility follows the person's role.
            var view = service.GetProductById(saved.id, person, company);

            Assert.NotNull(saved);
            // Only Colour is listed: its label is the field title, not param_name, and its value
            // the saved text.
            var field = Assert.Single(view.CustomProperties);
            Assert.Equal("Colour", field.label);
            Assert.Equal("Red", field.value);
            // The hidden Cost value is still stored in the params row.
            Assert.Equal(7, Scalar<int>("select int_parametre_2 from mywallet_product_params where product_id = @p0", saved.id));
        }

        // A product set to publish itself, saved and loaded by a member in Athens, shows its
        // publish time in Athens time, as it was entered.
        [Fact]
        public void ProductLoadedShowsItsAutoPublishTimeInTheMembersTimeZone()
        {
            int company = NewCompany(), person = NewPerson(company);
            // The LoginInfo carries the Europe/Athens zone and is passed to both the save and the
            // read.
            var athens = new LoginInfo { person_id = person, company = company, username = "user" + person, timezonecode = "Europe/Athens" };
            var service = new MyWalletProductService(Db, "Npgsql");
            int mug = service.UpsertProduct(new MyWalletProductDetail { name = "Mug", code = "M" + company, is_auto_publish = true, auto_publish_date = new DateTime(2030, 5, 14, 18, 30, 0) }, person, company, athens).id;

            // InfraTests.SignedIn signs in the same LoginInfo for the read and is disposed when
            // the statement ends.
            using (new InfraTests.SignedIn(athens))
                Assert.Equal(new DateTime(2030, 5, 14, 18, 30, 0), service.GetProduct(mug, company, athens).auto_publish_date);
        }

        // A product the member no longer favours leaves their favourites and is not shown
        // as a favourite.
        [Fact]
        public void ProductNoLongerFavouredLeavesTheFavourites()
        {
            int company = NewCompany(), person = NewPerson(company);
            var service = new MyWalletProductService(Db, "Npgsql");
            int mug = service.UpsertProduct(new MyWalletProductDetail { name = "Mug", code = "M" + company }, person, company, new LoginInfo()).id;
            int cap = service.UpsertProduct(new MyWalletProductDetail { name = "Cap", code = "C" + company }, person, company, new LoginInfo()).id;
            // Mug's favourite row is active and Cap's is marked deleted; @p3 binds the company.
            Scalar<int>("insert into mywallet_product_person_favorite(person_id, mywallet_product_id, company_id, is_deleted) values (@p0, @p1, @p3, false), (@p0, @p2, @p3, true) returning id", person, mug, cap, company);

            // Only Mug is listed, by its title.
            Assert.Equal("Mug", Assert.Single(service.GetFavoriteProducts(company, person)).title);
            // Cap's deleted favourite row does not make it a favourite.
            Assert.False(service.GetProductById(cap, person, company).is_favorite);
        }

        // The products grid lists the company's products of a category whose name matches, by
        // name, with their weight.
        [Fact]
        public void ProductsGridListsTheMatchingProductsOfACategoryByName()
        {
            // A random category id; no category row is made, only the links below.
            int company = NewCompany(), person = NewPerson(company), category = NewCompany();
            var service = new MyWalletProductService(Db, "Npgsql");
            // Every product is saved with weight 2.5 and a code unique to the company.
            Func<string, int> product = name => service.UpsertProduct(new MyWalletProductDetail { name = name, code = name + company, weight = 2.5f }, person, company, new LoginInfo()).id;
            int big = product("Mug big"), small = product("Mug small"), plate = product("Plate");
            // Mug other matches the name filter but is not put in the category; Plate is in the
            // category but does not match.
            product("Mug other");
            // unnest over the id array inserts one category link per product in one statement.
            Scalar<int>("insert into mywallet_product_multiple_category(product_id, product_category_id, company_id, is_deleted) select unnest(@p0), @p1, @p2, false returning id", new[] { big, small, plate }, category, company);
            // Two filters, name like "mug" (lower case against the capitalised names) and
            // category_id equals the category, sorted by name descending, first page of ten.
            var paging = new PagingQuery { filter = new List<FilterNode> { new FilterNode("mug", "name", "like"), new FilterNode(category.ToString(), "category_id", "equals") }, sortField = "name", sortOrder = "DESC", pageIndex = "1", pageSize = "10" };

            // The search runs over an ApplicationDbContext, with UTC as the time zone of the
            // LoginInfo.
            object grid = new SearchEngine(new ApplicationDbContext()).MYwalletProducts(paging, company, new LoginInfo { timezonecode = "UTC" });

            var rows = ((IEnumerable<POCOs.Magazine.Products.ProductDetail>)grid.GetType().GetProperty("items").GetValue(grid)).ToList();
            // Descending by name puts Mug small before Mug big.
            Assert.Equal(new[] { small, big }, rows.Select(r => r.id));
            // The float weight 2.5 comes back as the decimal 2.5; 2.5 is exact in binary, so no
            // rounding shows.
            Assert.Equal(2.5m, rows[1].weight);
        }

        // A sub-family moved to another family is stored under the new family.
        [Fact]
        public void SubFamilyMovedToAnotherFamilyIsStoredUnderIt()
        {
            var service = new MarketplaceSubFamilyService(Db, "Npgsql");
            // Family 1 for a random company, saved by user 5.
            var soaps = service.UpsertSubFamily(new MarketPlaceSubFamilyDetail { title = "Soaps", active = true, marketplace_item_family_id = 1 }, 5, NewCompany());

            soaps.marketplace_item_family_id = 2;
            // The object the first upsert returned, id included, is saved again under the company
            // it carries.
            service.UpsertSubFamily(soaps, 5, soaps.company_id);

            // Read straight from the table, the row holds the new family.
            Assert.Equal(2, Scalar<int>("select marketplace_item_family_id from marketplace_item_subfamily where id = @p0", soaps.id));
        }

        // An item saved in the marketplace catalogue is found by its barcode, and listed by the
        // catalogue's item search of its company.
        [Fact]
        public void ItemSavedInTheCatalogueIsFoundByItsBarcode()
        {
            int company = NewCompany();
            var service = new MarketPlaceItemServices(Db, "Npgsql");
            // The barcode is made unique with a GUID so no earlier row shares it.
            string barcode = "BC" + Guid.NewGuid().ToString("N");

            var saved = service.UpsertItem(new MarketPlaceItemDetail { title = "Soap", item_full_title = "Olive soap", barcode = barcode, item_code = "S1", active = true, visible = true }, 5, company, new LoginInfo());
            var found = service.GetItemByBarcode(barcode, company);

            // A saved item has a positive id.
            Assert.True(saved.id > 0);
            Assert.Equal(saved.id, found.id);
            Assert.Equal("Olive soap", found.item_full_title);
            // The same barcode asked for by company + 1 finds nothing.
            Assert.Null(service.GetItemByBarcode(barcode, company + 1));
            // With no filter and no sort the grid lists every item of the company; only one was
            // saved, so Records holds just it.
            object grid = new SELMELIN.Data.SearchEngine(new SELMELIN.Data.Entity.ApplicationDbContext()).SearchMarketPlaceItem(new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode>(), sortField = "", sortOrder = "", pageIndex = "1", pageSize = "10" }, company);
            Assert.Equal(saved.id, ((IEnumerable<MarketPlaceItem>)grid.GetType().GetProperty("Records").GetValue(grid)).Single().id);
        }

        // An item's image is the one uploaded for its slot, not an older one of the same slot
        // that was deleted.
        [Fact]
        public void ItemImageIsTheUploadedOneNotTheDeletedOne()
        {
            int company = NewCompany();
            var service = new MarketPlaceItemServices(Db, "Npgsql");
            var soap = service.UpsertItem(new MarketPlaceItemDetail { title = "Soap", item_full_title = "Olive soap", item_code = "S1", active = true, visible = true }, 5, company, new LoginInfo());
            // A deleted attachment for the same item and flag 40, holding the one byte 9, is
            // inserted before the upload.
            Scalar<int>("insert into marketplace_item_attachment(market_place_item_master_id, file_data, flag, company_id, is_deleted) values (@p0, @p1, 40, @p2, true) returning id", soap.id, new byte[] { 9 }, company);
            // The upload uses flag 40, set on the attachment and passed again as the last
            // argument.
            service.UploadItemImage(new MarketPlaceItemAttachment { market_place_item_master_id = soap.id, file_data = new byte[] { 1, 2 }, flag = 40, company_id = company }, 5, company, 40);

            var read = new System.IO.MemoryStream();
            // GetItemImage takes the item id and flag; its stream must carry the uploaded bytes,
            // not the deleted row's 9.
            service.GetItemImage(soap.id, 40).CopyTo(read);
            Assert.Equal(new byte[] { 1, 2 }, read.ToArray());
        }

        // An order placed from the app is priced from today's price list, plus shipping,
        // shows in the buyer's order history as pending, and opens with its status labels.
        [Fact]
        public void AppOrderPricedFromThePriceListShowsInOrderHistory()
        {
            int company = NewCompany();
            int person = NewPerson(company);
            int item = Scalar<int>("insert into marketplace_item_master(title, item_full_title, company_id, is_deleted, active, visible) values ('Soap', 'Olive soap', @p0, false, true, true) returning id", company);
            // Price 12.5 per unit and 4 points per unit.
            PriceItem(company, item, 12.5m, 4);
            var service = new MarketplaceOrderService(Db, "Npgsql");

            // The order from the app carries only item ids and quantities; its prices come from
            // the price list.
            int orderId = service.UpsertMarketplaceOrderByApi(new MarketPlaceOrderDetail
            {
                itemList = new List<itemcartDTO> { new itemcartDTO { item_id = item, quantity = 2 } },
                shipping_price = 3m,
                deliver_option_id = 1,
                deliver_address = "1 High St"
            }, person, company);
            // History is read for the buyer within the company.
            var history = service.GetMarketPlaceOrderHistory(person, company);

            // A saved order has a positive id.
            Assert.True(orderId > 0);
            var order = Assert.Single(history);
            Assert.Equal(orderId, order.id);
            // Final price = 12.5 × 2 units + 3 shipping = 28.
            Assert.Equal(28m, order.final_price);
            Assert.Equal((int)POCOs.Enums.OrderStatus.Pending, order.order_status);
            // Sets the order to Processing, paid online, with the person passed as the user.
            service.UpdatePoiOrderStatus(new MarketplaceOrder_Detail { id = orderId, order_status = (int)POCOs.Enums.OrderStatus.Processing, payment_status = (int)POCOs.Enums.MarketPlaceOrderPaymentStatus.PAID_ONLINE }, person);
            var opened = service.GetOrders(orderId, company, new LoginInfo());
            // Both labels are joined so one assertion checks them.
            Assert.Equal("Processing / Paid Online", opened.order_status_label + " / " + opened.payment_status_label);
        }

        // A gift redemption opens with the person who redeemed it.
        [Fact]
        public void GiftRedemptionOpensWithTheRedeemingPerson()
        {
            int company = NewCompany();
            int person = NewPerson(company);
            // gift_id is person + 1, any id; no gift row is made.
            int redemption = Scalar<int>("insert into market_place_points_redemption(person_id, gift_id, points, company_id, is_deleted) values (@p0, @p1, 30, @p2, false) returning id", person, person + 1, company);

            // The redemption is opened by its id within the company.
            Assert.Equal(person, new MarketplaceOrderService(Db, "Npgsql").GetGiftOrderDetail(redemption, company).person_id);
        }

        // The points balance beside the gift list takes the person's gift orders off the wallet
        // total, but not an order that was deleted.
        [Fact]
        public void GiftPointsBalanceLeavesOutDeletedGiftOrders()
        {
            int company = NewCompany();
            int person = NewPerson(company);
            // The person's wallet total is 500.
            Scalar<int>("insert into mywallet_balance(wallet_id, company_id, balance_value, is_deleted) values (@p0, @p1, 500, false) returning wallet_id", person, company);
            var orders = new Giftorderservices(Db, "Npgsql");
            // An active gift order of 120 points.
            orders.UpsertGifts(new GiftordersDetail { points = 120, quantity = 1, isactive = true }, person, company);
            // A 50-point order is saved and deleted at once, by the id its upsert returned.
            orders.DeleteGifts(orders.UpsertGifts(new GiftordersDetail { points = 50, quantity = 1, isactive = true }, person, company).id);

            // 500 − 120 = 380; taking off the deleted 50 as well would give 330.
            Assert.Equal(380, new GiftsServices(Db, "Npgsql").GetIGiftListdata(company, person).loyalty_points);
            // PersonManager's total for the user agrees: 380.
            Assert.Equal(380, new PersonManager(new ApplicationDbContext()).Gettotalrewardbyuser(person));
        }

        // The marketplace items grid lists the company's items, one without a price, with
        // their price list values, and filtered by a category the items of that category, under its name.
        [Fact]
        public void ItemsGridListsItemsWithAndWithoutAPriceAndByCategory()
        {
            int company = NewCompany();
            var service = new MarketPlaceItemServices(Db, "Npgsql");
            var soap = service.UpsertItem(new MarketPlaceItemDetail { title = "Soap", item_full_title = "Olive soap", item_code = "S1", active = true, visible = true }, 5, company, new LoginInfo());
            service.UpsertItem(new MarketPlaceItemDetail { title = "Towel", item_full_title = "Beach towel", item_code = "T1", active = true, visible = true }, 5, company, new LoginInfo());
            // Only Soap gets a price list row: 12.5 per unit, 4 points.
            PriceItem(company, soap.id, 12.5m, 4);
            // No filter, sorted by title ascending; the same paging object is reused below with a
            // filter added.
            var paging = new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode>(), sortField = "title", sortOrder = "asc", pageIndex = "1", pageSize = "10" };

            object grid = new SELMELIN.Data.SearchEngine(new SELMELIN.Data.Entity.ApplicationDbContext()).SearcMarketPlaceItem(paging, company);

            Assert.NotNull(grid);
            // The result's items property is cast to the concrete list type.
            var items = (List<MarketPlaceItem>)grid.GetType().GetProperty("items").GetValue(grid);
            // Each item as title:price:points. Soap shows the price list's 12.5 and 4; Towel, with
            // no price list row, is still listed with 0 and 0.
            Assert.Equal(new[] { "Soap:12.5:4", "Towel:0:0" }, items.Select(i => i.title + ":" + i.price_list_value + ":" + i.reward_value).ToArray());

            // The category is saved through its service, as a root with order 0.
            int category = new ItemCategoryServices(Db, "Npgsql").UpsertItemCategory(new ItemCategoryDetail { description = "Soaps", parent_id = 0, order = 0, active = true }, 5, company).id;
            Scalar<int>("insert into marketplace_item_multiple_category(item_id, item_category_id, company_id, is_deleted) values (@p0, @p1, @p2, false) returning id", soap.id, category, company);
            // A filter on item_category_id equals the category is added to the same paging object.
            paging.filter.Add(new Binarytree.Data.Extenders.FilterNode(category.ToString(), "item_category_id", "equals"));
            grid = new SELMELIN.Data.SearchEngine(new SELMELIN.Data.Entity.ApplicationDbContext()).SearcMarketPlaceItem(paging, company);
            MarketPlaceItem listed = Assert.Single((List<MarketPlaceItem>)grid.GetType().GetProperty("items").GetValue(grid));
            // The listed item carries its category's description as item_category_name.
            Assert.Equal("Soap Soaps", listed.title + " " + listed.item_category_name);
        }

        // A redemption item is saved, priced in points of a reward type, and read back
        // with its point prices.
        [Fact]
        public void RedemptionItemReadBackWithItsPointPrices()
        {
            int company = NewCompany();
            // The reward type row the point price refers to, titled Stars.
            int stars = Scalar<int>("insert into mywallet_reward_type_header(title, company_id, is_deleted) values ('Stars', @p0, false) returning id", company);
            var service = new RedemptionItemService(Db, "Npgsql");

            var saved = service.UpsertRedemptionItem(new RedemptionItemDetail { title = "Towel", item_full_title = "Beach towel", barcode = "T" + company, is_active = true }, 5, company, new LoginInfo());
            // One point price for the item: 40 Stars.
            new RedemptionItemRewardPointService(Db, "Npgsql").UpsertRedemptionItemRewardPoint(new Repositories.Classes.PoiMember.RedemptionItemRewardPointDetail { redemption_item_master_id = saved.id, reward_type_id = stars, reward_value = 40 }, 5, company);
            // Read back by the item's id within the company.
            var read = service.GetRedemptionlistdata(saved.id, company);

            Assert.Equal("Beach towel", read.item_full_title);
            var price = Assert.Single(read.itemRewardPointdetail);
            Assert.Equal(40, price.reward_value);
            // The price's title is the reward type's title.
            Assert.Equal("Stars", price.title);
        }

        // A redemption item priced in points is found by a part of its full title, in any case.
        [Fact]
        public void RedemptionItemFoundByPartOfItsTitle()
        {
            int company = NewCompany();
            var saved = new RedemptionItemService(Db, "Npgsql").UpsertRedemptionItem(new RedemptionItemDetail { title = "Towel", item_full_title = "Beach towel", barcode = "T" + company, is_active = true }, 5, company, new LoginInfo());
            var points = new RedemptionItemRewardPointService(Db, "Npgsql");
            // reward_type_id 1 is passed with no reward type row behind it; the search below needs
            // only the point price row.
            points.UpsertRedemptionItemRewardPoint(new Repositories.Classes.PoiMember.RedemptionItemRewardPointDetail { redemption_item_master_id = saved.id, reward_type_id = 1, reward_value = 40 }, 5, company);

            // BEACH in upper case finds Beach towel, which contains "Beach" in another case.
            Assert.Equal(saved.id, Assert.Single(points.GetRedemptionItemlistIds("BEACH", company)).id);
        }

        // Home page tiles are sent to the app in the order they were added, until one is
        // moved up past its company's neighbour (their numbers run on after other companies'
        // tiles); another company's tiles keep their places.
        [Fact]
        public void HomePageTilesSentToTheAppInTheirOrder()
        {
            int company = NewCompany();
            var service = new HomePageService(Db, "Npgsql");

            // Tiles of two other companies are saved first, so this company's serial numbers come
            // after theirs and are not consecutive from 1.
            var elsewhere = service.UpsertHomePageDetail(new HomePageDetail { title = "Elsewhere" }, 5, company + 1);
            service.UpsertHomePageDetail(new HomePageDetail { title = "Elsewhere" }, 5, company + 2);
            service.UpsertHomePageDetail(new HomePageDetail { title = "News" }, 5, company);
            service.UpsertHomePageDetail(new HomePageDetail { title = "Offers" }, 5, company);
            var events = service.UpsertHomePageDetail(new HomePageDetail { title = "Events" }, 5, company);
            // The list comes back in the order the tiles were added.
            var before = service.GetAllHomepagedataList(company, false).Select(t => t.title).ToArray();
            // "UP" moves Events one place up, swapping it with Offers, its neighbour within this
            // company.
            service.UpdateOrder(events.id, "UP");
            var after = service.GetAllHomepagedataList(company, false).Select(t => t.title).ToArray();

            Assert.Equal(new[] { "News", "Offers", "Events" }, before);
            Assert.Equal(new[] { "News", "Events", "Offers" }, after);
            // The other company's tile keeps its serial number, so the swap touched only this
            // company's tiles.
            Assert.Equal(elsewhere.serial_no, Assert.Single(service.GetAllHomepagedataList(company + 1, false)).serial_no);
        }

        // A tile that links to an item is sent without the category names of the tile before it.
        [Fact]
        public void TileAfterACategoryTileHasNoCategoryNames()
        {
            int company = NewCompany();
            // A real category, so its description can be read onto the tile.
            int category = new ItemCategoryServices(Db, "Npgsql").UpsertItemCategory(new ItemCategoryDetail { description = "Soaps", parent_id = 0, order = 0, active = true }, 5, company).id;
            var service = new HomePageService(Db, "Npgsql");
            // The first tile points to the category through entity_category_id.
            service.UpsertHomePageDetail(new HomePageDetail { title = "Soaps", redirect_to_module = 1, entity_category_id = category }, 5, company);
            // The second tile points to entity 9 and has no category.
            service.UpsertHomePageDetail(new HomePageDetail { title = "Towel", redirect_to_module = 1, entity_id = 9 }, 5, company);

            var tiles = service.GetAllHomepagedataList(company, false);

            // Soaps carries its category name; Towel has none, so nothing follows its colon.
            Assert.Equal(new[] { "Soaps:Soaps", "Towel:" }, tiles.Select(t => t.title + ":" + t.entity_category_name).ToArray());
        }

        // The app settings service built on the settings repository alone saves an icon that is
        // then served for its configuration, a bottom icon and an attachment.
        [Fact]
        public void AppIconSavedThroughTheSettingsRepositoryIsServed()
        {
            int company = NewCompany();
            // The service is built from the repository alone, whose third argument is "id".
            var service = new Services.AppConfiguration.AppConfigurationSettingsServices(new Repositories.Classes.AppConfiguration.AppConfigurationRepository(Db, "Npgsql", "id"));
            // An icon of three bytes with flag 1 for the company.
            int icon = service.InsertIcon(new SELMELIN.POCOs.AppConfiguration.AppConfigIcon { file_data = new byte[] { 1, 2, 3 }, company_id = company, flag = 1 }, 5, company).id;

            // UpdateIcon(company, icon) returns true.
            Assert.Equal(true, service.UpdateIcon(company, icon));
            var read = new System.IO.MemoryStream();
            // Served by company and flag 1, the stream carries the saved bytes.
            service.GetIconImage(company, 1).CopyTo(read);
            Assert.Equal(new byte[] { 1, 2, 3 }, read.ToArray());
            // Both inserts return a non-null result for a row that holds only the company.
            Assert.NotNull(service.InsertBottomIcon(new SELMELIN.POCOs.AppConfiguration.AppConfigBottomIcon { company_id = company }, 5, company));
            Assert.NotNull(service.InsertPendingArticleCommentAttachment(new SELMELIN.POCOs.AppConfiguration.AppConfigAttachment { company_id = company }, 5, company));
        }

        // The home page tiles grid lists the company's tiles but not a deleted one, and the
        // gifts grid lists its gifts with their reward type and image.
        [Fact]
        public void TilesAndGiftsGridsListWhatWasSaved()
        {
            int company = NewCompany();
            int stars = Scalar<int>("insert into mywallet_reward_type_header(title, company_id, is_deleted) values ('Stars', @p0, false) returning id", company);
            var tiles = new HomePageService(Db, "Npgsql");
            var gifts = new GiftsServices(Db, "Npgsql");
            // Each grid gets a new first-page query sorted by id ascending, so the two searches do
            // not share a filter list.
            Func<PagingQuery> page = () => new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode>(), sortField = "id", sortOrder = "ASC", pageIndex = "1", pageSize = "10" };
            // Reads a named property of an untyped grid result by reflection.
            Func<object, string, object> get = (o, name) => o.GetType().GetProperty(name).GetValue(o);

            tiles.UpsertHomePageDetail(new HomePageDetail { title = "News" }, 5, company);
            // The Offers tile is deleted at once by the id its upsert returned.
            tiles.DeleteHomePageDetail(tiles.UpsertHomePageDetail(new HomePageDetail { title = "Offers" }, 5, company).id);
            // An image is uploaded before its gift exists; Mug then refers to it through
            // attachment_id.
            var image = gifts.UploadImageForUnsavedGift(new GiftAttachment { file_data = new byte[] { 1, 2, 3 }, company_id = company }, 5, company);
            gifts.UpsertGifts(new GiftsDetail { name = "Mug", points = 30, reward_type_id = stars, isactive = true, attachment_id = image.id }, 5, company);
            gifts.UpsertGifts(new GiftsDetail { name = "Cap", points = 20, reward_type_id = stars, isactive = true }, 5, company);
            object tileGrid = tiles.SearcHomePageDetail(page(), company);
            object giftGrid = gifts.SearchGifts(page(), company);

            // Only News; the deleted Offers tile is not in data.
            Assert.Equal("News", ((IEnumerable<SELMELIN.POCOs.MobileApp.HomePage.HomePage>)get(tileGrid, "data")).Single().title);
            var listed = ((IEnumerable<Gifts>)get(giftGrid, "pageRows")).ToList();
            // Sorted by id, so Mug, saved first, comes before Cap.
            Assert.Equal(new[] { "Mug", "Cap" }, listed.Select(g => g.name));
            // Each gift names its reward type, Stars.
            Assert.All(listed, g => Assert.Equal("Stars", g.rewardtypename));
            // Mug carries the image's bytes.
            Assert.Equal(new byte[] { 1, 2, 3 }, listed[0].file_data);
            // totalRows is unboxed to int before comparing.
            Assert.Equal(2, (int)get(giftGrid, "totalRows"));
        }

        // The gifts grid filtered by reward type lists and counts only that type's gifts.
        [Fact]
        public void GiftsGridFilteredByRewardTypeListsAndCountsThatTypesGifts()
        {
            int company = NewCompany();
            // Three gifts in one statement, with reward types 7, 17 and 1; users and timestamps
            // are filled in by the SQL.
            Scalar<int>("insert into market_place_gifts(name, reward_type_id, company_id, is_deleted, isactive, points, create_user, last_user, create_date, last_update) select n, t, @p0, false, true, 1, 5, 5, now(), now() from (values ('Mug', 7), ('Cap', 17), ('Pen', 1)) v(n, t)", company);
            // The filter's operator here is "equal".
            var paging = new PagingQuery { filter = new List<FilterNode> { new FilterNode("7", "reward_type_id", "equal") }, sortField = "", sortOrder = "", pageIndex = "1", pageSize = "10" };

            object grid = new SearchEngine(new ApplicationDbContext()).SearchGiftDetail(paging, company);

            // Only Mug is listed: 17 must not match the value 7, so the filter compares whole
            // values.
            Assert.Equal("Mug", Assert.Single((IEnumerable<Gifts>)grid.GetType().GetProperty("data").GetValue(grid)).name);
            // total_records is compared as an object, so it must be a boxed int 1.
            Assert.Equal(1, grid.GetType().GetProperty("total_records").GetValue(grid));
        }

        // POIs added in the locator become a member's favourites, listed in the member's
        // order until removed; the locator's search by name keeps to the company.
        [Fact]
        public void PoiMarkedFavouriteIsListedUntilRemoved()
        {
            int company = NewCompany();
            int person = NewPerson(company);
            var pois = new MobileAppPOIService(Db, "Npgsql");
            // Coordinates are passed as strings; the last argument is empty.
            var poi = pois.UpsertMobileAppPOI(new MobileAppPOIDetail { name = "Pharmacy " + company, location = "Harbour", latitude = "38.1", longitude = "23.7" }, 5, company, "");
            var second = pois.UpsertMobileAppPOI(new MobileAppPOIDetail { name = "Corner " + company, location = "Square", latitude = "38.2", longitude = "23.8" }, 5, company, "");
            // A POI with the same name under company + 1, at another location.
            pois.UpsertMobileAppPOI(new MobileAppPOIDetail { name = "Pharmacy " + company, location = "Abroad", latitude = "40.1", longitude = "22.7" }, 5, company + 1, "");
            var favourites = new UserFavouritePOIService(Db, "Npgsql");

            // Both POIs become favourites in one call, with order numbers 2 and 1, opposite to the
            // order they were created in.
            favourites.UpsertUserFavouritePOI(new List<FavouritePharmacyVM> { new FavouritePharmacyVM { id = poi.id, order_no = 2 }, new FavouritePharmacyVM { id = second.id, order_no = 1 } }, person, company);
            // The list is taken before the removal below.
            var listed = favourites.GetUserFavouritePOI(person, company);
            // Only the first POI is sent, marked deleted; the second, not in the list, stays a
            // favourite.
            favourites.UpsertUserFavouritePOI(new List<FavouritePharmacyVM> { new FavouritePharmacyVM { id = poi.id, order_no = 2, is_deleted = true } }, person, company);

            // Listed by order number, so the second POI comes first.
            Assert.Equal(new[] { second.id, poi.id }, listed.Select(f => f.id).ToArray());
            Assert.Equal(new[] { 1, 2 }, listed.Select(f => f.order_no).ToArray());
            // Each favourite carries the POI's name.
            Assert.Equal("Pharmacy " + company, listed[1].name);
            Assert.Equal(second.id, Assert.Single(favourites.GetUserFavouritePOI(person, company)).id);
            // The name search with an empty location returns only this company's POI, at Harbour,
            // not the one of company + 1.
            Assert.Equal("Harbour", Assert.Single(pois.GetPOIListByLocationbypoiname("Pharmacy " + company, "", company)).location);
        }

        // An approved debit (a transaction type whose operator is 2) lowers the spendable
        // balance, and a credit still pending approval goes to the pending balance only.
        [Fact]
        public void DebitLowersTheBalanceAndAnUnapprovedCreditOnlyPends()
        {
            int company = NewCompany();
            int person = NewPerson(company);
            // A random reward type id; no reward type row is made.
            int stars = NewCompany();
            int credit = Scalar<int>("insert into transaction_type(title, operator, company_id, is_deleted) values ('Credit', 1, @p0, false) returning id", company);
            // The operator is stored on the transaction type, and each header below refers to one
            // type.
            int debit = Scalar<int>("insert into transaction_type(title, operator, company_id, is_deleted) values ('Debit', 2, @p0, false) returning id", company);
            int creditHeader = Scalar<int>("insert into mywallet_reward_trans_header(title, transaction_type, company_id, is_deleted) values ('In', @p0, @p1, false) returning id", credit, company);
            int debitHeader = Scalar<int>("insert into mywallet_reward_trans_header(title, transaction_type, company_id, is_deleted) values ('Out', @p0, @p1, false) returning id", debit, company);
            var service = new RewardTransactionDetaiService(Db, "Npgsql");
            int approved = (int)POCOs.Enums.ApprovalStatus.Approved, completed = (int)POCOs.Enums.TransactionStatus.Completed;

            // Each post saves a line, then calls UpdateBalance with the line's id, its points, the
            // wallet, reward type, statuses and header.
            Action<int, decimal, int> post = (header, points, approval) =>
            {
                var line = service.UpsertRewardTransactionDetail(new RewardTransactionDetailDetail { mywallet_reward_trans_header_id = header, reward_value = points, wallet_id = person, reward_type_id = stars, transaction_status_id = completed, approval_status_id = approval }, 5, company);
                service.UpdateBalance(line.id, points, person, stars, completed, approval, header, 0, company, 5);
            };
            // In order: 50 in and 20 out, both approved, then 7 in that is still pending approval.
            post(creditHeader, 50, approved);
            post(debitHeader, 20, approved);
            post(creditHeader, 7, (int)POCOs.Enums.ApprovalStatus.PendingApproval);

            // Spendable: 50 − 20 = 30, without the pending 7.
            Assert.Equal(30, Scalar<int>("select balance_value from mywallet_balance_current where wallet_id = @p0 and reward_type_id = @p1", person, stars));
            // Pending holds only the 7.
            Assert.Equal(7, Scalar<int>("select balance_pending_value from mywallet_balance_current where wallet_id = @p0 and reward_type_id = @p1", person, stars));
        }

        // Deleting a transaction after one of its lines was deleted on its own takes that
        // line's points off the balance only once.
        [Fact]
        public void DeletingATransactionAfterOneOfItsLinesTakesThatLineOffOnce()
        {
            int company = NewCompany();
            int person = NewPerson(company);
            int stars = NewCompany();
            // The header has no transaction type.
            int header = Scalar<int>("insert into mywallet_reward_trans_header(title, company_id, is_deleted) values ('In', @p0, false) returning id", company);
            var service = new RewardTransactionDetaiService(Db, "Npgsql");
            int approved = (int)POCOs.Enums.ApprovalStatus.Approved, completed = (int)POCOs.Enums.TransactionStatus.Completed;
            // Two approved lines of 50 and 20 bring the balance to 70; ToList runs the Select at
            // once, so both are posted before any delete.
            var lines = new[] { 50m, 20m }.Select(points =>
            {
                var line = service.UpsertRewardTransactionDetail(new RewardTransactionDetailDetail { mywallet_reward_trans_header_id = header, reward_value = points, wallet_id = person, reward_type_id = stars, transaction_status_id = completed, approval_status_id = approved }, 5, company);
                service.UpdateBalance(line.id, points, person, stars, completed, approved, header, 0, company, 5);
                return line.id;
            }).ToList();

            // Deleting the 20 line on its own leaves 50.
            service.DeleteRewardTransactionDetailByID(lines[1]);
            // Deleting the header then takes off what remains, 50, and not the 20 again; 0 is
            // expected, not −20.
            service.DeleteRewardTransactionDetail(header);

            Assert.Equal(0, Scalar<int>("select balance_value from mywallet_balance_current where wallet_id = @p0 and reward_type_id = @p1", person, stars));
        }

        // A line changed to 80 points with a comment the database refuses (it holds a NUL
        // character) is not saved, and the balance keeps the line's 50 points.
        [Fact]
        public void LineChangeThatCannotBeSavedLeavesTheBalanceAsItWas()
        {
            int company = NewCompany(), person = NewPerson(company), stars = NewCompany();
            int header = Scalar<int>("insert into mywallet_reward_trans_header(title, company_id, is_deleted) values ('In', @p0, false) returning id", company);
            var service = new RewardTransactionDetaiService(Db, "Npgsql");
            int approved = (int)POCOs.Enums.ApprovalStatus.Approved, completed = (int)POCOs.Enums.TransactionStatus.Completed;
            var line = service.UpsertRewardTransactionDetail(new RewardTransactionDetailDetail { mywallet_reward_trans_header_id = header, reward_value = 50, wallet_id = person, reward_type_id = stars, transaction_status_id = completed, approval_status_id = approved }, 5, company);
            // The balance starts at 50.
            service.UpdateBalance(line.id, 50, person, stars, completed, approved, header, 0, company, 5);

            line.reward_value = 80;
            // PostgreSQL text cannot hold a NUL character, so the database refuses the update.
            line.comment = "Bonus\0";
            // The refused save returns null rather than throwing.
            Assert.Null(service.UpsertRewardTransactionDetail(line, 5, company));
            // The balance keeps 50, not the 80 of the change.
            Assert.Equal(50, Scalar<int>("select balance_value from mywallet_balance_current where wallet_id = @p0 and reward_type_id = @p1", person, stars));
        }

        // An approved credit goes to this month's balance row; a past month's row keeps its balance.
        [Fact]
        public void ApprovedCreditLeavesThePastMonthsBalanceAsItWas()
        {
            int company = NewCompany();
            int person = NewPerson(company);
            int stars = NewCompany();
            // One month before now, so at a January run the month is December of the year before.
            DateTime last = DateTime.Now.AddMonths(-1);
            // Last month's row for this wallet and reward type holds 100.
            int past = Scalar<int>("insert into mywallet_balance(wallet_id, reward_type_id, company_id, poi_id, balance_value, month, year, is_deleted) values (@p0, @p1, @p2, 0, 100, @p3, @p4, false) returning id", person, stars, company, last.Month, last.Year);
            int header = Scalar<int>("insert into mywallet_reward_trans_header(title, company_id, is_deleted) values ('In', @p0, false) returning id", company);
            var service = new RewardTransactionDetaiService(Db, "Npgsql");
            int approved = (int)POCOs.Enums.ApprovalStatus.Approved, completed = (int)POCOs.Enums.TransactionStatus.Completed;

            var line = service.UpsertRewardTransactionDetail(new RewardTransactionDetailDetail { mywallet_reward_trans_header_id = header, reward_value = 50, wallet_id = person, reward_type_id = stars, transaction_status_id = completed, approval_status_id = approved }, 5, company);
            service.UpdateBalance(line.id, 50, person, stars, completed, approved, header, 0, company, 5);

            // Last month's row still holds 100.
            Assert.Equal(100, Scalar<int>("select balance_value from mywallet_balance where id = @p0", past));
            // This month's row holds just the new 50, not 150.
            Assert.Equal(50, Scalar<int>("select balance_value from mywallet_balance where wallet_id = @p0 and reward_type_id = @p1 and month = @p2 and year = @p3", person, stars, DateTime.Now.Month, DateTime.Now.Year));
        }

        // Both reward transaction grids, sorted by points descending, list the company's lines in that order, with their count.
        [Fact]
        public void RewardTransactionGridsSortedByPointsListTheLinesInOrder()
        {
            int company = NewCompany();
            // The reward type is saved through its service with an empty detail list.
            int stars = new RewardTypeService(Db, "Npgsql").UpsertRewardType(new RewardTypeDetail { title = "Stars", Detail = new List<RewardTypeDet>() }, 5, company).id;
            var lines = new RewardTransactionDetai_Temp_Service(Db, "Npgsql");
            // Three temp lines, each for a new person, worth 5, 20 and 10.
            foreach (int points in new[] { 5, 20, 10 })
                lines.UpsertRewardTransactionDetail_Temp(new RewardTransactionDetail_TempDetail { wallet_id = NewPerson(company), reward_type_id = stars, reward_value = points }, 5, company);
            var paging = new PagingQuery { filter = new List<FilterNode>(), sortField = "reward_value", sortOrder = "DESC", pageIndex = "1", pageSize = "10" };
            var engine = new SearchEngine(new ApplicationDbContext());

            // The temp grid and the main grid run the same query, and both must list these three
            // lines.
            foreach (object grid in new[] { engine.GetTempRewardTransactionList(paging, company), engine.GetRewardTransactionList(paging, company) })
            {
                // Descending by points: 20, 10, 5.
                Assert.Equal(new[] { 20m, 10m, 5m }, ((IEnumerable<RewardTransactionDetailDetail>)grid.GetType().GetProperty("Records").GetValue(grid)).Select(r => r.reward_value));
                // count is compared as an object, so it must be a boxed int 3.
                Assert.Equal(3, grid.GetType().GetProperty("count").GetValue(grid));
            }
        }

        // Reviewing an item earns the reviewer the comment reward (10 points) and counts in
        // the item's rating.
        [Fact]
        public void ReviewEarnsTheReviewerTenPointsAndCountsInTheRating()
        {
            int company = NewCompany();
            int person = NewPerson(company);
            int item = Scalar<int>("insert into marketplace_item_master(title, item_full_title, company_id, is_deleted, active, visible) values ('Soap', 'Olive soap', @p0, false, true, true) returning id", company);
            var service = new ItemReviewServices(Db, "Npgsql");

            // The same person writes two reviews of the item, rated 4 and 2.
            var first = service.UpsertItemCommentAndRating(new ItemReviews_Detail { item_id = item, description = "Smells good", display_name = "Ann", rating = 4 }, person, company);
            var second = service.UpsertItemCommentAndRating(new ItemReviews_Detail { item_id = item, description = "Dries skin", display_name = "Bo", rating = 2 }, person, company);

            // Count is the item's review count after each save: 1, then 2.
            Assert.Equal(1, first.Count);
            Assert.Equal(2, second.Count);
            // Average rating (4 + 2) / 2 = 3.
            Assert.Equal(3, second.AVG);
            // 10 points per review × 2 reviews = 20, summed over the person's current balance rows
            // of reward type 15.
            Assert.Equal(20, Scalar<int>("select sum(balance_value) from mywallet_balance_current where wallet_id = @p0 and company_id = @p1 and reward_type_id = 15", person, company));
        }

        // A review saved from the reviews screen is stored for its item, with its rating.
        [Fact]
        public void SavedReviewIsStoredForItsItemWithItsRating()
        {
            int company = NewCompany();
            int item = Scalar<int>("insert into marketplace_item_master(title, item_full_title, company_id, is_deleted, active, visible) values ('Soap', 'Olive soap', @p0, false, true, true) returning id", company);
            var service = new ItemReviewServices(Db, "Npgsql");

            // Saved by user 5 with rating 5.
            service.UpsertItemReview(new ItemReviews_Detail { item_id = item, description = "Good", rating = 5 }, 5, company);
            // Read with paging arguments 0 and 10.
            var read = service.GetItemReviewDetails(item, company, 0, 10);

            Assert.Equal(1, read.Count);
            Assert.Equal(5, read.AVG);
        }

        // A review edited with another rating counts in the item's rating with its new rating.
        [Fact]
        public void EditedReviewCountsWithItsNewRating()
        {
            int company = NewCompany();
            int item = Scalar<int>("insert into marketplace_item_master(title, item_full_title, company_id, is_deleted, active, visible) values ('Soap', 'Olive soap', @p0, false, true, true) returning id", company);
            var service = new ItemReviewServices(Db, "Npgsql");
            var saved = service.UpsertItemReview(new ItemReviews_Detail { item_id = item, description = "Good", rating = 4 }, 5, company);

            // The object the first save returned, id included, is saved again with rating 2.
            saved.rating = 2;
            service.UpsertItemReview(saved, 5, company);

            // The average is 2, the new rating alone; counting the old 4 too would give 3.
            Assert.Equal(2, service.GetItemReviewDetails(item, company, 0, 10).AVG);
        }

        // Saving a product's custom fields changes only the fields shown to the person's
        // role; the others keep what was stored.
        [Fact]
        public void SavingCustomFieldsChangesOnlyTheFieldsTheRoleSees()
        {
            int company = NewCompany();
            int person = NewPerson(company);
            int role = NewRole(company, person);
            // Colour is visible to the person's role; Size has no visibility row.
            int colour = Scalar<int>("insert into mywallet_product_custom_field_setting(param_name, param_column, param_type, active, title, company_id, is_deleted) values ('colour', 'text_parametre_1', 1, true, 'Colour', @p0, false) returning id", company);
            Scalar<int>("insert into mywallet_product_custom_field_setting(param_name, param_column, param_type, active, title, company_id, is_deleted) values ('size', 'text_parametre_2', 1, true, 'Size', @p0, false) returning id", company);
            Scalar<int>("insert into mywallet_product_custom_field_role_visible(id, role_id, company_id) values (@p0, @p1, @p2) returning id", colour, role, company);
            var service = new MyWalletProductService(Db, "Npgsql");
            var product = new MyWalletProductDetail { name = "Mug", code = "M" + company };
            product.MyWalletProductParametres.text_parametre_1 = "Red";
            product.MyWalletProductParametres.text_parametre_2 = "Large";
            // The product is saved with Red and Large.
            int id = service.UpsertProduct(product, person, company, new LoginInfo()).id;

            // Blue and Small are sent for both fields, with the flags false and language en; the
            // result carries the params as stored.
            var result = service.SaveTicketCustomParams(new MyWalletProductParams { product_id = id, text_parametre_1 = "Blue", text_parametre_2 = "Small" }, false, person, company, false, "en");

            // Colour, which the role sees, takes its new value.
            Assert.Equal("Blue", result.MyWalletProductParams.text_parametre_1);
            // Size keeps Large though Small was sent.
            Assert.Equal("Large", result.MyWalletProductParams.text_parametre_2);
        }

        // Each save of a product makes a new version, numbered in turn, that keeps its own
        // custom fields.
        [Fact]
        public void EachSaveMakesANumberedVersionWithItsOwnCustomFields()
        {
            int company = NewCompany();
            int person = NewPerson(company);
            int role = NewRole(company, person);
            // Versioned products use their own custom field setting and role visibility tables.
            int colour = Scalar<int>("insert into mywallet_version_history_product_custom_field_setting(param_name, param_column, param_type, active, title, company_id, is_deleted) values ('colour', 'text_parametre_1', 1, true, 'Colour', @p0, false) returning id", company);
            Scalar<int>("insert into mywallet_version_history_product_custom_field_role_visible(id, role_id, company_id) values (@p0, @p1, @p2) returning id", colour, role, company);
            // The versioned service and its product detail type come from the ProductVersion
            // namespaces.
            var service = new Services.MyWallet.Product.ProductVersion.MyWalletProductService(Db, "Npgsql");
            // One random product id used by every save, so each save is a new version of the same
            // product.
            int product = NewCompany();
            Func<string, POCOs.MyWallet.Product.ProductVersion.MyWalletProductDetail> save = value =>
            {
                var detail = new POCOs.MyWallet.Product.ProductVersion.MyWalletProductDetail { id = product, name = "Mug", code = "M" + company };
                detail.MyWalletProductParametres.text_parametre_1 = value;
                return service.UpsertProduct(detail, person, company);
            };

            var first = save("Red");
            var second = save("Blue");

            // Versions are numbered in turn: Version 1, then Version 2.
            Assert.Equal("Version 1", first.product_version);
            Assert.Equal("Version 2", second.product_version);
            // Each version is read by its own id and still shows its own colour.
            Assert.Equal("Red", Assert.Single(service.GetProductById(first.id, person, company).CustomProperties).value);
            Assert.Equal("Blue", Assert.Single(service.GetProductById(second.id, person, company).CustomProperties).value);
        }

        // A product saved with a master-list field shows that field's title among its custom
        // properties.
        [Fact]
        public void SavedProductShowsTheTitleOfItsMasterListField()
        {
            int company = NewCompany();
            int person = NewPerson(company);
            int role = NewRole(company, person);
            // Shade is stored in master_list_parametre_1, with param type 3.
            int shade = Scalar<int>("insert into mywallet_product_custom_field_setting(param_name, param_column, param_type, active, title, company_id, is_deleted) values ('shade', 'master_list_parametre_1', 3, true, 'Shade', @p0, false) returning id", company);
            Scalar<int>("insert into mywallet_product_custom_field_role_visible(id, role_id, company_id) values (@p0, @p1, @p2) returning id", shade, role, company);
            var service = new MyWalletProductService(Db, "Npgsql");
            var product = new MyWalletProductDetail { name = "Mug", code = "M" + company };
            // The saved list entry has id 7 and title Navy.
            product.MyWalletProductParametres.master_list_parametre_1 = 7;
            product.MyWalletProductParametres.master_list_title_1 = "Navy";
            int id = service.UpsertProduct(product, person, company, new LoginInfo()).id;

            // The custom property's value is the title Navy, not the id 7.
            Assert.Equal("Navy", Assert.Single(service.GetProductById(id, person, company).CustomProperties).value);
        }

        // A product version saved with a master-list field shows that field's title among its
        // custom properties.
        [Fact]
        public void SavedVersionShowsTheTitleOfItsMasterListField()
        {
            int company = NewCompany();
            int person = NewPerson(company);
            int role = NewRole(company, person);
            int shade = Scalar<int>("insert into mywallet_version_history_product_custom_field_setting(param_name, param_column, param_type, active, title, company_id, is_deleted) values ('shade', 'master_list_parametre_1', 3, true, 'Shade', @p0, false) returning id", company);
            Scalar<int>("insert into mywallet_version_history_product_custom_field_role_visible(id, role_id, company_id) values (@p0, @p1, @p2) returning id", shade, role, company);
            var service = new Services.MyWallet.Product.ProductVersion.MyWalletProductService(Db, "Npgsql");
            // A random product id, as the versioned save expects one.
            var detail = new POCOs.MyWallet.Product.ProductVersion.MyWalletProductDetail { id = NewCompany(), name = "Mug", code = "M" + company };
            detail.MyWalletProductParametres.master_list_parametre_1 = 7;
            detail.MyWalletProductParametres.master_list_title_1 = "Navy";
            var saved = service.UpsertProduct(detail, person, company);

            // The saved version's custom property value is Navy, not 7.
            Assert.Equal("Navy", Assert.Single(service.GetProductById(saved.id, person, company).CustomProperties).value);
        }

        // A price list's target edited on the screen is stored with its new role and type.
        [Fact]
        public void EditedPriceListTargetKeepsItsNewRoleAndType()
        {
            var service = new Services.MyWallet.PriceList.PriceListRolesServices(Db, "Npgsql");
            // Header 1, role 3 and detail 1 for a random company, saved by user 5.
            var target = service.UpsertPriceListRole(new POCOs.MyWallet.PriceList.PriceListRoles_Detail { pricelist_header_id = 1, role_id = 3, pricelist_detail_id = 1, IsActive = true }, 5, NewCompany());

            target.role_id = 4;
            target.pricelist_detail_id = 2;
            // The returned object, id included, is saved again under its own company.
            service.UpsertPriceListRole(target, 5, target.company_id);

            // Both role and detail changed: 4 and 2.
            Assert.Equal("4:2", Scalar<string>("select role_id || ':' || pricelist_detail_id from mywallet_pricelists_roles where id = @p0", target.id));
        }

        // The price lists offered for a company's entries are its price lists, by description.
        [Fact]
        public void PriceListDropdownShowsTheCompanysPriceLists()
        {
            int company = NewCompany();
            int summer = Scalar<int>("insert into mywallet_pricelists_header(pricelist_description, company_id, is_deleted) values ('Summer', @p0, false) returning id", company);

            // Read through the repository directly, with "id" as its third argument.
            var list = new Repositories.Classes.MyWallet.PriceList.PriceListDetailsRepsitory(Db, "Npgsql", "id").GetPriceListDetailsList(company);

            // One option per price list, the id as value and the description as text, and only
            // this company's.
            Assert.Equal(summer + ":Summer", string.Join(",", list.Select(i => i.value + ":" + i.text)));
        }

        // A category moved under another parent goes last there, and the siblings it leaves
        // close the gap.
        [Fact]
        public void CategoryMovedUnderAnotherParentGoesLastAndClosesTheGap()
        {
            int company = NewCompany();
            var service = new ItemCategoryServices(Db, "Npgsql");
            // Saves a category with its parent and order for the company.
            Func<string, int, int, ItemCategoryDetail> add = (name, parent, order) =>
                service.UpsertItemCategory(new ItemCategoryDetail { description = name, parent_id = parent, order = order, active = true }, 5, company);
            // Soaps holds Olive 0, Lemon 1 and Rose 2; Towels holds Beach 0.
            var soaps = add("Soaps", 0, 0);
            var towels = add("Towels", 0, 1);
            var olive = add("Olive", soaps.id, 0);
            add("Lemon", soaps.id, 1);
            add("Rose", soaps.id, 2);
            add("Beach", towels.id, 0);

            olive.parent_id = towels.id;
            // Olive is saved with its new parent and its old order of 0.
            var moved = service.UpsertItemCategory(olive, 5, company);
            // "order" is quoted because it is an SQL keyword.
            Func<int, string> orders = parent => Scalar<string>("select string_agg(description || ':' || \"order\", ',' order by \"order\") from marketplace_category where parent_id = @p0", parent);

            // Olive goes last under Towels, order 1 after Beach, not the 0 it was saved with.
            Assert.Equal(1, moved.order);
            Assert.Equal("Beach:0,Olive:1", orders(towels.id));
            // Lemon and Rose move down from 1 and 2 to 0 and 1.
            Assert.Equal("Lemon:0,Rose:1", orders(soaps.id));
        }

        // A category's breadcrumb reads from the root down, also after its parent was moved
        // under a newer category.
        [Fact]
        public void BreadcrumbReadsFromTheRootAfterItsParentMoved()
        {
            int company = NewCompany();
            var service = new ItemCategoryServices(Db, "Npgsql");
            var soaps = service.UpsertItemCategory(new ItemCategoryDetail { description = "Soaps", parent_id = 0, order = 0, active = true }, 5, company);
            var olive = service.UpsertItemCategory(new ItemCategoryDetail { description = "Olive", parent_id = soaps.id, order = 0, active = true }, 5, company);
            // Care is created after Soaps, so the root of the moved chain is the newest category.
            var care = service.UpsertItemCategory(new ItemCategoryDetail { description = "Care", parent_id = 0, order = 1, active = true }, 5, company);

            soaps.parent_id = care.id;
            // Soaps is saved under Care.
            service.UpsertItemCategory(soaps, 5, company);

            // Root first, joined with " > ".
            Assert.Equal("Care > Soaps > Olive", service.GetItemCategoryBreadcrumb(olive.id));
        }

        // Sharing an article credits its share reward to the member's spendable balance,
        // under the article's reward type, on a header that names the share.
        [Fact]
        public void ArticleShareCreditsItsRewardToTheSpendableBalance()
        {
            int company = NewCompany();
            int person = NewPerson(company);
            // A random reward type id for the article.
            int stars = NewCompany();
            // The article earns 5 points of that reward type per share, through
            // reward_for_shearing.
            int article = Scalar<int>("insert into mag_article(title, company_id, is_deleted, active, min_heart, total_favorites, reward_type_id, reward_for_shearing) values ('Summer', @p0, false, true, 0, 0, @p1, 5) returning id", company, stars);
            var service = new RewardTypeService(Db, "Npgsql");

            // Shared on facebook by the person; returns true when the reward was credited.
            bool credited = service.UpdateRewardPoint(article, "facebook", company, person);

            Assert.True(credited);
            Assert.Equal(5, Scalar<int>("select balance_value from mywallet_balance_current where wallet_id = @p0 and reward_type_id = @p1", person, stars));
            // Nothing goes to pending.
            Assert.Equal(0, Scalar<int>("select balance_pending_value from mywallet_balance_current where wallet_id = @p0 and reward_type_id = @p1", person, stars));
            // The header's title is Article Share, the platform and the article id.
            Assert.Equal("Article Share - facebook - " + article, Scalar<string>("select title from mywallet_reward_trans_header where company_id = @p0", company));

            // A service wired with its repositories credits a share as well.
            var wired = new RewardTypeService(null, null, null, null, new Repositories.Classes.Magazine.ArticleRepository(Db, "Npgsql", "id"), new Repositories.Classes.MyWallet.TransactionTypeRepository(Db, "Npgsql", "id"), new Repositories.Classes.MyWallet.WalletBalanceRepository(Db, "Npgsql", "id"), new Repositories.Classes.MyWallet.RewardTransaction.RewardTransactionDetailRepository(Db, "Npgsql", "id"));
            // This constructor takes four nulls, then article, transaction type, wallet balance
            // and transaction detail repositories, each built with "id".
            Assert.True(wired.UpdateRewardPoint(article, "twitter", company, person));
            // 5 + 5 = 10 after the second share.
            Assert.Equal(10, Scalar<int>("select balance_value from mywallet_balance_current where wallet_id = @p0 and reward_type_id = @p1", person, stars));
        }

        // A static text translated by a company reaches the app in that language with the
        // company's wording, and in its other languages with the default wording, as another
        // company gets it for every language.
        [Fact]
        public void CompanyTranslationSentForItsLanguageElseTheDefaultText()
        {
            int company = NewCompany();
            // The key carries the company id, so each run has a key of its own.
            string key = "BTN_BUY_" + company;
            var languages = new MobileLanguageService(Db, "Npgsql");
            // The language upsert takes no company, so codes get the company id to keep each run's
            // languages apart.
            var greek = languages.UpsertMobileLanguage(new MobileLanguageDetail { language_code = "el" + company, language_title = "Greek", is_active = true });
            var german = languages.UpsertMobileLanguage(new MobileLanguageDetail { language_code = "de" + company, language_title = "German", is_active = true });
            var texts = new LanguageStaticTextService(Db, "Npgsql");
            // The text's default wording is Buy.
            var text = texts.UpsertLanguageStaticText(new LanguageStaticTextDetail { code = key, name = "Buy" }, 5, company);
            // Only Greek gets a translation, Agora.
            text.LanguageDetail = new List<LanguageKeyValueDetail> { new LanguageKeyValueDetail { language_id = greek.language_id, value = "Agora" } };
            texts.UpsertLanguageStaticTextWithKeyValue(text, 5, company);

            // Read with null as the second argument; the Greek entry is picked by id.
            var own = languages.GetMobileLanguageTranslations(company, null).Single(l => l.language_id == greek.language_id);
            // Company + 1 never translated the text.
            var other = languages.GetMobileLanguageTranslations(company + 1, null).Single(l => l.language_id == greek.language_id);

            Assert.Equal("Agora", own.language_detail.Single(x => x.key == key).value);
            // Another company gets the default Buy in Greek.
            Assert.Equal("Buy", other.language_detail.Single(x => x.key == key).value);
            var untranslated = languages.GetMobileLanguageTranslations(company, null).Single(l => l.language_id == german.language_id);
            // In German, which the company did not translate, the company gets the default Buy
            // too.
            Assert.Equal("Buy", untranslated.language_detail.Single(x => x.key == key).value);
        }

        // The static texts grid lists each text of the company once, whatever its
        // translations, and not a deleted text.
        [Fact]
        public void StaticTextsGridListsEachTextOnceButNotDeletedOnes()
        {
            int company = NewCompany();
            var languages = new MobileLanguageService(Db, "Npgsql");
            var texts = new LanguageStaticTextService(Db, "Npgsql");
            var ok = texts.UpsertLanguageStaticText(new LanguageStaticTextDetail { code = "BTN_OK", name = "OK" }, 5, company);
            // Two languages are made and the text translated into both, so it has two translation
            // rows.
            ok.LanguageDetail = new[] { "el", "de" }.Select(code => new LanguageKeyValueDetail { language_id = languages.UpsertMobileLanguage(new MobileLanguageDetail { language_code = code + company, language_title = code, is_active = true }).language_id, value = "Ok " + code }).ToList();
            texts.UpsertLanguageStaticTextWithKeyValue(ok, 5, company);
            var gone = texts.UpsertLanguageStaticText(new LanguageStaticTextDetail { code = "BTN_GONE", name = "Gone" }, 5, company);
            // BTN_GONE gets one translation in the first language.
            gone.LanguageDetail = new List<LanguageKeyValueDetail> { new LanguageKeyValueDetail { language_id = ok.LanguageDetail[0].language_id, value = "Gone el" } };
            texts.UpsertLanguageStaticTextWithKeyValue(gone, 5, company);
            // BTN_GONE is marked deleted straight in the table.
            Scalar<int>("update mobile_app_language_static_text set is_deleted = true where id = @p0 returning id", gone.id);

            // First page of ten, sorted by code ascending.
            object grid = texts.SearchMobileTranslation(new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode>(), pageIndex = "1", pageSize = "10", sortField = "code", sortOrder = "ASC" }, company);

            // BTN_OK once, though it has two translations, and BTN_GONE not at all.
            Assert.Equal(new[] { "BTN_OK" }, ((IEnumerable<LanguageStaticText>)grid.GetType().GetProperty("Data").GetValue(grid)).Select(t => t.code));
            // TotalRecords is compared as an object, so it must be a boxed int 1.
            Assert.Equal(1, grid.GetType().GetProperty("TotalRecords").GetValue(grid));
        }

        // The locator lists a company's POIs nearest first, with their distance in km from
        // the caller.
        [Fact]
        public void LocatorListsPoisNearestFirstWithTheirDistance()
        {
            int company = NewCompany();
            var service = new MobileAppPOIService(Db, "Npgsql");
            service.UpsertMobileAppPOI(new MobileAppPOIDetail { name = "Thessaloniki", latitude = "40.6401", longitude = "22.9444" }, 5, company, "");
            service.UpsertMobileAppPOI(new MobileAppPOIDetail { name = "Athens", latitude = "37.9838", longitude = "23.7275" }, 5, company, "");
            service.UpsertMobileAppPOI(new MobileAppPOIDetail { name = "Patras", latitude = "38.2466", longitude = "21.7346" }, 5, company, "");

            // The caller's position is passed longitude first, then latitude, with the Athens
            // values.
            var list = service.GetAllPOIListBylatandlagWithoutLogin(company, "23.7275", "37.9838");

            Assert.Equal(new[] { "Athens", "Patras", "Thessaloniki" }, list.Select(p => p.name).ToArray());
            // Athens is at distance 0.
            Assert.Equal(0, list[0].distance);
            // Patras lies roughly 170–185 km and Thessaloniki roughly 295–310 km from Athens; the
            // ranges allow for the distance formula used.
            Assert.InRange(list[1].distance, 170, 185);
            Assert.InRange(list[2].distance, 295, 310);
        }

        // A member's delivery addresses start as not default, and the one set as default
        // last is the only default.
        [Fact]
        public void TheAddressSetAsDefaultLastIsTheOnlyDefault()
        {
            int company = NewCompany();
            int person = NewPerson(company);
            var service = new UserAddressService(Db, "Npgsql");
            // Two addresses for the person, saved by the person.
            var home = service.UpsertAddress(new Useraddress_Detail { person_id = person, address = "1 High St", city = "Patras" }, person, company);
            var work = service.UpsertAddress(new Useraddress_Detail { person_id = person, address = "9 Port Rd", city = "Athens" }, person, company);

            // Neither address starts as default.
            Assert.DoesNotContain(service.UserAddressList(company, person), a => a.default_address);
            service.SetdefaultAddress(home.id, person);
            // Setting work after home must clear home's default.
            service.SetdefaultAddress(work.id, person);

            var addresses = service.UserAddressList(company, person);
            // Both addresses are still listed.
            Assert.Equal(2, addresses.Count);
            Assert.Equal(work.id, Assert.Single(addresses, a => a.default_address).id);
            // Home keeps its other fields.
            Assert.Equal("Patras", addresses.Single(a => a.id == home.id).city);
        }

        // An address edited through its save keeps the new street and city.
        [Fact]
        public void AnEditedAddressKeepsTheNewStreetAndCity()
        {
            int company = NewCompany();
            int person = NewPerson(company);
            var service = new UserAddressService(Db, "Npgsql");
            var home = service.UpsertAddress(new Useraddress_Detail { person_id = person, address = "1 High St", city = "Patras" }, person, company);
            // A new detail object with the existing id updates that address rather than adding a
            // second one.
            service.UpsertAddress(new Useraddress_Detail { id = home.id, person_id = person, address = "2 Low St", city = "Athens" }, person, company);

            // Still one address, with the new street and city.
            var address = Assert.Single(service.UserAddressList(company, person));
            Assert.Equal("2 Low St", address.address);
            Assert.Equal("Athens", address.city);
        }

        // POI price list entries keep their title and price list value when saved and
        // edited.
        [Fact]
        public void PoiPriceListEntriesKeepTitleAndPriceListValue()
        {
            int company = NewCompany();
            // A signed-in request for user 5 of the company is set up before the saves.
            WebRequest.SignIn(5, company);
            var service = new PoiPricelistService(Db, "Npgsql");
            // Saves an entry by user 5 for the company and returns what the service stored.
            Func<PoiPricelist_Detail, PoiPricelist_Detail> save = entry => service.UpsertPoiPriceListDetails(entry, 5, company);

            var soap = save(new PoiPricelist_Detail { Item_ID = 1, title = "Soap", price_value = 3, price_list_value = 4, date_from = DateTime.Today, date_to = DateTime.Today.AddDays(7) });
            save(new PoiPricelist_Detail { Item_ID = 2, title = "Towel", price_value = 9, price_list_value = 8, date_from = DateTime.Today, date_to = DateTime.Today.AddDays(7) });
            // The soap entry returned by its first save is edited and saved again, id included.
            soap.price_list_value = 5;
            var edited = save(soap);

            Assert.Equal("Soap", edited.title);
            // Both rows of the company, by id: Soap now 5, Towel still 8.
            Assert.Equal("Soap:5,Towel:8", Scalar<string>("select string_agg(title || ':' || price_list_value, ',' order by id) from poi_pricelist where company_id = @p0", company));
        }

        // A POI price list title already saved is found as taken.
        [Fact]
        public void ATakenPoiPriceListTitleIsFound()
        {
            int company = NewCompany();
            WebRequest.SignIn(5, company);
            var service = new PoiPricelistService(Db, "Npgsql");
            // The title carries a GUID, so no earlier row shares it.
            string title = "Soap " + Guid.NewGuid();
            var soap = service.UpsertPoiPriceListDetails(new PoiPricelist_Detail { Item_ID = 1, title = title, price_value = 3, price_list_value = 4, date_from = DateTime.Today, date_to = DateTime.Today.AddDays(7) }, 5, company);

            // IsExist_List takes only the title and finds the one entry.
            Assert.Equal(soap.id, Assert.Single(service.IsExist_List(title)).id);
        }

        // Wallet entries are stored with the action they reward, and an edit changes it.
        [Fact]
        public void WalletEntriesKeepTheActionTheyReward()
        {
            int company = NewCompany();
            var service = new MyWalletEntriesService(Db, "Npgsql");
            // Every entry has reward type 7 and a nine-day window; the action_id_id property is
            // stored in the action_id column.
            Func<int, int, MyWalletEntriesDetail> entry = (action, amount) => service.UpsertMywalletEntries(new MyWalletEntriesDetail { action_id_id = action, rewardtype_id = 7, amount = amount, reward_valid_from = DateTime.Today, reward_valid_to = DateTime.Today.AddDays(9) }, 5, company);

            var share = entry(3, 5);
            entry(4, 10);
            // The share entry, id included, is saved again with action 6.
            share.action_id_id = 6;
            service.UpsertMywalletEntries(share, 5, company);

            // The edited entry now reads 6 and 5; the other keeps 4 and 10.
            Assert.Equal("6:5,4:10", Scalar<string>("select string_agg(action_id || ':' || amount, ',' order by id) from mywallet_entries where company_id = @p0", company));
        }

        // A wallet entry is read back with its action, so an edit that loads and saves it keeps the action.
        [Fact]
        public void AWalletEntryLoadedAndSavedKeepsItsAction()
        {
            int company = NewCompany();
            var service = new MyWalletEntriesService(Db, "Npgsql");
            var saved = service.UpsertMywalletEntries(new MyWalletEntriesDetail { action_id_id = 3, rewardtype_id = 7, amount = 5, reward_valid_from = DateTime.Today, reward_valid_to = DateTime.Today.AddDays(9) }, 5, company);

            // The entry is loaded and saved again with only the amount changed, to 8.
            var loaded = service.GetEntries(saved.id, company);
            loaded.amount = 8;
            service.UpsertMywalletEntries(loaded, 5, company);

            // Action 3 remains, so GetEntries filled action_id_id.
            Assert.Equal("3:8", Scalar<string>("select action_id || ':' || amount from mywallet_entries where id = @p0", saved.id));
        }

        // A wallet entry's target moved up takes its neighbour's place in the entry's list.
        [Fact]
        public void WalletEntryTargetMovedUpTakesItsNeighboursPlace()
        {
            int company = NewCompany();
            var saved = new MyWalletEntriesService(Db, "Npgsql").UpsertMywalletEntries(new MyWalletEntriesDetail { action_id_id = 3, rewardtype_id = 7, amount = 5, reward_valid_from = DateTime.Today, reward_valid_to = DateTime.Today.AddDays(9) }, 5, company);
            var service = new MyWalletEntriesTargetsService(Db, "Npgsql");
            // Saves a target of type 10 for the entry, with the given target id and order number.
            Func<int, int, MyWalletEntriesTargetsDetail> target = (person, order) => service.UpsertMyWalletEntriesTargets(new MyWalletEntriesTargetsDetail { mywallet_entries_id = saved.id, target_id = person, type = 10, order_no = order }, 5, company);
            // Targets 11, 12 and 13 at orders 1, 2 and 3.
            target(11, 1);
            target(12, 2);
            var third = target(13, 3);

            // The third target is moved up within the entry; the call returns true.
            Assert.True(service.UpdateOrder(third.id, "UP", saved.id));
            // 13 and 12 swap places: 11, 13, 12.
            Assert.Equal("11,13,12", Scalar<string>("select string_agg(target_id::text, ',' order by order_no) from mywallet_entries_targets where mywallet_entries_id = @p0", saved.id));
        }

        // Reward types saved on the rewards screen are listed by its search, for their
        // company only, with the dates, weight and image of what was saved, and a title already
        // taken is found whatever its case.
        [Fact]
        public void SavedRewardTypesAreListedAndATakenTitleIsFound()
        {
            int company = NewCompany();
            var service = new RewardTypeService(Db, "Npgsql");
            // Saves a reward type whose title carries the company id, under the owner company
            // given.
            Action<string, int> save = (title, owner) => service.UpsertRewardType(new RewardTypeDetail { title = title + " " + company, Detail = new List<RewardTypeDet>() }, 5, owner);
            // An icon is uploaded as a pending attachment before its reward type exists.
            int icon = service.InsertPendingAttachment(new POCOs.MyWallet.RewardTypeAttachment { file_data = new byte[] { 1 }, company_id = company }, 5, company).id;
            // Stars gets the icon and one detail with its dates, weight 2.5 and the mandatory flag
            // set.
            service.UpsertRewardType(new RewardTypeDetail { title = "Stars " + company, attachmentId = icon, Detail = new List<RewardTypeDet> { new RewardTypeDet { from_date = new DateTime(2030, 1, 1), to_date = new DateTime(2030, 12, 31), weight_vs_money = 2.5m, mandatory_equiv = true } } }, 5, company);
            save("Miles", company);
            // Coins belongs to company + 1.
            save("Coins", company + 1);

            // First page of ten, sorted by title ascending.
            object found = service.SearchRewardType(new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode>(), pageIndex = "1", pageSize = "10", sortField = "title", sortOrder = "ASC" }, company);
            var listed = ((IEnumerable<RewardType>)found.GetType().GetProperty("Data").GetValue(found)).ToArray();

            // Miles before Stars; Coins, of the other company, is absent.
            Assert.Equal(new[] { "Miles " + company, "Stars " + company }, listed.Select(r => r.title));
            var stars = listed[1];
            // Stars is listed with the dates, weight, mandatory flag and attachment id of its
            // saved detail, joined into one string.
            Assert.Equal("2030-01-01 2030-12-31 2.5 True " + icon, stars.from_date.ToString("yyyy-MM-dd") + " " + stars.to_date.ToString("yyyy-MM-dd") + " " + stars.weight_vs_money + " " + stars.mandatory_equiv + " " + stars.attachmentId);
            // The listed row carries the id of its detail.
            Assert.True(stars.detail_id > 0);
            // The title in upper case, with the current date as both bounds, finds the one Stars
            // type.
            Assert.Single(service.IsExist_List("STARS " + company, DateTime.Today, DateTime.Today));
        }

        // Products put in the cart get lines of their own, and the cart totals their
        // redemption prices by reward type, for reward types saved on the rewards screen.
        [Fact]
        public void CartLinesHaveTheirOwnIdsAndTotalByRewardType()
        {
            int company = NewCompany();
            int person = NewPerson(company);
            var types = new RewardTypeService(Db, "Npgsql");
            int stars = types.UpsertRewardType(new RewardTypeDetail { title = "Stars", Detail = new List<RewardTypeDet>() }, 5, company).id;
            int miles = types.UpsertRewardType(new RewardTypeDetail { title = "Miles", Detail = new List<RewardTypeDet>() }, 5, company).id;
            // Random product ids; no product rows are made, only their redemption prices.
            int mug = NewCompany(), cap = NewCompany();
            // Redemption prices: Mug 30 Stars; Cap 20 Stars and 4 Miles.
            Scalar<int>("insert into mywallet_product_redemption_price(product_id, rewardtype_id, value, is_deleted) values (@p0, @p1, 30, false), (@p2, @p1, 20, false), (@p2, @p3, 4, false) returning id", mug, stars, cap, miles);
            var cart = new MyWalletProductCartService(Db, "Npgsql");
            // Puts a product in the person's cart, to be paid in the given reward type.
            Func<int, int, string, MyWalletProductCartDetail> put = (product, type, name) => cart.UpsertProductInCart(new MyWalletProductCartDetail { product_id = product, rewardtype_id = type, rewardtype_name = name }, person, company);

            // Mug is paid in Stars, Cap in Miles.
            var first = put(mug, stars, "Stars");
            var second = put(cap, miles, "Miles");
            // Cap's line quantity is changed to 2 through its line id.
            cart.UpdateProductQtyInCart(second.id, 2);
            // GetTotalCartPrice takes only the company, so the person is signed in first.
            WebRequest.SignIn(person, company);
            var totals = cart.GetTotalCartPrice(company);

            // Each line gets an id of its own.
            Assert.NotEqual(0, first.id);
            Assert.NotEqual(first.id, second.id);
            // Totals per reward type, Miles then Stars; Stars is Mug's 30 × 1.
            Assert.Equal(new[] { "Miles:12", "Stars:30" }, totals.Select(t => t.rewardtype_name + ":" + t.total_qty).ToArray());
            // An order that one balance cannot pay takes nothing from the others and keeps the cart.
            Scalar<int>("insert into mywallet_account(user_id, company_id, reward_type, total_reward_balance, is_deleted) values (@p0, @p1, @p2, 100, false), (@p0, @p1, @p3, 5, false) returning id", person, company, stars, miles);
            // placeorder reports false.
            Assert.False(cart.placeorder(company, person));
            // Stars stays at 100.
            Assert.Equal(100, Scalar<int>("select total_reward_balance from mywallet_account where user_id = @p0 and reward_type = @p1", person, stars));
            // Both cart lines remain.
            Assert.Equal(2, Scalar<int>("select count(*) from mywallet_product_cart where person_id = @p0", person));
        }

        // The category tree shows the item categories saved, each under its parent in
        // order, with its counts of child categories and items, and a category shows its image.
        [Fact]
        public void CategoryTreeShowsTheSavedCategoriesUnderTheirParents()
        {
            int company = NewCompany();
            var service = new ItemCategoryServices(Db, "Npgsql");
            Func<string, int, int, ItemCategoryDetail> add = (name, parent, order) =>
                service.UpsertItemCategory(new ItemCategoryDetail { description = name, parent_id = parent, order = order, active = true }, 5, company);
            // Rose is added before Olive but with order 1.
            var soaps = add("Soaps", 0, 0);
            add("Rose", soaps.id, 1);
            var olive = add("Olive", soaps.id, 0);
            // A pending image is uploaded, then linked to Soaps by its attachment id.
            service.UpdateItemCategoryIdInProductCategoryAttachment(soaps.id, service.InsertPendingItemCategoryAttachment(new CategoryAttachment { file_data = new byte[] { 1, 2, 3 }, company_id = company }, 5, company).id);
            // One item, with a random id, is linked to Olive.
            Scalar<int>("insert into marketplace_item_multiple_category(item_id, item_category_id, company_id, is_deleted) values (@p0, @p1, @p2, false) returning id", NewCompany(), olive.id, company);

            var tree = service.GetItemCategoryTree(company);

            // Soaps is the one root.
            var root = Assert.Single(tree.nodes);
            Assert.Equal("Soaps", root.description);
            // Soaps has two child categories.
            Assert.Equal(2, root.category_count);
            // Children by order, Olive then Rose; Olive counts its one item, Rose none.
            Assert.Equal(new[] { "Olive:1", "Rose:0" }, root.children.Select(c => c.description + ":" + c.product_count).ToArray());
            // The category view's image is compared against a fixed PNG data URL.
            Assert.Equal("data:image/png;base64,AQID", service.GetItemCategoryView(company, soaps.id).image);
        }

        // The image stream of an item category is the image saved for it.
        [Fact]
        public void CategoryImageStreamIsTheSavedImage()
        {
            int company = NewCompany();
            var service = new ItemCategoryServices(Db, "Npgsql");
            var soaps = service.UpsertItemCategory(new ItemCategoryDetail { description = "Soaps", parent_id = 0, order = 0, active = true }, 5, company);
            // The image is uploaded as pending, then linked to Soaps.
            service.UpdateItemCategoryIdInProductCategoryAttachment(soaps.id, service.InsertPendingItemCategoryAttachment(new CategoryAttachment { file_data = new byte[] { 1, 2, 3 }, company_id = company }, 5, company).id);

            var read = new System.IO.MemoryStream();
            // The stream carries the three saved bytes.
            service.GetItemCategoryImage(soaps.id).CopyTo(read);
            Assert.Equal(new byte[] { 1, 2, 3 }, read.ToArray());
        }

        // The image saved for a wallet product category comes back with it in the category
        // tree of both product services.
        [Fact]
        public void WalletProductCategoryTreesShowTheCategorysImage()
        {
            int company = NewCompany();
            var service = new MyWalletProductCategoryService(Db, "Npgsql");
            var category = service.UpsertProductCategory(new MyWalletProductCategoryDetail { description = "Soaps", active = true }, 5, company);
            // The image is uploaded as pending, then linked to the category by its attachment id.
            service.UpdateProductCategoryIdInProductCategoryAttachment(category.id, service.InsertPendingProductCategoryAttachment(new MyWalletProductCategoryAttachment { file_data = new byte[] { 1, 2, 3 }, company_id = company }, 5, company).id);

            // The tree's one node carries the image as a data URL.
            Assert.Equal("data:image/png;base64,AQID", Assert.Single(service.GetProductCategoryTree(company).nodes).image);
            // The ProductVersion category service shows the same category with the same image.
            Assert.Equal("data:image/png;base64,AQID", Assert.Single(new SELMELIN.Data.Services.MyWallet.Product.ProductVersion.MyWalletProductCategoryService(Db, "Npgsql").GetProductCategoryTree(company).nodes).image);
        }

        // Another company's uploaded image is not linked to an item or wallet product category.
        [Fact]
        public void CategoryImageOfAnotherCompanyIsNotLinked()
        {
            int company = NewCompany(), other = NewCompany();
            var items = new ItemCategoryServices(Db, "Npgsql");
            var soaps = items.UpsertItemCategory(new ItemCategoryDetail { description = "Soaps", parent_id = 0, order = 0, active = true }, 5, company);
            // The item category image is uploaded by the other company.
            int itemImage = items.InsertPendingItemCategoryAttachment(new CategoryAttachment { file_data = new byte[] { 1, 2, 3 }, company_id = other }, 5, other).id;
            var products = new MyWalletProductCategoryService(Db, "Npgsql");
            var category = products.UpsertProductCategory(new MyWalletProductCategoryDetail { description = "Soaps", active = true }, 5, company);
            // So is the wallet product category image.
            int productImage = products.InsertPendingProductCategoryAttachment(new MyWalletProductCategoryAttachment { file_data = new byte[] { 1, 2, 3 }, company_id = other }, 5, other).id;

            // Linking either image to this company's category returns false.
            Assert.Equal(false, items.UpdateItemCategoryIdInProductCategoryAttachment(soaps.id, itemImage));
            Assert.Equal(false, products.UpdateProductCategoryIdInProductCategoryAttachment(category.id, productImage));
            // Both attachment rows read 0, Scalar's result for a null as well as for a stored 0.
            Assert.Equal(0, Scalar<int>("select cat_id from marketplace_category_attachment where id = @p0", itemImage));
            Assert.Equal(0, Scalar<int>("select product_category_id from mywallet_product_category_attachment where id = @p0", productImage));
        }

        // The cart lists every item put in it, with or without an image, under the cart
        // line's id, and deleting that line leaves the other.
        [Fact]
        public void CartListsEveryItemAndDeletesALineByItsId()
        {
            int company = NewCompany();
            int person = NewPerson(company);
            // Items get explicit random ids and the same text for title and full title.
            Func<string, int> item = title => Scalar<int>("insert into marketplace_item_master(id, title, item_full_title, company_id, is_deleted, active, visible) values (@p0, @p1, @p1, @p2, false, true, true) returning id", NewCompany(), title, company);
            int soap = item("Soap"), towel = item("Towel");
            // Only Soap has an image, with flag 40.
            Scalar<int>("insert into marketplace_item_attachment(market_place_item_master_id, file_data, flag, company_id) values (@p0, @p1, 40, @p2) returning id", soap, new byte[] { 1, 2 }, company);
            var service = new ItemCartServices(Db, "Npgsql");
            // Soap 1 and Towel 2 are put in the person's cart.
            service.UpsertItemCartbyApi(new itemcartDTO { item_id = soap, quantity = 1 }, person, company);
            service.UpsertItemCartbyApi(new itemcartDTO { item_id = towel, quantity = 2 }, person, company);

            var lines = service.GetItemCart(person, company);
            // Soap's line is deleted by its cart line id, found by title; the call returns true.
            bool deleted = service.DeleteItemcartByAPI(lines.Single(l => l.title == "Soap").id, company, person);

            // Sorted by title here, so the service's own order is not checked; both items are
            // listed, with or without an image.
            Assert.Equal(new[] { "Soap", "Towel" }, lines.OrderBy(l => l.title).Select(l => l.title).ToArray());
            Assert.True(deleted);
            // Only Towel is left.
            Assert.Equal("Towel", Assert.Single(service.GetItemCart(person, company)).title);
        }

        // An item put again in one shopper's cart changes that shopper's quantity, not another's.
        [Fact]
        public void CartQuantityChangesOnlyInTheShoppersOwnCart()
        {
            int company = NewCompany();
            // A random item id; no item row is made.
            int ann = NewPerson(company), bob = NewPerson(company), soap = NewCompany();
            var service = new ItemCartServices(Db, "Npgsql");
            service.UpsertItemCartbyApi(new itemcartDTO { item_id = soap, quantity = 1 }, ann, company);
            service.UpsertItemCartbyApi(new itemcartDTO { item_id = soap, quantity = 2 }, bob, company);
            // Bob puts the item again with 5.
            service.UpsertItemCartbyApi(new itemcartDTO { item_id = soap, quantity = 5 }, bob, company);

            Assert.Equal(1, Scalar<int>("select quantity from marketplace_item_cart where person_id = @p0 and item_id = @p1", ann, soap));
            // Bob's quantity is replaced by 5, not summed to 7; Ann keeps 1.
            Assert.Equal(5, Scalar<int>("select quantity from marketplace_item_cart where person_id = @p0 and item_id = @p1", bob, soap));
        }

        // A cart line saved again under its id takes the new quantity.
        [Fact]
        public void CartLineSavedAgainUnderItsIdTakesTheNewQuantity()
        {
            int company = NewCompany();
            int person = NewPerson(company);
            var service = new ItemCartServices(Db, "Npgsql");
            // A cart line for a random item id, quantity 1.
            var line = service.UpsertItemCart(new ItemCartDetail { item_id = NewCompany(), person_id = person, quantity = 1 }, person, company);
            line.quantity = 3;

            // Saved again under its id with 3, the returned line and the row both show 3.
            Assert.Equal(3, service.UpsertItemCart(line, person, company).quantity);
            Assert.Equal(3, Scalar<int>("select quantity from marketplace_item_cart where id = @p0", line.id));
        }
    }
}
