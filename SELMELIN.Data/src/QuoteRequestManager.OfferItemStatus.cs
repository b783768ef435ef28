/*
 * Records suppliers' responses to quote offers and summarises the cheapest offer per request item.
 * The best-offer query finds a request's items, groups every offer made on them and keeps each
 * group's lowest price. The two status setters share one pattern: change the offer item rows, save
 * them, then, for Accepted or Rejected only, notify every person linked to the offering company in
 * the app and by email. Saving happens before any notification, so an exception while notifying
 * still leaves the new status stored, though the method then returns false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.Messaging;

namespace SELMELIN.Data
{
    public partial class QuoteRequestManager
    {
        public List<quote_offer_item> GetBestOfferItemsForRequest(LoginInfo loginUser, int reqID, string language)
        {
            ProfileManager.getPersonByUsername(loginUser.username);

            // Kept as an unexecuted query so that it becomes a subquery inside the grouping below,
            // not a separate database round trip.
            var reqItemIds = from qi in db.quote_request_item
                             where qi.quote_id == reqID
                             select qi.request_item_id;
            var groupedOffers = from oi in db.quote_offer_item
                                where reqItemIds.Contains(oi.request_item_id)
                                group oi by oi.request_item_id;
            // One row per request item that has at least one offer. For example, offers of 120, 95
            // and 110 on request item 7 give a single row with request_item_id 7 and price 95.
            // Request items without offers produce no row.
            var bestOfferItems = from oigr in groupedOffers
                                 select new { oi_price = oigr.Min(x => x.price), request_item_id = oigr.FirstOrDefault().request_item_id };
            var bestList = new List<quote_offer_item>();
            // Enumerating here runs the whole query chain against the database.
            foreach (var item in bestOfferItems)
            {
                // These are new objects, not the stored offer rows. Only request_item_id and price
                // are filled, so callers cannot tell which offer or supplier gave the best price.
                var bestItem = new quote_offer_item();
                bestItem.request_item_id = item.request_item_id;
                bestItem.price = item.oi_price;
                bestList.Add(bestItem);
            }
            return bestList;
        }

        /// <summary>
        /// Applies one status to every item of an offer in a single save. It returns false when an
        /// exception is caught and logged, and true otherwise.
        /// </summary>
        public bool setAllOfferItemStatus(LoginInfo loginUser, int offerId, int offerItemTargetStatus)
        {
            try
            {
                // INTEGRATION: Notification when supplier accepts/rejects quote request (2/2)
                var items = db.quote_offer_item.Where(o => o.offer_id == offerId).ToList();
                if (items == null) return false;

                // The offer row supplies the company to notify and the quote request to describe.
                // It is used only in the notification branches below.
                quote_offer offer = db.quote_offer.Where(o => o.offer_id == offerId).FirstOrDefault();

                // Every item gets the same response timestamp, with date and time of day stored in
                // separate columns.
                foreach (var item in items)
                {
                    item.status = offerItemTargetStatus;
                    item.response_date = DateTime.Now;
                    item.response_time = DateTime.Now.TimeOfDay;
                }
                // One SaveChanges commits all item updates together before any notification is
                // created.
                db.SaveChanges();

                notificationManager man = new notificationManager(db);
                #region Notification for status change
                // Only Accepted and Rejected trigger messages. Any other target status is saved
                // without notifying anyone.
                if (offerItemTargetStatus == (int)eOfferStatus.Accepted)
                {
                    // Recipients are all people in company_people for the offering company, so
                    // each member receives both an in-app notification and an English email.
                    var recipients = from cp in db.company_people
                                     join p in db.person on cp.person_id equals p.person_id
                                     where cp.company_id == offer.company_id
                                     select p;

                    // If the request is missing, reading req below throws. The catch block then
                    // logs it and returns false, but the status change is already saved.
                    quote_request req = db.quote_request.Where(r => r.quote_id == offer.quote_id).FirstOrDefault();

                    string subject = "Offer acceptance notification.";
                    string body = "The offer of your company for all items of request '#" + req.quote_id + ": " + req.quote_descr + "' has been accepted. ";

                    foreach (var recipient in recipients)
                    {
                        // The notification is created through the manager that shares this db
                        // context, followed by a separate email to the person's stored address.
                        man.CreateNewNotification(recipient.person_id, "Request", body, "SELMELIN: " + subject, "Info", 0, offer.company_id);
                        OldMessenger.SendGeneralNotificationMail(recipient.email, body, subject: subject, language: "en");
                    }
                }
                #endregion
                #region Notification for status change
                else if (offerItemTargetStatus == (int)eOfferStatus.Rejected)
                {
                    var recipients = from cp in db.company_people
                                     join p in db.person on cp.person_id equals p.person_id
                                     where cp.company_id == offer.company_id
                                     select p;

                    quote_request req = db.quote_request.Where(r => r.quote_id == offer.quote_id).FirstOrDefault();

                    string subject = "Offer decline notification.";
                    string body = "The offer of your company for all items of request '#" + req.quote_id + ": " + req.quote_descr + "' has been declined. ";

                    foreach (var recipient in recipients)
                    {
                        man.CreateNewNotification(recipient.person_id, "Request", body, "SELMELIN: " + subject, "Info", 0, offer.company_id);
                        OldMessenger.SendGeneralNotificationMail(recipient.email, body, subject: subject, language: "en");
                    }
                }
            }
            #endregion
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuoteRequestManager:setAllOfferItemStatus", "");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Single-item version of the method above. It returns false when no item has the given id,
        /// and also when any exception is caught.
        /// </summary>
        public bool setOfferItemStatus(LoginInfo loginUser, int offerItemId, int offerItemTargetStatus)
        {
            try
            {
                // INTEGRATION: Notification when supplier accepts/rejects quote request (1/2)
                var offerItem = db.quote_offer_item.Where(o => o.offer_item_id == offerItemId).FirstOrDefault();
                if (offerItem == null) return false;

                // The parent offer is looked up through the item's offer_id to find the company
                // and request for the notification text.
                quote_offer offer = db.quote_offer.Where(o => o.offer_id == offerItem.offer_id).FirstOrDefault();

                offerItem.status = offerItemTargetStatus;
                offerItem.response_date = DateTime.Now;
                offerItem.response_time = DateTime.Now.TimeOfDay;

                // The status is persisted before notifying, as in setAllOfferItemStatus.
                db.SaveChanges();

                notificationManager man = new notificationManager(db);
                #region Notification for status change
                if (offerItemTargetStatus == (int)eOfferStatus.Accepted)
                {
                    var recipients = from cp in db.company_people
                                     join p in db.person on cp.person_id equals p.person_id
                                     where cp.company_id == offer.company_id
                                     select p;

                    quote_request req = db.quote_request.Where(r => r.quote_id == offer.quote_id).FirstOrDefault();

                    string subject = "Offer acceptance notification.";
                    // Unlike the all-items message, the body names the specific item through its
                    // product_descr.
                    string body = "The offer of your company for item: '" + offerItem.product_descr.ToString() + "' of request '#" + req.quote_id + ": " + req.quote_descr + "' has been accepted. ";

                    foreach (var recipient in recipients)
                    {
                        man.CreateNewNotification(recipient.person_id, "Request", body, "SELMELIN: " + subject, "Info", 0, offer.company_id);
                        OldMessenger.SendGeneralNotificationMail(recipient.email, body, subject: subject, language: "en");
                    }
                }
                #endregion
                #region Notification for status change
                else if (offerItemTargetStatus == (int)eOfferStatus.Rejected)
                {
                    var recipients = from cp in db.company_people
                                     join p in db.person on cp.person_id equals p.person_id
                                     where cp.company_id == offer.company_id
                                     select p;

                    quote_request req = db.quote_request.Where(r => r.quote_id == offer.quote_id).FirstOrDefault();

                    string subject = "Offer decline notification.";
                    string body = "The offer of your company for item: '" + offerItem.product_descr.ToString() + "' request '#" + req.quote_id + ": " + req.quote_descr + "' has been declined.";

                    foreach (var recipient in recipients)
                    {
                        man.CreateNewNotification(recipient.person_id, "Request", body, "SELMELIN: " + subject, "Info", 0, offer.company_id);
                        OldMessenger.SendGeneralNotificationMail(recipient.email, body, subject: subject, language: "en");
                    }
                }
            }
            #endregion
            catch (Exception ex)
            {
                // Only the exception message is logged. The caller sees a plain false with no
                // indication of whether the save or a notification failed.
                ErrorHandler.ErrorLog(ex.Message, "Data:QuoteRequestManager:setOfferItemStatus", "");
                return false;
            }
            return true;
        }
    }
}
