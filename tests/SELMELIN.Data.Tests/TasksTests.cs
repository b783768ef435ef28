/*
 * Integration tests that run the task, action, background-notification, export and mail code of
 * the data layer against a live PostgreSQL database through Npgsql, taking connection strings and
 * settings from the configuration file. Each test builds its own rows, mostly under a fresh random
 * company id from NewId, then calls a service or repository and reads the outcome back through
 * repositories or raw SQL. The tests share only the static connection strings and the locked
 * Random. NewBackgroundNotification, NewTask and ReceiveOneMail are helpers reused by several
 * tests. The mail tests open a one-shot SMTP listener on loopback before sending, so the message
 * can be captured and searched.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using SELMELIN.Data.Repositories;
using SELMELIN.Data.Repositories.Classes.MobileApp;
using SELMELIN.Data.Services;
using SELMELIN.Data.Services.MobileApp;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MobileApp;
using SELMELIN.POCOs.Tasks;
using Xunit;
using Task = SELMELIN.POCOs.Tasks.Task;

namespace SELMELIN.Data.Tests
{
    /// <summary>
    /// Task actions and their distribution, task execution and the mobile
    /// background notification queue, run as the web site builds their classes.
    /// </summary>
    public class TasksTests
    {
        /// <summary>
        /// Shared by every test through NewId. System.Random is not safe for concurrent use, so
        /// each draw is made under a lock on this instance. Without the lock, parallel calls could
        /// corrupt its state and start returning the same values, or zeros.
        /// </summary>
        private static readonly Random rnd = new Random();
        // Read once, before the code under test runs: under Mono a later read here found only the machine-level strings.
        private static readonly string Db = ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString;
        /// <summary>
        /// Second database, passed to services as their files store. The smart-attach publish test
        /// reads copied file bytes from it, and the no-notify publish test reads future
        /// notifications from it. Task, action and person rows stay in Db.
        /// </summary>
        private static readonly string FilesDb = ConfigurationManager.ConnectionStrings["FilesDb"].ConnectionString;
        /// <summary>
        /// Next's upper bound is exclusive, so a draw lies between 100000 and int.MaxValue - 1. The
        /// fixed small ids the tests also use, such as store 4 or 6 and users 2, 3 and 8, fall
        /// below that range. Tests that use company + 1 or store + 1 as a second, different id
        /// cannot overflow: the largest draw plus one is int.MaxValue.
        /// </summary>
        private static int NewId() { lock (rnd) return rnd.Next(100000, int.MaxValue); }

        /// <summary>
        /// Inserts an active background notification of the company that starts now, then adds one
        /// individual-members audience row for each person passed. With no persons it gets no
        /// audience at all. The content ends in a new Guid, so notifications from different calls
        /// don't share a text. Entity type 3 and entity id 77 are what the first queue test expects
        /// to find in each queue row's data.
        /// </summary>
        private static BackgroundNotification NewBackgroundNotification(int company, params int[] persons)
        {
            // Insert hands back the stored row with its id filled in. The audience rows below are
            // linked by that id, and callers filter the queue table by it.
            var notification = new BackgroundNotificationRepository(Db, "Npgsql", "id").Insert(new BackgroundNotification
            {
                title = "Opening", content = "New store opens " + Guid.NewGuid(), entity_type = 3, entity_id = 77,
                status = (int)Enums.BackgroundNotificationStatus.Active, start_on = DateTime.Now, create_user = 1, last_user = 1, company_id = company
            });
            var audiences = new BackgroundNotificationTargetAudienceRepository(Db, "Npgsql", "id");
            // One audience row per person id, in the order given. A person repeated in the
            // arguments would get two rows.
            foreach (int person in persons)
            {
                // Each row names a single person through item_id with the individual-members
                // audience type. The queue tests count one queue row per such row.
                audiences.Insert(new BackgroundNotificationTargetAudience
                {
                    background_notification_id = notification.id, audience_type = (int)Enums.MagNotificationBatchTargetAudience.IndividualMembers,
                    item_id = person, create_user = 1, last_user = 1, company_id = company
                });
            }
            return notification;
        }

        // A background notification aimed at two people puts one pending, unread push queue row
        // per person, carrying the notification's text and entity.
        [Fact]
        public void BackgroundNotificationQueuedForEachPersonOfItsAudience()
        {
            // Three fresh ids: the company keeps this test's notification apart from other tests'
            // rows. The two people are bare ids with no person rows behind them, because only
            // their ids end up in the queue.
            int company = NewId(), first = NewId(), second = NewId();
            // Gives the notification an audience of exactly these two people.
            var notification = NewBackgroundNotification(company, first, second);

            // Passing the notification id restricts queueing to this one notification. The next
            // test calls the same method without it, which queues every valid notification of the
            // company.
            new MobileappBackgroundNotificationQueueService(Db, "Npgsql").AddNewUserNotificationQueue(5, company, notification.id);

            // GetData takes a where-clause text, so the id is joined into it. Filtering by this
            // notification's id keeps queue rows of other notifications and other runs out of the
            // list.
            var queue = new MobileappBackgroundNotificationQueueRepository(Db, "Npgsql", "id").GetData("background_notification_id = " + notification.id).ToList();
            // Both sides are sorted because the query fixes no order for queue rows. With first =
            // 500123 and second = 200456, both sequences become 200456, 500123. A missing or extra
            // person makes the lengths differ.
            Assert.Equal(new[] { first, second }.OrderBy(p => p), queue.Select(q => q.person_id).OrderBy(p => p));
            // Every queued row must carry the same fields, whichever person it is for.
            Assert.All(queue, q =>
            {
                // The push message is the notification's content, the text that carries the Guid,
                // not its title.
                Assert.Equal(notification.content, q.message);
                // New rows start as pending pushes.
                Assert.Equal((int)Enums.PushNotificationStatus.Pending, q.status);
                // New rows start unread.
                Assert.False(q.is_read);
                // Entity type 3 and id 77 from NewBackgroundNotification come back as a JSON
                // object with string values, type first, then id. The comparison is on the exact
                // text, so a change in key order, spacing or number quoting fails it.
                Assert.Equal("{\"entity_type\":\"3\",\"entity_id\":\"77\"}", q.data);
            });
        }

        // A notification deleted while still active is left out when every valid notification
        // is queued.
        [Fact]
        public void DeletedNotificationLeftOutWhenAllAreQueued()
        {
            // A fresh company, so the company-wide queueing below sees only this test's
            // notification.
            int company = NewId();
            // The helper gives it one audience person. Without the deletion, one queue row would
            // be expected here.
            var notification = NewBackgroundNotification(company, NewId());
            // Deleted through the service, as the site does it. Its start time of now is already
            // past when the queue is built, so only the deletion can keep it out.
            new BackgroundNotificationService(Db, "Npgsql").DeleteBackgroundNotification(notification.id);

            // No notification id is passed, so every valid notification of the company is
            // considered for queueing. The deleted one must be skipped.
            new MobileappBackgroundNotificationQueueService(Db, "Npgsql").AddNewUserNotificationQueue(5, company);

            // No queue row may exist for the deleted notification, for any person.
            Assert.Empty(new MobileappBackgroundNotificationQueueRepository(Db, "Npgsql", "id").GetData("background_notification_id = " + notification.id));
        }

        // Rebuilding the queue after a person left the audience drops that person's row and
        // keeps the other row as it was.
        [Fact]
        public void RebuiltQueueDropsPersonsNoLongerInTheAudience()
        {
            // stays keeps its audience row through both builds, and leaves loses it between them.
            int company = NewId(), stays = NewId(), leaves = NewId();
            // A notification with both people in its audience.
            var notification = NewBackgroundNotification(company, stays, leaves);
            // The same service and repository instances serve both builds and the reads.
            var service = new MobileappBackgroundNotificationQueueService(Db, "Npgsql");
            var queueRepo = new MobileappBackgroundNotificationQueueRepository(Db, "Npgsql", "id");
            // First build: one pending row each for stays and leaves.
            service.AddNewUserNotificationQueue(5, company, notification.id);
            // The id of stays' queue row is kept. The assertion at the end shows the rebuild left
            // this row in place instead of replacing it.
            int keptRow = queueRepo.GetData("background_notification_id = " + notification.id + " AND person_id = " + stays).Single().id;

            // The audience repository both finds and deletes the audience row of leaves.
            var audiences = new BackgroundNotificationTargetAudienceRepository(Db, "Npgsql", "id");
            // Removes leaves' audience row by its own id, found among the notification's valid
            // audience. Single fails the test if that person has no row, or more than one.
            audiences.DeleteBackgroundNotificationTargetAudience(audiences.GetValidTargetAudience(notification.id).Single(a => a.item_id == leaves).id);
            // Second build for the same notification. The audience now holds stays alone.
            service.AddNewUserNotificationQueue(5, company, notification.id);

            // All queue rows of the notification after the rebuild.
            var queue = queueRepo.GetData("background_notification_id = " + notification.id).ToList();
            // Same id as before: stays' row was kept as it was. Deleting it and inserting it again
            // would have given it a new id.
            Assert.Equal(keptRow, queue.Single().id);
            // Single also proves that the row of leaves is gone and nothing else was added.
            Assert.Equal(stays, queue.Single().person_id);
        }

        // Saving a notification's audience with no tag list deletes its audience.
        [Fact]
        public void AudienceSavedWithoutTagsIsCleared()
        {
            int company = NewId();
            // Two audience people, so there is something for the save to clear.
            var notification = NewBackgroundNotification(company, NewId(), NewId());

            // Null, not an empty list, is passed as the tag list. The result must still be a
            // collection, because Assert.Empty throws on null.
            var saved = new BackgroundNotificationTargetAudienceService(Db, "Npgsql").UpsertBackgroundNotificationTargetAudience(null, notification.id, 5, company);

            // Nothing is returned as saved.
            Assert.Empty(saved);
            // GetValidTargetAudience reads the stored rows back. Both rows made by the helper must
            // have been deleted, not merely left out of the returned list.
            Assert.Empty(new BackgroundNotificationTargetAudienceRepository(Db, "Npgsql", "id").GetValidTargetAudience(notification.id));
        }

        // The distribution of an action's selected targets gives one direct target per store
        // for the named people, and one drop-box list per store for the eligible people.
        [Fact]
        public void DistributionGroupsSelectedPeopleByStoreAndAssignmentType()
        {
            int company = NewId();
            // Two direct targets at store 10 and two drop-box targets at store 20, all in area 1
            // with role 2. The test expects grouping by store together with assignment type, not
            // one target per person.
            var selected = new List<TaskActionSelectedTargetNode>
            {
                new TaskActionSelectedTargetNode { company_id = company, area_id = 1, store_id = 10, role_id = 2, person_id = 101, assignment_type = (int)Enums.TaskAssignmentType.Direct },
                new TaskActionSelectedTargetNode { company_id = company, area_id = 1, store_id = 10, role_id = 2, person_id = 102, assignment_type = (int)Enums.TaskAssignmentType.Direct },
                new TaskActionSelectedTargetNode { company_id = company, area_id = 1, store_id = 20, role_id = 2, person_id = 201, assignment_type = (int)Enums.TaskAssignmentType.DropBox },
                new TaskActionSelectedTargetNode { company_id = company, area_id = 1, store_id = 20, role_id = 2, person_id = 202, assignment_type = (int)Enums.TaskAssignmentType.DropBox },
            };
            // An empty eligible list is passed, so the targets must come from the selected nodes
            // alone. The service gets its own new EF context.
            var service = new MyTasksDistributionService(new List<TaskActionEligibleTargetsTreeNode>(), selected, new SELMELIN.Data.Entity.ApplicationDbContext());

            // Returns a result object carrying a success flag and the grouped outputTargets.
            var results = service.mapTargets();

            // Success is expected although no eligible nodes were given.
            Assert.True(results.success);
            // Single requires exactly one output target per store. The two people of store 10 are
            // merged into one direct target, and likewise at store 20.
            var direct = results.outputTargets.Single(r => r.storeID == 10);
            // The drop-box people must be grouped the same way as the direct ones.
            var dropBox = results.outputTargets.Single(r => r.storeID == 20);
            // The enum comes back typed on the output target, not as the int stored on the nodes.
            Assert.Equal(Enums.TaskAssignmentType.Direct, direct.assignment_type);
            // Person ids are sorted before comparing, because the merge fixes no order: 102, 101
            // passes too. A person lost or repeated in the merge fails.
            Assert.Equal(new[] { 101, 102 }, direct.personIDs.OrderBy(p => p));
            Assert.Equal(Enums.TaskAssignmentType.DropBox, dropBox.assignment_type);
            // The drop-box target lists the people of store 20 in the same merged way.
            Assert.Equal(new[] { 201, 202 }, dropBox.personIDs.OrderBy(p => p));
        }

        // A task with no description is distributed, and its subtask keeps its own
        // completion stepping flag.
        [Fact]
        public void TaskWithoutDescriptionIsDistributedAndItsSubtaskKeepsItsSteppingFlag()
        {
            int company = NewId();
            // Start today and due in three days, shared by the task and its subtask.
            DateTime start = DateTime.Today, due = DateTime.Today.AddDays(3);
            // The subtask has an empty description and turns allow_completion_steping on. The
            // parent below sets neither, so it keeps the defaults: a null description and false.
            var subtask = new TaskActionTask { task_id = 2, title = "Count the stock", description = "", completion_type = (int)Enums.CompletionType.MarkAsCompleted, allow_completion_steping = true, visible_from = start, start_date = start, due_date = due, allowed_file_types = new List<TaskActionTaskAllowedFile>(), Reminders = new List<TaskActionTaskReminderDTO>() };
            // One task with the subtask nested in it, and one drop-box node at store 20.
            // GenerateActionTasks must flatten the nesting into one list.
            var action = new TaskAction
            {
                task_action_id = NewId(), company_id = company, last_user = 3, department = 1,
                Tasks = new List<TaskActionTask> { new TaskActionTask { task_id = 1, title = "Stock take", completion_type = (int)Enums.CompletionType.MarkAsCompleted, visible_from = start, start_date = start, due_date = due, allowed_file_types = new List<TaskActionTaskAllowedFile>(), Reminders = new List<TaskActionTaskReminderDTO>(), subtasks = new List<TaskActionTask> { subtask } } },
                SelectedTreeNodes = new List<TaskActionSelectedTargetNode> { new TaskActionSelectedTargetNode { company_id = company, area_id = 1, store_id = 20, role_id = 2, person_id = 201, assignment_type = (int)Enums.TaskAssignmentType.DropBox } }
            };

            // The selected nodes of the action are also handed to the service's constructor. The
            // method returns a list that can be indexed.
            var tasks = new MyTasksDistributionService(new List<TaskActionEligibleTargetsTreeNode>(), action.SelectedTreeNodes, new SELMELIN.Data.Entity.ApplicationDbContext()).GenerateActionTasks(action);

            // Exactly two tasks, in this order: the subtask comes right after its parent, and no
            // extra copy is made for the one selected target.
            Assert.Equal(new[] { "Stock take", "Count the stock" }, tasks.Select(t => t.title));
            // The parent's description was never set, so null must pass through unchanged. Only
            // the subtask carried an empty string.
            Assert.Null(tasks[0].description);
            // false for the parent and true for the subtask: each task keeps its own flag, and the
            // subtask's value is not copied to the parent or the other way round.
            Assert.Equal(new[] { false, true }, tasks.Select(t => t.allow_completion_steping));
        }

        // An action header saved as published counts as published; one saved as queued is
        // listed among the queued actions and does not count as published.
        [Fact]
        public void PublishedAndQueuedActionHeadersAreToldApart()
        {
            // A fresh company id keeps IsTaskActionPublished from meeting other tests' headers.
            int company = NewId();
            // Repository of action headers, used for both inserts and all reads.
            var repo = new TaskActionRepository(Db, "Npgsql", "task_action_id");
            // The two headers differ only in title and status, so status alone must tell them
            // apart.
            TaskAction published = repo.Insert(new TaskAction { title = "Window display", status = (int)Enums.TaskActionStatus.Published, priority = 20, department = 1, category = 1, company_id = company, create_user = 3, last_user = 3 });
            TaskAction queued = repo.Insert(new TaskAction { title = "Shelf audit", status = (int)Enums.TaskActionStatus.Queued, priority = 20, department = 1, category = 1, company_id = company, create_user = 3, last_user = 3 });

            // The published check takes the company as well as the id.
            Assert.True(repo.IsTaskActionPublished(published.task_action_id, company));
            // A queued header does not count as published.
            Assert.False(repo.IsTaskActionPublished(queued.task_action_id, company));
            // GetTaskActionsQueued takes no company, so its list can hold other tests' queued
            // actions. Contains checks only that this one is among them.
            Assert.Contains(repo.GetTaskActionsQueued(), a => a.task_action_id == queued.task_action_id);
        }

        // The search of a company's action headers lists its two actions and not another company's, each
        // with its creator's name and task counts, and counts them.
        [Fact]
        public void ActionHeaderSearchListsTheCompanysActionsWithCreatorAndTaskCounts()
        {
            // A fresh company id keeps the search clear of other tests' action headers.
            int company = NewId();
            var actions = new TaskActionRepository(Db, "Npgsql", "task_action_id");
            var tasks = new TaskRepository(Db, "Npgsql", "task_id");
            // A real person row is needed here, because the search must return the creator's full
            // name. returning person_id hands back the new id.
            int creator = actions.QueryContext<int>("insert into person (first_name, last_name, employee_code) values ('Ann', 'Lee', '') returning person_id").Single();
            // Two actions for the company and a third under company + 1, all by the same creator.
            // ids keeps them in insert order.
            var ids = new[] { company, company, company + 1 }.Select(c => actions.Insert(new TaskAction { title = "Sale", status = (int)Enums.TaskActionStatus.Published, priority = 20, department = 1, category = 1, company_id = c, create_user = creator, last_user = creator }).task_action_id).ToList();
            // Two tasks, one resolved and one assigned, both on the first action only. The second
            // action has none.
            foreach (int status in new[] { (int)Enums.TaskStatus.Resolved, (int)Enums.TaskStatus.Assigned })
                tasks.Insert(new Task { title = "Tag shelf", description = "", company_id = company, store_id = 4, task_action_header_id = ids[0], status = status, priority = 20, create_user = creator, last_user = creator, deadline = DateTime.Today.AddDays(2) });
            // A separate repository for the search view of headers.
            var repo = new SearchTaskActionHeaderRepository(Db, "Npgsql", "task_action_id");

            // Page 1, at most 20 rows, ordered by task_action_id. The two ids come back in insert
            // order, as long as ids rise with each insert.
            var found = repo.GetData("company_id = " + company, new BTInfra.Data.PagingParams<string> { pageIndex = 1, pageSize = 20, orderByColumns = new List<string> { "task_action_id" } }).ToList();

            // Take(2) keeps the company's two actions. The third one, of company + 1, must be left
            // out by the company filter.
            Assert.Equal(ids.Take(2), found.Select(a => a.task_action_id));
            // The total count takes the same filter and must agree with the page: 2.
            Assert.Equal(2, repo.GetTotalCount("company_id = " + company));
            // Every row shows the creator's first and last name joined by a space.
            Assert.All(found, a => Assert.Equal("Ann Lee", a.user_fullname));
            // Two tasks on the first action and none on the second.
            Assert.Equal(new[] { 2, 0 }, found.Select(a => a.total_tasks));
            // The resolved task is the only completed one.
            Assert.Equal(new[] { 1, 0 }, found.Select(a => a.total_completed_tasks));
            // 1 completed of 2 gives 1 / 2 × 100 = 50. The second action has no tasks, so its
            // percentage must be 0, not an error from dividing by zero.
            Assert.Equal(new[] { 50, 0 }, found.Select(a => a.completion_percentage));
        }

        /// <summary>
        /// Inserts a task at store 4 created by user 8, visible and started now, with a deadline
        /// two days on. A parent of 0 makes a top-level task; any other value makes it a subtask of
        /// that task. Status and completion_number are stored as given. The title ends in a new
        /// Guid, so a test's tasks can be told apart. No action header or template is set, so tests
        /// that need one set it with SQL afterwards.
        /// </summary>
        private static Task NewTask(TaskRepository repo, int company, int parent, int status, int completion)
        {
            return repo.Insert(new Task
            {
                title = "Count stock " + Guid.NewGuid(), description = "", company_id = company, store_id = 4, parent_task_id = parent,
                status = status, completion_number = completion, priority = 20, create_user = 8, last_user = 8,
                visible_from = DateTime.Now, start_date = DateTime.Now, deadline = DateTime.Now.AddDays(2)
            });
        }

        // A task's detail, read by the front end while its action is not finalized, shows the task with its
        // action's title, whether it has subtasks, its two comments and its two eligible assignees with their names
        // and roles at the task's store.
        [Fact]
        public void TaskDetailShowsItsActionSubtasksCommentsAndEligibleAssignees()
        {
            // A fresh company, used for the action, the roles and the comments.
            int company = NewId();
            var repo = new TaskRepository(Db, "Npgsql", "task_id");
            // The service takes the task database and the files database, each with its provider
            // name, plus an EF context.
            var service = new MyTasksService(Db, "Npgsql", FilesDb, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext());
            // The finalize date five days ahead keeps the action not yet finalized, the state in
            // which the detail is read.
            TaskAction action = new TaskActionRepository(Db, "Npgsql", "task_action_id").Insert(new TaskAction { title = "Autumn reset", status = (int)Enums.TaskActionStatus.Published, priority = 20, department = 1, category = 1, company_id = company, create_user = 8, last_user = 8, finalize_date = DateTime.Today.AddDays(5) });
            // The parent task, in progress at 0%.
            Task parent = NewTask(repo, company, 0, (int)Enums.TaskStatus.InProgress, 0);
            // NewTask sets no action header, so the link to the action is written directly in
            // company_task.
            repo.ExecuteQuery("update company_task set task_action_header_id = " + action.task_action_id + " where task_id = " + parent.task_id);
            // A subtask of parent, which makes has_subtasks true for the parent and false for the
            // child.
            Task child = NewTask(repo, company, parent.task_id, (int)Enums.TaskStatus.InProgress, 0);
            // For each name: a company role, a person of that first name with a unique username,
            // and a store-user row at store 4, the store of NewTask's tasks. people holds the two
            // person ids in the order Cashier, Clerk.
            var people = new[] { "Cashier", "Clerk" }.Select(r =>
            {
                int role = repo.QueryContext<int>("insert into company_role (company_id, code, description, active) values (" + company + ", '" + r + "', '" + r + "', true) returning role_id").Single();
                int person = repo.QueryContext<int>("insert into person (first_name, last_name, employee_code, username) values ('" + r + "', 'Doe', '', 'u" + Guid.NewGuid().ToString("N") + "') returning person_id").Single();
                repo.ExecuteQuery("insert into company_store_users (store_id, company_id, user_id, role_id) values (4, " + company + ", " + person + ", " + role + ")");
                return person;
            }).ToList();
            repo.GetTaskEligibleAssigneeDTOByPersonAndTaskID(string.Join(",", people), parent.task_id, company);
            // Two comments on the parent, one written by each person.
            service.InsertCommentToTask(parent.task_id, "Shelf 3 is empty", people[0], company);
            service.InsertCommentToTask(parent.task_id, "Refilled", people[1], company);

            // The parent's detail is read with the extra argument true, the child's with the
            // method's default.
            TaskDTO detail = service.GetTaskInfoDetails(parent.task_id, true);
            TaskDTO childDetail = service.GetTaskInfoDetails(child.task_id);

            // The detail is for the parent task.
            Assert.Equal(parent.title, detail.title);
            // The action's title comes through the header link written above.
            Assert.Equal("Autumn reset", detail.task_action_header_title);
            Assert.True(detail.has_subtasks);
            // Sorted, because this test does not check the order of comments, only that both come
            // back.
            Assert.Equal(new[] { "Refilled", "Shelf 3 is empty" }, detail.Comments.Select(c => c.comment).OrderBy(c => c));
            // Each eligible assignee is shown as first name, last name and role description. The
            // person named Cashier with role Cashier gives "Cashier Doe Cashier". Sorting removes
            // any dependence on row order.
            Assert.Equal(new[] { "Cashier Doe Cashier", "Clerk Doe Clerk" }, detail.ElligibleAssignees.Select(e => e.first_name + " " + e.last_name + " " + e.description).OrderBy(e => e));
            Assert.Equal(child.title, childDetail.title);
            // The child has no subtasks of its own.
            Assert.False(childDetail.has_subtasks);
        }

        // When the last open subtask is resolved, its parent becomes resolved at 100% and a
        // stop event is logged for it; while a subtask is still in progress the parent stays open.
        [Fact]
        public void ParentTaskResolvesOnlyWhenAllSubtasksAreResolved()
        {
            // A fresh company isolates the three tasks.
            int company = NewId();
            var repo = new TaskRepository(Db, "Npgsql", "task_id");
            // The parent at 50%, with one resolved subtask at 100 and one in-progress subtask at
            // 40.
            Task parent = NewTask(repo, company, 0, (int)Enums.TaskStatus.InProgress, 50);
            Task done = NewTask(repo, company, parent.task_id, (int)Enums.TaskStatus.Resolved, 100);
            Task working = NewTask(repo, company, parent.task_id, (int)Enums.TaskStatus.InProgress, 40);

            // Called for the resolved subtask, as it would be after that subtask is finished. The
            // parent still has an open subtask, so nothing may change.
            repo.ResolveTaskStatusIfSubTasksAreResolved(done.task_id, 8, company);
            // Read after the first call, before the second subtask is resolved.
            Task stillOpen = repo.GetData("task_id = " + parent.task_id).Single();

            // Resolves the second subtask directly in SQL, so that only
            // ResolveTaskStatusIfSubTasksAreResolved can move the parent.
            repo.ExecuteQuery("update company_task set status = " + (int)Enums.TaskStatus.Resolved + ", completion_number = 100 where task_id = " + working.task_id);
            // Now every subtask of the parent is resolved, so this call must resolve the parent.
            repo.ResolveTaskStatusIfSubTasksAreResolved(working.task_id, 8, company);
            Task resolved = repo.GetData("task_id = " + parent.task_id).Single();
            // Start/stop log rows of the parent, not of its subtasks.
            var stops = repo.QueryContext<int>("select event_id from company_task_start_stop_history where task_id = " + parent.task_id).ToList();

            // The first call left the parent in progress.
            Assert.Equal((int)Enums.TaskStatus.InProgress, stillOpen.status);
            Assert.Equal((int)Enums.TaskStatus.Resolved, resolved.status);
            // Resolution sets the parent's completion to 100, up from its 50.
            Assert.Equal(100, resolved.completion_number);
            // Exactly one stop event. The first call, which left the parent open, logged nothing.
            Assert.Equal(new[] { (int)Enums.MyTasksEvent.StopTask }, stops);
        }
            // An assignee starts a task, which goes in progress, then stops it, which puts it back
        // to open, and starts and stops it again; the task's timeline holds the starts and the stops,
        // and each stop in the start/stop log points at its own start.
        [Fact]
        public void AssigneeStartsAndStopsTaskAndTimelineRecordsBoth()
        {
            // The person is a bare id. The assignee row below ties it to the task.
            int company = NewId(), person = NewId();
            var service = new MyTasksService(Db, "Npgsql", FilesDb, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext());
            var repo = new TaskRepository(Db, "Npgsql", "task_id");
            // An assigned task at 0%, with no action header.
            Task task = NewTask(repo, company, 0, (int)Enums.TaskStatus.Assigned, 0);
            // Makes the person an assignee of the task. StartTask and StopTask are both called as
            // this person.
            new TaskAssigneeRepository(Db, "Npgsql", "record_id").Insert(new TaskAssignee { task_id = task.task_id, person_id = person, company_id = company, create_user = 8, last_user = 8, create_date = DateTime.Now, last_update = DateTime.Now });

            // Each call returns whether it succeeded. The task's status is read after every step.
            bool started = service.StartTask(person, company, task.task_id);
            Task running = repo.GetData("task_id = " + task.task_id).Single();
            bool stopped = service.StopTask(person, company, task.task_id);
            Task paused = repo.GetData("task_id = " + task.task_id).Single();
            // && runs StopTask only when StartTask returned true. A failed second start therefore
            // also skips the second stop and leaves restarted false.
            bool restarted = service.StartTask(person, company, task.task_id) && service.StopTask(person, company, task.task_id);

            // Action types of the timeline, sorted: two starts and two stops give 10, 10, 11, 11
            // whatever their time order.
            var timeline = service.LoadTaskHistory(task.task_id).Select(h => h.action_type).OrderBy(a => a);
            // Events of the start/stop log, sorted by event id.
            var log = repo.QueryContext<int>("select event_id from company_task_start_stop_history where task_id = " + task.task_id + " order by event_id").ToList();
            // record_id of each start row (action type 10) in the task history, in insert order.
            var starts = repo.QueryContext<int>("select record_id from company_task_history where action_type = 10 and task_id = " + task.task_id + " order by record_id").ToList();
            // For each stop event (11) in the start/stop log, the start record it links to.
            // coalesce turns a missing link into 0, which then fails the comparison with the start
            // ids.
            var stopLinks = repo.QueryContext<int>("select coalesce(start_record_id, 0) from company_task_start_stop_history where event_id = 11 and task_id = " + task.task_id + " order by start_record_id").ToList();
            Assert.True(started);
            Assert.True(stopped);
            Assert.True(restarted);
            // Starting moves the task from Assigned to InProgress.
            Assert.Equal((int)Enums.TaskStatus.InProgress, running.status);
            // Stopping returns the task to Assigned, not to a separate paused status.
            Assert.Equal((int)Enums.TaskStatus.Assigned, paused.status);
            // Two starts and two stops on the timeline.
            Assert.Equal(new[] { 10, 10, 11, 11 }, timeline);
            // The start/stop log holds the same four events as the timeline.
            Assert.Equal(new[] { 10, 10, 11, 11 }, log);
            // Both lists are sorted, so this compares them as sets. With starts 501 and 503, the
            // two stop rows must link 501 and 503, one each, and a repeated or missing link fails.
            Assert.Equal(starts, stopLinks);
        }

        // A store manager reassigns a task made from an action and a task made at the front end to two
        // eligible people each: both are written and the task comes back with their roles; the manager's list of
        // the store's open team tasks holds both tasks.
        [Fact]
        public void ReassignedTasksComeBackWithTheirRolesAndAreListedForTheStoreManager()
        {
            // planner is a bare id, recorded as creator of the action and tasks.
            int company = NewId(), planner = NewId();
            var repo = new TaskRepository(Db, "Npgsql", "task_id");
            var service = new MyTasksService(Db, "Npgsql", FilesDb, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext());
            // A real store row, used by the tasks, the store-user rows, the manager's login and
            // the listing.
            int store = repo.QueryContext<int>("insert into company_stores (company_id, store_code, description, active) values (" + company + ", 'S1', 'Harbour', true) returning store_id").Single();
            var people = new List<int>();
            // Manager, Cashier and Clerk each get a role, a person and a store-user row at the
            // store. people keeps them in that order, so people[0] is the manager.
            foreach (string role in new[] { "Manager", "Cashier", "Clerk" })
            {
                int roleID = repo.QueryContext<int>("insert into company_role (company_id, code, description, active) values (" + company + ", '" + role + "', '" + role + "', true) returning role_id").Single();
                int person = repo.QueryContext<int>("insert into person (first_name, last_name, employee_code, username) values ('" + role + "', 'Doe', '', 'u" + Guid.NewGuid().ToString("N") + "') returning person_id").Single();
                repo.ExecuteQuery("insert into company_store_users (store_id, company_id, user_id, role_id) values (" + store + ", " + company + ", " + person + ", " + roleID + ")");
                people.Add(person);
            }
            // A published action whose finalize date is nine days ahead.
            TaskAction action = new TaskActionRepository(Db, "Npgsql", "task_action_id").Insert(new TaskAction { title = "Restock", status = (int)Enums.TaskActionStatus.Published, priority = 20, department = 1, category = 1, company_id = company, create_user = planner, last_user = planner, finalize_date = DateTime.Today.AddDays(9) });
            // The manager's login, at this store.
            var manager = new LoginInfo { person_id = people[0], company = company, store = store };
            var tasks = new List<Task>();
            // header is the action id for the first task and 0 for the second. The second task has
            // no action and no template, which makes it the front-end task.
            foreach (int header in new[] { action.task_action_id, 0 })
            {
                // A task with an action also gets a random template id, while the front-end task
                // keeps 0 for both. Both are visible since yesterday and due in two days.
                Task task = repo.Insert(new Task { title = "Restock aisle " + header, description = "", company_id = company, store_id = store, task_action_header_id = header, task_template_id = header == 0 ? 0 : NewId(), status = (int)Enums.TaskStatus.Assigned, priority = 20, create_user = planner, last_user = planner, visible_from = DateTime.Today.AddDays(-1), start_date = DateTime.Today, deadline = DateTime.Today.AddDays(2) });
                // The manager starts as the only assignee of both tasks.
                new TaskAssigneeRepository(Db, "Npgsql", "record_id").Insert(new TaskAssignee { task_id = task.task_id, person_id = people[0], company_id = company, create_user = planner, last_user = planner, create_date = DateTime.Now, last_update = DateTime.Now });
                // Kept in insert order, the same order as the reassignment results below.
                tasks.Add(task);
            }

            // Each reassignment passes only the task id and the chosen people, cashier and clerk,
            // with the manager's login.
            var reassigned = tasks.Select(t => service.ReassignTaskToEligibleAssignees(new Task { task_id = t.task_id, chosen_assignees = new List<int> { people[1], people[2] } }, manager)).ToList();
            // Lists the manager's team tasks with status Assigned for this one store, ordered by
            // task id ascending.
            var listed = service.GetAllTeamTasksByStatus(manager.person_id, company, (int)Enums.TaskStatus.Assigned, (int)Enums.TaskStatus.Assigned, 0, "company_task.task_id", "asc", new List<int> { store }, 0, "", 20, 0);

            // One result per reassigned task, in the order asked.
            Assert.Equal(tasks.Select(t => t.task_id), reassigned.Select(r => r.task_id));
            // roles_description joins the role names with ", ". Split and sorted it must give
            // Cashier, Clerk, so "Clerk, Cashier" passes as well.
            Assert.All(reassigned, r => Assert.Equal(new[] { "Cashier", "Clerk" }, r.roles_description.Split(new[] { ", " }, StringSplitOptions.None).OrderBy(d => d)));
            // The eligible-assignee rows of each task must be exactly cashier and clerk, sorted.
            // Any leftover or extra person fails.
            Assert.All(tasks, t => Assert.Equal(new[] { people[1], people[2] }, new TaskEligibleAssigneewRepository(Db, "Npgsql", "record_id").GetData("task_id = " + t.task_id).Select(e => e.person_id).OrderBy(p => p)));
            // Distinct folds repeated rows of a task. What remains must be the two tasks in
            // task-id order.
            Assert.Equal(tasks.Select(t => t.task_id), listed.Select(t => t.task_id).Distinct());
        }

        // The search for a user to assign a task finds the task assignees whose first or last name holds
        // the text, and not an assignee whose names do not.
        [Fact]
        public void AssigneeSearchFindsAssigneesByPartOfTheirName()
        {
            // A fresh company for the task.
            int company = NewId();
            // A random token of nine characters, so the search cannot match names of other tests'
            // people.
            string token = "Q" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var repo = new TaskRepository(Db, "Npgsql", "task_id");
            // One task, assigned to all three people below.
            Task task = NewTask(repo, company, 0, (int)Enums.TaskStatus.Assigned, 0);
            // The first person holds the token inside the first name, the second at the end of the
            // last name, and the third nowhere.
            var people = new[] { new[] { "Ann" + token + "a", "Lee" }, new[] { "Bob", "Ray" + token }, new[] { "Cid", "Fox" } }.Select(n =>
            {
                // A person row with the given first and last name.
                int person = repo.QueryContext<int>("insert into person (first_name, last_name, employee_code) values ('" + n[0] + "', '" + n[1] + "', '') returning person_id").Single();
                // Makes the person an assignee of the task, so the assignee search can find them.
                new TaskAssigneeRepository(Db, "Npgsql", "record_id").Insert(new TaskAssignee { task_id = task.task_id, person_id = person, company_id = company, create_user = 8, last_user = 8, create_date = DateTime.Now, last_update = DateTime.Now });
                return person;
            }).ToList();

            // The search takes only the text, not a task or a company.
            var found = new MyTasksService(Db, "Npgsql", FilesDb, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext()).GetTaskAssignees(token);

            // The found ids are sorted. people.Take(2) is in insert order, and the two match only
            // as long as person ids rise with each insert.
            Assert.Equal(people.Take(2), found.Select(a => a.person_id).OrderBy(p => p));
        }

        // A store manager takes a drop-box task as manager; the manager's list of team tasks
        // assigned by them holds that task and not the task a planner assigned to a cashier, also
        // when the sort direction is text that is not a direction, and the store's team calendar shows both;
        // asked without a length, the manager's list, the team calendar and the cashier's own list hold the same.
        [Fact]
        public void TaskTakenByAManagerIsListedAmongTheTeamTasksAssignedByThatManager()
        {
            // A fresh company for the store and tasks.
            int company = NewId();
            var repo = new TaskRepository(Db, "Npgsql", "task_id");
            var service = new MyTasksService(Db, "Npgsql", FilesDb, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext());
            // A real store row for the tasks and the listings.
            int store = repo.QueryContext<int>("insert into company_stores (company_id, store_code, description, active) values (" + company + ", 'S1', 'Harbour', true) returning store_id").Single();
            // Manager, Cashier and Planner are plain person rows here. No roles and no store-user
            // rows are made.
            var people = new[] { "Manager", "Cashier", "Planner" }.Select(n => repo.QueryContext<int>("insert into person (first_name, last_name, employee_code, username) values ('" + n + "', 'Doe', '', 'u" + Guid.NewGuid().ToString("N") + "') returning person_id").Single()).ToList();
            int planner = people[2];
            // One drop-box task for each of the first two people, with the person's id in the
            // title, both created by the planner, visible since yesterday and due in two days.
            var tasks = people.Take(2).Select(p => repo.Insert(new Task { title = "Tidy till " + p, description = "", company_id = company, store_id = store, status = (int)Enums.TaskStatus.Assigned, assignment_type = (int)Enums.TaskAssignmentType.DropBox, priority = 20, create_user = planner, last_user = planner, visible_from = DateTime.Today.AddDays(-1), start_date = DateTime.Today, deadline = DateTime.Today.AddDays(2) })).ToList();
            // Only the second task gets an assignee, the cashier. The first stays open for the
            // manager to take.
            new TaskAssigneeRepository(Db, "Npgsql", "record_id").Insert(new TaskAssignee { task_id = tasks[1].task_id, person_id = people[1], company_id = company, create_user = planner, last_user = planner, create_date = DateTime.Now, last_update = DateTime.Now });

            // The final argument true takes the task as a manager. The call must report success.
            Assert.True(service.TakeTask(people[0], company, tasks[0].task_id, true));
            // filter_assign_by_me = 1 builds the extra where text for tasks assigned by this
            // manager.
            string where = service.ConstructWhereForTeamTaskFiltres(new TeamTasksFilters { filter_assign_by_me = 1 }, people[0]);
            // Team tasks of the store with status Assigned, filtered by that where text.
            var listed = service.GetAllTeamTasksByStatus(people[0], company, (int)Enums.TaskStatus.Assigned, (int)Enums.TaskStatus.Assigned, 0, "company_task.task_id", "asc", new List<int> { store }, 0, where, 20, 0, false, true);

            // Only the taken task. The cashier's task was assigned by the planner, not by the
            // manager.
            Assert.Equal(new[] { tasks[0].task_id }, listed.Select(t => t.task_id).Distinct());
            // The same call with extra words after asc must still return just the taken task,
            // neither an empty page nor a different order of rows.
            var oddDirection = service.GetAllTeamTasksByStatus(people[0], company, (int)Enums.TaskStatus.Assigned, (int)Enums.TaskStatus.Assigned, 0, "company_task.task_id", "asc limit 0 --", new List<int> { store }, 0, where, 20, 0, false, true);
            // Distinct, as in the first call, folds repeated rows of the task.
            Assert.Equal(new[] { tasks[0].task_id }, oddDirection.Select(t => t.task_id).Distinct());
            // The calendar is asked for today's month at the store and takes no assigned-by
            // filter, so it must hold both tasks.
            var calendar = service.GetCalendarEventsTasksByStatus(people[0], company, (int)Enums.TaskStatus.Assigned, (int)Enums.TaskStatus.Assigned, "company_task.task_id", "asc", store, false, DateTime.Today.Day, DateTime.Today.Month, DateTime.Today.Year, (int)Enums.CalendarAgendaType.Month, 0);
            // Sorted, because the events are in no fixed order.
            Assert.Equal(tasks.Select(t => t.task_id), calendar.Select(e => e.id).OrderBy(id => id));
            // Called without page size and offset, with the assigned-by-manager flag given by
            // name. The result must equal the paged call's: only the taken task.
            Assert.Equal(new[] { tasks[0].task_id }, service.GetAllTeamTasksByStatus(people[0], company, (int)Enums.TaskStatus.Assigned, (int)Enums.TaskStatus.Assigned, 0, "company_task.task_id", "asc", new List<int> { store }, 0, where, AssignedByManager: true).Select(t => t.task_id).Distinct());
            // The repository's calendar query, with no where text, lists both tasks.
            Assert.Equal(tasks.Select(t => t.task_id), repo.GetAllTeamTasksCalendarByStatus(people[0], company, (int)Enums.TaskStatus.Assigned, (int)Enums.TaskStatus.Assigned, 0, "company_task.task_id", "asc", new List<int> { store }).Select(t => t.task_id).Distinct().OrderBy(id => id));
            // The cashier's own tasks, ordered by deadline, with no extra filter.
            var own = service.GetAllTasksByStatus(people[1], company, (int)Enums.TaskStatus.Assigned, (int)Enums.TaskStatus.Assigned, "deadline", "asc", new List<int> { store }, "");
            // Only the task the cashier is an assignee of.
            Assert.Equal(new[] { tasks[1].task_id }, own.Select(t => t.task_id));
        }

        // The store's team tasks grouped by role, filtered by an action category, list the tasks of the two
        // actions of that category and not the task of an action of another category, also when asked without a length.
        [Fact]
        public void GroupedTeamTasksFilteredByTheirActionsCategory()
        {
            // store is a random id with no store row. The role, the person and the store-user link
            // below are made for it.
            int company = NewId(), store = NewId(), category = NewId();
            var repo = new TaskRepository(Db, "Npgsql", "task_id");
            var service = new MyTasksService(Db, "Npgsql", FilesDb, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext());
            // The single role of the company, described as Cashier.
            int role = repo.QueryContext<int>("insert into company_role (company_id, code, description, active) values (" + company + ", 'Cashier', 'Cashier', true) returning role_id").Single();
            int cashier = repo.QueryContext<int>("insert into person (first_name, last_name, employee_code, username) values ('Ann', 'Doe', '', 'u" + Guid.NewGuid().ToString("N") + "') returning person_id").Single();
            // Puts the cashier at the store with that role, which the role grouping uses.
            repo.ExecuteQuery("insert into company_store_users (store_id, company_id, user_id, role_id) values (" + store + ", " + company + ", " + cashier + ", " + role + ")");
            // Two actions of the category and one of category + 1, each with one assigned task at
            // the store and the cashier as its assignee. actions keeps the action ids in that
            // order.
            var actions = new[] { category, category, category + 1 }.Select(c =>
            {
                TaskAction action = new TaskActionRepository(Db, "Npgsql", "task_action_id").Insert(new TaskAction { title = "Promo", status = (int)Enums.TaskActionStatus.Published, priority = 20, department = 1, category = c, company_id = company, create_user = 8, last_user = 8 });
                // Each task links to its action and has its own random template id.
                Task task = repo.Insert(new Task { title = "Set up promo", description = "", company_id = company, store_id = store, task_action_header_id = action.task_action_id, task_template_id = NewId(), status = (int)Enums.TaskStatus.Assigned, priority = 20, create_user = 8, last_user = 8, visible_from = DateTime.Today.AddDays(-1), start_date = DateTime.Today, deadline = DateTime.Today.AddDays(2) });
                new TaskAssigneeRepository(Db, "Npgsql", "record_id").Insert(new TaskAssignee { task_id = task.task_id, person_id = cashier, company_id = company, create_user = 8, last_user = 8, create_date = DateTime.Now, last_update = DateTime.Now });
                return action.task_action_id;
            }).ToList();

            // filter_category takes the category id as text.
            string where = service.ConstructWhereForGroupedTeamTaskFiltres(new TeamTasksFilters { filter_category = category.ToString() }, 8);
            // Team tasks grouped by role, with status Assigned, at the store, ordered by task id.
            var listed = service.GetAllGroupedByRoleTeamTasksByStatus(8, company, (int)Enums.TaskStatus.Assigned, (int)Enums.TaskStatus.Assigned, 0, "task_id", "asc", new List<int> { store }, where, 20, 0);

            // The tasks' action ids, with repeats removed and sorted, are the first two actions.
            // The third action's category differs.
            Assert.Equal(actions.Take(2), listed.Select(t => t.task_action_id).Distinct().OrderBy(a => a));
            // Asked without the last two arguments, the list must be as long as the paged one.
            // Here the paged call already returns every row, so both counts are equal.
            Assert.Equal(listed.Count, service.GetAllGroupedByRoleTeamTasksByStatus(8, company, (int)Enums.TaskStatus.Assigned, (int)Enums.TaskStatus.Assigned, 0, "task_id", "asc", new List<int> { store }, where).Count);
        }

        // A task finished by its assignee waits for review when review is required, while a
        // manager finishing the same kind of task resolves it at once.
        [Fact]
        public void FinishedTaskWaitsForReviewUnlessAManagerFinishesIt()
        {
            int company = NewId();
            var repo = new TaskRepository(Db, "Npgsql", "task_id");
            // Two identical in-progress tasks at 50%. Only who finishes them differs.
            Task byAssignee = NewTask(repo, company, 0, (int)Enums.TaskStatus.InProgress, 50);
            Task byManager = NewTask(repo, company, 0, (int)Enums.TaskStatus.InProgress, 50);

            // 100% by user 8 of the company. The last three flags are true, false, false: the
            // finisher is not a manager.
            repo.UpdateTaskCompletion(byAssignee.task_id, 100, true, 8, company, true, false, false);
            // The same call with the seventh argument true, which marks a manager finishing.
            repo.UpdateTaskCompletion(byManager.task_id, 100, true, 8, company, true, true, false);

            // Finished by the assignee with review required, the task waits as PendingReview
            // instead of becoming Resolved.
            Assert.Equal((int)Enums.TaskStatus.PendingReview, repo.GetData("task_id = " + byAssignee.task_id).Single().status);
            Task resolved = repo.GetData("task_id = " + byManager.task_id).Single();
            // The manager's finish resolves the task at once.
            Assert.Equal((int)Enums.TaskStatus.Resolved, resolved.status);
        }

        // A finisher whose role id is only a part of the review role's id (1 against 12) is no
        // reviewer, so the finished task waits for review.
        [Fact]
        public void FinishedTaskWaitsForReviewWhenAnotherRoleReviewsIt()
        {
            // person and action are bare ids. The SQL below writes the rows that link them.
            int company = NewId(), person = NewId(), action = NewId();
            var repo = new TaskRepository(Db, "Npgsql", "task_id");
            Task task = NewTask(repo, company, 0, (int)Enums.TaskStatus.InProgress, 50);
            // A Cashier role of this company. Its id is the finisher's role id.
            int role = repo.QueryContext<int>("insert into company_role (company_id, code, description, active) values (" + company + ", 'Cashier', 'Cashier', true) returning role_id").Single();
            // The person gets the role both as a company role and at store 4. The action gets a
            // reviewer role whose id is the finisher's role id followed by the digit 2: role 1
            // gives 12, role 57 gives 572. Finally the task is linked to the action.
            repo.ExecuteQuery("insert into person_company_role (person_id, role_id, company_id) values (" + person + ", " + role + ", " + company + "); insert into company_store_users (store_id, company_id, user_id, role_id) values (4, " + company + ", " + person + ", " + role + ");"
                + " insert into task_action_reviewer (task_action_id, role_id, company_id) values (" + action + ", " + (role * 10 + 2) + ", " + company + "); update company_task set task_action_header_id = " + action + " where task_id = " + task.task_id);

            // The service reports success although the task is not resolved. The expected status
            // below holds only if role ids are compared whole, not as text that one id contains.
            Assert.True(new MyTasksService(Db, "Npgsql", FilesDb, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext()).UpdateTaskCompletion(task.task_id, 100, company, person, true, true));
            // The task still waits for review.
            Assert.Equal((int)Enums.TaskStatus.PendingReview, repo.GetData("task_id = " + task.task_id).Single().status);
        }

        // An action asked for approval waits for it, with the request logged; once approved
        // it is queued for publishing and the approval is recorded.
        [Fact]
        public void ActionRequestedForApprovalThenApprovedIsQueued()
        {
            // planner and approver are bare ids for two different people.
            int company = NewId(), planner = NewId(), approver = NewId();
            // This service is built without the files database, unlike the publish tests.
            var service = new MyTasksActionService(Db, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext());
            var repo = new TaskActionRepository(Db, "Npgsql", "task_action_id");
            // The action starts as a draft by the planner.
            TaskAction action = repo.Insert(new TaskAction { title = "Summer campaign", status = (int)Enums.TaskActionStatus.Draft, priority = 20, department = 1, category = 1, company_id = company, create_user = planner, last_user = planner });

            // Asks for approval as the planner. The result carries a success flag and the new
            // status.
            RequestStatusChangeResult requested = service.RequestTaskBuildApproval(action.task_action_id, planner, company);
            // count(*) gives a bigint in PostgreSQL, so it is cast to int to match the int read.
            int requests = repo.QueryContext<int>("select count(*)::int from task_action_request_approval where task_action_id = " + action.task_action_id + " and person_id = " + planner).Single();
            // Read between the request and the approval, so the company's waiting list must hold
            // this one action.
            var waiting = new MyTasksManager().GetApprovalDetails(company);
            // Approved with a comment by the approver, a different person from the planner.
            ApprovalActionResponse approved = service.ApproveTask(action.task_action_id, "fine", approver, company);

            var approvals = new TaskActionHeaderPersonApprovalRepository(Db, "Npgsql", "record_id").GetData("task_action_id = " + action.task_action_id).ToList();
            Assert.True(requested.requestSuccess);
            // The request moved the action to PendingApproval.
            Assert.Equal((int)Enums.TaskActionStatus.PendingApproval, requested.resultStatus);
            // Exactly one request row for this planner and action.
            Assert.Equal(1, requests);
            // Single: the fresh company has no other action waiting.
            Assert.Equal(action.task_action_id, waiting.Single().task_action_id);
            // Read again after approval: the waiting list is empty.
            Assert.Empty(new MyTasksManager().GetApprovalDetails(company));
            Assert.True(approved.requestSuccess);
            // Approval moves the action to Queued, not straight to Published.
            Assert.Equal((int)Enums.TaskActionStatus.Queued, repo.GetData("task_action_id = " + action.task_action_id).Single().status);
            // One approval row, which records the approver.
            Assert.Equal(approver, approvals.Single().approval_user);
            // The approved action is among the queued ones, which are listed for all companies.
            Assert.Contains(repo.GetTaskActionsQueued(), a => a.task_action_id == action.task_action_id);
        }

        // An action's rejection is recorded as not approved, with its comment.
        [Fact]
        public void RejectedActionIsRecordedAsNotApproved()
        {
            int company = NewId(), planner = NewId(), approver = NewId();
            var repo = new TaskActionRepository(Db, "Npgsql", "task_action_id");
            // The action is already pending approval, so the rejection needs no request first.
            TaskAction action = repo.Insert(new TaskAction { title = "Autumn campaign", status = (int)Enums.TaskActionStatus.PendingApproval, priority = 20, department = 1, category = 1, company_id = company, create_user = planner, last_user = planner });

            // Rejected with a comment by the approver.
            ApprovalActionResponse rejected = new MyTasksActionService(Db, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext()).RejectTask(action.task_action_id, "too early", approver, company);

            var approval = new TaskActionHeaderPersonApprovalRepository(Db, "Npgsql", "record_id").GetData("task_action_id = " + action.task_action_id).Single();
            Assert.True(rejected.requestSuccess);
            // The stored result is the data layer's NotApproved value.
            Assert.Equal((int)SELMELIN.Data.Data_POCOS.MyTasks.ApprovalResult.NotApproved, approval.approval_result);
            // The comment is stored with the approval row.
            Assert.Equal("too early", approval.rejection_comment);
        }
        // The company's approval headers list its two actions with their department and category names, and
        // not its deleted action.
        [Fact]
        public void ApprovalHeadersListTheCompanysLiveActionsWithDepartmentAndCategoryNames()
        {
            // A fresh company, so only these three actions can appear among the headers.
            int company = NewId();
            var repo = new TaskActionRepository(Db, "Npgsql", "task_action_id");
            // Department and category rows are made so that their names can be checked. returning
            // id hands back their ids.
            int department = repo.QueryContext<int>("insert into company_department (description) values ('Visual') returning id").Single();
            int category = repo.QueryContext<int>("insert into task_action_category (description) values ('Promotion') returning id").Single();
            // Three actions pending approval with the same department and category, from today to
            // three days on. ids keeps the insert order.
            var ids = new[] { "Spring", "Summer", "Autumn" }.Select(t => repo.Insert(new TaskAction { title = t, status = (int)Enums.TaskActionStatus.PendingApproval, priority = 20, department = department, category = category, company_id = company, create_user = 3, last_user = 3, start_date = DateTime.Today, due_date = DateTime.Today.AddDays(3) }).task_action_id).ToList();
            // The third is deleted by user 3 of the company before the headers are read.
            repo.DeleteTaskAction(ids[2], 3, company);

            // The manager reads the approval headers of the company.
            var headers = new MyTasksManager().GetTaskApprovalHeaders(company);

            // Only the first two, in insert order.
            Assert.Equal(ids.Take(2), headers.Select(h => h.task_action_id));
            // Names, not ids: "Visual" and "Promotion" joined by a space, for both headers.
            Assert.All(headers, h => Assert.Equal("Visual Promotion", h.department + " " + h.category));
        }
        // Deleting a company's action reports that it was deleted.
        [Fact]
        public void DeletedActionIsReportedDeleted()
        {
            int company = NewId();
            // A draft made by user 3, who deletes it below.
            int id = new TaskActionRepository(Db, "Npgsql", "task_action_id").Insert(new TaskAction { title = "Winter", status = (int)Enums.TaskActionStatus.Draft, priority = 20, department = 1, category = 1, company_id = company, create_user = 3, last_user = 3 }).task_action_id;

            // Deleting the company's own action returns true.
            Assert.True(new MyTasksActionService(Db, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext()).DeleteTaskAction(id, 3, company));
        }
        // Another company's action category, sent by its id, is neither saved over nor deleted; the user's own
        // company's is deleted.
        [Fact]
        public void AnotherCompanysActionCategoryIsNeitherSavedOverNorDeleted()
        {
            // A fresh company. company + 1 plays the other company.
            int company = NewId();
            var manager = new MyTasksManager();
            // Made for the other company. Both categories have the same code and description, so
            // only company and id tell them apart.
            var other = manager.AddUpdateTaskActionCategory(3, company + 1, new SELMELIN.POCOs.Company.TaskActionCategory { code = "P", description = "Promotion", is_deleted = false });
            // The company's own category, made second.
            var own = manager.AddUpdateTaskActionCategory(3, company, new SELMELIN.POCOs.Company.TaskActionCategory { code = "P", description = "Promotion", is_deleted = false });

            // Sends the other company's id under this company, with new text. The manager returns
            // null, and the stored row keeps its old text.
            Assert.Null(manager.AddUpdateTaskActionCategory(3, company, new SELMELIN.POCOs.Company.TaskActionCategory { id = other.id, code = "X", description = "Taken", is_deleted = false }));
            // DeleteTaskActionCategory takes no company argument, so a sign-in for this company is
            // held over the two deletes by using.
            using (new InfraTests.SignedIn(new LoginInfo { company = company, person_id = 3, username = "tasks" + company }))
            {
                // The other company's category is refused.
                Assert.False(manager.DeleteTaskActionCategory(other));
                // The company's own category is deleted.
                Assert.True(manager.DeleteTaskActionCategory(own));
            }

            var repo = new TaskActionRepository(Db, "Npgsql", "task_action_id");
            // Description and is_deleted of both rows in id order; PostgreSQL writes a boolean
            // joined to text as true or false. The other company's row, made first, kept
            // "Promotion" and is not deleted, and the own row is deleted. The order holds as long
            // as ids rise with each insert.
            Assert.Equal(new[] { "Promotion false", "Promotion true" }, repo.QueryContext<string>("select description || ' ' || is_deleted from task_action_category where id in (" + other.id + ", " + own.id + ") order by id"));
        }
        // Asking approval for one of a company's draft actions moves that action alone to pending
        // approval; asked under another company, the action is not found and stays a draft.
        [Fact]
        public void ApprovalRequestMovesOnlyTheNamedActionOfTheCompany()
        {
            // A fresh company and a bare planner id.
            int company = NewId(), planner = NewId();
            var repo = new TaskActionRepository(Db, "Npgsql", "task_action_id");
            // The first draft is only asked for under another company.
            TaskAction first = repo.Insert(new TaskAction { title = "Spring sale", status = (int)Enums.TaskActionStatus.Draft, priority = 20, department = 1, category = 1, company_id = company, create_user = planner, last_user = planner });
            // The second draft is asked for approval under its own company.
            TaskAction second = repo.Insert(new TaskAction { title = "Summer sale", status = (int)Enums.TaskActionStatus.Draft, priority = 20, department = 1, category = 1, company_id = company, create_user = planner, last_user = planner });
            // The manager makes both requests.
            var manager = new MyTasksManager();

            RequestStatusChangeResult requested = manager.RequestApproval(second.task_action_id, planner, company);
            // The first action is asked for under company + 1, where it does not exist.
            RequestStatusChangeResult elsewhere = manager.RequestApproval(first.task_action_id, planner, company + 1);

            // The request for the second action succeeds.
            Assert.True(requested.requestSuccess);
            // The named action moved to PendingApproval.
            Assert.Equal((int)Enums.TaskActionStatus.PendingApproval, repo.GetData("task_action_id = " + second.task_action_id).Single().status);
            // The title reads back unchanged, so the request touched the status and not the
            // header's other fields.
            Assert.Equal("Summer sale", repo.GetData("task_action_id = " + second.task_action_id).Single().title);
            // The manager returns null, not a failed result, when the action is not found in the
            // asking company.
            Assert.Null(elsewhere);
            // The first action is still a draft.
            Assert.Equal((int)Enums.TaskActionStatus.Draft, repo.GetData("task_action_id = " + first.task_action_id).Single().status);
        }
            // An action planned with one task, one target store and one selected store is saved
        // whole as a draft, and read back whole.
        [Fact]
        public void PlannedActionIsSavedWithItsTaskAndTargetsAndReadBack()
        {
            // A fresh company and a bare planner id.
            int company = NewId(), planner = NewId();
            // Service built without the files database.
            var service = new MyTasksActionService(Db, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext());
            // Starts tomorrow and is due in five days. The finalize date equals the due date.
            DateTime start = DateTime.Today.AddDays(1), due = DateTime.Today.AddDays(5);
            // One task without subtasks, one store target (31), one selected drop-box node at that
            // store, and empty watcher, reviewer and reassigner lists. The title carries a Guid,
            // so it can be matched exactly.
            var action = new TaskAction
            {
                title = "Autumn window " + Guid.NewGuid(), description = "", priority = 20, department = 1, category = 1, status = (int)Enums.TaskActionStatus.Draft,
                start_date = start, due_date = due, finalize_date = due,
                Tasks = new List<TaskActionTask> { new TaskActionTask { title = "Dress the window", description = "", estimated_time = 30, completion_type = (int)Enums.CompletionType.MarkAsCompleted, visible_from = start, start_date = start, due_date = due, subtasks = new List<TaskActionTask>() } },
                Targets = new List<TaskActionTarget> { new TaskActionTarget { target_type_id = (int)Enums.TargetType.Store, target_id = 31 } },
                SelectedTreeNodes = new List<TaskActionSelectedTargetNode> { new TaskActionSelectedTargetNode { area_id = 2, store_id = 31, assignment_type = (int)Enums.TaskAssignmentType.DropBox } },
                Watchers = new List<TaskActionWatcher>(), Reviewers = new List<TaskActionReviewer>(), ReAssigners = new List<TaskActionReAssigner>()
            };

            // Saved by the planner for the company. The action sets no company_id, so the company
            // must come from this argument.
            TaskAction saved = service.SaveTaskAction(action, planner, company, "");
            // GetDataDeep reads the action back with its tasks, targets and selected nodes.
            TaskAction read = new TaskActionRepository(Db, "Npgsql", "task_action_id").GetDataDeep(saved.task_action_id);

            Assert.Equal(action.title, read.title);
            // The company passed to the save, not one from the action.
            Assert.Equal(company, read.company_id);
            // Still a draft after saving.
            Assert.Equal((int)Enums.TaskActionStatus.Draft, read.status);
            // The one task came back.
            Assert.Equal("Dress the window", read.Tasks.Single().title);
            // The one target came back.
            Assert.Equal(31, read.Targets.Single().target_id);
            // The one selected node came back with its assignment type.
            Assert.Equal((int)Enums.TaskAssignmentType.DropBox, read.SelectedTreeNodes.Single().assignment_type);
        }

        // A new action saved with a reassigning role keeps that role.
        [Fact]
        public void NewActionIsSavedWithItsReassigningRole()
        {
            // role is a bare id. Only the reassigner row refers to it.
            int company = NewId(), planner = NewId(), role = NewId();
            // Starts tomorrow and is due in five days.
            DateTime start = DateTime.Today.AddDays(1), due = DateTime.Today.AddDays(5);
            // The task allows reassignment, and the action names one reassigning role.
            var action = new TaskAction
            {
                title = "Spring window", description = "", priority = 20, department = 1, category = 1, status = (int)Enums.TaskActionStatus.Draft,
                start_date = start, due_date = due, finalize_date = due,
                Tasks = new List<TaskActionTask> { new TaskActionTask { title = "Dress the window", description = "", estimated_time = 30, completion_type = (int)Enums.CompletionType.MarkAsCompleted, allow_reassignment = true, visible_from = start, start_date = start, due_date = due, subtasks = new List<TaskActionTask>() } },
                Targets = new List<TaskActionTarget>(), SelectedTreeNodes = new List<TaskActionSelectedTargetNode>(),
                Watchers = new List<TaskActionWatcher>(), Reviewers = new List<TaskActionReviewer>(), ReAssigners = new List<TaskActionReAssigner> { new TaskActionReAssigner { role_id = role } }
            };

            // Saving a new action, with no id set, must store its reassigners as well.
            TaskAction saved = new MyTasksActionService(Db, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext()).SaveTaskAction(action, planner, company, "");

            // Only the role ids, read back through GetDataDeep: exactly the one role.
            Assert.Equal(new[] { role }, new TaskActionRepository(Db, "Npgsql", "task_action_id").GetDataDeep(saved.task_action_id).ReAssigners.Select(r => r.role_id));
        }
            // An action file whose name ends in u<employee code> is smart-attached to the task of
        // the assignee with that code only, bytes and name included.
        [Fact]
        public void SmartAttachedFileGoesToTheTaskOfTheNamedEmployee()
        {
            // A fresh company and a bare planner id.
            int company = NewId(), planner = NewId();
            // A random number used as the employee code of the named person.
            string code = NewId().ToString();
            var actions = new TaskActionRepository(Db, "Npgsql", "task_action_id");
            var tasks = new TaskRepository(Db, "Npgsql", "task_id");
            var assignees = new TaskAssigneeRepository(Db, "Npgsql", "record_id");
            // A published action that the tasks and the material belong to.
            TaskAction action = actions.Insert(new TaskAction { title = "Price labels", status = (int)Enums.TaskActionStatus.Published, priority = 20, department = 1, category = 1, company_id = company, create_user = planner, last_user = planner });
            // The named person carries the code exactly.
            int named = actions.QueryContext<int>("insert into person(first_name, last_name, employee_code) values ('Ann', 'Lee', '" + code + "') returning person_id").Single();
            // The other person's code is x followed by the same digits. The file name holds u plus
            // the code, so a match on the digits alone would find both people; only the full code
            // after u picks the named one.
            int other = actions.QueryContext<int>("insert into person(first_name, last_name, employee_code) values ('Bob', 'Ray', 'x" + code + "') returning person_id").Single();
            // Maps each person to the task they are assignee of.
            var taskOf = new Dictionary<int, Task>();
            foreach (int person in new[] { named, other })
            {
                // One task per person under the action, at store 4.
                Task task = tasks.Insert(new Task { title = "Relabel", description = "", company_id = company, store_id = 4, task_action_header_id = action.task_action_id, status = (int)Enums.TaskStatus.Assigned, priority = 20, create_user = planner, last_user = planner });
                // Makes the person the assignee of their task.
                assignees.Insert(new TaskAssignee { task_id = task.task_id, person_id = person, company_id = company, create_user = planner, last_user = planner, create_date = DateTime.Now, last_update = DateTime.Now });
                taskOf[person] = task;
            }
            // 16 random bytes from a new Guid, compared byte for byte with the copy.
            byte[] bytes = Guid.NewGuid().ToByteArray();
            // The file name ends in u<code>.pdf. The material is stored with its bytes.
            var material = new TaskActionSupportMaterialRepository(Db, "Npgsql", "record_id").Insert(new TaskActionSupportMaterial { task_action_header_id = action.task_action_id, file_name = "labels_u" + code + ".pdf", file_extension = "pdf", file_data = bytes, company_id = company, create_user = planner, last_user = planner });

            // A service built with no arguments maps the material into exactly one target helper.
            var helper = new MyTasksDistributionService().MapMaterialsToTargets(new List<TaskActionSupportMaterialView> { new TaskActionSupportMaterialView(material) }).Single();
            // Copies the action's material to the targets in the helper and returns the copies.
            var copied = new TaskMaterialRepository(Db, "Npgsql", "material_id").CopyTaskActionMaterialToTarget(action.task_action_id, helper, planner, company);

            // Used to read each task's materials.
            var materials = new TaskMaterialRepository(Db, "Npgsql", "material_id");
            // The u<code> ending made the target an employee.
            Assert.Equal(Enums.TargetType.Employee, helper.targetType);
            // The single copy holds the original bytes.
            Assert.Equal(bytes, copied.Single().file_data);
            // The named person's task holds one material with the original file name.
            Assert.Equal("labels_u" + code + ".pdf", materials.GetData("task_id = " + taskOf[named].task_id).Single().file_name);
            // The other person's task gets none.
            Assert.Empty(materials.GetData("task_id = " + taskOf[other].task_id));
        }

        // Publishing an action that smart-attaches two files, each named for another employee,
        // gives each employee's task its own file.
        [Fact]
        public void PublishedActionGivesEachNamedEmployeeTheirSmartAttachedFile()
        {
            // store is a random id with no store row. planner is a bare id.
            int company = NewId(), planner = NewId(), store = NewId();
            // Starts tomorrow and is due in five days.
            DateTime start = DateTime.Today.AddDays(1), due = DateTime.Today.AddDays(5);
            // Built with the files database as well, because publishing stores copied file bytes
            // there.
            var service = new MyTasksActionService(Db, "Npgsql", FilesDb, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext());
            var actions = new TaskActionRepository(Db, "Npgsql", "task_action_id");
            var tasks = new TaskRepository(Db, "Npgsql", "task_id");
            var assignees = new TaskAssigneeRepository(Db, "Npgsql", "record_id");
            // A draft with smart_attach_materials on, one task, and one drop-box store target. It
            // is saved first to get an action id for the tasks and materials.
            TaskAction saved = service.SaveTaskAction(new TaskAction
            {
                title = "Price labels", description = "", priority = 20, department = 1, category = 1, status = (int)Enums.TaskActionStatus.Draft, smart_attach_materials = true,
                start_date = start, due_date = due, finalize_date = due,
                Tasks = new List<TaskActionTask> { new TaskActionTask { title = "Relabel", description = "", estimated_time = 30, completion_type = (int)Enums.CompletionType.MarkAsCompleted, visible_from = start, start_date = start, due_date = due, subtasks = new List<TaskActionTask>() } },
                Targets = new List<TaskActionTarget> { new TaskActionTarget { target_type_id = (int)Enums.TargetType.Store, target_id = store } },
                SelectedTreeNodes = new List<TaskActionSelectedTargetNode> { new TaskActionSelectedTargetNode { area_id = 2, store_id = store, assignment_type = (int)Enums.TaskAssignmentType.DropBox } },
                Watchers = new List<TaskActionWatcher>(), Reviewers = new List<TaskActionReviewer>(), ReAssigners = new List<TaskActionReAssigner>()
            }, planner, company, "");
            // Keyed by task id: the bytes that task's file must end up holding.
            var fileOf = new Dictionary<int, byte[]>();
            // The support material that is handed to the publish.
            var materials = new List<TaskActionSupportMaterialView>();
            // Two random employee codes, one person, task and material for each.
            foreach (string code in new[] { NewId().ToString(), NewId().ToString() })
            {
                int person = actions.QueryContext<int>("insert into person(first_name, last_name, employee_code) values ('Ann', 'Lee', '" + code + "') returning person_id").Single();
                // Tasks are inserted directly under the saved action at the store.
                Task task = tasks.Insert(new Task { title = "Relabel", description = "", company_id = company, store_id = store, task_action_header_id = saved.task_action_id, status = (int)Enums.TaskStatus.Assigned, priority = 20, create_user = planner, last_user = planner });
                // Makes the person the assignee of that task.
                assignees.Insert(new TaskAssignee { task_id = task.task_id, person_id = person, company_id = company, create_user = planner, last_user = planner, create_date = DateTime.Now, last_update = DateTime.Now });
                // New random bytes for each task's file.
                fileOf[task.task_id] = Guid.NewGuid().ToByteArray();
                // Each file is named labels_u<code>.pdf after its person and is wrapped in a view
                // for the publish input.
                materials.Add(new TaskActionSupportMaterialView(new TaskActionSupportMaterialRepository(Db, "Npgsql", "record_id").Insert(new TaskActionSupportMaterial { task_action_header_id = saved.task_action_id, file_name = "labels_u" + code + ".pdf", file_extension = "pdf", file_data = fileOf[task.task_id], company_id = company, create_user = planner, last_user = planner })));
            }
            // The action is read back deep, and its support material is then replaced by the two
            // views before publishing.
            TaskAction data = actions.GetDataDeep(saved.task_action_id);
            data.SupportMaterial = materials;

            // Publishing is where the smart attachment happens.
            service.PublishTaskAction(data, planner, company, "");

            // File bytes live in the files database. The material row in Db gives the id to read
            // them by.
            var files = new SELMELIN.Data.Repositories.Classes.TaskMaterialFileRepository(FilesDb, "Npgsql", "material_id");
            // For each task: Single requires exactly one material, and its bytes must be that
            // task's own file, not the other employee's.
            foreach (var file in fileOf)
                Assert.Equal(file.Value, files.ReturnFileData(new TaskMaterialRepository(Db, "Npgsql", "material_id").GetData("task_id = " + file.Key).Single().material_id));
        }
            // A store's flight plan shows the published action that has tasks at the store, by
        // its department, and leaves out a draft action with tasks at the same store.
        [Fact]
        public void StoreFlightPlanShowsPublishedActionsButNotDrafts()
        {
            // A fresh company. store is a bare id.
            int company = NewId(), store = NewId();
            var actions = new TaskActionRepository(Db, "Npgsql", "task_action_id");
            var tasks = new TaskRepository(Db, "Npgsql", "task_id");
            var ids = new List<int>();
            // One published and one draft action, both marked to show in the flight plan, each
            // with one task at the store from today for three days. ids keeps them in that order.
            foreach (int status in new[] { (int)Enums.TaskActionStatus.Published, (int)Enums.TaskActionStatus.Draft })
            {
                TaskAction action = actions.Insert(new TaskAction { title = "Flight " + status, status = status, priority = 20, department = 1, category = 1, company_id = company, create_user = 2, last_user = 2, start_date = DateTime.Today, due_date = DateTime.Today.AddDays(3), finalize_date = DateTime.Today.AddDays(3), show_in_flight_plan = true });
                tasks.Insert(new Task { title = "Stock the shelf", description = "", company_id = company, store_id = store, task_action_header_id = action.task_action_id, status = (int)Enums.TaskStatus.Assigned, priority = 20, create_user = 2, last_user = 2, start_date = DateTime.Today, deadline = DateTime.Today.AddDays(3), visible_from = DateTime.Today });
                ids.Add(action.task_action_id);
            }
            // Service built without the files database.
            var service = new MyTasksActionService(Db, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext());
            // The search fills these with the window it used.
            string from = "", to = "";

            // Searched for the store by user 2, with the area flag false.
            FlightPlanModel plan = service.SearchFlightPlanActions(company, store, 2, false, ref from, ref to);

            // The action ids of all series across the Gantt items.
            var shown = plan.GanttChart.ganntChartItems.SelectMany(i => i.series).Select(s => s.task_action_id).ToList();
            // Only the published action's series.
            Assert.Equal(new[] { ids[0] }, shown);
            // ActionDetail is that same action.
            Assert.Equal(ids[0], plan.ActionDetail.task_action_id);
        }
        // The flight plan of a person managing the tasks of two stores, with nothing in the
        // default window, is widened to the store's latest published action and shows it.
        [Fact]
        public void AreaFlightPlanWithNothingInTheDefaultWindowShowsTheLatestAction()
        {
            // A fresh company. person is a bare id, made a user of both stores below.
            int company = NewId(), person = NewId();
            var actions = new TaskActionRepository(Db, "Npgsql", "task_action_id");
            // Two store rows of the company.
            var stores = new[] { "S1", "S2" }.Select(c => actions.QueryContext<int>("insert into company_stores (company_id, store_code, description, active) values (" + company + ", '" + c + "', 'Store " + c + "', true) returning store_id").Single()).ToList();
            // The person is a user of both stores, with no role given.
            foreach (int store in stores)
                actions.ExecuteQuery("insert into company_store_users (store_id, company_id, user_id) values (" + store + ", " + company + ", " + person + ")");
            // 90 days ahead, which the test relies on being outside the default window.
            DateTime start = DateTime.Today.AddDays(90);
            // The action's start date is the only date the widened window can be moved to.
            TaskAction action = actions.Insert(new TaskAction { title = "Autumn", status = (int)Enums.TaskActionStatus.Published, priority = 20, department = 1, category = 1, company_id = company, create_user = 2, last_user = 2, start_date = start, due_date = start.AddDays(3), finalize_date = start.AddDays(3), show_in_flight_plan = true });
            // Its one task is at the first store only.
            new TaskRepository(Db, "Npgsql", "task_id").Insert(new Task { title = "Stock the shelf", description = "", company_id = company, store_id = stores[0], task_action_header_id = action.task_action_id, status = (int)Enums.TaskStatus.Assigned, priority = 20, create_user = 2, last_user = 2, start_date = start, deadline = start.AddDays(3), visible_from = start });
            // The search fills these with the window it used.
            string from = "", to = "";
            // Signs the person in for the company before the search.
            WebRequest.SignIn(person, company);

            // The flag true asks for the plan of the person's area.
            FlightPlanModel plan = new MyTasksActionService(Db, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext()).SearchFlightPlanActions(company, stores[0], person, true, ref from, ref to);

            // The one action, found after the window was widened.
            Assert.Equal(new[] { action.task_action_id }, plan.GanttChart.ganntChartItems.SelectMany(i => i.series).Select(s => s.task_action_id));
            // from is set to the action's start date in yyyy-MM-dd, showing the window was moved
            // to it.
            Assert.Equal(start.ToString("yyyy-MM-dd"), from);
        }
        // A store's flight plan filtered by task department and text lists the two actions with such a task,
        // each once; the per-month records filtered by action department and task title list the action with that
        // task; the flight plan export filtered by action department counts an action's two tasks and their
        // work once, though one of them was marked not doable for two reasons.
        [Fact]
        public void FlightPlanFilteredByDepartmentListsEachActionOnceAndExportCountsItsTasksOnce()
        {
            // A fresh company. store is a bare id.
            int company = NewId(), store = NewId();
            var actions = new TaskActionRepository(Db, "Npgsql", "task_action_id");
            var tasks = new TaskRepository(Db, "Npgsql", "task_id");
            var service = new MyTasksActionService(Db, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext());
            // Two departments: x is Visual and y is Stock.
            var departments = new[] { "Visual", "Stock" }.Select(d => actions.QueryContext<int>("insert into company_department (description) values ('" + d + "') returning id").Single()).ToList();
            // Short names for the two department ids.
            int x = departments[0], y = departments[1];
            var ids = new List<int>();
            // Each plan lists the action's department, then one department per task: the first
            // action is in x with an x and a y task, the second in x with an x task, the third in
            // y with a y task.
            foreach (var plan in new[] { new[] { x, x, y }, new[] { x, x }, new[] { y, y } })
            {
                ids.Add(actions.Insert(new TaskAction { title = "Flight", status = (int)Enums.TaskActionStatus.Published, priority = 20, department = plan[0], category = 1, company_id = company, create_user = 2, last_user = 2, start_date = DateTime.Today, due_date = DateTime.Today.AddDays(3) }).task_action_id);
                // x tasks are titled "Stock shelf" and y tasks "Count till". Each estimates 15.
                foreach (int department in plan.Skip(1))
                    tasks.Insert(new Task { title = department == x ? "Stock shelf" : "Count till", description = "", department = department, company_id = company, store_id = store, task_action_header_id = ids.Last(), status = (int)Enums.TaskStatus.Assigned, priority = 20, estimated_time = 15, create_user = 2, last_user = 2, start_date = DateTime.Today, deadline = DateTime.Today.AddDays(3) });
            }
            // The x task of the first action.
            int notDoable = tasks.GetData("task_action_header_id = " + ids[0] + " and department = " + x).Single().task_id;
            // Two reason rows for the same task.
            tasks.ExecuteQuery("insert into company_task_not_doable_reason (task_id, reason) values (" + notDoable + ", 'No stock'), (" + notDoable + ", 'No time')");

            // Task department x and the text "shelf": the first two actions each have one x task
            // titled "Stock shelf", and the third has none.
            var planned = service.GetStoreFlightPlanActions(new FlightPlanViewModel { filter_store_id = store, filter_task_department_id = x, filter_task_description = "shelf" }, company);
            // Action department x and task title "count": only the first action is in x and has a
            // "Count till" task. The second has no such task, and the third is in y.
            var perMonth = new TaskActionFlightplanRepository(Db, "Npgsql", "task_action_id").GetPerMonthReportFlightPlanV1Records(service.ConstructWhereForFlightPlanFilters(new FlightPlanViewModel { filter_store_id = store, filter_action_department_id = x, filter_task_title = "count" }, 2, company, Enums.TargetType.Store, false, ""));
            // Action department x: the first two actions.
            List<ActionStoreExcel> exported = actions.LoadFlightPlanActionsForExcelBackEnd(service.ConstructWhereForFlightPlanFiltersBackEnd(new FlightPlanViewModel { filter_store_id = store, filter_action_department_id = x }, 2, company, Enums.TargetType.Store, false, ""));

            // Sorted but with repeats kept, so each action must appear once.
            Assert.Equal(ids.Take(2), planned.Select(a => a.task_action_id).OrderBy(a => a));
            // Only the first action, once.
            Assert.Equal(new[] { ids[0] }, perMonth.Select(a => a.task_action_id));
            // The first two actions, each once.
            Assert.Equal(ids.Take(2), exported.Select(a => a.task_action_id).OrderBy(a => a));
            // The first action's export row.
            ActionStoreExcel first = exported.Single(a => a.task_action_id == ids[0]);
            // The first action has 2 tasks, 15 + 15 = 30 of estimated work, and 1 not-doable task.
            // Joining the two reasons of that task row by row would count 3 tasks, 45 and 2.
            Assert.Equal(new[] { 2, 30, 1 }, new[] { first.StoreStatisticsTotalTasks, first.StoreStatisticsEstimatedWorkhoursTotal, (int)first.StoreStatisticsNotDoableTasks });
        }
        // An action whose stores have no eligible people publishes without tasks, and the store's
        // flight plan and export are empty; once tasks of the action are at the store, its flight plan
        // and the export show the action with a row per task.
        [Fact]
        public void PublishWithoutEligiblePeopleThenFlightPlanAndExportOfPublishedTasks()
        {
            // store is a bare id, so nobody is at it. planner is a bare id.
            int company = NewId(), store = NewId(), planner = NewId();
            // Built with the files database, as publishing needs it.
            var service = new MyTasksActionService(Db, "Npgsql", FilesDb, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext());
            var actions = new TaskActionRepository(Db, "Npgsql", "task_action_id");
            var tasks = new TaskRepository(Db, "Npgsql", "task_id");
            DateTime start = DateTime.Today.AddDays(1), due = DateTime.Today.AddDays(5);
            // A draft shown in the flight plan, with one task and one drop-box node at the empty
            // store.
            TaskAction saved = service.SaveTaskAction(new TaskAction
            {
                title = "Winter window", description = "", priority = 20, department = 1, category = 1, status = (int)Enums.TaskActionStatus.Draft, show_in_flight_plan = true,
                start_date = start, due_date = due, finalize_date = due,
                Tasks = new List<TaskActionTask> { new TaskActionTask { title = "Dress the window", description = "", estimated_time = 30, completion_type = (int)Enums.CompletionType.MarkAsCompleted, visible_from = start, start_date = start, due_date = due, subtasks = new List<TaskActionTask>() } },
                Targets = new List<TaskActionTarget> { new TaskActionTarget { target_type_id = (int)Enums.TargetType.Store, target_id = store } },
                SelectedTreeNodes = new List<TaskActionSelectedTargetNode> { new TaskActionSelectedTargetNode { area_id = 2, store_id = store, assignment_type = (int)Enums.TaskAssignmentType.DropBox } },
                Watchers = new List<TaskActionWatcher>(), Reviewers = new List<TaskActionReviewer>(), ReAssigners = new List<TaskActionReAssigner>()
            }, planner, company, "");
            // Filled by the first search below.
            string from = "", to = "";

            // Published from the deep read, by the planner.
            TaskAction published = service.PublishTaskAction(actions.GetDataDeep(saved.task_action_id), planner, company, "");
            // The first search, which also fills from and to with its window.
            FlightPlanModel empty = service.SearchFlightPlanActions(company, store, planner, false, ref from, ref to);
            // A function, so each call builds a new query from the values from and to hold at that
            // moment, which are the ones set by the search above.
            Func<PagingQuery> request = () => new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode> { new Binarytree.Data.Extenders.FilterNode(from, "start_date", "equals", ""), new Binarytree.Data.Extenders.FilterNode(to, "due_date", "equals", ""), new Binarytree.Data.Extenders.FilterNode(store.ToString(), "store_id", "equals", "") }, pageIndex = "1", pageSize = "10" };
            // Export taken before any task exists.
            byte[] none = service.FlightPlanExport(request(), planner, company, false);
            // Counted right after publishing: 0 tasks were made.
            int made = tasks.GetData("task_action_header_id = " + saved.task_action_id).Count();
            // Two tasks under the action at the store, one assigned and one resolved, inserted
            // directly.
            foreach (int status in new[] { (int)Enums.TaskStatus.Assigned, (int)Enums.TaskStatus.Resolved })
                tasks.Insert(new Task { title = "Dress bay " + status, description = "", company_id = company, store_id = store, task_action_header_id = saved.task_action_id, status = status, priority = 20, estimated_time = 15, create_user = planner, last_user = planner, start_date = start, deadline = due, visible_from = DateTime.Today });
            // The second search, now with tasks at the store.
            FlightPlanModel plan = service.SearchFlightPlanActions(company, store, planner, false, ref from, ref to);
            // Export taken with the two tasks.
            byte[] export = service.FlightPlanExport(request(), planner, company, false);

            // Publishing succeeded, with no tasks made.
            Assert.Equal((int)Enums.TaskActionStatus.Published, published.status);
            Assert.Equal(0, made);
            // No Gantt items while the action has no tasks.
            Assert.Empty(empty.GanttChart.ganntChartItems);
            // The empty export still has both sheets, in this order.
            using (var workbook = new OfficeOpenXml.ExcelPackage(new System.IO.MemoryStream(none)))
                Assert.Equal(new[] { "Actions With Store Data", "Tasks" }, workbook.Workbook.Worksheets.Select(w => w.Name));
            // The action's one series after its tasks exist.
            Assert.Equal(new[] { saved.task_action_id }, plan.GanttChart.ganntChartItems.SelectMany(i => i.series).Select(a => a.task_action_id));
            using (var workbook = new OfficeOpenXml.ExcelPackage(new System.IO.MemoryStream(export)))
            {
                Assert.Equal(new[] { "Actions With Store Data", "Tasks" }, workbook.Workbook.Worksheets.Select(w => w.Name));
                // The Tasks sheet ends at row 3: a header row and one row per task.
                Assert.Equal(3, workbook.Workbook.Worksheets["Tasks"].Dimension.End.Row);
            }
        }

        // An action published without notifying users queues no notification of its publishing.
        [Fact]
        public void ActionPublishedWithoutNotifyingQueuesNoNotification()
        {
            // A fresh company and a bare planner id.
            int company = NewId(), planner = NewId();
            var service = new MyTasksActionService(Db, "Npgsql", FilesDb, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext());
            DateTime start = DateTime.Today.AddDays(1), due = DateTime.Today.AddDays(5);
            // A draft with one task and no targets.
            TaskAction saved = service.SaveTaskAction(new TaskAction
            {
                title = "Summer window", description = "", priority = 20, department = 1, category = 1, status = (int)Enums.TaskActionStatus.Draft,
                start_date = start, due_date = due, finalize_date = due,
                Tasks = new List<TaskActionTask> { new TaskActionTask { title = "Dress the window", description = "", estimated_time = 30, completion_type = (int)Enums.CompletionType.MarkAsCompleted, visible_from = start, start_date = start, due_date = due, subtasks = new List<TaskActionTask>() } },
                Targets = new List<TaskActionTarget>(), SelectedTreeNodes = new List<TaskActionSelectedTargetNode>(),
                Watchers = new List<TaskActionWatcher>(), Reviewers = new List<TaskActionReviewer>(), ReAssigners = new List<TaskActionReAssigner>()
            }, planner, company, "");

            // NotifyUsersOnPublish is passed as false by name.
            service.PublishTaskAction(new TaskActionRepository(Db, "Npgsql", "task_action_id").GetDataDeep(saved.task_action_id), planner, company, "", NotifyUsersOnPublish: false);

            // Future notifications are kept in the files database. None may exist for this company
            // and action.
            Assert.Empty(new SELMELIN.Data.Repositories.Classes.FutureNotificationRepository(FilesDb, "Npgsql", "record_id").GetData("company_id = " + company + " AND entity_id = " + saved.task_action_id));
        }

        // An action's overview of a store and of an area counts its resolved, not-doable and late tasks by their
        // status (a not-doable task past its deadline is late too, as in the action overview) and its live ordinary
        // comments (types 20, 30), and lists those comments newest first with their writer's role.
        [Fact]
        public void ActionOverviewCountsTasksByStatusAndListsOrdinaryCommentsNewestFirst()
        {
            // store and other are bare store ids. manager is a bare person id that gets a role
            // below.
            int company = NewId(), store = NewId(), other = NewId(), manager = NewId();
            var repo = new TaskRepository(Db, "Npgsql", "task_id");
            TaskAction action = new TaskActionRepository(Db, "Npgsql", "task_action_id").Insert(new TaskAction { title = "Aisle reset", status = (int)Enums.TaskActionStatus.Published, priority = 20, department = 1, category = 1, company_id = company, create_user = 8, last_user = 8 });
            // One statement makes a Picker role and gives it to manager in this company, through a
            // CTE that returns the new role id.
            repo.ExecuteQuery("with r as (insert into company_role (company_id, code, description, active) values (" + company + ", 'P', 'Picker', true) returning role_id) insert into person_company_role (person_id, company_id, role_id) select " + manager + ", " + company + ", role_id from r");
            var made = new List<Task>();
            // Three tasks at store, due yesterday, and one task at other, due tomorrow, which
            // therefore cannot be late.
            foreach (var (at, status) in new[] { (store, 70), (store, 55), (store, 40), (other, 40) })
            {
                made.Add(repo.Insert(new Task { title = "Reset " + status, description = "", company_id = company, store_id = at, task_action_header_id = action.task_action_id, status = status, priority = 20, create_user = 8, last_user = 8, visible_from = DateTime.Today, start_date = DateTime.Today, deadline = DateTime.Today.AddDays(at == store ? -1 : 1) }));
            }
            // A cannot-be-done comment. The ordinary-comment counts leave it out.
            repo.InsertCommentToTask((int)Enums.TaskCommentType.CanNotBeDone, made[1].task_id, "No ladder", company, 8);
            // A rejection. It counts as an ordinary comment, and its record id fixes the expected
            // order.
            int rejected = repo.InsertCommentToTask((int)Enums.TaskCommentType.Rejected, made[2].task_id, "Redo", company, 8).record_id;
            // An ordinary note on the same task, written after the rejection.
            int note = repo.InsertCommentToTask((int)Enums.TaskCommentType.AddCommentToTask, made[2].task_id, "Half done", company, 8).record_id;
            int removed = repo.InsertCommentToTask((int)Enums.TaskCommentType.AddCommentToTask, made[2].task_id, "Typo", company, 8).record_id;
            // The third comment is marked deleted, so it must not count.
            repo.ExecuteQuery("update company_task_comment set is_deleted = true where record_id = " + removed);
            // Written by manager on the other store's task, so only the area overview sees it, and
            // it carries manager's role.
            int elsewhere = repo.InsertCommentToTask((int)Enums.TaskCommentType.AddCommentToTask, made[3].task_id, "Started", company, manager).record_id;
            var service = new MyTasksActionService(Db, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext());

            // One store's overview, asked for by manager.
            FlightPlanViewModel one = service.GetFlightPlanActionDetails(action.task_action_id, 3, company, manager, store);
            // The area overview over both stores.
            FlightPlanViewModel area = service.GetAreaFlightPlanActionDetails(action.task_action_id, new List<int> { store, other }, manager);

            // Store: 3 tasks, 1 completed, 1 not doable, 2 late (the not-doable task and the open
            // task, both past their deadline), and 2 comments (the rejection and the live note).
            Assert.Equal(new[] { 3, 1, 1, 2, 2 }, new[] { one.total_tasks, one.completed_tasks, one.not_doable_tasks, one.total_tasks_late, one.total_tasks_comments_count });
            // The area adds the other store's task, which is not late, and its comment: 4 tasks
            // and 3 comments.
            Assert.Equal(new[] { 4, 1, 1, 2, 3 }, new[] { area.total_tasks, area.completed_tasks, area.not_doable_tasks, area.total_tasks_late, area.total_tasks_comments_count });
            // Newest first: the note was written after the rejection.
            Assert.Equal(new[] { note, rejected }, one.ActionStoreCommentsList.Select(c => c.comment_id));
            // The other store's comment is the newest of all.
            Assert.Equal(new[] { elsewhere, note, rejected }, area.ActionStoreCommentsList.Select(c => c.comment_id));
            // The newest area comment is manager's, shown with the Picker role.
            Assert.Equal("Picker", area.ActionStoreCommentsList[0].role_descr);
        }
        // The mailed statistics of an action and of its store count a resolved task past its deadline as done,
        // not as overdue: of a resolved and an open task, both late, half are done and half overdue.
        [Fact]
        public void MailedStatisticsCountALateResolvedTaskAsDoneNotOverdue()
        {
            // A fresh company. store is a bare id.
            int company = NewId(), store = NewId();
            var repo = new TaskRepository(Db, "Npgsql", "task_id");
            TaskAction action = new TaskActionRepository(Db, "Npgsql", "task_action_id").Insert(new TaskAction { title = "Shelf check", status = (int)Enums.TaskActionStatus.Published, priority = 20, department = 1, category = 1, company_id = company, create_user = 8, last_user = 8 });
            // Two tasks, both due yesterday and so both late.
            foreach (int status in new[] { 70, 40 })
                repo.Insert(new Task { title = "Check " + status, description = "", company_id = company, store_id = store, task_action_header_id = action.task_action_id, status = status, priority = 20, create_user = 8, last_user = 8, visible_from = DateTime.Today, start_date = DateTime.Today, deadline = DateTime.Today.AddDays(-1) });
            // Service built without the files database.
            var service = new MyTasksActionService(Db, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext());

            // Each 50 is one of the two tasks. Treating the late resolved task as overdue would
            // move that task's 50 into the overdue figure.
            Assert.Equal(new double[] { 0, 50, 50 }, service.getStatsForSendingEmails(action));
            // The store's figures equal the action's, as all its tasks are at this store.
            Assert.Equal(new double[] { 0, 50, 50 }, service.getStoreStatsForSendingEmails(action, store));
        }
        // The list of an action's late tasks names a late task's eligible assignee.
        [Fact]
        public void LateTasksListNamesTheirEligibleAssignee()
        {
            // A fresh company. store is a bare id.
            int company = NewId(), store = NewId();
            var repo = new TaskRepository(Db, "Npgsql", "task_id");
            TaskAction action = new TaskActionRepository(Db, "Npgsql", "task_action_id").Insert(new TaskAction { title = "Price labels", status = (int)Enums.TaskActionStatus.Published, priority = 20, department = 1, category = 1, company_id = company, create_user = 8, last_user = 8 });
            // Due yesterday, so late.
            Task late = repo.Insert(new Task { title = "Labels", description = "", company_id = company, store_id = store, task_action_header_id = action.task_action_id, status = 40, priority = 20, create_user = 8, last_user = 8, visible_from = DateTime.Today, start_date = DateTime.Today, deadline = DateTime.Today.AddDays(-1) });
            // A CTE makes the person and makes them an eligible assignee of the late task, in one
            // statement.
            repo.ExecuteQuery("with p as (insert into person (first_name, last_name, email, username) values ('Ann', 'Lee', 'ann@example.com', 'u" + Guid.NewGuid().ToString("N") + "') returning person_id) insert into company_task_eligible_assignee (task_id, company_id, person_id) select " + late.task_id + ", " + company + ", person_id from p");

            // Overdue tasks of the action at the store, loaded lazily.
            var overdue = new MyTasksActionService(Db, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext()).LoadMoreOverdueLazy(action.task_action_id, 0, store);

            // Assert.Single returns the one row, whose first name is checked.
            Assert.Equal("Ann", Assert.Single(overdue).first_name);
        }

        // An area's overview leaves out a parent task, as the action overview does: it counts the parent's
        // children and the other store's task, of which the parent's unresolved child past its deadline is late,
        // and takes the completion over those three tasks, not as the mean of the two stores' completions; the
        // estimated time of the store's and of the area's overview sums the top-level tasks, not the parent's children.
        [Fact]
        public void AreaOverviewLeavesOutParentTasksAndTakesCompletionOverItsTasks()
        {
            // A fresh company. store and other are bare ids.
            int company = NewId(), store = NewId(), other = NewId();
            var repo = new TaskRepository(Db, "Npgsql", "task_id");
            TaskAction action = new TaskActionRepository(Db, "Npgsql", "task_action_id").Insert(new TaskAction { title = "Aisle reset", status = (int)Enums.TaskActionStatus.Published, priority = 20, department = 1, category = 1, company_id = company, create_user = 8, last_user = 8 });
            // add(store, parent, status, completion, days) inserts a task of the action. Top-level
            // tasks estimate 4 and subtasks 2, and days moves the deadline from today.
            Func<int, int, int, int, int, Task> add = (at, parent, status, completion, days) =>
            {
                Task task = repo.Insert(new Task { title = "Reset", description = "", company_id = company, store_id = at, parent_task_id = parent, estimated_time = parent == 0 ? 4 : 2, task_action_header_id = action.task_action_id, status = status, priority = 20, create_user = 8, last_user = 8, visible_from = DateTime.Today, start_date = DateTime.Today, deadline = DateTime.Today.AddDays(days) });
                // completion_number is written after the insert, through SQL.
                repo.ExecuteQuery("update company_task set completion_number = " + completion + " where task_id = " + task.task_id);
                return task;
            };
            // The parent at the store, 50%, due yesterday.
            Task parent = add(store, 0, 40, 50, -1);
            // A resolved child at 100, due yesterday.
            add(store, parent.task_id, 70, 100, -1);
            // An open child at 0, due yesterday.
            add(store, parent.task_id, 40, 0, -1);
            // A top-level task at other at 100, due tomorrow.
            add(other, 0, 70, 100, 1);

            var service = new MyTasksActionService(Db, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext());
            // The area overview over both stores.
            FlightPlanViewModel area = service.GetAreaFlightPlanActionDetails(action.task_action_id, new List<int> { store, other }, 8);

            // Three tasks (the two children and other's task, with the parent left out), two
            // completed, and one late (the open child). Completion is (100 + 0 + 100) / 3 = 66.7,
            // shown as 67, whereas the mean of the stores, (50 + 100) / 2, would be 75.
            Assert.Equal(new[] { 3, 2, 1, 67 }, new[] { area.total_tasks, area.completed_tasks, area.total_tasks_late, area.total_completion_number });
            // Estimated time sums top-level tasks: the store has the parent's 4, and the area adds
            // other's 4 for 8. Summing the children instead would give 2 + 2 at the store.
            Assert.Equal(new[] { 4m, 8m }, new[] { service.GetFlightPlanActionDetails(action.task_action_id, 3, company, 8, store).total_estimated_time, area.total_estimated_time });
        }

        // The company's targets tree holds each area with its stores, their roles and the
        // people with that role at the store; a store's assignee list groups its people by role
        // and leaves out the person asking.
        [Fact]
        public void TargetsTreeAndStoreAssigneesComeFromThePeopleAndRolesOfEachStore()
        {
            // A fresh company for the area, stores and roles.
            int company = NewId();
            var repo = new TaskRepository(Db, "Npgsql", "task_id");
            // One area, North.
            int area = repo.QueryContext<int>("insert into company_store_area (company_id, area_code, description) values (" + company + ", 'N', 'North') returning store_area_id").Single();
            // Two store rows of the company.
            var stores = new[] { "S1", "S2" }.Select(c => repo.QueryContext<int>("insert into company_stores (company_id, store_code, description, active) values (" + company + ", '" + c + "', 'Store " + c + "', true) returning store_id").Single()).ToList();
            // Both stores are linked to the area.
            stores.ForEach(s => repo.ExecuteQuery("insert into company_store_area_stores (store_area_id, store_id) values (" + area + ", " + s + ")"));
            // Two company roles, Manager and Cashier.
            var roles = new[] { "Manager", "Cashier" }.Select(r => repo.QueryContext<int>("insert into company_role (company_id, code, description, active) values (" + company + ", '" + r + "', '" + r + "', true) returning role_id").Single()).ToList();
            var people = new List<int>();
            // Three people: a Manager and a Cashier at the first store, and a Cashier at the
            // second.
            foreach (int[] at in new[] { new[] { stores[0], roles[0] }, new[] { stores[0], roles[1] }, new[] { stores[1], roles[1] } })
            {
                // Employee codes E0, E1 and E2, from the count so far. Usernames get a Guid.
                people.Add(repo.QueryContext<int>("insert into person (first_name, last_name, employee_code, username) values ('Ann', 'Lee', 'E" + people.Count + "', 'u" + Guid.NewGuid().ToString("N") + "') returning person_id").Single());
                // Places the newest person at the store with the role.
                repo.ExecuteQuery("insert into company_store_users (store_id, company_id, user_id, role_id) values (" + at[0] + ", " + company + ", " + people.Last() + ", " + at[1] + ")");
            }

            // The targets tree for the whole company.
            var tree = new MyTasksActionService(Db, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext()).GetEligibleMyTasksTargetsTree(company);
            // Assignees of the first store for both roles, asked for by people[0], the Manager.
            var assignees = new listManager(new SELMELIN.Data.Entity.ApplicationDbContext()).AvailableAssigneesFromTeamGroupedByRole(stores[0], company, roles.Select(r => new Generic_DropdownList { value = r }).ToList(), people[0]);

            // One area node.
            var north = Assert.Single(tree.nodes);
            Assert.Equal("North", north.title);
            // Both stores under North, sorted.
            Assert.Equal(stores, north.children.Select(s => s.store_id).OrderBy(s => s));
            // The first store has one node per role.
            Assert.Equal(new[] { "Cashier", "Manager" }, north.children.Single(s => s.store_id == stores[0]).children.Select(r => r.title).OrderBy(t => t));
            // The second store has one role node with its one person.
            Assert.Equal(new[] { people[2] }, north.children.Single(s => s.store_id == stores[1]).children.Single().children.Select(p => p.person_id));
            // Only the cashier: the asking manager is left out.
            Assert.Equal(new[] { people[1] }, assignees.option_list.Select(o => o.value_option));
            // One group, as only the cashier's role remains.
            Assert.Equal("Cashier", assignees.optgroup_list.Single().description);
        }

            // A comment written on a task comes back with its text, type and writer's name, and
        // the task's timeline records it.
        [Fact]
        public void CommentOnTaskComesBackWithItsWriter()
        {
            // A fresh company for the task.
            int company = NewId();
            var repo = new TaskRepository(Db, "Npgsql", "task_id");
            // A person row for the writer, so the name can come back.
            int writer = repo.QueryContext<int>("insert into person(first_name, last_name, employee_code) values ('Nina', 'Stone', '') returning person_id").Single();
            // An in-progress task at 20%.
            Task task = NewTask(repo, company, 0, (int)Enums.TaskStatus.InProgress, 20);
            var service = new MyTasksService(Db, "Npgsql", FilesDb, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext());

            // The service inserts an ordinary comment by the writer.
            TaskCommentDTO comment = service.InsertCommentToTask(task.task_id, "Shelf 3 is empty", writer, company);

            Assert.Equal("Shelf 3 is empty", comment.comment);
            Assert.Equal((int)Enums.TaskCommentType.AddCommentToTask, comment.type_id);
            Assert.Equal("Nina", comment.first_name);
            // The timeline holds only the comment event, as the task made by NewTask has no
            // history before it.
            Assert.Equal(new[] { (int)Enums.MyTasksEvent.CommentedTask }, service.LoadTaskHistory(task.task_id).Select(h => h.action_type));
        }

        // A manager makes a not-doable task doable again: only its "cannot be done" comment is
        // read and marked as read for the manager, not the task's ordinary comment.
        [Fact]
        public void TaskMadeDoableAgainMarksOnlyItsCannotBeDoneCommentRead()
        {
            // A fresh company. manager is a bare id.
            int company = NewId(), manager = NewId();
            var repo = new TaskRepository(Db, "Npgsql", "task_id");
            // The task starts not doable.
            Task task = NewTask(repo, company, 0, (int)Enums.TaskStatus.NotDoable, 20);
            // A cannot-be-done comment, kept to compare its record id.
            TaskCommentDTO reason = repo.InsertCommentToTask((int)Enums.TaskCommentType.CanNotBeDone, task.task_id, "No ladder", company, 8);
            // An ordinary comment, which must not be marked.
            repo.InsertCommentToTask((int)Enums.TaskCommentType.AddCommentToTask, task.task_id, "Shelf 3 is empty", company, 8);
            var service = new MyTasksService(Db, "Npgsql", FilesDb, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext());

            // The result is cast to the detail type. One task is passed with a new comment.
            var detail = (TaskNotDoAbleUserDetail)service.CanBeDoneMultipleTaskWithComment(manager, company, new List<int> { task.task_id }, "Ladder sent");

            // Only the reason comment is read.
            Assert.Equal(new[] { reason.record_id }, detail.TaskNotDoAbleUserRead.Select(r => r.comment_id));
            // One comment marked as read.
            Assert.Equal(1, detail.total_marked_as_read);
        }

        // A file uploaded from an action's overview to one of its tasks is stored with the task and
        // read back with its bytes.
        [Fact]
        public void MaterialUploadedFromTheActionOverviewIsReadBackWithItsBytes()
        {
            // A fresh company.
            int company = NewId();
            var tasks = new TaskRepository(Db, "Npgsql", "task_id");
            // A planner person row. The employee code P plus the company id keeps it apart from
            // other codes.
            int planner = tasks.QueryContext<int>("insert into person(first_name, last_name, employee_code) values ('Ann', 'Lee', 'P" + company + "') returning person_id").Single();
            // An assigned task at store 4 by the planner.
            Task task = tasks.Insert(new Task { title = "Relabel", description = "", company_id = company, store_id = 4, status = (int)Enums.TaskStatus.Assigned, priority = 20, create_user = planner, last_user = planner });
            // 16 bytes from a new Guid as the file content.
            byte[] bytes = Guid.NewGuid().ToByteArray();

            // HttpContext.Current needs a web request, so the upload runs inside HostedSite.Run.
            // The lambda reads the values passed after it by position: task id, planner, company
            // and bytes.
            bool uploaded = HostedSite.Run(v =>
            {
                // Posts the bytes as a file field named file, called labels.pdf.
                HostedSite.Post("file", "labels.pdf", (byte[])v[3]);
                var service = new MyTasksService(Db, "Npgsql", FilesDb, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext());
                // The task id is passed as text, with the file from the current request and a
                // login for the planner.
                return service.UploadMaterialForSelectedTasksInActionOverview(v[0].ToString(), System.Web.HttpContext.Current.Request.Files["file"], new LoginInfo { person_id = (int)v[1], company = (int)v[2] });
            }, task.task_id, planner, company, bytes);
            // The one material of the task, found by task id.
            int material = new MyTasksService(Db, "Npgsql", FilesDb, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext()).GetSupportiveMaterialByTaskID(task.task_id, company).Single().material_id;
            // Read back through the action service, with its bytes.
            TaskActionSupportMaterial read = new MyTasksActionService(Db, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext()).GetSupportiveMaterial(material, company);

            // The upload reported success.
            Assert.True(uploaded);
            Assert.Equal(bytes, read.file_data);
            Assert.Equal("labels.pdf", read.file_name);
        }

        // Files sent from the app for a new task are stored with the extension after their
        // last dot, or none for a name without a dot.
        [Fact]
        public void PendingMaterialsFromTheAppAreStoredWithTheExtensionAfterTheLastDot()
        {
            var service = new MyTasksService(Db, "Npgsql", FilesDb, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext());
            // Three bytes as Base64.
            string content = Convert.ToBase64String(new byte[] { 1, 2, 3 });

            // One name with two dots and one with none.
            var stored = service.insertNewPendingMaterialByApiss(new List<FileUploadBycreatetaskDTO> { new FileUploadBycreatetaskDTO { File_name = "shelf.front.jpg", File_content = content }, new FileUploadBycreatetaskDTO { File_name = "notes", File_content = content } });

            // "shelf.front.jpg" gives jpg, not "front.jpg". "notes" gives an empty string, not
            // null.
            Assert.Equal(new[] { "jpg", "" }, stored.Select(m => m.file_extension));
        }
            // The action export holds one row per store with its task counts and one row per
        // task, and is written out as an Excel workbook.
        [Fact]
        public void ActionExportCountsStoreTasksAndListsEachTask()
        {
            // A fresh company. store is a bare id.
            int company = NewId(), store = NewId();
            var actions = new TaskActionRepository(Db, "Npgsql", "task_action_id");
            var tasks = new TaskRepository(Db, "Npgsql", "task_id");
            // From today for three days.
            TaskAction action = actions.Insert(new TaskAction { title = "Spring reset", status = (int)Enums.TaskActionStatus.Published, priority = 20, department = 1, category = 1, company_id = company, create_user = 2, last_user = 2, start_date = DateTime.Today, due_date = DateTime.Today.AddDays(3) });
            // Two tasks at the store, one resolved and one in progress, each estimated at 15.
            foreach (int status in new[] { (int)Enums.TaskStatus.Resolved, (int)Enums.TaskStatus.InProgress })
            {
                tasks.Insert(new Task { title = "Reset bay " + status, description = "", company_id = company, store_id = store, task_action_header_id = action.task_action_id, status = status, priority = 20, estimated_time = 15, create_user = 2, last_user = 2, start_date = DateTime.Today, deadline = DateTime.Today.AddDays(3), visible_from = DateTime.Today });
            }
            var service = new MyTasksActionService(Db, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext());

            // Builds the export data first, then the workbook bytes from it.
            ActionFullExcel data = service.GetActionFullDataForExcel(action.task_action_id);
            byte[] workbook = service.exportXLSFromActionFullData(data);

            ActionStoreExcel storeRow = data.ActionStoreData.Single();
            // Two tasks at the one store.
            Assert.Equal(2, storeRow.StoreStatisticsTotalTasks);
            // One of them resolved.
            Assert.Equal(1, storeRow.StoreStatisticsCompletedTasks);
            // 1 of 2 completed: 50.
            Assert.Equal(50, storeRow.StoreStatisticsPctCompleted);
            // 15 + 15 = 30.
            Assert.Equal(30, storeRow.StoreStatisticsEstimatedWorkhoursTotal);
            // The titles carry the status numbers.
            Assert.Equal(new[] { "Reset bay 40", "Reset bay 70" }, data.TaskStoreActionData.Select(t => t.TaskTitle).OrderBy(t => t));
            // An xlsx workbook is a ZIP package, and ZIP files begin with the letters P and K.
            Assert.Equal((byte)'P', workbook[0]);
            Assert.Equal((byte)'K', workbook[1]);
        }

        // An action's export asked for one store by a user of no store lists only that store's
        // tasks on its task sheet.
        [Fact]
        public void ActionExportForAStoreListsOnlyThatStoresTasks()
        {
            // A fresh company. store is a bare id.
            int company = NewId(), store = NewId();
            var actions = new TaskActionRepository(Db, "Npgsql", "task_action_id");
            var tasks = new TaskRepository(Db, "Npgsql", "task_id");
            TaskAction action = actions.Insert(new TaskAction { title = "Spring reset", status = (int)Enums.TaskActionStatus.Published, priority = 20, department = 1, category = 1, company_id = company, create_user = 2, last_user = 2, start_date = DateTime.Today, due_date = DateTime.Today.AddDays(3) });
            // One task at the store and one at store + 1.
            foreach (int at in new[] { store, store + 1 })
                tasks.Insert(new Task { title = "Reset bay " + at, description = "", company_id = company, store_id = at, task_action_header_id = action.task_action_id, status = (int)Enums.TaskStatus.Assigned, priority = 20, estimated_time = 15, create_user = 2, last_user = 2, start_date = DateTime.Today, deadline = DateTime.Today.AddDays(3), visible_from = DateTime.Today });

            // Asked for by person 2 of the company, who is a user of no store, for this store
            // only.
            byte[] export = new MyTasksActionService(Db, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext()).GetExportFileFromSpecificActionFP(new LoginInfo { company = company, person_id = 2 }, action.task_action_id, store);

            using (var workbook = new OfficeOpenXml.ExcelPackage(new System.IO.MemoryStream(export)))
            {
                var sheet = workbook.Workbook.Worksheets["Tasks"];
                // Row 1 is the header and row 2 the one task.
                Assert.Equal(2, sheet.Dimension.End.Row);
                // Row 2 holds the store's task title.
                Assert.Contains("Reset bay " + store, sheet.Cells[2, 1, 2, sheet.Dimension.End.Column].Select(c => c.Text));
            }
        }

        // The action list export filtered by a category and a department lists only the action of both.
        [Fact]
        public void ActionListExportFilteredByCategoryAndDepartmentListsOnlyTheirAction()
        {
            // A fresh company. store is a bare id.
            int company = NewId(), store = NewId();
            var actions = new TaskActionRepository(Db, "Npgsql", "task_action_id");
            var tasks = new TaskRepository(Db, "Npgsql", "task_id");
            // Each pair is category then department: (1,1), (2,1), (2,2). The titles become "Reset
            // 11", "Reset 21" and "Reset 22".
            foreach (var kind in new[] { new[] { 1, 1 }, new[] { 2, 1 }, new[] { 2, 2 } })
            {
                TaskAction action = actions.Insert(new TaskAction { title = "Reset " + kind[0] + kind[1], status = (int)Enums.TaskActionStatus.Published, priority = 20, category = kind[0], department = kind[1], company_id = company, create_user = 2, last_user = 2, start_date = DateTime.Today, due_date = DateTime.Today.AddDays(3) });
                tasks.Insert(new Task { title = "Reset bay", description = "", company_id = company, store_id = store, task_action_header_id = action.task_action_id, status = (int)Enums.TaskStatus.Assigned, priority = 20, estimated_time = 15, create_user = 2, last_user = 2, start_date = DateTime.Today, deadline = DateTime.Today.AddDays(3) });
            }
            // Filters category = 2 and department = 2, with an empty sort field, page 1 of 10.
            var paging = new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode> { new Binarytree.Data.Extenders.FilterNode("2", "category", "equals", ""), new Binarytree.Data.Extenders.FilterNode("2", "department", "equals", "") }, sortField = "", sortOrder = "asc", totalPages = "1", totalRows = "0", pageIndex = "1", pageSize = "10" };

            // Only the company is given in the login.
            byte[] export = new MyTasksActionService(Db, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext()).exportXls(new LoginInfo { company = company }, paging);

            using (var workbook = new OfficeOpenXml.ExcelPackage(new System.IO.MemoryStream(export)))
            {
                var sheet = workbook.Workbook.Worksheets["Actions With Store Data"];
                // A header row plus one action.
                Assert.Equal(2, sheet.Dimension.End.Row);
                // The action with both values, category 2 and department 2.
                Assert.Contains("Reset 22", sheet.Cells[2, 1, 2, sheet.Dimension.End.Column].Select(c => c.Text));
            }
        }

        // The per-month plan export shows a recurring action's yearly count of runs.
        [Fact]
        public void PerMonthPlanExportShowsTheYearlyCountOfARecurringAction()
        {
            // A fresh company. store is a bare id.
            int company = NewId(), store = NewId();
            var actions = new TaskActionRepository(Db, "Npgsql", "task_action_id");
            // A schedule of the company with yearly_count 52. The cron text is stored as it
            // stands.
            int schedule = actions.QueryContext<int>("insert into company_cron_schedule (cron_trigger, yearly_count, company_id) values ('0 0 9 ? * MON', 52, " + company + ") returning schedule_id").Single();
            // The action refers to the schedule by recurrence_schedule.
            TaskAction action = actions.Insert(new TaskAction { title = "Weekly check", status = (int)Enums.TaskActionStatus.Published, priority = 20, department = 1, category = 1, company_id = company, create_user = 2, last_user = 2, start_date = DateTime.Today, due_date = DateTime.Today.AddDays(3), recurrence_schedule = schedule });
            new TaskRepository(Db, "Npgsql", "task_id").Insert(new Task { title = "Check", description = "", company_id = company, store_id = store, task_action_header_id = action.task_action_id, status = (int)Enums.TaskStatus.Assigned, priority = 20, create_user = 2, last_user = 2, start_date = DateTime.Today, deadline = DateTime.Today.AddDays(3) });
            // The start date is written as yyyy-MM-dd and the due date in round-trip format. The
            // export must read both.
            var request = new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode> { new Binarytree.Data.Extenders.FilterNode(DateTime.Today.ToString("yyyy-MM-dd"), "start_date", "equals", ""), new Binarytree.Data.Extenders.FilterNode(DateTime.Today.AddDays(3).ToString("o"), "due_date", "equals", ""), new Binarytree.Data.Extenders.FilterNode(store.ToString(), "store_id", "equals", "") }, pageIndex = "1", pageSize = "10" };

            byte[] export = new MyTasksActionService(Db, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext()).FlightPlanExportPerMonth(request, 2, company, false);

            using (var workbook = new OfficeOpenXml.ExcelPackage(new System.IO.MemoryStream(export)))
            {
                var sheet = workbook.Workbook.Worksheets.Single();
                // Row 2, column 5 shows the yearly count.
                Assert.Equal("52", sheet.Cells[2, 5].Text);
            }
        }

        // The visit log export of a person's month has a row per visit (visit-log task), the one on the
        // month's last day too, with its store and its check-in and check-out times; a visit of the next month is not in it.
        [Fact]
        public void VisitLogExportHasARowPerVisitOfThePersonsMonthWithItsStoreAndTimes()
        {
            // A fresh company.
            int company = NewId();
            var repo = new TaskRepository(Db, "Npgsql", "task_id");
            var history = new TaskHistoryRepository(Db, "Npgsql", "record_id");
            // The visiting person.
            int person = repo.QueryContext<int>("insert into person(first_name, last_name, employee_code) values ('Lena', 'Moss', '') returning person_id").Single();
            // Two visits in the asked month, one of them on its last day, and one on the first day
            // of the next month.
            foreach (var (name, at) in new[] { ("Harbour", new DateTime(2025, 11, 10, 9, 15, 0)), ("Hill", new DateTime(2025, 11, 30, 16, 20, 0)), ("Quay", new DateTime(2025, 12, 1, 8, 0, 0)) })
            {
                // A store for each visit. Hill has no location, and the others have North.
                int store = repo.QueryContext<int>("insert into company_stores (company_id, store_code, description, location_descr, active) values (" + company + ", 'S1', '" + name + "', " + (name == "Hill" ? "null" : "'North'") + ", true) returning store_id").Single();
                // A resolved visit task with a quick response, visible, started and due at the
                // visit time.
                Task visit = repo.Insert(new Task { title = "Visit " + name, description = "", company_id = company, store_id = store, task_type = 3, status = (int)Enums.TaskStatus.Resolved, quick_response = "Shelves full", priority = 20, create_user = 8, last_user = 8, visible_from = at, start_date = at, deadline = at });
                // The check-in: a start event at the visit time.
                history.Insert(new TaskHistory { task_id = visit.task_id, person_id = person, company_id = company, action_date = at, action_type = (int)Enums.MyTasksEvent.StartTask });
                // The check-out: resolved 50 minutes later, so 9:15 becomes 10:05 and 16:20
                // becomes 17:10.
                history.Insert(new TaskHistory { task_id = visit.task_id, person_id = person, company_id = company, action_date = at.AddMinutes(50), action_type = (int)Enums.MyTasksEvent.ResolvedTask });
            }
            var service = new MyTasksActionService(Db, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext());

            // The year and month pick the month of the first two visits.
            byte[] export = service.ExportVisitLogXlsReport(new VisitLogModel { person_id = person, year = 2025, month = 11 }, company, "");

            using (var workbook = new OfficeOpenXml.ExcelPackage(new System.IO.MemoryStream(export)))
            {
                var sheet = workbook.Workbook.Worksheets.Single();
                var cells = sheet.Cells.Select(c => c.Text).ToList();
                Assert.StartsWith("ΕΠΙΣΚΕΨΕΙΣ", sheet.Name);
                // No header row: the visits fill rows 1 and 2 in time order, with the store in
                // column 2.
                Assert.Equal(new[] { "Harbour", "Hill" }, new[] { sheet.Cells[1, 2].Text, sheet.Cells[2, 2].Text });
                // Column 3 is the location, empty for Hill, and column 4 is the person's full
                // name.
                Assert.Equal(new[] { "North", "", "Lena Moss" }, new[] { sheet.Cells[1, 3].Text, sheet.Cells[2, 3].Text, sheet.Cells[2, 4].Text });
                // Times are written without a leading zero on the hour.
                Assert.Subset(new HashSet<string>(cells), new HashSet<string> { "9:15", "10:05", "16:20", "17:10" });
                // The next month's visit is left out.
                Assert.DoesNotContain("Quay", cells);
            }
        }

        // Moving the finalize date of a published action whose due date has passed marks it
        // overdue, and its reclassified tasks wait for distribution again: the action is listed
        // for distribution.
        [Fact]
        public void NewFinalizeDateMakesPastDueActionOverdueAndRequeuesReclassifiedTasks()
        {
            // A fresh company.
            int company = NewId();
            var actions = new TaskActionRepository(Db, "Npgsql", "task_action_id");
            var tasks = new TaskRepository(Db, "Npgsql", "task_id");
            // Published, started five days ago, due and finalized yesterday.
            TaskAction action = actions.Insert(new TaskAction { title = "Late promo", status = (int)Enums.TaskActionStatus.Published, priority = 20, department = 1, category = 1, company_id = company, create_user = 2, last_user = 2, start_date = DateTime.Today.AddDays(-5), due_date = DateTime.Today.AddDays(-1), finalize_date = DateTime.Today.AddDays(-1) });
            // A reclassified task at store 6.
            Task reclassified = tasks.Insert(new Task { title = "Move stand", description = "", company_id = company, store_id = 6, task_action_header_id = action.task_action_id, status = (int)Enums.TaskStatus.Reclassified, priority = 20, create_user = 2, last_user = 2 });
            // An assigned task at store 6, which must stay as it is.
            Task assigned = tasks.Insert(new Task { title = "Count stand", description = "", company_id = company, store_id = 6, task_action_header_id = action.task_action_id, status = (int)Enums.TaskStatus.Assigned, priority = 20, create_user = 2, last_user = 2 });
            var service = new MyTasksActionService(Db, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext());
            DateTime finalize = DateTime.Today.AddDays(7);
            // Before the change, the action is not listed for distribution.
            Assert.DoesNotContain(service.GetTaskActionsForDistribution(), a => a.task_action_id == action.task_action_id);

            // A new finalize date a week ahead, set by user 2.
            bool changed = service.ChangeFinalizeDateMultipleTask(action.task_action_id, finalize, 2, company);

            TaskAction read = actions.GetData("task_action_id = " + action.task_action_id).Single();
            Assert.True(changed);
            // The due date has passed, so the action becomes Overdue.
            Assert.Equal((int)Enums.TaskActionStatus.Overdue, read.status);
            // The new finalize date is stored.
            Assert.Equal(finalize, read.finalize_date);
            // Only the reclassified task waits for distribution again.
            Assert.Equal((int)Enums.TaskStatus.PendingDistribution, tasks.GetData("task_id = " + reclassified.task_id).Single().status);
            // The assigned task keeps its status.
            Assert.Equal((int)Enums.TaskStatus.Assigned, tasks.GetData("task_id = " + assigned.task_id).Single().status);
            // Now the action is listed for distribution.
            Assert.Contains(service.GetTaskActionsForDistribution(), a => a.task_action_id == action.task_action_id);
        }

        // The mail of a published action reaches its watcher over SMTP, with the action's code
        // and title in its body.
        [Fact]
        public void PublishedActionMailCarriesItsCodeAndTitle()
        {
            // Repository for the department, person and action rows.
            var repo = new TaskActionRepository(Db, "Npgsql", "task_action_id");
            int department = repo.QueryContext<int>("insert into company_department (description) values ('Visual') returning id").Single();
            // The watcher needs an e-mail address to receive the mail.
            int watcher = repo.QueryContext<int>("insert into person (first_name, last_name, email, username) values ('Ann', 'Lee', 'ann@example.com', 'u" + Guid.NewGuid().ToString("N") + "') returning person_id").Single();
            // A fresh company id and a numbered title.
            TaskAction action = repo.Insert(new TaskAction { title = "Window " + NewId(), status = (int)Enums.TaskActionStatus.Published, priority = 20, department = department, category = 1, company_id = NewId(), create_user = 3, last_user = 3, start_date = DateTime.Today, due_date = DateTime.Today.AddDays(3) });

            // Sends inside the listener's window and returns the mail's DATA text.
            string mail = ReceiveOneMail(() => new MyTasksActionService(Db, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext()).SendTaskActionCreatedEmail(action, new List<int> { watcher }));

            // D8 pads the id to eight digits, so 1234567 becomes 01234567, followed by " - " and
            // the title.
            Assert.Contains(action.task_action_id.ToString("D8") + " - " + action.title, mail);
        }

        // The cannot-be-done mail shows the user's comment, title and store as text: their markup
        // arrives encoded, not as HTML of the mail (quoted-printable line breaks joined).
        [Fact]
        public void CannotBeDoneMailShowsTheCommentsMarkupAsText()
        {
            var repo = new TaskActionRepository(Db, "Npgsql", "task_action_id");
            // The person the mail is sent to, with an e-mail address.
            int person = repo.QueryContext<int>("insert into person (first_name, last_name, email, username) values ('Ann', 'Lee', 'ann@example.com', 'u" + Guid.NewGuid().ToString("N") + "') returning person_id").Single();

            // The title, the store and the user comment each carry markup.
            string mail = ReceiveOneMail(() => new MyTasksService(Db, "Npgsql", FilesDb, "Npgsql", new SELMELIN.Data.Entity.ApplicationDbContext()).SendCannotBeDoneTaskEmail("<i>Shelf</i>", "<u>Main</u>", new List<int>(), person, "<b>Broken</b> stand")).Replace("=\n", "");

            // &lt; and &gt; show that the comment's tags were encoded.
            Assert.Contains("&lt;b&gt;Broken&lt;/b&gt; stand", mail);
            // The title's tags were encoded too.
            Assert.Contains("&lt;i&gt;Shelf&lt;/i&gt;", mail);
            // The store's tags were encoded too.
            Assert.Contains("&lt;u&gt;Main&lt;/u&gt;", mail);
            // The raw tag must not appear in the mail.
            Assert.DoesNotContain("<b>Broken", mail);
        }

        // Sends one mail over SMTP to a listener on the MailPort setting and returns its DATA.
        private static string ReceiveOneMail(Action send)
        {
            // The logo the mail links in is the site's image, found in the imagePath folder.
            string images = ConfigurationManager.AppSettings["imagePath"];
            // CreateDirectory does nothing when the folder already exists.
            System.IO.Directory.CreateDirectory(images);
            // A mail sent before may still hold the file open, so it is written only once.
            if (!System.IO.File.Exists(images + "selmelin.png"))
                System.IO.File.WriteAllBytes(images + "selmelin.png", new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            // Listens on loopback only, at the port from the MailPort setting.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, int.Parse(ConfigurationManager.AppSettings["MailPort"]));
            // Started before the send, so the client finds a listener waiting.
            listener.Start();
            // Runs the server side on a thread-pool task while the send runs on the calling
            // thread.
            var received = System.Threading.Tasks.Task.Run(() =>
            {
                // Accepts one connection only.
                using (var client = listener.AcceptTcpClient())
                {
                    // Reads the client's lines.
                    var reader = new System.IO.StreamReader(client.GetStream());
                    // AutoFlush sends each reply at once, and NewLine uses CRLF, the line ending
                    // SMTP needs.
                    var writer = new System.IO.StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
                    // The collected DATA lines, and the current line.
                    string mail = "", line;
                    // The greeting comes first; the client waits for it.
                    writer.WriteLine("220 localhost");
                    // Every command line, up to QUIT or the end of the stream, gets a 250 reply.
                    while ((line = reader.ReadLine()) != null && !line.StartsWith("QUIT"))
                    {
                        // After DATA, the lines are collected until a line holding a single dot.
                        if (line.StartsWith("DATA"))
                        {
                            // Tells the client to send the message.
                            writer.WriteLine("354 go on");
                            // ReadLine drops the CRLF, so lines are joined with \n. The markup
                            // test relies on this when it joins "=\n".
                            while ((line = reader.ReadLine()) != null && line != ".")
                                mail += line + "\n";
                        }
                        // The 250 also closes the DATA block.
                        writer.WriteLine("250 ok");
                    }
                    // Sent after QUIT, before the connection is closed.
                    writer.WriteLine("221 bye");
                    return mail;
                }
            });

            // The mail is sent on the calling thread.
            send();
            // Stopping the listener does not close the client already accepted.
            listener.Stop();

            // Wait gives up after 5000 ms and returns false, failing the test if no mail arrived.
            Assert.True(received.Wait(5000));
            // The DATA text collected by the listener.
            return received.Result;
        }
            // A person with no stored notification preferences is offered the defaults, all off;
        // a preference sent without id is stored, and sent again with its id it is switched off.
        [Fact]
        public void NotificationPreferenceStoredThenSwitchedOffById()
        {
            // Bare ids for the company and the person.
            int company = NewId(), person = NewId();
            var service = new NotificationPreferencesService(Db, "Npgsql");
            // Read before anything is stored: the defaults.
            var defaults = service.getNoficationPreferencesByApi(person, company);

            // No id: inserted.
            service.UpsertNoficationPreferencesByApi(new NotificationPreferenceList { NotificationPreferencelist = new List<NotificationPreferencesDTO> { new NotificationPreferencesDTO { value = "Rewards", is_active = true } } }, person, company);
            // Single: one stored preference.
            NotificationPreferencesDTO stored = service.getNoficationPreferencesByApi(person, company).Single();
            // With the stored id and is_active false: updated in place.
            service.UpsertNoficationPreferencesByApi(new NotificationPreferenceList { NotificationPreferencelist = new List<NotificationPreferencesDTO> { new NotificationPreferencesDTO { id = stored.id, value = "Rewards", is_active = false } } }, person, company);
            NotificationPreferencesDTO switchedOff = service.getNoficationPreferencesByApi(person, company).Single();

            Assert.Contains(defaults, d => d.value == "Rewards");
            Assert.All(defaults, d => Assert.False(d.is_active));
            // The insert assigned an id.
            Assert.True(stored.id > 0);
            Assert.True(stored.is_active);
            // The same id: not a second row.
            Assert.Equal(stored.id, switchedOff.id);
            Assert.False(switchedOff.is_active);
        }
    }
}
