/*
 * Exercises CompanyManager, PersonManager, listManager, SearchEngine, SPIFService and
 * AdmininistrationManager against the shared database, building companies, stores, people and
 * lists the way the web site does. Each test takes a fresh company id from NewCompanyID, and often
 * uses the next id as "another company". Queries filtered by company then see only the test's own
 * rows. Login gives a LoginInfo for a company. NewStore and NewCompanyUser insert stores and users
 * directly, with raw SQL or EF, bypassing the managers under test. Where a manager is called
 * without a login, the test signs in first through WebRequest.SignIn or InfraTests.SignedIn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.POCOs.Company;
using Xunit;

namespace SELMELIN.Data.Tests
{
    // The company, its stores, people and lists, through the managers as the web site builds them.
    public class CompanyTests
    {
        static int NewCompanyID()
        {
            // Seeding from a new Guid's hash lets two calls in the same moment still differ.
            // Next(1, 99999999) gives 900000001 to 999999998, so id + 1 stays a valid int and is
            // almost never another test's company.
            return 900000000 + new Random(Guid.NewGuid().GetHashCode()).Next(1, 99999999);
        }

        static LoginInfo Login(int companyID)
        {
            // The person id follows from the company id: 912345678 % 100000 + 1 = 45679. The same
            // company always gives the same login.
            return new LoginInfo { company = companyID, person_id = companyID % 100000 + 1, username = "partb" + companyID, language = "en" };
        }

        static int NewStore(int companyID, string code)
        {
            // The store row is inserted active, and its generated store_id comes back through the
            // returning clause.
            return new ApplicationDbContext().Database.SqlQuery<int>("insert into company_stores (company_id, store_code, active) values (@p0, @p1, true) returning store_id", companyID, code).Single();
        }

        // A store area is added, renamed, and read back for its company.
        [Fact]
        public void CompanyManager_AddsUpdatesAndReadsStoreArea()
        {
            // area_code carries the company id, so it is unique across runs.
            int companyID = NewCompanyID();
            var manager = new CompanyManager(new ApplicationDbContext());

            // The area is passed without an id or company, so its company can only come from the
            // login.
            var added = manager.AddUpdateCompanyStoreArea(new CompanyStoreArea { area_code = "N" + companyID, description = "North", comment = "first" }, Login(companyID));
            Assert.NotNull(added);
            Assert.True(added.store_area_id > 0);

            // The same object, now holding its generated id, is saved again, so this second call
            // is an update and not a second row.
            added.description = "North and East";
            Assert.NotNull(manager.AddUpdateCompanyStoreArea(added, Login(companyID)));

            var areas = manager.getCompanyStoreAreaByCompanyID(companyID);
            // Assert.Single proves the update changed the first row and did not add another.
            var area = Assert.Single(areas);
            Assert.Equal(added.store_area_id, area.store_area_id);
            Assert.Equal("North and East", area.description);
            Assert.Equal("N" + companyID, area.area_code);
            Assert.Equal(companyID, area.company_id);
        }

        // Each company's financial info is stored under the company's id and read back for it; a second save
        // changes the company's row in place.
        [Fact]
        public void CompanyFinancialInfoIsKeptUnderTheCompanysId()
        {
            // Both companies are made by raw SQL with fixed filler values for the other columns.
            // UpdateCompanySettings then has existing company rows to work on.
            var companies = new[] { new company { company_id = NewCompanyID(), name = "Alpha" }, new company { company_id = NewCompanyID(), name = "Beta" } };
            using (var db = new ApplicationDbContext())
            {
                foreach (company c in companies)
                    db.Database.ExecuteSqlCommand("insert into company (company_id, name, parent_id, primeaddress, create_date, create_time, verified, verified_date, verified_time, active, country_id, create_user, industry, is_public, primary_contact, last_update, last_user) values (@p0, @p1, 0, 0, now(), localtime, 1, now(), localtime, 1, 0, 0, 0, false, 0, now(), 0)", c.company_id, c.name);
            }
            // Each settings object holds empty address, certification and business type lists.
            // Only the financial info (a duns number and 1990) varies, so that is all the saves
            // change.
            Func<company, string, companySettings> settings = (c, duns) => new companySettings { company = c, companyAddresses = new System.Collections.Generic.List<company_addresses>(), company_certifications = new System.Collections.Generic.List<company_custom_certification>(), company_custom_certifications = new System.Collections.Generic.List<company_custom_certification>(), company_business_types = new System.Collections.Generic.List<CompanyBusinessType>(), company_financial_info = new company_financial_info { duns_number = duns, year_founded = 1990 } };

            Assert.NotNull(new CompanyManager(new ApplicationDbContext()).UpdateCompanySettings(companies[0].company_id, settings(companies[0], "D-A")));
            Assert.NotNull(new CompanyManager(new ApplicationDbContext()).UpdateCompanySettings(companies[1].company_id, settings(companies[1], "D-B")));
            // The third save updates the first company again. The reads below expect "D-A2" there
            // and the second company still at "D-B", so the update hit only its own row.
            Assert.NotNull(new CompanyManager(new ApplicationDbContext()).UpdateCompanySettings(companies[0].company_id, settings(companies[0], "D-A2")));

            var manager = new CompanyManager(new ApplicationDbContext());
            Assert.Equal("D-A2", manager.getCompanyFinancialInfoByID(companies[0].company_id).duns_number);
            Assert.Equal("D-B", manager.getCompanyFinancialInfoByID(companies[1].company_id).duns_number);
            Assert.Equal(1990, manager.getCompanyFinancialInfoByID(companies[1].company_id).year_founded);
        }

        // A certification the company had is taken off its settings, and the save removes it.
        [Fact]
        public void CompanySettingsSaveRemovesACertification()
        {
            // The company row is made by raw SQL, as in the financial info test above.
            var c = new company { company_id = NewCompanyID(), name = "Gamma" };
            using (var db = new ApplicationDbContext())
                db.Database.ExecuteSqlCommand("insert into company (company_id, name, parent_id, primeaddress, create_date, create_time, verified, verified_date, verified_time, active, country_id, create_user, industry, is_public, primary_contact, last_update, last_user) values (@p0, @p1, 0, 0, now(), localtime, 1, now(), localtime, 1, 0, 0, 0, false, 0, now(), 0)", c.company_id, c.name);
            // The ids go in as custom_certification_id on the settings. The check below reads them
            // back as certification_id from company_certification.
            Func<int[], companySettings> settings = certs => new companySettings { company = c, companyAddresses = new List<company_addresses>(), company_certifications = certs.Select(id => new company_custom_certification { custom_certification_id = id }).ToList(), company_custom_certifications = new List<company_custom_certification>(), company_business_types = new List<CompanyBusinessType>(), company_financial_info = new company_financial_info { duns_number = "D-C" } };

            Assert.NotNull(new CompanyManager(new ApplicationDbContext()).UpdateCompanySettings(c.company_id, settings(new[] { 7, 8 })));
            // The second save lists only 8, so certification 7 must be deleted rather than left in
            // place.
            Assert.NotNull(new CompanyManager(new ApplicationDbContext()).UpdateCompanySettings(c.company_id, settings(new[] { 8 })));

            using (var db = new ApplicationDbContext())
                Assert.Equal(new[] { 8 }, db.company_certification.Where(cc => cc.company_id == c.company_id).Select(cc => cc.certification_id).ToArray());
        }

        // The expense category pick-list shows the company's active categories only.
        [Fact]
        public void ListManager_ExpenseCategoriesOfTheCompanyActiveOnly()
        {
            // Three categories are inserted: active TRV, inactive OLD and active OTH of the next
            // company. Only TRV may be listed.
            int companyID = NewCompanyID();
            using (var db = new ApplicationDbContext())
            {
                var now = DateTime.Now;
                db.expense_category.Add(new expense_category { company_id = companyID, code = "TRV", description = "Travel", active = true, create_date = now, last_update = now });
                db.expense_category.Add(new expense_category { company_id = companyID, code = "OLD", description = "Old", active = false, create_date = now, last_update = now });
                db.expense_category.Add(new expense_category { company_id = companyID + 1, code = "OTH", description = "Other company", active = true, create_date = now, last_update = now });
                db.SaveChanges();
            }

            // ExpenseCategories takes the login, so the company comes from Login(companyID).
            var list = new listManager(new ApplicationDbContext()).ExpenseCategories(Login(companyID));

            var item = Assert.Single(list);
            Assert.Equal("TRV", item.code);
            Assert.Equal("Travel", item.description);
            // id above 0 shows the list carries the row's generated key.
            Assert.True(item.id > 0);
        }

        // The SPIF category pick-list shows the company's categories, in code order, less the deleted ones.
        [Fact]
        public void SpifCategoriesOfTheCompanyNotDeleted()
        {
            int companyID = NewCompanyID();
            // The service takes the connection string, the provider name and a context.
            var spif = new SELMELIN.Data.Services.SPIFService(System.Configuration.ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString, "Npgsql", new ApplicationDbContext());
            // Trace: B and A are saved for the company, C is saved and then deleted, and A of the
            // next company is saved. Listing by code leaves Awards then Bonus.
            spif.AddUpdateSPIFCategory(1, companyID, new SELMELIN.POCOs.SpifNew.SPIFCategory { code = "B", description = "Bonus" });
            spif.AddUpdateSPIFCategory(1, companyID, new SELMELIN.POCOs.SpifNew.SPIFCategory { code = "A", description = "Awards" });
            var dropped = spif.AddUpdateSPIFCategory(1, companyID, new SELMELIN.POCOs.SpifNew.SPIFCategory { code = "C", description = "Dropped" });
            spif.AddUpdateSPIFCategory(1, companyID + 1, new SELMELIN.POCOs.SpifNew.SPIFCategory { code = "A", description = "Other company" });
            // DeleteSPIFCategory is given the object returned by the save, which carries its
            // generated id.
            spif.DeleteSPIFCategory(1, companyID, dropped);

            var list = new listManager(new ApplicationDbContext()).SPIFCategories(companyID);

            Assert.Equal(new[] { "Awards", "Bonus" }, list.Select(c => c.text));
        }

        // The task screens' department pick-list shows the company's departments only.
        [Fact]
        public void TaskDepartmentsOfTheCompanyOnly()
        {
            int companyID = NewCompanyID();
            // One department is inserted for the company and one for the next company, both not
            // deleted, so only the company filter can drop OTH.
            using (var db = new ApplicationDbContext())
                db.Database.ExecuteSqlCommand("insert into company_department (code, description, company_id, is_deleted) values ('SAL', 'Sales', @p0, false), ('OTH', 'Other company', @p1, false)", companyID, companyID + 1);

            var list = new listManager(new ApplicationDbContext()).GetTaskDepartments(companyID);

            // Each item is shown as code and description joined, so both fields are checked at
            // once.
            Assert.Equal(new[] { "SAL Sales" }, list.Select(d => d.code + " " + d.description));
        }

        // The question template category pick-list shows the company's categories by name.
        [Fact]
        public void QuestionTemplateCategoriesOfTheCompanyByName()
        {
            int companyID = NewCompanyID();
            // Stock is inserted before Hygiene, so the expected Hygiene, Stock order comes from
            // sorting by name and not from insertion order.
            using (var db = new ApplicationDbContext())
                db.Database.ExecuteSqlCommand("insert into questionnaire_question_template_category (description, company_id) values ('Stock', @p0), ('Hygiene', @p0), ('Other company', @p1)", companyID, companyID + 1);

            var list = new listManager(new ApplicationDbContext()).QuestionnaireQuestionTemplateCategories(companyID);

            Assert.Equal(new[] { "Hygiene", "Stock" }, list.Select(c => c.description));
        }

        // The users-and-roles pick-list and dropdown of a company offer the company's roles only.
        [Fact]
        public void CompanyUsersListAndDropdownOfferTheCompanysRolesOnly()
        {
            int companyID = NewCompanyID();
            int role;
            using (var db = new ApplicationDbContext())
                role = db.Database.SqlQuery<int>("insert into company_role (company_id, description) values (@p0, 'Clerk'), (@p1, 'Other company') returning role_id", companyID, companyID + 1).First();
            var lists = new listManager(new ApplicationDbContext());

            // The full list mixes kinds of items, so only those with code "role" are kept. A
            // role's customid is "r_" followed by its id.
            Assert.Equal(new[] { "r_" + role + " Clerk" }, lists.CompanyUsers(companyID).Where(i => i.code == "role").Select(i => i.customid + " " + i.description));
            // The dropdown gives the plain role id as value and the description as text.
            Assert.Equal(new[] { role + " Clerk" }, lists.CompanyUsersDrop(companyID).Select(i => i.value + " " + i.text));
        }

        // The question type, relation type and subtype lists name each entry in the caller's language, else in English.
        [Fact]
        public void QuestionTypesAndSubtypesNamedInTheCallersLanguage()
        {
            // Company-style ids are used as type and subtype ids so they do not clash with
            // existing rows. rated and plain are two adjacent ids.
            int rated = NewCompanyID(), plain = rated + 1;
            // Only rated has a Greek name, for both its type and its subtype. plain has English
            // only, so in "el" it must fall back to its English name.
            using (var db = new ApplicationDbContext())
                db.Database.ExecuteSqlCommand(@"insert into sys_questionnaire_question_type (type_id, type_code, description, allow_for_relationships, allow_for_questions, ""order"") values (@p0, 'rated', 'rated', true, true, 1), (@p1, 'plain', 'plain', true, true, 2);
                    insert into sys_questionnaire_question_type_translation (type_id, language, type_name) values (@p0, 'en', 'Rating'), (@p0, 'el', 'Βαθμολογία'), (@p1, 'en', 'Plain');
                    insert into sys_questionnaire_question_sub_type (subtype_id, subtype_code, description, ""order"") values (@p0, 'stars', 'stars', 1), (@p1, 'bar', 'bar', 2);
                    insert into sys_questionnaire_question_subtype_translation (subtype_id, language, subtype_name) values (@p0, 'en', 'Stars'), (@p0, 'el', 'Αστέρια'), (@p1, 'en', 'Bar')", rated, plain);
            var lists = new listManager(new ApplicationDbContext());
            // The lists also hold every other type in the table, so only the two ids made here are
            // compared.
            Func<List<SELMELIN.POCOs.Generic_ListItem>, IEnumerable<string>> names = l => l.Where(i => i.id == rated || i.id == plain).Select(i => i.description);

            Assert.Equal(new[] { "Βαθμολογία", "Plain" }, names(lists.QuestionnaireQuestionTypes("el")));
            // Relation types come from the same type table, and both types allow relationships, so
            // they are expected under the same names.
            Assert.Equal(new[] { "Βαθμολογία", "Plain" }, names(lists.QuestionnaireRelationTypes("el")));
            Assert.Equal(new[] { "Αστέρια", "Bar" }, names(lists.QuestionnaireQuestionSubtypes("el")));
        }

        // The questionnaire and scorecard folder lists give the folders their grids filter by, in their order,
        // named in English, and in English too for a language that has no names of its own.
        [Fact]
        public void QuestionnaireAndScorecardFoldersFallBackToEnglish()
        {
            var lists = new listManager(new ApplicationDbContext());
            // "xx" stands for a language with no names of its own. Both passes must give the same
            // English lists.
            foreach (string language in new[] { "en", "xx" })
            {
                // Each folder is checked as its id and name, so the order, the ids and the English
                // names are all fixed by this line.
                Assert.Equal(new[] { "1 Template", "10 Draft", "15 Queued", "20 Pending", "30 Closed", "40 Published" }, lists.QuestionnaireFolders(language).Select(f => f.id + " " + f.description));
                Assert.Equal(new[] { "0 Draft", "1 Pending", "2 Published", "3 Finished", "4 Stopped", "100 Staging" }, lists.ScorecardFolders(language).Select(f => f.id + " " + f.description));
            }
        }

        // A store group renamed through CompanyManager shows under its new name, as a
        // group ("d_" id), in the company's store pick-list; another company's login cannot rename it.
        [Fact]
        public void StoreGroupRenamedShowsInCompanyStoresList()
        {
            int companyID = NewCompanyID();
            var manager = new CompanyManager(new ApplicationDbContext());
            // The company has no stores, so the group made here is the only entry its store list
            // can hold.
            var group = manager.AddUpdateCompanyStoreGroup(new CompanyStoreGroup { group_code = "G" + companyID, description = "Coast" }, Login(companyID));
            Assert.NotNull(group);
            Assert.True(group.store_group_id > 0);

            group.description = "Coast and islands";
            // The renamed group is saved with its own company's login and must succeed.
            Assert.NotNull(manager.AddUpdateCompanyStoreGroup(group, Login(companyID)));
            // The same store_group_id is sent under the next company's login. A null result means
            // it was refused, and the list below still shows "Coast and islands".
            Assert.Null(manager.AddUpdateCompanyStoreGroup(new CompanyStoreGroup { store_group_id = group.store_group_id, group_code = "X", description = "Taken" }, Login(companyID + 1)));

            var list = new listManager(new ApplicationDbContext()).CompanyStores(companyID);
            var item = Assert.Single(list);
            // A group is listed with code "group" and a customid of "d_" plus its id.
            Assert.Equal("group", item.code);
            Assert.Equal("d_" + group.store_group_id, item.customid);
            Assert.Equal("Coast and islands", item.description);
        }

        // A store in two groups is found by each group, and a store in two areas has its hours listed by the hours
        // grid and its export under each area, through the one area filter the two share.
        [Fact]
        public void StoreInTwoGroupsOrAreasIsFoundByEach()
        {
            int companyID = NewCompanyID();
            var login = Login(companyID);
            var manager = new CompanyManager(new ApplicationDbContext());
            // "both" is the store placed in two groups and two areas. "one" is placed only in the
            // first group.
            int both = NewStore(companyID, "B" + companyID), one = NewStore(companyID, "O" + companyID);
            // Each group is made through the manager, and its generated id is kept in input order.
            int[] groups = new[] { "G1", "G2" }.Select(g => manager.AddUpdateCompanyStoreGroup(new CompanyStoreGroup { group_code = g + companyID, description = g }, login).store_group_id).ToArray();
            manager.AddUpdateCompanyStoreGroupStore(groups[0], new CompanyStore { store_id = both }, login);
            manager.AddUpdateCompanyStoreGroupStore(groups[1], new CompanyStore { store_id = both }, login);
            manager.AddUpdateCompanyStoreGroupStore(groups[0], new CompanyStore { store_id = one }, login);
            int[] areas = new[] { "A1", "A2" }.Select(a => manager.AddUpdateCompanyStoreArea(new CompanyStoreArea { area_code = a + companyID, description = a }, login).store_area_id).ToArray();
            // Stores are linked to areas by raw SQL. @p2 is used twice, placing the same store in
            // both areas.
            new ApplicationDbContext().Database.ExecuteSqlCommand("insert into company_store_area_stores (store_area_id, store_id) values (@p0, @p2), (@p1, @p2)", areas[0], areas[1], both);
            // The only opening hours row belongs to "both", so each area's grid and export should
            // show just that store.
            manager.AddUpdateCompanyStoreOperatingHours(new SELMELIN.POCOs.DbStoreOperatingHours { store_id = both, operating_date = new DateTime(2031, 3, 3), interval_start_hour = 9, interval_end_hour = 17 }, login);

            // OrderBy(id => id != both) puts "both" first, since false sorts before true. The
            // check therefore holds whatever order the manager returns.
            Assert.Equal(new[] { both, one }, manager.GetStoresByGroup(companyID, groups[0]).OrderBy(id => id != both));
            Assert.Equal(new[] { both }, manager.GetStoresByGroup(companyID, groups[1]));
            Assert.Equal(new[] { both, one }, manager.GetStoresByCompany(companyID).OrderBy(id => id != both));
            foreach (int area in areas)
            {
                // A Func builds a new filter list for each call, so the grid and the export never
                // share one list object.
                Func<List<Binarytree.Data.Extenders.FilterNode>> filter = () => new List<Binarytree.Data.Extenders.FilterNode> { new Binarytree.Data.Extenders.FilterNode(area.ToString(), "area_id", "equals") };
                // The grid gets the area filter. Its single row must be "both", which is found
                // under either area.
                var grid = (List<SELMELIN.POCOs.DbStoreOperatingHoursSearch>)new SearchEngine(new ApplicationDbContext()).SearchCompanyStoreOperatingHours(login, new PagingQuery { filter = filter(), sortField = "", sortOrder = "", totalPages = "0", totalRows = "0", pageIndex = "1", pageSize = "10" });
                Assert.Equal(both, Assert.Single(grid).store_id);
                var book = new C1.C1Excel.C1XLBook();
                // The export runs while signed in with the same login.
                using (new InfraTests.SignedIn(login))
                    book.Load(new System.IO.MemoryStream(manager.ExportCompanyStoreOperatingHours(login, filter())));
                // Cell [1, 0] is the first column of the second row, which must hold the store's
                // code.
                Assert.Equal("B" + companyID, book.Sheets[0][1, 0].Value);
                // Two rows means the store appears once under the area, with exactly one other row
                // beside it.
                Assert.Equal(2, book.Sheets[0].Rows.Count);
            }
        }

        // A person sees a group's stores only where they are one of the person's stores; with none in common the
        // group shows no store, not every store of the company.
        [Fact]
        public void GroupWithNoneOfThePersonsStoresShowsNoStore()
        {
            int companyID = NewCompanyID();
            var login = Login(companyID);
            var manager = new CompanyManager(new ApplicationDbContext());
            // inGroup belongs to the group, while persons is the person's store. The two sets
            // share no store.
            int inGroup = NewStore(companyID, "G" + companyID), persons = NewStore(companyID, "P" + companyID);
            int group = manager.AddUpdateCompanyStoreGroup(new CompanyStoreGroup { group_code = "G" + companyID, description = "Coast" }, login).store_group_id;
            manager.AddUpdateCompanyStoreGroupStore(group, new CompanyStore { store_id = inGroup }, login);
            // The person is placed only in the persons store, which is outside the group.
            Assert.True(manager.AddUpdateCompanyStoreUser(persons, login.person_id, login));

            // With no store in common, the list must be empty rather than every store of the
            // company.
            Assert.Empty(manager.GetStoresByGroupID(group, companyID, login.person_id));
        }

        // A user's stores are listed by his username, each with its id and name.
        [Fact]
        public void StoresOfAUserListedByUsername()
        {
            int companyID = NewCompanyID();
            // The person id of the new user is kept, and store is filled in by the insert below.
            int person = NewCompanyUser(companyID, "s" + companyID, 2, 1), store;
            using (var db = new ApplicationDbContext())
            {
                // The store and its user link are made by raw SQL, so only GetStoresByUsername is
                // under test.
                store = db.Database.SqlQuery<int>("insert into company_stores (company_id, store_code, description, active) values (@p0, 'A', 'Harbour', true) returning store_id", companyID).Single();
                db.Database.ExecuteSqlCommand("insert into company_store_users (store_id, company_id, user_id, role_id) values (@p0, @p1, @p2, 0)", store, companyID, person);
            }

            var stores = new CompanyManager(new ApplicationDbContext()).GetStoresByUsername("s" + companyID);

            var item = Assert.Single(stores);
            // id and description are joined, so one comparison checks both.
            Assert.Equal(store + " Harbour", item.id + " " + item.description);
        }

        // Adding the company's stores to a user keeps the role of a store the user already holds.
        [Fact]
        public void AddingStoresToAUserKeepsTheRoleOfAStoreAlreadyHeld()
        {
            int companyID = NewCompanyID();
            var login = Login(companyID);
            var manager = new CompanyManager(new ApplicationDbContext());
            int has = NewStore(companyID, "H" + companyID), added = NewStore(companyID, "A" + companyID);
            // The user first holds "has" with role 7. The call returns that store's id.
            Assert.Equal(has, manager.AddNewCompanyStoreUser(login.person_id, has, 7, companyID, login.username));
            // AddNewCompanyStoresUser is called next with the signed-in company set here.
            WebRequest.SignIn(login.person_id, companyID);

            // Passing null adds the company's stores the user lacks, so only "added" comes back
            // and "has" is not added twice.
            Assert.Equal(new[] { added }, manager.AddNewCompanyStoresUser(null, login.person_id, login).Select(s => s.store_id));
            // The earlier row for "has" must still have role 7 after the bulk add.
            Assert.Equal(7, manager.getCompanyStoreUsersByUserID(login.person_id).Single(u => u.store_id == has).role_id);
        }

        // A person's role in a company is set through the EF path and read back through SQL.
        [Fact]
        public void PersonManager_SetsAndReadsPersonCompanyRole()
        {
            int companyID = NewCompanyID();
            // For example, 912345678 % 100000000 + 1 = 12345679. This differs from the id Login
            // gives, so the person acting and the person changed are not the same.
            int personID = companyID % 100000000 + 1;
            var manager = new PersonManager(new ApplicationDbContext());

            // A person with no role row in the company reads 0.
            Assert.Equal(0, manager.GetPersonCompanyRoleID(personID, companyID));
            Assert.True(manager.AddUpdatePersonCompanyRole(personID, companyID, 7, Login(companyID)));
            // The second call changes the role to 9 and must not add a second row, as the Single
            // check below confirms.
            Assert.True(manager.AddUpdatePersonCompanyRole(personID, companyID, 9, Login(companyID)));

            Assert.Equal(9, manager.GetPersonCompanyRoleID(personID, companyID));
            Assert.Single(new ApplicationDbContext().person_company_role.Where(r => r.person_id == personID && r.company_id == companyID).ToList());
        }

        // A store whose profile the code made and which never uploaded a background reads its company's, a company
        // that never set one reads the default file; a team's background saved is read back with its bytes (the
        // thumbnail, outside the store site), and once deleted the company's takes its place again.
        [Fact]
        public void TeamBackgroundSavedIsReadBackAndOnceDeletedTheCompanysTakesItsPlace()
        {
            int companyID = NewCompanyID();
            // A fresh store has no profile until CompanyStoreProfileSearch reports "added" for it.
            int storeID = NewStore(companyID, "S" + companyID);
            var companies = new CompanyManager(new ApplicationDbContext());
            Assert.Equal("added", companies.CompanyStoreProfileSearch(storeID.ToString()));
            // GetGeneralSettings is read for the company before any background is saved.
            Assert.NotNull(companies.GetGeneralSettings(companyID, Login(companyID)));
            byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
            // The default background is read from Images/airplaneThumbnail.jpg under the base
            // directory. The test writes the png bytes there, so the default read can be compared.
            System.IO.Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "/Images");
            System.IO.File.WriteAllBytes(AppDomain.CurrentDomain.BaseDirectory + "/Images/airplaneThumbnail.jpg", png);
            var manager = new PersonManager(new ApplicationDbContext());
            // The store's id is used as the signed-in person id, with the store's company.
            WebRequest.SignIn(storeID, companyID);
            // read copies a stream into a byte array and disposes the stream.
            Func<System.IO.Stream, byte[]> read = s => { using (s) { var m = new System.IO.MemoryStream(); s.CopyTo(m); return m.ToArray(); } };

            byte[] defaultRead = read(companies.GetImageBackground(companyID));
            // Element 1 of the save's result is the bytes expected to be read back for the
            // company.
            byte[] company = companies.SaveBackgroundImage(companyID, new System.IO.MemoryStream(png))[1];
            // The team has no background yet, so this read must give the company's.
            byte[] companyRead = read(manager.GetTeamBackground(storeID.ToString()));
            byte[] team = manager.SaveStoreBackgroundImage(storeID.ToString(), new System.IO.MemoryStream(png))[1];
            byte[] teamRead = read(manager.GetTeamBackground(storeID.ToString()));
            // After the delete, the next read of the team must return the company's bytes again,
            // as the last assertion shows.
            Assert.True(manager.DeleteTeamBackground(storeID.ToString()));

            Assert.Equal(png, defaultRead);
            Assert.Equal(company, companyRead);
            Assert.Equal(team, teamRead);
            Assert.Equal(company, read(manager.GetTeamBackground(storeID.ToString())));
        }

        // Deleting one store's background leaves the other stores of the company theirs.
        [Fact]
        public void DeletingOneStoresBackgroundKeepsTheOtherStores()
        {
            int companyID = NewCompanyID();
            var db = new ApplicationDbContext();
            // Two stores of the same company each get a profile and the same background.
            int[] stores = new[] { "A", "B" }.Select(c => NewStore(companyID, c + companyID)).ToArray();
            byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
            var manager = new PersonManager(new ApplicationDbContext());
            foreach (int store in stores)
            {
                Assert.Equal("added", new CompanyManager(new ApplicationDbContext()).CompanyStoreProfileSearch(store.ToString()));
                Assert.NotEmpty(manager.SaveStoreBackgroundImage(store.ToString(), new System.IO.MemoryStream(png)));
            }
            // Only the first store is signed in and has its background deleted.
            WebRequest.SignIn(stores[0], companyID);

            Assert.True(manager.DeleteTeamBackground(stores[0].ToString()));

            // Its row is read with a length of 0, while the second store keeps png.Length.
            Assert.Equal(new[] { 0, png.Length }, stores.Select(s => db.Database.SqlQuery<int>("select length(image_background) from company_store_profile where store_id = @p0", s).Single()));
        }

        // A signed-in user deletes the company's own internal supplier, supplier category, vehicle and location; another
        // company's of each, sent by its id, stays.
        [Fact]
        public void DeletingAnotherCompanysSupplierCategoryVehicleOrLocationKeepsIt()
        {
            int[] companies = { NewCompanyID(), NewCompanyID() };
            var manager = new CompanyManager(new ApplicationDbContext());
            // Each kind of record is made once per company through the manager. The generated ids
            // are kept as [own, other].
            int[] suppliers = companies.Select(c => manager.AddUpdateInternalSupplier(new company_internal_supplier { code = "S" + c }, Login(c)).company_internal_supplier_id).ToArray();
            int[] categories = companies.Select(c => manager.AddUpdateCompanyInternalSupplierCategory(new company_internal_supplier_category { code = "C" + c }, Login(c)).company_internal_supplier_category_id).ToArray();
            int[] vehicles = companies.Select(c => manager.AddUpdateCompanyVehicle(new company_vehicle { code = "V" + c }, Login(c)).vehicle_id).ToArray();
            int[] locations = companies.Select(c => manager.AddUpdateCompanyLocation(new company_location { code = "L" + c }, Login(c)).location_id).ToArray();

            // While signed in as the first company, the next company's ids (index 1) are sent
            // first, then the first company's own (index 0).
            using (new InfraTests.SignedIn(Login(companies[0])))
                foreach (int i in new[] { 1, 0 })
                {
                    // Only the id is set on each object, so any company check must rely on the
                    // signed-in user, not on the object.
                    manager.deleteCompanyInternalSupplier(new company_internal_supplier { company_internal_supplier_id = suppliers[i] });
                    manager.deleteCompanyInternalSupplierCategory(new company_internal_supplier_category { company_internal_supplier_category_id = categories[i] });
                    manager.deleteCompanyVehicle(new company_vehicle { vehicle_id = vehicles[i] });
                    manager.deleteCompanyCompanyLocation(new company_location { location_id = locations[i] });
                }

            var db = new ApplicationDbContext();
            // Among the ids made here, only index 1 must survive for every kind.
            Assert.Equal(new[] { suppliers[1] }, db.company_internal_supplier.Where(o => suppliers.Contains(o.company_internal_supplier_id)).Select(o => o.company_internal_supplier_id));
            Assert.Equal(new[] { categories[1] }, db.company_internal_supplier_category.Where(o => categories.Contains(o.company_internal_supplier_category_id)).Select(o => o.company_internal_supplier_category_id));
            Assert.Equal(new[] { vehicles[1] }, db.company_vehicle.Where(o => vehicles.Contains(o.vehicle_id)).Select(o => o.vehicle_id));
            Assert.Equal(new[] { locations[1] }, db.company_location.Where(o => locations.Contains(o.location_id)).Select(o => o.location_id));
        }

        // A PIN change with a wrong old PIN fails and keeps the PIN; with the right one it changes it.
        [Fact]
        public void PinChangeWithAWrongOldPinFails()
        {
            // The person is added through EF with PIN 1234, so person_id is generated.
            var person = new person { first_name = "F", last_name = "L", username = "pin" + NewCompanyID(), pin_code = "1234" };
            using (var db = new ApplicationDbContext())
            {
                db.person.Add(person);
                db.SaveChanges();
            }
            var manager = new PersonManager(new ApplicationDbContext());
            var login = new LoginInfo { person_id = person.person_id, username = person.username };

            // A wrong old PIN returns "fail" and leaves 1234 stored. A right one returns an empty
            // string and stores 5555.
            Assert.Equal("fail", manager.ChangePin("9999", "5555", person.username, login));
            Assert.Equal("1234", new ApplicationDbContext().person.Find(person.person_id).pin_code);
            Assert.Equal("", manager.ChangePin("1234", "5555", person.username, login));
            Assert.Equal("5555", new ApplicationDbContext().person.Find(person.person_id).pin_code);
        }

        // A user import entry without a company fails, without throwing, and leaves no login account holding
        // the username.
        [Fact]
        public void ImportEntryWithoutCompanyFailsAndLeavesNoLoginAccount()
        {
            // The entry sets no company. A random last name avoids clashing with any earlier
            // entry.
            var entry = new SELMELIN.POCOs.Profile.ImportUsersEntry { first_name = "Ann", last_name = "Nocompany" + NewCompanyID(), employee_code = "E1", pwd_gen_method = "random" };
            string message = "";
            bool succeeded = true;

            // message and succeeded are passed by reference. succeeded starts true, so the false
            // checked below had to be set by the call.
            new PersonManager(new ApplicationDbContext()).processCreateActionBypass(entry, ref message, ref succeeded);

            Assert.False(succeeded);
            // The identity user manager is asked for the entry's username after the call. null
            // means no login account holds it.
            Assert.Null(new ApplicationUserManager(new Microsoft.AspNet.Identity.EntityFramework.UserStore<ApplicationUser>(new ApplicationDbContext())).FindByName(entry.username));
        }

        // The users grid of a company lists its users whose username holds the filter's text, each with the role
        // of that company and the user type of its permissions; a user of another company or of another name is not listed.
        [Fact]
        public void UsersGridListsTheCompanysUsersByUsernameWithRoleAndUserType()
        {
            int companyID = NewCompanyID();
            // The filter text is "u" plus the company id. Usernames are built from it to match or
            // not match.
            string tag = "u" + companyID;
            using (var db = new ApplicationDbContext())
            {
                // Role id companyID is made as Buyer in this company and as Seller in the next
                // one. The grid must take the description of the user's own company.
                db.Database.ExecuteSqlCommand("insert into company_role (role_id, company_id, description) values (@p0, @p0, 'Buyer'), (@p0, @p1, 'Seller')", companyID, companyID + 1);
            }
            // Four users are made. tag + "a" and tag + "b" are in the company and match. "other" +
            // id is in the company but does not contain the tag. tag + "c" matches but belongs to
            // the next company.
            foreach (var u in new[] { Tuple.Create(tag + "a", companyID), Tuple.Create(tag + "b", companyID), Tuple.Create("other" + companyID, companyID), Tuple.Create(tag + "c", companyID + 1) })
            {
                int personID = NewCompanyUser(u.Item2, u.Item1, 2, 1);
                // Each user gets role id companyID in its own company, which is Buyer or Seller
                // depending on the company.
                Assert.True(new PersonManager(new ApplicationDbContext()).AddUpdatePersonCompanyRole(personID, u.Item2, companyID, Login(u.Item2)));
            }
            var paging = new PagingQuery { filter = new System.Collections.Generic.List<Binarytree.Data.Extenders.FilterNode> { new Binarytree.Data.Extenders.FilterNode(tag, "username", "like") }, sortField = "", sortOrder = "", pageIndex = "1", pageSize = "10" };

            // The grid result is read through reflection as its "data" and "count" properties.
            object grid = new SearchEngine(new ApplicationDbContext()).Users(Login(companyID), paging);

            var users = (System.Collections.Generic.List<CompanyUser>)grid.GetType().GetProperty("data").GetValue(grid);
            // Trace: only a and b remain, each with Buyer and user type 2 from NewCompanyUser.
            Assert.Equal(new[] { tag + "a Buyer 2", tag + "b Buyer 2" }, users.Select(u => u.username + " " + u.role_description + " " + u.user_type));
            Assert.Equal(2, (int)grid.GetType().GetProperty("count").GetValue(grid));
        }

        // A user deactivated in the company (PersonManager.UpdatePerson writes it to his permissions there) is listed
        // as inactive, and the grid's activity filter tells him from an active one.
        [Fact]
        public void UsersGridListsAUserDeactivatedInTheCompanyAsInactive()
        {
            int companyID = NewCompanyID();
            string tag = "d" + companyID;
            NewCompanyUser(companyID, tag + "a", 2, 1);
            // Both users start active with type 2. Only b is then deactivated through
            // UpdatePerson.
            int idle = NewCompanyUser(companyID, tag + "b", 2, 1);
            // The profile sends active false for b in this company.
            var profile = new CompanyUser { person_id = idle, username = tag + "b", email = "", name = "F", surname = "L", employee_code = "", active = false, user_type = 2 };
            Assert.NotNull(new PersonManager(new ApplicationDbContext()).UpdatePerson(profile, "en", companyID));
            Func<string, List<CompanyUser>> grid = active =>
            {
                // The username filter keeps only this test's two users. The "active" filter takes
                // "0" or "1" as text.
                var filter = new List<Binarytree.Data.Extenders.FilterNode> { new Binarytree.Data.Extenders.FilterNode(tag, "username", "like"), new Binarytree.Data.Extenders.FilterNode(active, "active", "equals") };
                object found = new SearchEngine(new ApplicationDbContext()).Users(Login(companyID), new PagingQuery { filter = filter, sortField = "", sortOrder = "", pageIndex = "1", pageSize = "10" });
                return (List<CompanyUser>)found.GetType().GetProperty("data").GetValue(found);
            };

            // "0" lists only b as inactive, and "1" lists only a.
            Assert.Equal(new[] { tag + "b False" }, grid("0").Select(u => u.username + " " + u.active));
            Assert.Equal(new[] { tag + "a True" }, grid("1").Select(u => u.username + " " + u.active));
        }

        // The users grid describes a user's type and licence type in the caller's language, else in English.
        [Fact]
        public void UsersGridDescribesTheTypesInTheCallersLanguage()
        {
            int companyID = NewCompanyID();
            int userType, licenseType;
            using (var db = new ApplicationDbContext())
            {
                // New user and licence types are inserted so their translations are fully known.
                // The generated ids come back through the returning clause.
                userType = db.Database.SqlQuery<int>("insert into sys_user_type (type_description, active) values ('Manager', 1) returning type_id").Single();
                licenseType = db.Database.SqlQuery<int>("insert into sys_user_licensetype (type_description, active) values ('Full', 1) returning type_id").Single();
                // The user type has both English and Greek names, while the licence type has
                // English only.
                db.Database.ExecuteSqlCommand("insert into sys_user_type_translation (type_id, language, type_description) values (@p0, 'en', 'Manager (en)'), (@p0, 'el', 'Διευθυντής')", userType);
                db.Database.ExecuteSqlCommand("insert into sys_user_licensetype_translation (type_id, language, type_description) values (@p0, 'en', 'Full licence')", licenseType);
            }
            NewCompanyUser(companyID, "t" + companyID, userType, licenseType);
            var login = Login(companyID);
            // The caller's language becomes Greek. The user type should show its Greek name and
            // the licence type should fall back to English.
            login.language = "el";

            // An empty filter lists every user of the fresh company, which is just the one made
            // above.
            object grid = new SearchEngine(new ApplicationDbContext()).Users(login, new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode>(), sortField = "", sortOrder = "", pageIndex = "1", pageSize = "10" });

            var user = Assert.Single((List<CompanyUser>)grid.GetType().GetProperty("data").GetValue(grid));
            Assert.Equal("Διευθυντής Full licence", user.user_type_description + " " + user.license_type_description);
        }

        // The people a task can be given to in a store, picked by role and tag pairs alone, are the store's
        // holders of a pair; a holder of another role or of another store is not listed.
        [Fact]
        public void StoreUsersPickedByRoleAndTagAreTheStoresHoldersOfThePair()
        {
            // tagID is derived from the company id, so each run uses a new tag id.
            int companyID = NewCompanyID(), tagID = companyID % 100000000;
            int ann = NewCompanyUser(companyID, "a" + companyID, 2, 1), bob = NewCompanyUser(companyID, "b" + companyID, 2, 1), cat = NewCompanyUser(companyID, "c" + companyID, 2, 1);
            using (var db = new ApplicationDbContext())
            {
                // Store A and store B are made, along with roles Sales and Clerk. The generated
                // ids come back in the order inserted.
                int[] stores = db.Database.SqlQuery<int>("insert into company_stores (company_id, store_code, active) values (@p0, 'A', true), (@p0, 'B', true) returning store_id", companyID).ToArray();
                int[] roles = db.Database.SqlQuery<int>("insert into company_role (company_id, description) values (@p0, 'Sales'), (@p0, 'Clerk') returning role_id", companyID).ToArray();
                // Parameter order: @p0 store A, @p1 store B, @p2 company, @p3 ann, @p4 bob, @p5
                // Sales, @p6 Clerk, @p7 cat. This places ann at A as Sales, bob at A as Clerk, and
                // cat at B as Sales.
                db.Database.ExecuteSqlCommand("insert into company_store_users (store_id, company_id, user_id, role_id) values (@p0, @p2, @p3, @p5), (@p0, @p2, @p4, @p6), (@p1, @p2, @p7, @p5)", stores[0], stores[1], companyID, ann, bob, roles[0], roles[1], cat);
                // The Senior tag goes to ann and cat.
                db.Database.ExecuteSqlCommand("insert into company_tag (tag_id, title, company_id) values (@p0, 'Senior', @p1); insert into person_company_attribute (attribute_id, person_id, company_id) values (@p0, @p2, @p1), (@p0, @p3, @p1)", tagID, companyID, ann, cat);

                // The search text is empty, and one pair (Sales, Senior) is given for store A.
                var picked = new PersonManager(new ApplicationDbContext()).GetGroupedUsersFromCompanyRoles("", new List<Tuple<int, int>> { Tuple.Create(roles[0], tagID) }, stores[0], companyID);

                // Trace: ann holds both at A. bob has the wrong role and no tag. cat holds the
                // pair but at store B. So only ann is picked.
                Assert.Equal(new[] { ann }, picked.firstOptGroupOption.option_list.Select(o => o.value_option));
            }
        }

        // A user of the company added again as an existing person, found by email, keeps his membership and takes
        // the new user type.
        [Fact]
        public void CompanyUserAddedAgainByEmailTakesTheNewUserType()
        {
            int companyID = NewCompanyID();
            int personID = NewCompanyUser(companyID, "e" + companyID, 2, 1);
            // The person is given a known email, so AddExistingPerson can find him by it while
            // username is left empty.
            using (var db = new ApplicationDbContext())
                db.Database.ExecuteSqlCommand("update person set email = @p0 where person_id = @p1", "e" + companyID + "@example.com", personID);
            // The company's login person is signed in as the one adding the user.
            WebRequest.SignIn(Login(companyID).person_id, companyID);

            // The user is sent again with user type 3 instead of the 2 he was made with.
            var added = new PersonManager(new ApplicationDbContext()).AddExistingPerson(new CompanyUser { email = "e" + companyID + "@example.com", username = "", active = true, user_type = 3 }, true, "en");

            Assert.Equal(personID, added.person_id);
            // Single shows he still has exactly one permission row in the company, now with type
            // 3.
            Assert.Equal(3, new ApplicationDbContext().person_permissions.Single(p => p.person_id == personID && p.company_id == companyID).user_type);
        }

        static int NewCompanyUser(int companyID, string username, int userType, int licenseType)
        {
            // The person is saved first so EF fills person_id. The raw company_people insert and
            // the permissions row both need that id.
            using (var db = new ApplicationDbContext())
            {
                var p = new person { first_name = "F", last_name = "L", username = username };
                db.person.Add(p);
                db.SaveChanges();
                db.Database.ExecuteSqlCommand("insert into company_people (company_id, person_id, create_date, create_time, employee_category) values (@p0, @p1, now(), localtime, 0)", companyID, p.person_id);
                // Permissions are written active with the given user and licence types, which the
                // grid tests read back.
                db.person_permissions.Add(new person_permissions { person_id = p.person_id, company_id = companyID, user_type = userType, license_type = licenseType, active = true, last_update = DateTime.Now });
                db.SaveChanges();
                return p.person_id;
            }
        }

        // A role excluded from the bridge holds back the queued user imports of the people who hold that role in
        // the company, and not those of another role's holder.
        [Fact]
        public void RoleExclusionHoldsBackTheQueuedImportsOfTheRolesHolders()
        {
            // roleID is derived from the company id, so each run excludes a new role.
            int companyID = NewCompanyID(), roleID = companyID % 100000000;
            var manager = new PersonManager(new ApplicationDbContext());
            string[] codes = { "E" + companyID, "F" + companyID, "G" + companyID };
            // Employee codes E, F and G plus the company id sort in that order, matching the
            // status query below.
            var people = codes.Select(c => new person { first_name = c, last_name = "Tester", username = c.ToLower(), employee_code = c }).ToList();
            using (var db = new ApplicationDbContext())
            {
                db.person.AddRange(people);
                db.SaveChanges();
            }
            // E and F get roleID, while G gets roleID + 1.
            for (int i = 0; i < 3; i++)
                manager.AddUpdatePersonCompanyRole(people[i].person_id, companyID, i < 2 ? roleID : roleID + 1, Login(companyID));
            // The exclusion's object_id is roleID, saved for the company.
            new AdmininistrationManager(new ApplicationDbContext()).AddUpdateUserBridgeExlusion(new SELMELIN.POCOs.Profile.PersonBridgeExclusion { object_id = roleID, exclucion_type = 2 }, 1, companyID);
            // Queued import entries are inserted through SQLExecute with status 100, one per code.
            using (var exe = new Binarytree.Data.SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                foreach (string code in codes)
                    exe.Insert(new SELMELIN.POCOs.Profile.ImportUsersEntry { employee_code = code, company_id = companyID, status = 100, create_date = DateTime.Now });

            // The sync runs over all queued imports, with no company passed in.
            manager.Sync_DailySalesman_ImportUsers();

            var statuses = new ApplicationDbContext().Database.SqlQuery<int>("select status from import_company_users where company_id = @p0 order by employee_code", companyID).ToList();
            // Trace: E and F hold the excluded role and move to 250. G holds the other role and
            // stays at 100.
            Assert.Equal(new[] { 250, 250, 100 }, statuses);
        }

        // An employee category edited by another user of the company keeps who created it and when; sent by a user
        // of another company, it is not saved and stays as it was.
        [Fact]
        public void EmployeeCategoryEditKeepsItsCreationAndItsCompany()
        {
            int companyID = NewCompanyID();
            var manager = new CompanyManager(new ApplicationDbContext());
            // The category is made with Login(companyID), whose person becomes its creator.
            var added = manager.AddUpdtCompEmployeeCategory(new SELMELIN.POCOs.CompanyEmployeeCategory { code = "E", description = "Staff", active = true }, Login(companyID));

            added.description = "Senior staff";
            // A different person, 7, of the same company edits the description. The save must
            // succeed and record 7 as last_user.
            Assert.NotNull(manager.AddUpdtCompEmployeeCategory(added, new LoginInfo { company = companyID, person_id = 7, username = "editor" + companyID }));
            // The same id is sent under a new company's login with company_id 1. A null result
            // means nothing was saved.
            Assert.Null(manager.AddUpdtCompEmployeeCategory(new SELMELIN.POCOs.CompanyEmployeeCategory { person_category_id = added.person_category_id, company_id = 1, code = "X", description = "Taken" }, Login(NewCompanyID())));

            using (var exe = new Binarytree.Data.SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
            {
                var row = exe.Query<SELMELIN.POCOs.CompanyEmployeeCategory>("select * from person_category where person_category_id = " + added.person_category_id).Single();
                // The stored row must show the edited description and its company. The creator and
                // creation date must match those returned at creation, and last_user must be 7,
                // not the other company's person.
                Assert.Equal(new object[] { "Senior staff", companyID, added.create_user, added.create_date, 7 }, new object[] { row.description, row.company_id, row.create_user, row.create_date, row.last_user });
            }
        }
    }
}
