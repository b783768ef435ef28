/*
 * Integration tests that drive the data layer's managers, helpers and repositories against a live
 * PostgreSQL database named by the PgSqlServices connection string, and in some tests against a
 * local HTTP listener standing in for the mail service and against the Windows task scheduler.
 * Each test makes its own keys with NewId and NewName, so its rows do not meet rows left by other
 * tests or earlier runs. It seeds data through raw SQL in Scalar or through ApplicationDbContext,
 * calls the code under test, then reads the outcome back with Scalar or with a fresh manager or
 * context. Some tests first set a signed-in person and company through WebRequest.SignIn or
 * InfraTests.SignedIn.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Npgsql;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.Management;
using SELMELIN.Data.Repositories;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Log;
using SELMELIN.POCOs.Support;
using Xunit;

namespace SELMELIN.Data.Tests
{
    /// <summary>
    /// The managers, helpers and repositories outside Services/ and
    /// Repositories/, called as the web site calls them.
    /// </summary>
    public class ManagersTests
    {
        /// <summary>
        /// Shared by every test. Random is not thread-safe, so NewId locks on this instance.
        /// </summary>
        private static readonly Random rnd = new Random();
        // Read once, before the code under test runs: under Mono a later read here found only the machine-level strings.
        private static readonly string Db = ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString;
        /// <summary>
        /// Next excludes its upper bound, so ids run from 100000 to int.MaxValue - 1. A test can
        /// therefore add 1 to an id (company + 1) without overflowing.
        /// </summary>
        private static int NewId() { lock (rnd) return rnd.Next(100000, int.MaxValue); }
        /// <summary>
        /// The "N" format is 32 hex digits without dashes. Keeping 12 of them gives, for example,
        /// "u" plus 12 hex characters, a 13-character name.
        /// </summary>
        private static string NewName(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 12); }

        /// <summary>
        /// Each call opens and closes its own connection. The result is unboxed straight to T, so T
        /// must match the column type exactly: count(*) comes back as bigint and needs long, a
        /// serial id comes back as int. Inserts add "returning" so there is a value to cast. A
        /// missing row gives null, which throws for a value-type T.
        /// </summary>
        private static T Scalar<T>(string sql, params object[] values)
        {
            using (var conn = new NpgsqlConnection(Db))
            using (var cmd = new NpgsqlCommand(sql, conn))
            {
                // Values bind by position to @p0, @p1 and so on in the SQL. A null value is sent
                // as DBNull, because a null parameter value is not accepted as SQL NULL.
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
                conn.Open();
                return (T)cmd.ExecuteScalar();
            }
        }

        // The user manager as the site's OWIN start-up builds it: one ApplicationDbContext per request.
        private static ApplicationUserManager NewUserManager()
        {
            var env = new Dictionary<string, object> { { "AspNet.Identity.Owin:" + typeof(ApplicationDbContext).AssemblyQualifiedName, ApplicationDbContext.Create() } };
            return ApplicationUserManager.Create(new IdentityFactoryOptions<ApplicationUserManager>(), new OwinContext(env));
        }

        // An account is created, its password reset by an admin and changed by the user; a new request sees the last one.
        [Fact]
        public void AccountCreatedResetAndChangedThroughUserManager()
        {
            var user = new ApplicationUser { UserName = NewName("u"), Email = NewName("m") + "@example.com" };
            // The account is created through one manager; the reset and change below go through a
            // second one, as on a later request.
            IdentityResult created = NewUserManager().Create(user, "Start#123");
            ApplicationUserManager manager = NewUserManager();
            IdentityResult reset = manager.ResetUserPassword(user.Id, "Reset#456");
            IdentityResult changed = manager.ChangeUserPassword(user.Id, "Reset#456", "Change#789");
            // The current password is now Change#789, so giving Reset#456 as the old one must be
            // refused.
            IdentityResult wrongOld = manager.ChangeUserPassword(user.Id, "Reset#456", "Other#000");

            ApplicationUserManager next = NewUserManager();
            // The lookup uses an upper-cased copy of the name, so the test expects name lookup to
            // ignore case.
            ApplicationUser stored = next.FindByName(user.UserName.ToUpper());

            Assert.True(created.Succeeded && reset.Succeeded && changed.Succeeded);
            Assert.False(wrongOld.Succeeded);
            Assert.Equal(user.Id, stored.Id);
            Assert.True(stored.LockoutEnabled);
            Assert.True(next.CheckPasswordAgainstUser(stored, "Change#789"));
            Assert.False(next.CheckPasswordAgainstUser(stored, "Reset#456"));
        }

        // The manager's rules: a weak password and a user name with symbols are refused; an old Membership
        // password (encrypted under the lower-cased user name, "cipher|name|format") is still accepted.
        [Fact]
        public void PasswordRulesAndLegacyMembershipHash()
        {
            ApplicationUserManager manager = NewUserManager();
            IdentityResult weak = manager.Create(new ApplicationUser { UserName = NewName("w") }, "abcdef");
            // The name ends in a space and "x", so it holds a character that is not a letter or
            // digit.
            IdentityResult symbols = manager.Create(new ApplicationUser { UserName = NewName("w") + " x" }, "Good#123");
            string name = NewName("Legacy");
            string id = Guid.NewGuid().ToString();
            // The row is written directly, bypassing the manager, in the legacy form
            // "cipher|name|1". The cipher is the password encrypted with the lower-cased user name
            // as key.
            Scalar<string>("insert into \"AspNetUsers\" (\"Id\", \"UserName\", \"PasswordHash\") values (@p0, @p1, @p2) returning \"Id\"", id, name, SELMELIN.Utilities.EncFunctions.encrypt("Old#pass1", name.ToLower()) + "|" + name + "|1");
            ApplicationUser legacy = manager.FindByName(name);
            bool oldAccepted = manager.CheckPasswordAgainstUser(legacy, "Old#pass1");
            // The same password with its first letter lower-cased must fail, so the legacy check
            // is case-sensitive.
            bool caseIgnored = manager.CheckPasswordAgainstUser(legacy, "old#pass1");
            IdentityResult changed = manager.ChangeUserPassword(id, "Old#pass1", "New#pass2");

            Assert.False(weak.Succeeded);
            Assert.False(symbols.Succeeded);
            Assert.True(oldAccepted);
            Assert.False(caseIgnored);
            Assert.True(changed.Succeeded);
            Assert.True(NewUserManager().CheckPasswordAgainstUser(NewUserManager().FindById(id), "New#pass2"));
            // A hash from the standard PasswordHasher checked against a different password must
            // come back Failed from the Membership hasher.
            Assert.Equal(PasswordVerificationResult.Failed, new MembershipPasswordHasher().VerifyHashedPassword(new PasswordHasher().HashPassword("x#1234A"), "x#1234B"));
            Assert.True(PasswordHelpers.PasswordIsValid("abcdef!"));
            Assert.False(PasswordHelpers.PasswordIsValid("abcdefg"));
            Assert.False(PasswordHelpers.PasswordIsValid("ab!"));
            Assert.False(PasswordHelpers.PasswordIsValid(null));
        }

        // A normalized batch import row gets its username and a generated password, which is kept
        // only encrypted (the plain column stays empty) and is not made of the user's initials and
        // employee code.
        [Fact]
        public void BatchUserNormalizedKeepsOnlyAnUnguessableEncryptedPassword()
        {
            int company = NewId();
            string code = NewName("e");
            // The role and store codes are stored in lower case while the import row uses "Clerk"
            // and "S1". The normalization is expected to match them regardless of case.
            Scalar<int>("insert into company_role (company_id, code, active) values (@p0, 'clerk', true) returning role_id", company);
            Scalar<int>("insert into company_stores (company_id, store_code) values (@p0, 's1') returning store_id", company);
            int row = Scalar<int>("insert into batch_user_creation (name, lastname, employee_code, company_id, role_code, store_code, normalized) values ('Anna', 'Lee', @p1, @p0, 'Clerk', 'S1', false) returning batch_user_creation_id", company, code);

            // Normalization runs over the pending import rows and reports success as a bool.
            Assert.True(new BatchUserManager().NormalizeBatchUsers());

            // For Anna Lee the expected username is the lower-cased last name followed by the
            // first name's initial: "lee" + "a" = "leea".
            Assert.Equal("leea", Scalar<string>("select username from batch_user_creation where batch_user_creation_id = @p0", row));
            // The plain password column must be SQL NULL, read back as DBNull through
            // Scalar<object>.
            Assert.Equal(DBNull.Value, Scalar<object>("select password from batch_user_creation where batch_user_creation_id = @p0", row));
            // The stored password is decrypted with the username as key, the same key scheme as
            // the legacy hashes above.
            string password = SELMELIN.Utilities.EncFunctions.decrypt(Scalar<string>("select password_encrypted from batch_user_creation where batch_user_creation_id = @p0", row), "leea");
            // "la" + employee code + "@@" is the predictable form built from initials and code.
            // The generated password must differ from it and still pass the password rule.
            Assert.NotEqual("la" + code + "@@", password);
            Assert.True(PasswordHelpers.PasswordIsValid(password));
        }

        // An invitation is posted to the mail service's messages endpoint, to every recipient.
        [Fact]
        public void InvitationPostedToEveryRecipient()
        {
            RestSharp.IRestResponse response = null;
            // The send runs while ReceiveOnePost's listener waits for the post. The second list,
            // of further recipients, is left empty.
            string[] request = ReceiveOnePost(() => response = SELMELIN.Data.EmailServices.SendEmailService.SendInvitationMessage("Join us", "<b>welcome</b>", new List<string> { "ann@example.com", "bob@example.com" }, new List<string>()));

            Assert.Equal(System.Net.HttpStatusCode.OK, response.StatusCode);
            // Index 0 is the request path, 1 the Authorization header, 2 the unescaped form body.
            Assert.Equal("/v3/mailer.example/messages", request[0]);
            Assert.StartsWith("Basic ", request[1]);
            // Both recipients arrive in a single "to" field, joined by a comma.
            Assert.Contains("to=ann@example.com,bob@example.com", request[2]);
            Assert.Contains("subject=Join us", request[2]);
            Assert.Contains("html=<b>welcome</b>", request[2]);
        }

        // A user's password is posted to the mail service for that user's own address only.
        [Fact]
        public void PasswordMailPostedOnlyToTheUser()
        {
            string username = NewName("u"), email = username + "@example.com";
            // The person row links the username to the address the mail must go to.
            Scalar<int>("insert into person (first_name, last_name, email, username) values ('Ann', 'Lee', @p0, @p1) returning person_id", email, username);

            string posted = ReceiveOnePost(() => SELMELIN.Data.EmailServices.SendEmailService.SendSimpleMessage(username, 0, "", "Start#123"))[2];

            // The body is split into its form fields. Exactly one "to" field must exist, and it
            // must hold only this user's address.
            Assert.Equal(new[] { "to=" + email }, posted.Split('&').Where(p => p.StartsWith("to=")).ToArray());
            Assert.Contains("text=Start#123", posted);
        }

        // Serves the one post that send makes to the mail service (the Url setting); returns its path,
        // Authorization header and unescaped form body.
        static string[] ReceiveOnePost(Action send)
        {
            string[] request = null;
            using (var listener = new System.Net.HttpListener())
            {
                listener.Prefixes.Add(ConfigurationManager.AppSettings["Url"]);
                listener.Start();
                // Serves exactly one request on a background task and records its path,
                // Authorization header and body, then answers 200.
                var served = System.Threading.Tasks.Task.Run(() =>
                {
                    var ctx = listener.GetContext();
                    // '+' is turned into a space before unescaping, because form encoding uses '+'
                    // for spaces and UnescapeDataString leaves '+' as it is. A literal plus
                    // arrives as %2B, so doing the replace first keeps it intact.
                    request = new[] { ctx.Request.Url.AbsolutePath, ctx.Request.Headers["Authorization"], Uri.UnescapeDataString(new StreamReader(ctx.Request.InputStream).ReadToEnd().Replace('+', ' ')) };
                    ctx.Response.StatusCode = 200;
                    ctx.Response.Close();
                });

                send();
                // Waits at most five seconds. If no post arrived, request stays null and the
                // caller's indexing fails the test.
                served.Wait(5000);
            }
            return request;
        }

        // Translations entered for a page come back for its code and language, whatever their case; an
        // inactive page gives none.
        [Fact]
        public void PageTranslationsReadByPageCodeAndLanguage()
        {
            string code = NewName("Page");
            string inactiveCode = NewName("Page");
            using (var db = new ApplicationDbContext())
            {
                // SaveChanges runs after each level so the database assigns page ids before keys
                // point at them, and key ids before translations point at them.
                var page = db.web_page.Add(new web_page { page_code = code, active = 1, page = "orders.aspx" });
                var inactive = db.web_page.Add(new web_page { page_code = inactiveCode, active = 0, page = "old.aspx" });
                db.SaveChanges();
                var title = db.web_page_translation_key.Add(new web_page_translation_key { key = "title", page_id = page.page_id });
                var save = db.web_page_translation_key.Add(new web_page_translation_key { key = "save", page_id = page.page_id });
                // The inactive page also gets a key and an English translation, so the empty
                // results asserted below come from the page being inactive and not from missing
                // data.
                var old = db.web_page_translation_key.Add(new web_page_translation_key { key = "title", page_id = inactive.page_id });
                db.SaveChanges();
                db.web_page_translation.Add(new web_page_translation { key_id = title.id, language_code = "en", text = "Orders", tooltip = "All orders" });
                db.web_page_translation.Add(new web_page_translation { key_id = title.id, language_code = "el", text = "Παραγγελίες" });
                db.web_page_translation.Add(new web_page_translation { key_id = old.id, language_code = "en", text = "Old" });
                db.SaveChanges();
            }

            var manager = new WebPagesManager();
            // The language and page code are passed in upper case while stored in lower or mixed
            // case.
            List<WebPageTranslation> english = manager.GetWebPageTranslations("EN", code.ToUpper());

            // Only "title" has English text: "save" has no translation at all and the Greek row is
            // another language, so exactly one result comes back.
            Assert.Equal("title", english.Single().key);
            Assert.Equal("Orders", english.Single().Text);
            Assert.Equal("All orders", english.Single().Tooltip);
            // The key count includes "save" even though it has no translation: 2 keys.
            Assert.Equal(2, manager.GetWebPageTranslationKeysCount(code));
            Assert.Equal(1, manager.GetWebPageTranslationCount("el", code));
            Assert.Empty(manager.GetWebPageTranslations("en", inactiveCode));
            Assert.Equal(0, manager.GetWebPageTranslationKeysCount(inactiveCode));
        }

        // The active menu headers, sub-menus and a menu's tabs come back in menu order.
        [Fact]
        public void MenuHeadersSubMenusAndTabsInOrder()
        {
            // The menu code holds an apostrophe, so each lookup by code must carry it through
            // intact.
            string code = NewName("menu'");
            // parent_id 0 marks a top-level header.
            int header = Scalar<int>("insert into sys_menu_items (parent_id, active, menu_order, name, submenu_code, tabs) values (0, true, 1, @p0, @p1, true) returning id", "Orders", code);
            // An inactive header with the same code, which getHeaders is expected to leave out.
            Scalar<int>("insert into sys_menu_items (parent_id, active, menu_order, name, submenu_code) values (0, false, 2, 'hidden', @p0) returning id", code);
            Scalar<int>("insert into sys_menu_items (parent_id, active, menu_order, name, submenu_code) values (@p0, true, 1, 'Open orders', @p1) returning id", header, code);
            int tab = Scalar<int>("insert into sys_submenu_items (parent_id, submenu_code, active, menu_order, name, internal_link) values (0, @p0, true, 1, 'Lists', '/orders') returning id", code);
            // "Late" (order 2) is inserted before "Early" (order 1), so the expected order Early,
            // Late proves sorting by menu_order rather than by insertion.
            Scalar<int>("insert into sys_submenu_items (parent_id, submenu_code, active, menu_order, name) values (@p0, @p1, true, 2, 'Late') returning id", tab, code);
            Scalar<int>("insert into sys_submenu_items (parent_id, submenu_code, active, menu_order, name) values (@p0, @p1, true, 1, 'Early') returning id", tab, code);

            // The service takes the connection string and a provider name.
            var menus = new SELMELIN.Data.Services.MenuService(Db, "Npgsql");

            // Results are narrowed to this test's code because the table holds other menus too.
            Assert.Equal(new[] { "Orders" }, menus.getHeaders().Where(m => m.submenu_code == code).Select(m => m.name).ToArray());
            Assert.True(menus.getHeaders().Single(m => m.id == header).tabs);
            Assert.Equal(header, menus.getSubMenus().Single(m => m.submenu_code == code).parent_id);
            Assert.Equal("/orders", menus.getTabHeaders(code).Single().internal_link);
            Assert.Equal(new[] { "Early", "Late" }, menus.getTabSubMenus(code).Select(m => m.name).ToArray());
        }

        // A menu code holding braces finds its tab and the tab's sub-menu.
        [Fact]
        public void MenuCodeWithBracesFindsItsTabsAndSubMenus()
        {
            // The code holds "{0}", so it must be matched as plain text.
            string code = NewName("menu{0}");
            int tab = Scalar<int>("insert into sys_submenu_items (parent_id, submenu_code, active, menu_order, name) values (0, @p0, true, 1, 'Lists') returning id", code);
            Scalar<int>("insert into sys_submenu_items (parent_id, submenu_code, active, menu_order, name) values (@p0, @p1, true, 1, 'Early') returning id", tab, code);

            var menus = new SELMELIN.Data.Services.MenuService(Db, "Npgsql");

            Assert.Equal("Lists", menus.getTabHeaders(code).Single().name);
            Assert.Equal("Early", menus.getTabSubMenus(code).Single().name);
        }

        // The search box offers the company's earlier requested products first, else its catalogue.
        [Fact]
        public void AutocompleteFromRequestHistoryElseCatalogue()
        {
            int company = NewId();
            using (var db = new ApplicationDbContext())
            {
                db.company_product.Add(new company_product { company_id = company, name = "Widget blue", code = "W1" });
                db.company_product.Add(new company_product { company_id = company, name = "widget red", code = "W2" });
                db.company_product.Add(new company_product { company_id = company, name = "Gadget", code = "G1" });
                // Same kind of name but company + 1, so it must not appear in this company's
                // suggestions.
                db.company_product.Add(new company_product { company_id = company + 1, name = "Widget other", code = "W3" });
                db.company_product_category.Add(new company_product_category { company_id = company, category_id = 1, description = "Tools", active = true });
                // The quote is saved first so its generated quote_id exists for the item below.
                var quote = db.quote_request.Add(new quote_request { company_id = company, quote_descr = "q" });
                db.SaveChanges();
                // Product 77 exists only in request history, under a description that is not in
                // the catalogue.
                db.quote_request_item.Add(new quote_request_item { quote_id = quote.quote_id, product_id = 77, product_descr = "Gadget XL" });
                db.SaveChanges();
            }
            var user = new LoginInfo { company = company };

            var auto = new Autocomplete(new ApplicationDbContext());
            // "WID" matches nothing in history, so the catalogue is searched. Both company widgets
            // match regardless of case; the other company's does not.
            List<object> catalogue = auto.ProductHistory("WID", user).ToList();
            // "gad" matches the history item "Gadget XL", so the history result (id 77) comes back
            // instead of the catalogue's "Gadget".
            List<object> history = auto.ProductHistory("gad", user).ToList();
            List<object> categories = auto.ProductCategories("to", user).ToList();

            // Suggestions are anonymous objects, so their label and id are read by reflection.
            Assert.Equal(new[] { "Widget blue", "widget red" }, catalogue.Select(o => (string)o.GetType().GetProperty("label").GetValue(o)).ToArray());
            Assert.Equal(77, (int)history.Single().GetType().GetProperty("id").GetValue(history.Single()));
            Assert.Equal("Tools", (string)categories.Single().GetType().GetProperty("label").GetValue(categories.Single()));
        }

        // The company product search finds the signed-in user's company's products under their categories, a page
        // at a time; another company's product of the same name is not found.
        [Fact]
        public void CompanyProductSearchFindsTheUsersCompanyProductsWithTheirCategory()
        {
            int company = NewId();
            string username = NewName("buyer") + "@example.com";
            using (var db = new ApplicationDbContext())
            {
                var buyer = db.person.Add(new person { username = username, first_name = "Ann", last_name = "Buyer", create_date = DateTime.Now, last_update = DateTime.Now, activation_date = DateTime.Now });
                db.SaveChanges();
                // The link to the company is what lets a search by username reach this company's
                // products.
                db.company_people.Add(new company_people { company_id = company, person_id = buyer.person_id, create_date = DateTime.Now });
                db.SaveChanges();
            }
            var warehouse = new warehouseManager(new ApplicationDbContext());
            var user = new LoginInfo { company = company, person_id = 5, username = username };
            var other = new LoginInfo { company = company + 1, person_id = 6, username = "other" };
            // The category's generated id is kept and given to each product.
            int tools = warehouse.AddUpdateProductCategory(new SELMELIN.POCOs.Warehouse.CompanyProductCategory { code = "T", description = "Tools", active = true }, user).category_id;
            warehouse.AddUpdateProduct(new SELMELIN.POCOs.Warehouse.CompanyProduct { code = "W1", name = "Widget blue", product_category = tools }, user);
            warehouse.AddUpdateProduct(new SELMELIN.POCOs.Warehouse.CompanyProduct { code = "W2", name = "Widget red", product_category = tools }, user);
            // Saved under the other login, so it belongs to company + 1 although its name also
            // contains "widget".
            warehouse.AddUpdateProduct(new SELMELIN.POCOs.Warehouse.CompanyProduct { code = "W3", name = "Widget other", product_category = tools }, other);
            // Paging values are strings. With two matching products and pageSize "1", page "2"
            // must hold only the second one.
            var paging = new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode>(), sortField = "", sortOrder = "", totalPages = "0", totalRows = "0", pageIndex = "2", pageSize = "1" };

            // The first two arguments are passed as 1 and 0 to both searches.
            List<GenericProduct> found = warehouse.SearchProducts(1, 0, "widget", username);
            object page = warehouse.SearchProductsPaged(1, 0, "widget", username, paging);

            Assert.Equal(new[] { "Widget blue", "Widget red" }, found.Select(p => p.product_name));
            Assert.All(found, p => Assert.Equal("Tools", p.Category_Description));
            // Two matches at one per page give 2 pages; the result is read by reflection.
            Assert.Equal(2, page.GetType().GetProperty("totalPages").GetValue(page));
            Assert.Equal("W2", Assert.Single((List<GenericProduct>)page.GetType().GetProperty("ProductList").GetValue(page)).product_code);
        }

        // A comment on a wall post is listed under the post, then left out once marked deleted.
        [Fact]
        public void WallPostCommentListedUntilDeleted()
        {
            int company = NewId();
            int post = NewId();
            // Both repositories take the connection string, the provider name and the key column.
            var comments = new TeamWallPostCommentRepo(Db, "Npgsql", "comment_id");
            var view = new TeamWallPostCommentViewRepo(Db, "Npgsql", "comment_id");
            // The comment text holds an apostrophe, so it must survive the insert and the read
            // back unchanged.
            TeamWallPostComment saved = comments.Insert(new TeamWallPostComment { comment = "well done, O'Neil", wall_post_id = post, create_user = 5, last_user = 5, company_id = company });

            // The where clause is raw SQL text appended to the query; post is an int, so no
            // quoting is needed.
            string where = "wall_post_id = " + post + " and not is_deleted";
            List<TeamWallPostCommentView> listed = view.GetData(where).ToList();
            // Deleting is a flag set through Update, so the row remains in the table.
            saved.is_deleted = true;
            saved.last_user = 6;
            TeamWallPostComment deleted = comments.Update(saved);

            Assert.Equal("well done, O'Neil", listed.Single().comment);
            Assert.Equal(saved.comment_id, listed.Single().comment_id);
            Assert.Equal(6, deleted.last_user);
            Assert.Equal(0, view.GetTotalCount(where));
            Assert.Equal(1, view.GetTotalCount("wall_post_id = " + post));
        }

        // A receipt's target address is changed, the receipt queued again for sending (both are listed in the
        // receipt search, the new one as pending), and an e-mail template added, changed and read back.
        [Fact]
        public void ReceiptReaddressedQueuedAndTemplateKept()
        {
            int company = NewId();
            // The receipt starts with status '1' and a random document number.
            int receipt = Scalar<int>("insert into e_receipt (e_receipt_doc_num, e_receipt_email, e_receipt_pdf_location, e_receipt_status, e_receipt_customer_code) values (@p0, 'a@example.com', 'r.pdf', '1', 'C1') returning e_receipt_id", NewId());
            var repo = new EreceiptsRepo(Db, "Npgsql", "e_receipt_id");

            // The new address holds an apostrophe and a random number, so the count below finds
            // only this run's rows.
            string email = "o'neil" + NewId() + "@example.com";
            // The returned DTO is expected to also carry the PDF location as source_file_name.
            ReceiptDTO readdressed = repo.UpdateReceiptTargetEmail(new ReceiptDTO { e_receipt_id = receipt, target_email = email });
            bool queued = repo.sendReceipt(readdressed, 5, company);
            // Counts receipts with status '0' (pending) at the new address that have a matching
            // e_receipt_sent row; one is expected after queueing.
            long pending = Scalar<long>("select count(*) from e_receipt r join e_receipt_sent s on s.e_receipt_id = r.e_receipt_id where r.e_receipt_customer_code = 'C1' and r.e_receipt_email = @p0 and r.e_receipt_status = '0'", email);
            ReceiptEmail template = repo.AddUpdateReceiptEmail(new ReceiptEmail { type_id = 1, type_code = "INV", description = "invoice", subject = "Invoice [DOCNUM]", content = "Dear customer", placeholder_subject_docnum = true, create_user = 5, last_user = 5, company_id = company });
            template.content = "Store's receipt [STORE]";
            template.last_user = 6;
            // Saving again with an existing template_id must update rather than insert; the read
            // below sees the new content.
            repo.AddUpdateReceiptEmail(template);
            ReceiptEmail read = repo.GetReceiptEmailTemplateByID(template.template_id, company);

            Assert.Equal(email, readdressed.target_email);
            Assert.Equal("r.pdf", readdressed.source_file_name);
            Assert.True(queued);
            Assert.Equal(1, pending);
            // An id with no receipt behind it must make sendReceipt return false.
            Assert.False(repo.sendReceipt(new ReceiptDTO { e_receipt_id = int.MaxValue }, 5, company));
            Assert.Equal("Store's receipt [STORE]", read.content);
            Assert.Equal("Invoice [DOCNUM]", read.subject);
            // The template is read with the wrong company id, so nothing comes back.
            Assert.Null(repo.GetReceiptEmailTemplateByID(template.template_id, company + 1));
            // Builds a search filtered by customer code, target address and folder. Folder "-1"
            // lists every status, "0" only pending.
            Func<string, PagingQuery> search = folder => new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode> { new Binarytree.Data.Extenders.FilterNode("C1", "customer_code"), new Binarytree.Data.Extenders.FilterNode(email, "target_email"), new Binarytree.Data.Extenders.FilterNode(folder, "folder") }, sortField = "", sortOrder = "", pageIndex = "1", pageSize = "10" };
            using (new InfraTests.SignedIn("receipts" + company))
            {
                // The original and the queued receipt are both expected, with statuses 0 and 1 in
                // that order.
                var all = new SearchEngine(Db, "Npgsql").SearchReceipts(new LoginInfo { company = company, person_id = 5 }, search("-1"));
                Assert.Equal(2, all.RecordCount);
                Assert.Equal(new[] { 0, 1 }, all.Data.Select(r => r.status));
                Assert.Equal("PENDING", Assert.Single(new SearchEngine(Db, "Npgsql").SearchReceipts(new LoginInfo { company = company, person_id = 5 }, search("0")).Data).status_description);
            }
        }

        // A role's report link is built from the configuration file (a role without one gets the default
        // report), and a user's Targit name is looked up.
        [Fact]
        public void ReportLinkPerRoleAndTargitUserName()
        {
            string conf = Path.Combine(Path.GetTempPath(), NewName("targit") + ".json");
            // touchserver_url is the base; each report has a path and criteria, and
            // report_per_role maps a role code to a report code.
            File.WriteAllText(conf, @"{ ""touchserver_url"": ""https://bi.example.com/"",
                ""targit_reports"": [ { ""report_code"": ""default"", ""report_url"": ""Sales/All.xview"", ""criteria"": ""year=2024"" },
                                      { ""report_code"": ""mgr"", ""report_url"": ""Sales/Team.xview"", ""criteria"": ""team=1"" } ],
                ""report_per_role"": [ { ""role_code"": ""MANAGER"", ""report_code"": ""mgr"" } ] }");
            string username = NewName("targ");
            // This person has an employee code, which is expected to serve as the Targit user
            // name.
            Scalar<int>("insert into person (username, employee_code, first_name) values (@p0, @p1, 'T') returning person_id", username, "E" + username);
            string plain = NewName("targ");
            // An empty employee code, so the Selmelin username itself is expected back.
            Scalar<int>("insert into person (username, employee_code, first_name) values (@p0, '', 'P') returning person_id", plain);

            var service = new TargitReportService(conf, Db, "Npgsql");

            Assert.Equal("https://bi.example.com/embed.aspx?uid=K1#vfs://Sales/Team.xview?team=1", service.GetReportUrlByRole("MANAGER", "K1"));
            // SALESMAN has no entry in report_per_role, so the "default" report is used.
            Assert.Equal("https://bi.example.com/embed.aspx?uid=K2#vfs://Sales/All.xview?year=2024", service.GetReportUrlByRole("SALESMAN", "K2"));
            // The lookup is given an upper-cased username and still finds the person.
            Assert.Equal("E" + username, service.GetTargitUsernaneBySelmelinUsername(username.ToUpper()));
            Assert.Equal(plain, service.GetTargitUsernaneBySelmelinUsername(plain));
            // An unknown name holding an apostrophe gives null.
            Assert.Null(service.GetTargitUsernaneBySelmelinUsername("nobody'" + plain));
        }

        // An error is logged (quotes and all) to the error bucket, a daemon message and a data-transfer run are
        // stored and an API request appended to its log.
        [Fact]
        public void ErrorsDaemonMessagesAndRequestsAreLogged()
        {
            string text = "can't reach " + Guid.NewGuid();
            // Both the text and the extras hold apostrophes; the row is later found by its text
            // and provider.
            ErrorHandler.ErrorLog(text, "Tests:Managers", "it's extra");
            var logs = new LogManager();
            LogDaemonServiceMessage daemon = logs.LogDaemonServiceMessage(new LogDaemonServiceMessage { type = 1, type_descr = "info", module = 2, module_descr = "sync", message_brief = text, message_details = "d", create_date = DateTime.Now, version = "1.0" });
            LogDataTransferExecution transfer = logs.LogDataTransferExecution(new LogDataTransferExecution { type = 2, type_descr = "run", message_brief = text, create_date = DateTime.Now, version = "1.0" });
            // The key column is "Id", matching the LogRequest property that receives the generated
            // id.
            var requests = new LogRequestRepository(Db, "Npgsql", "Id");
            LogRequest request = requests.Insert(new LogRequest { Type = "POST", Title = text, RequestMethod = "orders", JsonObject = "{}", Extras = "", CreatedOn = DateTime.Now });

            Assert.Equal("it's extra", Scalar<string>("select error_extras from log_error_bucket where error_text = @p0 and error_provider = 'Tests:Managers'", text));
            Assert.True(daemon.log_id > 0);
            Assert.Equal(text, Scalar<string>("select message_brief from log_daemon_service where log_id = @p0", daemon.log_id));
            Assert.True(transfer.log_id > 0);
            Assert.True(request.Id > 0);
            // The where clause is raw SQL text; the title must read back unchanged.
            Assert.Equal(text, requests.GetData("Id = " + request.Id).Single().Title);
        }

        // A company schedule is saved, listed for its company only, changed and deleted.
        [Fact]
        public void CompanyScheduleSavedListedChangedAndDeleted()
        {
            int company = NewId();
            var manager = new CompanyScheduleManager();
            CompanySchedule saved = manager.SaveCompanySchedule(new CompanySchedule { name = "nightly", schedule_code = "N1", typeEnum = ScheduleType.Recurring, enabled = true, freqRecursWeeklyEveryMonday = true, durationStartDate = DateTime.Today }, company, 5);
            // A schedule of company + 1, which the listing for company must leave out.
            manager.SaveCompanySchedule(new CompanySchedule { name = "other company", schedule_code = "N2" }, company + 1, 5);

            List<CompanySchedule> listed = manager.GetCompanySchedules(company);
            saved.name = "weekly";
            // Saving an object that already has its schedule_id is expected to update that row;
            // the third argument changes from 5 to 6.
            manager.SaveCompanySchedule(saved, company, 6);
            CompanySchedule changed = manager.GetCompanySchedule(saved.schedule_id);
            // The delete reports the number of rows removed: 1.
            int deleted = manager.DeleteCompanySchedule(changed);

            Assert.True(saved.schedule_id > 0);
            Assert.Equal(new[] { saved.schedule_id }, listed.Select(c => c.schedule_id).ToArray());
            Assert.True(listed[0].freqRecursWeeklyEveryMonday);
            Assert.Equal(ScheduleType.Recurring, listed[0].typeEnum);
            Assert.Equal("weekly", changed.name);
            Assert.Equal(1, deleted);
            Assert.Null(manager.GetCompanySchedule(saved.schedule_id));
        }

        // Calendar events are stored for the signed-in user with their all-day flag.
        [Fact]
        public void CalendarEventsStoredWithTheirAllDayFlag()
        {
            int person = NewId(), company = NewId();
            string username = NewName("cal");
            // The person row is inserted with a chosen id, so the schedule rows can be checked
            // against it.
            Scalar<int>("insert into person (person_id, username) values (@p0, @p1) returning person_id", person, username);
            WebRequest.SignIn(person, company);
            var manager = new schedulerManager(new ApplicationDbContext());

            // Dates are passed as strings; the all-day event has no times, the meeting has a start
            // and end time.
            scheduleEvent holiday = manager.InsertEvent(username, new scheduleEvent { subject = "Holiday", startDate = "2026-12-24", endDate = "2026-12-26", allday_event = true });
            scheduleEvent meeting = manager.InsertEvent(username, new scheduleEvent { subject = "Meeting", startDate = "2026-12-21", startTime = new TimeSpan(9, 0, 0), endTime = new TimeSpan(10, 0, 0) });

            // "allDay" is quoted because PostgreSQL folds unquoted identifiers to lower case and
            // this column name is mixed-case.
            Assert.True(Scalar<bool>("select \"allDay\" from datetime_schedules where schedule_id = @p0 and person_id = @p1", holiday.schedule_id, person));
            Assert.False(Scalar<bool>("select \"allDay\" from datetime_schedules where schedule_id = @p0 and person_id = @p1", meeting.schedule_id, person));
        }

        // A weekly schedule's task runs on the chosen days with its random delay and repetition, and
        // saving it again keeps one executor action beside an action added to the task.
        [Fact]
        public void WeeklyScheduleTaskOnChosenDaysWithOneExecutorAction()
        {
            var manager = new schedulerManager(new ApplicationDbContext());
            // Unused monthly fields are given empty strings rather than left null.
            var schedule = new Schedule
            {
                title = NewName("weekly"), trigger_type = (int)ScheduleTriggerType.Weekly, start_date = DateTime.Today, weekly_recur_every_weeks = 1, weekly_recur_every_days_of_week = "Monday,Wednesday",
                monthly_recur_every_months = "", monthly_recur_every_days_of_week = "", monthly_recur_every_ordinal = "", monthly_recur_every_ordinal_days_of_week = "",
                advanced_random_delay_active = true, advanced_random_delay = 30, advanced_random_delay_type = (int)ScheduleRandomDelayType.MINS,
                advanced_repeat_every_active = true, advanced_repeat_every = 2, advanced_repeat_every_type = (int)ScheduleRandomDelayType.HOURS, advanced_repeat_every_duration = 1, advanced_repeat_every_duration_type = (int)ScheduleDurationType.DAYS
            };

            // The executor path, a number and a language are passed with the schedule; the company
            // id is random.
            Schedule saved = manager.SaveSchedule(schedule, NewId(), 5, "executor.exe", 100, "en", "schedules");
            // An extra action is added directly to the schedule's Windows task before it is saved
            // a second time.
            manager.AddActionToWindowsScheduledTask(saved.schedule_id, new Microsoft.Win32.TaskScheduler.ExecAction("report.exe", "daily") { Id = "report" });
            manager.SaveSchedule(saved, saved.company_id, 5, "executor.exe", 100, "en", "schedules");

            // The task is found by its name, "SELMELIN_Schedule_" followed by the schedule id.
            var task = new Microsoft.Win32.TaskScheduler.TaskService().RootFolder.AllTasks.Single(t => t.Name == "SELMELIN_Schedule_" + saved.schedule_id);
            var trigger = (Microsoft.Win32.TaskScheduler.WeeklyTrigger)Assert.Single(task.Definition.Triggers);
            Assert.Equal(Microsoft.Win32.TaskScheduler.DaysOfTheWeek.Monday | Microsoft.Win32.TaskScheduler.DaysOfTheWeek.Wednesday, trigger.DaysOfWeek);
            // A random delay of 30 with type MINS must become 30 minutes; a repeat of 2 HOURS for
            // 1 DAYS must become a 2-hour interval over one day.
            Assert.Equal(TimeSpan.FromMinutes(30), trigger.RandomDelay);
            Assert.Equal(TimeSpan.FromHours(2), trigger.Repetition.Interval);
            Assert.Equal(TimeSpan.FromDays(1), trigger.Repetition.Duration);
            // The added action comes first and a single executor action second, so saving again
            // neither dropped the added action nor added a second executor.
            Assert.Equal(new[] { "report.exe", "executor.exe" }, task.Definition.Actions.Cast<Microsoft.Win32.TaskScheduler.ExecAction>().Select(a => a.Path));
        }

        // A schedule without a title is refused with the title's message and not stored; one with a title is stored.
        [Fact]
        public void ScheduleWithoutTitleRefusedAndNotStored()
        {
            int company = NewId();
            string description = NewName("sched");
            var manager = new schedulerManager(new ApplicationDbContext());

            // The empty title must fail validation. Both schedules share a description, so the
            // count below finds only this test's rows.
            Schedule untitled = manager.SaveSchedule(new Schedule { title = "", description = description, start_date = DateTime.Today }, company, 5, "", 10, "en", "");
            manager.SaveSchedule(new Schedule { title = "Nightly", description = description, start_date = DateTime.Today }, company, 5, "", 10, "en", "");

            Assert.False(untitled.IsValid);
            // Exactly one validation result, on the "title" field.
            Assert.Equal("title", Assert.Single(untitled.ValidationResults).Field);
            // Only the titled schedule is stored: one row carries the description.
            Assert.Equal(1L, Scalar<long>("select count(*) from schedule where description = @p0", description));
            Assert.Equal("Nightly", Scalar<string>("select title from schedule where description = @p0", description));
        }

        // Datasource entities are added and renamed in one batch call, read back, and deleted.
        [Fact]
        public void DatasourceEntitiesAddedRenamedAndDeleted()
        {
            var user = new LoginInfo { company = NewId() };
            var manager = new DatasourceEntityManager();
            // Two new entities in one call; the second is expected to get the higher id.
            List<DatasourceEntity> added = manager.AddUpdateSaveDatasourceEntity(new List<DatasourceEntity> { new DatasourceEntity { title = "sales", comments = "c1" }, new DatasourceEntity { title = "stock" } }, user);
            added[0].title = "sales 2024";
            // Only the first entity is sent again, now with a changed title, so it is updated in
            // place.
            List<DatasourceEntity> renamed = manager.AddUpdateSaveDatasourceEntity(new List<DatasourceEntity> { added[0] }, user);

            DatasourceEntity read = manager.GetDatasourceEntity(added[0].entity_id, user);
            int deleted = manager.DeleteDatasourceEntity(added[1]);

            Assert.True(added[0].entity_id > 0 && added[1].entity_id > added[0].entity_id);
            Assert.Equal(added[0].entity_id, renamed.Single().entity_id);
            Assert.Equal("sales 2024", read.title);
            Assert.Equal("c1", read.comments);
            // The company id is expected to come from the login, not from the entity.
            Assert.Equal(user.company, read.company_id);
            Assert.Equal(1, deleted);
            Assert.Null(manager.GetDatasourceEntity(added[1].entity_id, user));
        }

        // A row with an empty field is added to a datasource's table; then a field is renamed and given a
        // default in one save, and the datasource keeps its rows under the new name.
        [Fact]
        public void DatasourceFieldRenamedWithDefaultKeepsItsRows()
        {
            var manager = new DatasourceManager();
            var fields = new List<DatasourceDetails> { new DatasourceDetails { field_name = "city", fieldtype_id = DatasourceFieldType.Varchar, nullable = true }, new DatasourceDetails { field_name = "zip", fieldtype_id = DatasourceFieldType.Varchar, nullable = true } };
            // SaveDatasource creates the header and its fields; the returned info carries the
            // generated table name and ids.
            DatasourceInfo info = manager.SaveDatasource(new DatasourceInfo { Header = new Datasource { name = NewName("ds"), title = "Shops" }, Details = fields }, 0, NewId(), 1, "en");
            string table = info.Header.table_name;
            // Row values are keyed by column name. The key column is the table name plus "_id",
            // given 0 here; zip is left null.
            Assert.NotNull(manager.AddUpdateDatasourceData(info.Header.datasource_id, new Dictionary<string, object> { { table + "_id", 0 }, { "city", "Porto" }, { "zip", null } }));

            DatasourceDetails city = info.Details.Single(d => d.field_name == "city");
            // The field is renamed and given a default in the same info object, then saved again
            // below.
            city.field_name = "town";
            city.default_value = "Lisbon";

            Assert.NotNull(manager.SaveDatasource(info, 0, info.Header.company_id, 1, "en"));
            // The table holds only this one row, so the select needs no filter; the row's city
            // value must now sit in the "town" column.
            Assert.Equal("Porto", Scalar<string>("select town from " + table));
        }

        // The SMTP test drops the test mail into a pickup folder and reports a bad address as a message;
        // a store QR code is deleted, and an unknown one reports false.
        [Fact]
        public void SmtpTestAndQrCodeDeletion()
        {
            string folder = Path.Combine(Path.GetTempPath(), NewName("pickup"));
            Directory.CreateDirectory(folder);
            var support = new SupportManager();
            // The arguments include the delivery method name "Pickup" and the temporary folder,
            // into which the mail is written as a file.
            object sent = support.testSMTP(new SmtpTestingPoco("localhost", "25", "u", "p", null, null, "Pickup", null, false, false, "ops@example.com", "site@example.com", "SMTP test", "hello", 0, folder));
            // The same settings with an unusable recipient address.
            object bad = support.testSMTP(new SmtpTestingPoco("localhost", "25", "u", "p", null, null, "Pickup", null, false, false, "not an address", "site@example.com", "SMTP test", "hello", 0, folder));
            int store = Scalar<int>("insert into sys_store_info (unique_id, company_id, store_id, create_date, expire_date, expire_usage_date, used_date) values (@p0, @p1, 3, now(), now(), now(), now()) returning store_info_id", Guid.NewGuid().ToString(), NewId());

            bool deleted = support.DeleteQRCode(new QuickResponseCode { store_info_id = store }, new LoginInfo());
            // The second delete of the same id finds nothing and must report false.
            bool unknown = support.DeleteQRCode(new QuickResponseCode { store_info_id = store }, new LoginInfo());

            // testSMTP returns object, so success is compared with the boxed true.
            Assert.Equal(true, sent);
            Assert.Contains("hello", File.ReadAllText(Directory.GetFiles(folder).Single()));
            // A failure comes back as a string message instead of true.
            Assert.IsType<string>(bad);
            Assert.True(deleted);
            Assert.False(unknown);
            Assert.Equal(0L, Scalar<long>("select count(*) from sys_store_info where store_info_id = @p0", store));
        }

        // The static data layer stores each new notification under a key of its own and changes a stored one in
        // place, read back with its time of day.
        [Fact]
        public void DataManagerInsertsNewRowsAndUpdatesStoredOnes()
        {
            int person = NewId();
            WebRequest.SignIn(person, NewId());
            // Builds a notification for the signed-in person with the given message.
            Func<string, Notification> note = text => new Notification { person_id = person, message = text, subject = "s", source = "tests", lastdate = DateTime.Now, lasttime = DateTime.Now };

            // A new object has no ID yet, so InsertUpdate inserts it and assigns the generated ID.
            Notification first = DataManager.InsertUpdate<Notification>(note("first"));
            Notification second = DataManager.InsertUpdate<Notification>(note("second"));
            first.message = "first, read";
            // first now has an ID, so the call updates that row; the count of 2 below shows no
            // third row was added.
            DataManager.InsertUpdate<Notification>(first);

            Assert.True(first.ID > 0 && second.ID > first.ID);
            Assert.Equal(2L, Scalar<long>("select count(*) from notifications where person_id = @p0", person));
            // The filter is raw SQL text using the column name notification_id rather than the
            // property name ID.
            Notification stored = DataManager.SelectSingle<Notification>("notification_id=" + first.ID);
            Assert.Equal("first, read", stored.message);
            // Only hours, minutes and seconds are compared, so finer fractions of the time are
            // ignored.
            Assert.Equal(first.lasttime.ToString("HH:mm:ss"), stored.lasttime.ToString("HH:mm:ss"));
        }

        /// <summary>
        /// A reduced entity over the notifications table, used by the next test. The source
        /// property carries an autoAssign attribute asking for a GUID when it is empty or null.
        /// </summary>
        [TableName("Notifications")]
        public class SourcedNotification
        {
            [Column("notification_id", true, true, false, true)]
            public int ID { get; set; }
            public int person_id { get; set; }
            [autoAssign(autoCondition.EmptyOrNull, autoTypes.GUID)]
            public string source { get; set; }
        }

        // A value filled in automatically when empty or null fills a null source and keeps a given one.
        [Fact]
        public void DataManagerFillsAnEmptyOrNullValueAndKeepsAGivenOne()
        {
            int person = NewId();

            // No source is given here, so one is expected to be filled in.
            DataManager.InsertUpdate<SourcedNotification>(new SourcedNotification { person_id = person });
            DataManager.InsertUpdate<SourcedNotification>(new SourcedNotification { person_id = person, source = "tests" });

            // Any 36-character hex-and-dash source is replaced with 'guid' and the sources are
            // joined in id order, so the GUID-filled first row and the given second one read
            // "guid,tests".
            Assert.Equal("guid,tests", Scalar<string>("select string_agg(regexp_replace(source, '^[0-9a-f-]{36}$', 'guid'), ',' order by notification_id) from notifications where person_id = @p0", person));
        }

        // A paged search of the static data layer keeps to its filters when one filter's key is neither a
        // property nor a column name: it finds one person's notification and not another person's.
        [Fact]
        public void DataManagerPagedSearchKeepsToItsFiltersWhenAKeyIsNoColumnName()
        {
            int person = NewId();
            WebRequest.SignIn(person, NewId());
            // One notification for this person and one for a random other person.
            foreach (int owner in new[] { person, NewId() })
                DataManager.InsertUpdate<Notification>(new Notification { person_id = owner, message = "m", subject = "s", source = "tests", lastdate = DateTime.Now, lasttime = DateTime.Now });

            // The first filter's key is neither a property nor a column name. The search must
            // still keep to the person_id filter and find only this person's row.
            var found = DataManager.SearchPaged<Notification>(new PagingQuery { pageIndex = "1", pageSize = "10", sortField = "", filter = new List<Binarytree.Data.Extenders.FilterNode>
            {
                new Binarytree.Data.Extenders.FilterNode("0", "true or person_id", "equals"),
                new Binarytree.Data.Extenders.FilterNode(person.ToString(), "person_id", "equals")
            } });

            // Two rows were inserted, but only one belongs to this person.
            Assert.Equal(1, (int)found.totalRecords);
        }

        // An entity's times of day come back from its JSON: the converter's own, and a time string with ticks.
        [Fact]
        public void EntityTimesOfDayComeBackFromItsJson()
        {
            // 18 h 30 min 15 s 250 ms, serialized and read back through the entity's JSON
            // handling.
            var entity = new SelmelinBaseEntity { create_time = new TimeSpan(0, 18, 30, 15, 250) };

            var copy = Newtonsoft.Json.JsonConvert.DeserializeObject<SelmelinBaseEntity>(Newtonsoft.Json.JsonConvert.SerializeObject(entity));
            // A posted string with seven fractional digits (ticks), "08:30:15.5000000", must read
            // as 8:30:15.500.
            var posted = Newtonsoft.Json.JsonConvert.DeserializeObject<SelmelinBaseEntity>("{\"last_time\":\"08:30:15.5000000\"}");

            Assert.Equal(entity.create_time, copy.create_time);
            Assert.Equal(new TimeSpan(0, 8, 30, 15, 500), posted.last_time);
        }

        // An entity is validated with the rules of the validation asked for: a hint is required on save,
        // the end date (a rule of every validation) on save and on every change.
        [Fact]
        public void EntityValidatedByTheRulesOfTheValidationType()
        {
            // The end date is before the start date and there is no hint, so both rules have
            // something to report.
            var rule = new TargetHintRule { date_from = DateTime.Today, date_to = DateTime.Today.AddDays(-1) };

            // On Save both the date_to and hint results appear; they are sorted by field before
            // comparing.
            bool onSave = rule.Validate("en", NewId(), ValidationType.Save);
            List<CustomValidationResult> saveResults = rule.ValidationResults;
            // With Always only the date rule applies, so a single date_to result is left.
            bool onChange = rule.Validate("en", NewId(), ValidationType.Always);
            List<CustomValidationResult> changeResults = rule.ValidationResults;
            var good = new TargetHintRule { date_from = DateTime.Today, date_to = DateTime.Today, hint = "call first" };

            Assert.False(onSave);
            Assert.Equal(new[] { "date_to", "hint" }, saveResults.Select(r => r.Field).OrderBy(f => f));
            Assert.Equal("Field Hint is required.", saveResults.Single(r => r.Field == "hint").ErrorMessage);
            Assert.False(onChange);
            Assert.Equal("date_to", changeResults.Single().Field);
            Assert.Equal("Field End date Must be greater than or equal to Start date.", changeResults.Single().ErrorMessage);
            // A hint and equal dates pass both validation types.
            Assert.True(good.Validate("en", NewId(), ValidationType.Save) && good.Validate("en", NewId(), ValidationType.Always));
            Assert.True(good.IsValid);
        }

        // A scorecard is checked as a whole: on publish it needs user or store targets, KPIs and categories, and
        // the header carries the scorecard's messages; on publish and on change its period codes must differ.
        [Fact]
        public void ScorecardValidatedWithItsListsAndHeader()
        {
            // Every period spans the same 30 days from today, so only their codes differ.
            Func<string, ScorecardPeriod> period = code => new ScorecardPeriod { code = code, date_from = DateTime.Today, date_to = DateTime.Today.AddDays(30) };
            var header = new Scorecard { title = "Q1", target_stores = "", targetList = new List<string>(), target_storesList = new List<string>() };
            // Empty KPI and category lists and two periods both coded "P1".
            var scorecard = new ScorecardInfo { Header = header, Details = new List<ScorecardKPI>(), Categories = new List<ScorecardKPICategory>(), Periods = new List<ScorecardPeriod> { period("P1"), period("P1") } };

            bool onPublish = scorecard.Validate("en", NewId(), ValidationType.Publish);
            string[] publishMessages = scorecard.ValidationResults.Select(r => r.ErrorMessage).ToArray();
            // The header's results hold its own target message followed by the scorecard's
            // messages.
            string[] headerMessages = header.ValidationResults.Select(r => r.ErrorMessage).ToArray();
            // On Always only the duplicate period code is reported.
            bool onChange = scorecard.Validate("en", NewId(), ValidationType.Always);
            // A store target and a distinct second code clear every reported problem.
            header.target_stores = "4";
            scorecard.Periods[1].code = "P2";

            Assert.False(onPublish);
            Assert.Equal(new[] { "Field KPIs is required.", "Field Categories is required.", "Field Code cannot be the same in more than one Periods." }, publishMessages);
            Assert.Equal(new[] { "Field Users Target or Stores Target is required.", "Field KPIs is required.", "Field Categories is required.", "Field Code cannot be the same in more than one Periods." }, headerMessages);
            Assert.False(onChange);
            Assert.Equal("Field Code cannot be the same in more than one Periods.", scorecard.ValidationResults.Single().ErrorMessage);
            Assert.True(scorecard.Validate("en", NewId(), ValidationType.Always));
            Assert.True(header.Validate("en", NewId(), ValidationType.Publish));
            // A KPI without a constraint, and a scorecard without a header, are validated all the same.
            scorecard.Details.Add(new ScorecardKPI { category_id = 1, title = "Sales" });
            // A KPI without a constraint must not fail validation.
            Assert.True(scorecard.Validate("en", NewId(), ValidationType.Always));
            scorecard.Header = null;
            // A null header must not fail validation either.
            Assert.True(scorecard.Validate("en", NewId(), ValidationType.Always));
            // A missing KPI list is required on publish, as an empty one is.
            scorecard.Details = null;
            // A null KPI list fails on Publish with the same message as an empty one.
            Assert.False(scorecard.Validate("en", NewId(), ValidationType.Publish));
            Assert.Contains("Field KPIs is required.", scorecard.ValidationResults.Select(r => r.ErrorMessage));
        }
    }
}
