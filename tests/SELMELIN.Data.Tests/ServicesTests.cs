/*
 * Integration tests that run the data services against a live PostgreSQL database named by the
 * PgSqlServices and FilesDb connection strings. They cover Google reviews, question libraries,
 * paging filters, CAT questions, choices, groups, answers, score calculation and the scheduled
 * product sync. Each test seeds its own rows, through repositories or raw Npgsql commands, under a
 * fresh random company id, then checks what the service under test reads back. None of them
 * deletes what it inserts, so the random ids are what keep one run's rows apart from the rows left
 * by earlier runs.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using Binarytree.Data.Extenders;
using Npgsql;
using SELMELIN.Data.Services;
using System.Configuration;
using System.Linq;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.Data.Services.CAT;
using SELMELIN.Data.Services.GoogleReviews;
using SELMELIN.POCOs.CAT;
using SELMELIN.POCOs.GoogleReviews;
using Xunit;

namespace SELMELIN.Data.Tests
{
    /// <summary>
    /// Services (Google reviews, question libraries, CAT groups and answers, database sync), built as the web site builds them.
    /// </summary>
    public class ServicesTests
    {
        /// <summary>
        /// Read from the application configuration on every access; a missing entry makes the
        /// indexer return null, so the ConnectionString read throws.
        /// </summary>
        private static string Db { get { return ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString; } }
        private static string FilesDb { get { return ConfigurationManager.ConnectionStrings["FilesDb"].ConnectionString; } }
        /// <summary>
        /// Shared by all tests; calls go through a lock because Random is not safe to call from
        /// several threads at once.
        /// </summary>
        private static readonly Random rnd = new Random();
        /// <summary>
        /// Gives ids in 100000 to int.MaxValue - 1, since the upper bound of Next is exclusive, so
        /// tests can use company + 1 as "another company" without overflow. It also serves as a
        /// fresh id for libraries, questions and answers.
        /// </summary>
        private static int NewCompany() { lock (rnd) return rnd.Next(100000, int.MaxValue); }

        // A review stored for a place is listed among that place's reviews, and so is the same
        // reviewer's review of a second place.
        [Fact]
        public void StoredGoogleReviewIsListedForItsPlace()
        {
            // Built with the main database and the files database, each with its provider name.
            var service = new GoogleReviewsService(Db, "Npgsql", FilesDb, "Npgsql");
            // Fresh place and reviewer strings make sure Reviews sees only this test's rows, which
            // is what lets Assert.Single hold.
            string place = "place-" + Guid.NewGuid();
            string name = "reviewer " + Guid.NewGuid();

            // Rating 4 and the review text are passed in here and must come back unchanged from
            // Reviews below.
            GoogleReviewsDetail saved = service.InsertReview(new GoogleReviewsDetail { name = name }, "img.png", name, "friendly staff", "http://maps/r1", "en", 4, "a week ago", place);
            var reviews = service.Reviews(place);

            Assert.NotNull(saved);
            var review = Assert.Single(reviews);
            Assert.Equal(name, review.name);
            Assert.Equal(4, review.rating);
            Assert.Equal("friendly staff", review.review);
            string secondPlace = "place-" + Guid.NewGuid();
            // The same reviewer under a second place must be stored as a separate review, not
            // folded into the first one.
            Assert.NotNull(service.InsertReview(new GoogleReviewsDetail { name = name }, "img.png", name, "quick service", "http://maps/r2", "en", 5, "today", secondPlace));
            Assert.Equal("quick service", Assert.Single(service.Reviews(secondPlace)).review);
        }
    
        // The question-library drop-down lists the company's active libraries and leaves out
        // deleted and inactive ones.
        [Fact]
        public void LibraryDropDownListsOnlyActiveLibrariesOfTheCompany()
        {
            int company = NewCompany();
            var libraries = new QuestionLibraryRepository(Db, "Npgsql", "id");
            // Of the three libraries, only this one is neither deleted nor inactive, so it is the
            // single item the drop-down should return.
            QuestionLibrary kept = libraries.Insert(new QuestionLibrary { title = "Safety", code = "L1", company_id = company, is_active_record = true, create_user = 3, last_user = 3 });
            libraries.Insert(new QuestionLibrary { title = "Old", code = "L2", company_id = company, is_active_record = true, is_deleted = true, create_user = 3, last_user = 3 });
            libraries.Insert(new QuestionLibrary { title = "Draft", code = "L3", company_id = company, is_active_record = false, create_user = 3, last_user = 3 });

            // Each list item pairs the library id (value) with its title (text).
            var list = new QuestionService(Db, "Npgsql", FilesDb, "Npgsql").GetLibraryList(company);

            var item = Assert.Single(list);
            Assert.Equal(kept.id, item.value);
            Assert.Equal("Safety", item.text);
        }
    
        // The search filters of a paging request become a parameterised where clause that
        // finds the company's matching rows; a filter whose key is not a plain column name is
        // dropped rather than written into the SQL.
        [Fact]
        public void PagingFiltersBecomeAWhereClauseThatFindsTheMatchingRows()
        {
            int company = NewCompany();
            var libraries = new QuestionLibraryRepository(Db, "Npgsql", "id");
            QuestionLibrary wanted = libraries.Insert(new QuestionLibrary { title = "Fire Safety basics", code = "F1", company_id = company, is_active_record = true, create_user = 3, last_user = 3 });
            libraries.Insert(new QuestionLibrary { title = "Hygiene", code = "H1", company_id = company, is_active_record = true, create_user = 3, last_user = 3 });
            // Same title but company + 1, so only the company_id filter keeps it out of the
            // result.
            libraries.Insert(new QuestionLibrary { title = "Fire Safety basics", code = "F2", company_id = company + 1, is_active_record = true, create_user = 3, last_user = 3 });
            var paging = new PagingQuery
            {
                filter = new List<FilterNode>
                {
                    new FilterNode(company.ToString(), "company_id", "equals", ""),
                    new FilterNode("SAFETY", "title", "like", ""),
                    new FilterNode("1", "company_id) or (1=1", "equals", "")
                }
            };
            // FiltersAndWhere fills this expando with the parameter values and appends matching
            // conditions to where; both are passed by ref so the caller gets them back.
            dynamic filters = new ExpandoObject();
            string where = string.Empty;

            CATFilterAndWhere.FiltersAndWhere(ref filters, ref where, paging);
            // Casting the dynamic expando to object binds the call at compile time, so GetData's
            // result is statically typed and ToList works on it.
            var rows = libraries.GetData((object)filters, where).ToList();

            var row = Assert.Single(rows);
            Assert.Equal(wanted.id, row.id);
            // Checks the SQL text itself, not just the rows, for the dropped filter's injected
            // condition.
            Assert.DoesNotContain("1=1", where);
        }

        // An "in" filter whose list starts with a number and holds codes finds the rows of its codes.
        [Fact]
        public void InFilterOfANumberAndCodesFindsTheRowsOfItsCodes()
        {
            int company = NewCompany();
            var libraries = new QuestionLibraryRepository(Db, "Npgsql", "id");
            QuestionLibrary wanted = libraries.Insert(new QuestionLibrary { title = "Fire", code = "F1", company_id = company, is_active_record = true, create_user = 3, last_user = 3 });
            // "7, F1" starts with a number yet holds the code F1; the in filter still has to match
            // code F1.
            var paging = new PagingQuery { filter = new List<FilterNode> { new FilterNode(company.ToString(), "company_id", "equals", ""), new FilterNode("7, F1", "code", "in", "") } };
            dynamic filters = new ExpandoObject();
            string where = string.Empty;

            CATFilterAndWhere.FiltersAndWhere(ref filters, ref where, paging);

            Assert.Equal(wanted.id, Assert.Single(libraries.GetData((object)filters, where)).id);
        }
    
        // The question search lists the company's two questions with the names of their group and
        // difficulty level and the library they were saved into, and not another company's question.
        [Fact]
        public void QuestionSearchNamesTheGroupDifficultyAndLibraryOfEachQuestion()
        {
            int company = NewCompany(), library = NewCompany();
            // Temp_QuestionService does the upsert and the search here, and it runs against the
            // main database only.
            var service = new Temp_QuestionService(Db, "Npgsql");
            int group, hard;
            using (var cnn = new NpgsqlConnection(Db))
            {
                cnn.Open();
                // The group and difficulty rows are inserted with raw SQL and returning id, so the
                // questions can refer to their ids.
                group = (int)new NpgsqlCommand("insert into cat_question_group_a (title, company_id, is_deleted) values ('Safety', " + company + ", false) returning id", cnn).ExecuteScalar();
                hard = (int)new NpgsqlCommand("insert into cat_difficulty_level (title, company_id, is_deleted) values ('Hard', " + company + ", false) returning id", cnn).ExecuteScalar();
            }
            // Three questions, two for the company and one for company + 1, all saved into the
            // same library. ToList runs the upserts in that order, so saved[0] and saved[1] are
            // the company's.
            var saved = new[] { company, company, company + 1 }.Select(c => service.Upsertquestion(new CATQuestionDetail { que_description = "Door locked " + Guid.NewGuid(), code = "Q", auto_generate_code = "", que_group_a = group, difficulty_level = hard, choices_flag = "", LibraryVisibleToUser = new List<CATQuestionLibraryVisibleTo> { new CATQuestionLibraryVisibleTo { library_id = library } } }, 5, c)).ToList();

            // The search returns a plain object, so the test reads its data property by
            // reflection. Sorting by id ascending makes the expected order the save order.
            object found = service.Searchquestion(new PagingQuery { filter = new List<FilterNode>(), pageIndex = "1", pageSize = "10", sortField = "id", sortOrder = "ASC" }, company);
            var questions = ((IEnumerable<CATQuestion>)found.GetType().GetProperty("data").GetValue(found)).ToList();

            // Only the first two saved questions may appear, in id order; the company + 1 question
            // must be left out.
            Assert.Equal(saved.Take(2).Select(q => q.id), questions.Select(q => q.id));
            // Each row must carry the joined group title, difficulty title and library id, e.g.
            // "Safety Hard 123456" for library 123456.
            Assert.All(questions, q => Assert.Equal("Safety Hard " + library, q.groupname_a + " " + q.difficultylevel_name + " " + q.library_id));
        }

        // A question's choices are saved new (no choice id yet), edited and added, and the
        // question lists them as saved; a deleted choice is no longer listed.
        [Fact]
        public void QuestionChoicesAreSavedEditedAndAdded()
        {
            int company = NewCompany();
            int question = NewCompany();
            var service = new QuestionChoiceService(Db, "Npgsql");

            // A choice without a choice_id is inserted and comes back with its new id.
            var yes = service.Upsertquestion(new CATQuestionChoiceDetail { description = "Yes", default_point = 3, correct_flag = true, question_id = question }, 5, company);
            var no = service.Upsertquestion(new CATQuestionChoiceDetail { description = "No", default_point = 0, question_id = question }, 5, company);
            yes.description = "Yes, always";
            // Upserting the same object, now with its choice_id set, must update that row rather
            // than add a new one. The equal ids asserted below check this.
            var edited = service.Upsertquestion(yes, 5, company);
            // Adds a third choice through the other entry point, which reports success as a bool.
            bool added = service.AddQuestionChoice(new CATQuestionChoice { description = "Sometimes", default_point = 1, question_id = question, company_id = company });

            Assert.Equal(yes.choice_id, edited.choice_id);
            Assert.True(added);
            // Ordering by choice_id gives the order of insertion, so the edited text must have
            // replaced the first choice in place.
            Assert.Equal(new[] { "Yes, always", "No", "Sometimes" }, service.Get_CAT_QuestionChoice(question).OrderBy(c => c.choice_id).Select(c => c.description).ToArray());
            // choice_id is nullable, so .Value is taken; after Upsertquestion has saved the choice
            // it holds the id.
            service.Deletequestion(no.choice_id.Value);
            Assert.Equal(new[] { "Yes, always", "Sometimes" }, service.Get_CAT_QuestionChoice(question).OrderBy(c => c.choice_id).Select(c => c.description).ToArray());
        }

        // The choice search lists the company's choices, marked as used once a level asks their question.
        [Fact]
        public void ChoiceSearchListsTheCompanysChoicesMarkedAsUsed()
        {
            int company = NewCompany();
            int question = NewCompany();
            var service = new QuestionChoiceService(Db, "Npgsql");
            service.Upsertquestion(new CATQuestionChoiceDetail { description = "Yes", question_id = question }, 5, company);
            // The same question but company + 1, so the company's search must not list this
            // choice.
            service.Upsertquestion(new CATQuestionChoiceDetail { description = "No", question_id = question }, 5, company + 1);
            // Linking the question to a level under the company is what should mark its choice as
            // used.
            new CATLevelQuestionRepository(Db, "Npgsql", "id").Insert(new CATLevelQuestion { cat_question_id = question, company_id = company, is_deleted = false });

            object found = service.Searchquestion(new PagingQuery { filter = new List<FilterNode>(), pageIndex = "1", pageSize = "10", sortField = "choice_id", sortOrder = "ASC" }, company);
            // This search's result carries its rows in a property named items, read by reflection.
            var yes = Assert.Single((IEnumerable<CATQuestionChoice>)found.GetType().GetProperty("items").GetValue(found));

            Assert.Equal("Yes", yes.description);
            Assert.True(yes.is_used_question);
        }

        // Deleting a question group (A, B or C) that a live test saved by the CAT setting service still uses
        // is refused and the group stays offered; an unused group is deleted and no longer offered.
        [Fact]
        public void GroupOfALiveTestIsRefusedAndAnUnusedOneDeleted()
        {
            int company = NewCompany();
            var a = new CATGroup_A_Service(Db, "Npgsql");
            var b = new CATGroup_B_Service(Db, "Npgsql");
            var c = new CATGroup_C_Service(Db, "Npgsql");
            // One tuple per group kind holding its create (title to id), delete (id to result) and
            // list (company to items) calls, so the same checks run over A, B and C.
            var kinds = new[]
            {
                Tuple.Create((Func<string, int>)(t => a.UpsertquestionGroup(new CATGroup_ADetail { title = t }, 5, company).id), a.DeletequestionGroup, a.GetCATGroupList),
                Tuple.Create((Func<string, int>)(t => b.UpsertquestionGroup(new CATGroup_BDetail { title = t }, 5, company).id), b.DeletequestionGroup, b.GetCATGroupList),
                Tuple.Create((Func<string, int>)(t => c.UpsertquestionGroup(new CATGroup_CDetail { title = t }, 5, company).id), c.DeletequestionGroup, c.GetCATGroupList)
            };
            // One group per kind is created for the test and one is left unused; index i in used
            // and unused lines up with kinds[i].
            var used = kinds.Select(k => k.Item1("Used")).ToList();
            var unused = kinds.Select(k => k.Item1("Unused")).ToList();
            using (var cnn = new NpgsqlConnection(Db))
            {
                cnn.Open();
                // Adds a code generation setting only when the table is empty, so repeated runs
                // never insert a second row.
                new NpgsqlCommand("insert into cat_code_generation_setting(cat_prefix, cat_last_seq_no, cat_manual_input, is_deleted) select 'CAT', 0, false, false where not exists (select 1 from cat_code_generation_setting)", cnn).ExecuteNonQuery();
            }
            // Saves a live CAT that refers to the three used groups; these references are what the
            // delete calls below must respect.
            Assert.NotNull(new CATSettingService(Db, "Npgsql").UpsertCAT(new CATSettingDetail { title = "Safety", code = "S1", cat_group_a = used[0], cat_group_b = used[1], cat_group_c = used[2], is_active = true }, 5, company));

            for (int i = 0; i < kinds.Length; i++)
            {
                // A delete result of 0 means refused; this group belongs to the live test.
                Assert.Equal(0, kinds[i].Item2(used[i]));
                // A delete result of 1 means the unused group was removed.
                Assert.Equal(1, kinds[i].Item2(unused[i]));
                // The list is keyed by group id in value and must now offer the used group alone.
                Assert.Equal(new[] { used[i] }, kinds[i].Item3(company).Select(g => g.value));
            }
        }

        // A CAT group deleted through its service is no longer listed by its search.
        [Fact]
        public void DeletedCatGroupIsNoLongerListed()
        {
            int company = NewCompany();
            var service = new CATGroupService(Db, "Npgsql");
            int kept = service.UpsertquestionGroup(new CATGroupDetail { title = "Kept" }, 5, company).id;
            // The "Gone" group is created and deleted at once, so only "Kept" should remain.
            service.DeletequestionGroup(service.UpsertquestionGroup(new CATGroupDetail { title = "Gone" }, 5, company).id);

            object found = service.SearchCATGroup(new PagingQuery { filter = new List<FilterNode>(), pageIndex = "1", pageSize = "10", sortField = "title", sortOrder = "ASC" }, company);
            // This search exposes its rows as resultData.
            Assert.Equal(new[] { kept }, ((IEnumerable<CATGroup>)found.GetType().GetProperty("resultData").GetValue(found)).Select(g => g.id));
        }

        // The answers search lists the company's CATs, each with the count of its answers that are not deleted.
        [Fact]
        public void AnswersSearchCountsOnlyTheLiveAnswersOfEachCat()
        {
            int company = NewCompany();
            var cats = new List<int>();
            using (var cnn = new NpgsqlConnection(Db))
            {
                cnn.Open();
                // Each string holds the is_deleted values of one CAT's answers. The first CAT gets
                // three answers with one deleted, so its live count is 2; the second gets one live
                // answer.
                foreach (string answers in new[] { "(false), (false), (true)", "(false)" })
                {
                    cats.Add((int)new NpgsqlCommand("insert into cat_setting (title, company_id, is_deleted) values ('Safety', " + company + ", false) returning id", cnn).ExecuteScalar());
                    // Builds one answer row per entry of the values list, e.g. "(false), (false),
                    // (true)" gives three rows with d as is_deleted.
                    new NpgsqlCommand("insert into cat_answer (cat_setting_id, company_id, is_deleted) select " + cats.Last() + ", " + company + ", d from (values " + answers + ") v(d)", cnn).ExecuteNonQuery();
                }
            }

            // SearchAnswers returns a plain object, which is cast to a three-part tuple whose
            // third item holds the listed rows.
            var found = (Tuple<int, int, object>)new CATAnswersService(Db, "Npgsql").SearchAnswers(new PagingQuery { filter = new List<FilterNode>(), pageIndex = "1", pageSize = "10", sortField = "id", sortOrder = "ASC" }, company);

            var listed = ((IEnumerable<CATAnswers>)found.Item3).ToList();
            Assert.Equal(cats, listed.Select(c => c.id));
            // The counts match the seeded data: 2 for the first CAT, with the deleted answer left
            // out, and 1 for the second.
            Assert.Equal(new[] { 2, 1 }, listed.Select(c => c.total_question_answered));
        }

        // A test's answer details give its group titles and the number of its attempts.
        [Fact]
        public void AnswerDetailsGiveTheGroupTitlesAndTheAttempts()
        {
            int company = NewCompany(), cat;
            using (var cnn = new NpgsqlConnection(Db))
            {
                cnn.Open();
                // Builds the table name from the kind, so "a" inserts into cat_group_a with the
                // title "Group a".
                Func<string, int> group = kind => (int)new NpgsqlCommand("insert into cat_group_" + kind + " (title, company_id, is_deleted) values ('Group " + kind + "', " + company + ", false) returning id", cnn).ExecuteScalar();
                // The three group calls run left to right while the string is built, and each
                // finishes before the setting insert is sent.
                cat = (int)new NpgsqlCommand("insert into cat_setting (title, company_id, is_deleted, cat_group_a, cat_group_b, cat_group_c) values ('Safety', " + company + ", false, " + group("a") + ", " + group("b") + ", " + group("c") + ") returning id", cnn).ExecuteScalar();
                // Two answers that are not deleted, so the attempt count below must be 2.
                new NpgsqlCommand("insert into cat_answer (cat_setting_id, company_id, is_deleted) values (" + cat + ", " + company + ", false), (" + cat + ", " + company + ", false)", cnn).ExecuteNonQuery();
            }

            CATAnswers details = Assert.Single(new CATAnswersService(Db, "Npgsql").GetAnswerDetails(cat));

            Assert.Equal("Group a Group b Group c", details.groupname_a + " " + details.groupname_b + " " + details.groupname_c);
            // Each answer row counts as one attempt.
            Assert.Equal(2, details.total_question_answered);
        }

        // An answer without a point scores the lowest score of the range, 200.
        [Fact]
        public void AnswerWithoutAPointScoresTheLowestScore()
        {
            int answer = NewCompany();
            using (var cnn = new NpgsqlConnection(Db))
            {
                cnn.Open();
                // Both details score 0 points (out of 5 and 4, weights 1 and 2), so the
                // recalculated score must sit at the bottom of the range.
                new NpgsqlCommand("insert into cat_answer_details (cat_answer_id, weight, point, max_point, score) values (" + answer + ", 1, 0, 5, 0), (" + answer + ", 2, 0, 4, 0)", cnn).ExecuteNonQuery();
            }

            Assert.Equal(200, new CATAnswerDetailsService(Db, "Npgsql").GetRecalculatedScore(answer));
        }

        // A CAT's highest score adds up all its questions, each worth the points of its
        // choices at the level times the level's weight; "next question" asks each question once.
        [Fact]
        public void MaxScoreAddsThePointsOfEveryQuestionAsked()
        {
            int company = NewCompany();
            var questions = new CATQuestionRepository(Db, "Npgsql", "id");
            var choices = new CATQuestionChoiceRepository(Db, "Npgsql", "choice_id");
            // Creates one active question with a choice per entry in points and returns the
            // question id.
            Func<string, int[], int> question = (text, points) =>
            {
                int id = questions.Insert(new CATQuestion { que_description = text, is_active = true, company_id = company }).id;
                foreach (int point in points)
                    choices.Insert(new CATQuestionChoice { description = text + point, default_point = point, question_id = id, company_id = company });
                return id;
            };
            // Choice points add up per question: A 2 + 3 = 5, B 4 + 0 = 4, C 8, so the three
            // together make 17.
            int a = question("A", new[] { 2, 3 }), b = question("B", new[] { 4, 0 }), c = question("C", new[] { 8 });
            // The valid dates are today and the starting action is to take the next question.
            var setting = new CATSettingRepository(Db, "Npgsql", "id").Insert(new CATSetting { title = "Safety", company_id = company, is_active = true, valid_from = DateTime.Today, valid_to = DateTime.Today, starting_action = (int)POCOs.Enums.CAT_Setting_Starting_Action.NEXTQUESTION });
            int level = new CATSettingLevelRepository(Db, "Npgsql", "id").Insert(new CATSettingLevel { cat_setting_id = setting.id, title = "Easy", weight = 1, active = true, company_id = company }).id;
            // The questions are saved out of display order (C, A, B) with orders 3, 1, 2. Asking
            // each of the three once still totals 17 with weight 1.
            new CATLevelQuestionService(Db, "Npgsql").UpsertCATSettingLevelQuestion(new List<CATLevelQuestionDetail>
            {
                new CATLevelQuestionDetail { cat_setting_level_id = level, cat_question_id = c, display_order = 3 },
                new CATLevelQuestionDetail { cat_setting_level_id = level, cat_question_id = a, display_order = 1 },
                new CATLevelQuestionDetail { cat_setting_level_id = level, cat_question_id = b, display_order = 2 }
            }, 5, company);

            // Three questions asked on a level with three questions: 5 + 4 + 8 = 17 times weight
            // 1.
            decimal max = new CATMaxScoreModule(Db, "Npgsql").CalculateMaxScore(new CATSettingDetail { id = setting.id, no_of_questions = 3, starting_level = level, starting_action = setting.starting_action });

            Assert.Equal(17, max);
            // A level with no question to start from scores 0.
            int empty = new CATSettingLevelRepository(Db, "Npgsql", "id").Insert(new CATSettingLevel { cat_setting_id = setting.id, title = "Empty", weight = 1, active = true, company_id = company }).id;
            // No level question rows point to the new level, so there is nothing to ask and the
            // score is 0.
            Assert.Equal(0, new CATMaxScoreModule(Db, "Npgsql").CalculateMaxScore(new CATSettingDetail { id = setting.id, no_of_questions = 3, starting_level = empty, starting_action = setting.starting_action }));
            // A flow rule that asks the level's next question stops the count when the level runs out.
            int rule = new CATFlowRuleRepository(Db, "Npgsql", "id").Insert(new CATFlowRule { cat_setting_id = setting.id, title = "Next", active = true, action = (int)POCOs.Enums.CATRuleActions.Pick_NEXT_Question_based_on_Question_Ordering_Level_Question, level = level, company_id = company }).id;
            // The rule's condition is the current answer status being CORRECT.
            new CATFlowRuleConditionRepository(Db, "Npgsql", "id").Insert(new CATFlowRuleCondition { cat_flow_rule_id = rule, parameter_id = (int)POCOs.Enums.CATRuleConditionParameter.CURRENT_ANSWER_STATUS, value = "CORRECT", company_id = company });
            // Five questions are asked for, but the level holds three, so the total still stops at
            // 17.
            Assert.Equal(17, new CATMaxScoreModule(Db, "Npgsql").CalculateMaxScore(new CATSettingDetail { id = setting.id, no_of_questions = 5, starting_level = level, starting_action = setting.starting_action }));
        }

        // A simulation over a level that takes its entire library starts with the library's
        // next (second) question by display order each time and asks each of its questions once.
        [Fact]
        public void LibraryLevelSimulationAsksEachQuestionOnceFromTheNext()
        {
            int company = NewCompany(), library = NewCompany();
            var questions = new CATQuestionRepository(Db, "Npgsql", "id");
            var choices = new CATQuestionChoiceRepository(Db, "Npgsql", "choice_id");
            var ids = new List<CATQuestionLibraryVisibleTo>();
            foreach (int point in new[] { 2, 5 })
            {
                int id = questions.Insert(new CATQuestion { que_description = "Q" + point, is_active = true, company_id = company }).id;
                choices.Insert(new CATQuestionChoice { description = "Yes", default_point = point, question_id = id, company_id = company });
                // Only id is set; that is the question id the library assignment below needs.
                ids.Add(new CATQuestionLibraryVisibleTo { id = id });
            }
            // Both questions go into the library under the company, done by user 5.
            questions.AddAssignedLibraryToQuestion(ids, library, company, 5);
            var setting = new CATSettingRepository(Db, "Npgsql", "id").Insert(new CATSetting { title = "Safety", company_id = company, is_active = true, valid_from = DateTime.Today, valid_to = DateTime.Today, starting_action = (int)POCOs.Enums.CAT_Setting_Starting_Action.NEXTQUESTION });
            // The level takes its questions from the whole library, not from level question rows.
            int level = new CATSettingLevelRepository(Db, "Npgsql", "id").Insert(new CATSettingLevel { cat_setting_id = setting.id, title = "All", weight = 1, active = true, company_id = company, is_entire_library = true, library_id = library }).id;
            var module = new CATMaxScoreModule(Db, "Npgsql");
            Func<int, decimal> max = count => module.CalculateMaxScore(new CATSettingDetail { id = setting.id, no_of_questions = count, starting_level = level, starting_action = setting.starting_action });

            // Run six times so that a random pick would show up. One question must score 5 each
            // time, i.e. the second question, not Q2's 2.
            Assert.All(Enumerable.Range(0, 6).Select(i => max(1)), first => Assert.Equal(5, first));
            // Three are asked for but the library holds two, so each is asked once: 5 + 2 = 7.
            Assert.Equal(7, max(3));
        }
    
        // The nightly sync publishes a product whose publish date has passed, archives one
        // whose archive date has passed, and leaves a product scheduled for later as a draft.
        [Fact]
        public void DatabaseSyncPublishesAndArchivesScheduledProducts()
        {
            int company = NewCompany();
            int due, expired, later;
            using (var cnn = new NpgsqlConnection(Db))
            {
                cnn.Open();
                // Inserts a product with the given auto-publish and auto-archive flags, dates and
                // starting status, and returns its id.
                Func<bool, DateTime?, bool, DateTime?, int, int> product = (publish, publishOn, archive, archiveOn, status) =>
                {
                    var cmd = new NpgsqlCommand("insert into mag_product(company_id, status, is_auto_publish, auto_publish_date, is_auto_archive, auto_archive_date) values (@c, @s, @p, @pd, @a, @ad) returning id", cnn);
                    cmd.Parameters.AddWithValue("c", company);
                    cmd.Parameters.AddWithValue("s", status);
                    cmd.Parameters.AddWithValue("p", publish);
                    // A C# null is sent as DBNull.Value so the column is stored as NULL.
                    cmd.Parameters.AddWithValue("pd", (object)publishOn ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("a", archive);
                    cmd.Parameters.AddWithValue("ad", (object)archiveOn ?? DBNull.Value);
                    return (int)cmd.ExecuteScalar();
                };
                // Auto-publish date a day in the past, starting status 10.
                due = product(true, DateTime.UtcNow.AddDays(-1), false, null, 10);
                // Auto-archive date a day in the past, starting status 20.
                expired = product(false, null, true, DateTime.UtcNow.AddDays(-1), 20);
                // Auto-publish date five days ahead, so the sync must leave it at status 10.
                later = product(true, DateTime.UtcNow.AddDays(5), false, null, 10);
            }

            // Runs the sync itself; the statuses are read back afterwards on a new connection.
            new DatabaseMaintanceService(Db, "Npgsql").Execute_database_sync_actions();

            using (var cnn = new NpgsqlConnection(Db))
            {
                cnn.Open();
                Func<int, int> status = id =>
                {
                    var cmd = new NpgsqlCommand("select status from mag_product where id = @id", cnn);
                    cmd.Parameters.AddWithValue("id", id);
                    return (int)cmd.ExecuteScalar();
                };
                // Due product moves from status 10 to 20.
                Assert.Equal(20, status(due));
                // Expired product moves from status 20 to 30.
                Assert.Equal(30, status(expired));
                Assert.Equal(10, status(later));
            }
        }

        // The duplicate check finds a question by its description among the questions not deleted, and a
        // category's children are counted under their own parent only: the where text of the call is applied.
        [Fact]
        public void DuplicateQuestionAndChildCountReadOnlyTheRowsOfTheirCondition()
        {
            int company = NewCompany();
            string text = "Is the door locked " + Guid.NewGuid() + "?";
            using (var cnn = new NpgsqlConnection(Db))
            {
                cnn.Open();
                // One command runs both inserts and shares the parameters. Only the first row
                // matches the text exactly and is not deleted; two categories have the company as
                // parent and one has company + 1.
                var cmd = new NpgsqlCommand("insert into cat_question(que_description, company_id, is_deleted) values (@t, @c, false), (@t, @c, true), ('Other ' || @t, @c, false);"
                    + "insert into mag_search_category(parent_id, company_id, is_deleted) values (@c, @c, false), (@c, @c, false), (@c + 1, @c, false);", cnn);
                cmd.Parameters.AddWithValue("t", text);
                cmd.Parameters.AddWithValue("c", company);
                cmd.ExecuteNonQuery();
            }

            // Only the exact description among rows that are not deleted may come back; the
            // deleted copy and the "Other" row must not.
            var duplicates = new Temp_QuestionService(Db, "Npgsql").IsExist_List(text, null);
            // The company value is passed as the parent id, so the count must be the two children
            // under it, not the one under company + 1.
            int children = new SELMELIN.Data.Services.Magazine.SearchCategoryService(Db, "Npgsql").GetTotalSearchCategoryCountByParentId(company);

            Assert.Equal(text, Assert.Single(duplicates).que_description);
            Assert.Equal(2, children);
        }
    }
}
