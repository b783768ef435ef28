/*
 * Runs the approval chain of a quote request and the scheduled moves of requests between folders.
 * setApprovals finds the submitter's title, loads that title's chart branch and the person's
 * running month and year totals, and picks a reason by comparing the target cost with the title's
 * limits. It hands the chart to GenerateApprovalRequirements, which writes one approval header
 * plus one detail row per chart step and notifies the first step. SubmitApproval then records each
 * answer and either closes the chain or calls NotifyApprovalStep for the next pending step by
 * lineOrder. The scheduler methods publish or archive requests by their date window, and the
 * mobile methods read the same tables by title and folder; everything goes through one shared
 * ApplicationDbContext.
 */
using System;
using SELMELIN.Utilities;
using SELMELIN.POCOs;
using SELMELIN.Data.Mobile.Objects;
using System.Data;
using System.Data.Entity;
using Newtonsoft.Json.Linq;
using SELMELIN.Data;
using SELMELIN.Data.Entity;
using System.Data.SqlClient;
using System.Net;
using System.Linq.Dynamic;
using Newtonsoft.Json;
using System.Linq;
using Microsoft.AspNet.Identity;
using System.Collections.Generic;
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.Messaging;

namespace SELMELIN.Data
{
	public partial class ApprovalsManager
	{
        /// <summary>
        /// Every query, insert and SaveChanges in the class uses this context, and the
        /// CompanyManager, notificationManager and QuoteRequestManager objects created here are
        /// given the same instance.
        /// </summary>
        private ApplicationDbContext db { get; set; }

        /// <summary>
        /// The caller supplies the context; the class only stores it and does not create one of its
        /// own.
        /// </summary>
        public ApprovalsManager(ApplicationDbContext dbCtx)
        {
            db = dbCtx;
        }


        /// <summary>
        /// Rebuilds the approval records of one request. It first runs delete_approvals, then saves
        /// a header holding the submitter's limits, runs update_person_request_values, and adds one
        /// detail per chart node except the submitter's own. With notifications and approvals both
        /// on, it then notifies the step with the lowest lineOrder. It returns true on success, or
        /// false after logging; setApprovals always passes true for Sendnotifications, so there the
        /// reason alone decides whether anyone is notified.
        /// </summary>
        public bool GenerateApprovalRequirements(QuoteRequest request,  List<ChartTitlesNode> RequestChart, bool Sendnotifications, LoginInfo LoginUser , String Reason ,  ChartTitlesNode PersonLimits)
        {
            try
            {
                bool ApprovalsRequired = true;
                // Only the exact string "notrequired" turns the flag off; any other reason, null
                // included, keeps approvalrequired true, and the mobile queries later list only
                // headers with that flag set.
                if (Reason == "notrequired")
                {
                    ApprovalsRequired = false;
                }

                // delete_approvals runs for this quote and company before the new header and
                // details are inserted; its returned count in CT is never read.
                int CT = db.Database.ExecuteSqlCommand( " SELECT delete_approvals(" + request.quote_id + " , " + LoginUser.company + " ); ");
                //generate approval requirements container
                quote_request_approval approval_req = new quote_request_approval();
                approval_req.approvalrequired = ApprovalsRequired;
                approval_req.approvals_count = 0;
                approval_req.approvals_current = 0;
                approval_req.quote_id = request.quote_id;
                approval_req.status = 1;
                // Both timestamps are stored as text from the server's local clock, so their
                // format follows the current culture's short date and time patterns.
                approval_req.create_date = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                approval_req.last_update = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                approval_req.last_user = LoginUser.username;
                approval_req.create_user = LoginUser.username;

                approval_req.reason = Reason;
                // The header keeps the submitter's title limits and flags as they stood when the
                // reason was chosen.
                approval_req.max_day = PersonLimits.max_day;
                approval_req.max_month = PersonLimits.max_month;
                approval_req.max_year = PersonLimits.max_year;
                approval_req.mustapproved = PersonLimits.mustapproved;
                approval_req.canoveride = PersonLimits.canoveride;
                approval_req.cantransactover = PersonLimits.cantransactover;
                approval_req.title_id= PersonLimits.id;
                approval_req.company_id = LoginUser.company;

                // The header is saved here, before the raw SQL call below, because
                // ExecuteSqlCommand goes straight to the database and does not write tracked but
                // unsaved entities.
                db.quote_request_approval.Add(approval_req);
                db.SaveChanges();

                // The {0}..{2} placeholders pass username, person_id and company as SQL
                // parameters; the returned count in CT1 is not used.
                int CT1 = db.Database.ExecuteSqlCommand(" SELECT update_person_request_values({0} , {1} , {2}  ); ", LoginUser.username, LoginUser.person_id, LoginUser.company);




                //generate approval details.

                RequestChart = RequestChart.OrderBy(x => x.lineOrder).ToList();

                // Nodes are handled in lineOrder order, and each detail is saved on its own; if
                // one save throws, the header and the details saved before it stay in the database
                // and the method returns false.
                foreach (ChartTitlesNode item in RequestChart)
                {
                    // The node whose id is the submitter's own title gets no detail, so the
                    // submitter is never asked to approve their own request.
                    if (item.id != PersonLimits.id) //gia na min tsekarei pali o current user tis egrisis
                    {
                        quote_request_approval_details apprdetail = new quote_request_approval_details();

                        // These creation-time values are overwritten by SubmitApproval with the
                        // real answer time.
                        apprdetail.approval_date = DateTime.Now;
                        apprdetail.approval_time = DateTime.Now.TimeOfDay;
                        // Each detail gets a fresh GUID string; nothing in this class reads it
                        // back.
                        apprdetail.approval_link_code = Guid.NewGuid().ToString();
                        // Every step starts as Pending; only NotifyApprovalStep moves a step to
                        // Awaiting, and SubmitApproval looks for the lowest Pending lineOrder to
                        // find the next step.
                        apprdetail.approved = (int)DTO.Helpers.ApprovalResults.Pending; //not yet
                        apprdetail.canoveride = item.canoveride;
                        apprdetail.cantransactover = item.cantransactover;
                        apprdetail.comments = "";
                        apprdetail.max_day = item.max_day;
                        apprdetail.max_month = item.max_month;
                        apprdetail.max_year = item.max_year;
                        apprdetail.mustapproved = item.mustapproved;
                        apprdetail.notified = false;
                        apprdetail.quote_id = request.quote_id;
                        apprdetail.title_id = item.id;
                        apprdetail.parent_id = item.parent;
                        apprdetail.viewed = false;
                        apprdetail.viewed_date = "";
                        // lineOrder fixes the notification order. Example: nodes with lineOrder 1
                        // (submitter), 2 and 3 give details 2 and 3, and step 2 is asked first.
                        apprdetail.lineOrder = item.lineOrder;

                        db.quote_request_approval_details.Add(apprdetail);
                        db.SaveChanges();
                    }
                }                

                // with notifications on, a chain that needs approval starts at its first step
                if (Sendnotifications && ApprovalsRequired)
                {
                    // Reads the saved details back and takes the lowest lineOrder; the result is
                    // null when the chart held only the submitter's own node.
                    quote_request_approval_details firstStep = db.quote_request_approval_details.Where(d => d.quote_id == request.quote_id).OrderBy(d => d.lineOrder).FirstOrDefault();
                    // With no detail, no one is notified and the method still returns true.
                    if (firstStep != null)
                    {
                        NotifyApprovalStep(approval_req, firstStep);
                    }
                }

                return true;
            }
            catch (Exception err)
            {
                // The message is logged with the acting username; setApprovals returns this false
                // unchanged to its caller.
                ErrorHandler.ErrorLog(err.Message, "Data:ApprovalsManager:GenerateApprovalRequirements", LoginUser.username);
				return false;
            }
        }



