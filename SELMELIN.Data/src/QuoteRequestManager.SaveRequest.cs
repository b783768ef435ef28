/*
 * Saves quote requests and their line items through the db context, and creates new requests by
 * copying existing ones. copyRequest and templateRequest load a header and its items with
 * getRequest and getRequestItems, zero their ids so they are stored as new rows, and pass them to
 * SaveQuoteRequest. SaveQuoteRequest recomputes the target total, saves the header through
 * SaveQuoteRequestMain, saves each item through SaveQuoteRequestItem, then removes stored items no
 * longer in the list. SaveQuoteRequestMain maps the requested status to a stored status and
 * folder, writes the setting, target and notification rows, and may start approvals or send
 * notifications. The file also returns folder and status translations for mobile clients and
 * reports whether an offerer conversation is unread for a user.
 */
using C1.C1Excel;
using SELMELIN.Data;
using SELMELIN.Data.EntityModels;
using SELMELIN.Utilities;
using SELMELIN.Data.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SELMELIN.Data.Mobile.Objects;
using System.Data;

namespace SELMELIN.Data
{
    public partial class QuoteRequestManager
    {
        /// <summary>
        /// Duplicates request Quote_ID as a new request owned by LoginUser's company and returns
        /// the new quote_id, or 0 when loading or saving throws. Header and items are both read
        /// from the source before anything is written.
        /// </summary>
        public int copyRequest(int Quote_ID, LoginInfo LoginUser)
        {
            try
            {
                int status_origin = 0;
                
                QuoteRequestInfo quote = new QuoteRequestInfo();
                quote.Header = getRequest(Quote_ID, LoginUser);
                // The source status has to be read here, before the next lines reset it, because
                // it decides whether the copy is reopened at the end.
                status_origin = quote.Header.status;

                // A zero quote_id sends the header into the create branch of SaveQuoteRequestMain,
                // which looks the row up by quote_id. There a status of 0 is stored as status 1 in
                // folder 1.
                quote.Header.quote_id = 0;
                quote.Header.status = 0;
                quote.Header.folder = 0;

                quote.Items = getRequestItems(Quote_ID, LoginUser);

                foreach (var Item in quote.Items)
                {
                    // Without zeroing request_item_id, SaveQuoteRequestItem would find the
                    // source's item rows by id and update them, moving the original items onto the
                    // new quote instead of copying them.
                    Item.quote_id = 0;
                    Item.request_item_id = 0;
                }

                // Returns the new header id, or 0 if the header or any item could not be saved.
                int new_Quote_Request_ID = SaveQuoteRequest(quote, LoginUser);


                // Only sources in status 2, 3, 10 or 20 lead to a setRequestStatus call with 1, 1
                // on the copy. Example: a source in status 3 gets that call, while a source in
                // status 4 keeps the status 1 and folder 1 that the create branch assigned.
                if (status_origin == 2 || status_origin == 3 || status_origin == 10 || status_origin == 20)
                {
                    setRequestStatus(new_Quote_Request_ID, 1, 1, LoginUser);    //make it OPEN
                }

                return new_Quote_Request_ID;
            }
            catch (Exception excp)
            {
                // Any exception from loading, saving or setting the status ends here, and the
                // method reports failure as 0.
                ErrorHandler.ErrorLog(excp.Message, "Data:QuoteRequestManager:AddQuoteRequest", "");
                return 0;
            }
        }


        /// <summary>
        /// Copies request Quote_ID into a new request and then calls setRequestStatus with status 0
        /// and folder 500, returning the new id or 0 on failure. Unlike copyRequest, the source
        /// folder is not reset, but the create branch of SaveQuoteRequestMain does not read the
        /// incoming folder.
        /// </summary>
        public int templateRequest(int Quote_ID, LoginInfo LoginUser)
        {
            try
            {
                QuoteRequestInfo quote = new QuoteRequestInfo();
                quote.Header = getRequest(Quote_ID, LoginUser);
                quote.Items = getRequestItems(Quote_ID, LoginUser);

                foreach (var Item in quote.Items)
                {
                    Item.quote_id = 0;
                    Item.request_item_id = 0;
                }
                quote.Header.quote_id = 0;  //make it new
                quote.Header.status = 0; //make it DRAFT
                int new_Quote_Request_ID = SaveQuoteRequest(quote, LoginUser);

                // Stops setRequestStatus from being called with id 0 when the save failed.
                if (new_Quote_Request_ID == 0) return 0;
                // Folder 500 is the value that SaveQuoteRequestMain's update branch checks to hold
                // a request at status 0, so later saves of this template keep it a draft.
                setRequestStatus(new_Quote_Request_ID, 0, 500, LoginUser);

                return new_Quote_Request_ID;
            }
            catch (Exception excp)
            {
                // Exceptions from any step are logged and reported as 0.
                ErrorHandler.ErrorLog(excp.Message, "Data:QuoteRequestManager:AddQuoteRequest", "");
                return 0;
            }
        }


