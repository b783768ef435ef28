/*
 * Integration tests that call the SPIF, scorecard, KPI, loyalty and RalreTro services against the
 * PostgreSQL database of the PgSqlServices connection string, then check the results through the
 * services or with direct SQL. Where no service call writes the rows a case needs, the test
 * inserts them with raw Npgsql commands. Most tests draw fresh random company, person and entity
 * ids from NewId, so their rows stay apart from other tests and earlier runs, and asserts such as
 * Assert.Single on a company's list hold without cleanup. Calls that take no user, or are given
 * CurrentProfile.LoginUser, are preceded by WebRequest.SignIn with the person and company to act
 * as. NewSpif, NewLoyaltyMember, ScorecardForImport and SqlImport build the shared fixtures.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Spif;
using SELMELIN.POCOs.ScorecardsNew;
using Xunit;

namespace SELMELIN.Data.Tests
{
    /// <summary>
    /// SPIFs, scorecards, RalreTro and loyalty, called as the web site calls them.
    /// </summary>
    public class SpifTests
    {
        /// <summary>
        /// One instance serves every NewId call. Random objects created in quick succession on .NET
        /// Framework are seeded from the clock and can repeat each other's sequence, which one
        /// shared instance avoids.
        /// </summary>
        private static readonly Random rnd = new Random();
        /// <summary>
        /// Read once from the app config. The same string goes to the services and to the direct
        /// Npgsql commands, so both sides see one database.
        /// </summary>
        private static readonly string Db = ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString;
        /// <summary>
        /// Returns 100000 to int.MaxValue - 1, since Random.Next excludes its upper bound. The lock
        /// serialises callers because Random is not built for concurrent use. The bound also means
        /// companyID + 1, used below for a second company, cannot overflow.
        /// </summary>
        private static int NewId() { lock (rnd) return rnd.Next(100000, int.MaxValue); }

        /// <summary>
        /// Builds an unsaved SPIF of one header, one scorecard condition and one money reward.
        /// Dates are relative to today: start today, end in 10 days, finalize in 20.
        /// </summary>
        private static SPIFund NewSpif(string title)
        {
            // Fields not set here keep their defaults. The wallet test changes status, spif_type
            // and start_date on the returned header before saving it.
            var header = new SPIFHeader { title = title, description = "Sell more", scope = "", spif_type = 10, start_date = DateTime.Today, end_date = DateTime.Today.AddDays(10), finalize_date = DateTime.Today.AddDays(20), release_date = DateTime.Today, country = 1 };
            // The publish test checks that the Scorecard criteria type, min_eligible_rank 5 and
            // selected_period_id 3 come back unchanged. SalesCriteriaParams is an empty object,
            // not null.
            var condition = new SPIFCondition
            {
                title = "Top ranks",
                criteria_type = (int)Enums.SPIFConditionCriteria.Scorecard,
                SalesCriteriaParams = new SalesConditionDetails(),
                ScorecardCriteriaParams = new ScorecardConditionDetails { selected_period_id = 3, min_eligible_rank = 5 }
            };
            // reward_quantity 150 is the value the round-trip test expects to read back.
            // ScaleSteps is an empty list, not null.
            var reward = new SPIFReward { reward_type = (int)Enums.SPIFRewardType.money, reward_quantity = 150m, calculation_method = 1, calculation_quantity = 1, ScaleSteps = new List<SPIFRewardScale>() };
            // Each list holds exactly one entry, which is why readers of the saved SPIF use
            // Assert.Single on conditions and rewards.
            return new SPIFund(header, new List<SPIFCondition> { condition }, new List<SPIFReward> { reward });
        }

        // A SPIF published with a scorecard condition and a money reward is read back whole,
        // pending approval.
        [Fact]
        public void SPIFundsManager_PublishesSpifAndReadsItBack()
        {
            // The company id is fresh, so it has no SPIFs before the save, and its pending list
            // can be required to hold exactly this one.
            int companyID = NewId(), personID = NewId();
            string title = "SPIF " + NewId();
            var manager = new SPIFundsManager(new ApplicationDbContext());

            // publish: true is what places the saved SPIF in the PendingApproval list checked
            // below. The wallet test saves without it.
            var saved = manager.SaveSPIF(NewSpif(title), personID, companyID, publish: true);

            Assert.NotNull(saved);
            int spifID = saved.Header.spif_id;
            // Assert.Single both checks that the company's PendingApproval list has one header and
            // returns it for the id comparison.
            Assert.Equal(spifID, Assert.Single(manager.GetSPIFHeadersByStatus((int)Enums.SPIFStatusDescr.PendingApproval, companyID)).spif_id);
            var read = manager.GetSPIF(spifID, companyID);
            Assert.Equal(title, read.Header.title);
            // create_user is expected to be the personID passed to SaveSPIF. This test never signs
            // in, so the creator comes from that argument alone.
            Assert.Equal(personID, read.Header.create_user);
            var condition = Assert.Single(read.Conditions);
            Assert.Equal((int)Enums.SPIFConditionCriteria.Scorecard, condition.criteria_type);
            Assert.Equal(5, condition.ScorecardCriteriaParams.min_eligible_rank);
            Assert.Equal(3, condition.ScorecardCriteriaParams.selected_period_id);
            Assert.Equal(150m, Assert.Single(read.Rewards).reward_quantity);
            // Expected true because the only condition saved has the Scorecard criteria type.
            Assert.True(manager.AreSpifConditionScorecard(saved.Header.spif_id, companyID));
        }

        // Cancelling without a person keeps the last editor, stores the reason, and moves the
        // SPIF out of the pending folder into the cancelled one.
        [Fact]
        public void SPIFundsManager_CancelKeepsLastEditorAndStoresReason()
        {
            int companyID = NewId(), personID = NewId();
            var manager = new SPIFundsManager(new ApplicationDbContext());
            var saved = manager.SaveSPIF(NewSpif("SPIF " + NewId()), personID, companyID, publish: true);

            // The person argument is 0. The asserts below expect last_user to stay personID, the
            // creator, rather than become 0.
            Assert.True(manager.CancelSPIF(saved.Header, 0, "Budget cut"));

            // Both status lists are read for the same fresh company. An empty pending list plus a
            // single cancelled header shows the SPIF moved rather than was copied.
            Assert.Empty(manager.GetSPIFHeadersByStatus((int)Enums.SPIFStatusDescr.PendingApproval, companyID));
            var cancelled = Assert.Single(manager.GetSPIFHeadersByStatus((int)Enums.SPIFStatusDescr.Cancelled, companyID));
            Assert.Equal("Budget cut", cancelled.reason_finished);
            Assert.Equal(personID, cancelled.last_user);
            // The cancellation is expected to set the recalculate flag on the header.
            Assert.True(cancelled.recalculate);
        }

        // An approver who rejects with a reason stops the SPIF's approval; answering the same
        // link again is told it was already rejected.
        [Fact]
        public void SPIFundsManager_RejectionWithReasonStopsApproval()
        {
            int companyID = NewId(), personID = NewId(), approverID = NewId(), nodeID;
            var manager = new SPIFundsManager(new ApplicationDbContext());
            var saved = manager.SaveSPIF(NewSpif("SPIF " + NewId()), personID, companyID, publish: true);
            using (var cnn = new Npgsql.NpgsqlConnection(Db))
            {
                cnn.Open();
                // Builds two levels in chart 1: a root with parent 0 at depth 1, then a child of
                // it at depth 2. The approval row below refers to the child's node_id.
                var cmd = new Npgsql.NpgsqlCommand("insert into company_chart_node(chart_id, parent_node_id, node_depth, company_id) values (1, 0, 1, @c) returning node_id", cnn);
                cmd.Parameters.AddWithValue("c", companyID);
                // ExecuteScalar returns the RETURNING value as object, so the cast needs the
                // column to come back as Int32.
                int rootID = (int)cmd.ExecuteScalar();
                cmd = new Npgsql.NpgsqlCommand("insert into company_chart_node(chart_id, parent_node_id, node_depth, company_id) values (1, @p, 2, @c) returning node_id", cnn);
                cmd.Parameters.AddWithValue("p", rootID);
                cmd.Parameters.AddWithValue("c", companyID);
                nodeID = (int)cmd.ExecuteScalar();
            }
            string guid = Guid.NewGuid().ToString();
            // The approval is stored directly as PendingAnswer, so the responses below act on it
            // without any phase handling. The guid is the token the approver answers with.
            Assert.NotNull(manager.SaveSPIFPersonApproval(new SPIFPersonApproval { approval_guid = guid, spif_id = saved.Header.spif_id, person_id = approverID, node_id = nodeID, approval_chart_id = 1, status = (int)Enums.SPIFPersonApprovalStatus.PendingAnswer }, companyID));

            // A rejection without a reason is held back: the response only sets
            // pendingRejectionReason. The next call, with the reason, is the one that rejects.
            var pending = manager.HandleSPIFApprovalResponse(guid, false);
            Assert.True(pending.pendingRejectionReason);
            var response = manager.HandleSPIFApprovalResponse(guid, false, "Too costly");

            Assert.True(response.operationSuccess);
            var header = Assert.Single(manager.GetSPIFHeadersByStatus((int)Enums.SPIFStatusDescr.Rejected, companyID));
            // The header's reason_finished holds the fixed text Rejected. The approver's own
            // reason is kept on the approval row, as the next asserts check.
            Assert.Equal("Rejected", header.reason_finished);
            var approval = manager.GetSPIFPersonApprovalByGuid(guid);
            Assert.Equal((int)Enums.SPIFPersonApprovalStatus.Rejected, approval.status);
            Assert.Equal("Too costly", approval.approver_comments);
            // Answering the same guid again, this time with approval, must leave the rejection in
            // place and report it among the messages.
            Assert.Contains("You have already Rejected this SPIF!", manager.HandleSPIFApprovalResponse(guid, true).messages);
        }

        // A chart node held by two approvers gets both placeholders and starts the first phase.
        [Fact]
        public void SPIFundsManager_NodeOfTwoApproversStartsTheFirstPhase()
        {
            int companyID = NewId(), chartID = NewId(), titleID = NewId();
            var manager = new SPIFundsManager(new ApplicationDbContext());
            // The creator id is random and not used again; only the saved header is kept.
            var spif = manager.SaveSPIF(NewSpif("SPIF " + NewId()), NewId(), companyID, publish: true).Header;
            using (var db = new ApplicationDbContext())
            {
                // The two person rows are saved first so the database assigns their person_id
                // values, which the title links on the next save need.
                var approvers = new[] { new SELMELIN.Data.EntityModels.person { first_name = "Ann" }, new SELMELIN.Data.EntityModels.person { first_name = "Bob" } };
                db.person.AddRange(approvers);
                db.SaveChanges();
                // Both people get the same titleID in the company, which makes them the two
                // holders of that title.
                db.company_titles_people.AddRange(approvers.Select(a => new SELMELIN.Data.EntityModels.company_titles_people { company = companyID, title_id = titleID, person_id = a.person_id }));
                db.SaveChanges();
            }
            using (var cnn = new Npgsql.NpgsqlConnection(Db))
            {
                cnn.Open();
                // Data-modifying CTE: r inserts the root and returns its id. The outer insert adds
                // one child under it at depth 2 whose approval_stage_id is titleID, the title both
                // people hold.
                var cmd = new Npgsql.NpgsqlCommand(@"with r as (insert into company_chart_node(chart_id, parent_node_id, node_depth, company_id) values (@h, 0, 1, @c) returning node_id)
                    insert into company_chart_node(chart_id, parent_node_id, approval_stage_id, node_depth, company_id) select @h, node_id, @t, 2, @c from r", cnn);
                cmd.Parameters.AddWithValue("h", chartID);
                cmd.Parameters.AddWithValue("c", companyID);
                cmd.Parameters.AddWithValue("t", titleID);
                cmd.ExecuteNonQuery();
            }

            // The phase is read back through GetSPIFHeader rather than from the spif object, so
            // the check is on the stored row.
            Assert.True(manager.InitializeApprovalPlaceholders(spif, chartID));
            Assert.Equal(1, manager.GetSPIFHeader(spif.spif_id, companyID).approval_phase);
        }

        // A phase of two sibling nodes gives each node's approver one pending approval.
        [Fact]
        public void SPIFundsManager_PhaseOfTwoNodesAsksEachApproverOnce()
        {
            int companyID = NewId(), chartID = NewId();
            var manager = new SPIFundsManager(new ApplicationDbContext());
            var spif = manager.SaveSPIF(NewSpif("SPIF " + NewId()), NewId(), companyID, publish: true).Header;
            using (var cnn = new Npgsql.NpgsqlConnection(Db))
            {
                cnn.Open();
                // Three chained inserts. r makes the root. k cross-joins r with generate_series(1,
                // 2) to make two sibling children. The last insert gives each child one approval
                // with status 0, a random md5 guid, and person_id equal to its node_id, so the two
                // approvers differ.
                var cmd = new Npgsql.NpgsqlCommand(@"with r as (insert into company_chart_node(chart_id, parent_node_id, node_depth, company_id) values (@h, 0, 1, @c) returning node_id),
                    k as (insert into company_chart_node(chart_id, parent_node_id, node_depth, company_id) select @h, node_id, 2, @c from r, generate_series(1, 2) returning node_id)
                    insert into spif_person_approval(spif_id, approval_chart_id, approval_guid, node_id, person_id, status, company_id) select @s, @h, md5(random()::text), node_id, node_id, 0, @c from k", cnn);
                cmd.Parameters.AddWithValue("h", chartID);
                cmd.Parameters.AddWithValue("c", companyID);
                cmd.Parameters.AddWithValue("s", spif.spif_id);
                cmd.ExecuteNonQuery();
            }
            // Set only on the in-memory header. HandleSPIFApprovalPhase is given this object, so
            // it acts on phase 1 without a save.
            spif.approval_phase = 1;

            // A default EmailSettings is passed; only the approval rows are checked, not any mail.
            Assert.True(manager.HandleSPIFApprovalPhase(spif, chartID, new EmailSettings()));

            using (var cnn = new Npgsql.NpgsqlConnection(Db))
            {
                cnn.Open();
                // count(*) is bigint in PostgreSQL, hence the cast to long and the 2L. Two means
                // both rows inserted with status 0 now have status 1.
                var cmd = new Npgsql.NpgsqlCommand("select count(*) from spif_person_approval where spif_id = @s and status = 1", cnn);
                cmd.Parameters.AddWithValue("s", spif.spif_id);
                Assert.Equal(2L, (long)cmd.ExecuteScalar());
            }
        }

        // Mailing a node's pending approvers leaves the approvals already answered as they are.
        [Fact]
        public void SPIFundsManager_ApprovalStageKeepsAnsweredApprovals()
        {
            int companyID = NewId(), chartID = NewId(), nodeID;
            var manager = new SPIFundsManager(new ApplicationDbContext());
            var spif = manager.SaveSPIF(NewSpif("SPIF " + NewId()), NewId(), companyID, publish: true).Header;
            using (var cnn = new Npgsql.NpgsqlConnection(Db))
            {
                cnn.Open();
                // Two statements in one command. The settings insert makes chartID the company's
                // default approval chart, and the second statement inserts a root node. Only the
                // second returns a row, so the scalar is the node id.
                var cmd = new Npgsql.NpgsqlCommand("insert into spif_company_settings(company_id, default_approval_chart_id) values (@c, @h); insert into company_chart_node(chart_id, parent_node_id, node_depth, company_id) values (@h, 0, 1, @c) returning node_id", cnn);
                cmd.Parameters.AddWithValue("h", chartID);
                cmd.Parameters.AddWithValue("c", companyID);
                nodeID = (int)cmd.ExecuteScalar();
            }
            string pending = Guid.NewGuid().ToString(), approved = Guid.NewGuid().ToString();
            // Two approvals on the same node, one WaitingForPhase and one already Approved. Their
            // separate guids let each be read back on its own.
            manager.SaveSPIFPersonApproval(new SPIFPersonApproval { approval_guid = pending, spif_id = spif.spif_id, person_id = NewId(), node_id = nodeID, approval_chart_id = chartID, status = (int)Enums.SPIFPersonApprovalStatus.WaitingForPhase }, companyID);
            manager.SaveSPIFPersonApproval(new SPIFPersonApproval { approval_guid = approved, spif_id = spif.spif_id, person_id = NewId(), node_id = nodeID, approval_chart_id = chartID, status = (int)Enums.SPIFPersonApprovalStatus.Approved }, companyID);

            // Called with the company and chart; the node is found through the approvals stored
            // for the SPIF.
            manager.HandleSPIFApprovalStage(spif, companyID, chartID);

            // Only the waiting approval is expected to move to PendingAnswer; the answered one
            // keeps Approved.
            Assert.Equal((int)Enums.SPIFPersonApprovalStatus.PendingAnswer, manager.GetSPIFPersonApprovalByGuid(pending).status);
            Assert.Equal((int)Enums.SPIFPersonApprovalStatus.Approved, manager.GetSPIFPersonApprovalByGuid(approved).status);
        }

        // A salesman's wallet lists the running SPIF he takes part in with his reward, and
        // not once it is closed.
        [Fact]
        public void MyWalletMessages_ListsSalesmansRunningSpif()
        {
            int companyID = NewId(), personID = NewId();
            var manager = new SPIFundsManager(new ApplicationDbContext());
            var spif = NewSpif("Wallet " + NewId());
            // Published status, simple type and a start yesterday make the SPIF running today, as
            // the end stays ten days ahead.
            spif.Header.status = (int)Enums.SPIFStatusDescr.Published;
            spif.Header.spif_type = (int)Enums.SpifType.simple;
            spif.Header.start_date = DateTime.Today.AddDays(-1);
            // Unlike the other SPIF tests, publish is not passed here.
            int spifID = manager.SaveSPIF(spif, personID, companyID).Header.spif_id;
            using (var cnn = new Npgsql.NpgsqlConnection(Db))
            {
                cnn.Open();
                // Links the salesman to the SPIF with an unlocked money reward of 12.345. The
                // three decimals show the wallet returns the stored value unrounded.
                var cmd = new Npgsql.NpgsqlCommand("insert into spif_salesman_details(spif_header_id, person_id, reward_type, reward_value, spif_is_locked) values (@s, @p, @t, 12.345, false)", cnn);
                cmd.Parameters.AddWithValue("s", spifID);
                cmd.Parameters.AddWithValue("p", personID);
                cmd.Parameters.AddWithValue("t", (int)Enums.SPIFRewardType.money);
                cmd.ExecuteNonQuery();
            }
            // GetMessages and GetCompetitions take no person or company, so this sign-in is what
            // ties them to the salesman.
            WebRequest.SignIn(personID, companyID);
            // Round-trip ISO 8601 timestamp ("o" format), passed as the wallet's reference time.
            string now = DateTime.Now.ToString("o");

            var message = Assert.Single(SELMELIN.Data.Data_POCOS.MyWalletMessages.GetMessages(now, false, true));

            Assert.Equal(spifID, message.ID);
            Assert.Equal(12.345m, message.RewardValue);
            Assert.False(message.IsLocked);
            // The same running SPIF is expected among the messages only, not among the
            // competitions.
            Assert.Empty(SELMELIN.Data.Data_POCOS.MyWalletCompetitions.GetCompetitions(now, false, true));
            // The id from the save is copied onto the local header so that CancelSPIF acts on the
            // saved row.
            spif.Header.spif_id = spifID;
            manager.CancelSPIF(spif.Header, personID);
            // Same reference time as before, so the cancel alone is what removes the SPIF from the
            // wallet.
            Assert.Empty(SELMELIN.Data.Data_POCOS.MyWalletMessages.GetMessages(now, false, true));
        }

        // The publish procedure publishes an approved SPIF past its start, of status Approved or still Pending
        // as its approval leaves it (whose items the active item lookup then finds), not one starting later, and
        // moves a published one past its end to pending finalization, or to closed once its finalize date has
        // passed; a copy of a SPIF is listed among the drafts.
        [Fact]
        public void PublishProcedureMovesSpifsOnAndACopyIsADraft()
        {
            int companyID = NewId(), personID = NewId();
            var manager = new SPIFundsManager(new ApplicationDbContext());
            var ids = new List<int>();
            // Each tuple is (status, start, end, finalize), the last three as day offsets from
            // now. Traced to the expected list: 70 started yesterday goes to 30; 30 ended
            // yesterday with finalize in 5 goes to 60; 30 ended two days ago with finalize
            // yesterday goes to 50; 20 started yesterday goes to 30; 20 starting in 3 days stays
            // 20.
            foreach (var h in new[] { Tuple.Create(70, -1, 5, 10), Tuple.Create(30, -9, -1, 5), Tuple.Create(30, -9, -2, -1), Tuple.Create(20, -1, 5, 10), Tuple.Create(20, 3, 10, 20) })
                ids.Add(manager.SaveSPIFHeader(new SPIFHeader { title = "S" + h.Item1, status = h.Item1, is_approved = true, start_date = DateTime.Now.AddDays(h.Item2), end_date = DateTime.Now.AddDays(h.Item3), finalize_date = DateTime.Now.AddDays(h.Item4) }, personID, companyID).spif_id);
            // A random number stands for the condition id; no condition row is made, only the item
            // row refers to it.
            int conditionID = NewId();
            using (var cnn = new Npgsql.NpgsqlConnection(Db))
            {
                cnn.Open();
                // One included item (is_excluded 0) on the first SPIF, which the procedure moves
                // on. The count check below expects exactly this one item for the condition.
                var cmd = new Npgsql.NpgsqlCommand("insert into spif_condition_item(spif_id, spif_condition_id, item_code, is_excluded) values (@s, @c, 'I1', 0)", cnn);
                cmd.Parameters.AddWithValue("s", ids[0]);
                cmd.Parameters.AddWithValue("c", conditionID);
                cmd.ExecuteNonQuery();
            }

            Assert.True(manager.ExecutePublishProcedure());

            // Headers are read back by id in insertion order, so each expected status lines up
            // with the tuple at the same index.
            Assert.Equal(new[] { 30, 60, 50, 30, 20 }, ids.Select(id => manager.GetSPIFHeader(id, companyID).status));
            // The selected SPIFRelatedItemsCount rows are searched for this condition with
            // is_included set and a count of 1; SQLExecute is disposed afterwards.
            using (var exe = new Binarytree.Data.SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                Assert.Contains(((List<SPIFRelatedItemsCount>)exe.Select<SPIFRelatedItemsCount>()), c => c.condition_id == conditionID && c.is_included && c.count == 1);
            // The copy is made after the procedure, when the first SPIF has already left status
            // 70.
            int copyID = manager.CopySpif(ids[0], companyID, personID).Header.spif_id;
            WebRequest.SignIn(personID, companyID);
            // Folder 70 holds the first header's status from before the procedure. That header has
            // moved to 30, so the copy is the only header the company still has there, and the
            // result must be exactly [copyID].
            var paging = new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode> { new Binarytree.Data.Extenders.FilterNode("70", "folder", "equals") }, sortField = "", sortOrder = "", totalPages = "0", totalRows = "0", pageIndex = "1", pageSize = "10" };
            // SearchSPIFunds returns dynamic; it is cast to a sequence of SPIFundSearch to read
            // the ids.
            dynamic drafts = new SearchEngine(new ApplicationDbContext()).SearchSPIFunds(CurrentProfile.LoginUser, paging);
            Assert.Equal(new[] { copyID }, ((IEnumerable<SPIFundSearch>)drafts).Select(s => s.spif_id));
        }

        // The API import books its token, stages the batch's values, stamps and completes the batch, each step
        // on the service's one import repository; a value is matched to the SPIF of its code and the person of its
        // employee code in that SPIF's company, and books the reward of the SPIF's scale it falls in, which the
        // person's SPIF rewards and their totals show; an unknown employee code is marked.
        [Fact]
        public void ApiImportStepsRunOneAfterAnotherOnOneService()
        {
            // NewLoyaltyMember places the person in companyID, which lets the import find him by
            // employee code within the SPIF's company.
            int companyID = NewId(), personID = NewLoyaltyMember("L" + NewId(), companyID);
            string spifCode = "S" + NewId(), employeeCode = "E" + NewId();
            var spifIDs = new List<int>();
            using (var cnn = new Npgsql.NpgsqlConnection(Db))
            {
                cnn.Open();
                // Sets the member's employee code, then inserts two SPIF headers in this company,
                // one coded spifCode and titled Imported, one coded with an O prefix. The ids are
                // read in the order returned, and the first is taken as the Imported one.
                var cmd = new Npgsql.NpgsqlCommand("update person set employee_code = @e where person_id = @p; insert into spf_spif_header(code, title, company_id, is_deleted) values (@s, 'Imported', @c, false), ('O' || @s, 'Other', @c, false) returning id", cnn);
                cmd.Parameters.AddWithValue("e", employeeCode);
                cmd.Parameters.AddWithValue("p", personID);
                cmd.Parameters.AddWithValue("s", spifCode);
                cmd.Parameters.AddWithValue("c", companyID);
                using (var reader = cmd.ExecuteReader())
                    while (reader.Read())
                        spifIDs.Add(reader.GetInt32(0));
            }
            var service = new SELMELIN.Data.Services.SPIFService(Db, "Npgsql", new ApplicationDbContext());
            // Both SPIFs get the same 0–100 scale, paying 25 for the Imported one and 99 for the
            // other. A value of 40 fits both ranges, so a booked 25 shows the value was matched by
            // SPIF code.
            foreach (int spifID in spifIDs)
                service.AddUpdateSpifRewardScale(new SELMELIN.POCOs.SpifNew.SPFRewardScale { spif_id = spifID, reward_system_id = (int)Enums.SpifRewardSystem.Scale, reward_type_id = (int)Enums.SpifRewardType.Euros, min_value = 0, max_value = 100, amount = spifID == spifIDs[0] ? 25 : 99 }, personID, companyID);
            // The token's guid also serves as the batch id that the staged values carry.
            Guid batch = service.TokenInitiation().token;
            // Two values for the Imported SPIF: 40 for the real employee code and 20 for the code
            // nobody, which no person has.
            var values = new List<SELMELIN.POCOs.SPIFNew.SPIFImportStage>
            {
                new SELMELIN.POCOs.SPIFNew.SPIFImportStage { batch_id = batch, spif_code = spifCode, entity_code = employeeCode, spif_value = 40 },
                new SELMELIN.POCOs.SPIFNew.SPIFImportStage { batch_id = batch, spif_code = spifCode, entity_code = "nobody", spif_value = 20 }
            };

            // Checked after the list is built; an empty guid would leave the staged rows without a
            // batch to find them by.
            Assert.NotEqual(Guid.Empty, batch);
            // The three steps run in this order on the same service instance, each given the same
            // list and the same 0 argument, and each must return true.
            Assert.True(service.InsertionToIntermediate(values, 0));
            Assert.True(service.UpdateIntermediate(values, 0));
            Assert.True(service.ImportBatch_ApiImport(values, 0));
            using (var cnn = new Npgsql.NpgsqlConnection(Db))
            {
                cnn.Open();
                // coalesce turns a missing error into an empty string so each row reads as
                // code:error. Ordered by entity_code, the E-prefixed code comes before nobody.
                var cmd = new Npgsql.NpgsqlCommand("select entity_code, coalesce(error_description, '') from spf_spif_import_stage where batch_id = @b order by entity_code", cnn);
                cmd.Parameters.AddWithValue("b", batch);
                var staged = new List<string>();
                using (var reader = cmd.ExecuteReader())
                    while (reader.Read())
                        staged.Add(reader.GetString(0) + ":" + reader.GetString(1));
                // The employee's row carries no error; the nobody row carries unknown person.
                Assert.Equal(new[] { employeeCode + ":", "nobody:unknown person" }, staged);
            }
            // Exactly one reward for the person: the value 40 of the Imported SPIF fell in its
            // 0–100 step and booked 25 euros.
            var reward = Assert.Single(service.getSpifViewRewards(companyID, personID));
            Assert.Equal(new object[] { spifIDs[0], "Imported", 25m, (int)Enums.SpifRewardType.Euros }, new object[] { reward.spif_id, reward.title, reward.value, reward.reward_type_id });
            // The total holds only that reward, so neither the nobody row nor the other SPIF's 99
            // adds anything.
            Assert.Equal(25m, Assert.Single(service.getSpifRewardTotals(companyID, personID)).total_value);
        }

        // The SPIF list of a folder holds the company's SPIFs of its status that are not deleted, newest
        // first, and names the folder.
        [Fact]
        public void SpifListOfAFolderHoldsTheCompanysSpifsOfItsStatus()
        {
            int companyID = NewId();
            // SearchSPIFs is given CurrentProfile.LoginUser, so this sign-in sets the company
            // whose SPIFs are listed.
            WebRequest.SignIn(NewId(), companyID);
            using (var cnn = new Npgsql.NpgsqlConnection(Db))
            {
                cnn.Open();
                // Five headers: A and B in status 10 for this company, P in status 30, D in status
                // 10 but deleted, and O in status 10 for companyID + 1. Only A and B may appear;
                // D, O and P each test one exclusion.
                var cmd = new Npgsql.NpgsqlCommand("insert into spf_spif_header(code, title, status, company_id, is_deleted) values ('A', 'First', 10, @c, false), ('B', 'Second', 10, @c, false), ('P', 'Published', 30, @c, false), ('D', 'Deleted', 10, @c, true), ('O', 'Other', 10, @c + 1, false)", cnn);
                cmd.Parameters.AddWithValue("c", companyID);
                cmd.ExecuteNonQuery();
            }
            // The folder filter is the Draft status number as a string, compared with equals.
            var paging = new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode> { new Binarytree.Data.Extenders.FilterNode(((int)Enums.SpifStatus.Draft).ToString(), "folder", "equals") }, sortField = "", sortOrder = "", totalPages = "0", totalRows = "0", pageIndex = "1", pageSize = "10" };

            dynamic list = new SELMELIN.Data.Services.SPIFService(Db, "Npgsql", new ApplicationDbContext()).SearchSPIFs(CurrentProfile.LoginUser, paging);

            Assert.NotNull(list);
            // The dynamic result exposes Folder and also enumerates as SPFHeader.
            Assert.Equal((int)Enums.SpifStatus.Draft, (int)list.Folder);
            // B was inserted after A, so newest first gives B then A.
            Assert.Equal(new[] { "B", "A" }, ((IEnumerable<SELMELIN.POCOs.SpifNew.SPFHeader>)list).Select(h => h.code));
        }

        // A new-model SPIF is saved with its user and role targets and a reward, and read back
        // with them.
        [Fact]
        public void SPIFService_SavesSpifWithTargetsAndReward()
        {
            int companyID = NewId(), personID = NewId(), userID = NewId();
            string code = "N" + NewId();
            var service = new SELMELIN.Data.Services.SPIFService(Db, "Npgsql", new ApplicationDbContext());
            // Targets are prefixed strings, u_ with a user id and r_ with a role id. The store
            // group and area lists are empty arrays, not null.
            var vm = new SELMELIN.Data.Data_POCOS.SpifNew.SpifVM
            {
                BasicInfo = new SELMELIN.POCOs.SpifNew.SPFHeader { code = code, title = "Summer", description = "Sell more", start_date = DateTime.Today, end_date = DateTime.Today.AddDays(30), finalize_date = DateTime.Today.AddDays(40), frontend_visible_end_date = DateTime.Today.AddDays(45), status = (int)Enums.SpifStatus.Draft, is_active = true },
                Rewards = new List<SELMELIN.POCOs.SpifNew.SPFReward> { new SELMELIN.POCOs.SpifNew.SPFReward { reward_system_id = (int)Enums.SpifRewardSystem.Fixed, reward_type_id = (int)Enums.SpifRewardType.Euros, reward_amount = 75m } },
                TargetUsersRolesSelected = new[] { "u_" + userID, "r_7" },
                TargetStoreGroupAreaSelected = new string[0],
                TargetAreaSelected = new string[0]
            };

            // SaveSpif returns the view model with BasicInfo.id set from the database.
            var saved = service.SaveSpif(vm, personID, companyID);

            Assert.NotNull(saved);
            int spifID = saved.BasicInfo.id;
            Assert.True(spifID > 0);
            var read = service.GetSpif(spifID);
            Assert.Equal(code, read.code);
            // company_id is never set on BasicInfo, so the company read back must come from the
            // companyID argument.
            Assert.Equal(companyID, read.company_id);
            Assert.Equal(75m, Assert.Single(service.GetRewards(spifID)).reward_amount);
            // Sorted before comparing because the order of GetTargetUserRoles is not asserted; r_7
            // sorts before the u_ entry. Targets come back with the same prefixes they were saved
            // with.
            Assert.Equal(new[] { "r_7", "u_" + userID }, service.GetTargetUserRoles(spifID, companyID).OrderBy(t => t).ToArray());
        }

        // A new-model SPIF whose save fails after its targets (no reward list) leaves no targets.
        [Fact]
        public void SPIFService_FailedSaveLeavesNoTargets()
        {
            int companyID = NewId();
            var service = new SELMELIN.Data.Services.SPIFService(Db, "Npgsql", new ApplicationDbContext());
            // Apart from the empty description, the only difference from the saving test is that
            // Rewards is never assigned.
            var vm = new SELMELIN.Data.Data_POCOS.SpifNew.SpifVM
            {
                BasicInfo = new SELMELIN.POCOs.SpifNew.SPFHeader { code = "N" + NewId(), title = "Summer", description = "", start_date = DateTime.Today, end_date = DateTime.Today.AddDays(30), finalize_date = DateTime.Today.AddDays(40), frontend_visible_end_date = DateTime.Today.AddDays(45), status = (int)Enums.SpifStatus.Draft, is_active = true },
                TargetUsersRolesSelected = new[] { "r_7" },
                TargetStoreGroupAreaSelected = new string[0],
                TargetAreaSelected = new string[0]
            };

            // The failed save is reported by a null result rather than an exception.
            Assert.Null(service.SaveSpif(vm, NewId(), companyID));
            using (var cnn = new Npgsql.NpgsqlConnection(Db))
            {
                cnn.Open();
                // Counted by company: the id is fresh, so any target row for it could only come
                // from this save.
                var cmd = new Npgsql.NpgsqlCommand("select count(*) from spf_spif_targets where company_id = @c", cnn);
                cmd.Parameters.AddWithValue("c", companyID);
                Assert.Equal(0L, (long)cmd.ExecuteScalar());
            }
        }

        // A reward type is added with its new id and then changed.
        [Fact]
        public void SPIFRewardTypeRepository_AddsAndChangesARewardType()
        {
            // The third argument names the key column, id, which Insert fills on the returned
            // object.
            var repo = new SELMELIN.Data.Repositories.SPIFNew.SPIFRewardTypeRepository(Db, "Npgsql", "id");

            // code gets a fresh random number so repeated runs do not reuse one.
            var type = repo.Insert(new SELMELIN.POCOs.SpifNew.SPFRewardType { code = NewId(), description = "Voucher", order = 3 });
            Assert.True(type.id > 0);
            type.order = 4;

            // Update returns the changed object; Find then reads the row again to show that order
            // 4 was stored.
            Assert.Equal(4, repo.Update(type).order);
            Assert.Equal(4, repo.Find(type.id).order);
        }

        // A scorecard is saved with a period, a KPI, its targets and watchers, and read back
        // whole.
        [Fact]
        public void ScorecardManagementService_SavesScorecardAndReadsItBack()
        {
            int companyID = NewId(), personID = NewId(), userID = NewId(), watcherID = NewId();
            string code = "SC" + NewId();
            // Signs in as the same person passed to SaveScorecard.
            WebRequest.SignIn(personID, companyID);
            // Built with the main connection, the FilesDb connection, each with its provider name,
            // and an EF context.
            var service = new SELMELIN.Data.Services.ScorecardManagementService(Db, "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ConnectionString, "Npgsql", new ApplicationDbContext());
            var dto = new ScorecardDTO
            {
                BasicInfo = new ScorecardManagement { code = code, title = "Sales Q1", description = "Quarter", total_score = 100, target_type_id = (int)Enums.ScorecardTargetType.Personal, status = (int)Enums.ScorecardStatus.Draft, decimal_places = 2, comment = "", incremental_factor_tooltip = "", hyper_achievement_tooltip = "", rankingParamsList = new List<RankingParametersManagement>() },
                Periods = new List<ScorecardPeriodsQuartals>
                {
                    new ScorecardPeriodsQuartals { title = "Q1", code = "Q1", description = "", comment = "", PeriodItems = new List<ScorecardPeriodItem>
                    {
                        new ScorecardPeriodItem { code = "M1", title = "January", description = "", comment = "", date_from = new DateTime(2026, 1, 1), date_to = new DateTime(2026, 1, 31) }
                    } }
                },
                Kpis = new List<ScorecardKpi>
                {
                    new ScorecardKpi { code = "K1", title = "Turnover", description = "", symbol = "EUR", color = "#ff0000", target = 1000, calculation_type_id = (int)Enums.CalculationType.Linear, incremental_type = (int)Enums.IncrementalType.Fixed, upper_point_limit = 50, ScaleItems = new List<ScorecardKpiScaleItem>() }
                },
                HyperAchRules = new List<ScorecardRules>(),
                IncrementalRules = new List<ScorecardRules>(),
                TargetUsersRolesSelected = new[] { "u_" + userID },
                WatcherUsersRolesSelected = new[] { "u_" + watcherID }
            };

            var saved = service.SaveScorecard(dto, personID, companyID);

            Assert.NotNull(saved);
            var read = service.GetScorecardById(saved.BasicInfo.id, companyID);
            Assert.Equal(code, read.BasicInfo.code);
            Assert.Equal("January", Assert.Single(Assert.Single(read.Periods).PeriodItems).title);
            var kpi = Assert.Single(read.Kpis);
            Assert.Equal("Turnover", kpi.title);
            Assert.Equal(1000m, kpi.target);
            // Targets and watchers come back together in TargetList, told apart by
            // target_watcher_type. The u_ prefix is gone and entity_id is the bare number.
            Assert.Equal(userID, Assert.Single(read.TargetList, t => t.target_watcher_type == (int)Enums.ScorecardTargetWatcher.Target).entity_id);
            Assert.Equal(watcherID, Assert.Single(read.TargetList, t => t.target_watcher_type == (int)Enums.ScorecardTargetWatcher.Watcher).entity_id);
            // The header read back is deleted through SQLExecute, and the delete must report
            // success.
            using (var exe = new Binarytree.Data.SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                Assert.True(exe.Delete(read.BasicInfo));
        }

        // A scorecard's KPI saved with no incremental type is read back with it.
        [Fact]
        public void KpiWithNoIncrementalTypeIsReadBack()
        {
            int companyID = NewId(), personID = NewId();
            WebRequest.SignIn(personID, companyID);
            var service = new SELMELIN.Data.Services.ScorecardManagementService(Db, "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ConnectionString, "Npgsql", new ApplicationDbContext());
            // incremental_type is never set on this KPI, unlike the other scorecard tests, and the
            // save must still keep the KPI.
            var saved = service.SaveScorecard(new ScorecardDTO
            {
                BasicInfo = new ScorecardManagement { code = "SC" + NewId(), title = "Sales", description = "", target_type_id = (int)Enums.ScorecardTargetType.Personal, comment = "", incremental_factor_tooltip = "", hyper_achievement_tooltip = "", rankingParamsList = new List<RankingParametersManagement>() },
                Periods = new List<ScorecardPeriodsQuartals>(),
                Kpis = new List<ScorecardKpi> { new ScorecardKpi { code = "K1", title = "Visits", description = "", symbol = "", color = "", target = 100, calculation_type_id = (int)Enums.CalculationType.Linear, ScaleItems = new List<ScorecardKpiScaleItem>() } },
                HyperAchRules = new List<ScorecardRules>(),
                IncrementalRules = new List<ScorecardRules>()
            }, personID, companyID);

            Assert.Equal("Visits", Assert.Single(service.GetScorecardById(saved.BasicInfo.id, companyID).Kpis).title);
        }

        // The scorecard preview shows a scale KPI with the scale items saved for it.
        [Fact]
        public void ScorecardPreviewReadsTheScaleItemsOfItsKpi()
        {
            int companyID = NewId(), personID = NewId();
            WebRequest.SignIn(personID, companyID);
            var service = new SELMELIN.Data.Services.ScorecardManagementService(Db, "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ConnectionString, "Npgsql", new ApplicationDbContext());
            // Builds a 50-wide scale step: item("high", 50) spans 50–100 with 5 points,
            // item("low", 0) spans 0–50 with 0 points.
            Func<string, decimal, ScorecardKpiScaleItem> item = (title, from) => new ScorecardKpiScaleItem { title = title, description = "", from_value = from, to_value = from + 50, points = from / 10 };
            var saved = service.SaveScorecard(new ScorecardDTO
            {
                BasicInfo = new ScorecardManagement { code = "SC" + NewId(), title = "Sales", description = "", target_type_id = (int)Enums.ScorecardTargetType.Personal, comment = "", incremental_factor_tooltip = "", hyper_achievement_tooltip = "", rankingParamsList = new List<RankingParametersManagement>() },
                Periods = new List<ScorecardPeriodsQuartals> { new ScorecardPeriodsQuartals { title = "Q1", code = "Q1", description = "", comment = "", PeriodItems = new List<ScorecardPeriodItem> { new ScorecardPeriodItem { code = "M1", title = "January", description = "", comment = "", date_from = new DateTime(2026, 1, 1), date_to = new DateTime(2026, 1, 31) } } } },
                Kpis = new List<ScorecardKpi> { new ScorecardKpi { code = "K1", title = "Visits", description = "", symbol = "", color = "", target = 100, calculation_type_id = (int)Enums.CalculationType.Scale, incremental_type = (int)Enums.IncrementalType.Fixed, ScaleItems = new List<ScorecardKpiScaleItem> { item("high", 50), item("low", 0) } } },
                HyperAchRules = new List<ScorecardRules>(),
                IncrementalRules = new List<ScorecardRules>()
            }, personID, companyID);

            // Period argument 0, with the person as the entity previewed.
            var preview = service.GetScorecardPreview(saved.BasicInfo.id, personID, 0, companyID);

            // Saved as high then low but expected as low then high, so the preview does not keep
            // the order of saving.
            Assert.Equal(new[] { "low", "high" }, Assert.Single(preview.Kpis).ScaleItems.Select(i => i.title).ToArray());
        }

        // As the owner and manager lists, a watcher's list and a store manager's list hold the published scorecards
        // whose first period has begun (not a draft, not one starting later), each target by its bare id with the watcher
        // type listed for, and the manager's list each scorecard of a person of his store once.
        [Fact]
        public void WatcherAndManagerListsHoldPublishedScorecardsOnce()
        {
            int companyID = NewId(), managerID = NewId(), userID = NewId(), storeID = NewId();
            WebRequest.SignIn(managerID, companyID);
            var service = new SELMELIN.Data.Services.ScorecardManagementService(Db, "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ConnectionString, "Npgsql", new ApplicationDbContext());
            // save makes a scorecard of the given status whose one period starts startDays from
            // today and runs 30 days, targets userID and is watched by the signed-in manager. It
            // returns the new id.
            Func<string, int, int, int> save = (title, status, startDays) => service.SaveScorecard(new ScorecardDTO
            {
                BasicInfo = new ScorecardManagement { code = "SC" + NewId(), title = title, description = "", target_type_id = (int)Enums.ScorecardTargetType.Personal, status = status, comment = "", incremental_factor_tooltip = "", hyper_achievement_tooltip = "", rankingParamsList = new List<RankingParametersManagement>() },
                Periods = new List<ScorecardPeriodsQuartals> { new ScorecardPeriodsQuartals { title = "Q1", code = "Q1", description = "", comment = "", PeriodItems = new List<ScorecardPeriodItem> { new ScorecardPeriodItem { code = "M1", title = "M1", description = "", comment = "", date_from = DateTime.Today.AddDays(startDays), date_to = DateTime.Today.AddDays(startDays + 30) } } } },
                Kpis = new List<ScorecardKpi>(), HyperAchRules = new List<ScorecardRules>(), IncrementalRules = new List<ScorecardRules>(),
                TargetUsersRolesSelected = new[] { "u_" + userID }, WatcherUsersRolesSelected = new[] { "u_" + managerID }
            }, managerID, companyID).BasicInfo.id;
            // First began five days ago and Second yesterday, both Staging; these two are expected
            // in each list.
            int first = save("First", (int)Enums.ScorecardStatus.Staging, -5), second = save("Second", (int)Enums.ScorecardStatus.Staging, -1);
            // A draft that has already begun; its status alone must keep it out.
            save("Draft", (int)Enums.ScorecardStatus.Draft, -5);
            // Staging but starting in five days, so its start alone must keep it out.
            save("Later", (int)Enums.ScorecardStatus.Staging, 5);
            using (var cnn = new Npgsql.NpgsqlConnection(Db))
            {
                cnn.Open();
                // Gives userID a person row named Ann Lee, shown as entity_name, and puts him and
                // the manager in the same store of the company.
                var cmd = new Npgsql.NpgsqlCommand("insert into person(person_id, first_name, last_name) values (@u, 'Ann', 'Lee'); insert into company_store_users(user_id, store_id, company_id) values (@u, @s, @c), (@m, @s, @c)", cnn);
                cmd.Parameters.AddWithValue("u", userID);
                cmd.Parameters.AddWithValue("m", managerID);
                cmd.Parameters.AddWithValue("s", storeID);
                cmd.Parameters.AddWithValue("c", companyID);
                cmd.ExecuteNonQuery();
            }
            // Each row becomes "entity_id entity_name title type", ordered by scorecard id, so
            // First precedes Second as it was saved first.
            Func<List<ScorecardListDTO>, string[]> rows = list => list.OrderBy(x => x.scorecard_id).Select(x => x.entity_id + " " + x.entity_name + " " + x.scorecard_title + " " + x.target_watcher_type).ToArray();

            // The watcher list shows both rows with type 1.
            Assert.Equal(new[] { userID + " Ann Lee First 1", userID + " Ann Lee Second 1" }, rows(service.GetScorecardListForPersonalWatchers(companyID, managerID)));
            // The manager list shows the same two rows once each with type 0, although the manager
            // is also their watcher.
            Assert.Equal(new[] { userID + " Ann Lee First 0", userID + " Ann Lee Second 0" }, rows(service.GetScorecardListForManagers(companyID, managerID)));
        }

        /// <summary>
        /// A loyalty member of the company, as the registration leaves him: his person, his
        /// loyalty code and his place in the company.
        /// </summary>
        private static int NewLoyaltyMember(string loyaltyID, int companyID)
        {
            using (var cnn = new Npgsql.NpgsqlConnection(Db))
            {
                cnn.Open();
                var cmd = new Npgsql.NpgsqlCommand("insert into person(first_name, last_name, username, email) values ('Loyal', 'Member', @u, @u) returning person_id", cnn);
                cmd.Parameters.AddWithValue("u", loyaltyID + "@example.com");
                int personID = (int)cmd.ExecuteScalar();
                // Links the person to the loyalty code, then to the company; company_people gets
                // the company id in both its companyid and company_id columns.
                cmd = new Npgsql.NpgsqlCommand("insert into loyalty_person(person_id, loyalty_code) values (@p, @l); insert into company_people(companyid, person_id, company_id) values (@c, @p, @c)", cnn);
                cmd.Parameters.AddWithValue("p", personID);
                cmd.Parameters.AddWithValue("l", loyaltyID);
                cmd.Parameters.AddWithValue("c", companyID);
                cmd.ExecuteNonQuery();
                return personID;
            }
        }

        // A member given points redeems a reward item; the pending request is listed with
        // the company details of his entry form, and the approved request withdraws its cost
        // from his account.
        [Fact]
        public void LoyaltyService_ApprovedRewardRequestWithdrawsItsPoints()
        {
            // adminID acts as the administrator for every write below.
            int companyID = NewId(), adminID = NewId();
            string loyaltyID = "L" + NewId();
            int personID = NewLoyaltyMember(loyaltyID, companyID);
            var service = new SELMELIN.Data.Services.LoyaltyService(Db, "Npgsql", new ApplicationDbContext());

            // 300 points gifted through an ad-hoc transaction; this is the first of the two
            // history entries checked at the end.
            Assert.True(service.RegisterAdhocTransaction(new SELMELIN.POCOs.Loyalty.LoyaltyAdhocTransactionRequest { loyalty_id = loyaltyID, actionType = (int)Enums.LoyaltyTransactionType.GiftPoints, points = 300, actionReason = "Welcome" }, adminID, companyID));
            // The item costs 100 points with 10 in stock.
            var item = service.AddUpdateRewardItem(new SELMELIN.POCOs.Loyalty.LoyaltyRewardItem { code = "R" + NewId(), title = "Mug", description = "", points_cost = 100m, stock_ammount = 10 }, adminID, companyID);
            // The new item must be offered for redemption before it is requested.
            Assert.Contains(service.GetAvailableRewardItemsForRedemption(companyID), i => i.reward_item_id == item.reward_item_id);
            // Submitted before the request so that the pending list can show the form's company
            // details.
            service.SubmitEntryFormByUser(new SELMELIN.POCOs.Loyalty.LoyaltyUserEntryForm { loyalty_id = loyaltyID, company_id = companyID, tin = "123456789", company_title = "Corner Shop", contact_manager = "Ann", contact_number = "555", contact_email = "shop@example.com" });
            // Two units: 2 × 100 = 200 points, within the 300 balance.
            int requestID = service.SubmitRewardRequest(item.reward_item_id, 2, loyaltyID, companyID);
            // The result is an object whose results property holds the rows, so it is read by
            // reflection; the filter is folder 0.
            object pending = service.SearchLoyaltyPendingRewardRequests(new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode> { new Binarytree.Data.Extenders.FilterNode("0", "folder", "equals") }, pageIndex = "1", pageSize = "10" }, companyID);
            var listed = Assert.Single((IEnumerable<LoyaltyRewardRequestView>)pending.GetType().GetProperty("results").GetValue(pending));
            // The five form fields are joined into one string so a single assert compares them
            // all.
            Assert.Equal("123456789 Corner Shop Ann 555 shop@example.com", listed.tin + " " + listed.company_title + " " + listed.contact_manager + " " + listed.contact_number + " " + listed.contact_email);

            // 0 is the success result, against -1 for the refused request in the next test.
            Assert.Equal(0, service.ApproveRewardRequest(requestID, adminID, companyID));

            var history = service.LoadUserTransactionsHistory(personID, companyID, 0);
            // Two entries, +300 gift and -200 redemption, which sum to 100.
            Assert.Equal(2, history.Count);
            var redemption = Assert.Single(history, t => t.transaction_type == (int)Enums.LoyaltyTransactionType.PointsRedemption);
            Assert.Equal(-200m, redemption.amount);
            Assert.Equal(100m, history.Sum(t => t.amount));
        }

        // A request the member's balance cannot cover is refused and withdraws nothing.
        [Fact]
        public void LoyaltyService_RewardRequestBeyondBalanceIsRefused()
        {
            int companyID = NewId(), adminID = NewId();
            string loyaltyID = "L" + NewId();
            int personID = NewLoyaltyMember(loyaltyID, companyID);
            var service = new SELMELIN.Data.Services.LoyaltyService(Db, "Npgsql", new ApplicationDbContext());
            // 150 points, less than the 2 × 100 = 200 the request below costs.
            service.RegisterAdhocTransaction(new SELMELIN.POCOs.Loyalty.LoyaltyAdhocTransactionRequest { loyalty_id = loyaltyID, actionType = (int)Enums.LoyaltyTransactionType.GiftPoints, points = 150, actionReason = "Welcome" }, adminID, companyID);
            var item = service.AddUpdateRewardItem(new SELMELIN.POCOs.Loyalty.LoyaltyRewardItem { code = "R" + NewId(), title = "Bike", description = "", points_cost = 100m, stock_ammount = 1 }, adminID, companyID);
            int requestID = service.SubmitRewardRequest(item.reward_item_id, 2, loyaltyID, companyID);

            // -1 reports the refusal.
            Assert.Equal(-1, service.ApproveRewardRequest(requestID, adminID, companyID));

            // Only the gift remains in the history, so nothing was withdrawn.
            Assert.Equal(150m, Assert.Single(service.LoadUserTransactionsHistory(personID, companyID, 0)).amount);
        }

        // An entry form registered and then edited by the member keeps its tax and contact details.
        [Fact]
        public void LoyaltyService_RegisteredEntryFormKeepsItsDetails()
        {
            int companyID = NewId(), personID = NewId();
            var service = new SELMELIN.Data.Services.LoyaltyService(Db, "Npgsql", new ApplicationDbContext());
            // The form is read back later by personID and companyID, given here as create_user and
            // company_id.
            var form = service.RegisterEntryFormByUser(new SELMELIN.POCOs.Loyalty.LoyaltyUserEntryForm { first_name = "Ann", last_name = "Lee", company_title = "Corner Shop", contact_number = "555", loyalty_id = "L" + personID, create_user = personID, company_id = companyID, tin = "123456789" });
            // The returned form, with the email added, is registered again as the member's edit.
            form.contact_email = "shop@example.com";
            service.RegisterEntryFormByUser(form);

            var stored = service.GetEntryFormByPersonID(personID, companyID);
            // The tax number from the first registration survives the edit that added the email.
            Assert.Equal("123456789 shop@example.com", stored.tin + " " + stored.contact_email);
        }

        // A document uploaded in another company under the same loyalty id is not pending here.
        [Fact]
        public void LoyaltyService_PendingDocumentsAreTheCompanysOwn()
        {
            int companyID = NewId();
            string loyaltyID = "L" + NewId();
            var service = new SELMELIN.Data.Services.LoyaltyService(Db, "Npgsql", new ApplicationDbContext());
            // Both documents use the same loyalty id; the second belongs to companyID + 1, which
            // cannot overflow because NewId stays below int.MaxValue.
            var own = service.InserUploadedDocument(new SELMELIN.POCOs.Loyalty.UploadedDocument { loyalty_id = loyaltyID, document_name = "a.png", document_data = new byte[] { 1 }, company_id = companyID });
            service.InserUploadedDocument(new SELMELIN.POCOs.Loyalty.UploadedDocument { loyalty_id = loyaltyID, document_name = "b.png", document_data = new byte[] { 2 }, company_id = companyID + 1 });

            // The table_id of the returned own document is the only id expected.
            Assert.Equal(new[] { own.table_id }, service.GetPendingDocumentIDsByLoyaltyID(loyaltyID, companyID));
        }

        // Pending registrations become members (a loyalty id already in use is refused, a
        // taken username is numbered), and an invoice attributed to a member's "L..." loyalty id is
        // credited to his account by the commit run.
        [Fact]
        public void PendingMemberRegisteredThenCreditedWithItsAttributedInvoice()
        {
            int companyID = NewId(), adminID = NewId();
            // Three loyalty ids: loyaltyID to register in the batch run, taken already held by a
            // member, later to register after the run. All registrations share one username.
            string loyaltyID = "L" + NewId(), taken = "L" + NewId(), later = "L" + NewId(), username = "member" + NewId();
            NewLoyaltyMember(taken, companyID);
            // register inserts a pending registration with status 0 for the given loyalty id and
            // returns its record_id.
            Func<string, int> register = code =>
            {
                using (var cnn = new Npgsql.NpgsqlConnection(Db))
                {
                    cnn.Open();
                    var cmd = new Npgsql.NpgsqlCommand("insert into loyalty_person_registration(status, loyalty_id, username, first_name, last_name, company_id, create_date) values (0, @l, @u, 'Maria', 'Pappa', @c, now()) returning record_id", cnn);
                    cmd.Parameters.AddWithValue("l", code);
                    cmd.Parameters.AddWithValue("u", username);
                    cmd.Parameters.AddWithValue("c", companyID);
                    return (int)cmd.ExecuteScalar();
                }
            };
            register(loyaltyID);
            // Both registrations are pending when RegisterPendingUsers runs; the taken one's
            // record id is kept to check its status.
            int refused = register(taken);
            var service = new SELMELIN.Data.Services.LoyaltyService(Db, "Npgsql", new ApplicationDbContext());

            service.RegisterPendingUsers();
            // Added after the batch run, so only CreateUserFromPendingLoyaltyId handles it, and by
            // then the shared username belongs to the first member.
            register(later);
            // Returns a status and a list of usernames; username + "1" is expected because the
            // plain username was taken.
            var created = service.CreateUserFromPendingLoyaltyId(later);
            int personID = service.GetPersonIDByLoyaltyID(loyaltyID, companyID);
            // Attributes 40 points for one invoice to the member's loyalty id; the included
            // document id is random.
            bool attributed = service.InsertLoyaltyResolutionForm(new SELMELIN.POCOs.Loyalty.LoyaltyPointsAttribution { batch_id = Guid.NewGuid(), loyalty_id = loyaltyID, TIN = "099999999", invoiceSerial = "INV-" + NewId(), points = 40m, includedDocuments = new List<int> { NewId() }, invoiceItems = new List<SELMELIN.POCOs.Loyalty.ResolutionFormInvoiceItem> { new SELMELIN.POCOs.Loyalty.ResolutionFormInvoiceItem { itemID = 7, itemAmount = 2 } } }, adminID, companyID);
            // The balance checked below is read after this commit run.
            service.CommitAttributions();

            Assert.True(attributed);
            var account = service.GetUserAccountInfo(personID, companyID);
            Assert.Equal(username, account.username);
            Assert.Equal(loyaltyID, account.loyalty_id);
            // The 40 attributed points are the whole balance, since nothing else was credited.
            Assert.Equal(40m, account.balance);
            Assert.Equal(SELMELIN.POCOs.Loyalty.LoyaltyPersonRegistrationStatus.Ok, created.Item1);
            Assert.Equal(username + "1", Assert.Single(created.Item2));
            Assert.True(service.GetPersonIDByLoyaltyID(later, companyID) > 0);
            using (var cnn = new Npgsql.NpgsqlConnection(Db))
            {
                cnn.Open();
                // The status is compared as boxed values, so the column must come back as Int32
                // for the Error value to equal it.
                Assert.Equal((int)SELMELIN.POCOs.Loyalty.LoyaltyPersonRegistrationStatus.Error, new Npgsql.NpgsqlCommand("select status from loyalty_person_registration where record_id = " + refused, cnn).ExecuteScalar());
            }
        }

        // A registration's status update reports that it was made.
        [Fact]
        public void RegistrationStatusUpdateReportsSuccess()
        {
            using (var cnn = new Npgsql.NpgsqlConnection(Db))
            {
                cnn.Open();
                // Inserted directly with status 100 and company 1; the update needs only the
                // record id.
                int record = (int)new Npgsql.NpgsqlCommand("insert into loyalty_person_registration(status, loyalty_id, username, company_id, create_date) values (100, 'L" + NewId() + "', 'member', 1, now()) returning record_id", cnn).ExecuteScalar();

                Assert.True(new SELMELIN.Data.Services.LoyaltyService(Db, "Npgsql", new ApplicationDbContext()).UpdateLoyaltyRegistrationStatus(record, SELMELIN.POCOs.Loyalty.LoyaltyPersonRegistrationStatus.Error, "Refused"));
            }
        }

        // Saving a KPI again makes a new current version under the same id; the history lists
        // both, the earlier one no longer current.
        [Fact]
        public void KpiManagementService_SavingAgainMakesNewVersion()
        {
            int companyID = NewId(), personID = NewId();
            WebRequest.SignIn(personID, companyID);
            var service = new SELMELIN.Data.Services.KpiManagementService(Db, "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ConnectionString, "Npgsql");
            // State New with no id makes the first save create the KPI.
            var kpi = new KpiManagement { State = BTInfra.Data.State.New, code = "K" + NewId(), title = "Turnover", description = "", symbol = "EUR", color = "", comment = "", target = 100, calculation_type_id = (int)Enums.CalculationType.Linear, incremental_type = (int)Enums.IncrementalType.Fixed };

            var first = service.SaveKpiManagement(kpi, personID, companyID);
            Assert.NotNull(first);
            int kpiID = first.id;
            // On the first version rec_no equals id.
            Assert.Equal(first.rec_no, kpiID);
            // Saved again as New, but with the same id and code and a changed title and target;
            // this is what creates version 2.
            var second = service.SaveKpiManagement(new KpiManagement { State = BTInfra.Data.State.New, id = kpiID, code = first.code, title = "Turnover net", description = "", symbol = "EUR", color = "", comment = "", target = 120, calculation_type_id = (int)Enums.CalculationType.Linear, incremental_type = (int)Enums.IncrementalType.Fixed }, personID, companyID);

            Assert.Equal(kpiID, second.id);
            Assert.Equal(2, second.version);
            // The history result's list property is read by reflection; it holds the versions
            // newest first.
            object history = service.SearchKpiManagementHistory(companyID, kpiID, new PagingQuery { pageIndex = "1", pageSize = "10" });
            var versions = (List<KpiManagement>)history.GetType().GetProperty("list").GetValue(history);
            Assert.Equal(new[] { 2, 1 }, versions.Select(v => v.version).ToArray());
            // Only the newest version keeps current_version set.
            Assert.True(versions[0].current_version);
            Assert.False(versions[1].current_version);
            Assert.Equal("Turnover net", versions[0].title);
        }

        // A service built with the main connection alone saves a KPI.
        [Fact]
        public void KpiManagementService_OfTheMainConnectionSavesAKpi()
        {
            // Built without the FilesDb connection or a context; the save must still return a
            // positive id.
            var service = new SELMELIN.Data.Services.KpiManagementService(Db, "Npgsql");
            var kpi = new KpiManagement { State = BTInfra.Data.State.New, code = "K" + NewId(), title = "Turnover", description = "", symbol = "EUR", color = "", comment = "", target = 100, calculation_type_id = (int)Enums.CalculationType.Linear, incremental_type = (int)Enums.IncrementalType.Fixed };

            Assert.True(service.SaveKpiManagement(kpi, NewId(), NewId()).id > 0);
        }

        // Values imported by the scenario's SQL land on the scorecard's KPI and period for the
        // employee whose code the query gives; a code nobody has makes the batch report it.
        [Fact]
        public void ScorecardDataImportService_ImportsValuesFromSql()
        {
            int companyID = NewId(), personID = NewId();
            string employeeCode = "E" + NewId();
            WebRequest.SignIn(personID, companyID);
            // The employee is a person of the company whose employee_code is set next; the import
            // finds him by that code.
            int employeeID = NewLoyaltyMember("L" + NewId(), companyID);
            using (var cnn = new Npgsql.NpgsqlConnection(Db))
            {
                cnn.Open();
                var cmd = new Npgsql.NpgsqlCommand("update person set employee_code = @e where person_id = @p", cnn);
                cmd.Parameters.AddWithValue("e", employeeCode);
                cmd.Parameters.AddWithValue("p", employeeID);
                cmd.ExecuteNonQuery();
            }
            var saved = ScorecardForImport(companyID, personID, new List<ScorecardKpi> { new ScorecardKpi { code = "K1", title = "Turnover", description = "", symbol = "", color = "", target = 100, calculation_type_id = (int)Enums.CalculationType.Linear, incremental_type = (int)Enums.IncrementalType.Fixed, ScaleItems = new List<ScorecardKpiScaleItem>() } }, new List<RankingParametersManagement>());
            // The ids assigned on save to the one KPI and the one period item.
            int kpiID = saved.Kpis[0].id, periodID = saved.Periods[0].PeriodItems[0].id;

            // Two rows with columns code and "Value"; the quotes keep the capital V, as PostgreSQL
            // folds unquoted names to lower case. The first code is the employee's, the second is
            // nobody.
            var result = SqlImport(saved, companyID, personID, kpiID, Enums.ScorecardDataTypeForImport.TemplateValue, "select '" + employeeCode + "' as code, 42.5 as \"Value\" union all select 'nobody', 7 as \"Value\"");

            Assert.NotNull(result);
            // One invalid row, the nobody code, sets the batch status to InvalidDataFoundError
            // although the other row was imported.
            Assert.Equal(Enums.ScorecardBatchImportScenarioExecutionStatus.InvalidDataFoundError, result.status);
            Assert.Equal(1, result.invalid_row_count);
            using (var cnn = new Npgsql.NpgsqlConnection(Db))
            {
                cnn.Open();
                // Reads the imported rows of the batch by its guid.
                var cmd = new Npgsql.NpgsqlCommand("select entity_id, entity_value, kpi_id, period_id from scn_scorecard_imported_values where batch_id = @b", cnn);
                cmd.Parameters.AddWithValue("b", result.batch_guid);
                using (var reader = cmd.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal(employeeID, reader.GetInt32(0));
                    Assert.Equal(42.5m, reader.GetDecimal(1));
                    Assert.Equal(kpiID, reader.GetInt32(2));
                    Assert.Equal(periodID, reader.GetInt32(3));
                    // No second row, so the nobody value was not imported.
                    Assert.False(reader.Read());
                }
            }
        }

        // A row of a SQL import whose value is no number is named in the result's message.
        [Fact]
        public void SqlImportRowWhoseValueIsNoNumberIsNamedInTheResult()
        {
            int companyID = NewId(), personID = NewId();
            WebRequest.SignIn(personID, companyID);
            var saved = ScorecardForImport(companyID, personID, new List<ScorecardKpi> { new ScorecardKpi { code = "K1", title = "Turnover", description = "", symbol = "", color = "", target = 100, calculation_type_id = (int)Enums.CalculationType.Linear, incremental_type = (int)Enums.IncrementalType.Fixed, ScaleItems = new List<ScorecardKpiScaleItem>() } }, new List<RankingParametersManagement>());

            // '42' is text that parses as a number, 'many' does not. The second of the two rows is
            // the one reported, and it is numbered 3.
            var result = SqlImport(saved, companyID, personID, saved.Kpis[0].id, Enums.ScorecardDataTypeForImport.TemplateValue, "select 'E1' as code, '42' as \"Value\" union all select 'E2', 'many'");

            Assert.Contains("Error in row(s): 3", result.response_msg);
        }

        // A rankings row of a SQL import is staged under the mapping name of its column.
        [Fact]
        public void SqlImportedRankingIsStagedUnderItsMappingName()
        {
            int companyID = NewId(), personID = NewId(), parameterID = NewId();
            WebRequest.SignIn(personID, companyID);
            using (var cnn = new Npgsql.NpgsqlConnection(Db))
            {
                cnn.Open();
                // A ranking parameter with mapping name General and calculation id 3, inserted
                // under a fresh id for this company; the scorecard selects it.
                new Npgsql.NpgsqlCommand($"insert into scn_ranking_parameters_management(id, title, mapping_name, calculation_id, company_id, is_deleted) values ({parameterID}, 'General', 'General', 3, {companyID}, false)", cnn).ExecuteNonQuery();
            }
            var saved = ScorecardForImport(companyID, personID, new List<ScorecardKpi>(), new List<RankingParametersManagement> { new RankingParametersManagement { id = parameterID, is_selected = true } });

            // kpiID is 0 as no KPI is involved; the query's column is named General after the
            // mapping name.
            var result = SqlImport(saved, companyID, personID, 0, Enums.ScorecardDataTypeForImport.TemplateRankings, "select 'E1' as code, 3 as \"General\"");

            using (var cnn = new Npgsql.NpgsqlConnection(Db))
            {
                cnn.Open();
                var cmd = new Npgsql.NpgsqlCommand("select string_agg(mapping_name || ':' || entity_value, ',') from scn_scorecard_imported_values_preimport_stage where batch_id = @b", cnn);
                cmd.Parameters.AddWithValue("b", result.batch_guid);
                // string_agg joins all staged rows of the batch, so a single General:3 means one
                // row with value 3.
                Assert.Equal("General:3", cmd.ExecuteScalar());
            }
        }

        // A scorecard of one period (Q1, M1) with the KPIs and ranking parameters given.
        private static ScorecardDTO ScorecardForImport(int companyID, int personID, List<ScorecardKpi> kpis, List<RankingParametersManagement> rankings)
        {
            var scorecards = new SELMELIN.Data.Services.ScorecardManagementService(Db, "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ConnectionString, "Npgsql", new ApplicationDbContext());
            // The one period is January 2026 under Q1; callers read the period item id from the
            // returned DTO.
            return scorecards.SaveScorecard(new ScorecardDTO
            {
                BasicInfo = new ScorecardManagement { code = "SC" + NewId(), title = "Sales", description = "", target_type_id = (int)Enums.ScorecardTargetType.Personal, comment = "", incremental_factor_tooltip = "", hyper_achievement_tooltip = "", rankingParamsList = rankings },
                Periods = new List<ScorecardPeriodsQuartals> { new ScorecardPeriodsQuartals { title = "Q1", code = "Q1", description = "", comment = "", PeriodItems = new List<ScorecardPeriodItem> { new ScorecardPeriodItem { code = "M1", title = "January", description = "", comment = "", date_from = new DateTime(2026, 1, 1), date_to = new DateTime(2026, 1, 31) } } } },
                Kpis = kpis, HyperAchRules = new List<ScorecardRules>(), IncrementalRules = new List<ScorecardRules>()
            }, personID, companyID);
        }

        // Imports the rows of the SQL given into the scorecard's first period, as the data type given.
        private static ScorecardBatchImportResult SqlImport(ScorecardDTO scorecard, int companyID, int personID, int kpiID, Enums.ScorecardDataTypeForImport type, string sql)
        {
            var service = new SELMELIN.Data.Services.ScorecardDataImportService(Db, "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ConnectionString, "Npgsql");
            // The SQL runs against Db itself through the PostgreSQL type, and the values go to the
            // first period item of the scorecard.
            return service.ImportBatch(new ScorecardDataImportScenario
            {
                import_origin = Enums.ScorecardDataImportOrigin.SqlImport,
                selected_scorecard_id = scorecard.BasicInfo.id,
                selected_kpi_id = kpiID,
                selected_period_id = scorecard.Periods[0].PeriodItems[0].id,
                imported_data_type = type,
                sqlimport_databasetype = Enums.DatabaseTypeCode.PostgreSQL,
                sqlimport_sqlconnectionstring = Db,
                sqlimport_sql_expression = sql
            }, companyID, personID);
        }

        // The import log grid counts a staged batch's rows without an error as succeeded, the one with an
        // error as failed.
        [Fact]
        public void ImportLogCountsTheBatchsRowsWithoutAnErrorAsSucceeded()
        {
            int companyID = NewId(), personID = NewId();
            Guid batch = Guid.NewGuid();
            var stage = new SELMELIN.Data.Repositories.ScorecardImportedValuesPreImportStageRepository(Db, "Npgsql", "id");
            // Three pre-import rows of one batch, the second with has_error; the expected 3, 2 and
            // 1 follow from that pattern.
            stage.InsertScorecardImportedValuesPreStage(new[] { false, true, false }.Select(e => new ScorecardImportedValuesPreImportStage { mtoken = batch, has_error = e, scorecard_code = "SC", kpi_code = "K1", period_code = "M1", entity_code = "E1" }).ToList(), companyID, (int)Enums.ScorecardDataImportOrigin.Api, personID);
            // batch_ids with the = mark narrows the grid to this batch.
            var paging = new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode> { new Binarytree.Data.Extenders.FilterNode { key = "batch_ids", mark = "=", value = batch.ToString() } }, sortField = "", sortOrder = "", totalPages = "0", totalRows = "0", pageIndex = "1", pageSize = "10" };

            dynamic grid = new SearchEngine(new ApplicationDbContext()).CompanyUserLog(new LoginInfo { company = companyID, person_id = personID }, paging);

            CompanyUserLogView log = Assert.Single((IEnumerable<CompanyUserLogView>)grid);
            Assert.Equal(new[] { 3, 2, 1 }, new[] { log.total_records, log.succeeded_record, log.failed_record });
            // The same paging object is reused with its filter key changed to batch_id for the
            // detail grid.
            paging.filter[0].key = "batch_id";
            dynamic detail = new SearchEngine(new ApplicationDbContext()).CompanyUserLogDetail(new LoginInfo { company = companyID, person_id = personID }, paging);
            // Each detail row's create_date must be today; the time of day is not compared.
            Assert.All((IEnumerable<CompanyUserLogDetailView>)detail, d => Assert.Equal(DateTime.Today, ((dynamic)d).create_date.Date));
        }

        // A values and targets sheet for two people, imported in the site's host (ImportScorecardValues), gives each
        // in the scorecard's preview their value, target, the points of the KPI's scale and their rank; recalculating the
        // ranking keeps the rows that an exclusion (UpdateExcludedRankings) writes.
        [Fact]
        public void ImportedValuesAndTargetsAreCalculatedAndRanked()
        {
            int companyID = NewId(), personID = NewId(), first = NewId(), second = NewId(), parameterID;
            WebRequest.SignIn(personID, companyID);
            using (var cnn = new Npgsql.NpgsqlConnection(Db))
            {
                cnn.Open();
                // A ranking parameter with calculation id 2; its id comes back from RETURNING.
                var cmd = new Npgsql.NpgsqlCommand("insert into scn_ranking_parameters_management(id, title, mapping_name, calculation_id, company_id, is_deleted) values (@i, 'General', 'General', 2, @c, false) returning id", cnn);
                cmd.Parameters.AddWithValue("i", NewId());
                cmd.Parameters.AddWithValue("c", companyID);
                parameterID = (int)cmd.ExecuteScalar();
            }
            var scorecards = new SELMELIN.Data.Services.ScorecardManagementService(Db, "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ConnectionString, "Npgsql", new ApplicationDbContext());
            // Ranking is on and the General parameter is selected. The KPI scale is Low 0–99.99
            // for 10 points and High 100–1000 for 30.
            var saved = scorecards.SaveScorecard(new ScorecardDTO
            {
                BasicInfo = new ScorecardManagement { code = "SC" + NewId(), title = "Sales", description = "", target_type_id = (int)Enums.ScorecardTargetType.Personal, ranking_calculation = true, comment = "", incremental_factor_tooltip = "", hyper_achievement_tooltip = "", rankingParamsList = new List<RankingParametersManagement> { new RankingParametersManagement { id = parameterID, is_selected = true } } },
                Periods = new List<ScorecardPeriodsQuartals> { new ScorecardPeriodsQuartals { title = "Q1", code = "Q1", description = "", comment = "", PeriodItems = new List<ScorecardPeriodItem> { new ScorecardPeriodItem { code = "M1", title = "January", description = "", comment = "", date_from = new DateTime(2026, 1, 1), date_to = new DateTime(2026, 1, 31) } } } },
                Kpis = new List<ScorecardKpi> { new ScorecardKpi { code = "K1", title = "Turnover", description = "", symbol = "", color = "", target = 100, calculation_type_id = (int)Enums.CalculationType.Scale, incremental_type = (int)Enums.IncrementalType.Fixed, ScaleItems = new List<ScorecardKpiScaleItem>
                {
                    new ScorecardKpiScaleItem { title = "Low", description = "", points = 10, from_value = 0, to_value = 99.99m },
                    new ScorecardKpiScaleItem { title = "High", description = "", points = 30, from_value = 100, to_value = 1000 }
                } } },
                HyperAchRules = new List<ScorecardRules>(),
                IncrementalRules = new List<ScorecardRules>()
            }, personID, companyID);
            int scorecardID = saved.BasicInfo.id, kpiID = saved.Kpis[0].id, periodID = saved.Periods[0].PeriodItems[0].id;
            // One header row and two people: the first at value 150 and target 120, the second at
            // 40 and 80.
            byte[] sheet = InfraTests.Sheet(new[] { "Id", "Value", "Target" }, new[] { first.ToString(), "150", "120" }, new[] { second.ToString(), "40", "80" });

            // The trailing arguments reach the lambda as v in order: scorecardID, kpiID, periodID,
            // companyID, personID, sheet.
            string response = HostedSite.Run(v =>
            {
                // The sheet is posted under the field name file, so
                // HttpContext.Current.Request.Files["file"] holds it when the service imports.
                HostedSite.Post("file", "values.xlsx", (byte[])v[5]);
                var service = new SELMELIN.Data.Services.ScorecardManagementService(Db, "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ConnectionString, "Npgsql", new ApplicationDbContext());
                return service.ImportScorecardValues((int)v[0], (int)v[1], (int)v[2], (int)Enums.ScorecardDataTypeForImport.TemplateValueTarget, (int)v[3], (int)v[4], HttpContext.Current.Request.Files["file"]).response;
            }, scorecardID, kpiID, periodID, companyID, personID, sheet);

            Assert.Equal("Success", response);
            // Joins the KPI's points (the imported value), its target, the calculated points and
            // the person's rank.
            Func<int, string> preview = entity =>
            {
                var read = scorecards.GetScorecardPreview(scorecardID, entity, periodID, companyID);
                var kpi = Assert.Single(read.Kpis);
                return kpi.points + " " + kpi.target + " " + kpi.calculated_points + " " + Assert.Single(read.Rankings).total_ranking_no;
            };
            // 150 falls in High, giving 30 points, and ranks first.
            Assert.Equal("150 120 30 1", preview(first));
            // 40 falls in Low, giving 10 points, and ranks second.
            Assert.Equal("40 80 10 2", preview(second));
            // The second person is excluded, then the period's ranking is calculated again.
            Assert.True(scorecards.UpdateExcludedRankings(scorecardID, periodID, second, companyID));
            Assert.True(scorecards.RacalculateRankingDataForScorecard(scorecardID, periodID, companyID, personID));
            // Reads all ranking rows of the scorecard with 0 as the third argument, then keeps the
            // second person's.
            var rankings = new SELMELIN.Data.Repositories.ScorecardDataRankingRepository(Db, "Npgsql", "id").GetAllScorecardDataRanking(companyID, scorecardID, 0);
            // His rows must still include ranking_parameter_id 1 and 2 besides the General
            // parameter, which sorts last because NewId is at least 100000.
            Assert.Equal(new[] { 1m, 2m, parameterID }, rankings.Where(r => r.entity_id == second).Select(r => r.ranking_parameter_id).OrderBy(r => r));
        }

        // A ranked person then excluded from the ranking (SaveRankingExclusion) is shown in the preview, once the
        // ranking is calculated again, as excluded at rank 0, and the other person at rank 1.
        [Fact]
        public void PersonExcludedAfterRankingIsRankedZeroOnRecalculation()
        {
            int companyID = NewId(), personID = NewId(), first = NewId(), second = NewId(), parameterID = NewId();
            WebRequest.SignIn(personID, companyID);
            string files = ConfigurationManager.ConnectionStrings["FilesDb"].ConnectionString;
            var scorecards = new SELMELIN.Data.Services.ScorecardManagementService(Db, "Npgsql", files, "Npgsql", new ApplicationDbContext());
            // Runs one statement on its own connection.
            Action<string> sql = text =>
            {
                using (var cnn = new Npgsql.NpgsqlConnection(Db))
                {
                    cnn.Open();
                    new Npgsql.NpgsqlCommand(text, cnn).ExecuteNonQuery();
                }
            };
            sql($"insert into scn_ranking_parameters_management(id, title, mapping_name, calculation_id, company_id, is_deleted) values ({parameterID}, 'General', 'General', 2, {companyID}, false)");
            var saved = scorecards.SaveScorecard(new ScorecardDTO
            {
                BasicInfo = new ScorecardManagement { code = "SC" + NewId(), title = "Sales", description = "", target_type_id = (int)Enums.ScorecardTargetType.Personal, ranking_calculation = true, comment = "", incremental_factor_tooltip = "", hyper_achievement_tooltip = "", rankingParamsList = new List<RankingParametersManagement> { new RankingParametersManagement { id = parameterID, is_selected = true } } },
                Periods = new List<ScorecardPeriodsQuartals> { new ScorecardPeriodsQuartals { title = "Q1", code = "Q1", description = "", comment = "", PeriodItems = new List<ScorecardPeriodItem> { new ScorecardPeriodItem { code = "M1", title = "January", description = "", comment = "", date_from = new DateTime(2026, 1, 1), date_to = new DateTime(2026, 1, 31) } } } },
                Kpis = new List<ScorecardKpi>(), HyperAchRules = new List<ScorecardRules>(), IncrementalRules = new List<ScorecardRules>()
            }, personID, companyID);
            int scorecardID = saved.BasicInfo.id, periodID = saved.Periods[0].PeriodItems[0].id;
            // Totals are written directly, 50 for the first person and 30 for the second, so the
            // first calculation ranks them 1 and 2.
            sql($"insert into scn_scorecard_total_points(scorecard_id, period_id, entity_id, total_points_with_incremental_factor, company_id, is_deleted) values ({scorecardID}, {periodID}, {first}, 50, {companyID}, false), ({scorecardID}, {periodID}, {second}, 30, {companyID}, false)");
            Assert.True(scorecards.RacalculateRankingDataForScorecard(scorecardID, periodID, companyID, personID));

            // Excludes the first person after that ranking has been made.
            Assert.True(new SELMELIN.Data.Services.RankingExclusionsManagementService(Db, "Npgsql", files, "Npgsql").SaveRankingExclusion(new ScorecardRankingExclusionDTO { scorecard_id = scorecardID, period_id = periodID, entity_id = first, excluded = true }, companyID, personID));
            // This second calculation is what applies the exclusion.
            Assert.True(scorecards.RacalculateRankingDataForScorecard(scorecardID, periodID, companyID, personID));

            Func<int, string> rank = entity =>
            {
                var ranking = Assert.Single(scorecards.GetScorecardPreview(scorecardID, entity, periodID, companyID).Rankings);
                // Rank, ranking value and excluded flag joined; the bool prints as True or False.
                return ranking.total_ranking_no + " " + ranking.ranking_value + " " + ranking.excluded;
            };
            // The excluded first person drops to rank 0 with value 0.
            Assert.Equal("0 0 True", rank(first));
            // The second person rises from rank 2 to 1 and keeps his 30.
            Assert.Equal("1 30 False", rank(second));
        }

        // A KPI scale template of the signed-in user's company is saved, read back by id and
        // then kept only as deleted.
        [Fact]
        public void ScorecardNewManager_SavesKpiScaleTemplate()
        {
            int companyID = NewId(), personID = NewId();
            WebRequest.SignIn(personID, companyID);
            var manager = new ScorecardNewManager(new ApplicationDbContext());

            // No create_user is passed; the read-back expects the signed-in personID.
            var saved = manager.AddUpdateKpiScaleTemplates(new KpiScaleTemplates { title = "Five steps", description = "0-100", comment = "", company_id = companyID });

            Assert.NotNull(saved);
            Assert.True(saved.id > 0);
            var read = manager.getKpiScaleTemplateByID(saved.id);
            Assert.Equal("Five steps", read.title);
            Assert.Equal(personID, read.create_user);
            Assert.False(read.is_deleted);
            // Deleting keeps the row: it can still be read by id and then shows is_deleted.
            Assert.True(manager.DeleteKpiScaleTemplates(read));
            Assert.True(manager.getKpiScaleTemplateByID(saved.id).is_deleted);
        }

        // A rule's price for the day is (gas oil quote + coefficient) / 1000 in dollars, and
        // that over the fixing in euros; calculating the same day again updates its archive row.
        [Fact]
        public void RalreTroManager_CalculateRuleArchivesDailyPriceOncePerDay()
        {
            int companyID = NewId(), personID = NewId(), ruleID = NewId();
            WebRequest.SignIn(personID, companyID);
            var manager = new RalreTroManager(new ApplicationDbContext());
            // Settings for the company; precision 5 is the rounding that the euro check below
            // uses.
            manager.AddUpdateRalreTroManagementSettings(new RalreTroSettings { company_id = companyID, platts_edit_time_window = 5, input_currency = "USD", results_decimal_precision = 5, admin_edit_time_window = 12 });
            // A rule period around today for the same company.
            manager.AddUpdateRalreTroRulePeriod(new RalreTroRulePeriod { code = "P" + ruleID, description = "Year", valid_from = DateTime.Today.AddDays(-30), valid_until = DateTime.Today.AddDays(30), company_id = companyID });
            // Lookup lists whose ids match the rule's fuel_id, port_id and oiler_id.
            var fuels = new List<FuelType> { new FuelType { fuel_id = 5, fuel_code = "GO" } };
            var ports = new List<Port> { new Port { port_id = 1, port_code = "PIR" } };
            var oilers = new List<Oiler> { new Oiler { oiler_id = 2, oiler_code = "OIL" } };
            var rule = new RalreTroParam { param_id = ruleID, param_code = "R" + ruleID, param_value = 12.5m, fuel_id = 5, port_id = 1, oiler_id = 2, create_date = DateTime.Today.AddDays(-1), company_id = companyID };
            // The quote for today; gas_oil is changed before the second run.
            var platt = new RalreTroDailyPlatts { platts_id = NewId(), platt_date = DateTime.Today, gas_oil = 650.25m, fixing_price = 1.1m, company_id = companyID };

            // The site reads dates day first, as the rules write them in their filters.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Saved before and restored in finally, so a failing calculation still leaves the
            // thread's culture as it was for later tests.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
            try
            {
                // The first run stores (650.25 + 12.5) / 1000 = 0.66275 dollars for today.
                manager.CalculateRule(platt, rule, fuels, ports, oilers);
                platt.gas_oil = 700m;
                // Same day and rule with 700, which must replace the earlier row rather than add
                // one.
                manager.CalculateRule(platt, rule, fuels, ports, oilers);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }

            using (var cnn = new Npgsql.NpgsqlConnection(Db))
            {
                cnn.Open();
                var cmd = new Npgsql.NpgsqlCommand("select rule_result_dollar, rule_result_euro, gas_oil_price from company_ralretro_archive where rule_id = @r", cnn);
                cmd.Parameters.AddWithValue("r", ruleID);
                using (var reader = cmd.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    // (700 + 12.5) / 1000 = 0.7125.
                    Assert.Equal(0.7125m, reader.GetDecimal(0));
                    // 0.7125 / 1.1 = 0.647727..., compared at 5 decimals as 0.64773.
                    Assert.Equal(Math.Round(0.7125m / 1.1m, 5), Math.Round(reader.GetDecimal(1), 5));
                    Assert.Equal(700m, reader.GetDecimal(2));
                    // One row for the day, so the second run updated the first.
                    Assert.False(reader.Read());
                }
            }
        }

        // A ship is saved for the signed-in user's company and listed with it; a second ship
        // with the same code is refused.
        [Fact]
        public void RalreTroManager_SavesShipAndRefusesItsCodeTwice()
        {
            int companyID = NewId(), personID = NewId();
            string code = "s" + NewId();
            WebRequest.SignIn(personID, companyID);
            var manager = new RalreTroManager(new ApplicationDbContext());

            // company_id is given explicitly; create_user comes from the sign-in.
            var saved = manager.AddUpdateShip(new Ship { ship_code = code, company_id = companyID, ship_description = "Tanker", enabled = true });

            Assert.NotNull(saved);
            Assert.True(saved.ship_id > 0);
            // The call with true and the call without it each list one ship, so the refused second
            // ship was not stored.
            var listed = Assert.Single(manager.GetCompanyShipsTypes(companyID, true));
            Assert.Equal(code, listed.ship_code);
            Assert.Equal(personID, listed.create_user);
            // Same code, so the save returns null.
            Assert.Null(manager.AddUpdateShip(new Ship { ship_code = code, company_id = companyID, ship_description = "Other", enabled = true }));
            Assert.Single(manager.GetCompanyShipsTypes(companyID));
        }

        // A rule period is checked against the latest period of its own company: one covering
        // today is saved though another company's period runs later, and one starting on the day
        // the first ends is refused.
        [Fact]
        public void RulePeriodOverlapIsCheckedWithinTheCompany()
        {
            int companyID = NewId(), otherID = NewId();
            var manager = new RalreTroManager(new ApplicationDbContext());
            WebRequest.SignIn(NewId(), otherID);
            // Saved while signed in to the other company, fifty years ahead of any period of this
            // one.
            manager.AddUpdateRalreTroRulePeriod(new RalreTroRulePeriod { code = "Later", description = "", valid_from = DateTime.Today.AddYears(50), valid_until = DateTime.Today.AddYears(51), company_id = otherID });
            // Later periods are saved while signed in to this company.
            WebRequest.SignIn(NewId(), companyID);

            manager.AddUpdateRalreTroRulePeriod(new RalreTroRulePeriod { code = "Now", description = "", valid_from = DateTime.Today.AddDays(-30), valid_until = DateTime.Today.AddDays(30), company_id = companyID });
            // Starts on the day Now ends (+30), so it shares Now's last day and is refused.
            manager.AddUpdateRalreTroRulePeriod(new RalreTroRulePeriod { code = "Overlap", description = "", valid_from = DateTime.Today.AddDays(30), valid_until = DateTime.Today.AddDays(60), company_id = companyID });

            Assert.Equal("Now", Assert.Single(manager.GetPeriodsByCompanyId(companyID)).code);
        }

        // The periods from a date before every period to a date in a middle period run from the
        // first period to that middle one; from that middle date to a date after every period,
        // from the middle one to the last.
        [Fact]
        public void RelativePeriodsFromBeforeEveryPeriodRunToThePeriodOfTheEndDate()
        {
            int companyID = NewId();
            // A start between 9000-01-01 and about 821 years later (NewId % 300000 days). Even the
            // last period ends before 9999-12-31, and the dates rarely repeat across runs.
            DateTime from = new DateTime(9000, 1, 1).AddDays(NewId() % 300000);
            var manager = new RalreTroManager(new ApplicationDbContext());
            WebRequest.SignIn(NewId(), companyID);
            // Three 10-day periods after from: P0 on days 0–9, P1 on 10–19, P2 on 20–29.
            var periods = Enumerable.Range(0, 3).Select(i => manager.AddUpdateRalreTroRulePeriod(new RalreTroRulePeriod { code = "P" + i, description = "", valid_from = from.AddDays(10 * i), valid_until = from.AddDays(10 * i + 9), company_id = companyID }).period_id).ToList();

            // From the year 1 to day 15, which lies inside P1.
            var found = manager.GetRelativePeriods("0001-01-01", from.AddDays(15).ToString("yyyy-MM-dd")).Select(p => p.period_id).ToList();

            Assert.Contains(periods[0], found);
            Assert.Contains(periods[1], found);
            Assert.DoesNotContain(periods[2], found);
            // From day 15 to 9999-12-31. Other rows may fall in that range, so the result is
            // intersected with this test's ids and must give P1 then P2 in that order.
            var toTheEnd = manager.GetRelativePeriods(from.AddDays(15).ToString("yyyy-MM-dd"), "9999-12-31").Select(p => p.period_id);
            Assert.Equal(periods.Skip(1), toTheEnd.Intersect(periods));
        }

        // The fuel price report lists the company's own rule prices per day, in dollars and
        // euros under its fuel and oiler, whatever another company archived for the same day.
        [Fact]
        public void FuelPriceReportListsTheCompanysOwnRules()
        {
            int companyID = NewId(), otherID = NewId(), id = NewId();
            // A day from 2100 on, shifted by up to 199999 days, so the report's dates are not
            // shared with other runs.
            DateTime day = new DateTime(2100, 1, 1).AddDays(NewId() % 200000);
            var manager = new RalreTroManager(new ApplicationDbContext());
            WebRequest.SignIn(NewId(), otherID);
            manager.AddUpdateRalreTroManagementSettings(new RalreTroSettings { company_id = otherID, bypass_restrictions = true });
            // The other company's rule, with codes X + id, is priced for the same day; the report
            // below must not show it.
            manager.CalculateRule(new RalreTroDailyPlatts { platt_date = day, gas_oil = 500m, fixing_price = 1m, company_id = otherID },
                new RalreTroParam { param_id = NewId(), param_code = "X" + id, param_value = 1m, fuel_id = 5, port_id = 1, oiler_id = 2, company_id = otherID },
                new List<FuelType> { new FuelType { fuel_id = 5, fuel_code = "X" + id } }, new List<Port> { new Port { port_id = 1, port_code = "X" + id } }, new List<Oiler> { new Oiler { oiler_id = 2, oiler_code = "X" + id } });
            WebRequest.SignIn(NewId(), companyID);
            manager.AddUpdateRalreTroManagementSettings(new RalreTroSettings { company_id = companyID, results_decimal_precision = 5, bypass_restrictions = true });
            // The fuel type is saved for its description; the rule keeps fuel_id 5, which the
            // fuels list maps to this saved code.
            var fuel = manager.AddUpdateFuelType(new FuelType { fuel_code = "go" + id, fuel_description = "Gas oil", company_id = companyID, enabled = true });
            var oiler = manager.AddUpdateOiler(new Oiler { oiler_code = "oil" + id, oiler_description = "Truck", company_id = companyID, enabled = true });
            var port = manager.AddUpdatePort(new Port { port_code = "pir" + id, port_description = "Piraeus", company_id = companyID, enabled = true });
            // Port and oiler ids are the ones just saved; param_value 12.5 is the coefficient
            // added to each quote.
            var rule = new RalreTroParam { param_id = id, param_code = "R" + id, param_value = 12.5m, fuel_id = 5, port_id = port.port_id, oiler_id = oiler.oiler_id, company_id = companyID };
            var fuels = new List<FuelType> { new FuelType { fuel_id = 5, fuel_code = fuel.fuel_code } };
            // First day: (648 + 12.5) / 1000 = 0.6605 dollars and 0.6605 / 1.085 = 0.608755...
            // euros.
            manager.CalculateRule(new RalreTroDailyPlatts { platt_date = day, gas_oil = 648m, fixing_price = 1.085m, company_id = companyID }, rule, fuels, new List<Port> { port }, new List<Oiler> { oiler });
            // Next day: (700 + 12.5) / 1000 = 0.7125 dollars and 0.7125 / 1.1 = 0.647727... euros.
            manager.CalculateRule(new RalreTroDailyPlatts { platt_date = day.AddDays(1), gas_oil = 700m, fixing_price = 1.1m, company_id = companyID }, rule, fuels, new List<Port> { port }, new List<Oiler> { oiler });

            var book = new C1.C1Excel.C1XLBook();
            // The report takes both dates as day/month/year strings and returns workbook bytes,
            // loaded here from memory.
            book.Load(new MemoryStream(manager.FuelPriceReport(day.ToString("dd/MM/yyyy"), day.AddDays(1).ToString("dd/MM/yyyy"))));

            var sheet = book.Sheets[0];
            // Row 0, column 2 names the port.
            Assert.Equal("pir" + id, sheet[0, 2].Value);
            // Row 1, column 2 joins the fuel description, the oiler description and the unit.
            Assert.Equal("Gas oil       Truck       $/KG", sheet[1, 2].Value);
            // Rows run newest first: row 2 is the next day, with fixing, dollar and euro at 5
            // decimals, 1.10000, 0.71250 and 0.64773.
            Assert.Equal(new object[] { day.AddDays(1).ToString("dd-MM-yyyy"), "1.10000", "0.71250", "0.64773" }, Enumerable.Range(0, 4).Select(c => sheet[2, c].Value).ToArray());
            // Row 3 is the first day: 1.08500, 0.66050 and 0.60876.
            Assert.Equal(new object[] { day.ToString("dd-MM-yyyy"), "1.08500", "0.66050", "0.60876" }, Enumerable.Range(0, 4).Select(c => sheet[3, c].Value).ToArray());
            // Column 4 has no heading, so the other company's rule adds no column.
            Assert.Null(sheet[1, 4].Value);
        }

        // The rules grid and the price archive grid show each rule's fuel by the description
        // saved for its fuel type.
        [Fact]
        public void RuleAndArchiveGridsShowTheFuelTypesDescription()
        {
            int companyID = NewId(), id = NewId();
            WebRequest.SignIn(NewId(), companyID);
            var manager = new RalreTroManager(new ApplicationDbContext());
            manager.AddUpdateRalreTroManagementSettings(new RalreTroSettings { company_id = companyID, bypass_restrictions = true });
            // Two fuel types with codes from the first letter of each description plus the id, so
            // g and f.
            var fuels = new[] { "Gas oil", "Fuel oil" }.Select(d => manager.AddUpdateFuelType(new FuelType { fuel_code = d.Substring(0, 1).ToLower() + id, fuel_description = d, company_id = companyID, enabled = true })).ToList();
            var oiler = manager.AddUpdateOiler(new Oiler { oiler_code = "oil" + id, oiler_description = "Truck", company_id = companyID, enabled = true });
            var port = manager.AddUpdatePort(new Port { port_code = "pir" + id, port_description = "Piraeus", company_id = companyID, enabled = true });
            foreach (var fuel in fuels)
            {
                // Each rule is saved with its own fuel's id and calculated for today with the full
                // fuels list, so each archive row refers to a different fuel.
                var rule = manager.AddUpdateRalreTroParam(new RalreTroParam { param_code = "r" + fuel.fuel_code, param_value = 1m, fuel_id = fuel.fuel_id, port_id = port.port_id, oiler_id = oiler.oiler_id, company_id = companyID });
                manager.CalculateRule(new RalreTroDailyPlatts { platt_date = DateTime.Today, gas_oil = 500m, fixing_price = 1m, company_id = companyID }, rule, fuels, new List<Port> { port }, new List<Oiler> { oiler });
            }
            // No filter and a page of 10; the company is fresh, so each grid holds only this
            // test's two rows.
            var paging = new PagingQuery { filter = new List<Binarytree.Data.Extenders.FilterNode>(), sortField = "", sortOrder = "", totalPages = "0", totalRows = "0", pageIndex = "1", pageSize = "10" };
            var search = new SearchEngine(new ApplicationDbContext());

            List<RalreTroParamView> rules = search.SearchRalreTroParams(CurrentProfile.LoginUser, paging);
            List<RalreTroArchiveView> archive = search.SearchPlattsArchive(CurrentProfile.LoginUser, paging);

            // Sorted before comparing because the grids' order is not asserted.
            Assert.Equal(new[] { "Fuel oil", "Gas oil" }, rules.Select(r => r.fuel_description).OrderBy(d => d));
            Assert.Equal(new[] { "Fuel oil", "Gas oil" }, archive.Select(r => r.fuel_description).OrderBy(d => d));
        }

        // The ECB's history file is read from the address set for it; each fixing's dollar
        // rate is stored for its day and the days up to the next fixing, other currencies not.
        [Fact]
        public void EcbFixingsAreStoredFromTheConfiguredFile()
        {
            // A day from year 100 on, up to 599999 days later (about 1642 years), so the stored
            // fixings' dates are not shared with other runs.
            DateTime day = new DateTime(100, 1, 1).AddDays(NewId() % 600000);
            // Two cubes, the later one first: day + 3 at 1.0426 and day at 1.0286, each also with
            // a JPY rate.
            string file = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><gesmes:Envelope xmlns:gesmes=\"http://www.gesmes.org/xml/2002-08-01\" xmlns=\"http://www.ecb.int/vocabulary/2002-08-01/eurofxref\">"
                + "<gesmes:subject>Reference rates</gesmes:subject><Cube>"
                + "<Cube time=\"" + day.AddDays(3).ToString("yyyy-MM-dd") + "\"><Cube currency=\"USD\" rate=\"1.0426\"/><Cube currency=\"JPY\" rate=\"164.15\"/></Cube>"
                + "<Cube time=\"" + day.ToString("yyyy-MM-dd") + "\"><Cube currency=\"JPY\" rate=\"162.39\"/><Cube currency=\"USD\" rate=\"1.0286\"/></Cube>"
                + "</Cube></gesmes:Envelope>";
            using (var listener = new System.Net.HttpListener())
            {
                // The configured address is served locally so that initFixings reads this file.
                string url = ConfigurationManager.AppSettings["EcbFixingsUrl"];
                // HttpListener prefixes must end in a slash, so the URL is cut just after its last
                // one.
                listener.Prefixes.Add(url.Substring(0, url.LastIndexOf('/') + 1));
                listener.Start();
                // Answers a single request with the XML, then closes the response.
                var served = System.Threading.Tasks.Task.Run(() =>
                {
                    var ctx = listener.GetContext();
                    byte[] body = System.Text.Encoding.UTF8.GetBytes(file);
                    ctx.Response.ContentType = "text/xml";
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                });

                // Fetches the configured file and stores its fixings in the main database.
                new RalreTroManager(new ApplicationDbContext()).initFixings();
                // Waits at most 5 seconds for the serving task; disposing the listener then stops
                // it.
                served.Wait(5000);
            }

            var stored = new List<Tuple<DateTime, decimal>>();
            using (var cnn = new Npgsql.NpgsqlConnection(Db))
            {
                cnn.Open();
                // Reads from the day before the first fixing to the day after the last, so any
                // extra row in that span would show.
                var cmd = new Npgsql.NpgsqlCommand("select reference_date, fixing_price from sys_euro_dollar_fixing where reference_date between @f and @t order by reference_date", cnn);
                cmd.Parameters.AddWithValue("f", day.AddDays(-1));
                cmd.Parameters.AddWithValue("t", day.AddDays(4));
                using (var reader = cmd.ExecuteReader())
                    while (reader.Read())
                        stored.Add(Tuple.Create(reader.GetDateTime(0), reader.GetDecimal(1)));
            }
            // day, day + 1 and day + 2 all carry 1.0286 until the day + 3 fixing of 1.0426.
            // Nothing is stored for day - 1, day + 4 or the JPY rates.
            Assert.Equal(new[] { Tuple.Create(day, 1.0286m), Tuple.Create(day.AddDays(1), 1.0286m), Tuple.Create(day.AddDays(2), 1.0286m), Tuple.Create(day.AddDays(3), 1.0426m) }, stored);
        }
    }
}