        /// <summary>
        /// Decides whether a submitted request needs approval. A person without a title, or whose
        /// title is missing from its own chart branch, gets true with no approval records written.
        /// Otherwise the month and year totals are rolled over, mustapproved is checked first, then
        /// the target cost against the day, month and year limits; the first match becomes the
        /// reason. When nothing matches, records are still written with "notrequired" and the
        /// request moves to status 4.
        /// </summary>
        public bool setApprovals(QuoteRequest request, LoginInfo LoginUser)
        {
            try
            {
                //find the user title so we can get hier deatils.
                int PersonTitle = db.company_titles_people.Where(o => o.company == LoginUser.company && o.person_id == LoginUser.person_id).Select(o=>o.title_id).FirstOrDefault();
                 
               
                // FirstOrDefault on the int column yields 0 when the person has no title row, and
                // 0 sends the method straight to the final return true.
                if (PersonTitle != 0)//title found, we need to check a) if there are limits and b) need to get approval for this request doing thing step by step!.
                {
                    //get person values
                    person_request_values person_vals = db.person_request_values.Where(o => o.person_id == LoginUser.person_id && o.company_id == LoginUser.company).FirstOrDefault();
                  
                    // The person's own node is picked from this list next, and the whole list
                    // becomes the approval chain handed to GenerateApprovalRequirements.
                    List<ChartTitlesNode> PersonChart = db.Database.SqlQuery<ChartTitlesNode>("select * from chart_branches(" + PersonTitle + "," + LoginUser.company + ") ").ToList();
                    ChartTitlesNode CT = PersonChart.Where(x => x.id == PersonTitle).FirstOrDefault();
                    CompanyManager CMan = new CompanyManager(db);

                    string fromLanguage = ".";
                    // The parsed target cost feeds all three limit checks below.
                    decimal targetCost = SELMELIN.Utilities.languagefunctions.parseDecimal(request.target_cost_total, fromLanguage);

                    // The person's first request in this company creates a totals row at zero for
                    // the current month and year; it is saved at once so later reads find it.
                    if (person_vals == null) //if no person vals found then make new record.
                    {
                        person_vals = new person_request_values();
                        person_vals.person_id = LoginUser.person_id;
                        person_vals.company_id = LoginUser.company;
                        person_vals.current_month = DateTime.Now.Month;
                        person_vals.current_year = DateTime.Now.Year;
                        person_vals.last_update = DateTime.Now.ToShortDateString();
                        person_vals.last_user = LoginUser.username;
                        person_vals.month_sum = 0;
                        person_vals.year_sum = 0;

                        db.person_request_values.Add(person_vals);
                        db.SaveChanges();
                    }


                    // When the title is absent from its own chart branch, nothing below runs and
                    // the method returns true with no approval records.
                    if (CT != null)
                    {
                        // now check if current month has changed. since we need to keep accurate records
                        if (person_vals.current_month != DateTime.Now.Month) { person_vals.month_sum = 0; person_vals.current_month = DateTime.Now.Month;  }
                        // The line above zeroes month_sum when the stored month differs from the
                        // current one, and this line does the same for year_sum. Example: stored
                        // month 3 with a month_sum of 900, now month 4, gives month_sum 0 and
                        // month 4.
                        if (person_vals.current_year != DateTime.Now.Year) { person_vals.year_sum = 0; person_vals.current_year = DateTime.Now.Year;  }
                        //save the bastards .
                      
                            decimal monthSum = person_vals.month_sum;
                            // The sums are read after the rollover, so the first request of a new
                            // month or year is checked against zero.
                            decimal yearSum = person_vals.year_sum;
                            
                        
                               // Saves only the rollover; this method never adds targetCost to
                               // month_sum or year_sum itself.
                               db.SaveChanges();



                        // mustapproved is checked before any cost, so such a title always goes
                        // through the chain whatever the amount.
                        if (CT.mustapproved) //always approval needed.
                        {
                            return GenerateApprovalRequirements(request, PersonChart, true, LoginUser, "mustapproved", CT);
                        }
                        else
                        {
                            //now check  against the cost.
                            if (targetCost > CT.max_day)
                            {
                                // max_day is compared against this one request's cost. The checks
                                // run in order and use a strict >, so a cost equal to a limit
                                // passes. Example: max_day 1000, max_month 5000, monthSum 4500,
                                // targetCost 800: 800 is not over 1000, but 800+4500=5300 is over
                                // 5000, so the reason is "overmaxmonth".
                                return GenerateApprovalRequirements(request, PersonChart, true, LoginUser, "overmaxtransaction", CT);
                            }
                            else if (targetCost + monthSum > CT.max_month)
                            {
                                return GenerateApprovalRequirements(request, PersonChart, true, LoginUser, "overmaxmonth", CT);
                            }
                            else if (targetCost + yearSum > CT.max_year)
                            {
                                return GenerateApprovalRequirements(request, PersonChart, true, LoginUser, "overmaxyear", CT);
                            }
                            else //dont need approval, proceed with submission
                            {
                                // The header and details are written even here, with
                                // approvalrequired false, so no step is notified although true is
                                // passed for notifications.
                                bool Sresult = GenerateApprovalRequirements(request, PersonChart, true, LoginUser, "notrequired", CT);


                                if (Sresult)
                                {
                                    //update requst status
                                    quote_request rq = db.quote_request.Where(q => q.quote_id == request.quote_id & q.company_id == LoginUser.company).FirstOrDefault();
                                    // Status 4 is set only on this no-approval path; on the
                                    // approval paths the request status is left as it was.
                                    rq.status = 4; //approvals finished - ready for publish

                                    db.SaveChanges();
                                }

                                return Sresult;
                            }

                        }
                    }
                }

                // Reached when the person has no title or their node is missing from the chart, so
                // the caller cannot tell these cases from a successful run.
                return true; 

            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:ApprovalsManager:setApprovals", LoginUser.username);
                return false;
            }
        }



