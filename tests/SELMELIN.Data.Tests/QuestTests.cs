/*
 * Tests the questionnaire lifecycle through QuestionnaireManager against PostgreSQL: saving
 * drafts, publishing and republishing, answer sheets, evaluation scoring on the web and on mobile,
 * exports, targets, calendar events, categories, attachments and templates. In most tests one id
 * from NewCompanyID is the company, the person and the store at once, so the store-user link, the
 * "u_" and "s_" targets and the sheet lookups all meet on one value. NewQuestionnaire builds a
 * one-section, one-question draft, PublishedQuestionnaire saves and publishes it, and
 * PublishedEvaluation adds two scored questions before publishing. Results are checked through the
 * manager, the exported workbook or direct SQL.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Npgsql;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using Xunit;

namespace SELMELIN.Data.Tests
{
    // Questionnaires, through QuestionnaireManager as the web site builds it.
    public class QuestTests
    {
        /// <summary>
        /// Read once when the class is first used; a missing PgSqlServices entry makes the indexer
        /// return null, so the class fails to initialize.
        /// </summary>
        private static readonly string Db = ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString;

        static int NewCompanyID()
        {
            // Seeding from a Guid's hash gives each call its own seed even when calls follow one
            // another quickly; results run from 800000001 to 899999998, leaving room for the +1
            // and +2 ids some tests use without overflowing int.
            return 800000000 + new Random(Guid.NewGuid().GetHashCode()).Next(1, 99999999);
        }

        static void LinkStoreUser(int companyID, int storeID, int personID)
        {
            // Links a person to a store of the company with role_id 1, on a new connection per
            // call; targets of a published questionnaire are linked this way before publishing.
            using (var conn = new NpgsqlConnection(Db))
            {
                conn.Open();
                var cmd = new NpgsqlCommand("insert into company_store_users (store_id, company_id, user_id, role_id) values (@s, @c, @u, 1)", conn);
                cmd.Parameters.AddWithValue("s", storeID);
                cmd.Parameters.AddWithValue("c", companyID);
                cmd.Parameters.AddWithValue("u", personID);
                cmd.ExecuteNonQuery();
            }
        }

        // A draft with one question, published to one person in one store; returns its id.
        static int PublishedQuestionnaire(QuestionnaireManager manager, int companyID)
        {
            // Company, store and person share one id, so the link, the targets and the later sheet
            // lookups all use companyID.
            LinkStoreUser(companyID, companyID, companyID);
            // Saved as a draft with "en" and "quest", then published; a null publish result fails
            // the calling test.
            var saved = manager.SaveQuestionnaire(NewQuestionnaire("Quest " + companyID, companyID, companyID), (int)Enums.QuestionnaireStatusDescr.Draft, companyID, companyID, "en", "quest");
            Assert.NotNull(manager.PublishQuestionnaire(saved.Header.questionnaire_id, "en", "quest"));
            return saved.Header.questionnaire_id;
        }

        static QuestionnaireInfo NewQuestionnaire(string title, int personID, int storeID)
        {
            // Builds an unsaved draft: the section's -1 is a temporary id, and the question points
            // at it with the same -1 before either is stored.
            var section = new QuestionnaireSection { questionnaire_section_id = -1, title = "Shelf", order_no = 1, ValidationResults = new List<CustomValidationResult>() };
            var question = new QuestionnaireQuestion
            {
                questionnaire_question_id = 0,
                questionnaire_section_id = -1,
                description = "Is the shelf full?",
                question_type = (int)QuestionType.MultipleSingle,
                order_no = 1,
                estimated_completion_seconds = 30,
                Choices = new List<QuestionnaireQuestionChoice>
                {
                    new QuestionnaireQuestionChoice { description = "Yes", order_no = 1 },
                    new QuestionnaireQuestionChoice { description = "No", order_no = 2 }
                }
            };
            return new QuestionnaireInfo
            {
                Header = new Questionnaire { title = title, description = "Weekly shelf check", start_date = DateTime.Today.AddDays(1), completion_days_limit = 7, target = "u_" + personID, target_stores = "s_" + storeID },
                Sections = new List<QuestionnaireSection> { section },
                Details = new List<QuestionnaireQuestion> { question },
                Relations = new List<QuestionnaireRelation>(),
                Resources = new List<QuestionnaireResource>(),
                QuestionGroups = new List<QuestionnaireQuestionGroup>(),
                PointSystemRules = new List<PointSystemRule>()
            };
        }

        // A questionnaire with a section and a question with choices is saved as a draft,
        // read back whole, published (an answer sheet for the targeted person and store), then
        // stopped.
        [Fact]
        public void QuestionnaireManager_SavesReadsPublishesAndStopsQuestionnaire()
        {
            int companyID = NewCompanyID();
            // personID and storeID equal companyID, matching the link made next.
            int personID = companyID;
            int storeID = companyID;
            LinkStoreUser(companyID, storeID, personID);
            string title = "Shelf check " + companyID;
            var manager = new QuestionnaireManager(new ApplicationDbContext());

            var saved = manager.SaveQuestionnaire(NewQuestionnaire(title, personID, storeID), (int)Enums.QuestionnaireStatusDescr.Draft, companyID, personID, "en", "quest");
            Assert.NotNull(saved);
            // IsValid reports that the draft passed validation on save.
            Assert.True(saved.IsValid);
            int questionnaireID = saved.Header.questionnaire_id;
            // A stored questionnaire has a positive id.
            Assert.True(questionnaireID > 0);

            var read = manager.GetQuestionnaireInfo(questionnaireID, "en");
            Assert.Equal(title, read.Header.title);
            Assert.Equal((int)Enums.QuestionnaireStatusDescr.Draft, read.Header.status);
            Assert.Equal(companyID, read.Header.company_id);
            var section = Assert.Single(read.Sections);
            Assert.Equal("Shelf", section.title);
            var question = Assert.Single(read.Details);
            Assert.Equal("Is the shelf full?", question.description);
            // The saved question must point at the saved section, so the temporary -1 link was
            // resolved on save.
            Assert.Equal(section.questionnaire_section_id, question.questionnaire_section_id);
            // Choices are ordered by order_no, since the read order is not relied on.
            Assert.Equal(new[] { "Yes", "No" }, question.Choices.OrderBy(c => c.order_no).Select(c => c.description).ToArray());

            var published = manager.PublishQuestionnaire(questionnaireID, "en", "quest");
            Assert.NotNull(published);
            var header = manager.GetQuestionnaireInfo(questionnaireID, "en").Header;
            Assert.Equal((int)Enums.QuestionnaireStatusDescr.Published, header.status);
            // Publishing sets a release date.
            Assert.NotNull(header.release_date);
            // Publishing creates one sheet for the targeted person in the targeted store.
            var sheet = Assert.Single(manager.GetQuestionnaireAnswers(companyID, personID, storeID));
            Assert.Equal(questionnaireID, sheet.questionnaire_id);

            // Stopping takes a reason, which is kept as reason_finished.
            var stopped = manager.StopQuestionnaire(questionnaireID, "en", "quest", "season over");
            Assert.NotNull(stopped);
            header = manager.GetQuestionnaireInfo(questionnaireID, "en").Header;
            Assert.Equal((int)Enums.QuestionnaireStatusDescr.Closed, header.status);
            Assert.Equal("season over", header.reason_finished);
        }

        // The questionnaires overview of a person in a store lists the company's two questionnaires
        // published to him there.
        [Fact]
        public void QuestionnairesOverviewListsTheTwoQuestionnairesPublishedToThePerson()
        {
            int companyID = NewCompanyID(), storeID;
            using (var conn = new NpgsqlConnection(Db))
            {
                conn.Open();
                // A real store row is inserted and its generated store_id is used, unlike the
                // tests that reuse the company id as the store.
                var cmd = new NpgsqlCommand("insert into company_stores (company_id, store_code, description) values (@c, 'S1', 'Main') returning store_id", conn);
                cmd.Parameters.AddWithValue("c", companyID);
                storeID = (int)cmd.ExecuteScalar();
            }
            LinkStoreUser(companyID, storeID, companyID);
            var manager = new QuestionnaireManager(new ApplicationDbContext());
            var titles = new[] { "Shelf " + companyID, "Till " + companyID };
            // Each title is saved as a draft and published at once, targeting the same person and
            // store.
            foreach (string title in titles)
                Assert.NotNull(manager.PublishQuestionnaire(manager.SaveQuestionnaire(NewQuestionnaire(title, companyID, storeID), (int)Enums.QuestionnaireStatusDescr.Draft, companyID, companyID, "en", "quest").Header.questionnaire_id, "en", "quest"));

            // Called for company and person companyID in the new store, with 10 and 0 as the last
            // two arguments.
            var overview = manager.GetQuestionnaireOverviewInitialData(companyID, companyID, storeID, 10, 0);

            // Sorted titles are compared; "Shelf" sorts before "Till", matching the array.
            Assert.Equal(titles, overview.Select(o => o.questionnaire_title).OrderBy(t => t));
        }

        // Pools: the questionnaire pool grid, on its PostgreSQL connection, lists the company's pools whose title
        // matches the filter, not another title nor another company's pool.
        [Fact]
        public void QuestionnairePoolGridFilteredByTitleListsTheMatchingPool()
        {
            int companyID = NewCompanyID();
            using (var conn = new NpgsqlConnection(Db))
            {
                conn.Open();
                // Three pools: two titles for the company and a "Shelf audit" for company + 1, so
                // the result must be narrowed by both title and company.
                var cmd = new NpgsqlCommand("insert into questionnaire_pool (company_id, title, create_date) values (@c, 'Shelf audit', now()), (@c, 'Cash audit', now()), (@c + 1, 'Shelf audit', now())", conn);
                cmd.Parameters.AddWithValue("c", companyID);
                cmd.ExecuteNonQuery();
            }
            // Signs in with companyID for both arguments before the search.
            WebRequest.SignIn(companyID, companyID);
            // A "like" filter with "Shelf" on title, sorted by title ascending.
            var paging = new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode> { new Binarytree.Data.Extenders.FilterNode("Shelf", "title", "like") }, sortField = "title", sortOrder = "ASC", totalPages = "0", totalRows = "0", pageIndex = "1", pageSize = "10" };

            var pools = (List<QuestionnairePool>)new SearchEngine(new ApplicationDbContext()).SearchQuestionnairePools(new LoginInfo { person_id = companyID, company = companyID }, paging);

            var pool = Assert.Single(pools);
            // Title and company are joined into one string so a single assertion checks both.
            Assert.Equal("Shelf audit/" + companyID, pool.title + "/" + pool.company_id);
        }
    
        // Answering: a sheet whose questions are all confirmed is finished on save, and the
        // company task it answers goes to review (60) when the task requires review.
        [Fact]
        public void SaveQuestionnaireAnswer_AllConfirmedFinishesSheetAndSendsTaskToReview()
        {
            int companyID = NewCompanyID();
            var manager = new QuestionnaireManager(new ApplicationDbContext());
            PublishedQuestionnaire(manager, companyID);
            int taskID;
            using (var conn = new NpgsqlConnection(Db))
            {
                conn.Open();
                // A task with status 40 that requires review; the sheet is linked to it before
                // saving.
                var cmd = new NpgsqlCommand("insert into company_task (company_id, status, requires_review) values (@c, 40, true) returning task_id", conn);
                cmd.Parameters.AddWithValue("c", companyID);
                taskID = (int)cmd.ExecuteScalar();
            }

            // The only sheet of the published questionnaire for this person and store.
            var sheet = Assert.Single(manager.GetQuestionnaireAnswers(companyID, companyID, companyID));
            var answer = manager.GetQuestionnaireAnswerInfo(sheet.questionnaire_answer_id);
            // A fresh sheet is not finished.
            Assert.False(answer.QuestionnaireAnswer.finished);
            var questionAnswer = Assert.Single(answer.QuestionAnswers);
            // The question answer has one detail per choice, Yes and No.
            Assert.Equal(2, questionAnswer.Details.Count);
            // The first detail's base_value_id is kept to check the stored selection afterwards.
            int chosen = questionAnswer.Details[0].base_value_id;
            questionAnswer.Details[0].answer_selected = true;
            // Confirming the only question leaves every question confirmed, which lets the save
            // finish the sheet.
            questionAnswer.confirmed = true;
            // Links the sheet to the task, so the save changes that task's status.
            answer.QuestionnaireAnswer.answer_for_company_task_id = taskID;
            Assert.NotNull(manager.SaveQuestionnaireAnswer(answer, companyID, companyID));

            var read = manager.GetQuestionnaireAnswerInfo(sheet.questionnaire_answer_id);
            Assert.True(read.QuestionnaireAnswer.finished);
            Assert.NotNull(read.QuestionnaireAnswer.date_finished);
            // Exactly one detail comes back selected, and it is the chosen one.
            var selected = Assert.Single(Assert.Single(read.QuestionAnswers).Details, d => d.answer_selected);
            Assert.Equal(chosen, selected.base_value_id);
            using (var conn = new NpgsqlConnection(Db))
            {
                conn.Open();
                // The task's status is read straight from the table.
                var cmd = new NpgsqlCommand("select status from company_task where task_id = @t", conn);
                cmd.Parameters.AddWithValue("t", taskID);
                Assert.Equal(60, (int)cmd.ExecuteScalar());
            }
        }

        // Export: the answers export of a questionnaire lists each answer detail of the
        // finished sheets, of every person who answered, with its question type and whether the
        // choice was selected, and nothing of a sheet left unanswered.
        [Fact]
        public void AnswersExportListsDetailsOfEachFinishedSheet()
        {
            int companyID = NewCompanyID();
            // Three consecutive ids serve as persons; the store is still companyID.
            int[] persons = { companyID, companyID + 1, companyID + 2 };
            var manager = new QuestionnaireManager(new ApplicationDbContext());
            var info = NewQuestionnaire("Export " + companyID, companyID, companyID);
            // Targets all three persons as a comma-separated list, "u_" plus each id.
            info.Header.target = string.Join(",", persons.Select(p => "u_" + p));
            using (var conn = new NpgsqlConnection(Db))
            {
                conn.Open();
                foreach (int person in persons)
                {
                    LinkStoreUser(companyID, companyID, person);
                    // Each person is stored with full name "Ann P" plus the id and username "user"
                    // plus the id; the export's Full Name column and the later query rely on these
                    // values.
                    var cmd = new NpgsqlCommand("insert into person (person_id, first_name, last_name, username) values (@p, 'Ann', @l, @u)", conn);
                    cmd.Parameters.AddWithValue("p", person);
                    cmd.Parameters.AddWithValue("l", "P" + person);
                    cmd.Parameters.AddWithValue("u", "user" + person);
                    cmd.ExecuteNonQuery();
                }
            }
            int questionnaireID = manager.SaveQuestionnaire(info, (int)Enums.QuestionnaireStatusDescr.Draft, companyID, companyID, "en", "quest").Header.questionnaire_id;
            Assert.NotNull(manager.PublishQuestionnaire(questionnaireID, "en", "quest"));
            // Only the first two persons answer, each selecting the first choice (Yes) and
            // confirming it.
            foreach (int person in persons.Take(2))
            {
                var answer = manager.GetQuestionnaireAnswerInfo(Assert.Single(manager.GetQuestionnaireAnswers(companyID, person, companyID)).questionnaire_answer_id);
                answer.QuestionAnswers[0].Details[0].answer_selected = true;
                answer.QuestionAnswers[0].confirmed = true;
                Assert.NotNull(manager.SaveQuestionnaireAnswer(answer, companyID, person));
            }
            // Signs in with companyID for both arguments before the export.
            WebRequest.SignIn(companyID, companyID);

            // The export returns the workbook as bytes; the questionnaire id is passed as a
            // string.
            byte[] file = manager.ExportQuestionnaireAnswers(new LoginInfo { person_id = companyID, company = companyID }, questionnaireID.ToString());

            using (var package = new OfficeOpenXml.ExcelPackage(new System.IO.MemoryStream(file)))
            {
                var sheet = package.Workbook.Worksheets[1];
                // Maps each header text in row 1 to its column number, so cells are then found by
                // header name.
                var columns = Enumerable.Range(1, sheet.Dimension.End.Column).ToDictionary(c => sheet.Cells[1, c].Text, c => c);
                // Data rows run from row 2 to the last used row.
                var rows = Enumerable.Range(2, sheet.Dimension.End.Row - 1).ToList();
                // Two finished sheets times two choices give four rows; the third person's open
                // sheet adds none.
                Assert.Equal(4, rows.Count);
                // Names are sorted, so the export's row order does not matter.
                Assert.Equal(new[] { "Ann P" + persons[0], "Ann P" + persons[0], "Ann P" + persons[1], "Ann P" + persons[1] }, rows.Select(r => sheet.Cells[r, columns["Full Name"]].Text).OrderBy(n => n).ToArray());
                Assert.Equal(new[] { "No", "No", "Yes", "Yes" }, rows.Select(r => sheet.Cells[r, columns["Choice Description"]].Text).OrderBy(n => n).ToArray());
                // Question type, choice and selected flag are joined per row: Yes was selected (1)
                // and No was not (0), for each of the two persons.
                Assert.Equal(new[] { "multiplesingle No 0", "multiplesingle No 0", "multiplesingle Yes 1", "multiplesingle Yes 1" }, rows.Select(r => sheet.Cells[r, columns["Question Type"]].Text + " " + sheet.Cells[r, columns["Choice Description"]].Text + " " + sheet.Cells[r, columns["Was choice from Multiple Choice selected?"]].Text).OrderBy(n => n).ToArray());
                Assert.All(rows, r => Assert.Equal("Is the shelf full?", sheet.Cells[r, columns["Question"]].Text));
            }
            // The unanswered sheet's rows have no finish date.
            var unfinished = new Binarytree.Data.Extenders.QueryExtender { Where = "questionnaire_id = @q and username = @u" };
            unfinished.Parameters.Add("@q", questionnaireID);
            unfinished.Parameters.Add("@u", "user" + persons[2]);
            // The connection comes from the data project's helper and is disposed after the query.
            using (var exe = new Binarytree.Data.SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
            {
                var sheetRows = (IEnumerable<QuestionnaireAnswersToExcell>)exe.Select<QuestionnaireAnswersToExcell>(unfinished);
                // The unanswered sheet does have rows, but none of them has a finish date.
                Assert.NotEmpty(sheetRows);
                Assert.All(sheetRows, r => Assert.Null(r.date_finished));
            }
        }

        // Schedule: publishing again a published questionnaire counts one more iteration and
        // gives the targets a new sheet for it, beside the first one.
        [Fact]
        public void PublishQuestionnaire_RepublishAddsSheetOfNextIteration()
        {
            int companyID = NewCompanyID();
            var manager = new QuestionnaireManager(new ApplicationDbContext());
            // The first publish gives iteration 0.
            int questionnaireID = PublishedQuestionnaire(manager, companyID);

            // The already published questionnaire is published again.
            Assert.NotNull(manager.PublishQuestionnaire(questionnaireID, "en", "quest"));

            // questionnaire_iterations counts the republish, so it reads 1.
            Assert.Equal(1, manager.GetQuestionnaireInfo(questionnaireID, "en").Header.questionnaire_iterations);
            var sheets = manager.GetQuestionnaireAnswers(companyID, companyID, companyID);
            // The person keeps the iteration 0 sheet and gets one for iteration 1.
            Assert.Equal(new[] { 0, 1 }, sheets.Select(a => a.questionnaire_iteration).OrderBy(i => i).ToArray());
        }

        // Schedule: a questionnaire republished on a schedule ends its completion limit after
        // the last recurrence, not after the start date.
        [Fact]
        public void SaveQuestionnaire_ScheduledRepublishEndsAfterLastRecurrence()
        {
            int companyID = NewCompanyID();
            var manager = new QuestionnaireManager(new ApplicationDbContext());
            var info = NewQuestionnaire("Scheduled " + companyID, companyID, companyID);
            // With the 7-day limit from NewQuestionnaire, the expected end is today + 30 + 7, that
            // is today + 37.
            var lastRecurrence = DateTime.Today.AddDays(30);
            info.Header.scheduled_republish = true;
            info.Header.last_recurrence_at = lastRecurrence;

            var saved = manager.SaveQuestionnaire(info, (int)Enums.QuestionnaireStatusDescr.Draft, companyID, companyID, "en", "quest");

            var header = manager.GetQuestionnaireInfo(saved.Header.questionnaire_id, "en").Header;
            Assert.Equal(lastRecurrence.AddDays(7), header.end_date);
            // The start date stays tomorrow, as given.
            Assert.Equal(DateTime.Today.AddDays(1), header.start_date);
        }

        // Schedule: a longer completion limit on a draft leaves it a draft; only a closed
        // questionnaire is reopened.
        [Fact]
        public void UpdateCompletionLimitDays_LongerLimitLeavesDraftADraft()
        {
            int companyID = NewCompanyID();
            var manager = new QuestionnaireManager(new ApplicationDbContext());
            int questionnaireID = manager.SaveQuestionnaire(NewQuestionnaire("Draft " + companyID, companyID, companyID), (int)Enums.QuestionnaireStatusDescr.Draft, companyID, companyID, "en", "quest").Header.questionnaire_id;

            // The new limit is sent as the string "10", against the draft's 7.
            var result = manager.UpdateCompletionLimitDays(new QuestionnaireUpdatableFields { questionnaire_id = questionnaireID, completion_days_limit = "10" }, companyID);

            // The returned status and the stored status both remain draft.
            Assert.Equal((int)Enums.QuestionnaireStatusDescr.Draft, result.questionnaire_status);
            Assert.Equal((int)Enums.QuestionnaireStatusDescr.Draft, manager.GetQuestionnaireInfo(questionnaireID, "en").Header.status);
        }

        // Targets: users targeted in a store are a valid target when one of them works
        // there, even if the last one listed does not.
        [Fact]
        public void ValidateTargets_ValidWhenAnEarlierTargetedUserWorksInTheStore()
        {
            int companyID = NewCompanyID();
            // Only companyID is linked to store companyID; companyID + 1 is not.
            LinkStoreUser(companyID, companyID, companyID);
            var info = NewQuestionnaire("Targets " + companyID, companyID, companyID);
            info.Header.company_id = companyID;
            // The lists are set directly: the linked person first, the unlinked one last.
            info.Header.targetList = new List<string> { "u_" + companyID, "u_" + (companyID + 1) };
            info.Header.target_storesList = new List<string> { "s_" + companyID };

            Assert.True(new QuestionnaireManager(new ApplicationDbContext()).ValidateTargets(info, companyID));
        }

        // A published evaluation of a single choice (10 points, "Yes" scores 100), a multiple
        // choice (10 points, its choices scoring 50, 25 and 30 in percent) and a yes/no (20
        // points, "yes" correct); returns its id.
        static int PublishedEvaluation(QuestionnaireManager manager, int companyID, bool onDemand)
        {
            LinkStoreUser(companyID, companyID, companyID);
            var info = NewQuestionnaire("Evaluation " + companyID, companyID, companyID);
            // onDemand sets available_on_demand, which decides whether the mobile offer lists the
            // evaluation.
            info.Header.available_on_demand = onDemand;
            // Scores the question from NewQuestionnaire: 10 points, with the Yes choice scoring
            // 100; No gets no score. The three questions add up to 10 + 10 + 20 = 40 points, the
            // base of every percent below.
            info.Details[0].points = 10;
            info.Details[0].Choices[0].score = 100;
            info.Details.Add(new QuestionnaireQuestion
            {
                questionnaire_section_id = -1,
                description = "What is on display?",
                question_type = (int)QuestionType.MultipleMany,
                order_no = 2,
                estimated_completion_seconds = 30,
                points = 10,
                Choices = new List<QuestionnaireQuestionChoice>
                {
                    new QuestionnaireQuestionChoice { description = "Posters", order_no = 1, score = 50 },
                    new QuestionnaireQuestionChoice { description = "Prices", order_no = 2, score = 25 },
                    new QuestionnaireQuestionChoice { description = "Samples", order_no = 3, score = 30 }
                }
            });
            // The yes/no question has no choices; correct_answer true makes a "yes" earn its 20
            // points.
            info.Details.Add(new QuestionnaireQuestion { questionnaire_section_id = -1, description = "Is the floor clean?", question_type = (int)QuestionType.Boolean, order_no = 3, estimated_completion_seconds = 10, points = 20, correct_answer = true });
            var saved = manager.SaveQuestionnaire(info, (int)Enums.QuestionnaireStatusDescr.Draft, companyID, companyID, "en", "quest");
            Assert.NotNull(manager.PublishQuestionnaire(saved.Header.questionnaire_id, "en", "quest"));
            return saved.Header.questionnaire_id;
        }

        static int ChoiceID(List<QuestionnaireQuestion> questions, string description)
        {
            // Finds a stored choice id by description across all questions; the descriptions are
            // unique here, and a duplicate would make Single throw.
            return questions.SelectMany(q => q.Choices).Single(c => c.description == description).questionnaire_question_choice_id;
        }

        // The app's auto-save of a yes/no answer ("yes") of an answer sheet.
        static void AnswerYes(QuestionnaireManager manager, int questAnswerID, int personID)
        {
            // The yes/no answer is the question answer whose answer_type_id is Boolean, and its id
            // is what the auto-save targets.
            int yesNoID = manager.GetQuestionnaireAnswerInfo(questAnswerID).QuestionAnswers.Single(a => a.answer_type_id == (int)QuestionType.Boolean).questionnaire_question_answer_id;
            Assert.True(manager.AutoSaveEvaluationAnswer(new AutoSaveEvaluationAnswerDTO { is_bool_question = true, answer_selected = true, questionnaire_question_answer_id = yesNoID }, personID));
        }

        // Evaluation on the web: each question answer earns its question's points times its
        // selected choices' scores (in percent, added up for a multiple choice) or, for a yes/no,
        // its points when correct; the answer earns their sum, and the submit returns it in
        // percent of the points the questions can earn; the report (whole points a question), the
        // evaluation VM and the team's evaluation history of a task read the same points back.
        [Fact]
        public void SubmitEvaluationAnswer_ScoresAnswersAndReportVMAndTeamHistoryReadThem()
        {
            int companyID = NewCompanyID();
            var manager = new QuestionnaireManager(new ApplicationDbContext());
            // Questions read back after publishing carry the stored choice ids that ChoiceID looks
            // up.
            var questions = manager.GetQuestionnaireQuestions(PublishedEvaluation(manager, companyID, false));
            int sheetID = Assert.Single(manager.GetQuestionnaireAnswers(companyID, companyID, companyID)).questionnaire_answer_id;
            AnswerYes(manager, sheetID, companyID);
            // Yes, Posters and Prices are chosen, and the yes/no has already been answered yes.
            var chosen = new List<int> { ChoiceID(questions, "Yes"), ChoiceID(questions, "Posters"), ChoiceID(questions, "Prices") };

            var response = manager.SubmitEvaluationAnswer(new EvaluationQuestionnaireAnswer { questionnaire_answer_id = sheetID, selectedChoices = chosen, answer_comments = "Tidy" }, companyID, companyID);

            Assert.True(response.success);
            // Yes gives 10, Posters and Prices give 10 × (50 + 25)% = 7.5, and the correct yes
            // gives 20: 37.5 of 40, which is 93.75 percent.
            Assert.Equal(93.75m, response.score);
            var report = manager.GetEvaluationQuestionnaireAnswerReport(sheetID);
            Assert.Equal(37.5m, report.Header.points);
            // The report rounds each question to whole points, so 7.5 shows as 8; multiple choices
            // are joined by commas and the yes/no shows True.
            Assert.Equal(new[] { "10/10 Yes", "8/10 Posters,Prices", "20/20 True" }, report.UserAnswers.Select(a => a.user_points + "/" + a.max_question_points + " " + a.answer_representation).ToArray());
            var vm = manager.GetQuestionnaireAnswerEvaluationVM(sheetID, companyID);
            Assert.True(vm.QuestionnaireAnswer.finished);
            // The VM keeps the unrounded 7.5 of the multiple choice.
            Assert.Equal(new[] { 10m, 7.5m, 20m }, vm.Questionnaire.Sections.Single().Questions.Select(q => q.Answer.points).ToArray());
            int taskID;
            using (var conn = new NpgsqlConnection(Db))
            {
                conn.Open();
                // A plain task with status 40, needed only to link the sheet to it.
                var cmd = new NpgsqlCommand("insert into company_task (company_id, status) values (@c, 40) returning task_id", conn);
                cmd.Parameters.AddWithValue("c", companyID);
                taskID = (int)cmd.ExecuteScalar();
            }
            // Sets companyID + 1 as the evaluated person for this task and sheet; all remaining
            // arguments are companyID.
            Assert.True(manager.SetEvaluateeForQuestionnaireAnswer(taskID, sheetID, companyID + 1, companyID, companyID, companyID));
            var evaluation = Assert.Single(manager.GetTeamEvaluationHistoryForTask(taskID, companyID));
            // The history row holds the sheet, the evaluated person, the 37.5 points and a finish
            // date; packing them into object arrays checks all four in one assertion.
            Assert.Equal(new object[] { sheetID, companyID + 1, 37.5m, true }, new object[] { evaluation.quest_answer_id, evaluation.evaluated_person_id, evaluation.points, evaluation.date_finished.HasValue });
        }

        // Evaluation on the web: an evaluation sent with no choice selected is submitted;
        // its yes/no answer keeps its points.
        [Fact]
        public void SubmitEvaluationAnswer_NoChoiceSelectedIsSubmitted()
        {
            int companyID = NewCompanyID();
            var manager = new QuestionnaireManager(new ApplicationDbContext());
            PublishedEvaluation(manager, companyID, false);
            int sheetID = Assert.Single(manager.GetQuestionnaireAnswers(companyID, companyID, companyID)).questionnaire_answer_id;
            AnswerYes(manager, sheetID, companyID);

            // An empty selection list, as sent when nothing was ticked.
            var response = manager.SubmitEvaluationAnswer(new EvaluationQuestionnaireAnswer { questionnaire_answer_id = sheetID, selectedChoices = new List<int>() }, companyID, companyID);

            Assert.True(response.success);
            // Only the yes/no earns points: 20 of 40 is 50 percent.
            Assert.Equal(50m, response.score);
        }

        // Mobile evaluation: a person is offered the on-demand evaluations targeted to them,
        // the app reads the questionnaire's data and sends two evaluations (scored on arrival),
        // each found again by its mobile id; a yes/no left open and answered later is confirmed
        // when that evaluation is sent again, so it ends finished.
        [Fact]
        public void MobileEvaluation_OfferedSentFoundByMobileIDAndResentFinished()
        {
            int companyID = NewCompanyID();
            var manager = new QuestionnaireManager(new ApplicationDbContext());
            // Published as on-demand, so the mobile offer lists it.
            int questionnaireID = PublishedEvaluation(manager, companyID, true);

            // It is the only questionnaire offered to the person.
            Assert.Equal(questionnaireID, Assert.Single(manager.GetAvailableQuestionnairesHeaders(companyID, companyID)).questionnaire_id);
            var questions = manager.GetAvailableQuestionnaireMobileData(questionnaireID, companyID).Questions;
            // Builds a mobile answer: every question that is not Boolean, plus the yes/no only
            // when yes has a value, each with the ids of the listed choices it owns and yes as its
            // bool answer.
            Func<Guid, bool?, string[], MobileEvaluationAnswerDTO> evaluation = (mobileID, yes, choices) => new MobileEvaluationAnswerDTO
            {
                questionnaire_id = questionnaireID,
                team_id = companyID,
                mobile_answer_id = mobileID,
                answers = questions.Where(q => q.question_type != (int)QuestionType.Boolean || yes.HasValue).Select(q => new MobileEvaluationAnswersDTO
                {
                    questionnaire_question_id = q.questionnaire_question_id,
                    choices = q.Choices.Where(c => choices.Contains(c.description)).Select(c => c.questionnaire_question_choice_id).ToList(),
                    boolAnswer = yes
                }).ToList()
            };
            Guid first = Guid.NewGuid(), second = Guid.NewGuid();
            // Yes gives 10, Posters and Samples give 10 × 80% = 8, and yes gives 20: 38 of 40 is
            // 95 percent.
            Assert.Equal(95m, manager.CreateMobileEvaluationAnswer(evaluation(first, true, new[] { "Yes", "Posters", "Samples" }), companyID, companyID).score);
            // The yes/no is left out; No scores nothing and Prices gives 10 × 25% = 2.5, so 2.5 of
            // 40 is 6.25 percent.
            Assert.Equal(6.25m, manager.CreateMobileEvaluationAnswer(evaluation(second, null, new[] { "No", "Prices" }), companyID, companyID).score);

            // Each mobile id maps back to its stored sheet, whose mobile_id is then compared.
            int firstID = manager.GetQuestionnaireAnswerIDFromMobileID(first), secondID = manager.GetQuestionnaireAnswerIDFromMobileID(second);
            Assert.Equal(new[] { first, second }, new[] { firstID, secondID }.Select(id => manager.GetQuestionnaireAnswer(id).mobile_id).ToArray());
            // The second sheet's open yes/no is answered yes through the auto-save.
            AnswerYes(manager, secondID, companyID);
            // Resent with Yes and Prices: 10 + 2.5 + 20 = 32.5 of 40, which is 81.25 percent.
            var resent = manager.SubmitMobileEvaluationAnswer(new MobileEvaluationQuestionnaireAnswer { questionnaire_answer_id = secondID, selectedChoices = new List<int> { ChoiceID(questions, "Yes"), ChoiceID(questions, "Prices") } }, companyID, companyID);
            Assert.Equal(81.25m, resent.score);
            // The resend confirms the yes/no answer, so the sheet ends finished.
            Assert.True(manager.GetQuestionnaireAnswer(secondID).finished);
        }

        // Mobile evaluation: an evaluation sent again with every choice cleared is saved and
        // scored on its yes/no answer alone.
        [Fact]
        public void SubmitMobileEvaluationAnswer_NoChoiceSelectedScoresTheYesNoAnswer()
        {
            int companyID = NewCompanyID();
            var manager = new QuestionnaireManager(new ApplicationDbContext());
            PublishedEvaluation(manager, companyID, false);
            int sheetID = Assert.Single(manager.GetQuestionnaireAnswers(companyID, companyID, companyID)).questionnaire_answer_id;
            AnswerYes(manager, sheetID, companyID);

            // The same empty selection on the mobile path, which again leaves 20 of 40.
            var response = manager.SubmitMobileEvaluationAnswer(new MobileEvaluationQuestionnaireAnswer { questionnaire_answer_id = sheetID, selectedChoices = new List<int>() }, companyID, companyID);

            Assert.True(response.success);
            Assert.Equal(50m, response.score);
        }

        // A mandatory relation asked as a checkbox list, answered by ticking two boxes, is
        // valid.
        [Fact]
        public void MandatoryCheckboxListRelationAnsweredWithTwoTicksIsValid()
        {
            // Two of the three details are selected.
            var answer = new QuestionnaireRelationAnswer
            {
                answer_type_id = (int)SELMELIN.POCOs.Extenders.QuestionaryAnswerType.QUESTION_CHECKBOXLIST,
                Details = new List<QuestionnaireRelationAnswerValue>
                {
                    new QuestionnaireRelationAnswerValue { base_value_id = 1, answer_selected = true },
                    new QuestionnaireRelationAnswerValue { base_value_id = 2, answer_selected = true },
                    new QuestionnaireRelationAnswerValue { base_value_id = 3, answer_selected = false }
                }
            };

            // The mandatory relation accepts the answer because at least one box is ticked.
            Assert.True(answer.IsValid(new QuestionnaireRelation { mandatory = true }));
        }

        // Calendar: a new event keeps the end date it is given.
        [Fact]
        public void AddUpdateEvent_NewEventKeepsItsEndDate()
        {
            int companyID = NewCompanyID();
            // One id serves as person, company and store of the user.
            var user = new LoginInfo { person_id = companyID, company = companyID, store = companyID };

            // The event ends two days after it starts.
            var added = new QuestionnaireManager(new ApplicationDbContext()).AddUpdateEvent(new SELMELIN.POCOs.PersonEvents.PersonEvents { title = "Visit", start = DateTime.Today, end = DateTime.Today.AddDays(2) }, user);

            // end_date is read straight from company_store_events by the returned event id.
            Assert.Equal(DateTime.Today.AddDays(2), InfraTests.Scalar<DateTime>(Db, "select end_date from company_store_events where event_id = @p0", added.event_id));
        }

        // Calendar: a changed event keeps its company and store, and deleting it with what the
        // change gave back removes it.
        [Fact]
        public void AddUpdateEvent_ChangedEventKeepsItsStoreAndIsDeleted()
        {
            int companyID = NewCompanyID();
            var user = new LoginInfo { person_id = companyID, company = companyID, store = companyID };
            var manager = new QuestionnaireManager(new ApplicationDbContext());
            var added = manager.AddUpdateEvent(new SELMELIN.POCOs.PersonEvents.PersonEvents { title = "Visit", start = DateTime.Today, end = DateTime.Today }, user);
            // Changing the description turns the next call into an update of the stored event.
            added.description = "Stock count";

            // The event returned by the first call is passed back in.
            var changed = manager.AddUpdateEvent(added, user);
            // company_id and store_id are joined by SQL so one assertion checks both.
            Assert.Equal(companyID + "/" + companyID, InfraTests.Scalar<string>(Db, "select company_id || '/' || store_id from company_store_events where event_id = @p0", added.event_id));
            // Deletion uses the event that the update returned.
            manager.DeleteCalendarEvent(changed, user);

            // count(*) returns a bigint, which reads as long, hence 0L.
            Assert.Equal(0L, InfraTests.Scalar<long>(Db, "select count(*) from company_store_events where event_id = @p0", added.event_id));
        }

        // Searching a person's questionnaires by title finds them whatever the case of the
        // words typed.
        [Fact]
        public void GetQuestionnaireByTitle_FindsTitleTypedWithCapitals()
        {
            int companyID = NewCompanyID();
            // A real store is inserted and its generated id is used as the store.
            int storeID = InfraTests.Scalar<int>(Db, "insert into company_stores (company_id, store_code, description) values (@p0, 'S1', 'Main') returning store_id", companyID);
            LinkStoreUser(companyID, storeID, companyID);
            var manager = new QuestionnaireManager(new ApplicationDbContext());
            Assert.NotNull(manager.PublishQuestionnaire(manager.SaveQuestionnaire(NewQuestionnaire("Shelf " + companyID, companyID, storeID), (int)Enums.QuestionnaireStatusDescr.Draft, companyID, companyID, "en", "quest").Header.questionnaire_id, "en", "quest"));

            // Called with companyID, companyID, storeID, false, 10, 0 and the search text "Shelf".
            var found = manager.GetQuestionnaireByTitle(companyID, companyID, storeID, false, 10, 0, "Shelf");

            Assert.Equal("Shelf " + companyID, Assert.Single(found).questionnaire_title);
        }

        // An answer sheet that has no question answers yet reads back as an empty list.
        [Fact]
        public void GetQuestionnaireQuestionAnswerInfo_SheetWithoutQuestionAnswersGivesEmptyList()
        {
            // The random id serves as both the sheet id and its company id; the row gets no
            // question answers.
            int sheetID = NewCompanyID();
            // Scalar<object> is used here only to run the insert.
            InfraTests.Scalar<object>(Db, "insert into questionnaire_answer (questionnaire_answer_id, company_id) values (@p0, @p0)", sheetID);

            var answers = new QuestionnaireManager(new ApplicationDbContext()).GetQuestionnaireQuestionAnswerInfo(sheetID);

            Assert.NotNull(answers);
            Assert.Empty(answers);
        }

        // Questionnaires of a category: those whose categories list holds the category.
        [Fact]
        public void GetQuestionnaireByCategoryId_ListsTheQuestionnairesOfTheCategory()
        {
            int companyID = NewCompanyID();
            // A category row for the company; its generated id is the category searched for.
            int shelves = InfraTests.Scalar<int>(Db, "insert into questionnaire_category (company_id, description) values (@p0, 'Shelves') returning questionnaire_category_id", companyID);
            var manager = new QuestionnaireManager(new ApplicationDbContext());
            // The first questionnaire lists shelves + 1 and shelves, the second only shelves + 1,
            // so only the first belongs to the category.
            foreach (var categories in new[] { (shelves + 1) + ", " + shelves, (shelves + 1).ToString() })
            {
                var info = NewQuestionnaire("Categories " + categories, companyID, companyID);
                info.Header.categories = categories;
                Assert.NotNull(manager.SaveQuestionnaire(info, (int)Enums.QuestionnaireStatusDescr.Draft, companyID, companyID, "en", "quest"));
            }

            // Looks up the company's questionnaires of that category, with false as the last
            // argument.
            var found = manager.GetQuestionnaireByCategoryId(companyID, shelves, false);

            // text carries the questionnaire's title.
            Assert.Equal("Categories " + (shelves + 1) + ", " + shelves, Assert.Single(found).text);
        }

        // Deleting the attachments of a question answer removes that answer's attachments and
        // keeps another answer's.
        [Fact]
        public void DeleteQuestionnaireQuestionAnswerAttachmentByAnswerID_RemovesThatAnswersAttachments()
        {
            int answerID = NewCompanyID();
            // Attachment rows for answerID and answerID + 1, so one answer is deleted while the
            // other must stay.
            foreach (int id in new[] { answerID, answerID + 1 })
                InfraTests.Scalar<object>(Db, "insert into questionnaire_question_answer_attachment (questionnaire_question_answer_id, file_type) values (@p0, 'jpg')", id);
            var manager = new QuestionnaireManager(new ApplicationDbContext());

            // Answer ids are passed as strings.
            manager.DeleteQuestionnaireQuestionAnswerAttachmentByAnswerID(answerID.ToString());

            Assert.Empty(manager.GetQuestionnaireQuestionAnswerAttachmentByAnswerID(answerID.ToString()));
            Assert.Single(manager.GetQuestionnaireQuestionAnswerAttachmentByAnswerID((answerID + 1).ToString()));
        }

        // Saving a published questionnaire as a template copies its question group, scoring rule
        // with its condition, relation and notified user to the template, and the published one
        // keeps its own.
        [Fact]
        public void SaveQuestionnaire_AsTemplateCopiesGroupsRulesRelationsAndKeepsTheOriginals()
        {
            int companyID = NewCompanyID();
            var manager = new QuestionnaireManager(new ApplicationDbContext());
            LinkStoreUser(companyID, companyID, companyID);
            var info = NewQuestionnaire("Template " + companyID, companyID, companyID);
            // One user to notify, who becomes the questionnaire's single notifier row.
            info.Header.target_mailsList = new List<string> { "u_" + companyID };
            info.Header.relations_question_title = "Relations";
            // The group and the rule use -1 as temporary ids; the question and the rule's
            // condition refer to them before save.
            info.QuestionGroups.Add(new QuestionnaireQuestionGroup { question_group_id = -1, title = "Shelves" });
            info.Details[0].question_group_ids = new List<int> { -1 };
            // A critical question penalty rule whose single condition points at group -1; its
            // zero-group question list is empty.
            info.PointSystemRules.Add(new PointSystemRule { rule_id = -1, type = (int)Enums.PointRuleType.CriticalQuestionPenalty, Conditions = new List<PointSystemRuleCondition> { new PointSystemRuleCondition { rule_id = -1, question_group_id = -1 } }, QuestionsZeroQuestionGroup = new List<int>() });
            info.Relations.Add(new QuestionnaireRelation { description = "Store manager", question_type = (int)QuestionType.Text, order_no = 1 });
            int publishedID = manager.SaveQuestionnaire(info, (int)Enums.QuestionnaireStatusDescr.Draft, companyID, companyID, "en", "quest").Header.questionnaire_id;
            Assert.NotNull(manager.PublishQuestionnaire(publishedID, "en", "quest"));
            var published = manager.GetQuestionnaireInfo(publishedID, "en");
            // The notify list is set on the read-back info before it is saved as a template, so
            // that the template also gets one notifier.
            published.Header.target_mailsList = new List<string> { "u_" + companyID };

            // Saving with template status creates a new questionnaire, so it gets a new id.
            int templateID = manager.SaveQuestionnaire(published, (int)Enums.QuestionnaireStatusDescr.Template, companyID, companyID, "en", "quest").Header.questionnaire_id;

            Assert.NotEqual(publishedID, templateID);
            // The published questionnaire and the template are checked the same way.
            foreach (int id in new[] { publishedID, templateID })
            {
                var read = manager.GetQuestionnaireInfo(id, "en");
                int groupID = Assert.Single(read.QuestionGroups).question_group_id;
                // The question's group ids hold exactly this questionnaire's own group.
                Assert.Equal(new[] { groupID }, Assert.Single(read.Details).question_group_ids);
                var rule = Assert.Single(read.PointSystemRules);
                // The rule's condition refers to its own rule and to the same questionnaire's
                // group.
                Assert.Equal(rule.rule_id + "/" + groupID, Assert.Single(rule.Conditions).rule_id + "/" + rule.Conditions[0].question_group_id);
                Assert.Equal("Store manager", Assert.Single(read.Relations).description);
                // Each questionnaire has exactly one notifier row.
                Assert.Equal(1L, InfraTests.Scalar<long>(Db, "select count(*) from questionnaire_notifier where questionnaire_id = @p0", id));
            }
        }
    }
}
