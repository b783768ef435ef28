/*
 * Reads and saves one supplier company's offer on a quote request, and turns a request's
 * notification, target and notification-context codes into display text.
 * GetRunningRequestOfferAndItems joins two results: GetOffer gives the login company's offer
 * header, or a blank not-submitted one. GetRunningRequestItems gives each request item paired with
 * that company's offer line, plus the max cost and best submitted price when the request's
 * settings allow. SaveOffer takes the same RunningRequestInfo shape back, creating or updating the
 * quote_offer and its lines, and on submission links messages and sends notifications. All methods
 * share the class's db context, use "." for decimals and derive dates from "dd/MM/yyyy".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.POCOs;
using SELMELIN.Utilities;

namespace SELMELIN.Data
{
    public partial class QuoteRequestManager
    {
        /// <summary>
        /// Describes who is notified for request reqID, based on the request's notification_type.
        /// Type 1 yields "-" and type 2 yields a group name. Any type outside 1 to 3 yields the
        /// empty string. A notification row must exist for reqID, since notification_type is read
        /// from the result of FirstOrDefault without a null check.
        /// </summary>
        public string getRequestNotificationDescription(int reqID, string username, string language = "en")
        {
            string resultDescription = "";

            // Only the first notification row for the request is used if several exist.
            quote_request_notification qRequestNotifSettings = db.quote_request_notification.Where(n => n.quote_id == reqID).FirstOrDefault();
            int notifType = qRequestNotifSettings.notification_type;

            switch (notifType)
            {
                case 1:
                    resultDescription = "-";
                    break;
                case 2:
                    var grpName = "";
                    // The group code 1, 2 or 3 maps to a fixed English name; any other code leaves
                    // grpName empty, so the description is "".
                    int selIndx = qRequestNotifSettings.notifcation_group;
                    if (selIndx == 1)
                    {
                        grpName = "Expenses Group";
                    }
                    else if (selIndx == 2)
                    {
                        grpName = "Managers";
                    }
                    else if (selIndx == 3)
                    {
                        grpName = "Purchasers";
                    }

                    resultDescription = grpName;
                    break;
                case 3:
                    // companies[0] needs the current profile's user to belong to at least one
                    // company; with none this throws, and the method does not catch it.
                    var companies = CompanyManager.getCompaniesForUserID(CurrentProfile.LoginUser.person_id);
                    List<person> users = CompanyManager.getAllCompanyUsers(companies[0].company_id);

                    // individuals holds person ids as one comma-separated string, turned into a
                    // list of ints here.
                    var selectedPeopleIds = languagefunctions.convertCommaSepStrToIntList(qRequestNotifSettings.individuals);

                    foreach (int i in selectedPeopleIds)
                    {
                    }

                    if (resultDescription.Length > 1)
                    {
                        resultDescription = resultDescription.Substring(2, resultDescription.Length - 2);
                    }

                    break;
            }
            return resultDescription;
        }

        /// <summary>
        /// Maps a target context code to its label, returned exactly as written; codes other than
        /// 1, 2 and 3 give "".
        /// </summary>
        public string getRequestTargetContextDescription(int targetContextID)
        {
            switch (targetContextID)
            {
                case 1: return "PUBLIC";
                case 2: return "GROUP";
                case 3: return "select ION";
                default: return "";
            }
        }

        /// <summary>
        /// Maps a notification context code to an English label; unknown codes give "".
        /// </summary>
        public string getRequestNotificationContextDescription(int notificationContextID)
        {
            switch (notificationContextID)
            {
                case 1: return "Company";
                case 2: return "Group";
                case 3: return "Individuals";
                default: return "";
            }
        }

        /// <summary>
        /// Returns null when either part is null, which is how GetOffer and GetRunningRequestItems
        /// report a logged exception. A request with no items still succeeds, because
        /// GetRunningRequestItems then returns an empty list rather than null.
        /// </summary>
        public RunningRequestInfo GetRunningRequestOfferAndItems(LoginInfo loginUser,
            int quoteid, string language = "en")
        {
            try
            {
                QuoteOffer quoteOffer;
                List<RunningRequestItem> runningRequestItems;

                // The two reads are separate queries, so the header and lines are not read as one
                // consistent snapshot.
                quoteOffer = GetOffer(loginUser, quoteid);
                runningRequestItems = GetRunningRequestItems(loginUser, quoteid);

                if (quoteOffer == null || runningRequestItems == null)
                    return null;

                return new RunningRequestInfo
                {
                    quoteOffer = quoteOffer,
                    runningRequestItems = runningRequestItems
                };

            }
            catch (Exception err)
            {
                // Only the exception message is logged, and the caller sees the same null as for a
                // failed inner read.
                ErrorHandler.ErrorLog(err.Message, "Data:QuoteRequestManager:GetRunningRequestOfferAndItems", "");
                return null;
            }
        }

        public QuoteOffer GetOffer(LoginInfo loginUser,
            int quoteid, string language = "en")
        {
            try
            {
                var tmpPerson = ProfileManager.getPersonByUserID(loginUser.person_id);
                // The offer is matched by the login user's company, not the person, so every user
                // of a company sees and edits the same offer.
                int companyid = loginUser.company;

                string srvDateFormat = languagefunctions.convertDateFormat_ClnToSrv("dd/MM/yyyy");
                string decimalSeparator = ".";

                var sel_newquote = db.quote_request.Where(q => q.quote_id == quoteid).FirstOrDefault();

                // The joins are inner joins. An offer whose company or person row is missing is
                // not found, and the blank header is returned instead.
                var existingOffer = (from q in db.quote_offer
                           join cmp in db.company on q.company_id equals cmp.company_id
                           join prs in db.person on q.person_id equals prs.person_id
                           where q.company_id == companyid && q.quote_id == quoteid
                           select q).FirstOrDefault();

                QuoteOffer quoteOffer = new QuoteOffer();
                if (existingOffer != null)
                {
                    quoteOffer.comments = existingOffer.comments;
                    quoteOffer.deliverycost = languagefunctions.renderDecimal(existingOffer.deliverycost, decimalSeparator);
                    quoteOffer.Deliverydate = languagefunctions.formatDate(existingOffer.deliverydate, srvDateFormat);
                    quoteOffer.expiredate = languagefunctions.formatDate(existingOffer.expire_date, srvDateFormat);
                    quoteOffer.status = existingOffer.status;
                    quoteOffer.offer_id = existingOffer.offer_id.ToString();
                    quoteOffer.company_id = existingOffer.company_id.ToString();
                    // The top-ranking flag is evaluated for the MyRunningRequests ranking area,
                    // the same area SaveOffer uses for its result.
                    quoteOffer.isInTopRanking = offerIsInTopOffers(existingOffer.offer_id, (int)OfferInTopRankingArea.MyRunningRequests);
                }
                else
                {
                    // With no offer yet, every text field is empty and the status is notSubmitted,
                    // so the client shows an empty form.
                    quoteOffer.comments = "";
                    quoteOffer.deliverycost = "";
                    quoteOffer.Deliverydate = "";
                    quoteOffer.expiredate = "";
                    quoteOffer.offer_id = "";
                    quoteOffer.status = (int)eOfferStatus.notSubmitted;
                    quoteOffer.company_id = "";
                    quoteOffer.isInTopRanking = 0;
                }

                return quoteOffer;
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:QuoteRequestManager:GetOffer", "");
                return null;
            }
        }

        /// <summary>
        /// The request's items, each joined with the login company's offer line for it when there
        /// is one (itemIsOffered 1). The maximum cost and the best offered price are shown only
        /// where the request's settings make them visible. Returns null on any exception.
        /// </summary>
        public List<RunningRequestItem> GetRunningRequestItems(LoginInfo loginUser, int quoteid, string language = "en")
        {
            try
            {
                // Dates are rendered in the server-side form of "dd/MM/yyyy", the same form
                // SaveOffer parses back.
                string srvDateFormat = languagefunctions.convertDateFormat_ClnToSrv("dd/MM/yyyy");
                string decimalSeparator = ".";

                quote_request_setting setting = db.quote_request_setting.Where(s => s.quote_id == quoteid).FirstOrDefault();
                // A missing settings row hides both the maximum cost and the best price.
                bool showMaxCost = setting != null && setting.visiblemaxcost == 1;
                bool showBestOffer = setting != null && setting.visiblebestoffer == 1;

                // Only the login company's offer is paired with the items. Without one, offerItems
                // stays empty and no item is marked as offered.
                quote_offer offer = db.quote_offer.Where(o => o.quote_id == quoteid && o.company_id == loginUser.company).FirstOrDefault();
                List<quote_offer_item> offerItems = new List<quote_offer_item>();
                if (offer != null)
                    offerItems = db.quote_offer_item.Where(oi => oi.offer_id == offer.offer_id).ToList();

                // Best prices come from submitted offers only (status above 1), as in the rankings.
                List<int> submittedOfferIds = db.quote_offer.Where(o => o.quote_id == quoteid && o.status > (int)eOfferStatus.Saved).Select(o => o.offer_id).ToList();
                // All submitted lines for the request are loaded once and searched in memory per
                // item. They include the login company's own submitted lines.
                List<quote_offer_item> submittedItems = db.quote_offer_item.Where(oi => submittedOfferIds.Contains(oi.offer_id)).ToList();

                List<RunningRequestItem> runningRequestItems = new List<RunningRequestItem>();
                // Items come in request_item_id order, so the list keeps the same order on every
                // call. ToList loads them before the loop runs its own per-item lookups.
                foreach (quote_request_item reqItem in db.quote_request_item.Where(i => i.quote_id == quoteid).OrderBy(i => i.request_item_id).ToList())
                {
                    RunningRequestItem item = new RunningRequestItem();
                    item.quote_item_id = reqItem.request_item_id;
                    item.quote_id = reqItem.quote_id;
                    item.itemCode = reqItem.product_id.ToString();
                    item.itemDescr = reqItem.product_descr;
                    item.itemGroup = reqItem.category_id.ToString();
                    item.itemGroupdescr = reqItem.category_descr;
                    item.UOM = reqItem.uom_id.ToString();
                    item.UOMdescr = reqItem.uom_descr;
                    item.QTY = languagefunctions.renderDecimal(reqItem.qty, decimalSeparator);
                    item.maxCpUOM = showMaxCost ? languagefunctions.renderDecimal(reqItem.target_cost, decimalSeparator) : "";

                    // The lowest price wins. With submitted lines priced 12.50 and 9.90 for an
                    // item, the best price shown is 9.90. Ties take whichever line comes first.
                    quote_offer_item best = submittedItems.Where(oi => oi.request_item_id == reqItem.request_item_id).OrderBy(oi => oi.price).FirstOrDefault();
                    item.best_offer_item_price = (showBestOffer && best != null) ? languagefunctions.renderDecimal(best.price, decimalSeparator) : "";

                    // If the company's offer holds several lines for one request item, only the
                    // first is shown.
                    quote_offer_item offItem = offerItems.Where(oi => oi.request_item_id == reqItem.request_item_id).FirstOrDefault();
                    // Items without an offer line keep their offer fields unset, which is how the
                    // client tells offered items from the rest.
                    if (offItem != null)
                    {
                        item.itemIsOffered = 1;
                        item.offer_item_id = offItem.offer_item_id;
                        item.offer_product_id = offItem.product_id;
                        item.offer_productDescr = offItem.product_descr;
                        item.offer_source_id = offItem.source_id.ToString();
                        item.offer_itemGroup = offItem.product_group.ToString();
                        item.offer_itemGroupdescr = offItem.product_group_descr;
                        item.offer_QTY = languagefunctions.renderDecimal(offItem.qty, decimalSeparator);
                        item.offer_price = languagefunctions.renderDecimal(offItem.price, decimalSeparator);
                        item.offer_UOM = offItem.uom.ToString();
                        item.offer_expire_date = languagefunctions.formatDate(offItem.expire_date, srvDateFormat);
                        item.offer_status = offItem.status;
                        item.enable_upgrade_offer = offItem.enable_upgrade_offer;
                        item.deliverydate = languagefunctions.formatDate(offItem.deliverydate, srvDateFormat);
                        item.deliverycost = languagefunctions.renderDecimal(offItem.deliverycost, decimalSeparator);
                        item.isInTopRanking = offerItemIsInTopOffers(offItem.offer_id, offItem.request_item_id, (int)OfferInTopRankingArea.MyRunningRequests);
                    }

                    runningRequestItems.Add(item);
                }

                return runningRequestItems;
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:QuoteRequestManager:GetRunningRequestItems", "");
                return null;
            }
        }

        /// <summary>
        /// Saves the login company's offer from client data. The offer is created when no offer
        /// with the given offer_id belongs to the login company. Otherwise the existing offer is
        /// updated. offerStatus is the status being saved; Submitted also triggers message linking
        /// and notifications. Returns the new status, the offer id and the added or updated lines,
        /// or null after logging an exception.
        /// </summary>
        public RunningRequestInfo SaveOffer(RunningRequestInfo item, LoginInfo loginUser, int offerStatus = 1)
        {
            try
            {
                quote_offer returnOfferMain;

                notificationManager manNotification = new notificationManager(db);

                RunningRequestInfo tmpRRInfo = new RunningRequestInfo();
                RunningRequestMain retOfferMain = new RunningRequestMain();
                List<RunningRequestItem> retOfferItem = new List<RunningRequestItem>();
    

                int initStatus = 0;
                bool isFirstOfferSubmit = false;
                List<quote_offer_item> itemsMain = new List<quote_offer_item>();

                string srvDateFormat = SELMELIN.Utilities.languagefunctions.convertDateFormat_ClnToSrv("dd/MM/yyyy");
                string decimalSeparator = ".";

                // quote_id must parse as an integer; otherwise the exception is caught below and
                // null is returned.
                int tmp_rrQuoteId = int.Parse(item.runningRequest.quote_id);
                int tmp_rrOfferId = 0;
                // A null offer_id becomes 0, which matches no offer, so the create branch runs.
                if (item.runningRequest.offer_id != null)
                    tmp_rrOfferId = int.Parse(item.runningRequest.offer_id);

                // These settings are read up front but used only when submitting, where their
                // onoffer and onchangeoffer flags are read without a null check.
                quote_request_notification qRequestNotifSettings = db.quote_request_notification.Where(q => q.quote_id == tmp_rrQuoteId).FirstOrDefault();

                quote_offer newOfferMain = new quote_offer();
                // The lookup requires both the offer id and the login company, so an offer id
                // owned by another company also leads to a new offer.
                newOfferMain = db.quote_offer.Where(c => c.offer_id == tmp_rrOfferId && c.company_id == loginUser.company).FirstOrDefault();
                if (newOfferMain == null)
                {
                    // The flag is set even when the new offer is only Saved; notifications below
                    // also require offerStatus to be Submitted.
                    isFirstOfferSubmit = true;

                    newOfferMain = new quote_offer();
                    newOfferMain.comments = item.runningRequest.offer_comments == null ? "" : item.runningRequest.offer_comments;
                    newOfferMain.company_id = loginUser.company;
                    newOfferMain.create_date = DateTime.Now;
                    newOfferMain.create_time = DateTime.Now.TimeOfDay;
                    newOfferMain.last_date = DateTime.Now;
                    newOfferMain.last_time = DateTime.Now.TimeOfDay;
                    newOfferMain.deliverycost = languagefunctions.parseDecimal(item.runningRequest.offer_deliverycost, decimalSeparator);
                    DateTime tmp_deliverdate = languagefunctions.parseDate(item.runningRequest.offer_Deliverydate, srvDateFormat);
                    DateTime tmp_expiredate = languagefunctions.parseDate(item.runningRequest.offer_expiredate, srvDateFormat);
                    newOfferMain.deliverydate = tmp_deliverdate;
                    newOfferMain.expire_date = tmp_expiredate;                                        
                    newOfferMain.person_id = loginUser.person_id;
                    tmp_rrQuoteId = int.Parse(item.runningRequest.quote_id);
                    newOfferMain.quote_id = tmp_rrQuoteId;
                    newOfferMain.status = offerStatus;
                    db.quote_offer.Add(newOfferMain);
                    // Saving the header first populates newOfferMain.offer_id, which each new line
                    // below copies into its offer_id.
                    db.SaveChanges();
                    returnOfferMain = newOfferMain;

                    foreach (RunningRequestItem t in item.runningRequestItems)
                    {
                        // Lines marked deleted or not offered are skipped; on a first save there
                        // is nothing stored to remove.
                        if (!t.isDeleted & t.itemIsOffered == 1)
                        {
                            quote_offer_item tmpOfferItem = new quote_offer_item();
                            tmpOfferItem.price = languagefunctions.parseDecimal(t.offer_price, decimalSeparator);
                            tmpOfferItem.product_descr = t.offer_productDescr;
                            tmpOfferItem.product_group = short.Parse(t.offer_itemGroup);
                            tmpOfferItem.product_group_descr = t.offer_itemGroupdescr;
                            tmpOfferItem.product_id = t.offer_product_id;
                            tmpOfferItem.source_id = int.Parse(t.offer_source_id);
                            tmpOfferItem.qty = Int32.Parse(t.offer_QTY);
                            tmpOfferItem.uom = int.Parse(t.offer_UOM);
                            tmpOfferItem.request_item_id = t.quote_item_id;
                            tmpOfferItem.offer_id = newOfferMain.offer_id;
                            DateTime temp_expireDate = languagefunctions.parseDate(t.offer_expire_date, srvDateFormat);
                            tmpOfferItem.expire_date = temp_expireDate;

                            DateTime temp_deliveryDate = languagefunctions.parseDate(t.deliverydate, srvDateFormat);
                            tmpOfferItem.deliverydate = temp_deliveryDate;
                            tmpOfferItem.deliverycost = languagefunctions.parseDecimal(t.deliverycost, decimalSeparator);

                            tmpOfferItem.create_date = DateTime.Now;
                            tmpOfferItem.create_time = DateTime.Now.TimeOfDay;
                            tmpOfferItem.last_date = DateTime.Now;
                            tmpOfferItem.last_time = DateTime.Now.TimeOfDay;

                            db.quote_offer_item.Add(tmpOfferItem);
                            itemsMain.Add(tmpOfferItem);
                        }
                    }
                }
                else
                {
                    // The stored status before this save decides below whether an offer or an
                    // offer-change notification is sent.
                    initStatus = newOfferMain.status;
                    // Going from Saved to Submitted counts as a first submission, so it sends the
                    // new-offer notification rather than the change notification.
                    if (initStatus == (int)eOfferStatus.Saved && offerStatus == (int)eOfferStatus.Submitted)
                    {
                        isFirstOfferSubmit = true;
                    }
                    // Any save with status 2 or more clears the header's enable_upgrade_offer
                    // flag.
                    if (offerStatus >= 2)
                    {
                        newOfferMain.enable_upgrade_offer = 0;
                    }
                    newOfferMain.comments = item.runningRequest.offer_comments == null ? "" : item.runningRequest.offer_comments;
                    newOfferMain.deliverycost = languagefunctions.parseDecimal(item.runningRequest.offer_deliverycost, decimalSeparator);
                    DateTime temp_deliverydate = languagefunctions.parseDate(item.runningRequest.offer_Deliverydate, srvDateFormat);
                    newOfferMain.deliverydate = temp_deliverydate;
                    DateTime temp_expiredate = languagefunctions.parseDate(item.runningRequest.offer_expiredate, srvDateFormat);
                    newOfferMain.expire_date = temp_expiredate;
                    newOfferMain.last_date = DateTime.Now;
                    newOfferMain.last_time = DateTime.Now.TimeOfDay;
                    // The saving user becomes the offer's person, replacing whoever saved before.
                    newOfferMain.person_id = loginUser.person_id;
                    newOfferMain.quote_id = int.Parse(item.runningRequest.quote_id);
                    newOfferMain.status = offerStatus;
                    newOfferMain.company_id = loginUser.company;

                    returnOfferMain = newOfferMain;

                    // Each incoming line takes one of four paths. Not deleted, offered and with id
                    // 0 means add. Not deleted, offered and with an id means update. Not deleted
                    // and not offered means leave any stored line untouched. Deleted with an id
                    // means remove; deleted with id 0 is ignored.
                    foreach (RunningRequestItem offItem in item.runningRequestItems)
                    {
                        if (!offItem.isDeleted) // irrespective of itemIsOffered status (cause updating)
                        {
                            if (offItem.itemIsOffered == 1) // if we don't want to offer it, there's no need to save its data
                            {
                                if (offItem.offer_item_id == 0) // if there's no offer for this item process will "add" the item
                                {
                                    quote_offer_item tmpOfferItem = new quote_offer_item();
                                    tmpOfferItem.price = languagefunctions.parseDecimal(offItem.offer_price, decimalSeparator);
                                    tmpOfferItem.product_descr = offItem.offer_productDescr;
                                    tmpOfferItem.product_group = short.Parse(offItem.offer_itemGroup);
                                    tmpOfferItem.product_group_descr = offItem.offer_itemGroupdescr;
                                    tmpOfferItem.product_id = offItem.offer_product_id;
                                    tmpOfferItem.source_id = int.Parse(offItem.offer_source_id);
                                    tmpOfferItem.qty = Int32.Parse(offItem.offer_QTY);
                                    tmpOfferItem.uom = int.Parse(offItem.offer_UOM);
                                    tmpOfferItem.request_item_id = offItem.quote_item_id;
                                    tmpOfferItem.offer_id = newOfferMain.offer_id;
                                    DateTime temp_expireDate = languagefunctions.parseDate(offItem.offer_expire_date, srvDateFormat);
                                    tmpOfferItem.expire_date = temp_expireDate;

                                    DateTime temp_deliveryDate = languagefunctions.parseDate(offItem.deliverydate, srvDateFormat);
                                    tmpOfferItem.deliverydate = temp_deliveryDate;
                                    tmpOfferItem.deliverycost = languagefunctions.parseDecimal(offItem.deliverycost, decimalSeparator);

                                    tmpOfferItem.create_date = DateTime.Now;
                                    tmpOfferItem.create_time = DateTime.Now.TimeOfDay;
                                    tmpOfferItem.last_date = DateTime.Now;
                                    tmpOfferItem.last_time = DateTime.Now.TimeOfDay;

                                    db.quote_offer_item.Add(tmpOfferItem);
                                    itemsMain.Add(tmpOfferItem);

                                }
                                else if (offItem.offer_item_id != 0) // process will "update" the item
                                {

                                    // The lookup is limited to this offer, so an offer_item_id
                                    // from another offer finds nothing and the line is skipped.
                                    quote_offer_item newOfferItem = db.quote_offer_item.Where(o => o.offer_item_id == offItem.offer_item_id && o.offer_id == newOfferMain.offer_id).FirstOrDefault();
                                    if (newOfferItem != null)
                                    {
                                        // Saving a line clears its own enable_upgrade_offer flag,
                                        // whatever the new status.
                                        newOfferItem.enable_upgrade_offer = 0;

                                        DateTime temp_expireDate = languagefunctions.parseDate(offItem.offer_expire_date, srvDateFormat);
                                        // History is written only while saving as Submitted. It is
                                        // written before the fields are overwritten, so it
                                        // receives the line still holding its stored values. The
                                        // single | evaluates every comparison, so every parse
                                        // runs.
                                        if (offerStatus == (int)eOfferStatus.Submitted) // submitted offer. is updating so track it as UPDATED if data is different
                                        {
                                            // Only price, description, group, unit, request item,
                                            // offer and expiry count as changes. A price going
                                            // from 10.00 to 9.50 records Updated. A change to
                                            // quantity, delivery date, delivery cost, product id
                                            // or source alone records nothing.
                                            if ((newOfferItem.price != languagefunctions.parseDecimal(offItem.offer_price, decimalSeparator)) |
                                                (newOfferItem.product_descr != offItem.offer_productDescr) |
                                                (newOfferItem.product_group != Int32.Parse(offItem.offer_itemGroup)) |
                                                (newOfferItem.uom != int.Parse(offItem.offer_UOM)) |
                                                (newOfferItem.request_item_id != offItem.quote_item_id) |
                                                (newOfferItem.offer_id != newOfferMain.offer_id) |
                                                (newOfferItem.expire_date != temp_expireDate))
                                            {
                                                insertOfferUpdateActionToHistory(newOfferItem, loginUser.person_id, (int)(eActionType.Updated));
                                            }
                                        }

                                        newOfferItem.price = languagefunctions.parseDecimal(offItem.offer_price, decimalSeparator);
                                        newOfferItem.product_descr = offItem.offer_productDescr;
                                        newOfferItem.product_group = short.Parse(offItem.offer_itemGroup);
                                        newOfferItem.product_group_descr = offItem.offer_itemGroupdescr;
                                        newOfferItem.product_id = offItem.offer_product_id;
                                        newOfferItem.source_id = int.Parse(offItem.offer_source_id);
                                        newOfferItem.qty = Int32.Parse(offItem.offer_QTY);
                                        newOfferItem.uom = int.Parse(offItem.offer_UOM);
                                        newOfferItem.request_item_id = offItem.quote_item_id;
                                        newOfferItem.offer_id = newOfferMain.offer_id;
                                        newOfferItem.expire_date = temp_expireDate;

                                        DateTime temp_deliveryDate = languagefunctions.parseDate(offItem.deliverydate, srvDateFormat);
                                        newOfferItem.deliverydate = temp_deliveryDate;
                                        newOfferItem.deliverycost = languagefunctions.parseDecimal(offItem.deliverycost, decimalSeparator);

                                        newOfferItem.last_date = DateTime.Now;
                                        newOfferItem.last_time = DateTime.Now.TimeOfDay;
                                        // Updated lines join added lines in itemsMain so the
                                        // caller gets their ids and ranking flags.
                                        itemsMain.Add(newOfferItem);
                                    }
                                }
                            }
                        }
                        else if (offItem.offer_item_id != 0)
                        {
                            // Removal is limited to lines of this offer. A removal from a
                            // submitted offer is first recorded in history as Deleted.
                            quote_offer_item newOfferItem = db.quote_offer_item.Where(o => o.offer_item_id == offItem.offer_item_id && o.offer_id == newOfferMain.offer_id).FirstOrDefault();
                            if (newOfferItem != null)
                            {
                                if (offerStatus == (int)eOfferStatus.Submitted) // submitted offer. is removing it so track it as DELETED
                                {
                                    insertOfferUpdateActionToHistory(newOfferItem, loginUser.person_id, (int)(eActionType.Deleted));
                                }
                                db.quote_offer_item.Remove(newOfferItem);
                            }
                        }
                    }

                }

                // One SaveChanges commits every update, addition and removal together. It also
                // fills offer_item_id on the new lines before they are copied into the result.
                db.SaveChanges();

                retOfferMain.offer_id = returnOfferMain.offer_id.ToString();
                retOfferMain.offer_status = returnOfferMain.status.ToString();
                retOfferMain.isInTopRanking = offerIsInTopOffers(returnOfferMain.offer_id, (int)OfferInTopRankingArea.MyRunningRequests);
                // The stored status becomes English text; any code outside the five listed also
                // reads "Not Submitted".
                switch (returnOfferMain.status)
                {
                    case (int)eOfferStatus.notSubmitted:
                        retOfferMain.offer_status_descr = "Not Submitted";
                        break;
                    case (int)eOfferStatus.Saved:
                        retOfferMain.offer_status_descr = "Saved";
                        break;
                    case (int)eOfferStatus.Submitted:
                        retOfferMain.offer_status_descr = "Submitted";
                        break;
                    case (int)eOfferStatus.Accepted:
                        retOfferMain.offer_status_descr = "Accepted";
                        break;
                    case (int)eOfferStatus.Rejected:
                        retOfferMain.offer_status_descr = "Rejected";
                        break;
                    default:
                        retOfferMain.offer_status_descr = "Not Submitted";
                        break;
                }
                // On a first save, last_date is the creation moment.
                retOfferMain.offer_last_update = languagefunctions.formatDate(returnOfferMain.last_date, srvDateFormat);

                // The result lists only the lines added or updated in this call, with ids and
                // ranking flags; removed lines and untouched stored lines are absent.
                for (int i = 0; i < itemsMain.Count; i++)
                {
                    var tmpOfferItemAdded = new RunningRequestItem();
                    tmpOfferItemAdded.offer_item_id = itemsMain[i].offer_item_id;
                    tmpOfferItemAdded.quote_item_id = itemsMain[i].request_item_id;
                    tmpOfferItemAdded.isInTopRanking = offerItemIsInTopOffers(itemsMain[i].offer_id,
                            itemsMain[i].request_item_id,
                            (int)OfferInTopRankingArea.MyRunningRequests);

                    retOfferItem.Add(tmpOfferItemAdded);
                }

                tmpRRInfo.runningRequest = retOfferMain;
                tmpRRInfo.runningRequestItems = retOfferItem;

                if (offerStatus == (int)eOfferStatus.Submitted)
                {
                    #region OFFER STATUS = Submitted
                    // The offerer's company is taken from company_people by person, a separate
                    // source from loginUser.company used elsewhere in this method.
                    int offererCompID = (from c in db.company_people
                                         where c.person_id == loginUser.person_id
                                         select c.company_id).FirstOrDefault();

                    var filteredMessages = from o in db.quote_message
                                           where o.offerer_company_id == offererCompID &
                                            o.request_id == returnOfferMain.quote_id
                                           select o;

                    // Every message between that company and this request is attached to the
                    // offer. The change is stored by the final SaveChanges.
                    foreach (var t in filteredMessages)
                    {
                        t.offer_id = Int32.Parse(retOfferMain.offer_id);
                    };
                    #endregion OFFER STATUS = Submitted

                    #region NOTIFICATIONS
                    if ((isFirstOfferSubmit == true) && (offerStatus == (int)eOfferStatus.Submitted))
                    {
                        #region ON QUOTE OFFER
                        // Offer notifications go out only when the request's settings turn them
                        // on.
                        if (qRequestNotifSettings.onoffer == 1)
                        {
                            int tmpoffid = Int32.Parse(retOfferMain.offer_id);
                            // The request id is read back from the saved offer, then the request
                            // row is loaded for its number and description in the text.
                            int quotid = (from o in db.quote_offer
                                          where o.offer_id == tmpoffid
                                          select o.quote_id).FirstOrDefault();

                            quote_request t = db.quote_request.Where(o => o.quote_id == quotid).FirstOrDefault();
                            int companyId = t.company_id;

                            // Recipients come from the requesting side's notification settings,
                            // not from the offerer.
                            List<person> notifiedPeople = getNotifiedCompanyPeople(qRequestNotifSettings);
                            // Despite its name, requestId holds the requesting company's
                            // company_id, and that value is what CreateNewNotification receives
                            // last.
                            int requestId = (from q in db.quote_request
                                             where q.quote_id == qRequestNotifSettings.quote_id
                                             select q.company_id).FirstOrDefault();
                            company companyOfferer = db.company.Where(o => o.company_id == loginUser.company).FirstOrDefault();
                            foreach (person notifiedP in notifiedPeople)
                            {
                                // Each recipient gets an in-app notification and an English mail
                                // with the same title. The mail's success flag is not checked, so
                                // the loop continues either way.
                                string notifTitle = "Company '" + companyOfferer.name + "' made an offer for your request: #" + t.quote_id + ": '" + t.quote_descr + "'";
                                string notifDescr = "You received a new offer for your company's request.";
                                manNotification.CreateNewNotification(notifiedP.person_id, "Request", notifTitle,
                                    notifDescr, "Info", 0, requestId);
                                bool sentMailSuccess = Messaging.OldMessenger.SendGeneralNotificationMail(
                                    notifiedP.email, notifTitle,
                                    "SELMELIN: " + notifDescr, "en");
                            }
                        }
                        #endregion ON QUOTE OFFER
                    }
                    else if (!isFirstOfferSubmit && (offerStatus == (int)eOfferStatus.Submitted) && (initStatus == (int)eOfferStatus.Submitted))
                    {
                        #region ON QUOTE OFFER CHANGE
                        // A change notification is sent only when an offer that was already
                        // Submitted is submitted again and the settings enable it. Saved to Saved
                        // or Submitted to Saved send nothing.
                        if (qRequestNotifSettings.onchangeoffer == 1)
                        {
                            int tmpoffid = Int32.Parse(retOfferMain.offer_id);
                            int quotid = (from o in db.quote_offer
                                          where o.offer_id == tmpoffid
                                          select o.quote_id).FirstOrDefault();

                            quote_request t = db.quote_request.Where(o => o.quote_id == quotid).FirstOrDefault();
                            int companyId = t.company_id;
                            List<person> notifiedPeople = getNotifiedCompanyPeople(qRequestNotifSettings);
                            company tmpCompany = db.company.Where(o => o.company_id == loginUser.company).FirstOrDefault();
                            int requestId = (from q in db.quote_request
                                             where q.quote_id == qRequestNotifSettings.quote_id
                                             select q.company_id).FirstOrDefault();
                            foreach (person notifiedP in notifiedPeople)
                            {
                                // The change texts name the offering company and repeat the
                                // request number and description in both title and body.
                                string notifTitle = "Company '" + tmpCompany.name + "' upgraded their offer for your request: #" + t.quote_id + ": '" + t.quote_descr + "'";
                                string notifDescr = "An offerer upgraded his offer for #" + t.quote_id + ": '" + t.quote_descr + "'";
                                manNotification.CreateNewNotification(notifiedP.person_id, "Request", notifTitle,
                                    notifDescr, "Info", 0, requestId);
                                bool sentMailSuccess = Messaging.OldMessenger.SendGeneralNotificationMail(
                                    notifiedP.email, notifTitle,
                                    "SELMELIN: " + notifDescr, "en");
                            }
                        }
                        #endregion ON QUOTE OFFER CHANGE
                    }
                    #endregion NOTIFICATIONS
                }
                
                // This second save stores the offer_id now set on the linked messages.
                db.SaveChanges();

                return tmpRRInfo;
            }
            catch (Exception err)
            {
                // Any exception is logged and null returned. Changes committed by an earlier
                // SaveChanges in this call stay in the database.
                ErrorHandler.ErrorLog(err.Message, "Data:QuoteRequestManager:SaveOffer", "");
                return null;
            }
        }
    }
}