        /// <summary>
        /// Takes company, person and username from the login and drops the mail text returned by
        /// the full overload.
        /// </summary>
        public Approval SubmitApproval(Approval Response, LoginInfo LoginUser)
        {            
            string u = string.Empty;
            return SubmitApproval(Response, LoginUser.company, LoginUser.person_id, LoginUser.username, out u);
        }


        /// <summary>
        /// Records an approver's answer on a request waiting for approval (status 3), for the
        /// waiting step of the approver's title. A rejection cancels the request (status and folder
        /// 50). An approval finishes the approvals (status 4, ready for publish) when no step is
        /// left or the approver's title can override the rest of the chain; otherwise the next
        /// step is notified. mail gets the mail text that was sent. Returns null when the person
        /// has no waiting step on the request, or on error.
        /// </summary>
        public Approval SubmitApproval(Approval Response, int company, int person_id, string username, out string mail)
        {
            // mail stays empty on every path that returns null.
            mail = string.Empty;
            try
            {
                // title_id is 0 when the person holds no title in the company.
                int title_id = db.company_titles_people.Where(o => o.company == company && o.person_id == person_id).Select(o => o.title_id).FirstOrDefault();

                quote_request rq = db.quote_request.Where(q => q.quote_id == Response.id & q.company_id == company).FirstOrDefault();
                quote_request_approval approval = db.quote_request_approval.Where(a => a.quote_id == Response.id && a.company_id == company).FirstOrDefault();
                // Only a step of the person's title marked Awaiting qualifies, so a person can
                // answer only after NotifyApprovalStep reached their step; a second answer finds
                // no Awaiting step and gets null.
                quote_request_approval_details step = db.quote_request_approval_details.Where(d => d.quote_id == Response.id && d.title_id == title_id && d.approved == (int)DTO.Helpers.ApprovalResults.Awaiting).FirstOrDefault();

                // All four must hold: request, header and waiting step exist, and the request is
                // still at status 3.
                if (rq == null || approval == null || step == null || rq.status != 3)
                {
                    return null;
                }

                // Response rows record who answered; GetUserTitleApproval and the mobile folder
                // filters read them back.
                quote_request_approval_responses resp = new quote_request_approval_responses();
                resp.quote_id = rq.quote_id;
                resp.title_id = title_id;
                resp.person_id = person_id;
                resp.approved = Response.response;
                // A null comment is stored as an empty string in both the response and the step.
                resp.comments = Response.comments ?? "";
                resp.approval_date = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                db.quote_request_approval_responses.Add(resp);

                step.approved = Response.response ? (int)DTO.Helpers.ApprovalResults.Approved : (int)DTO.Helpers.ApprovalResults.Rejected; //answered: approved or rejected
                step.comments = resp.comments;
                step.approval_date = DateTime.Now;
                step.approval_time = DateTime.Now.TimeOfDay;

                // approvals_current counts every answer, rejections included.
                approval.approvals_current = approval.approvals_current + 1;
                approval.last_update = resp.approval_date;
                approval.last_user = username;

                // The answered step was Awaiting, not Pending, in the database, so this query
                // cannot return it; it finds the lowest lineOrder step still Pending.
                quote_request_approval_details nextStep = db.quote_request_approval_details.Where(d => d.quote_id == rq.quote_id && d.approved == (int)DTO.Helpers.ApprovalResults.Pending).OrderBy(d => d.lineOrder).FirstOrDefault();

                // The chain closes on a rejection, when no Pending step is left, or when the
                // answering step has canoveride. Example: steps 2, 3 and 4; step 2 approves with
                // canoveride set, so the request goes to status 4 and steps 3 and 4 stay Pending
                // and are never notified.
                bool closed = !Response.response || nextStep == null || step.canoveride;
                if (closed)
                {
                    // The header gets status 2 after an approval and 3 after a rejection.
                    approval.status = Response.response ? 2 : 3;
                    rq.status = Response.response ? 4 : 50;   //approvals finished - ready for publish, or cancelled
                    if (!Response.response)
                    {
                        rq.folder = 50;
                    }
                }
                // One save stores the response, step, header and request together before any
                // notification; if a notification below throws, the catch returns null although
                // the answer is already stored.
                db.SaveChanges();

                if (closed)
                {
                    if (!Response.response)
                    {
                        // Runs only on rejection, with the company id as its sole argument; the
                        // returned count is ignored.
                        db.Database.ExecuteSqlCommand(" SELECT update_person_request_values_cancel({0}); ", company);
                    }

                    notificationManager notMan = new notificationManager(db);
                    // The requestor is matched by username against create_user; when no person
                    // matches, the mail text is still built and returned but nothing is sent.
                    person requestor = db.person.Where(p => p.username == rq.create_user).FirstOrDefault();
                    string verdict = Response.response ? "approved" : "rejected";

                    // Description and comments are HTML-encoded in the mail body, while the
                    // notification title on the next call uses the raw description.
                    mail = "Your quote request #" + rq.quote_id + ": '" + WebUtility.HtmlEncode(rq.quote_descr) + "' has been " + verdict + ".";
                    mail += "<br/><br/>" + "Comments: '" + WebUtility.HtmlEncode(resp.comments) + "'";

                    if (requestor != null)
                    {
                        notMan.CreateNewNotification(requestor.person_id, "Request", mail, "Request #" + rq.quote_id + ": '" + rq.quote_descr + "' " + verdict, "Approval", 1, company);
                        OldMessenger.SendGeneralNotificationMail(requestor.email, mail, "SELMELIN: Request #" + rq.quote_id + " " + verdict, "en");
                    }
                }
                else
                {
                    // When the chain goes on, the next step becomes Awaiting, its title holders
                    // are told, and their text is what mail returns.
                    mail = NotifyApprovalStep(approval, nextStep);
                }

                // Echoes the caller's comments as given, which may be null although an empty
                // string was stored.
                return new Approval { id = rq.quote_id, comments = Response.comments, response = Response.response };
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:ApprovalsManager:SubmitApproval", username);
                return null;
            }
        }


