/*
 * Runs messaging, chat conversation, import template, task folder and questionnaire scheduling
 * code against the PostgreSQL database named by the PgSqlServices connection string. Each test
 * makes its own rows with random ids from NewId: people through EF in NewPerson, other rows by raw
 * Npgsql inserts. It then calls the managers or SearchEngine as a caller would and checks the
 * results, often through a fresh ApplicationDbContext so they are read back from the database.
 * Grid searches return object, so their rows and counts are pulled out by reflection on property
 * names. The message grids are searched after WebRequest.SignIn with the person whose folders are
 * read.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Npgsql;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.Management;
using SELMELIN.POCOs;
using Xunit;

namespace SELMELIN.Data.Tests
{
    /// <summary>
    /// Internal messaging and a few others (import templates, task folders, scheduled questionnaires), called as the web site and the mobile app call them.
    /// </summary>
    public class MiscTests
    {
        /// <summary>
        /// One generator shared by every test in the class; the ids drawn from it keep the
        /// usernames, subjects, companies and paths of one run apart from rows left by earlier
        /// runs.
        /// </summary>
        private static readonly Random rnd = new Random();
        /// <summary>
        /// Random is not thread-safe and xUnit may run test classes in parallel, so draws lock the
        /// generator itself; results fall from 100000 to int.MaxValue - 1, since the upper bound of
        /// Next is exclusive.
        /// </summary>
        private static int NewId() { lock (rnd) return rnd.Next(100000, int.MaxValue); }
        /// <summary>
        /// Read once when the class is first used; a missing PgSqlServices entry makes the indexer
        /// return null, so the class fails to initialize and every test fails before running.
        /// </summary>
        private static readonly string Db = ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString;

        /// <summary>
        /// Stores an activated person with a unique username and returns the tracked entity; after
        /// SaveChanges its person_id holds the id the database assigned, which callers pass on to
        /// the managers.
        /// </summary>
        private static person NewPerson(string first, string last)
        {
            using (var db = new ApplicationDbContext())
            {
                // The username is "misc" plus a random id plus "@test", so repeated runs do not
                // collide; the messaging calls below identify people by this username.
                var p = new person { username = "misc" + NewId() + "@test", first_name = first, last_name = last, activated = 1, create_date = DateTime.Now, last_update = DateTime.Now, activation_date = DateTime.Now };
                db.person.Add(p);
                db.SaveChanges();
                return p;
            }
        }

        // A sent message lands unread in the recipient's inbox and in the sender's sent folder; reading it flags it.
        [Fact]
        public void MessagingManager_SendsMessageToInboxAndSentFolder()
        {
            person sender = NewPerson("Ann", "Sender");
            person recipient = NewPerson("Bob", "Reader");
            string subject = "Stock count " + NewId();
            var recipients = new List<ProfileEmails> { new ProfileEmails { person_id = recipient.person_id.ToString(), email = recipient.username, name = "Bob Reader" } };

            // The message goes in with message_id "0", and the returned message carries the id
            // that the later lookups and FlagRead use.
            message sent = new messagingManager(new ApplicationDbContext()).SendMessage(new message { message_id = "0", subject = subject, messagecontent = "Count the shelves." }, recipients, sender.username);

            Assert.NotNull(sent);
            // A new context for reading means the inbox and sent folder come from the database,
            // not from entities the sending context still tracks.
            var mailbox = new messagingManager(new ApplicationDbContext());
            message inboxed = Assert.Single(mailbox.GetInbox(recipient.username));
            Assert.Equal(sent.message_id, inboxed.message_id);
            Assert.Equal(subject, inboxed.subject);
            Assert.Equal("Count the shelves.", inboxed.messagecontent);
            Assert.Equal("Ann Sender", inboxed.sendername);
            // read is a string flag: "0" before FlagRead and "1" after it, as the later assertion
            // shows.
            Assert.Equal("0", inboxed.read);
            Assert.Equal("Bob Reader", inboxed.allrecipientsname);
            Assert.Equal(1, mailbox.GetPending_Count(recipient.person_id, 0));
            message outgoing = Assert.Single(mailbox.GetSent(sender.username));
            Assert.Equal(sent.message_id, outgoing.message_id);
            // The sent copy names its recipient by username.
            Assert.Equal(recipient.username, outgoing.recipient);
            Assert.Empty(mailbox.GetInbox(sender.username));
            Assert.Empty(mailbox.GetDrafts(sender.username));

            // FlagRead takes the numeric id, so the string message_id is parsed; the flag is set
            // for the recipient's username.
            Assert.True(mailbox.FlagRead(int.Parse(sent.message_id), recipient.username));

            // Yet another context, so the read flag and the pending count are checked after they
            // reach the database.
            var again = new messagingManager(new ApplicationDbContext());
            Assert.Equal("1", Assert.Single(again.GetInbox(recipient.username)).read);
            Assert.Equal(0, again.GetPending_Count(recipient.person_id, 0));
            var details = again.GetMessageDetails(int.Parse(sent.message_id));
            Assert.Equal(recipient.username, details.receipient_usernames);
            Assert.Equal(sender.username, details.sender_username);
        }

        // The sender's sent folder grid lists a message sent to two people once, and counts it once.
        [Fact]
        public void SentFolderGridListsAMessageOnceForAllItsRecipients()
        {
            person sender = NewPerson("Ann", "Grid");
            // Two recipients built from fresh people; only the first name is passed as name, since
            // the grid check looks at ids alone.
            var recipients = new[] { NewPerson("Bob", "Grid"), NewPerson("Cid", "Grid") }.Select(p => new ProfileEmails { person_id = p.person_id.ToString(), email = p.username, name = p.first_name }).ToList();
            message sent = new messagingManager(new ApplicationDbContext()).SendMessage(new message { message_id = "0", subject = "Shelves", messagecontent = "Count them." }, recipients, sender.username);
            // The LoginInfo carries the sender whose sent folder the grid searches, and the same
            // person is signed in before the search.
            var login = new LoginInfo { person_id = sender.person_id, username = sender.username, language = "en" };
            WebRequest.SignIn(sender.person_id, 0);

            // Filter value "3" on folder_id picks the sent folder; page 1 with size 10 is enough
            // room for one message.
            object grid = new SearchEngine(new ApplicationDbContext()).SearchMessages(login, new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode> { new Binarytree.Data.Extenders.FilterNode("3", "folder_id") }, pageIndex = "1", pageSize = "10" });

            // SearchMessages returns object, so the rows and the total are read by reflection from
            // its "data" and "rowCount" properties; renaming either breaks these casts at run
            // time.
            var rows = (List<message_vm>)grid.GetType().GetProperty("data").GetValue(grid);
            // Assert.Single fails if the message is listed once per recipient.
            Assert.Equal(sent.message_id, Assert.Single(rows).message_id.ToString());
            Assert.Equal(1, (int)grid.GetType().GetProperty("rowCount").GetValue(grid));
        }

        // The messages grid shows the inbox and archive (1, 2) by recipient, the sent and drafts folders (3, 4) by
        // sender: a recipient does not see the sender's draft to him, nor the sender the message its recipient archived.
        [Fact]
        public void MessageFoldersGridShowsInboxAndArchiveByRecipientSentAndDraftsBySender()
        {
            person ann = NewPerson("Ann", "Folders");
            person bob = NewPerson("Bob", "Folders");
            var toBob = new List<ProfileEmails> { new ProfileEmails { person_id = bob.person_id.ToString(), email = bob.username, name = "Bob" } };
            // One manager sends, drafts and archives; every message is from ann to bob.
            var mail = new messagingManager(new ApplicationDbContext());
            message sent = mail.SendMessage(new message { message_id = "0", subject = "Prices", messagecontent = "New ones." }, toBob, ann.username);
            // saveDraft stores the same recipient without sending, so bob must not see it.
            message draft = mail.saveDraft(new message { message_id = "0", subject = "Stock", messagecontent = "Not yet." }, toBob, ann.username);
            // Bob archives the sent message, which moves it into his folder 2.
            Assert.True(mail.FlagArchive(int.Parse(sent.message_id), bob.username));
            // Signs in the given person, runs the messages grid on one folder for him and returns
            // the ids as strings, so they compare directly with message_id.
            Func<person, string, IEnumerable<string>> folder = (p, folderID) =>
            {
                WebRequest.SignIn(p.person_id, 0);
                object grid = new SearchEngine(new ApplicationDbContext()).SearchMessages(new LoginInfo { person_id = p.person_id, username = p.username, language = "en" }, new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode> { new Binarytree.Data.Extenders.FilterNode(folderID, "folder_id") }, pageIndex = "1", pageSize = "10" });
                return ((List<message_vm>)grid.GetType().GetProperty("data").GetValue(grid)).Select(m => m.message_id.ToString()).ToList();
            };

            // Bob's archive holds exactly the message he archived.
            Assert.Equal(new[] { sent.message_id }, folder(bob, "2"));
            Assert.Empty(folder(ann, "2"));
            // Ann's drafts hold her draft even though bob is its recipient.
            Assert.Equal(new[] { draft.message_id }, folder(ann, "4"));
            Assert.Empty(folder(bob, "4"));
        }

        // In a conversation a participant's unread messages are the others' ones after the last he has seen.
        [Fact]
        public void MessagingManager_ConversationUnreadMessagesAreOthersAfterTheLastSeen()
        {
            // A random company id keeps this conversation apart from others; no company row is
            // made for it.
            int companyID = NewId();
            person ann = NewPerson("Ann", "Chat");
            person bob = NewPerson("Bob", "Chat");
            int convID;
            using (var db = new ApplicationDbContext())
            {
                // The conversation row is added straight through EF, since only its id is needed;
                // SaveChanges fills conv_id.
                var conv = new conv_conversation { company_id = companyID, title = "Shelf layout", description = "", create_date = DateTime.Now, create_time = DateTime.Now.TimeOfDay, last_date = DateTime.Now, last_time = DateTime.Now.TimeOfDay };
                db.conv_conversation.Add(conv);
                db.SaveChanges();
                convID = conv.conv_id;
            }

            // Three messages alternate ann, bob, ann, each through its own manager and context.
            var first = new messagingManager(new ApplicationDbContext()).Mobile_AddConversationMessage(ChatConversationMessageFor(convID, ann.person_id, companyID, "Is the new layout in?"));
            var reply = new messagingManager(new ApplicationDbContext()).Mobile_AddConversationMessage(ChatConversationMessageFor(convID, bob.person_id, companyID, "Yes, since Monday."));
            var last = new messagingManager(new ApplicationDbContext()).Mobile_AddConversationMessage(ChatConversationMessageFor(convID, ann.person_id, companyID, "Thanks."));

            var chat = new messagingManager(new ApplicationDbContext());
            // Every participant sees all messages in the order they were sent, whoever the sender
            // is.
            Assert.Equal(new[] { first.message_id, reply.message_id, last.message_id }, chat.Mobile_GetConversationMessages(bob.person_id, convID).Select(m => m.message_id));
            // Index 1 is bob's reply, named by his first and last name.
            Assert.Equal("Bob Chat", chat.Mobile_GetConversationMessages(ann.person_id, convID)[1].sender_name);
            // With 0 as the last seen id, bob's unread messages are ann's two; his own reply is
            // left out.
            Assert.Equal(new[] { first.message_id, last.message_id }, chat.Mobile_GetUnreadConversationMessages(bob.person_id, convID, 0).Select(m => m.message_id));
            // Once he has seen his reply, only ann's last message is still unread for bob.
            Assert.Equal(new[] { last.message_id }, chat.Mobile_GetUnreadConversationMessages(bob.person_id, convID, reply.message_id).Select(m => m.message_id));
            // For ann, only her own message follows the reply, so nothing is unread.
            Assert.Empty(chat.Mobile_GetUnreadConversationMessages(ann.person_id, convID, reply.message_id));

            // Each tuple pairs a conversation id with the last message id the participant has
            // seen; read is 0 while a later message by someone else exists, and 1 once the last
            // one has been seen.
            var unread = Assert.Single(chat.Mobile_GetAllConversations(bob.person_id, companyID, new List<Tuple<int, int>> { Tuple.Create(convID, reply.message_id) }));
            Assert.Equal(0, unread.read);
            var seen = Assert.Single(chat.Mobile_GetAllConversations(bob.person_id, companyID, new List<Tuple<int, int>> { Tuple.Create(convID, last.message_id) }));
            Assert.Equal(1, seen.read);
        }

        // A company's messaging roles each get their own id; a conversation lists a role and a person once each,
        // and its unread flag and the unread total count each conversation's own messages after the last seen.
        [Fact]
        public void ConversationRolesAndUnreadCountedPerConversation()
        {
            int companyID = NewId();
            person ann = NewPerson("Ann", "Roles");
            person bob = NewPerson("Bob", "Roles");
            var login = new LoginInfo { company = companyID, person_id = ann.person_id, username = ann.username, language = "en" };
            var manager = new messagingManager(new ApplicationDbContext());
            // Two roles are saved for the login's company, and the manager returns them with
            // role_id filled.
            messaging_roles buyers = manager.AddUpdateMessagesRole(new messaging_roles { code = "BUY", description = "Buyers", active = true }, login);
            messaging_roles sellers = manager.AddUpdateMessagesRole(new messaging_roles { code = "SELL", description = "Sellers", active = true }, login);
            int first, second;
            using (var db = new ApplicationDbContext())
            {
                // Both conversations are added before one SaveChanges, after which their conv_id
                // values are read from the returned entities.
                var a = db.conv_conversation.Add(new conv_conversation { company_id = companyID, title = "Prices", description = "", create_date = DateTime.Now, create_time = DateTime.Now.TimeOfDay, last_date = DateTime.Now, last_time = DateTime.Now.TimeOfDay });
                var b = db.conv_conversation.Add(new conv_conversation { company_id = companyID, title = "Stock", description = "", create_date = DateTime.Now, create_time = DateTime.Now.TimeOfDay, last_date = DateTime.Now, last_time = DateTime.Now.TimeOfDay });
                db.SaveChanges();
                first = a.conv_id;
                second = b.conv_id;
            }
            // The first conversation gets ann herself and the sellers role; bob is named in
            // neither conversation.
            manager.AddParticipants(first, new List<ConvParticipant> { new ConvParticipant { person_id = ann.person_id }, new ConvParticipant { role_id = sellers.role_id } });
            var asked = manager.Mobile_AddConversationMessage(ChatConversationMessageFor(first, ann.person_id, companyID, "New prices?"));
            manager.Mobile_AddConversationMessage(ChatConversationMessageFor(first, bob.person_id, companyID, "Friday."));
            manager.Mobile_AddConversationMessage(ChatConversationMessageFor(second, ann.person_id, companyID, "Count today."));
            // Bob has seen up to ann's question in the first conversation and nothing in the
            // second.
            var seen = new List<Tuple<int, int>> { Tuple.Create(first, asked.message_id) };

            var chat = new messagingManager(new ApplicationDbContext());
            var conversations = chat.Mobile_GetAllConversations(bob.person_id, companyID, seen);

            Assert.NotEqual(buyers.role_id, sellers.role_id);
            // The participant list is expected with the role before the person, each once,
            // although the person was added first.
            Assert.Equal(new[] { "Sellers", "Ann Roles" }, chat.GetParticipants(first).Select(p => p.name));
            // In the first conversation the only message after the seen one is bob's own, so it
            // counts as read.
            Assert.Equal(1, conversations.Single(c => c.conversation_id == first).read);
            // The second conversation has ann's message and no seen entry, so it is unread.
            Assert.Equal(0, conversations.Single(c => c.conversation_id == second).read);
            // The total counts that single message; bob's own reply in the first conversation is
            // not counted.
            Assert.Equal(1, chat.Mobile_GetAllUnreadMessagesCount(bob.person_id, companyID, seen));
        }

        // A participant's conversations list shows a conversation without messages too, and one with messages with
        // the unread count of his view state and its last activity at the last message's time.
        [Fact]
        public void ConversationsListedWithUnreadCountAndLastActivity()
        {
            int companyID = NewId();
            person ann = NewPerson("Ann", "List");
            person bob = NewPerson("Bob", "List");
            int talk, quiet;
            using (var db = new ApplicationDbContext())
            {
                var a = db.conv_conversation.Add(new conv_conversation { company_id = companyID, title = "Talk", description = "", create_date = DateTime.Now, create_time = DateTime.Now.TimeOfDay, last_date = DateTime.Now, last_time = DateTime.Now.TimeOfDay });
                var b = db.conv_conversation.Add(new conv_conversation { company_id = companyID, title = "Quiet", description = "", create_date = DateTime.Now, create_time = DateTime.Now.TimeOfDay, last_date = DateTime.Now, last_time = DateTime.Now.TimeOfDay });
                db.SaveChanges();
                talk = a.conv_id;
                quiet = b.conv_id;
            }
            var manager = new messagingManager(new ApplicationDbContext());
            // Bob is added to both conversations, so both belong in his list.
            manager.AddParticipants(talk, new List<ConvParticipant> { new ConvParticipant { person_id = bob.person_id } });
            manager.AddParticipants(quiet, new List<ConvParticipant> { new ConvParticipant { person_id = bob.person_id } });
            // Only talk gets a view state for bob, created before any message, so both later
            // messages count as unread for him.
            manager.GetOrCreateConvPersonViewState(talk, bob.person_id);
            // One second before now leaves room for the precision of the stored time when the last
            // activity is checked.
            DateTime before = DateTime.Now.AddSeconds(-1);
            // Both messages are ann's, so bob's view shows them unread and ann as the last active
            // person.
            manager.AddNewConvMessage("Hello", talk, ann.person_id, companyID);
            manager.AddNewConvMessage("Anyone?", talk, ann.person_id, companyID);

            // An empty filter lists all of bob's conversations on page 1.
            object list = new SearchEngine(new ApplicationDbContext()).search_conversations(new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode>(), pageIndex = "1", pageSize = "10" }, bob.person_id);

            var rows = (List<ConvConversation>)list.GetType().GetProperty("data").GetValue(list);
            // Each row is folded into "id person count"; quiet has no messages, so it has 0 as its
            // last activity person and 0 unread, and it is expected first.
            Assert.Equal(new[] { quiet + " 0 0", talk + " " + ann.person_id + " 2" }, rows.Select(c => c.conversation_id + " " + c.last_activity_person + " " + c.unread_msg_count));
            // The last activity falls between just before the messages and now.
            Assert.InRange(rows[1].last_activity_date, before, DateTime.Now);
        }

        // A person's conversations list shows, once each, those he takes part in himself or through a messaging role
        // he holds, and not one of another role.
        [Fact]
        public void ConversationsListedOnceForAParticipantHimselfOrThroughHisRole()
        {
            int companyID = NewId();
            person ann = NewPerson("Ann", "Member");
            person bob = NewPerson("Bob", "Member");
            var login = new LoginInfo { company = companyID, person_id = ann.person_id, username = ann.username, language = "en" };
            var manager = new messagingManager(new ApplicationDbContext());
            // Two roles in the login's company; only sellers is given to bob, through
            // AddUpdateMessagesRolePerson.
            messaging_roles sellers = manager.AddUpdateMessagesRole(new messaging_roles { code = "SELL", description = "Sellers", active = true }, login);
            messaging_roles buyers = manager.AddUpdateMessagesRole(new messaging_roles { code = "BUY", description = "Buyers", active = true }, login);
            Assert.True(manager.AddUpdateMessagesRolePerson(sellers.role_id, bob, login));
            var conversations = new List<conv_conversation>();
            using (var db = new ApplicationDbContext())
            {
                // The four conversations are added in one context and saved together; the list
                // keeps the returned entities, whose conv_id values are filled by SaveChanges.
                foreach (string title in new[] { "Direct", "Role", "Both", "Buyers" })
                    conversations.Add(db.conv_conversation.Add(new conv_conversation { company_id = companyID, title = title, description = "", create_date = DateTime.Now, create_time = DateTime.Now.TimeOfDay, last_date = DateTime.Now, last_time = DateTime.Now.TimeOfDay }));
                db.SaveChanges();
            }
            // The same participant object is reused for Direct and Both.
            var himself = new ConvParticipant { person_id = bob.person_id };
            manager.AddParticipants(conversations[0].conv_id, new List<ConvParticipant> { himself });
            manager.AddParticipants(conversations[1].conv_id, new List<ConvParticipant> { new ConvParticipant { role_id = sellers.role_id } });
            // Both reaches bob twice, directly and through sellers, yet must be listed once.
            manager.AddParticipants(conversations[2].conv_id, new List<ConvParticipant> { himself, new ConvParticipant { role_id = sellers.role_id } });
            // Buyers has ann and a role bob does not hold, so it must stay out of his list.
            manager.AddParticipants(conversations[3].conv_id, new List<ConvParticipant> { new ConvParticipant { person_id = ann.person_id }, new ConvParticipant { role_id = buyers.role_id } });

            object list = new SearchEngine(new ApplicationDbContext()).search_conversations(new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode>(), pageIndex = "1", pageSize = "10" }, bob.person_id);

            var rows = (List<ConvConversation>)list.GetType().GetProperty("data").GetValue(list);
            // Rows are sorted by conversation id, so the check does not depend on the grid's own
            // order.
            Assert.Equal(new[] { "Direct", "Role", "Both" }, rows.OrderBy(c => c.conversation_id).Select(c => c.subject));
            // rowCount confirms that the total also counts Both once.
            Assert.Equal(3, (int)list.GetType().GetProperty("rowCount").GetValue(list));
        }

        // The Excel templates offered for a scorecard data import are numbered by the data type they load.
        [Fact]
        public void ListManager_NumbersImportTemplatesByDataType()
        {
            // The random path marks this run's rows; the check keeps only templates whose
            // description starts with it.
            string path = "/templates/" + NewId() + "/";
            var codes = new[] { "TemplateValue", "TemplateTarget", "TemplateValueTarget", "TemplateRankings" };
            using (var conn = new NpgsqlConnection(Db))
            {
                conn.Open();
                foreach (string code in codes)
                {
                    // Each row gets filename code + ".xlsx" and path = the run's path + code, both
                    // built in SQL from the same two parameters.
                    using (var cmd = new NpgsqlCommand("insert into sys_dload_files (code, filename, path, active) values (@c, @c || '.xlsx', @p || @c, true)", conn))
                    {
                        cmd.Parameters.AddWithValue("c", code);
                        cmd.Parameters.AddWithValue("p", path);
                        cmd.ExecuteNonQuery();
                    }
                }
            }

            // The path prefix removes any other templates in the table, leaving the four inserted
            // here.
            var templates = new listManager(new ApplicationDbContext()).GetExcelTemplatesForDataImport().Where(t => t.description.StartsWith(path)).ToList();

            Assert.Equal(4, templates.Count);
            for (int i = 0; i < codes.Length; i++)
            {
                // custom_int_id follows the order of the codes array: TemplateValue 0,
                // TemplateTarget 1, TemplateValueTarget 2, TemplateRankings 3.
                Assert.Equal(i, Assert.Single(templates, t => t.code == codes[i]).custom_int_id);
            }
        }

        // The tasks grid's "in progress" folder also lists the user's own in-progress tasks and the projects.
        [Fact]
        public void SearchEngine_InProgressTaskFolderTakesMineAndProjects()
        {
            // A fresh company id keeps other tasks out of both searches.
            int companyID = NewId();
            // One task per status, titled with the status name, so the titles show which statuses
            // a search returned.
            var statuses = new[] { Enums.TaskStatus.InProgress, Enums.TaskStatus.MYINPROGRESS, Enums.TaskStatus.PROJECT, Enums.TaskStatus.Assigned, Enums.TaskStatus.BLOCKED };
            using (var conn = new NpgsqlConnection(Db))
            {
                conn.Open();
                foreach (var status in statuses)
                {
                    // Tasks are inserted by SQL with priority 20 and only the columns the search
                    // needs.
                    using (var cmd = new NpgsqlCommand("insert into company_task (company_id, title, status, priority) values (@c, @t, @s, 20)", conn))
                    {
                        cmd.Parameters.AddWithValue("c", companyID);
                        cmd.Parameters.AddWithValue("t", status.ToString());
                        cmd.Parameters.AddWithValue("s", (int)status);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            var paging = new PagingQuery
            {
                filter = new List<Binarytree.Data.Extenders.FilterNode> { new Binarytree.Data.Extenders.FilterNode { key = "folder", value = ((int)Enums.TaskStatus.InProgress).ToString(), mark = "equals" }, new Binarytree.Data.Extenders.FilterNode { key = "company_id", value = companyID.ToString(), mark = "equals" } },
                sortField = "", sortOrder = "", totalPages = "0", totalRows = "0", pageIndex = "1", pageSize = "10"
            };

            object found = new SearchEngine(new ApplicationDbContext()).SearchCompanyTasks(paging, companyID);

            // The folder takes three of the five tasks; Assigned and BLOCKED stay out.
            Assert.Equal(3, (int)found.GetType().GetProperty("totalRows").GetValue(found));
            // SearchCompanyTasks returns object, so totalRows and taskList are read by reflection.
            var tasks = (IEnumerable<SELMELIN.POCOs.Tasks.SearchCompanyTask>)found.GetType().GetProperty("taskList").GetValue(found);
            // Ordinal sorting gives InProgress, MYINPROGRESS, PROJECT, since 'I' < 'M' < 'P'.
            Assert.Equal(new[] { "InProgress", "MYINPROGRESS", "PROJECT" }, tasks.Select(t => t.title).OrderBy(t => t, StringComparer.Ordinal));
            // Dropping the folder filter leaves only the company filter, which must take all five
            // tasks.
            paging.filter.RemoveAt(0);
            object all = new SearchEngine(new ApplicationDbContext()).SearchCompanyTasks(paging, companyID);
            Assert.Equal(5, (int)all.GetType().GetProperty("totalRows").GetValue(all));
        }

        // The scheduler's report of a questionnaire recurrence job is booked once for recovery and attaches the
        // schedule to the questionnaire; the job's deletion drops the booking and detaches the schedule.
        [Fact]
        public void QuartzManager_BooksScheduledQuestionnaireJobOnceAndDetachesItOnDeletion()
        {
            int companyID = NewId();
            int scheduleID = NewId();
            var questionnaires = new QuestionnaireManager(new ApplicationDbContext());
            // The questionnaire needs only a header; with its empty collections it saves as a
            // draft with no sections or questions.
            var info = new QuestionnaireInfo
            {
                Header = new Questionnaire { title = "Recurring " + companyID, description = "Monthly audit", start_date = DateTime.Today.AddDays(1), completion_days_limit = 7, target = "u_" + companyID, target_stores = "s_" + companyID },
                Sections = new List<QuestionnaireSection>(),
                Details = new List<QuestionnaireQuestion>(),
                Relations = new List<QuestionnaireRelation>(),
                Resources = new List<QuestionnaireResource>(),
                QuestionGroups = new List<QuestionnaireQuestionGroup>(),
                PointSystemRules = new List<PointSystemRule>()
            };
            // Saved as a draft of the random company, with the person id equal to the company id.
            int questionnaireID = questionnaires.SaveQuestionnaire(info, (int)Enums.QuestionnaireStatusDescr.Draft, companyID, companyID, "en", "misc").Header.questionnaire_id;
            int jobID;
            using (var conn = new NpgsqlConnection(Db))
            using (var cmd = new NpgsqlCommand("insert into company_cron_jobs (job_type, description, target_id, create_date) values (@t, 'audit', @q, now()) returning job_id", conn))
            {
                cmd.Parameters.AddWithValue("t", (int)Enums.QuartzJobTypes.QuestionnaireRecurrence);
                cmd.Parameters.AddWithValue("q", questionnaireID);
                conn.Open();
                jobID = (int)cmd.ExecuteScalar();
            }
            var quartz = new QuartzManager();

            // The first report of the job for this schedule books it and returns true.
            Assert.True(quartz.HandleTaskScheduledEvent(jobID, scheduleID, "Monthly audit"));
            // A second upsert for the same job and schedule returns false, and the stored
            // description stays the first one.
            Assert.False(quartz.UpSertQuartzRecoveryEntry(jobID, scheduleID, "Monthly audit again"));

            // Among all recovery entries, exactly one belongs to this job.
            var booked = Assert.Single(quartz.getTasksForRecovery(), r => r.job_id == jobID);
            Assert.Equal(scheduleID, booked.cron_schedule_id);
            Assert.Equal("Monthly audit", booked.description);
            var header = new QuestionnaireManager(new ApplicationDbContext()).GetQuestionnaireHeader(questionnaireID, "en");
            // Booking also sets scheduled_republish and stores the schedule id on the
            // questionnaire.
            Assert.True(header.scheduled_republish);
            Assert.Equal(scheduleID, header.schedule_attached);

            // Deleting the job removes its recovery entry and resets the questionnaire's schedule
            // fields.
            Assert.True(quartz.HandleJobDeletedEvent(jobID));

            Assert.False(quartz.RecoveryEntryExists(jobID, scheduleID));
            header = new QuestionnaireManager(new ApplicationDbContext()).GetQuestionnaireHeader(questionnaireID, "en");
            Assert.False(header.scheduled_republish);
            // The detached schedule reads back as 0.
            Assert.Equal(0, header.schedule_attached);
        }

        /// <summary>
        /// Builds the mobile chat message the conversation tests send; only the conversation,
        /// sender, company and text are set.
        /// </summary>
        private static SELMELIN.Data.Mobile.Objects.ChatConversationMessage ChatConversationMessageFor(int convID, int senderID, int companyID, string text)
        {
            return new SELMELIN.Data.Mobile.Objects.ChatConversationMessage { conversation_id = convID, sender_id = senderID, company_id = companyID, message = text };
        }
    }
}
