/*
 * Decides whether an expense needs approval, builds its approval chain, records approvers' answers
 * and sends the matching notifications and mails. setApprovals reads the requester's role, chart
 * branch and running totals, checks the expense against the role's limits and calls
 * GenerateApprovalRequirements with a reason string. GenerateApprovalRequirements writes one
 * approval header and one Pending step per other chart role. NotifyExpenseApprovalStep moves a
 * step to Awaiting and alerts that role's people. SubmitApproval answers the Awaiting step of the
 * approver's role, then either closes the expense or notifies the next Pending step by lineOrder.
 * The other members build HTML message texts, answer role-permission questions and add or update
 * attachment rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs;
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.Entity;
using System.Data.Entity.Validation;
using System.Web;
using SELMELIN.Utilities;
using SELMELIN.Utilities.Translation;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Npgsql;
using SELMELIN.Data.DTO;



namespace SELMELIN.Data
{
    public partial class ExpenseManager
    {
        //HELPER FUNCTIONS
        public bool GenerateApprovalRequirements(ExpenseMain expense, List<ChartTitlesNode>  RequestChart, bool Sendnotifications, int company_id, int person_id, string username, string Reason, ChartTitlesNode PersonLimits)
        {
            // Rebuilds the approval records for an expense: one expense_approval header holding
            // the requester's own role limits, plus one pending expense_approval_details row for
            // every other role in RequestChart. Any exception is logged and reported as false.
            try
            {
                // a becomes the header's approvalrequired flag. Only the "notrequired" reason
                // clears it, and a false value also turns off the first-step notification further
                // down.
                bool a = true;
                if (Reason == "notrequired")
                {
                    a = false;
                }

                // The database function runs before anything is inserted, so the header and steps
                // written below are written again from scratch each time this method runs for the
                // expense.
                db.Database.ExecuteSqlCommand(" SELECT delete_expense_approvals(" + expense.expense_id + " , " + company_id + " ); ");

                // The header holds the requester's own limits and role, not an approver's.
                // approvals_current starts at zero, and SubmitApproval adds one for each recorded
                // answer.
                expense_approval r = new expense_approval();
                r.approvalrequired = a;
                r.approvals_count = 0;
                r.approvals_current = 0;
                r.expense_id = expense.expense_id;
                r.status = (int)ExpenseEnums.ApprovalStatuses.Created;
                // Dates are stored as text in the server culture's short date and time formats.
                // The result therefore depends on the culture the process runs under.
                r.create_date = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                r.last_update = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                r.last_user = username;
                r.create_user = username;
                r.reason = Reason;
                r.max_day = PersonLimits.max_day;
                r.max_month = PersonLimits.max_month;
                r.max_year = PersonLimits.max_year;
                r.mustapproved = PersonLimits.mustapproved;
                r.canoveride = PersonLimits.canoveride;
                r.cantransactover = PersonLimits.cantransactover;
                // This role_id is the requester's. The loop below skips the same id, so the
                // requester never becomes a step in their own chain.
                r.role_id = PersonLimits.id;
                r.company_id = company_id;
                this.db.expense_approval.Add(r);

                this.db.SaveChanges();

                // Recomputes the person's stored expense totals on the database side. On the path
                // through setApprovals this function has already run once before this method is
                // called.
                db.Database.ExecuteSqlCommand(" SELECT update_person_expense_values({0} , {1} , {2}  ); ", username, person_id, company_id);


                // Sorting makes the rows get inserted in chain order. Steps are still chosen later
                // by querying lineOrder, not by insert order. Example: nodes with lineOrder 3, 1,
                // 2 are written as 1, 2, 3.
                RequestChart = RequestChart.OrderBy(x => x.lineOrder).ToList();


                foreach (var Chart in RequestChart)
                {
                    // Every chart node other than the requester's becomes a step, whatever that
                    // node's mustapproved value is.
                    if (Chart.id != PersonLimits.id)
                    {
                        expense_approval_details rd = new expense_approval_details();
                        rd.approval_date = DateTime.Now;
                        rd.approval_time = DateTime.Now.TimeOfDay;
                        // Each step gets its own new GUID string as its link code.
                        rd.approval_link_code = Guid.NewGuid().ToString();
                        // Every step starts as Pending. Only NotifyExpenseApprovalStep moves a
                        // step to Awaiting, and Awaiting is the only state SubmitApproval accepts
                        // an answer for.
                        rd.approved = (int)Helpers.ApprovalResults.Pending;
                        rd.canoveride = Chart.canoveride;
                        rd.cantransactover = Chart.cantransactover;
                        rd.comments = "";
                        rd.max_day = Chart.max_day;
                        rd.max_month = Chart.max_month;
                        rd.max_year = Chart.max_year;
                        rd.mustapproved = Chart.mustapproved;
                        rd.notified = false;
                        rd.expense_id = expense.expense_id;
                        rd.role_id = Chart.id;
                        // parent copies the chart node's parent, so each step keeps its place in
                        // the role tree.
                        rd.parent_id = Chart.parent;
                        rd.viewed = false;
                        rd.viewed_date = "";
                        rd.lineOrder = Chart.lineOrder;
                        this.db.expense_approval_details.Add(rd);
                        // Each step is saved on its own. If a later save throws, the rows already
                        // saved stay written and the method returns false through the catch.
                        this.db.SaveChanges();
                    }
                }

                // With notifications on, a chain that needs approval starts at its first step.
                if (Sendnotifications && a)
                {
                    // Reads the steps back from the database and takes the lowest lineOrder. If
                    // the chart held only the requester's role, no step exists and nobody is
                    // notified.
                    var firstStep = db.expense_approval_details.Where(d => d.expense_id == expense.expense_id).OrderBy(d => d.lineOrder).FirstOrDefault();
                    if (firstStep != null)
                    {
                        // The header r supplies the expense_id and company_id that
                        // NotifyExpenseApprovalStep uses to find approvers and build the text.
                        NotifyExpenseApprovalStep(r, firstStep);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, with the username as context. Callers see
                // nothing but false.
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:GenerateApprovalRequirements", username);
                return false;
            }
        }

        /// <summary>
        /// Returns true without changing anything when the person has no role, or when their role
        /// is missing from the chart result. Otherwise it returns whatever
        /// GenerateApprovalRequirements returned.
        /// </summary>
        public bool setApprovals(ExpenseMain expense, int company_id, int person_id, string username)
        {
            try
            {
                notificationManager nM = new notificationManager(db);
                PersonManager pm = new PersonManager(db);
                // Selecting an int with FirstOrDefault gives 0 when the person has no role in this
                // company. The next check treats 0 as "no role".
                var PersonRole = db.expense_roles_people.Where(o => o.company_id == company_id && o.person_id == person_id).Select(o => o.role_id).FirstOrDefault();

                if (PersonRole != 0)
                {

                    var person_expense_sums = db.person_expense_values.Where(o => o.person_id == person_id && o.company_id == company_id).FirstOrDefault();
                    // The chart branch for the person's role is loaded as ChartTitlesNode rows.
                    // The requester's own node is then taken from it by matching id against the
                    // role.
                    var allCharts = db.Database.SqlQuery<ChartTitlesNode>("select * from expense_chart_branches(" + PersonRole + "," + company_id + ") ").ToList();
                    var PersonLimits = allCharts.Where(x => x.id == PersonRole).FirstOrDefault();
                    // Limits are compared with the approved total of the expense, not with the
                    // claimed total.
                    decimal expTotal = expense.total_approved_value;


                    // On a person's first expense the totals row is seeded with zero sums, so the
                    // limit checks later add this expense's value only once.
                    if (person_expense_sums == null)
                    {
                        // On a person's first expense, a totals row starting at zero is saved, so
                        // the month and year checks below have sums to read.
                        person_expense_sums = new person_expense_values();
                        person_expense_sums.person_id = person_id;
                        person_expense_sums.company_id = company_id;
                        person_expense_sums.current_month = DateTime.Now.Month;
                        person_expense_sums.current_year = DateTime.Now.Year;
                        person_expense_sums.last_update = DateTime.Now.ToShortDateString();
                        person_expense_sums.last_user = username;
                        person_expense_sums.month_sum = 0;
                        person_expense_sums.year_sum = 0;

                        db.person_expense_values.Add(person_expense_sums);

                        db.SaveChanges();
                    }




                    // Totals are recalculated on the database side, this expense included. The
                    // checks keep the sums read before, which this expense's value is added to.
                    db.Database.ExecuteSqlCommand(" SELECT update_person_expense_values({0} , {1} , {2}  ); ", username, person_id, company_id);


                    if (PersonLimits != null)
                    {


                        // Sums stored in an earlier month or year are reset before the comparison.
                        // Example: a row last stamped in March and read in April gets month_sum 0,
                        // while year_sum stays unless the year changed too.
                        if (person_expense_sums.current_month != DateTime.Now.Month)
                        {
                            person_expense_sums.month_sum = 0;
                            person_expense_sums.current_month = DateTime.Now.Month;
                        }

                        if (person_expense_sums.current_year != DateTime.Now.Year)
                        {
                            person_expense_sums.year_sum = 0;
                            person_expense_sums.current_year = DateTime.Now.Year;
                        }



                        // The sums are copied into locals here, and the limit checks below use
                        // these copies.
                        decimal month_sum = person_expense_sums.month_sum;

                        decimal year_sum = person_expense_sums.year_sum;

                        // Saves any month or year reset made above on the tracked totals row.
                        db.SaveChanges();


                        bool result = false;

                        //Update Expense Status



                        expense DB_Expense = db.expense.Where(q => q.expense_id == expense.expense_id & q.company_id == company_id).FirstOrDefault();
                      

                        // The expense becomes Requested before any limit check. Every branch
                        // except the last leaves it in that state while the chain runs.
                        DB_Expense.status = (int)ExpenseEnums.States.Requested;
                        DB_Expense.folder = this.getExpenseFolderFromStatus(DB_Expense.status);
                        db.SaveChanges();




                        // The checks run in order and the first one that matches sets the reason,
                        // so mustapproved beats any amount. max_day is compared with this expense
                        // alone, while month and year add the stored sums. Example: max_day 100,
                        // max_month 1000, month_sum 950, expTotal 80. 80 is not over 100, but 80 +
                        // 950 = 1030 is over 1000, so the reason is "overmaxmonth".
                        if (PersonLimits.mustapproved == true)
                        {
                            result = GenerateApprovalRequirements(expense, allCharts, true, company_id, person_id, username, "mustapproved", PersonLimits);
                            return result;
                        }
                        else if (expTotal > PersonLimits.max_day)
                        {
                            result = GenerateApprovalRequirements(expense, allCharts, true, company_id, person_id, username, "overmaxtransaction", PersonLimits);
                            return result;
                        }
                        else if ((expTotal + month_sum) > PersonLimits.max_month)
                        {
                            result = GenerateApprovalRequirements(expense, allCharts, true, company_id, person_id, username, "overmaxmonth", PersonLimits);
                            return result;
                        }
                        else if ((expTotal + year_sum) > PersonLimits.max_year)
                        {
                            result = GenerateApprovalRequirements(expense, allCharts, true, company_id, person_id, username, "overmaxyear", PersonLimits);
                            return result;
                        }
                        else
                        {
                            // Within every limit, the status is set to Not_Approved and the folder
                            // follows that status. The records are still built, but with
                            // approvalrequired false, so no approver is asked.
                            DB_Expense.status = (int)ExpenseEnums.States.Not_Approved;
                            DB_Expense.folder = this.getExpenseFolderFromStatus(DB_Expense.status);
                            db.SaveChanges();


                            // true is passed for notifications, but the "notrequired" reason turns
                            // them off inside GenerateApprovalRequirements.
                            result = GenerateApprovalRequirements(expense, allCharts, true, company_id, person_id, username, "notrequired", PersonLimits);




                            //SEND NOTIFICATION OF AUTOMATIC APPROVAL


                            CompanyManager cM = new CompanyManager(db);

                            PersonManager pManager = new PersonManager(db);

                            var db_company = cM.getCompanyByID(DB_Expense.company_id);
                            // dbp is the person the expense is filed under. Their first and last
                            // names go into the notification title and the mail subject.
                            var dbp = pManager.getPersonByUserID(DB_Expense.person_id);

                            string companyname = (db_company != null) ? db_company.name : "";
                            var img = cM.GetCompanyThumbnailByID(DB_Expense.company_id);


                            //Build the response Request
                            ExpenseApproval request = new ExpenseApproval();
                            // A response object is built here and passed to the same text builders
                            // a manual approval uses, so the requester gets the accepted message
                            // with this comment.
                            request.comments = "(Automatically Approved)";
                            request.items = new List<ExpenseItem>();
                            request.response = true;

                            var expenseHeader = this.getExpenseHeader(DB_Expense.expense_id);
                            // Both texts are built with the "en" language argument.
                            var ntext = getExpenseApprovalAcceptedNotificationText(expenseHeader, request, "en");
                            var emaintext = getExpenseApprovalAcceptedMailText(expenseHeader, request, "en");

                            // The in-app notice goes to the expense's create_user.
                            nM.CreateNewNotification(DB_Expense.create_user, "Expense Approval", ntext, "APPROVED Expense #" + expenseHeader.expense_id + " - " + dbp.first_name + " " + dbp.last_name, "Approval", 1, DB_Expense.company_id);
                            
                            // The mail address is looked up again from create_user. It is sent
                            // whatever GenerateApprovalRequirements returned.
                            SELMELIN.Data.Messaging.OldMessenger.SendGeneralNotificationMail(pm.getPersonByUserID(DB_Expense.create_user).email, emaintext, "SELMELIN - " + companyname + " : Expense #" + DB_Expense.expense_id + " - " + dbp.first_name + " " + dbp.last_name + " -  Approved", img, "en");



                            return result;


                        }






                    }
                }
                // Reached when the person has no role or their role is not in the chart result.
                // Nothing is written in that case.
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:setApprovals", username);
                return false;
            }

        }

        /// <summary>
        /// Overload that fills company, person and username from the login and discards the mail
        /// text.
        /// </summary>
        public Approval SubmitApproval(ExpenseApproval Response, LoginInfo LoginUser)
        {
            string mail = string.Empty;
            return SubmitApproval(Response, LoginUser.company, LoginUser.person_id, LoginUser.username, out mail);
        }

        /// <summary>
        /// Records an approver's answer on an expense waiting for approval (Requested). The
        /// approver answers for the waiting step of their expense role; approved amounts sent with
        /// the items replace the stored ones. A rejection closes the expense as Cancelled. An
        /// approval closes it as Approved when no step is left or the approver's role can override
        /// the rest of the chain; otherwise the next step is notified. mail gets the mail text that
        /// was sent. Returns null when the person has no waiting step on the expense, or on error.
        /// </summary>
        public Approval SubmitApproval(ExpenseApproval Response, int company_id, int person_id, string username, out string mail)
        {
            // Set before the try so the out parameter has a value on every return, including the
            // error path.
            mail = string.Empty;
            try
            {
                // A person with no role gets 0 here, and the step search below then uses role 0.
                int role_id = db.expense_roles_people.Where(o => o.company_id == company_id && o.person_id == person_id).Select(o => o.role_id).FirstOrDefault();

                expense DB_Expense = db.expense.Where(q => q.expense_id == Response.id & q.company_id == company_id).FirstOrDefault();
                expense_approval approval = db.expense_approval.Where(a => a.expense_id == Response.id && a.company_id == company_id).FirstOrDefault();
                // Only a step of the approver's role that is currently Awaiting qualifies. A later
                // step that is still Pending, or one already answered, leads to the null return
                // below, so a role cannot answer out of turn or answer twice.
                expense_approval_details step = db.expense_approval_details.Where(d => d.expense_id == Response.id && d.role_id == role_id && d.approved == (int)Helpers.ApprovalResults.Awaiting).FirstOrDefault();

                if (DB_Expense == null || approval == null || step == null || DB_Expense.status != (int)ExpenseEnums.States.Requested)
                {
                    return null;
                }

                // Approved amounts are applied only to items that belong to this expense. Ids that
                // match nothing are skipped.
                if (Response.items != null)
                {
                    foreach (ExpenseItem item in Response.items)
                    {
                        expense_item dbItem = db.expense_item.Where(i => i.expense_item_id == item.expense_item_id && i.expense_id == DB_Expense.expense_id).FirstOrDefault();
                        if (dbItem != null)
                        {
                            dbItem.expense_amount_approved = item.expense_amount_approved;
                        }
                    }
                    // Saved first so the next query reads the new amounts from the database.
                    db.SaveChanges();
                    // The total is summed in memory over accountable items only. Example:
                    // accountable items approved at 40 and 60 plus a non-accountable item at 25
                    // give a total of 100.
                    DB_Expense.total_approved_value = db.expense_item.Where(i => i.expense_id == DB_Expense.expense_id && i.is_accountable == true).ToList().Sum(i => i.expense_amount_approved);
                }

                // One response row is written per answer, keyed by expense, role and person.
                // GetUserRoleApproval reads these rows back by role.
                expense_approval_responses resp = new expense_approval_responses();
                resp.expense_id = DB_Expense.expense_id;
                resp.role_id = role_id;
                resp.person_id = person_id;
                resp.approved = Response.response;
                resp.comments = Response.comments ?? "";
                resp.approval_date = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                db.expense_approval_responses.Add(resp);

                // The step records the verdict with the same comment text as the response row.
                step.approved = Response.response ? (int)Helpers.ApprovalResults.Approved : (int)Helpers.ApprovalResults.Rejected;
                step.comments = resp.comments;
                step.approval_date = DateTime.Now;
                step.approval_time = DateTime.Now.TimeOfDay;

                approval.approvals_current = approval.approvals_current + 1;
                approval.last_update = resp.approval_date;
                approval.last_user = username;

                // The next step is the Pending row with the lowest lineOrder. The step being
                // answered was Awaiting, so it never matches this query.
                var nextStep = db.expense_approval_details.Where(d => d.expense_id == DB_Expense.expense_id && d.approved == (int)Helpers.ApprovalResults.Pending).OrderBy(d => d.lineOrder).FirstOrDefault();

                // The chain closes on a rejection, when no Pending step is left, or when the
                // answering step's role can override. Example: in a chain of three, an approval
                // from a first step with canoveride true closes the expense as Approved without
                // asking the other two.
                bool closed = !Response.response || nextStep == null || step.canoveride;
                if (closed)
                {
                    approval.status = Response.response ? (int)ExpenseEnums.ApprovalStatuses.Approved : (int)ExpenseEnums.ApprovalStatuses.Rejected;
                    // A rejection sets the expense to Cancelled, and the folder is recomputed from
                    // the new status.
                    DB_Expense.status = Response.response ? (int)expenseStatus.Approved : (int)expenseStatus.Cancelled;
                    DB_Expense.folder = this.getExpenseFolderFromStatus(DB_Expense.status);
                }
                // The response row, step, header and expense changes are saved in one call.
                db.SaveChanges();

                if (closed)
                {
                    CompanyManager cM = new CompanyManager(db);
                    PersonManager pManager = new PersonManager(db);
                    notificationManager nM = new notificationManager(db);

                    var db_company = cM.getCompanyByID(company_id);
                    string companyname = (db_company != null) ? db_company.name : "";
                    // The requester may not be found. In that case the in-app notice is still
                    // created but the mail is skipped.
                    var requestor = pManager.getPersonByUserID(DB_Expense.create_user);
                    var expenseHeader = this.getExpenseHeader(DB_Expense.expense_id);
                    string verdict = Response.response ? "Approved" : "Rejected";

                    string ntext = Response.response ? getExpenseApprovalAcceptedNotificationText(expenseHeader, Response, "en") : getExpenseApprovalRejectedNotificationText(expenseHeader, Response, "en");
                    mail = Response.response ? getExpenseApprovalAcceptedMailText(expenseHeader, Response, "en") : getExpenseApprovalRejectedMailText(expenseHeader, Response, "en");

                    nM.CreateNewNotification(DB_Expense.create_user, "Expense Approval", ntext, verdict.ToUpper() + " Expense #" + expenseHeader.expense_id + " - " + expenseHeader.title, "Approval", 1, company_id);
                    if (requestor != null)
                    {
                        SELMELIN.Data.Messaging.OldMessenger.SendGeneralNotificationMail(requestor.email, mail, "SELMELIN - " + companyname + " : Expense #" + DB_Expense.expense_id + " -  " + verdict, cM.GetCompanyThumbnailByID(company_id), "en");
                    }
                }
                else
                {
                    // When the chain goes on, the next step is moved to Awaiting, and the text
                    // sent to its approvers is returned through mail.
                    mail = NotifyExpenseApprovalStep(approval, nextStep);
                }

                // The returned Approval echoes the expense id, the response flag and the comments.
                return new Approval { id = DB_Expense.expense_id, comments = Response.comments, response = Response.response };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:SubmitApproval", username);
                return null;
            }
        }

        /// <summary>
        /// Marks a step of the chain as waiting and tells the people holding its role, in-app and
        /// by mail. Returns the text sent.
        /// </summary>
        private string NotifyExpenseApprovalStep(expense_approval approval, expense_approval_details step)
        {
            // Awaiting is the state that lets SubmitApproval accept an answer for this step. It is
            // saved before any message goes out.
            step.approved = (int)Helpers.ApprovalResults.Awaiting;
            step.notified = true;
            db.SaveChanges();

            string ntext = ExpenseApprovalNotificationText(approval);
            notificationManager nM = new notificationManager(db);

            // Everyone who holds the step's role in the company is notified. Since SubmitApproval
            // matches steps by role, any of them can answer.
            List<person> approvers = (from rp in db.expense_roles_people
                                      join p in db.person on rp.person_id equals p.person_id
                                      where rp.role_id == step.role_id && rp.company_id == approval.company_id
                                      select p).ToList();

            foreach (person approver in approvers)
            {
                nM.CreateNewNotification(approver.person_id, "Expense Approval", ntext, "Expense #" + approval.expense_id + " waits for your approval", "Approval", 1, approval.company_id);
                // The mail body is the same HTML text as the in-app notice.
                SELMELIN.Data.Messaging.OldMessenger.SendGeneralNotificationMail(approver.email, ntext, "SELMELIN: Expense #" + approval.expense_id + " - Approval required", "en");
            }

            return ntext;
        }

        /// <summary>
        /// Builds the in-app accepted text as HTML. Title and comments are HTML-encoded, and the
        /// totals are shown with two decimals and a EUR label. The translator is used only for the
        /// tab title in the link.
        /// </summary>
        public string getExpenseApprovalAcceptedNotificationText(ExpenseMain expHeader, ExpenseApproval response, string lang = "en")
        {
            ITranslator translator = TranslatorFactory.GetTranslator(0, "", "", lang, "VSEX", TranslatorType.Mixed);

            string res = "";

            res += "Expense #" + expHeader.expense_id + " '" + HttpUtility.HtmlEncode(expHeader.title) + "' has been accepted.";
            res += "<br/>";
            res += "Comments :  ";
            // The "f2" format uses the current culture's decimal separator.
            res += "Grand Total :  " + expHeader.total_expense_value.ToString("f2") + " EUR";
            res += "<br/>";
            res += "Approved Total :  " + expHeader.total_approved_value.ToString("f2") + " EUR";

            res += "<br/>";
            res += "<br/>";
            res += "Comments :  ";
            res += "'" + HttpUtility.HtmlEncode(response.comments) + "'";

            res += "<br/>";
            res += "<br/>";
            // The link calls the client-side addnewTab with a translated tab title and a path that
            // keeps the literal "@language" segment.
            res += "<br/><a  onclick=\"addnewTab('" + translator.Translate("Expense") + " #" + expHeader.expense_id + "','','@language/Expenses/ExpensePreview/" + expHeader.expense_id + "'); return true;\" style=\"cursor:pointer; display: block; color: orange;\" >Click here to view expense details</a> ";

            return res;
        }


        /// <summary>
        /// Rejected version of the in-app text: title, comments and link, without totals.
        /// </summary>
        public string getExpenseApprovalRejectedNotificationText(ExpenseMain expHeader, ExpenseApproval response, string lang = "en")
        {
            ITranslator translator = TranslatorFactory.GetTranslator(0, "", "", lang, "VSEX", TranslatorType.Mixed);

            string res = "";
            res += "Expense #" + expHeader.expense_id + " '" + HttpUtility.HtmlEncode(expHeader.title) + "' has been rejected.";
            res += "<br/>";
            res += "<br/>";
            res += "Comments :  ";
            res += "'" + HttpUtility.HtmlEncode(response.comments) + "'";

            res += "<br/>";
            res += "<br/>";
            res += "<br/><a  onclick=\"addnewTab('" + translator.Translate("Expense") + " #" + expHeader.expense_id + "','','@language/Expenses/ExpensePreview/" + expHeader.expense_id + "'); return true;\" style=\"cursor:pointer; display: block; color: orange;\" >Click here to view expense details</a> ";

            return res;
        }


        /// <summary>
        /// Mail version of the accepted text: the same totals and comments, without the in-app
        /// link.
        /// </summary>
        public string getExpenseApprovalAcceptedMailText(ExpenseMain expHeader, ExpenseApproval response, string lang = "en")
        {
            ITranslator translator = TranslatorFactory.GetTranslator(0, "", "", lang, "VRSEA", TranslatorType.Mixed);

            string result = "";

            result += "Expense #" + expHeader.expense_id + " '" + HttpUtility.HtmlEncode(expHeader.title) + "' has been accepted.";
            result += "<br/>";
            result += "Comments :  ";
            result += "<br/>";
            result += "Grand Total :  " + expHeader.total_expense_value.ToString("f2") + " EUR";
            result += "<br/>";
            result += "Approved Total :  " + expHeader.total_approved_value.ToString("f2") + " EUR";

            result += "<br/>";
            result += "<br/>";
            result += "Comments :  ";
            result += "'" + HttpUtility.HtmlEncode(response.comments) + "'";

            result += "<br/>";

            return result;

        }

        /// <summary>
        /// Mail version of the rejected text: title and encoded comments only.
        /// </summary>
        public string getExpenseApprovalRejectedMailText(ExpenseMain expHeader, ExpenseApproval response, string lang = "en")
        {
            ITranslator translator = TranslatorFactory.GetTranslator(0, "", "", lang, "VRSEA", TranslatorType.Mixed);
            string result = "";
            result += "Expense #" + expHeader.expense_id + " '" + HttpUtility.HtmlEncode(expHeader.title) + "' has been rejected.";
            result += "<br/>";
            result += "<br/>";
            result += "Comments :  ";
            result += "'" + HttpUtility.HtmlEncode(response.comments) + "'";

            result += "<br/>";

            return result;
        }

        /// <summary>
        /// When the company has no expense chart, anyone may create an expense. Otherwise the
        /// person needs a role that also appears in the company's chart.
        /// </summary>
        public bool userCanCreateExpense(LoginInfo loginUser)
        {
            try
            {
                //Check if Chart Exists
                if(!ExpenseChartExists(loginUser.company))
                {
                    return true;
                }

                //Otherwise Check
                expense_roles_people rp = db.expense_roles_people.Where(r => r.company_id == loginUser.company & r.person_id == loginUser.person_id ).FirstOrDefault();

                if (rp == null)
                {
                    return false;
                }

                // The role must have an entry in the company's chart, not just a role assignment.
                var claims = db.expense_roles_chart.Where(c => c.company_id == loginUser.company & c.role_id == rp.role_id).FirstOrDefault();

                if (claims == null)
                {
                    return false;
                }

                return true;
            }
            catch(Exception ex)
            {
                // On error, creation is refused.
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:userCanCreateExpense", "");
                return false;
            }
        }


        /// <summary>
        /// Returns the simple_approval flag of the person's chart role. It returns false when the
        /// person has no role, has no chart entry, or an error occurs.
        /// </summary>
        public bool userIsSimpleApprover(LoginInfo loginUser)
        {
            try
            {
                expense_roles_people userRole = db.expense_roles_people.Where(o => o.company_id == loginUser.company & o.person_id == loginUser.person_id).FirstOrDefault();

                if (userRole == null)
                {
                    return false;
                }


                var claims = db.expense_roles_chart.Where(o => o.company_id == loginUser.company & o.role_id == userRole.role_id).FirstOrDefault();

                if (claims == null)
                {
                    return false;
                }

                return claims.simple_approval;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:userIsSimpleApprover", loginUser.person_id.ToString());
                return false;
            }
        }


        /// <summary>
        /// Returns the preview_only flag by the same lookup. The same cases give false.
        /// </summary>
        public bool userIsOnlyPreviewer(LoginInfo loginUser)
        {
            try
            {
                expense_roles_people userRole = db.expense_roles_people.Where(o => o.company_id == loginUser.company & o.person_id == loginUser.person_id).FirstOrDefault();

                if (userRole == null)
                {
                    return false;
                }


                var claims = db.expense_roles_chart.Where(o => o.company_id == loginUser.company & o.role_id == userRole.role_id).FirstOrDefault();

                if (claims == null)
                {
                    return false;
                }

                return claims.preview_only;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:userIsSimpleApprover", loginUser.person_id.ToString());
                return false;
            }
        }


        /// <summary>
        /// Finds the stored response of the user's role for an expense. The join with expense_roles
        /// matches on both role_id and company_id, and the first role found is used.
        /// </summary>
        public expense_approval_responses GetUserRoleApproval(int expense_id, LoginInfo loginUser)
        {
            try
            {

                var requestTitles = db.expense_roles_people.Where(ct => ct.person_id == loginUser.person_id & ct.company_id ==loginUser.company).Join(db.expense_roles, ct => new { ct.role_id, ct.company_id }, t => new { t.role_id, t.company_id }, (ct, t) => t);

                var prsTitle = requestTitles.FirstOrDefault();

                if (prsTitle == null)
                {
                    return null;
                }

                // The response is matched by role, not by person, so an answer given by another
                // holder of the same role is returned too.
                return db.expense_approval_responses.Where(resp => resp.expense_id == expense_id && resp.role_id == prsTitle.role_id).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:GetUserTitleApproval", "");
                return null;
            }
        }



        /// <summary>
        /// Builds the HTML request text from the expense row. If the row is missing or any step
        /// throws, the error is logged and "" is returned, so the caller still sends its notice
        /// with an empty body.
        /// </summary>
        private string ExpenseApprovalNotificationText(expense_approval Request, string lang = "en")
        {
            try
            {
                string ntext = "";

                var expHeader = db.expense.Where(o => o.expense_id == Request.expense_id).FirstOrDefault();
                ITranslator translator = TranslatorFactory.GetTranslator(0, "", "", lang, "VRSEA", TranslatorType.Mixed);

                ntext += "You approval is required for the following expense";
                ntext += "<br/><br/>";
                ntext += "Expense #: " + Request.expense_id;
                ntext += "<br/>Title: " + HttpUtility.HtmlEncode(expHeader.title);
                ntext += "<br/>Target cost: " + expHeader.total_expense_value.ToString("f2") + " EUR";
                ntext += "<br/>Start date: " + expHeader.startdate.ToShortDateString();
                ntext += "<br/>End date: " + expHeader.enddate.ToShortDateString();
                ntext += "<br/>Comments: " + HttpUtility.HtmlEncode(expHeader.comments);
                // The link opens the approval page for the expense in a new client tab.
                ntext += "<br/><a  onclick=\"addnewTab('" + translator.Translate("ExpenseApproval") + " #" + Request.expense_id + "','','@language/Expenses/ExpenseRequestApproval/" + Request.expense_id + "'); return true;\" style=\"cursor:pointer; display: block; color: orange;\" >Click here to view details and approve.</a> ";


                return ntext;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:ExpenseApprovalNotificationText", "");
                return "";
            }
        }






        //FILES


        public expense_attachment addExpenseAttachment(int expenseItemID, expense_file upFile, LoginInfo loginUser)
        {
            try
            {


                // Copies the uploaded file's id, name, extension, urlcode and version onto a new
                // active attachment row for the item. On error the result is null.
                expense_attachment attachment = new expense_attachment();
                
                attachment.active = true;
                attachment.expense_item_id = expenseItemID;
                attachment.company_id = loginUser.company;
                attachment.file_id = upFile.file_id;
                attachment.create_user = loginUser.username;
                attachment.last_user = loginUser.username;
                attachment.filename = upFile.filename;
                attachment.extension = upFile.extension;
                attachment.urlcode = upFile.urlcode;
                attachment.version = upFile.version;
                attachment.create_date = DateTime.Now;
                attachment.create_time = DateTime.Now.TimeOfDay;
                attachment.last_update = DateTime.Now;
                attachment.last_time = DateTime.Now.TimeOfDay;

                this.db.expense_attachment.Add(attachment);
                this.db.SaveChanges();

                return attachment;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:addExpenseAttachment", "");
                return null;
            }
        }

        public expense_attachment updateExpenseAttachment(int expenseItemID, expense_file upFile, string urlcode, LoginInfo loginUser)
        {
            try
            {
                //Find if exists


                expense_attachment attachment = db.expense_attachment.Where(cca => cca.company_id == loginUser.company && cca.expense_item_id == expenseItemID && cca.urlcode == urlcode).FirstOrDefault();                


                attachment.active = true;
                attachment.expense_item_id = expenseItemID;
                attachment.company_id = loginUser.company;
                attachment.file_id = upFile.file_id;
                attachment.last_user = loginUser.username;
                attachment.filename = upFile.filename;
                attachment.extension = upFile.extension;
                // The stored urlcode is replaced with the file's code, so later lookups of this
                // attachment must use the new code.
                attachment.urlcode = upFile.urlcode;
                attachment.version = upFile.version;
                attachment.last_update = DateTime.Now;
                attachment.last_time = DateTime.Now.TimeOfDay;

                this.db.SaveChanges();

                return attachment;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:updateExpenseAttachment", "");
                return null;
            }
        }

    }
}