        public int SaveQuoteRequest(QuoteRequestInfo Request, LoginInfo LoginUser)
        {
            /*
             * Saves a quote request + its items.
             * 
             * The basic intro:
             * - create new  
             * - update
             * 
             * if the header or an item cannot be saved, the process halts
            */

            try
            {
                //first of all, recalculate the total costs
                decimal totaltarget = 0;
                // A fixed "." separator is used so that target_cost strings parse the same way
                // whatever the server culture is.
                string decSep = ".";

                // The total is the sum of target_cost times qty over all items. Example: items
                // "2.50" with qty 4 and "10" with qty 1 give 20.00. An empty item list gives 0.
                for (int i = 0; i <= Request.Items.Count - 1; i++)
                {
                    totaltarget = totaltarget + (languagefunctions.parseDecimal(Request.Items[i].target_cost, decSep) * Request.Items[i].qty);
                }
                // The header total is stored as a string and parsed again with the same separator
                // in SaveQuoteRequestMain, so whatever total the client sent is replaced by this
                // recomputed one.
                Request.Header.target_cost_total = languagefunctions.renderDecimal(totaltarget, decSep);

                //now save the header...         
                if (SaveQuoteRequestMain(Request.Header, LoginUser))
                {
                    //...then save the items...
                    foreach (var item in Request.Items)
                    {
                        // This has to run after SaveQuoteRequestMain, because that call writes the
                        // stored quote_id back into the header. For a new request that is the id
                        // just assigned by the store.
                        item.quote_id = Request.Header.quote_id;
                        // The first item that fails stops the loop with 0. Each earlier item was
                        // already committed by its own SaveChanges, and so was the header.
                        if (!SaveQuoteRequestItem(item, LoginUser))
                        {
                           return 0;
                        }
                    }

                    //...delete delted items...
                    List<quote_request_item> existingItems = db.quote_request_item.Where(o => o.quote_id == Request.Header.quote_id).ToList();
                    // Each stored item of this quote is kept only if some incoming item has the
                    // same request_item_id, otherwise it is removed. New items match because
                    // SaveQuoteRequestItem copied their fresh ids back. Example: stored ids 11, 12
                    // and 13, incoming 11 and 13 plus a new item saved as 14, so only 12 is
                    // removed.
                    for (int x = 0; x <= existingItems.Count - 1; x++)
                    {
                        bool isInList = false;
                        for (int y = 0; y <= Request.Items.Count - 1; y++)
                        {
                            if (Request.Items[y].request_item_id == existingItems[x].request_item_id)
                            {
                                Request.Items[y].quote_id = existingItems[x].quote_id;
                                totaltarget = totaltarget + (languagefunctions.parseDecimal(Request.Items[y].target_cost, decSep) * Convert.ToInt32(Request.Items[y].qty));
                                isInList = true;
                            }
                        }
                        if (!isInList)
                        {
                            db.quote_request_item.Remove(existingItems[x]);
                        }
                    }
                    // Commits the removals. The header and items were already saved before this.
                    db.SaveChanges();

                    //...return the new/updated id of this request
                    return Request.Header.quote_id;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception excp)
            {
                ErrorHandler.ErrorLog(excp.Message, "Data:QuoteRequestManager:SaveQuoteRequest", "");
                return 0;
            }
        }


        /// <summary>
        /// Inserts or updates the quote_request row for QuoteRequest together with its setting,
        /// target and notification rows, and writes the stored quote_id back into QuoteRequest.
        /// Returns false when the row belongs to another company, when a status-10 request's end
        /// time has passed, or on an exception. When the final status is 3, the result comes from
        /// ApprovalsManager.setApprovals, otherwise it is true.
        /// </summary>
        public Boolean SaveQuoteRequestMain(QuoteRequest QuoteRequest, LoginInfo LoginUser)
        {
            try
            {
                //which format does the client send the date?
                string dateformat = languagefunctions.convertDateFormat_ClnToSrv("dd/MM/yyyy");
                // The same "." separator as in SaveQuoteRequest, so the rendered total parses back
                // to the same value.
                string decSep = ".";
                // This one zone id is passed to every TimeConvert_UserToServer call below, in both
                // the update and the create branch.
                string timezoneid = "1430";

                /*
                 * Offer status ids:
                 * 0 = draft
                 * 1 = open
                 * 2 = closed
                 * 3 = submitted
                 * 4 = rejected
                 * 10 = future
                */

                quote_request Request = db.quote_request.Where(o => o.quote_id == QuoteRequest.quote_id).FirstOrDefault();

                // The lookup is by id alone, so this company check keeps a user from overwriting
                // another company's request. A missing row falls through to the create branch.
                if (Request != null && Request.company_id != LoginUser.company)
                {
                    //the request belongs to another company
                    return false;
                }

                if (Request != null)
                {
                    ////            
                    // Update
                    //

                    Request.company_id = LoginUser.company;
                    Request.last_time = DateTime.Now.TimeOfDay;
                    Request.last_update = DateTime.Now;
                    Request.last_user = LoginUser.username;

                    Request.quote_descr = QuoteRequest.quote_descr;
                    // The client status copied here is replaced in every path of the if/else
                    // below, which sets either 0, 1 or 3 before any later adjustment.
                    Request.status = QuoteRequest.status;

                    //format the time...
                    DateTime datefrom = new DateTime();
                    // All three dates use dateformat. The times are parsed separately and combined
                    // with their dates in the conversion below.
                    datefrom = languagefunctions.parseDate(QuoteRequest.datefrom, dateformat);
                    DateTime dateto = new DateTime();
                    dateto = languagefunctions.parseDate(QuoteRequest.dateto, dateformat);
                    DateTime deliv_date = new DateTime();
                    deliv_date = languagefunctions.parseDate(QuoteRequest.delivery_date, dateformat);
                    TimeSpan timefrom = new TimeSpan();
                    timefrom = languagefunctions.parseTime(QuoteRequest.timefrom);
                    TimeSpan timeto = new TimeSpan();
                    timeto = languagefunctions.parseTime(QuoteRequest.timeto);

                    // Date and time are taken from the same converted value, so a conversion that
                    // crosses midnight also moves the stored date. delivery_date is stored as
                    // parsed, without zone conversion.
                    Request.datefrom = WebFunctions.TimeConvert_UserToServer(timezoneid, datefrom, timefrom).Date;
                    Request.dateto = WebFunctions.TimeConvert_UserToServer(timezoneid, dateto, timeto).Date;
                    Request.delivery_date = deliv_date;
                    Request.timefrom = WebFunctions.TimeConvert_UserToServer(timezoneid, datefrom, timefrom).TimeOfDay;
                    Request.timeto = WebFunctions.TimeConvert_UserToServer(timezoneid, dateto, timeto).TimeOfDay;

                    // Folder 500, the template folder, keeps the request at status 0 whatever
                    // status was requested.
                    if (QuoteRequest.folder == 500)
                    {
                        Request.status = 0;   //force to be draft
                        Request.folder = 500;
                    }
                    else
                    {
                        // Requested status 0 becomes stored status 1 in folder 1. Any other
                        // requested status first becomes 3 in folder 2 and may be changed by the
                        // checks below.
                        if (QuoteRequest.status == 0)
                        {
                            Request.status = 1;
                        }
                        else
                        {
                            Request.status = 3;
                        }

                        //if the request was a draft, move it to active
                        //if we are send it for review, move it to the other tab
                        if (QuoteRequest.status == 0)
                        {
                            Request.folder = 1;
                        }
                        else
                        {
                            Request.folder = 2;
                        }

                        //if we are sending the request for review, check whether expense chart exists. If not, alert the Expense chart admin to create the expense accounts 
                        if (QuoteRequest.status == 3)
                        {
                            Request.folder = 2;
                            if (!ExpenseChartExists(LoginUser.company))
                            {
                                person_permissions perm = db.person_permissions.Where(p => p.person_id == LoginUser.person_id && p.company_id == LoginUser.company).FirstOrDefault();
                                QuoteRequest.status = 4;
                                Request.status = 4;
                            }
                        }

                        // Only a requested status of 10 moves the request into folder 10.
                        if (QuoteRequest.status == 10)
                        {
                            Request.folder = 10;
                        }


                        //in case we are supposed to start in the future, check now if the dates actually indicate it...
                        if (QuoteRequest.status == 10)
                        {
                            // Start and end are rebuilt from the converted stored date and time
                            // and compared with the server's local time. Before the start it
                            // becomes status 2 in folder 2. Strictly between start and end it
                            // becomes status 10. After the end the method returns false before
                            // SaveChanges. If now exactly equals the start or the end, no branch
                            // matches and status 3 in folder 10 stays.
                            DateTime now = DateTime.Now;
                            DateTime dfrom = new DateTime(Request.datefrom.Year, Request.datefrom.Month, Request.datefrom.Day, Request.timefrom.Hours, Request.timefrom.Minutes, Request.timefrom.Seconds);
                            DateTime dto = new DateTime(Request.dateto.Year, Request.dateto.Month, Request.dateto.Day, Request.timeto.Hours, Request.timeto.Minutes, Request.timeto.Seconds);

                            if (now.CompareTo(dfrom) < 0)
                            {
                                Request.status = 2;
                                Request.folder = 2;
                            }
                            else
                            {
                                if (now.CompareTo(dfrom) > 0 && now.CompareTo(dto) < 0)
                                {
                                    Request.status = 10;
                                }
                                else
                                {
                                    if (now.CompareTo(dto) > 0)
                                    {
                                        //closed in the past
                                        return false;
                                    }
                                }
                            }
                        }
                    }

                    Request.ui_source = "WEBWIZ";
                    Request.deliverycostin = Convert.ToInt32(QuoteRequest.deliverycostin);
                    Request.delivery_id = Convert.ToInt32(QuoteRequest.delivery_id);
                    // A null comment is stored as an empty string.
                    if (QuoteRequest.comments == null)
                    {
                        Request.comments = "";
                    }
                    else
                    {
                        Request.comments = QuoteRequest.comments;
                    }
                    Request.extra_rules = languagefunctions.convertCodeListToCommaSepStr(QuoteRequest.extrarules);

                    // Writes the existing id back so that SaveQuoteRequest can give it to the
                    // items.
                    QuoteRequest.quote_id = Request.quote_id;


                    //calculate target cost
                    Request.target_cost_total = languagefunctions.parseDecimal(QuoteRequest.target_cost_total, decSep);


                    //save settings
                    quote_request_setting setting = db.quote_request_setting.Where(o => o.quote_id == Request.quote_id).FirstOrDefault();
                    bool SettingExist = true;
                    if (setting == null)
                    {
                        setting = new quote_request_setting();
                        SettingExist = false;
                    }
                    setting.quote_id = Request.quote_id;
                    // setting_id is always 1 here, as notification_id is below.
                    setting.setting_id = 1;   //we'll work with the first setting for now...
                    setting.allowovarqty = Convert.ToInt32(QuoteRequest.allowovarqty);     //overwrites CHOSEN_ALLOW_QTY_CHANGES        
                    setting.allowmessaging = Convert.ToInt32(QuoteRequest.allowmessaging); //overwrites CHOSEN_ALLOW_MESSAGING
                    setting.visiblebestoffer = Convert.ToInt32(QuoteRequest.visiblebestoffer); //overwrites CHOSEN_ALLOW_BEST_PRICE_OFFER
                    setting.visiblemaxcost = Convert.ToInt32(QuoteRequest.visiblemaxcost); //overwrites CHOSEN_VISIBILITY_OF_MAX_COST

                    if (SettingExist == false)
                    {
                        db.quote_request_setting.Add(setting);
                    }

                    //save targets-
                    quote_request_target target = db.quote_request_target.Where(o => o.quote_id == Request.quote_id).FirstOrDefault();
                    bool targetFound = true;
                    if (target == null)
                    {
                        target = new quote_request_target();
                        targetFound = false;
                    }
                    target.quote_id = Request.quote_id;
                    target.target_id = Convert.ToInt32(QuoteRequest.target_id);
                    target.group_id = Convert.ToInt32(QuoteRequest.target_group_id);
                    target.target_companies = languagefunctions.convertCodeListToCommaSepStr(QuoteRequest.target_companies);

                    if (targetFound == false)
                    {
                        db.quote_request_target.Add(target);
                    }

                    // Save notification details
                    quote_request_notification notification = db.quote_request_notification.Where(o => o.quote_id == Request.quote_id).FirstOrDefault();
                    bool notificationFound = true;
                    if (notification == null)
                    {
                        notification = new quote_request_notification();
                        notificationFound = false;
                    }
                    notification.quote_id = Request.quote_id;
                    notification.notification_id = 1;
                    notification.notification_type = Convert.ToInt32(QuoteRequest.notification_type);
                    notification.notifcation_group = Convert.ToInt32(QuoteRequest.notification_group);
                    notification.individuals = languagefunctions.convertCodeListToCommaSepStr(QuoteRequest.notification_individuals);
                    notification.onopen = Convert.ToInt32(QuoteRequest.onopen);
                    notification.onoffer = Convert.ToInt32(QuoteRequest.onoffer);
                    notification.onclose = Convert.ToInt32(QuoteRequest.onclose);
                    notification.onchangeoffer = Convert.ToInt32(QuoteRequest.onchangeoffer);

                    if (notificationFound == false)
                    {
                        db.quote_request_notification.Add(notification);
                    }


                    // One SaveChanges commits the header and all three child rows in the update
                    // branch.
                    db.SaveChanges();

                    // Status 10 here means the request is inside its open window. Every update
                    // saved while it stays at 10 sends the people returned by
                    // getNotifiedCompanyPeople an in-app notification and a mail, using the
                    // notification row just saved.
                    if (Request.status == 10)
                    {
                        notificationManager notifnmanager = new notificationManager(db);
                        quote_request_notification n = db.quote_request_notification.Where(o => o.quote_id == Request.quote_id).FirstOrDefault();
                        if (n != null)
                        {
                            List<person> peopletoNotify = getNotifiedCompanyPeople(n);
                            // The texts are fixed English strings, and the mail is sent with
                            // language "en".
                            string message = "The request of your company #" + Request.quote_id + ": '" + Request.quote_descr + "' is now open for offers.";
                            string message_short = "Request #" + Request.quote_id + ": '" + Request.quote_descr + "' is now open for offers.";

                            foreach (var person in peopletoNotify)
                            {

                                notifnmanager.CreateNewNotification(person.person_id, "Request", message, message_short, "Info", 0, Request.company_id);
                                OldMessenger.SendGeneralNotificationMail(person.email, message, "SELMELIN: " + message_short, "en");
                            }
                        }
                    }
                }
                else
                {
                    ////
                    // Create new
                    //

                    Request = new quote_request();

                    // The currency and the create stamps are set only when a request is created,
                    // and the update branch leaves them as stored.
                    Request.currency_id = QuoteRequest.currency_id;
                    Request.company_id = LoginUser.company;
                    Request.create_date = DateTime.Now;
                    Request.create_time = DateTime.Now.TimeOfDay;
                    Request.create_user = LoginUser.username;
                    Request.last_time = DateTime.Now.TimeOfDay;
                    Request.last_update = DateTime.Now;
                    Request.last_user = LoginUser.username;

                    // Same mapping as in the update branch: requested 0 becomes status 1 in folder
                    // 1, anything else becomes status 3 in folder 2.
                    if (QuoteRequest.status == 0)
                    {
                        Request.status = 1;
                    }
                    else
                    {
                        Request.status = 3;
                    }

                    //if the request was a draft, move it to active
                    //if we are send it for review, move it to the other tab
                    if (QuoteRequest.status == 0)
                    {
                        Request.folder = 1;
                    }
                    else
                    {
                        Request.folder = 2;
                    }

                    if (QuoteRequest.status == 4)
                    {
                        Request.folder = 2;
                    }

                    //if we are sending the request for review, check whether expense chart exists. If not, alert the Expense chart admin to create the expense accounts 
                    if (Request.status == 3)
                    {
                        Request.folder = 2;
                        if (!ExpenseChartExists(LoginUser.company))
                        {
                            person_permissions perm = db.person_permissions.Where(p => p.person_id == LoginUser.person_id && p.company_id == LoginUser.company).FirstOrDefault();
                            QuoteRequest.status = 4;
                            Request.status = 4;
                        }
                    }

                    //format the time...
                    DateTime datefrom = new DateTime();
                    datefrom = languagefunctions.parseDate(QuoteRequest.datefrom, dateformat);
                    DateTime dateto = new DateTime();
                    dateto = languagefunctions.parseDate(QuoteRequest.dateto, dateformat);
                    DateTime deliv_date = new DateTime();
                    deliv_date = languagefunctions.parseDate(QuoteRequest.delivery_date, dateformat);
                    TimeSpan timefrom = new TimeSpan();
                    timefrom = languagefunctions.parseTime(QuoteRequest.timefrom);
                    TimeSpan timeto = new TimeSpan();
                    timeto = languagefunctions.parseTime(QuoteRequest.timeto);

                    // Date and time come from one conversion, as in the update branch.
                    Request.datefrom = WebFunctions.TimeConvert_UserToServer(timezoneid, datefrom, timefrom).Date;
                    Request.dateto = WebFunctions.TimeConvert_UserToServer(timezoneid, dateto, timeto).Date;
                    Request.delivery_date = deliv_date;
                    Request.timefrom = WebFunctions.TimeConvert_UserToServer(timezoneid, datefrom, timefrom).TimeOfDay;
                    Request.timeto = WebFunctions.TimeConvert_UserToServer(timezoneid, dateto, timeto).TimeOfDay;

                    Request.ui_source = "WEBWIZ";

                    Request.deliverycostin = Convert.ToInt32(QuoteRequest.deliverycostin);
                    Request.delivery_id = Convert.ToInt32(QuoteRequest.delivery_id);

                    // Only a requested status of 10 moves the new request into folder 10.
                    if (QuoteRequest.status == 10)
                    {
                        Request.folder = 10;
                    }

                    //in case we are supposed to start in the future, check now if the dates actually indicate it...
                    if (QuoteRequest.status == 10)
                    {
                        // Same window check as in the update branch. Returning false here happens
                        // before the row is added, so nothing is stored for an already ended
                        // request. Unlike the update branch, this branch sends no open-for-offers
                        // notification.
                        DateTime now = DateTime.Now;
                        DateTime dfrom = new DateTime(Request.datefrom.Year, Request.datefrom.Month, Request.datefrom.Day, Request.timefrom.Hours, Request.timefrom.Minutes, Request.timefrom.Seconds);
                        DateTime dto = new DateTime(Request.dateto.Year, Request.dateto.Month, Request.dateto.Day, Request.timeto.Hours, Request.timeto.Minutes, Request.timeto.Seconds);

                        if (now.CompareTo(dfrom) < 0)
                        {
                            Request.status = 2;
                            Request.folder = 2;
                        }
                        else
                        {
                            if (now.CompareTo(dfrom) > 0 && now.CompareTo(dto) < 0)
                            {
                                Request.status = 10;
                            }
                            else
                            {
                                if (now.CompareTo(dto) > 0)
                                {
                                    //closed in the past
                                    return false;
                                }
                            }
                        }
                    }

                    //comments are new in v1.6
                    if(QuoteRequest.comments==null)
                    {
                        // A null comment is stored as an empty string.
                        Request.comments = "";
                    } else
                    {
                        Request.comments = QuoteRequest.comments;
                    }

                    //calculate target cost
                    Request.target_cost_total = languagefunctions.parseDecimal(QuoteRequest.target_cost_total, decSep);
                    Request.extra_rules = languagefunctions.convertCodeListToCommaSepStr(QuoteRequest.extrarules);
                    Request.quote_descr = QuoteRequest.quote_descr;
                    // The header is saved on its own first, so the quote_id that the store assigns
                    // is available for the child rows and for setApprovals.
                    db.quote_request.Add(Request);

                    db.SaveChanges();

                    // The quote_id is now needed for setApprovals... at least internally...
                    QuoteRequest.quote_id = Request.quote_id;

                    //save settings
                    db.SaveChanges();
                    // A new quote cannot have child rows yet, so the setting, target and
                    // notification rows are added without a lookup, each committed by its own
                    // SaveChanges.
                    quote_request_setting setting = new quote_request_setting();
                    setting.quote_id = Request.quote_id;
                    setting.setting_id = 1;   //we'll work with the first setting for now...
                    setting.allowovarqty = Convert.ToInt32(QuoteRequest.allowovarqty);     //overwrites CHOSEN_ALLOW_QTY_CHANGES        
                    setting.allowmessaging = Convert.ToInt32(QuoteRequest.allowmessaging); //overwrites CHOSEN_ALLOW_MESSAGING
                    setting.visiblebestoffer = Convert.ToInt32(QuoteRequest.visiblebestoffer); //overwrites CHOSEN_ALLOW_BEST_PRICE_OFFER
                    setting.visiblemaxcost = Convert.ToInt32(QuoteRequest.visiblemaxcost); //overwrites CHOSEN_VISIBILITY_OF_MAX_COST
                    db.quote_request_setting.Add(setting);
                    db.SaveChanges();

                    //save targets
                    quote_request_target target = new quote_request_target();
                    target.quote_id = Request.quote_id;
                    target.group_id = Convert.ToInt32(QuoteRequest.target_group_id);
                    target.target_id = Convert.ToInt32(QuoteRequest.target_id);
                    target.target_companies = languagefunctions.convertCodeListToCommaSepStr(QuoteRequest.target_companies);
                    db.quote_request_target.Add(target);
                    db.SaveChanges();

                    // Save notification details
                    quote_request_notification notification = new quote_request_notification();
                    notification.quote_id = Request.quote_id;
                    notification.notification_id = 1;
                    notification.notification_type = Convert.ToInt32(QuoteRequest.notification_type);
                    notification.notifcation_group = Convert.ToInt32(QuoteRequest.notification_group);
                    notification.individuals = languagefunctions.convertCodeListToCommaSepStr(QuoteRequest.notification_individuals);
                    notification.onopen = Convert.ToInt32(QuoteRequest.onopen);
                    notification.onoffer = Convert.ToInt32(QuoteRequest.onoffer);
                    notification.onclose = Convert.ToInt32(QuoteRequest.onclose);
                    notification.onchangeoffer = Convert.ToInt32(QuoteRequest.onchangeoffer);

                    db.quote_request_notification.Add(notification);
                    db.SaveChanges();
                }

                // Both branches end with the stored id in the caller's object, which
                // SaveQuoteRequest then reads.
                QuoteRequest.quote_id = Request.quote_id;

                // This reads the status after every adjustment, so a request that dropped to 4 for
                // a missing chart, or moved to 2 or 10, skips approvals. Example: sent for review
                // with chart rows goes to setApprovals, without them it returns true at status 4.
                if (Request.status == 3)
                {
                    //setting this status indicates that we must check which levle of approvals are necessary
                    ApprovalsManager appmngr = new ApprovalsManager(db);
                    return appmngr.setApprovals(QuoteRequest, LoginUser);
                }
                else
                {
                    return true;
                }
            }
            catch (Exception excp)
            {
                ErrorHandler.ErrorLog(excp.Message, "Data:QuoteRequestManager:SaveQuoteRequestMain", "");
                return false;
            }
        }


        /// <summary>
        /// Inserts or updates one quote_request_item, looked up by request_item_id, and copies the
        /// stored id back into item. Returns false when an existing item's parent request belongs
        /// to another company, or on an exception.
        /// </summary>
        public Boolean SaveQuoteRequestItem(QuoteRequestItem item, LoginInfo LoginUser)
        {
            try
            {
                string decSep = ".";

                quote_request_item request_item = db.quote_request_item.Where(o => o.request_item_id == item.request_item_id).FirstOrDefault();

                if (request_item != null)
                {
                    int existing_quote_id = request_item.quote_id;
                    // The check uses the quote_id already stored on the item, not the incoming
                    // one, so an existing item of another company's request is never changed.
                    if (!db.quote_request.Any(q => q.quote_id == existing_quote_id && q.company_id == LoginUser.company))
                    {
                        //the item belongs to a request of another company
                        return false;
                    }
                }

                if (request_item != null)
                {
                    ////            
                    // Update
                    //

                    request_item.product_id = item.product_id;
                    request_item.product_descr = item.product_descr;
                    request_item.category_id = item.category_id;
                    request_item.category_descr = item.category_descr;
                    request_item.uom_id = item.uom_id;
                    request_item.uom_descr = item.uom_descr;
                    request_item.qty = item.qty;
                    // This moves the item to item.quote_id, which SaveQuoteRequest has set to the
                    // header's id.
                    request_item.quote_id = item.quote_id;
                    // target_cost arrives as a string and is parsed with ".", the same as in the
                    // total.
                    request_item.target_cost = languagefunctions.parseDecimal(item.target_cost, decSep);
                    request_item.comments = item.comments;
                    request_item.last_date = DateTime.Now;
                    request_item.last_time = DateTime.Now.TimeOfDay;
                    request_item.last_user = LoginUser.username;
                    request_item.source_id = item.source_id;
                }
                else
                {
                    request_item = new quote_request_item();

                    request_item.product_id = item.product_id;
                    request_item.product_descr = item.product_descr;
                    request_item.category_id = Convert.ToInt32(item.category_id);
                    request_item.category_descr = item.category_descr;
                    request_item.uom_id = Convert.ToInt32(item.uom_id);
                    request_item.qty = item.qty;
                    request_item.quote_id = item.quote_id;
                    request_item.target_cost = languagefunctions.parseDecimal(item.target_cost, decSep);
                    request_item.comments = item.comments;
                    request_item.uom_descr = item.uom_descr;
                    request_item.create_date = DateTime.Now;
                    request_item.create_time = DateTime.Now.TimeOfDay;
                    request_item.create_user = LoginUser.username;
                    request_item.last_date = DateTime.Now;
                    request_item.last_time = DateTime.Now.TimeOfDay;
                    request_item.last_user = LoginUser.username;
                    request_item.source_id = Convert.ToInt32(item.source_id);

                    db.quote_request_item.Add(request_item);
                }

                // Saving each item on its own gives a new row its id right away. The copy-back on
                // the next line lets SaveQuoteRequest's removal pass recognise the item and keep
                // it.
                db.SaveChanges();
                item.request_item_id = request_item.request_item_id;
                return true;
            }
            catch (Exception excp)
            {
                ErrorHandler.ErrorLog(excp.Message, "Data:QuoteRequestManager:SaveQuoteRequestItem", "");
                return false;
            }
        }


        /// <summary>
        /// Returns true when the company has at least one company_titles_chart row. A lookup error
        /// is logged and returns false, which SaveQuoteRequestMain treats like a missing chart and
        /// stores status 4.
        /// </summary>
        public Boolean ExpenseChartExists(int company_id)
        {
            try
            {
                return db.company_titles_chart.Where(c => c.company_id == company_id).Count() > 0;

            }
            catch (Exception EXC)
            {
                ErrorHandler.ErrorLog(EXC.Message, "Data:QuoteRequestManager:ExpenseChartExists", "company_id: " + company_id);
                return false;
            }
        }


        public List<TranslationItem> Mobile_GetRequestFoldersTranslations()
        {
            // Inner join of folders with their translation rows, giving one TranslationItem per
            // translation in every language. A folder without translations is left out. ID and
            // item_translation_code are always 0, and exceptions are not caught here.
            var translation_Rows = (from f in db.sys_request_folder
                                    join tr in db.sys_request_folder_translation on f.folder_id equals tr.folder_id
                                    select new TranslationItem()  // Create new instances of the POCO in the object initializer
                                    {
                                        ID = 0,
                                        item_id = tr.folder_id,
                                        item_translation_code = 0,
                                        langugage = tr.language,
                                        translation = tr.folder_name
                                    }
                          ).ToList();
            return translation_Rows;
        }

        public List<TranslationItem> Mobile_GetRequestStatusesTranslations()
        {
            // Same join for statuses: one TranslationItem per status translation in every
            // language, with the same fixed zero fields.
            var translation_Rows = (from f in db.sys_request_status
                                    join tr in db.sys_request_status_translation on f.status_id equals tr.status_id
                                    select new TranslationItem()  // Create new instances of the POCO in the object initializer
                                    {
                                        ID = 0,
                                        item_id = tr.status_id,
                                        item_translation_code = 0,
                                        langugage = tr.language,
                                        translation = tr.status_name
                                    }
            ).ToList();
            return translation_Rows;
        }


        /// <summary>
        /// Returns 1 when the conversation of convInfo's offerer company and request counts as
        /// unread for username, 0 when it counts as viewed, and null on an exception. The result is
        /// a boxed int.
        /// </summary>
        public Object getOffererConversationViewStatus(QuoteConversationInfo convInfo, string username)
        {
            try
            {
                int person_id;
                // View rows are stored per person, so the username is turned into a person id
                // before it is compared.
                person_id = ProfileManager.GetIDfromUsername(username);

                var query = db.quote_message_view_status.Where(o => o.offerer_company_id == convInfo.offerer_company_id & o.request_id == convInfo.request_id).AsQueryable();
                int status = 1;   //read
                bool mytab = false;
                int myviewed = 0;
                // mytab records that the conversation has any view row at all, and myviewed counts
                // this person's rows. Any row of this person with view_status 0 marks the
                // conversation unread.
                foreach (var qr in query)
                {
                    mytab = true;
                    if (qr.person_id == person_id)
                    {
                        myviewed = (myviewed + 1);
                        if (qr.view_status == 0)
                        {
                            status = 0; //unread
                        }
                    }
                }
                // Example: rows exist only for other people, so it is unread and returns 1. No
                // rows at all give 0. This person's rows, all with status 1, give 0.
                if (mytab && myviewed == 0) status = 0; //unread             
                if (status == 1)
                {
                    return 0; //viewed
                }
                else
                {
                    return 1;
                }
            }
            catch (Exception excp)
            {
                ErrorHandler.ErrorLog(excp.Message, "Data:quoterequestManager:getConversationViewStatus", username);
                return null;
            }
        }
    }
}