        //marks a step of the chain as waiting (approved = 1) and tells the people holding its title. returns the text sent.
        private string NotifyApprovalStep(quote_request_approval approval, quote_request_approval_details step)
        {
            // The waiting mark and notified flag are saved before any message goes out, so they
            // persist even if sending fails; this save also writes any other pending changes in
            // the shared context.
            step.approved = (int)DTO.Helpers.ApprovalResults.Awaiting;
            step.notified = true;
            db.SaveChanges();

            // The text is built from the request behind the header and comes back empty if
            // building it fails.
            string ntext = ApprovelNotificationText(approval);
            notificationManager notMan = new notificationManager(db);

            // Every person holding the step's title in the header's company is told. Whoever
            // answers first moves the step out of Awaiting, after which SubmitApproval returns
            // null for the others.
            List<person> approvers = (from tp in db.company_titles_people
                                      join p in db.person on tp.person_id equals p.person_id
                                      where tp.title_id == step.title_id && tp.company == approval.company_id
                                      select p).ToList();

            foreach (person prs in approvers)
            {
                notMan.CreateNewNotification(prs.person_id, "Request", ntext, "Request #" + approval.quote_id + " waits for your approval", "Approval", 1, approval.company_id);
                OldMessenger.SendGeneralNotificationMail(prs.email, ntext, "SELMELIN: Request #" + approval.quote_id + " - Approval required", "en");
            }

            // The text is returned even when no person holds the title and nothing was sent.
            return ntext;
        }


        /// <summary>
        /// Returns the stored response for the title the user holds on this quote, whichever person
        /// of that title gave it. The join with company_titles means a title row missing there
        /// counts as no title. Null when there is no title, no response, or an error.
        /// </summary>
        public quote_request_approval_responses GetUserTitleApproval(int quote_id, LoginInfo loginUser)
        {
            try
            {
                var prsTitle = (from ct in db.company_titles_people
                                join t in db.company_titles on new { ct.title_id, ct.company } equals new { t.title_id, company = t.company_id }
                                where ct.person_id == loginUser.person_id && ct.company == loginUser.company
                                select t).FirstOrDefault();
                // A user without a title in the company cannot have a response, so null is
                // returned before the response query.
                if (prsTitle == null)
                    return null;

                // When several responses exist for the title, the first one the database returns
                // is used.
                var resp = db.quote_request_approval_responses.Where(r => r.quote_id == quote_id && r.title_id == prsTitle.title_id).FirstOrDefault();

                return resp;
            }
            catch(Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:ApprovalsManager:GetUserTitleApproval", "");
                return null;
            }
        }



