/*
 * Runs the company registration flow and the transaction fees manager against the PostgreSQL
 * database named by the PgSqlServices connection string. Each test makes its own uniquely named
 * rows, through NewName or a random company number, so rows from earlier runs on the shared
 * database are not matched. The managers are driven with a fresh ApplicationDbContext per call.
 * Results are checked through entity queries and through raw counts from Count. Completing a
 * registration needs the ambient request set up by ActivationRequest, and each test clears
 * HttpContext.Current in a finally block so no later code sees it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Npgsql;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using Xunit;

namespace SELMELIN.Data.Tests
{
    // A company registers on the site and, once activated, becomes a company with its administrator.
    public class RegistrationTests
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, and the first 10 are appended to the
        /// prefix, so "reg" becomes "reg" followed by 10 hex digits. This keeps usernames, e-mails,
        /// titles and uids from clashing across runs.
        /// </summary>
        static string NewName(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        static long Count(string sql, params object[] values)
        {
            using (var conn = new NpgsqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString))
            using (var cmd = new NpgsqlCommand(sql, conn))
            {
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("p" + i, values[i]);
                conn.Open();
                return (long)cmd.ExecuteScalar();
            }
        }

        // The request of the activation page: its OWIN context holds the user manager, as the site's start-up puts it there.
        static void ActivationRequest()
        {
            // Per-request objects live in the OWIN environment under "AspNet.Identity.Owin:" plus
            // the type's assembly-qualified name. The db context entry goes in first so that it is
            // already in the dictionary when the user manager is created from an OwinContext over
            // the same dictionary.
            var env = new Dictionary<string, object> { { "AspNet.Identity.Owin:" + typeof(ApplicationDbContext).AssemblyQualifiedName, ApplicationDbContext.Create() } };
            env["AspNet.Identity.Owin:" + typeof(ApplicationUserManager).AssemblyQualifiedName] = ApplicationUserManager.Create(new IdentityFactoryOptions<ApplicationUserManager>(), new OwinContext(env));
            var context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
            // "owin.Environment" is the HttpContext item key under which the System.Web OWIN host
            // keeps the environment, so code that asks the current HttpContext for its OWIN
            // context finds this dictionary.
            context.Items["owin.Environment"] = env;
            // HttpContext.Current is ambient state, so every caller resets it to null once the
            // code under test has run.
            HttpContext.Current = context;
        }

        /// <summary>
        /// Every profile gets the same password, "Start#123", which the completion test also gives
        /// the sign-in account. Terms and cookies are both accepted.
        /// </summary>
        static RegistrationProfile NewProfile(string username, string email)
        {
            return new RegistrationProfile { username = username, email = email, keyword = "Start#123", mobile = "6900000000", phone = "2100000000", birthdate = "", termsaccept = true, cookiesaccept = true };
        }

        // Registration keeps a pending registration under an activation token; completing it makes the company
        // (with the registration's id) and its administrator, who holds the Administrator role with its permissions,
        // and the company's two introductory questionnaires with their questions, with no error logged.
        [Fact]
        public void RegistrationCompletedBecomesCompanyWithAdministrator()
        {
            // The username, e-mail and title are unique to this run, so Single() on the token and
            // the counts below match only this test's rows.
            string username = NewName("reg"), email = username + "@example.com", title = NewName("Company ");
            var company = new RegistrationCompany { uid = NewName("U"), comptitle = title, description = "Shops", address = "Main 1", postcode = "10000", city = "Athens", first_name = "Anna", last_name = "Admin", phone = "2101234567" };
            var manager = new RegistrationManager(new ApplicationDbContext());

            // Registration returns the activation token, which is the key used to fetch the
            // pending profile next.
            string token = manager.Registration(company, NewProfile(username, email), "en");
            // Reads through a new context, so the profile is what was saved rather than an object
            // tracked by the manager's context.
            registration_profiles pending = new ApplicationDbContext().registration_profiles.Single(p => p.activation_code == token);
            // A separate user manager, built on an OWIN context holding only a db context, creates
            // the sign-in account with the profile's username, e-mail and password. Without such
            // an account completion is not reported, as the next test shows.
            ApplicationUserManager users = ApplicationUserManager.Create(new IdentityFactoryOptions<ApplicationUserManager>(), new OwinContext(new Dictionary<string, object> { { "AspNet.Identity.Owin:" + typeof(ApplicationDbContext).AssemblyQualifiedName, ApplicationDbContext.Create() } }));
            Assert.True(users.Create(new ApplicationUser { UserName = username, Email = email }, "Start#123").Succeeded);
            ActivationRequest();
            // Takes the highest error-log id before completion (0 on an empty table, via
            // coalesce), so later counts see only rows logged after this point.
            long lastError = Count("select coalesce(max(id), 0)::bigint from log_error_bucket");
            bool completed;
            try
            {
                // Runs inside try so that HttpContext.Current is cleared even if completion
                // throws.
                completed = new RegistrationManager(new ApplicationDbContext()).CompleteCompanyRegistration(pending);
            }
            finally
            {
                HttpContext.Current = null;
            }

            // After completion the pending profile's registration_id is used as the company id in
            // every check below.
            int companyID = pending.registration_id;
            var pm = new PersonManager(new ApplicationDbContext());
            int personID = pm.GetIDfromEmail(email);
            Assert.NotNull(token);
            // The profile's email column holds the username and send_email_to holds the address,
            // and these two asserts pin that mapping.
            Assert.Equal(username, pending.email);
            Assert.Equal(email, pending.send_email_to);
            Assert.True(completed);
            // closed = 1 on the registration company row marks it as completed, and the phone ties
            // the row to this test's company data.
            Assert.Equal(1L, Count("select count(*) from registration_company where registration_id = @p0 and phone = @p1 and closed = 1", companyID, "2101234567"));
            Assert.Equal(title, new CompanyManager(new ApplicationDbContext()).getCompanyByID(companyID).name);
            Assert.True(personID > 0);
            Assert.Equal(1L, Count("select count(*) from company_people where company_id = @p0 and person_id = @p1", companyID, personID));
            Assert.Equal(1L, Count("select count(*) from person_company_role pcr join company_role r on r.role_id = pcr.role_id where pcr.person_id = @p0 and r.company_id = @p1 and r.code = 'Administrator'", personID, companyID));
            // The expected count is the number of members of ModulePermissionForNewCompanies, so
            // adding a member to that enum changes what the Administrator role must hold.
            Assert.Equal(Enum.GetValues(typeof(ModulePermissionForNewCompanies)).Length, Count("select count(*) from company_role_module_permissions m join company_role r on r.role_id = m.role_id where r.company_id = @p0 and r.code = 'Administrator'", companyID));
            // The administrator must also be a user of one of the company's stores.
            Assert.Equal(1L, Count("select count(*) from company_store_users u join company_stores s on s.store_id = u.store_id where s.company_id = @p0 and u.user_id = @p1", companyID, personID));
            // For offsets 0 and 1 in questionnaire_id order, counts the questions of the company's
            // first and second questionnaires; each must have 12.
            Assert.Equal(new[] { 12L, 12L }, new[] { 0, 1 }.Select(i => Count("select count(*) from questionnaire_question where questionnaire_id = (select questionnaire_id from questionnaire where company_id = @p0 order by questionnaire_id offset @p1 limit 1)", companyID, i)));
            // No error row may have been logged since the mark taken before completion.
            Assert.Equal(0L, Count("select count(*) from log_error_bucket where id > @p0", lastError));
            // Completing it again fails on the company made already: false, with the error logged.
            Assert.False(new RegistrationManager(new ApplicationDbContext()).CompleteCompanyRegistration(pending));
            // The failed second run logs exactly one row under the provider name for
            // CompleteCompanyRegistration.
            Assert.Equal(1L, Count("select count(*) from log_error_bucket where id > @p0 and error_provider = 'Data:RegistrationManager:CompleteCompanyRegistration'", lastError));
        }

        // A registration whose administrator cannot be made, as no sign-in account has its e-mail, is not reported completed.
        [Fact]
        public void RegistrationWithoutAccountIsNotCompleted()
        {
            string username = NewName("reg");
            // This company has only a uid, a title and the administrator's names.
            var company = new RegistrationCompany { uid = NewName("U"), comptitle = NewName("Company "), first_name = "Ann", last_name = "Admin" };
            // No sign-in account is created for this e-mail, unlike in the completed case.
            string token = new RegistrationManager(new ApplicationDbContext()).Registration(company, NewProfile(username, username + "@example.com"), "en");
            registration_profiles pending = new ApplicationDbContext().registration_profiles.Single(p => p.activation_code == token);
            // Sets up the same request as the completed case, so the outcome differs only by the
            // missing account.
            ActivationRequest();
            try
            {
                Assert.False(new RegistrationManager(new ApplicationDbContext()).CompleteCompanyRegistration(pending));
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        // Paying a company's outstanding transaction fees pays each unpaid charge once: a second payment finds
        // none left, and a charge already paid or of another company is not paid; the outstanding balance sums the
        // unpaid charges before, and is zero after.
        [Fact]
        public void OutstandingFeesArePaidOnce()
        {
            // Seeded from a GUID hash, Next gives a value from 100000 to int.MaxValue - 2, because
            // its upper bound is exclusive. At the top of that range, company + 1 below is
            // int.MaxValue - 1, so it cannot overflow.
            int company = new Random(Guid.NewGuid().GetHashCode()).Next(100000, int.MaxValue - 1);
            using (var db = new ApplicationDbContext())
            {
                // Folder 1 marks an unpaid charge and folder 2 a paid one, as the later checks
                // bear out: no folder 1 rows remain, and the folder 2 offer gets no payment
                // detail.
                db.sys_company_transaction.Add(new sys_company_transaction { companyid = company, offer_id = 1, quote_descr = "Chairs", offer_accepted_amount = 1000, fee_percentage = 3, charge_amount = 30, resp_date = DateTime.Now, folder = 1 });
                db.sys_company_transaction.Add(new sys_company_transaction { companyid = company, offer_id = 2, quote_descr = "Desks", offer_accepted_amount = 500, fee_percentage = 2.5f, charge_amount = 12.5m, resp_date = DateTime.Now, folder = 1 });
                db.sys_company_transaction.Add(new sys_company_transaction { companyid = company, offer_id = 3, quote_descr = "Paid", offer_accepted_amount = 100, fee_percentage = 3, charge_amount = 3, resp_date = DateTime.Now, folder = 2 });
                // The same unpaid folder, but under the next company number, so it must not count
                // toward this company.
                db.sys_company_transaction.Add(new sys_company_transaction { companyid = company + 1, offer_id = 4, quote_descr = "Other", offer_accepted_amount = 100, fee_percentage = 3, charge_amount = 3, resp_date = DateTime.Now, folder = 1 });
                db.SaveChanges();
            }

            WebRequest.SignIn(7, company);
            var owed = new TransactionFeesManager(new ApplicationDbContext()).getOutstandingBalance(company);
            // Only the two unpaid rows of this company are summed: 1000 + 500 = 1500 accepted and
            // 30 + 12.5 = 42.5 charged.
            Assert.Equal(new[] { 1500m, 42.5m }, new[] { owed.offer_accepted_amount, owed.charge_amount });
            // The percentage is the charge total over the accepted total, 42.5 / 1500 × 100 =
            // 2.8333, not the mean of 3 and 2.5, which would be 2.75.
            Assert.Equal(2.8333m, Math.Round(owed.fee_percentage, 4));

            // Both calls report success, the second one even though nothing is left to pay.
            Assert.True(new TransactionFeesManager(new ApplicationDbContext()).payOutstandingFees(company, 7));
            Assert.True(new TransactionFeesManager(new ApplicationDbContext()).payOutstandingFees(company, 7));

            using (var db = new ApplicationDbContext())
            {
                // Two payment rows in payment_id order: the first for 42.5, and the second
                // recorded with a total of 0.
                Assert.Equal(new[] { 42.5m, 0m }, db.sys_transaction_payment.Where(p => p.company_id == company).OrderBy(p => p.payment_id).Select(p => p.total_payment_amount).ToArray());
                // Each unpaid offer gets exactly one detail row, so the second payment added none
                // and the folder 2 offer 3 was not paid.
                Assert.Equal(new[] { 1, 2 }, db.sys_transaction_payment_detail.Where(d => d.company_id == company).Select(d => d.offer_id).OrderBy(o => o).ToArray());
            }
            // Paying moves every unpaid row of the company out of folder 1.
            Assert.Equal(0L, Count("select count(*) from sys_company_transaction where companyid = @p0 and folder = 1", company));
            var none = new TransactionFeesManager(new ApplicationDbContext()).getOutstandingBalance(company);
            // With no unpaid charge left, all three figures come back as 0, the derived percentage
            // included.
            Assert.Equal(new[] { 0m, 0m, 0m }, new[] { none.offer_accepted_amount, none.fee_percentage, none.charge_amount });
        }

        // Registering again under the same e-mail before activating drops the earlier pending registration
        // (profile and company), so only the new token stays.
        [Fact]
        public void RegisteringAgainReplacesThePendingRegistration()
        {
            // The address also serves as the username in both registrations below.
            string email = NewName("again") + "@example.com";
            var company = new RegistrationCompany { uid = NewName("U"), comptitle = NewName("Company "), first_name = "Bob", last_name = "Again" };

            // The same company object is passed twice, so both registrations carry the same uid.
            string first = new RegistrationManager(new ApplicationDbContext()).Registration(company, NewProfile(email, email), "en");
            string second = new RegistrationManager(new ApplicationDbContext()).Registration(company, NewProfile(email, email), "en");

            Assert.NotNull(first);
            Assert.NotNull(second);
            // Among the profiles sent to this address, only the second registration's token
            // remains.
            Assert.Equal(new[] { second }, new ApplicationDbContext().registration_profiles.Where(p => p.send_email_to == email).Select(p => p.activation_code).ToArray());
            // Only one registration company row with the shared uid is left.
            Assert.Equal(1L, Count("select count(*) from registration_company where uid = @p0", company.uid));
        }

        // Registration refuses a username that a person already has ("1"), then an e-mail a person already
        // has ("0"), and a password short of the membership rules; none of them is stored.
        [Fact]
        public void RegistrationRefusesTakenUsernameTakenEmailAndWeakPassword()
        {
            string username = NewName("taken"), email = username + "@example.com";
            using (var db = new ApplicationDbContext())
            {
                // A person row already holding both the username and the e-mail that the first two
                // registrations reuse.
                db.person.Add(new person { username = username, email = email, first_name = "Taken", last_name = "Person" });
                db.SaveChanges();
            }
            var company = new RegistrationCompany { uid = NewName("U"), comptitle = NewName("Company ") };
            var manager = new RegistrationManager(new ApplicationDbContext());
            // Fresh username and e-mail, so only the three-character password can cause the
            // refusal.
            RegistrationProfile weak = NewProfile(NewName("weak"), NewName("weak") + "@example.com");
            weak.keyword = "abc";

            // Each refusal comes back as a code string in place of a token: "1" for the username,
            // "0" for the e-mail, and "passwordinvalidformat" for the password.
            string usernameTaken = manager.Registration(company, NewProfile(username, NewName("free") + "@example.com"), "en");
            string emailTaken = manager.Registration(company, NewProfile(NewName("free"), email), "en");
            string weakPassword = manager.Registration(company, weak, "en");

            Assert.Equal("1", usernameTaken);
            Assert.Equal("0", emailTaken);
            Assert.Equal("passwordinvalidformat", weakPassword);
            Assert.Equal(0L, Count("select count(*) from registration_company where uid = @p0", company.uid));
            // The profile's email column holds the username, so the check filters by the two
            // usernames.
            Assert.Equal(0L, Count("select count(*) from registration_profiles where email in (@p0, @p1)", username, weak.username));
        }
    }
}
