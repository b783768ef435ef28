/*
 * Runs the data repositories and services directly against two PostgreSQL databases, the main one
 * and a files database, whose connection strings are read once when the class loads. Each test
 * works under a random company number from NewCompany, so rows from earlier runs on the shared
 * database do not match its queries. Repositories are built from a connection string, the provider
 * name "Npgsql" and the name of their key column. Fixture rows that no repository writes are
 * inserted with raw SQL through QueryContext, ExecuteQuery or a bare Npgsql connection. Results
 * are read back through the same repositories and services, the export through an Excel workbook
 * and the team report through CompanyManager.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using SELMELIN.Data.Repositories;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.Data.Repositories.Classes.MyTaskList;
using SELMELIN.Data.Services;
using SELMELIN.Data.Services.MyTaskList;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyTaskList;
using SELMELIN.POCOs.Tasks;
using SELMELIN.POCOs.Tickets;
using Xunit;

namespace SELMELIN.Data.Tests
{
    /// <summary>
    /// The repositories (files, tickets, answers, team wall, task lists), run as their services build them.
    /// </summary>
    public class RepositoriesTests
    {
        /// <summary>
        /// System.Random is not safe for concurrent use, so every draw goes through the lock in
        /// NewCompany.
        /// </summary>
        private static readonly Random rnd = new Random();
        // Read once, before the code under test runs: under Mono a later read here found only the machine-level strings.
        private static readonly string Db = ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString;
        /// <summary>
        /// The files database is a separate connection, used here only by the image test.
        /// </summary>
        private static readonly string FilesDb = ConfigurationManager.ConnectionStrings["FilesDb"].ConnectionString;
        /// <summary>
        /// Returns a value from 100000 to int.MaxValue - 1. It is also used where the code needs an
        /// unused questionnaire or team number.
        /// </summary>
        private static int NewCompany() { lock (rnd) return rnd.Next(100000, int.MaxValue); }

        // An image stored in the files database is read back byte for byte by FilesService.
        [Fact]
        public void ImageStoredInFilesDbIsReadBackByFilesService()
        {
            int company = NewCompany();
            // The last argument names the key column whose generated value Insert fills in on the
            // returned entity.
            var repo = new ImagesRepository(FilesDb, "Npgsql", "id");
            // Sixteen random bytes stand in as image content, so a byte-for-byte match cannot be a
            // coincidence.
            byte[] bytes = Guid.NewGuid().ToByteArray();
            int id = repo.Insert(new Images { image = bytes, file_name = "wall.png", file_extension = "png", company_id = company, create_user = 7, last_user = 7 }).id;

            Stream stream = new FilesService(FilesDb, "Npgsql").GetImage(id);

            Assert.True(id > 0);
            // Asking for 100 bytes when 16 were stored returns only what the stream holds, so
            // equality also shows that no extra bytes follow.
            Assert.Equal(bytes, new BinaryReader(stream).ReadBytes(100));
        }

        // A ticket is written, its history entry added, and both come back as detail and timeline.
        [Fact]
        public void TicketDetailAndHistoryTimelineComeBack()
        {
            int company = NewCompany();
            var repo = new TicketRepository(Db, "Npgsql", "ticket_id");
            string subject = "printer " + Guid.NewGuid();
            // Insert returns the ticket with its generated ticket_id, which every later call keys
            // on.
            Ticket ticket = repo.Insert(new Ticket { subject = subject, description = "jams", category = 1, status = 1, priority = 2, create_user = 5, last_user = 5, company_id = company, store_id = 3 });
            // A private history entry whose target is the ticket itself.
            repo.InsertHistory(new TicketHistory { ticket_id = ticket.ticket_id, person_id = 5, action_type = 1, is_private = true, company_id = company, target_id = ticket.ticket_id });

            TicketDetail detail = repo.GetTicketDetail(ticket.ticket_id, company);
            // The last argument decides whether private entries are included: true returns the one
            // private entry, false returns none.
            var privateTimeline = repo.GetHistoryTimeline(ticket.ticket_id, company, "en", true);
            var publicTimeline = repo.GetHistoryTimeline(ticket.ticket_id, company, "en", false);

            Assert.Equal(subject, detail.subject);
            Assert.Single(privateTimeline);
            Assert.Equal(1, privateTimeline[0].action_type);
            Assert.Empty(publicTimeline);
        }

        // A ticket's history record keeps the ticket's fields as they were, its estimated minutes included.
        [Fact]
        public void TicketHistoryRecordKeepsTheTicketsEstimatedTime()
        {
            int company = NewCompany();
            var repo = new TicketRepository(Db, "Npgsql", "ticket_id");
            Ticket ticket = repo.Insert(new Ticket { subject = "till", description = "stuck", category = 3, status = 1, priority = 2, estimated_time = 45, create_user = 5, last_user = 5, company_id = company, store_id = 3 });

            // Snapshots the ticket's current fields into a history record and returns that record
            // with its own record_id.
            TicketHistoryRecord record = repo.InsertHistoryRecord(ticket);

            Assert.Equal(ticket.ticket_id, record.ticket_id);
            Assert.Equal(45, record.estimated_time);
            Assert.Equal(3, record.category);
            Assert.Equal("till", record.subject);
        }

        // A ticket changed twice (status, then priority) shows on its timeline each change with its old and new
        // value, newest first, as does the one entry read alone; a comment entry shows the comment's message; an
        // assignee change shows the previous and the new assignee's name, and a custom-field change each changed
        // field (by its setting's title) against the ticket's previous field snapshot; a comment and an attachment
        // numbered from the last snapshot on show none of its changes (the timeline matches details by number alone).
        [Fact]
        public void TicketTimelineShowsEachChangeWithItsOldAndNewValueAndTheCommentsMessage()
        {
            int company = NewCompany();
            var repo = new TicketRepository(Db, "Npgsql", "ticket_id");
            // The ticket starts at status 10 and priority 1.
            Ticket ticket = repo.Insert(new Ticket { subject = "till", description = "stuck", category = 3, status = 10, priority = 1, create_user = 5, last_user = 5, company_id = company, store_id = 3 });
            // Action 1 changes nothing, 50 sets status 20 and 5 sets priority 2, with a snapshot
            // after each change. The snapshots are therefore (10,1), (20,1) and (20,2), and each
            // entry points at its own snapshot. Diffing each snapshot with the one before gives
            // status 10→20 for 50, priority 1→2 for 5, and nothing for 1, which has no earlier
            // snapshot.
            foreach (int action in new[] { 1, 50, 5 })
            {
                ticket.status = action == 50 ? 20 : ticket.status;
                ticket.priority = action == 5 ? 2 : ticket.priority;
                repo.InsertHistory(new TicketHistory { ticket_id = ticket.ticket_id, person_id = 5, action_type = action, company_id = company, target_id = repo.InsertHistoryRecord(ticket).record_id });
            }
            // The highest snapshot record_id of this ticket, used as the floor for the comment and
            // attachment ids.
            int last = repo.QueryContext<int>("select max(record_id) from company_ticket_history_record where ticket_id = " + ticket.ticket_id).Single();
            // Conversation ids come from their own sequence, so rows are inserted until one is at
            // or above the last snapshot id. The comment entry then shows no field changes, as the
            // asserts expect. Extra comment rows from the loop are never referenced by a history
            // entry.
            int comment = IdNotBelow(repo, last, "insert into company_ticket_conversation(ticket_id, message, person_id, company_id, is_private, is_deleted) values (" + ticket.ticket_id + ", 'Drawer fixed', 5, " + company + ", false, false) returning record_id");
            repo.InsertHistory(new TicketHistory { ticket_id = ticket.ticket_id, person_id = 5, action_type = 100, company_id = company, target_id = comment });
            int file = IdNotBelow(repo, last, "insert into company_ticket_attachment(ticket_id, file_name, company_id, is_private, is_deleted) values (" + ticket.ticket_id + ", 'till.jpg', " + company + ", false, false) returning record_id");
            repo.InsertHistory(new TicketHistory { ticket_id = ticket.ticket_id, person_id = 5, action_type = 200, company_id = company, target_id = file });
            // Two person rows; the first becomes the previous assignee and the second the new one
            // in the assignee history.
            int[] people = new[] { "Ann", "Bob" }.Select(n => repo.QueryContext<int>("insert into person (first_name, last_name) values ('" + n + "', 'Lee') returning person_id").Single()).ToArray();
            int assigned = new TicketAssigneeRepository(Db, "Npgsql", "record_id").InsertHistoryAssignee(people[0], people[1], 5, ticket.ticket_id, company);
            repo.InsertHistory(new TicketHistory { ticket_id = ticket.ticket_id, person_id = 5, action_type = 155, company_id = company, target_id = assigned });
            // Maps text_parametre_1 to the title 'Colour'. decimal_parametre_2 has no setting, so
            // the timeline names that change by its column.
            repo.ExecuteQuery("insert into company_ticket_param_settings (company_id, param_id, param_column, title, active) values (" + company + ", 1, 'text_parametre_1', 'Colour', true)");
            TicketParams fields = repo.ticketParamsRepo.Insert(new TicketParams { ticket_id = ticket.ticket_id, text_parametre_1 = "red", create_user = 5, last_user = 5, company_id = company });
            // The first field snapshot, holding only "red"; the custom-field entry below is
            // compared against it.
            repo.ticketParamsRepo.InsertHistoryParamsRecord(fields);
            fields.text_parametre_1 = "blue";
            fields.decimal_parametre_2 = 2.5m;
            // The second snapshot changes red to blue and sets the decimal to 2.5. Its diff with
            // the first is Colour red→blue and decimal_parametre_2 0→2.5, an unset decimal showing
            // as 0.
            repo.InsertHistory(new TicketHistory { ticket_id = ticket.ticket_id, person_id = 5, action_type = 250, company_id = company, target_id = repo.ticketParamsRepo.InsertHistoryParamsRecord(fields).record_id });

            // Newest first, so index 0 is action 250, then 155, 200, 100, 5, 50, and index 6 is
            // action 1.
            var timeline = repo.GetHistoryTimeline(ticket.ticket_id, company, "en", true);
            // Reads the status entry alone, by its snapshot id and action code, and must yield the
            // same detail as the list.
            TicketHistoryDTO status = repo.GetHistoryTimelineRecord(ticket.ticket_id, timeline[5].target_id, 50, company, "en");

            Assert.Equal(new[] { 250, 155, 200, 100, 5, 50, 1 }, timeline.Select(h => h.action_type));
            // Sorted because only the content of the two details is asserted, not their order.
            Assert.Equal(new[] { "Colour red blue", "decimal_parametre_2 0 2.5" }, timeline[0].ListDetail.Select(d => d.column_name + " " + d.previus_value + " " + d.current_value).OrderBy(d => d));
            Assert.Equal(new[] { "Assignee Ann Lee Bob Lee" }, timeline[1].ListDetail.Select(d => d.column_name + " " + d.previus_value + " " + d.current_value));
            Assert.Empty(timeline[2].ListDetail);
            Assert.Equal("Drawer fixed", timeline[3].message);
            Assert.Empty(timeline[3].ListDetail);
            Assert.Equal(new[] { "Priority 1 2" }, timeline[4].ListDetail.Select(d => d.column_name + " " + d.previus_value + " " + d.current_value));
            Assert.Equal(new[] { "Status 10 20" }, timeline[5].ListDetail.Select(d => d.column_name + " " + d.previus_value + " " + d.current_value));
            Assert.Equal(new[] { "Status 10 20" }, status.ListDetail.Select(d => d.column_name + " " + d.previus_value + " " + d.current_value));
            Assert.Empty(timeline[6].ListDetail);
        }

        // A caller without private access is given a ticket's fields less the private ones, a private master
        // list field's title included.
        [Fact]
        public void TicketFieldsWithoutPrivateAccessLeaveOutThePrivateOnes()
        {
            int company = NewCompany();
            var repo = new TicketRepository(Db, "Npgsql", "ticket_id");
            Ticket ticket = repo.Insert(new Ticket { subject = "till", description = "stuck", category = 3, status = 1, priority = 2, create_user = 5, last_user = 5, company_id = company, store_id = 3 });
            // This person gets a role in the company, so that role visibility does not hide the
            // fields.
            int person = repo.QueryContext<int>("insert into person (first_name, last_name) values ('Ann', 'Lee') returning person_id").Single();
            int role = repo.QueryContext<int>("insert into company_role (company_id, description) values (" + company + ", 'Clerk') returning role_id").Single();
            int gold = repo.QueryContext<int>("insert into master_list_item (title, company_id) values ('Gold', " + company + ") returning id").Single();
            repo.ExecuteQuery("insert into person_company_role (person_id, role_id, company_id) values (" + person + ", " + role + ", " + company + ")");
            // Each string supplies param_id, column and is_private. Field 1 is public, while field
            // 2 and the master-list field are private; all three are titled 'Field' and active.
            foreach (string field in new[] { "1, 'text_parametre_1', false", "2, 'text_parametre_2', true", "3, 'master_list_parametre_1', true" })
                repo.ExecuteQuery("insert into company_ticket_param_settings (company_id, param_id, param_column, is_private, title, active) values (" + company + ", " + field + ", 'Field', true)");
            // generate_series(1, 3) makes all three fields visible to the role, so privacy alone
            // removes the two private ones.
            repo.ExecuteQuery("insert into company_ticket_param_role_visible (param_id, role_id, company_id) select p, " + role + ", " + company + " from generate_series(1, 3) p");
            repo.ticketParamsRepo.Insert(new TicketParams { ticket_id = ticket.ticket_id, text_parametre_1 = "red", text_parametre_2 = "angry", master_list_parametre_1 = gold, create_user = 5, last_user = 5, company_id = company });

            // The last argument false means no private access.
            TicketParamsDetail detail = repo.ticketParamsRepo.GetTicketParamDetail(ticket.ticket_id, person, company, false);

            Assert.Equal("red", detail.text_parametre_1);
            Assert.Null(detail.text_parametre_2);
            // The private master-list field comes back as id 0, and its title as null.
            Assert.Equal(0, detail.master_list_parametre_1);
            Assert.Null(detail.master_list_title_1);
        }

        // Inserts rows by the given SQL until one is numbered at or above floor, and gives its number.
        private static int IdNotBelow(TicketRepository repo, int floor, string insert)
        {
            int id;
            // The do-while always inserts at least once, and every pass leaves a row behind. If
            // ids are handed out one by one, a next id of 7 with a floor of 9 inserts rows 7, 8
            // and 9 and returns 9.
            do id = repo.QueryContext<int>(insert).Single(); while (id < floor);
            return id;
        }

        // The comparison reads the selected values of the store's previous finished answer.
        [Fact]
        public void AnswerValuesComparedWithTheStoresPreviousAnswer()
        {
            int company = NewCompany();
            // A random questionnaire number; no questionnaire row is needed for the comparison.
            int questionnaire = NewCompany();
            var answers = new QuestionnaireAnswerRepo(Db, "Npgsql", "questionnaire_answer_id");
            var questionAnswers = new QuestionnaireQuestionAnswerRepo(Db, "Npgsql", "questionnaire_question_answer_id");
            var values = new QuestionnaireQuestionAnswerValueRepo(Db, "Npgsql", "answer_detail_id");

            // Two finished answers for the same questionnaire and store, the earlier one finished
            // two days before the later one.
            var earlier = answers.Insert(new ROQuestionnaireAnswer { questionnaire_id = questionnaire, store_id = 4, person_id = 5, start_date = DateTime.Now, end_date = DateTime.Now, date_finished = DateTime.Now.AddDays(-2), company_id = company, mobile_id = Guid.NewGuid() });
            var later = answers.Insert(new ROQuestionnaireAnswer { questionnaire_id = questionnaire, store_id = 4, person_id = 5, start_date = DateTime.Now, end_date = DateTime.Now, date_finished = DateTime.Now, company_id = company, mobile_id = Guid.NewGuid() });
            var qa = questionAnswers.Insert(new ROQuestionnaireQuestionAnswer { questionnaire_answer_id = earlier.questionnaire_answer_id, questionnaire_question_id = 1, questionnaire_id = questionnaire, store_id = 4, person_id = 5, company_id = company });
            // Of the earlier answer's two values, only base value 31 is selected, and only
            // selected values take part in the comparison.
            values.Insert(new ROQuestionnaireQuestionAnswerValue { questionnaire_question_answer_id = qa.questionnaire_question_answer_id, answer_selected = true, base_value_id = 31, company_id = company });
            values.Insert(new ROQuestionnaireQuestionAnswerValue { questionnaire_question_answer_id = qa.questionnaire_question_answer_id, answer_selected = false, base_value_id = 32, company_id = company });

            // The later answer's previous finished answer is the earlier one, giving [31].
            Assert.Equal(new[] { 31 }, answers.GetAnswerValuesForComparison(later.questionnaire_answer_id));
            // The earlier answer has no previous finished answer, so the list is empty.
            Assert.Empty(answers.GetAnswerValuesForComparison(earlier.questionnaire_answer_id));
        }
        // The answer headers export of a questionnaire lists each of its answer sheets once,
        // however many questions were answered, and leaves out a deleted sheet.
        [Fact]
        public void AnswerHeadersExportListsEachSheetOnceButNotDeletedOnes()
        {
            int company = NewCompany();
            int questionnaire;
            using (var conn = new Npgsql.NpgsqlConnection(Db))
            {
                conn.Open();
                var cmd = new Npgsql.NpgsqlCommand("insert into questionnaire (company_id, title) values (@c, 'Shelf') returning questionnaire_id", conn);
                cmd.Parameters.AddWithValue("c", company);
                // Unlike the comparison test, a real questionnaire row exists here; its id filters
                // the export below.
                questionnaire = (int)cmd.ExecuteScalar();
            }
            var answers = new QuestionnaireAnswerRepo(Db, "Npgsql", "questionnaire_answer_id");
            var questionAnswers = new QuestionnaireQuestionAnswerRepo(Db, "Npgsql", "questionnaire_question_answer_id");
            // The sheet of person 7 is marked deleted, and ToList fixes the inserted ids for the
            // comparison.
            var sheets = new[] { 5, 6, 7 }.Select(person => answers.Insert(new ROQuestionnaireAnswer { questionnaire_id = questionnaire, store_id = 4, person_id = person, start_date = DateTime.Today, end_date = DateTime.Today, company_id = company, is_deleted = person == 7, mobile_id = Guid.NewGuid() })).ToList();
            foreach (var sheet in sheets)
            {
                // Each sheet gets two question answers, so a row per question answered would list
                // every sheet twice.
                questionAnswers.Insert(new ROQuestionnaireQuestionAnswer { questionnaire_answer_id = sheet.questionnaire_answer_id, questionnaire_question_id = 1, questionnaire_id = questionnaire, company_id = company, points = 1 });
                questionAnswers.Insert(new ROQuestionnaireQuestionAnswer { questionnaire_answer_id = sheet.questionnaire_answer_id, questionnaire_question_id = 2, questionnaire_id = questionnaire, company_id = company, points = 2 });
            }
            // A filter node keeping only rows whose questionnaire_id equals this questionnaire.
            var paging = new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode> { new Binarytree.Data.Extenders.FilterNode { key = "questionnaire_id", mark = "equals", value = questionnaire.ToString() } } };

            byte[] file = new QuestionnairesService(Db, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext()).ExportQuestsAnswerHeaders(paging, company);

            using (var package = new OfficeOpenXml.ExcelPackage(new MemoryStream(file)))
            {
                // The EPPlus worksheet collection is indexed from 1 here, so this is the first
                // sheet.
                var sheet = package.Workbook.Worksheets[1];
                Assert.Equal("Answer", sheet.Cells[1, 1].Text);
                // Range(2, End.Row - 1) walks every row after the header; if End.Row is 3, that is
                // rows 2 and 3. They must hold exactly the first two sheets' ids, in insertion
                // order.
                Assert.Equal(sheets.Take(2).Select(a => a.questionnaire_answer_id.ToString()), Enumerable.Range(2, sheet.Dimension.End.Row - 1).Select(r => sheet.Cells[r, 1].Text));
            }
        }

        // A post is put on a team's wall, listed newest first, and left out once deleted.
        [Fact]
        public void TeamWallPostListedUntilDeleted()
        {
            int company = NewCompany();
            int team = NewCompany();
            var posts = new TeamWallPostRepo(Db, "Npgsql", "post_id");
            var postsView = new TeamWallPostViewRepo(Db, "Npgsql", "post_id");
            var first = posts.Insert(new TeamWallPost { team_id = team, post_header = "first", post_body = "a", create_user = 5, last_user = 5, company_id = company });
            var second = posts.Insert(new TeamWallPost { team_id = team, post_header = "second", post_body = "b", create_user = 5, last_user = 5, company_id = company });

            // Listed before the deletion, so both posts appear.
            var listed = postsView.GetTeamWallPosts(team);
            // Person 6 deletes the second post.
            posts.DeleteTeamWallPost(second.post_id, 6);

            // Newest first: the second post comes before the first.
            Assert.Equal(new[] { second.post_id, first.post_id }, listed.Select(p => p.post_id).ToArray());
            Assert.Equal(new[] { first.post_id }, postsView.GetTeamWallPosts(team).Select(p => p.post_id).ToArray());
            // With includeDeleted both rows still come back, so deleting keeps the row.
            Assert.Equal(2, postsView.GetTeamWallPosts(team, includeDeleted: true).Count);
        }

        // The team profiles report counts each team's posts, not the deleted ones, with their
        // average rating.
        [Fact]
        public void TeamProfilesCountEachTeamsPostsAndAverageRating()
        {
            int company = NewCompany();
            var posts = new TeamWallPostRepo(Db, "Npgsql", "post_id");
            // Teams here are company_stores rows, with the given code used as both store code and
            // description.
            Func<string, int> team = code =>
            {
                using (var conn = new Npgsql.NpgsqlConnection(Db))
                using (var cmd = new Npgsql.NpgsqlCommand("insert into company_stores(company_id, store_code, description, active) values (@c, @s, @s, true) returning store_id", conn))
                {
                    cmd.Parameters.AddWithValue("c", company);
                    cmd.Parameters.AddWithValue("s", code);
                    conn.Open();
                    return (int)cmd.ExecuteScalar();
                }
            };
            int north = team("N1"), south = team("S1");
            posts.Insert(new TeamWallPost { team_id = north, post_header = "a", post_rating = 4, create_user = 5, last_user = 5, company_id = company });
            posts.Insert(new TeamWallPost { team_id = north, post_header = "b", post_rating = 5, create_user = 5, last_user = 5, company_id = company });
            // A third post on the same team, rated 1 and deleted at once. Counting it would give 3
            // posts and an average of 10 / 3; without it the figures are 2 posts and (4 + 5) / 2 =
            // 4.5.
            posts.DeleteTeamWallPost(posts.Insert(new TeamWallPost { team_id = north, post_header = "c", post_rating = 1, create_user = 5, last_user = 5, company_id = company }).post_id, 5);
            posts.Insert(new TeamWallPost { team_id = south, post_header = "d", post_rating = 3, create_user = 5, last_user = 5, company_id = company });

            // Ordered by store code because the report's own order is not asserted.
            var profiles = new CompanyManager(new SELMELIN.Data.Entity.ApplicationDbContext()).GetCompanyTeamProfiles(company).OrderBy(p => p.store_code).ToList();

            Assert.Equal(new[] { "N1", "S1" }, profiles.Select(p => p.store_code));
            Assert.Equal(new[] { 2, 1 }, profiles.Select(p => p.total_posts));
            Assert.Equal(new[] { 4.5m, 3m }, profiles.Select(p => p.average_total_rating));
        }

        // A company task list is inserted, renamed through the same upsert, then soft deleted.
        [Fact]
        public void CompanyTaskListUpsertedListedAndDeleted()
        {
            int company = NewCompany();
            // The repository name is used as it stands.
            var repo = new CopmanyTasklistRepository(Db, "Npgsql", "id");
            var now = DateTime.Now;
            // A detail with no id is inserted and comes back with its new id.
            var saved = repo.Upsertcompanytask(new CompanyTsklistsDetail { title = "open store", description = "d", priority = 1, status = 1, start_date = now, release_date = now, deadline = now, start_time = now, end_time = now }, 5, company);
            saved.title = "close store";
            // Passing the saved detail again, now carrying its id, updates that same row under
            // user 6 rather than adding a second one.
            var renamed = repo.Upsertcompanytask(saved, 6, company);

            // Lists the company's task lists with the title as text, read before the deletion.
            var listed = repo.GetDifficultyLevelList(company);
            // After this, GetDifficultyLevelList returns nothing for the company.
            repo.DeleteLibrary(saved.id);

            Assert.True(saved.id > 0);
            Assert.Equal(saved.id, renamed.id);
            Assert.Equal("close store", listed.Single().text);
            Assert.Empty(repo.GetDifficultyLevelList(company));
        }

        // A task-list library saved with its own code keeps it, one saved with a generated code takes the
        // task-list code setting's next code, comes back with it, and advances it, as the setting's own
        // advance does; a deleted library leaves the company's list.
        [Fact]
        public void TasklistLibrariesSavedWithOwnOrGeneratedCodeAndDeletedFromTheList()
        {
            int company = NewCompany();
            var service = new MytasklistService(Db, "Npgsql");
            var repo = new TasklistLibraryRepository(Db, "Npgsql", "id");
            // Seeds the setting with prefix 'TL-' and last number 100 only when the table is
            // empty. Otherwise the existing setting stays, so it is read back first rather than
            // assumed.
            repo.ExecuteQuery("insert into tasklist_generation_setting (question_library_code_prefix, question_library_last_seq_no, is_deleted) select 'TL-', 100, false where not exists (select 1 from tasklist_generation_setting)");
            TasklistLibrary setting = repo.QueryContext<TasklistLibrary>("select question_library_code_prefix, question_library_last_seq_no from tasklist_generation_setting").First();

            // A library with its own code and no generation request.
            TasklistLibraryDetail own = service.UpsertquestionLibrary(new TasklistLibraryDetail { title = "Opening", code = "OWN-1", auto_generate_code = "" }, 5, company);
            // "next" asks for a generated code in place of a given one.
            TasklistLibraryDetail generated = service.UpsertquestionLibrary(new TasklistLibraryDetail { title = "Closing", code = "", auto_generate_code = "next" }, 5, company);
            TasklistLibrary after = repo.QueryContext<TasklistLibrary>("select question_library_code_prefix, question_library_last_seq_no from tasklist_generation_setting").First();
            service.DeletequestionLibrary(own.id);

            Assert.Equal("OWN-1", own.code);
            // The generated code is the prefix followed by the last number as read before saving,
            // so the seeded values give "TL-100".
            Assert.Equal(setting.question_library_code_prefix + setting.question_library_last_seq_no, service.TasklistLibraryDetails(company, generated.id).code);
            Assert.Equal(setting.question_library_code_prefix + setting.question_library_last_seq_no, generated.code);
            // The number is stored as a string and advanced by one after use, from "100" to "101"
            // with the seeded values.
            Assert.Equal((int.Parse(setting.question_library_last_seq_no) + 1).ToString(), after.question_library_last_seq_no);
            // The stored number advances one more step, "101" to "102", rather than taking the
            // argument's value.
            service.UpdateCodeGenerationSetting_SeqNo("0");
            Assert.Equal((int.Parse(setting.question_library_last_seq_no) + 2).ToString(), repo.QueryContext<TasklistLibrary>("select question_library_last_seq_no from tasklist_generation_setting").First().question_library_last_seq_no);
            // Only the generated library is still listed once the other has been deleted.
            Assert.Equal(new[] { generated.id }, service.TasklistLibrary(company).Select(l => l.id));
            // Details of a deleted library come back as null.
            Assert.Null(service.TasklistLibraryDetails(company, own.id));
        }

        // The company's task-list libraries come with the count of the templates linked to each and the name
        // of the difficulty level chosen from the library form's list.
        [Fact]
        public void TasklistLibrariesCountTheirLinkedTemplatesAndNameTheirDifficulty()
        {
            int company = NewCompany();
            var service = new MytasklistService(Db, "Npgsql");
            var templates = new TasklistTemplateService(Db, "Npgsql");
            // A 'Hard' difficulty level owned by this company, which both libraries choose.
            int hard = new TasklistLibraryRepository(Db, "Npgsql", "id").QueryContext<int>("insert into cat_difficulty_level (title, company_id, is_deleted) values ('Hard', " + company + ", false) returning id").Single();
            var libraries = new[] { "Opening", "Closing" }.Select(t => service.UpsertquestionLibrary(new TasklistLibraryDetail { title = t, code = t, auto_generate_code = "", difficulty_level = hard }, 5, company)).ToList();
            // Two templates link to the first library and one to the second, each through
            // LibraryVisibleToUser carrying the library id.
            foreach (var library in new[] { libraries[0], libraries[0], libraries[1] })
                templates.Upserttemplate(new TaskTemplateDetail { title = "Count till", description = "", LibraryVisibleToUser = new List<TasklistLibraryDetail> { new TasklistLibraryDetail { library_id = library.id } } }, 5, company);

            var listed = service.TasklistLibrary(company).OrderBy(l => l.id).ToList();

            Assert.Equal(libraries.Select(l => l.id), listed.Select(l => l.id));
            // The counts follow the links: 2 for the first library and 1 for the second.
            Assert.Equal(new[] { 2, 1 }, listed.Select(l => l.library_count));
            Assert.All(listed, l => Assert.Equal("Hard", l.difficultylevel));
        }

        // A file uploaded before its task exists is stored with its bytes, read back, and removed
        // through the comma list, where blanks and non-numbers are dropped.
        [Fact]
        public void PendingTaskMaterialStoredReadAndDeletedByIdList()
        {
            var repo = new TaskPendingMaterialRepository(Db, "Npgsql", "record_id");
            byte[] bytes = Guid.NewGuid().ToByteArray();
            // Stored with no task reference, only its name, extension and bytes.
            var saved = repo.Insert(new TaskPendingMaterial { file_name = "plan.pdf", file_extension = "pdf", file_data = bytes });

            // GetData takes a SQL condition and returns the matching rows.
            var read = repo.GetData("record_id = " + saved.record_id).Single();
            // The list " x, id ," holds a non-number, the id and an empty entry after the last
            // comma; only the id is used.
            repo.DeletePendingTaskMaterials(" x, " + saved.record_id + " ,");

            Assert.Equal(bytes, read.file_data);
            Assert.Equal("plan.pdf", read.file_name);
            // The condition that found the row before now finds nothing.
            Assert.Empty(repo.GetData("record_id = " + saved.record_id));
        }
    }
}