        #region notification text

        /// <summary>
        /// Builds the HTML body sent to approvers from the request row; if the request is missing,
        /// the null dereference is caught and an empty string is returned.
        /// </summary>
        private string ApprovelNotificationText(quote_request_approval Request)
        {
            try
            {
                string result = "";
                quote_request rq = db.quote_request.Where(o => o.quote_id == Request.quote_id).FirstOrDefault();

                result += "You approval is required for the following quote request";
                result += "<br/><br/>";
                result += "Quote request #: " + Request.quote_id;
                result += "<br/>" + "Title: " + WebUtility.HtmlEncode(rq.quote_descr);
                // The target cost goes through Convert.ToString with the current culture before
                // HTML encoding.
                result += "<br/>" +  "Target cost: " + WebUtility.HtmlEncode(Convert.ToString(rq.target_cost_total));
                result += "<br/>" +  "Start date: " + rq.datefrom;
                result += "<br/>" + "Comments: " + WebUtility.HtmlEncode(rq.comments);
                // The anchor has no href; it opens the approval page through an onclick call to
                // addnewTab with the quote id in both the tab title and the path.
                result += "<br/>" + "<a  onclick=\"addnewTab('Request Approval #" + Request.quote_id + "','SINGLE','en/requests/RequestApproval/" + Request.quote_id + "'); return true;\" style=\"cursor:pointer; display: block; color: orange;\" >Click here to view details and approve.</a> "; 
                
                

                return result;

            }
            catch(Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:ApprovalsManager:ApprovelNotificationText", "");
                return "";
            }
        }



        #endregion

		#region scheduler methods

        /// <summary>
        /// Archives running requests whose end has passed. Every folder 10 request is checked
        /// against the server's local time, and the expired ones move to folder 20 and status 20
        /// and are saved. Transaction rows are then written for them, and the people listed in each
        /// one's notification row are told it closed. Returns false after logging if anything
        /// outside SetTransactionFees throws.
        /// </summary>
        public bool CloseExpiredRunningRequests()
        {
            try
            {
                QuoteRequestManager qReqMan = new QuoteRequestManager(db);
                notificationManager notMan = new notificationManager(db);

                DateTime current_time = DateTime.Now;
                // Loads every request in folder 10 across all companies.
                List<quote_request> running_quote_requests = db.quote_request.Where(q => q.folder == 10).ToList();
                List<int> publishedQuoteIds = new List<int>();
                foreach (quote_request quote in running_quote_requests)
                {
                    // The end moment is dateto's day plus timeto's time of day, with milliseconds
                    // dropped. Example: dateto at midnight with timeto 17:30:00 gives 17:30:00
                    // that day, so a run at 17:30:01 archives it.
                    DateTime expired_date = new DateTime(quote.dateto.Year, quote.dateto.Month, quote.dateto.Day, quote.timeto.Hours, quote.timeto.Minutes, quote.timeto.Seconds);
                    if (expired_date < current_time)
                    {
                        quote.folder = 20;  //archived
                        quote.status = 20;  //TERMATISTHKE
                        publishedQuoteIds.Add(quote.quote_id);
                    }
                }
                // The folder and status changes are saved before fees are written, so they stand
                // even if fee writing fails.
                db.SaveChanges();
                // SetTransactionFees catches and logs its own errors, so a failure there does not
                // stop the notifications below.
                SetTransactionFees(publishedQuoteIds);

                // Notification rows are loaded only for requests archived in this run; the loop
                // below goes over all loaded requests, but those still running find no row and are
                // skipped.
                List<quote_request_notification> notified_quote = db.quote_request_notification.Where(q => publishedQuoteIds.Contains(q.quote_id)).ToList();
                foreach (quote_request expq in running_quote_requests)
                {
                    // When a quote has several notification rows, only the first is used to find
                    // recipients.
                    quote_request_notification notified = notified_quote.Where(s => s.quote_id == expq.quote_id).FirstOrDefault();
                    if (notified != null)
                    {
                        List<person> notifiedCompanyPeople = qReqMan.getNotifiedCompanyPeople(notified);
                        string messageText = "The request of your company #" + expq.quote_id + ": '" + expq.quote_descr + "' is now closed. The Request's 'open' period has expired";
                        string notTitle = "Request #" + expq.quote_id + ": '" + expq.quote_descr + "' is now closed.";
                        foreach (person prs in notifiedCompanyPeople)
                        {
                            // create notification
                            notMan.CreateNewNotification(prs.person_id, "Request", messageText, notTitle, "Info", 0, expq.company_id);
                            // send mail
                            OldMessenger.SendGeneralNotificationMail(prs.email, messageText, "SELMELIN: " + notTitle, "en");

                        }
                    }
                }

                return true;
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data.ApprovalsManager: CloseExpiredRunningRequests", "");
                return false;
            }
        }

