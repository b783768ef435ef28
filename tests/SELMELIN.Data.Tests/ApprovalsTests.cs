/*
 * Exercises the expense and quote-request managers end to end against a real database: each test
 * builds its own company, people, types and approval charts, then drives saves, submits and
 * approvals and checks what comes back. The static helpers at the top and NewRequest further down
 * create the fixtures; the tests call them first and pass the resulting ids and LoginInfo values
 * into the managers. Almost every manager call gets its own new ApplicationDbContext, so each
 * check reads what was written to the database rather than entities still tracked by an earlier
 * context. Deletes and the request grids take no login argument, so those calls run inside
 * InfraTests.SignedIn or after WebRequest.SignIn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using Xunit;

namespace SELMELIN.Data.Tests
{
    // Expense claims and quote requests (offers, approvals), through the managers
    // as the web site builds them.
    public class ApprovalsTests
    {
        /// <summary>
        /// Returns a number from 800000001 to 899999998, because Next's upper bound is exclusive.
        /// Each test's rows then sit under a company id no other test uses, so counts and Single
        /// checks see only that test's data. The Random is seeded from a new Guid's hash, so calls
        /// made in quick succession still differ. No company row is inserted; the id only tags the
        /// rows. Two tests could draw the same id, but with about 100 million values this is
        /// unlikely.
        /// </summary>
        static int NewCompanyID()
        {
            return 800000000 + new Random(Guid.NewGuid().GetHashCode()).Next(1, 99999999);
        }

        /// <summary>
        /// Builds the session entirely in memory and reads nothing from the database. The username
        /// "appr" plus the id does not match the username NewPerson stores, so the grid test
        /// overwrites it with the stored name before using it.
        /// </summary>
        static LoginInfo Login(int companyID, int personID)
        {
            return new LoginInfo { company = companyID, person_id = personID, username = "appr" + personID, language = "en", license = 1 };
        }

        /// <summary>
        /// Inserts a real person row and returns the key the database generated, which SaveChanges
        /// writes back into p. The username is the lower-cased name plus eight hex characters of a
        /// Guid, so calling this many times with "Clerk" still gives distinct usernames.
        /// </summary>
        static int NewPerson(string name)
        {
            using (var db = new ApplicationDbContext())
            {
                var p = new person { first_name = name, last_name = "Tester", username = name.ToLower() + Guid.NewGuid().ToString("N").Substring(0, 8) };
                db.person.Add(p);
                db.SaveChanges();
                return p.person_id;
            }
        }

        /// <summary>
        /// Inserts an active company row, unlike NewCompanyID. Tests that read a company name back
        /// use this, for example the "[ Buyer Ltd ]" part of a delivery description.
        /// </summary>
        static int NewCompany(string name)
        {
            using (var db = new ApplicationDbContext())
            {
                var c = new company { name = name, description = name, active = 1, create_date = DateTime.Now };
                db.company.Add(c);
                db.SaveChanges();
                return c.company_id;
            }
        }

        /// <summary>
        /// Formats the current date as two-digit day, two-digit month and four-digit year separated
        /// by slashes, using the invariant culture so the machine's regional settings cannot change
        /// the separators or the order. The managers receive dates as strings in this form.
        /// </summary>
        static string Today { get { return DateTime.Now.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture); } }

        /// <summary>
        /// Builds an unsaved expense with one accountable hotel line for the given amount. A
        /// decimal keeps the scale it was written with, so 120.50m gives the title "Trip 120.50",
        /// which the first test asserts. DetailIdsToDelete is left empty, so a save of this info
        /// removes no existing lines.
        /// </summary>
        static ExpenseInfo NewExpense(int categoryID, int typeID, decimal amount)
        {
            return new ExpenseInfo
            {
                Header = new ExpenseMain { category_id = categoryID, title = "Trip " + amount, description = "Customer visit", comments = "", startdate = Today, enddate = Today },
                DetailIdsToDelete = new List<int>(),
                Details = new List<ExpenseItem>
                {
                    new ExpenseItem { type_id = typeID, description = "Hotel", comments = "", expense_amount = amount, expense_date = Today, is_accountable = true, invoice_code = "A", invoice_number = "1" }
                }
            };
        }

        // Expense roles, set up as the web site does: each role reports to the one before it and
        // person i holds role i. The low limits make every expense of the last role need approval.
        static void NewExpenseChart(int companyID, params int[] people)
        {
            // A single manager and context is reused for every role in the chart.
            var manager = new ExpenseManager(new ApplicationDbContext());
            // The first person given, the top of the chart, acts as the login for all the setup
            // calls.
            var admin = Login(companyID, people[0]);
            // The first role gets parent 0, which makes it the top of the chart. For
            // NewExpenseChart(c, boss, manager, clerk) the boss's role has parent 0, the manager's
            // role has the boss's role as parent, and the clerk's role has the manager's role as
            // parent.
            int parent = 0;
            foreach (int personID in people)
            {
                // The role code includes the person id, so the codes stay distinct within the
                // company.
                var role = manager.AddUpdateExpenseRole(new expense_roles { code = "R" + personID, description = "Role of " + personID, active = true }, admin);
                // Day, month and year limits of 10 mean the 60 and 80 amounts used by the tests
                // exceed every limit and go to approval.
                Assert.True(manager.AddChartRole(new ChartTitlesNode { id = role.role_id, parent = parent, max_day = 10, max_month = 10, max_year = 10 }, admin));
                // The call returns the role id when the person was linked, and that is what this
                // asserts.
                Assert.Equal(role.role_id, manager.AddNewExpenseRolePerson(new person { person_id = personID }, role.role_id, admin));
                // Carries this role forward so the next person's role is created beneath it.
                parent = role.role_id;
            }
        }

        /// <summary>
        /// Creates a "TRV" category under the given company. The login's person id 1 is only a
        /// placeholder in the session; the category takes its company from the login. The method
        /// returns the category's generated id.
        /// </summary>
        static int NewCategory(int companyID)
        {
            return new ExpenseManager(new ApplicationDbContext()).AddUpdateExpenseCategory(new expense_category { code = "TRV", description = "Travel", active = true }, Login(companyID, 1)).category_id;
        }

        // An expense is saved on the web as a draft, read back, then edited and submitted
        // from the mobile app in a company without an approval chart, so it is approved at once.
        [Fact]
        public void ExpenseSavedOnWebSubmittedFromMobile()
        {
            int companyID = NewCompanyID();
            int personID = NewPerson("Claire");
            var login = Login(companyID, personID);
            var manager = new ExpenseManager(new ApplicationDbContext());
            var type = manager.AddUpdateExpenseItemType(new expense_item_type { code = "HTL", description = "Hotel", active = true }, login);

            ExpenseInfo info = NewExpense(NewCategory(companyID), type.type_id, 120.50m);
            // On success SaveExpense returns a non-null result and writes the new id back into
            // info.Header, which the next line reads.
            Assert.NotNull(manager.SaveExpense(info, login));
            int expenseID = info.Header.expense_id;
            Assert.True(expenseID > 0);
            // A fresh context reads the draft from the database, confirming that the header, the
            // status and the single line were stored.
            var draft = new ExpenseManager(new ApplicationDbContext()).getExpenseInfo(expenseID, login);
            Assert.Equal("Trip 120.50", draft.Header.title);
            // A save without a submit leaves the expense Incomplete, and the mobile view shows
            // that status as "Open".
            Assert.Equal((int)expenseStatus.Incomplete, draft.Header.status);
            Assert.Equal(120.50m, Assert.Single(draft.Details).expense_amount);

            var mobile = new ExpenseManager(new ApplicationDbContext()).Mobile_GetExpenseDetail(expenseID, personID);
            Assert.Equal("Open", mobile.expense_details.statusStr);
            Assert.Equal("Hotel", Assert.Single(mobile.expense_items).typeStr);
            // The same expense asked for by a different person id yields null, so the mobile
            // detail is limited to the expense's own person.
            Assert.Null(new ExpenseManager(new ApplicationDbContext()).Mobile_GetExpenseDetail(expenseID, personID + 1));
            // Edits the amount on the mobile model only; nothing changes in the database until the
            // submit below.
            mobile.expense_items[0].expense_amount = 130m;

            // The submit takes the person, username and license separately rather than a
            // LoginInfo, as the mobile calls do.
            var submitted = new ExpenseManager(new ApplicationDbContext()).Mobile_SubmitExpense(mobile, personID, login.username, login.license);

            Assert.Equal("Approved", submitted.expense_details.statusStr);
            // The total follows the edited line, 130 rather than the 120.50 that was saved, so the
            // submit rewrites the lines before it totals them.
            Assert.Equal(130m, submitted.expense_details.total_expense_value);
            var web = new ExpenseManager(new ApplicationDbContext()).getExpenseInfo(expenseID, login);
            Assert.Equal((int)expenseStatus.Approved, web.Header.status);
            Assert.Equal(130m, Assert.Single(web.Details).expense_amount);
        }

        // The expense a user opens on the web shows the totals stored with it, of its accountable lines only.
        [Fact]
        public void ExpenseOpenedByTheUserShowsItsStoredTotals()
        {
            int companyID = NewCompanyID();
            int personID = NewPerson("Dora");
            var login = Login(companyID, personID);
            var manager = new ExpenseManager(new ApplicationDbContext());
            var type = manager.AddUpdateExpenseItemType(new expense_item_type { code = "HTL", description = "Hotel", active = true }, login);
            ExpenseInfo info = NewExpense(NewCategory(companyID), type.type_id, 80m);
            // Adds a second accountable line of 25.50 to the helper's 80.
            info.Details.Add(new ExpenseItem { type_id = type.type_id, description = "Dinner", comments = "", expense_amount = 25.50m, expense_date = Today, is_accountable = true, invoice_code = "A", invoice_number = "2" });
            // A non-accountable line of 9 that must be left out of both totals.
            info.Details.Add(new ExpenseItem { type_id = type.type_id, description = "Minibar", comments = "", expense_amount = 9m, expense_date = Today, is_accountable = false, invoice_code = "A", invoice_number = "3" });
            Assert.NotNull(manager.SaveExpense(info, login));

            ExpenseMain header = new ExpenseManager(new ApplicationDbContext()).getExpenseInfo(info.Header.expense_id, login).Header;

            // 80 + 25.50 = 105.50. If the 9 were counted the total would be 114.50.
            Assert.Equal(105.50m, header.total_expense_value);
            // The approved total equals the claimed total while nobody has yet approved a lower
            // amount.
            Assert.Equal(105.50m, header.total_approved_value);
        }

        // Through ExpenseManager, a query, an insert with a database-generated key, an
        // update and a delete round-trip through ApplicationDbContext on PostgreSQL.
        [Fact]
        public void ExpenseItemTypeInsertedQueriedUpdatedAndDeleted()
        {
            int companyID = NewCompanyID();
            // Person 7 has no row; the tests only need the id inside the session.
            var login = Login(companyID, 7);
            var manager = new ExpenseManager(new ApplicationDbContext());

            var added = manager.AddUpdateExpenseItemType(new expense_item_type { code = "TAX", description = "Taxi", active = true, price_limit = 50 }, login);
            // A positive id shows the database generated the key and the insert wrote it back into
            // the returned entity.
            Assert.True(added.type_id > 0);

            // Because the company id is new, Single only succeeds if the company has exactly this
            // one type. It also shows that price_limit 50 came back as 50m.
            var read = Assert.Single(new ExpenseManager(new ApplicationDbContext()).getExpenseItemTypes(companyID));
            Assert.Equal(added.type_id, read.type_id);
            Assert.Equal(50m, read.price_limit);

            read.description = "Taxi and bus";
            // Passing an entity that already has an id updates it rather than inserting a second
            // row; the Single on the next line would fail if a copy had been added.
            Assert.NotNull(new ExpenseManager(new ApplicationDbContext()).AddUpdateExpenseItemType(read, login));
            Assert.Equal("Taxi and bus", Assert.Single(new ExpenseManager(new ApplicationDbContext()).getExpenseItemTypes(companyID)).description);

            // deleteExpenseItemType takes no login, so the call is made inside a SignedIn scope
            // for the owner. It returns 1 for the one row removed.
            using (new InfraTests.SignedIn(login))
                Assert.Equal(1, new ExpenseManager(new ApplicationDbContext()).deleteExpenseItemType(read));
            Assert.Empty(new ExpenseManager(new ApplicationDbContext()).getExpenseItemTypes(companyID));
        }

        // A user of a second company deleting by another company's ids removes nothing; the owner still deletes its own.
        [Fact]
        public void ExpenseTypesCategoriesAndGroupsDeletedOnlyByTheirOwnCompany()
        {
            int owner = NewCompanyID();
            var login = Login(owner, 7);
            var item = new ExpenseManager(new ApplicationDbContext()).AddUpdateExpenseItemType(new expense_item_type { code = "TAX", description = "Taxi", active = true }, login);
            var payment = new ExpenseManager(new ApplicationDbContext()).AddUpdateExpensePaymentType(new expense_payment_type { code = "CSH", description = "Cash", active = true }, login);
            var category = new ExpenseManager(new ApplicationDbContext()).AddUpdateExpenseCategory(new expense_category { code = "TRV", description = "Travel", active = true }, login);
            var group = new ExpenseManager(new ApplicationDbContext()).AddUpdateExpenseItemGroupA(new ExpenseItemGroup { code = "PRJ", description = "Project", active = true }, login);

            // The caller is signed in as a user of a different, new company while passing the
            // owner's entities with their ids.
            using (new InfraTests.SignedIn(Login(NewCompanyID(), 8)))
            {
                // Each delete from the wrong company reports 0 rows removed.
                Assert.Equal(0, new ExpenseManager(new ApplicationDbContext()).deleteExpenseItemType(item));
                Assert.Equal(0, new ExpenseManager(new ApplicationDbContext()).deleteExpensePaymentType(payment));
                Assert.Equal(0, new ExpenseManager(new ApplicationDbContext()).deleteExpenseCategory(category));
                Assert.Equal(0, new ExpenseManager(new ApplicationDbContext()).deleteExpenseItemGroupA(group));
            }
            // A direct query confirms that all four rows survived the foreign deletes.
            using (var db = new ApplicationDbContext())
            {
                Assert.True(db.expense_item_type.Any(o => o.type_id == item.type_id));
                Assert.True(db.expense_payment_type.Any(o => o.type_id == payment.type_id));
                Assert.True(db.expense_category.Any(o => o.category_id == category.category_id));
                Assert.True(db.expense_item_group_a.Any(o => o.group_id == group.group_id));
            }

            // Signed in as the owner, each of the four deletes removes exactly one row.
            using (new InfraTests.SignedIn(login))
            {
                Assert.Equal(1, new ExpenseManager(new ApplicationDbContext()).deleteExpenseItemType(item));
                Assert.Equal(1, new ExpenseManager(new ApplicationDbContext()).deleteExpensePaymentType(payment));
                Assert.Equal(1, new ExpenseManager(new ApplicationDbContext()).deleteExpenseCategory(category));
                Assert.Equal(1, new ExpenseManager(new ApplicationDbContext()).deleteExpenseItemGroupA(group));
            }
        }

        // An expense attachment is found by its item and code only in the company that owns it.
        [Fact]
        public void ExpenseAttachmentFoundOnlyInItsOwnCompany()
        {
            // itemID is only a random number used as an expense item id; no expense item row is
            // created for it. Each run's random values keep it apart from other data.
            int owner = NewCompanyID(), other = NewCompanyID(), itemID = NewCompanyID();
            // A random 32-character hex code, so the lookup can match only this attachment.
            string code = Guid.NewGuid().ToString("N");
            using (var db = new ApplicationDbContext())
            {
                // Inserted directly into the table so the test depends only on the lookup, not on
                // any upload path.
                db.expense_attachment.Add(new expense_attachment { company_id = owner, expense_item_id = itemID, urlcode = code, filename = "receipt", extension = "pdf", active = true, create_date = DateTime.Now, last_update = DateTime.Now });
                db.SaveChanges();
            }

            // The same item id and code under another company's login give null.
            Assert.Null(new ExpenseManager(new ApplicationDbContext()).getExpenseAttachment(itemID, code, Login(other, 7)));
            Assert.Equal("receipt", new ExpenseManager(new ApplicationDbContext()).getExpenseAttachment(itemID, code, Login(owner, 7)).filename);
        }

        // An expense file updated under its current code gets a new version and code; an update
        // under the outdated code finds no file and changes nothing.
        [Fact]
        public void ExpenseFileUpdatedOnlyUnderItsCurrentCode()
        {
            var login = Login(NewCompanyID(), 7);
            // A one-byte stream is enough. The returned record carries the file id and the code
            // under which it can be updated.
            var added = new ExpenseManager(new ApplicationDbContext()).addExpenseFile(new System.IO.MemoryStream(new byte[] { 1 }), "receipt.pdf", login);
            // Updating under the code returned by the add succeeds; the result has version 2 and a
            // new code.
            var updated = new ExpenseManager(new ApplicationDbContext()).updateExpenseFile(new System.IO.MemoryStream(new byte[] { 2 }), "receipt2.pdf", added.file_id, added.urlcode, login);

            Assert.Equal(2, updated.version);
            // The add's code is outdated after the first update, so this second update finds no
            // file and returns null.
            Assert.Null(new ExpenseManager(new ApplicationDbContext()).updateExpenseFile(new System.IO.MemoryStream(new byte[] { 3 }), "receipt3.pdf", added.file_id, added.urlcode, login));
            // Reading under the current code still gives receipt2.pdf, proving the failed update
            // changed nothing.
            Assert.Equal("receipt2.pdf", new ExpenseManager(new ApplicationDbContext()).getExpenseFile(added.file_id, updated.urlcode).filename);
        }

        // Rule: with a chart, a submitted expense waits on the requester's superior; the first
        // approval hands it on to the next role up, whose approval closes it as approved.
        [Fact]
        public void ExpenseApprovalChain_PassesUpTheRolesUntilApproved()
        {
            int companyID = NewCompanyID();
            int boss = NewPerson("Boss"), manager = NewPerson("Manager"), clerk = NewPerson("Clerk");
            // The chart has the boss at the top, the manager under the boss and the clerk under
            // the manager, each with limits of 10, so the clerk's 80 needs approval.
            NewExpenseChart(companyID, boss, manager, clerk);
            var login = Login(companyID, clerk);
            var expenses = new ExpenseManager(new ApplicationDbContext());
            var type = expenses.AddUpdateExpenseItemType(new expense_item_type { code = "FUE", description = "Fuel", active = true }, login);

            ExpenseInfo info = NewExpense(NewCategory(companyID), type.type_id, 80m);
            // SubmitExpense saves and submits in one call and fills in the expense id just as
            // SaveExpense does.
            Assert.True(expenses.SubmitExpense(info, login).success);
            int expenseID = info.Header.expense_id;
            // While approvals are outstanding the expense stays in FinancialReview.
            Assert.Equal((int)expenseStatus.FinancialReview, new ExpenseManager(new ApplicationDbContext()).getExpenseHeader(expenseID).status);
            // Only the clerk's direct superior has it pending at first; the boss has nothing
            // pending yet.
            Assert.Equal(1, new ExpenseManager(new ApplicationDbContext()).Mobile_GetExpenseApprovalsCount(manager, companyID, "Pending"));
            Assert.Equal(0, new ExpenseManager(new ApplicationDbContext()).Mobile_GetExpenseApprovalsCount(boss, companyID, "Pending"));

            // The boss's step is not reached yet, so the boss cannot answer.
            Assert.Null(new ExpenseManager(new ApplicationDbContext()).SubmitApproval(new ExpenseApproval { id = expenseID, response = true, comments = "early" }, Login(companyID, boss)));

            // The manager approves the step that is waiting on the manager.
            var first = new ExpenseManager(new ApplicationDbContext()).SubmitApproval(new ExpenseApproval { id = expenseID, response = true, comments = "fine" }, Login(companyID, manager));
            Assert.True(first.response);
            // One approval of two does not close the expense.
            Assert.Equal((int)expenseStatus.FinancialReview, new ExpenseManager(new ApplicationDbContext()).getExpenseHeader(expenseID).status);
            // The manager's step now counts under "Approved", and the boss's step has become
            // pending.
            Assert.Equal(1, new ExpenseManager(new ApplicationDbContext()).Mobile_GetExpenseApprovalsCount(manager, companyID, "Approved"));
            Assert.Equal(1, new ExpenseManager(new ApplicationDbContext()).Mobile_GetExpenseApprovalsCount(boss, companyID, "Pending"));

            // The approval from the top of the chart closes the expense.
            Assert.NotNull(new ExpenseManager(new ApplicationDbContext()).SubmitApproval(new ExpenseApproval { id = expenseID, response = true, comments = "ok" }, Login(companyID, boss)));
            var header = new ExpenseManager(new ApplicationDbContext()).getExpenseHeader(expenseID);
            Assert.Equal((int)expenseStatus.Approved, header.status);
            // The approval details seen by the boss show the closed folder, the boss's own comment
            // and the single line's amount.
            var details = new ExpenseManager(new ApplicationDbContext()).Mobile_GetApprovalDetailsVM(boss, expenseID);
            Assert.Equal("Approved", details.approval.folder);
            Assert.Equal("ok", details.approval.approval_comments);
            Assert.Equal(80m, Assert.Single(details.items).amount);
        }

        // Rule: a person's first expense within the role's limits is counted once against the
        // month limit, so it needs no approval.
        [Fact]
        public void ExpenseFirstWithinLimits_IsApprovedAtOnce()
        {
            int companyID = NewCompanyID();
            var login = Login(companyID, NewPerson("Clerk"));
            var expenses = new ExpenseManager(new ApplicationDbContext());
            var role = expenses.AddUpdateExpenseRole(new expense_roles { code = "R", description = "Clerks", active = true }, login);
            // A single role whose parent is left unset, with limits that 80 fits under: 80 is at
            // most the day limit of 100, the month limit of 100 and the year limit of 1000.
            Assert.True(expenses.AddChartRole(new ChartTitlesNode { id = role.role_id, max_day = 100, max_month = 100, max_year = 1000 }, login));
            // The return value is not checked here, unlike in NewExpenseChart.
            expenses.AddNewExpenseRolePerson(new person { person_id = login.person_id }, role.role_id, login);
            var type = expenses.AddUpdateExpenseItemType(new expense_item_type { code = "FUE", description = "Fuel", active = true }, login);

            ExpenseInfo info = NewExpense(NewCategory(companyID), type.type_id, 80m);
            // The result is not asserted; the stored status below is the only check.
            expenses.SubmitExpense(info, login);

            Assert.Equal((int)expenseStatus.Approved, new ExpenseManager(new ApplicationDbContext()).getExpenseHeader(info.Header.expense_id).status);
        }

        // Rule: a rejection closes the expense as cancelled, and the approver's lower approved
        // amount for a line is kept.
        [Fact]
        public void ExpenseApproval_RejectionCancelsAndKeepsApprovedAmounts()
        {
            int companyID = NewCompanyID();
            int manager = NewPerson("Manager"), clerk = NewPerson("Clerk");
            // A two-level chart with the manager above the clerk; 60 exceeds the clerk's limits of
            // 10, so the expense waits on the manager.
            NewExpenseChart(companyID, manager, clerk);
            var login = Login(companyID, clerk);
            var expenses = new ExpenseManager(new ApplicationDbContext());
            var type = expenses.AddUpdateExpenseItemType(new expense_item_type { code = "MEA", description = "Meals", active = true }, login);
            ExpenseInfo info = NewExpense(NewCategory(companyID), type.type_id, 60m);
            Assert.True(expenses.SubmitExpense(info, login).success);
            int expenseID = info.Header.expense_id;
            // Reads the stored line back so that it carries its database id into the approval.
            var line = new ExpenseManager(new ApplicationDbContext()).getExpenseItems(expenseID, clerk, companyID).Single();
            // The approver lowers the line from the claimed 60 to 40.
            line.expense_amount_approved = 40m;

            string mail;
            // This overload takes the company, person and username separately and returns the
            // notification text through mail, which the next lines inspect.
            var answer = new ExpenseManager(new ApplicationDbContext()).SubmitApproval(new ExpenseApproval { id = expenseID, response = false, comments = "too much", items = new List<ExpenseItem> { line } }, companyID, manager, "manager", out mail);

            Assert.False(answer.response);
            Assert.Contains("has been rejected", mail);
            var header = new ExpenseManager(new ApplicationDbContext()).getExpenseHeader(expenseID);
            Assert.Equal((int)expenseStatus.Cancelled, header.status);
            // The approved total is the 40 the approver set, not the claimed 60, even though the
            // answer was a rejection.
            Assert.Equal(40m, header.total_approved_value);
            // A cancelled expense can no longer be answered, even by its approver, so a later
            // approval gets null.
            Assert.Null(new ExpenseManager(new ApplicationDbContext()).SubmitApproval(new ExpenseApproval { id = expenseID, response = true }, Login(companyID, manager)));
        }

        // Rule: with the month-limit warning on, a line over its type's monthly limit stops
        // the save and is reported instead.
        [Fact]
        public void ExpenseOverMonthLimit_IsReportedAndNotSaved()
        {
            int companyID = NewCompanyID();
            var login = Login(companyID, NewPerson("Clerk"));
            var manager = new ExpenseManager(new ApplicationDbContext());
            // The type allows 100 a month, and month_limit_action 1 is the setting under which
            // this test expects the save to be stopped.
            var type = manager.AddUpdateExpenseItemType(new expense_item_type { code = "PHN", description = "Phone", active = true, price_month_limit = 100, month_limit_action = 1 }, login);

            ExpenseInfo info = NewExpense(NewCategory(companyID), type.type_id, 150m);
            // Without this flag the month limit is not checked on save.
            info.EnableMonthLimitWarning = true;
            var result = manager.SaveExpense(info, login);

            // The one line of 150 exceeds 100, so one entry is reported with the type and the
            // month's total.
            var over = Assert.Single(result.MonthExpenseTypeOverLimit);
            Assert.Equal(type.type_id, over.expense_type);
            Assert.Equal(150m, over.total);
            // The header id is still 0, so nothing was written back and no insert took place.
            Assert.Equal(0, info.Header.expense_id);
            using (var db = new ApplicationDbContext())
            {
                // A direct query confirms the company has no expense rows at all.
                Assert.False(db.expense.Any(e => e.company_id == companyID));
            }
        }

        /// <summary>
        /// Builds an unsaved request open from today until a week from today, with one item of 10
        /// boxes at a target cost of "4.50". Costs and dates are strings, as the request model
        /// takes them.
        /// </summary>
        static QuoteRequestInfo NewRequest(string descr)
        {
            string inAWeek = DateTime.Now.AddDays(7).ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            return new QuoteRequestInfo
            {
                Header = new QuoteRequest
                {
                    quote_descr = descr, comments = "", datefrom = Today, dateto = inAWeek, timefrom = "08:00", timeto = "18:00",
                    delivery_date = inAWeek, deliverycostin = "0", extrarules = new List<string>(), visiblebestoffer = 1, visiblemaxcost = 1
                },
                Items = new List<QuoteRequestItem>
                {
                    new QuoteRequestItem { product_id = 11, product_descr = "Paper A4", category_id = 2, category_descr = "Office", uom_id = 1, uom_descr = "box", qty = 10, target_cost = "4.50", source_id = 1 }
                }
            };
        }

        // A request is saved with its items and read back; a supplier company offers for it
        // and sees its offer against the request's items.
        [Fact]
        public void QuoteRequestSavedAndOfferedBySupplier()
        {
            // Real company rows, since the offer and request views read company data.
            int buyer = NewCompany("Buyer Ltd"), supplier = NewCompany("Seller Ltd");
            var buyerLogin = Login(buyer, NewPerson("Buyer"));
            var supplierLogin = Login(supplier, NewPerson("Seller"));

            // SaveQuoteRequest returns the new request's id.
            int quoteID = new QuoteRequestManager(new ApplicationDbContext()).SaveQuoteRequest(NewRequest("Paper for Q1"), buyerLogin);
            Assert.True(quoteID > 0);

            var reader = new QuoteRequestManager(new ApplicationDbContext());
            var header = reader.getRequest(quoteID, buyerLogin);
            Assert.Equal("Paper for Q1", header.quote_descr);
            // A freshly saved request has status 1.
            Assert.Equal(1, header.status);
            var item = Assert.Single(reader.getRequestItems(quoteID, buyerLogin));
            Assert.Equal("4.50", item.target_cost);

            // The offer points at the request through the request id as a string, and each line
            // points at the request item it answers through quote_item_id.
            var offer = new RunningRequestInfo
            {
                runningRequest = new RunningRequestMain { quote_id = quoteID.ToString(), offer_comments = "best price", offer_deliverycost = "5", offer_Deliverydate = Today, offer_expiredate = Today },
                runningRequestItems = new List<RunningRequestItem>
                {
                    new RunningRequestItem { quote_item_id = item.request_item_id, itemIsOffered = 1, offer_price = "4.20", offer_productDescr = "Paper A4 80g", offer_itemGroup = "2", offer_itemGroupdescr = "Office", offer_product_id = 11, offer_source_id = "1", offer_QTY = "10", offer_UOM = "1", offer_expire_date = Today, deliverydate = Today, deliverycost = "0" }
                }
            };
            // The third argument sets the offer's status; Submitted comes back described as
            // "Submitted".
            var saved = new QuoteRequestManager(new ApplicationDbContext()).SaveOffer(offer, supplierLogin, (int)eOfferStatus.Submitted);
            Assert.NotNull(saved);
            Assert.Equal("Submitted", saved.runningRequest.offer_status_descr);
            // As the only offer it is in the top ranking.
            Assert.Equal(1, saved.runningRequest.isInTopRanking);

            // Read back as the supplier sees it, with its own offer next to the request's items.
            var seen = new QuoteRequestManager(new ApplicationDbContext()).GetRunningRequestOfferAndItems(supplierLogin, quoteID);
            Assert.Equal("best price", seen.quoteOffer.comments);
            Assert.Equal((int)eOfferStatus.Submitted, seen.quoteOffer.status);
            var line = Assert.Single(seen.runningRequestItems);
            Assert.Equal(1, line.itemIsOffered);
            Assert.Equal("4.20", line.offer_price);
            // The best offer price is the supplier's own 4.20, because there is no other offer.
            Assert.Equal("4.20", line.best_offer_item_price);
            // maxCpUOM shows the request item's target cost of 4.50.
            Assert.Equal("4.50", line.maxCpUOM);
        }

        // The request grids: a company's requests of a folder are listed with their requestor and offer count, and
        // their delivery's city, state and country in the caller's language, else English, else as stored; another
        // company's not; the running requests grid lists another company's running request, not the company's own.
        [Fact]
        public void RequestGridsListTheirCompanysRequests()
        {
            int buyer = NewCompany("Buyer Ltd"), other = NewCompany("Other Ltd");
            var buyerLogin = Login(buyer, NewPerson("Buyer"));
            var otherLogin = Login(other, NewPerson("Other"));
            // A random tag of eight hex characters lets the running-requests search, a "like"
            // filter on the description, find only this test's requests.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            int pens, ink, lamps;
            using (var db = new ApplicationDbContext())
            {
                // Replaces the in-memory usernames from Login with the stored ones before the
                // requests are saved under them.
                buyerLogin.username = db.person.Find(buyerLogin.person_id).username;
                otherLogin.username = db.person.Find(otherLogin.person_id).username;
                // All three saves share one context; the status and delivery changes below are
                // saved with the single SaveChanges at the end.
                pens = new QuoteRequestManager(db).SaveQuoteRequest(NewRequest(tag + " pens"), buyerLogin);
                ink = new QuoteRequestManager(db).SaveQuoteRequest(NewRequest(tag + " ink"), buyerLogin);
                lamps = new QuoteRequestManager(db).SaveQuoteRequest(NewRequest(tag + " lamps"), otherLogin);
                // Status 10 is set directly for ink and lamps and left at 1 for pens. The running
                // grid then lists the other company's lamps but not the buyer's own ink.
                db.quote_request.Find(ink).status = 10;
                db.quote_request.Find(lamps).status = 10;
                // One offer from the other company on pens, so pens shows an offer count of 1 and
                // ink shows 0.
                db.quote_offer.Add(new quote_offer { quote_id = pens, company_id = other, status = (int)eOfferStatus.Submitted });
                // Raw inserts of one city, one state and one country, each returning its generated
                // id, in the order city, state, country.
                int[] place = new[] { "sys_city (city_description) values ('Athens') returning city_id", "sys_state (state_description) values ('Attica') returning state_id", "sys_country (country_description) values ('Greece') returning country_id" }.Select(row => db.Database.SqlQuery<int>("insert into " + row).Single()).ToArray();
                // The city gets Greek and English names, the state only an English name, and the
                // country none. This covers each step of the language fallback.
                db.Database.ExecuteSqlCommand("insert into sys_city_translation values (@p0, 'el', 'Αθήνα'), (@p0, 'en', 'Athens (en)'); insert into sys_state_translation values (@p1, 'en', 'Attica (en)')", place[0], place[1]);
                // The delivery address for pens points at the new city, state and country and
                // belongs to the buyer's company.
                db.quote_request.Find(pens).delivery_id = db.Database.SqlQuery<int>("insert into company_addresses (company_id, address, postcode, city_id, state_id, country_id) values (@p0, 'Odos 1', '10431', @p1, @p2, @p3) returning address_id", buyer, place[0], place[1], place[2]).Single();
                db.SaveChanges();
            }
            // The grid searches take the signed-in web user into account, so the buyer is signed
            // in before the searches.
            WebRequest.SignIn(buyerLogin.person_id, buyer);
            // With "el" as the language, the city shows its Greek name, the state falls back to
            // "Attica (en)", and the country keeps its stored "Greece".
            buyerLogin.language = "el";
            // Builds a one-filter query on page 1 with 10 rows: the folder filter compares with
            // "equals" and every other field with "like".
            Func<string, string, PagingQuery> paging = (key, value) => new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode> { new Binarytree.Data.Extenders.FilterNode(value, key, key == "folder" ? "equals" : "like") }, sortField = "", sortOrder = "", pageIndex = "1", pageSize = "10" };

            // The searches return untyped objects, so their properties are read through reflection
            // below.
            object mine = new SearchEngine(new ApplicationDbContext()).SearchRequests(buyerLogin, paging("folder", "1"));
            object running = new SearchEngine(new ApplicationDbContext()).SearchRunningRequests(buyerLogin, paging("quote_descr", tag));

            // quote_id is a string, so the rows are ordered by its parsed number to make the
            // expected order stable.
            var rows = ((List<SearchRequest>)mine.GetType().GetProperty("data").GetValue(mine)).OrderBy(r => int.Parse(r.quote_id));
            // The requestor is the person's first and last name; pens comes first with 1 offer and
            // ink with 0. The other company's lamps is not in the list.
            Assert.Equal(new[] { pens + " Buyer Tester 1", ink + " Buyer Tester 0" }, rows.Select(r => r.quote_id + " " + r.requestor + " " + r.offers_count));
            Assert.Equal("[ Buyer Ltd ]   Odos 1, 10431, Αθήνα, Attica (en), Greece", rows.First().deliverydescr);
            // The count property agrees with the two listed rows.
            Assert.Equal(2, (int)mine.GetType().GetProperty("count").GetValue(mine));
            // The running grid exposes its rows under "content", not "data".
            var seen = Assert.Single((List<SearchRequest>)running.GetType().GetProperty("content").GetValue(running));
            Assert.Equal(lamps + " Other Tester", seen.quote_id + " " + seen.requestor);
        }

        // A request made a template stays where it was; its new copy goes to the templates' folder (500).
        [Fact]
        public void TemplateOfARequestIsANewCopyInTheTemplatesFolder()
        {
            var buyerLogin = Login(NewCompany("Buyer Ltd"), NewPerson("Buyer"));
            int quoteID = new QuoteRequestManager(new ApplicationDbContext()).SaveQuoteRequest(NewRequest("Chairs"), buyerLogin);

            // templateRequest returns the id of the new copy.
            int template = new QuoteRequestManager(new ApplicationDbContext()).templateRequest(quoteID, buyerLogin);

            using (var db = new ApplicationDbContext())
            {
                // The original request stays in folder 1, where saved requests start.
                Assert.Equal(1, db.quote_request.Find(quoteID).folder);
                Assert.Equal(500, db.quote_request.Find(template).folder);
            }
        }

        // Deleting a request takes it with its offers only when the deleting company owns it.
        [Fact]
        public void RequestDeletedOnlyByItsOwnCompany()
        {
            int buyer = NewCompany("Buyer Ltd"), other = NewCompany("Other Ltd");
            var buyerLogin = Login(buyer, NewPerson("Buyer"));
            int quoteID = new QuoteRequestManager(new ApplicationDbContext()).SaveQuoteRequest(NewRequest("Desks"), buyerLogin);
            using (var db = new ApplicationDbContext())
            {
                // An offer from another company that should be removed along with the request.
                db.quote_offer.Add(new quote_offer { quote_id = quoteID, company_id = other, status = (int)eOfferStatus.Submitted });
                db.SaveChanges();
            }
            // deleteRequest identifies the request only by the quote id string.
            var request = new SearchRequest { quote_id = quoteID.ToString() };

            // The return value of the foreign delete is not checked; the queries below show that
            // nothing was removed.
            new QuoteRequestManager(new ApplicationDbContext()).deleteRequest(request, Login(other, NewPerson("Other")));
            using (var db = new ApplicationDbContext())
            {
                Assert.True(db.quote_request.Any(q => q.quote_id == quoteID));
                Assert.True(db.quote_offer.Any(o => o.quote_id == quoteID));
            }

            // The owner's delete returns 1 and removes both the request and its offer.
            Assert.Equal(1, new QuoteRequestManager(new ApplicationDbContext()).deleteRequest(request, buyerLogin));
            using (var db = new ApplicationDbContext())
            {
                Assert.False(db.quote_request.Any(q => q.quote_id == quoteID));
                Assert.False(db.quote_offer.Any(o => o.quote_id == quoteID));
            }
        }

        // Rule: a request submitted in a company with a titles chart waits on the superior's
        // title; the superior's rejection cancels it, and only the waiting title may answer.
        [Fact]
        public void QuoteRequestApproval_RejectionCancelsRequest()
        {
            int companyID = NewCompanyID();
            int boss = NewPerson("Boss"), buyer = NewPerson("Buyer");
            // Titles are created through the administration manager, while the chart and the title
            // holders are inserted directly below.
            var admin = new AdmininistrationManager(new ApplicationDbContext());
            int bossTitle = admin.AddUpdateTitle(new company_titles { code = "B", description = "Boss", active = true }, Login(companyID, boss)).title_id;
            int buyerTitle = admin.AddUpdateTitle(new company_titles { code = "P", description = "Purchaser", active = true }, Login(companyID, boss)).title_id;
            using (var db = new ApplicationDbContext())
            {
                // The boss's title is at the top with limits high enough never to need approval;
                // the buyer's title sits under it with limits of 10, which the request's 45
                // exceeds.
                db.company_titles_chart.Add(new company_titles_chart { company_id = companyID, title_id = bossTitle, parent_id = 0, max_day = 100000, max_month = 100000, max_year = 100000, last_update = "", last_user = "" });
                db.company_titles_chart.Add(new company_titles_chart { company_id = companyID, title_id = buyerTitle, parent_id = bossTitle, max_day = 10, max_month = 10, max_year = 10, last_update = "", last_user = "" });
                db.company_titles_people.Add(new company_titles_people { company = companyID, title_id = bossTitle, person_id = boss });
                db.company_titles_people.Add(new company_titles_people { company = companyID, title_id = buyerTitle, person_id = buyer });
                db.SaveChanges();
            }
            var buyerLogin = Login(companyID, buyer);
            int quoteID = new QuoteRequestManager(new ApplicationDbContext()).SaveQuoteRequest(NewRequest("Chairs"), buyerLogin);

            // submitRequest returns the request id when it succeeds.
            Assert.Equal(quoteID, new QuoteRequestManager(new ApplicationDbContext()).submitRequest(quoteID, buyerLogin));
            // After the submit the stored status is 3 and the boss has one pending approval.
            Assert.Equal(3, new QuoteRequestManager(new ApplicationDbContext()).getRequest(quoteID, buyerLogin).status);
            var approvals = new ApprovalsManager(new ApplicationDbContext());
            Assert.Equal(1, approvals.Mobile_GetApprovalsCount(boss, companyID, "Pending"));
            // The buyer cannot answer the buyer's own request; only the waiting title can, so this
            // gets null.
            Assert.Null(approvals.SubmitApproval(new Approval { id = quoteID, response = true, comments = "mine" }, buyerLogin));

            var answer = new ApprovalsManager(new ApplicationDbContext()).SubmitApproval(new Approval { id = quoteID, response = false, comments = "not now" }, Login(companyID, boss));

            Assert.False(answer.response);
            var request = new QuoteRequestManager(new ApplicationDbContext()).getRequest(quoteID, buyerLogin);
            // The rejection sets both the status and the folder to 50.
            Assert.Equal(50, request.status);
            Assert.Equal(50, request.folder);
            Assert.Equal(1, new ApprovalsManager(new ApplicationDbContext()).Mobile_GetApprovalsCount(boss, companyID, "Disapproved"));
            // A rejected request cannot be turned back into a draft; the call returns -1.
            Assert.Equal(-1, new QuoteRequestManager(new ApplicationDbContext()).setQuoteRequestDraft(quoteID, buyerLogin));
        }

        // Rule: a person's first request, with no stored totals yet, is counted once against the month limit:
        // 45 under a limit of 60 needs no approval and is ready for publish.
        [Fact]
        public void QuoteRequestApproval_FirstRequestWithinMonthLimitNeedsNoApproval()
        {
            int companyID = NewCompanyID();
            int buyer = NewPerson("Buyer");
            var buyerLogin = Login(companyID, buyer);
            int buyerTitle = new AdmininistrationManager(new ApplicationDbContext()).AddUpdateTitle(new company_titles { code = "P", description = "Purchaser", active = true }, buyerLogin).title_id;
            using (var db = new ApplicationDbContext())
            {
                // A single top-level title with a month limit of 60 and a day limit of 100.
                db.company_titles_chart.Add(new company_titles_chart { company_id = companyID, title_id = buyerTitle, parent_id = 0, max_day = 100, max_month = 60, max_year = 1000, last_update = "", last_user = "" });
                db.company_titles_people.Add(new company_titles_people { company = companyID, title_id = buyerTitle, person_id = buyer });
                db.SaveChanges();
            }
            int quoteID = new QuoteRequestManager(new ApplicationDbContext()).SaveQuoteRequest(NewRequest("Paper"), buyerLogin);

            // The 45 is the single item's quantity of 10 times its target cost of 4.50, which fits
            // under both the month limit of 60 and the day limit of 100.
            Assert.Equal(quoteID, new QuoteRequestManager(new ApplicationDbContext()).submitRequest(quoteID, buyerLogin));
            // With no approval needed, the submit leaves status 4 rather than the 3 seen when a
            // superior must approve.
            Assert.Equal(4, new QuoteRequestManager(new ApplicationDbContext()).getRequest(quoteID, buyerLogin).status);
        }
    }
}
