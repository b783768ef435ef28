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
using SELMELIN.Data.Repositories;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Log;
using Xunit;

namespace SELMELIN.Data.Tests
{
    /// <summary>
    /// Jobs whose entry classes are part A's classes (managers, helpers and repositories outside Services/ and
    /// Repositories/), called as the web site calls them.
    /// </summary>
    public class FoundationJobsTests
    {
        private static readonly Random rnd = new Random();
        // Read once, before the code under test runs: under Mono a later read here found only the machine-level strings.
        private static readonly string Db = ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString;
        private static int NewId() { lock (rnd) return rnd.Next(100000, int.MaxValue); }
        private static string NewName(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 12); }

        private static T Scalar<T>(string sql, params object[] values)
        {
            using (var conn = new NpgsqlConnection(Db))
            using (var cmd = new NpgsqlCommand(sql, conn))
            {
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

        // J01: an account is created, its password reset by an admin and changed by the user; a new request sees the last one.
        [Fact]
        public void J01_AccountCreatedResetAndChangedThroughUserManager()
        {
            var user = new ApplicationUser { UserName = NewName("u"), Email = NewName("m") + "@example.com" };
            IdentityResult created = NewUserManager().Create(user, "Start#123");
            ApplicationUserManager manager = NewUserManager();
            IdentityResult reset = manager.ResetUserPassword(user.Id, "Reset#456");
            IdentityResult changed = manager.ChangeUserPassword(user.Id, "Reset#456", "Change#789");
            IdentityResult wrongOld = manager.ChangeUserPassword(user.Id, "Reset#456", "Other#000");

            ApplicationUserManager next = NewUserManager();
            ApplicationUser stored = next.FindByName(user.UserName.ToUpper());

            Assert.True(created.Succeeded && reset.Succeeded && changed.Succeeded);
            Assert.False(wrongOld.Succeeded);
            Assert.Equal(user.Id, stored.Id);
            Assert.True(stored.LockoutEnabled);
            Assert.True(next.CheckPasswordAgainstUser(stored, "Change#789"));
            Assert.False(next.CheckPasswordAgainstUser(stored, "Reset#456"));
        }

        // J01: the manager's rules: a weak password and a user name with symbols are refused; an old Membership
        // password (encrypted under the lower-cased user name, "cipher|name|format") is still accepted.
        [Fact]
        public void J01_PasswordRulesAndLegacyMembershipHash()
        {
            ApplicationUserManager manager = NewUserManager();
            IdentityResult weak = manager.Create(new ApplicationUser { UserName = NewName("w") }, "abcdef");
            IdentityResult symbols = manager.Create(new ApplicationUser { UserName = NewName("w") + " x" }, "Good#123");
            string name = NewName("Legacy");
            string id = Guid.NewGuid().ToString();
            Scalar<string>("insert into \"AspNetUsers\" (\"Id\", \"UserName\", \"PasswordHash\") values (@p0, @p1, @p2) returning \"Id\"", id, name, SELMELIN.Utilities.EncFunctions.encrypt("Old#pass1", name.ToLower()) + "|" + name + "|1");
            ApplicationUser legacy = manager.FindByName(name);
            bool oldAccepted = manager.CheckPasswordAgainstUser(legacy, "Old#pass1");
            bool caseIgnored = manager.CheckPasswordAgainstUser(legacy, "old#pass1");
            IdentityResult changed = manager.ChangeUserPassword(id, "Old#pass1", "New#pass2");

            Assert.False(weak.Succeeded);
            Assert.False(symbols.Succeeded);
            Assert.True(oldAccepted);
            Assert.False(caseIgnored);
            Assert.True(changed.Succeeded);
            Assert.True(NewUserManager().CheckPasswordAgainstUser(NewUserManager().FindById(id), "New#pass2"));
            Assert.Equal(PasswordVerificationResult.Failed, new MembershipPasswordHasher().VerifyHashedPassword(new PasswordHasher().HashPassword("x#1234A"), "x#1234B"));
            Assert.True(PasswordHelpers.PasswordIsValid("abcdef!"));
            Assert.False(PasswordHelpers.PasswordIsValid("abcdefg"));
            Assert.False(PasswordHelpers.PasswordIsValid("ab!"));
            Assert.False(PasswordHelpers.PasswordIsValid(null));
        }

        // J39: translations entered for a page come back for its code and language, whatever their case; an
        // inactive page gives none.
        [Fact]
        public void J39_PageTranslationsReadByPageCodeAndLanguage()
        {
            string code = NewName("Page");
            string inactiveCode = NewName("Page");
            using (var db = new ApplicationDbContext())
            {
                var page = db.web_page.Add(new web_page { page_code = code, active = 1, page = "orders.aspx" });
                var inactive = db.web_page.Add(new web_page { page_code = inactiveCode, active = 0, page = "old.aspx" });
                db.SaveChanges();
                var title = db.web_page_translation_key.Add(new web_page_translation_key { key = "title", page_id = page.page_id });
                var save = db.web_page_translation_key.Add(new web_page_translation_key { key = "save", page_id = page.page_id });
                var old = db.web_page_translation_key.Add(new web_page_translation_key { key = "title", page_id = inactive.page_id });
                db.SaveChanges();
                db.web_page_translation.Add(new web_page_translation { key_id = title.id, language_code = "en", text = "Orders", tooltip = "All orders" });
                db.web_page_translation.Add(new web_page_translation { key_id = title.id, language_code = "el", text = "Παραγγελίες" });
                db.web_page_translation.Add(new web_page_translation { key_id = old.id, language_code = "en", text = "Old" });
                db.SaveChanges();
            }

            var manager = new WebPagesManager();
            List<WebPageTranslation> english = manager.GetWebPageTranslations("EN", code.ToUpper());

            Assert.Equal("Orders", english.Single().Text);
            Assert.Equal("All orders", english.Single().Tooltip);
            Assert.Equal(2, manager.GetWebPageTranslationKeysCount(code));
            Assert.Equal(1, manager.GetWebPageTranslationCount("el", code));
            Assert.Empty(manager.GetWebPageTranslations("en", inactiveCode));
            Assert.Equal(0, manager.GetWebPageTranslationKeysCount(inactiveCode));
        }

        // J41: a comment on a wall post is listed under the post, then left out once marked deleted.
        [Fact]
        public void J41_WallPostCommentListedUntilDeleted()
        {
            int company = NewId();
            int post = NewId();
            var comments = new TeamWallPostCommentRepo(Db, "Npgsql", "comment_id");
            var view = new TeamWallPostCommentViewRepo(Db, "Npgsql", "comment_id");
            TeamWallPostComment saved = comments.Insert(new TeamWallPostComment { comment = "well done, O'Neil", wall_post_id = post, create_user = 5, last_user = 5, company_id = company });

            string where = "wall_post_id = " + post + " and not is_deleted";
            List<TeamWallPostCommentView> listed = view.GetData(where).ToList();
            saved.is_deleted = true;
            saved.last_user = 6;
            TeamWallPostComment deleted = comments.Update(saved);

            Assert.Equal("well done, O'Neil", listed.Single().comment);
            Assert.Equal(saved.comment_id, listed.Single().comment_id);
            Assert.Equal(6, deleted.last_user);
            Assert.Equal(0, view.GetTotalCount(where));
            Assert.Equal(1, view.GetTotalCount("wall_post_id = " + post));
        }

        // J42: a receipt's target address is changed, the receipt queued again for sending, and an e-mail template
        // added, changed and read back.
        [Fact]
        public void J42_ReceiptReaddressedQueuedAndTemplateKept()
        {
            int company = NewId();
            int receipt = Scalar<int>("insert into e_receipt (e_receipt_doc_num, e_receipt_email, e_receipt_pdf_location, e_receipt_status, e_receipt_customer_code) values (@p0, 'a@example.com', 'r.pdf', '1', 'C1') returning e_receipt_id", NewId());
            var repo = new EreceiptsRepo(Db, "Npgsql", "e_receipt_id");

            ReceiptDTO readdressed = repo.UpdateReceiptTargetEmail(new ReceiptDTO { e_receipt_id = receipt, target_email = "o'neil@example.com" });
            bool queued = repo.sendReceipt(readdressed, 5, company);
            long pending = Scalar<long>("select count(*) from e_receipt r join e_receipt_sent s on s.e_receipt_id = r.e_receipt_id where r.e_receipt_customer_code = 'C1' and r.e_receipt_email = @p0 and r.e_receipt_status = '0'", "o'neil@example.com");
            ReceiptEmail template = repo.AddUpdateReceiptEmail(new ReceiptEmail { type_id = 1, type_code = "INV", description = "invoice", subject = "Invoice [DOCNUM]", content = "Dear customer", placeholder_subject_docnum = true, create_user = 5, last_user = 5, company_id = company });
            template.content = "Store's receipt [STORE]";
            template.last_user = 6;
            repo.AddUpdateReceiptEmail(template);
            ReceiptEmail read = repo.GetReceiptEmailTemplateByID(template.template_id, company);

            Assert.Equal("o'neil@example.com", readdressed.target_email);
            Assert.Equal("r.pdf", readdressed.source_file_name);
            Assert.True(queued);
            Assert.Equal(1, pending);
            Assert.False(repo.sendReceipt(new ReceiptDTO { e_receipt_id = int.MaxValue }, 5, company));
            Assert.Equal("Store's receipt [STORE]", read.content);
            Assert.Equal("Invoice [DOCNUM]", read.subject);
            Assert.Null(repo.GetReceiptEmailTemplateByID(template.template_id, company + 1));
        }

        // J45: a role's report link is built from the configuration file (a role without one gets the default
        // report), and a user's Targit name is looked up.
        [Fact]
        public void J45_ReportLinkPerRoleAndTargitUserName()
        {
            string conf = Path.Combine(Path.GetTempPath(), NewName("targit") + ".json");
            File.WriteAllText(conf, @"{ ""touchserver_url"": ""https://bi.example.com/"",
                ""targit_reports"": [ { ""report_code"": ""default"", ""report_url"": ""Sales/All.xview"", ""criteria"": ""year=2024"" },
                                      { ""report_code"": ""mgr"", ""report_url"": ""Sales/Team.xview"", ""criteria"": ""team=1"" } ],
                ""report_per_role"": [ { ""role_code"": ""MANAGER"", ""report_code"": ""mgr"" } ] }");
            string username = NewName("targ");
            Scalar<int>("insert into person (username, employee_code, first_name) values (@p0, @p1, 'T') returning person_id", username, "E" + username);
            string plain = NewName("targ");
            Scalar<int>("insert into person (username, employee_code, first_name) values (@p0, '', 'P') returning person_id", plain);

            var service = new TargitReportService(conf, Db, "Npgsql");

            Assert.Equal("https://bi.example.com/embed.aspx?uid=K1#vfs://Sales/Team.xview?team=1", service.GetReportUrlByRole("MANAGER", "K1"));
            Assert.Equal("https://bi.example.com/embed.aspx?uid=K2#vfs://Sales/All.xview?year=2024", service.GetReportUrlByRole("SALESMAN", "K2"));
            Assert.Equal("E" + username, service.GetTargitUsernaneBySelmelinUsername(username.ToUpper()));
            Assert.Equal(plain, service.GetTargitUsernaneBySelmelinUsername(plain));
            Assert.Null(service.GetTargitUsernaneBySelmelinUsername("nobody'" + plain));
        }

        // J35: an error is logged (quotes and all) to the error bucket, a daemon message and a data-transfer run are
        // stored and an API request appended to its log.
        [Fact]
        public void J35_ErrorsDaemonMessagesAndRequestsAreLogged()
        {
            string text = "can't reach " + Guid.NewGuid();
            ErrorHandler.ErrorLog(text, "Tests:Foundation:J35", "it's extra");
            var logs = new LogManager();
            LogDaemonServiceMessage daemon = logs.LogDaemonServiceMessage(new LogDaemonServiceMessage { type = 1, type_descr = "info", module = 2, module_descr = "sync", message_brief = text, message_details = "d", create_date = DateTime.Now, version = "1.0" });
            LogDataTransferExecution transfer = logs.LogDataTransferExecution(new LogDataTransferExecution { type = 2, type_descr = "run", message_brief = text, create_date = DateTime.Now, version = "1.0" });
            var requests = new LogRequestRepository(Db, "Npgsql", "Id");
            LogRequest request = requests.Insert(new LogRequest { Type = "POST", Title = text, RequestMethod = "orders", JsonObject = "{}", Extras = "", CreatedOn = DateTime.Now });

            Assert.Equal("it's extra", Scalar<string>("select error_extras from log_error_bucket where error_text = @p0 and error_provider = 'Tests:Foundation:J35'", text));
            Assert.True(daemon.log_id > 0);
            Assert.Equal(text, Scalar<string>("select message_brief from log_daemon_service where log_id = @p0", daemon.log_id));
            Assert.True(transfer.log_id > 0);
            Assert.True(request.Id > 0);
            Assert.Equal(text, requests.GetData("Id = " + request.Id).Single().Title);
        }
    }
}