        /// <summary>
        /// Publishes requests at status 2 whose open window contains the current local time, moving
        /// them to folder 10 and status 10, then tells the people in each one's notification row.
        /// Both bounds are strict. Example: a window from 09:00 to 18:00 is published by a run at
        /// 12:00; a run at 19:00 leaves it at status 2, and CloseExpiredRunningRequests does not
        /// pick it up because it reads only folder 10.
        /// </summary>
        public bool PublishPendingScheduleRequests()
        {
            try
            {
                QuoteRequestManager qReqMan = new QuoteRequestManager(db);
                notificationManager notMan = new notificationManager(db);

                DateTime current_time = DateTime.Now;
                // Loads every status 2 request across all companies on each run.
                List<quote_request> pending_quote_requests = db.quote_request.Where(q => q.status == 2).ToList();
                List<int> publishedQuoteIds = new List<int>();
                foreach (quote_request quote in pending_quote_requests)
                {
                    DateTime from_date = new DateTime(quote.datefrom.Year, quote.datefrom.Month, quote.datefrom.Day, quote.timefrom.Hours, quote.timefrom.Minutes, quote.timefrom.Seconds);
                    DateTime to_date = new DateTime(quote.dateto.Year, quote.dateto.Month, quote.dateto.Day, quote.timeto.Hours, quote.timeto.Minutes, quote.timeto.Seconds);
                    // The single & evaluates both comparisons but gives the same result as &&.
                    if (from_date < current_time & to_date > current_time)
                    {
                        quote.folder = 10;  //running
                        quote.status = 10;  //DHMOSIEUETAI
                        publishedQuoteIds.Add(quote.quote_id);
                    }
                }
                // Saved before notifying, so the move stands even if a message later fails.
                db.SaveChanges();

                // As in the close routine, only requests published in this run have notification
                // rows loaded, so the rest of the loop skips them.
                List<quote_request_notification> notified_quote = db.quote_request_notification.Where(q => publishedQuoteIds.Contains(q.quote_id)).ToList();
                foreach (quote_request pubq in pending_quote_requests)
                {
                    quote_request_notification notified = notified_quote.Where(s => s.quote_id == pubq.quote_id).FirstOrDefault();
                    if (notified != null)
                    {
                        List<person> notifiedCompanyPeople = qReqMan.getNotifiedCompanyPeople(notified);
                        string messageText = "The request of your company #" + pubq.quote_id + ": '" + pubq.quote_descr + "' is now open for offers.";
                        string notTitle = "Request #" + pubq.quote_id + ": '" + pubq.quote_descr + "' is now open for offers.";
                        foreach (person prs in notifiedCompanyPeople)
                        {
                            // create notification
                            notMan.CreateNewNotification(prs.person_id, "Request", messageText, notTitle, "Info", 0, pubq.company_id);
                            // send mail
                            OldMessenger.SendGeneralNotificationMail(prs.email, messageText, "SELMELIN: " + notTitle, "en");

                        }
                    }
                }
                return true;
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data.ApprovalsManager: PublishPendingScheduleRequests", "");
                return false;
            }
        }

        /// <summary>
        /// Writes one sys_company_transaction per archived request, joined to its company for the
        /// name, starting from zero amounts. When the quote has an offer, the row is filled from
        /// that offer's accepted items and a fee bracket. All rows are saved with a single
        /// SaveChanges at the end; any exception is logged and the method returns without saving.
        /// </summary>
        private void SetTransactionFees(List<int> quote_request_ids)
        {
            try
            {
                var allquotes = db.quote_request.Where(r => quote_request_ids.Contains(r.quote_id)).ToList();
                foreach (int item_id in quote_request_ids)
                {
                    // Joins the request to its company; when no company row matches, the list is
                    // empty and no transaction is written for that id.
                    var requestinfo = db.quote_request
                        .Join(db.company,
                            r => r.company_id,
                            c => c.company_id,
                            (r, c) => new { r, c })
                        .Where(h => h.r.quote_id == item_id)
                        ;

                    // Builds the base row with zero amounts and a default date; folder 1 is the
                    // accepted folder per the inline comment.
                    var list = requestinfo.Select(h => new
                    {
                        quote_id = h.r.quote_id,
                        quote_descr = h.r.quote_descr,
                        requestor_company_id = h.r.company_id,
                        requestor_company_name = h.c.name,
                        folder = 1,    //accepted folder
                        offer_id = 0,
                        companyid = 0,
                        resp_date = new DateTime(),
                        offer_accepted_amount = 0,
                        charge_amount = 0,
                        fee_percentage = 0
                    }).ToList();

                    foreach (var transaction in list)
                    {
                        sys_company_transaction t = new sys_company_transaction()
                        {
                            quote_id = transaction.quote_id,
                            quote_descr = transaction.quote_descr,
                            requestor_company_id = transaction.requestor_company_id,
                            requestor_company_name = transaction.requestor_company_name,
                            folder = transaction.folder,
                            offer_id = transaction.offer_id,
                            companyid = transaction.companyid,
                            resp_date = transaction.resp_date,
                            offer_accepted_amount = transaction.offer_accepted_amount,
                            charge_amount = transaction.charge_amount,
                            fee_percentage = transaction.fee_percentage
                        };

                        //offer values
                        var offer = db.quote_offer.Where(f => f.quote_id == t.quote_id).FirstOrDefault();
                        if(offer != null)
                        { 
                            // Only items whose status is eOfferStatus.Accepted count toward the
                            // amount and date.
                            var item_accepts = db.quote_offer_item.Where(f => f.offer_id == offer.offer_id && f.status == (int)eOfferStatus.Accepted).ToList();

                            t.offer_id = offer.offer_id;
                            t.companyid = offer.company_id;
                            // Takes the latest response date plus time among accepted items; an
                            // item missing either part counts as DateTime's default value.
                            // Example: items answered at 10:00 and 15:30 on the same day give
                            // 15:30.
                            t.resp_date = item_accepts.Count() > 0 ? item_accepts.Select(i => i.response_date.HasValue && i.response_time.HasValue ? i.response_date.Value.Add(i.response_time.Value) : new DateTime()).Max() : new DateTime();
                            // Sums qty times price over accepted items. Example: 3 at 20 plus 1 at
                            // 40 gives 100.
                            t.offer_accepted_amount = item_accepts.Count() > 0 ? item_accepts.Select(i => i.qty * i.price).Sum() : 0;

                            float accepted_amount = (float)t.offer_accepted_amount;
                            // Brackets include amountfrom and exclude amountto, and the amount is
                            // cast to float to compare. Example: 100 in a 0 to 500 bracket at 2
                            // percent gives charge 100/100*2 = 2; exactly 500 falls into a bracket
                            // starting at 500.
                            var fee = db.sys_transaction_fee.Where(f => f.amountfrom <= accepted_amount && accepted_amount < f.amountto).FirstOrDefault();
                            if (fee != null)
                            {
                                t.fee_percentage = fee.percentage;
                                t.charge_amount = (t.offer_accepted_amount / 100) * (decimal)fee.percentage;
                            }
                        }


                        // The row is added even with no offer or no matching bracket, keeping zero
                        // fee and charge.
                        db.sys_company_transaction.Add(t);
                    }
                }
                // One save writes the rows for every id in the list.
                db.SaveChanges();
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data.ApprovalsManager: SetTransactionFees", "");
            }

        }
        #endregion


        #region mobile api calls ----------------------

        /// <summary>
        /// Counts the requests in one mobile folder for a person's title. Only quotes whose header
        /// has approvalrequired set are considered. "Pending" means status 3 with no response from
        /// this person and title; "Approved" and "Disapproved" mean such a response exists with
        /// approved true or false. Any other folder name, no title, or an error gives 0.
        /// </summary>
        public int Mobile_GetApprovalsCount(int person_id, int company_id, string folder)
        {
            try
            {
                int title_id = db.company_titles_people.Where(t => t.person_id == person_id && t.company == company_id).Select(t => t.title_id).FirstOrDefault();
                if (title_id == 0)
                {
                    return 0;
                }

                // Headers written with reason "notrequired" have approvalrequired false and drop
                // out here.
                List<int> company_quote_ids = db.quote_request_approval.Where(ap => ap.approvalrequired && ap.company_id == company_id).Select(ap => ap.quote_id).ToList();
                // Keeps only steps of the person's title whose approved value is at least 1, which
                // includes the waiting mark 1 set by NotifyApprovalStep.
                List<int> quote_approval_ids = db.quote_request_approval_details.Where(p => company_quote_ids.Contains(p.quote_id) && p.title_id == title_id && p.approved >= 1).Select(p => p.quote_id).ToList();

                List<quote_request> requests = db.quote_request.Where(p => quote_approval_ids.Contains(p.quote_id)).ToList();
                // Responses are limited to this person and title, so a colleague's answer under
                // the same title does not take the request out of this person's Pending folder.
                var responses = db.quote_request_approval_responses.Where(r => company_quote_ids.Contains(r.quote_id) && r.person_id == person_id && r.title_id == title_id).ToList();

                if (folder == "Pending")
                {
                    // Example: three requests at status 3 with this person answering one of them
                    // gives a count of 2.
                    return requests.Where(p => p.status == 3 && responses.FirstOrDefault(r => r.quote_id == p.quote_id) == null).Count();
                }
                else if (folder == "Approved")
                {
                    // The first response per quote decides the folder when more than one exists.
                    return requests.Where(p => responses.FirstOrDefault(r => r.quote_id == p.quote_id) != null && responses.FirstOrDefault(r => r.quote_id == p.quote_id).approved == true).Count();
                }
                else if (folder == "Disapproved")
                {
                    return requests.Where(p => responses.FirstOrDefault(r => r.quote_id == p.quote_id) != null && responses.FirstOrDefault(r => r.quote_id == p.quote_id).approved == false).Count();
                }
                return 0;
            }
            catch(Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:ApprovalsManager:GetApprovalsCount", "");
                return 0;
            }
        }

        /// <summary>
        /// Lists the same folders as Mobile_GetApprovalsCount, newest request first, returning null
        /// when the person has no title or an error occurs. Unlike the count, an unknown folder
        /// name leaves the list unfiltered.
        /// </summary>
        public List<ApprovalInfo> Mobile_GetApprovalsInfo(int person_id, int company_id, string folder)
        {
            try
            {
                int title_id = db.company_titles_people.Where(t => t.person_id == person_id && t.company == company_id).Select(t => t.title_id).FirstOrDefault();
                if (title_id == 0)
                {
                    return null;
                }

                List<int> company_quote_ids = db.quote_request_approval.Where(ap => ap.approvalrequired && ap.company_id == company_id).Select(ap => ap.quote_id).ToList();
                List<int> quote_approval_ids = db.quote_request_approval_details.Where(p => company_quote_ids.Contains(p.quote_id) && p.title_id == title_id && p.approved >= 1).Select(p => p.quote_id).ToList();

                List<quote_request> requests = db.quote_request.Where(p => quote_approval_ids.Contains(p.quote_id)).ToList();
                var responses = db.quote_request_approval_responses.Where(r => company_quote_ids.Contains(r.quote_id) && r.person_id == person_id && r.title_id == title_id).ToList();

                if (folder == "Pending")
                {
                    requests = requests.Where(p => p.status == 3 && responses.FirstOrDefault(r => r.quote_id == p.quote_id) == null).ToList();
                }
                else if (folder == "Approved")
                {
                    requests = requests.Where(p => responses.FirstOrDefault(r => r.quote_id == p.quote_id) != null && responses.FirstOrDefault(r => r.quote_id == p.quote_id).approved == true).ToList();
                }
                else if (folder == "Disapproved")
                {
                    requests = requests.Where(p => responses.FirstOrDefault(r => r.quote_id == p.quote_id) != null && responses.FirstOrDefault(r => r.quote_id == p.quote_id).approved == false).ToList();
                }

                // ID is always 0, and folder echoes the caller's string, even when it matched no
                // known folder.
                return requests.OrderByDescending(p => p.create_date)
                    .Select(p => new ApprovalInfo()
                    {
                        ID = 0,
                        create_date = p.create_date,
                        description = p.quote_descr,
                        quote_id = p.quote_id,
                        folder = folder
                    }).ToList();
            }
            catch(Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:ApprovalsManager:Mobile_GetApprovalsInfo", "");
                return null;
            }
        }

        /// <summary>
        /// Either part may be null because each helper returns null after logging its own error.
        /// </summary>
        public ApprovalVM Mobile_GetApprovalDetailsVM(int person_id, int quote_id)
        {
            ApprovalVM approvalVM = new ApprovalVM()
            {
                approval = Mobile_GetApprovalDetails(person_id, quote_id),
                items = Mobile_GetRequestItems(quote_id)
            };

            return approvalVM;
        }

        /// <summary>
        /// Builds the detail view of one request along with this person's response, under any
        /// title. A missing request makes approval null, and a missing currency makes
        /// FirstOrDefault null; the dereference then throws, is caught, and null comes back.
        /// </summary>
        private ApprovalDetails Mobile_GetApprovalDetails(int person_id, int quote_id)
        {
            try
            {
                var response = db.quote_request_approval_responses.Where(r => r.person_id == person_id && r.quote_id == quote_id).FirstOrDefault();

                // deliverycostin becomes true only when the stored value equals 1.
                var approval = db.quote_request.Where(p => p.quote_id == quote_id)
                    .Select(p => new ApprovalDetails()
                    {
                        comments = p.comments,
                        create_user = p.create_user,
                        datefrom = p.datefrom,
                        dateto = p.dateto,
                        delivery_date = p.delivery_date,
                        deliverycostin = p.deliverycostin == 1,
                        target_cost_total = p.target_cost_total
                    }).FirstOrDefault();

                // A separate query fetches currency_id, which is 0 when the quote is missing.
                int currency_id = db.quote_request.Where(p => p.quote_id == quote_id)
                    .Select(p => p.currency_id).FirstOrDefault();
                approval.currency = db.sys_currency.Where(c => c.currency_id == currency_id)
                    .FirstOrDefault().currency_code;

                // When the person has not answered, both fields are empty strings rather than
                // null.
                approval.approval_date = response != null ? response.approval_date : string.Empty;
                approval.approval_comments = response != null ? response.comments : string.Empty;

                return approval;
            }
            catch(Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:ApprovalsManager:Mobile_GetApprovalDetails", "");
                return null;
            }
        }

        /// <summary>
        /// Maps each request item for the mobile view. max_cost is the item's target cost and total
        /// is target cost times quantity, computed in the query. Example: target cost 12.5 with
        /// quantity 4 gives total 50.
        /// </summary>
        private List<ApprovalItem> Mobile_GetRequestItems(int quote_id)
        {
            try
            {
                var items = db.quote_request_item.Where(p => p.quote_id == quote_id)
                    .Select(p => new ApprovalItem()
                    {
                        ID = 0,
                        name = p.product_descr,
                        category = p.category_descr,
                        quantity = p.qty,
                        uom = p.uom_descr,
                        max_cost = p.target_cost,
                        total = p.target_cost * p.qty,
                        quote_id = p.quote_id
                    })
                    .ToList();

                return items;
            }
            catch(Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:ApprovalsManager:Mobile_GetRequestItems", "");
                return null;
            }
        }

        /// <summary>
        /// Inner-joins folders with their translations, giving one item per translation row;
        /// folders without a translation are left out. There is no catch here, so database errors
        /// reach the caller.
        /// </summary>
        public List<TranslationItem> Mobile_GetApprovalsFoldersTranslations()
        {
            return db.sys_approval_folder
                .Join(db.sys_approval_folder_translation,
                    f => f.folder_id,
                    tr => tr.folder_id,
                    (f, tr) => new TranslationItem()
                    {
                        ID = 0,
                        item_id = tr.folder_id,
                        item_translation_code = 0,
                        langugage = tr.language,
                        translation = tr.folder_name
                    })
                .ToList();
        }

        /// <summary>
        /// Same shape as the folder translations, keyed by status_id; statuses without a
        /// translation are left out, and errors reach the caller.
        /// </summary>
        public List<TranslationItem> Mobile_GetApprovalsStatusesTranslations()
        {
            return db.sys_approval_status
                .Join(db.sys_approval_status_translation,
                    f => f.status_id,
                    tr => tr.status_id,
                    (f, tr) => new TranslationItem()
                    {
                        ID = 0,
                        item_id = tr.status_id,
                        item_translation_code = 0,
                        langugage = tr.language,
                        translation = tr.status_name
                    })
                .ToList();
        }

        #endregion

    }
}
