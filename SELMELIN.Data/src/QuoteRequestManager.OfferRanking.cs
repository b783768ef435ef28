/*
 * Answers notification and ranking questions about quote requests and their offers through the
 * shared db context, and records offer item changes. getNotifiedCompanyPeople turns one
 * notification setting into the people to notify for a quote. insertOfferUpdateActionToHistory
 * stages a snapshot of an offer item. offerItemIsInTopOffers and offerIsInTopOffers return 1 or 0
 * for whether an item or a whole offer sits among the cheapest N submitted ones. Every method logs
 * and swallows its exceptions, returning null, 0 or nothing instead.
 */
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Utilities;
using System.Data.Entity.Infrastructure;
using System.Linq.Dynamic;

namespace SELMELIN.Data
{
    public partial class QuoteRequestManager
    {
        /// <summary>
        /// Picks the people from the quote's company by notification_type. Any type other than 1, 2
        /// or 3 returns an empty list, and any exception returns null, so callers must handle both.
        /// </summary>
        public List<person> getNotifiedCompanyPeople(quote_request_notification qrnotifSettings)
        {
            try
            {
                List<person> notifiedPeople = new List<person>();

                //get the current company for check
                int companyID = db.quote_request.Where(q => q.quote_id == qrnotifSettings.quote_id).Select(q => q.company_id).FirstOrDefault();

                //order of precedence: company, group, individual 
                if (qrnotifSettings.notification_type == 1)
                {
                    //get all people in company
                    notifiedPeople = (from o in db.company_people
                                      join p in db.person on o.person_id equals p.person_id
                                      where o.company_id == companyID
                                      select p).ToList();
                }
                else if (qrnotifSettings.notification_type == 2)
                {
                    // A group member counts only when the group row also belongs to the quote's
                    // company.
                    notifiedPeople = (from o in db.company_groups_people
                                      join p in db.person on o.person_id equals p.person_id
                                      where o.company == companyID && o.group_id == qrnotifSettings.notifcation_group
                                      select p).ToList();
                }
                else if(qrnotifSettings.notification_type == 3)
                {
                    // individuals holds person ids as a comma-separated string, so "4,9" becomes
                    // [4, 9]. Ids of people not linked to the company are dropped by the company
                    // filter below.
                    List<int> individs = languagefunctions.convertCommaSepStrToIntList(qrnotifSettings.individuals);

                    notifiedPeople = (from o in db.company_people
                                      join p in db.person on o.person_id equals p.person_id
                                      where o.company_id == companyID && individs.Contains(p.person_id)
                                      select p).ToList();
                }

                return notifiedPeople;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuoteRequestManager:getNotifiedCompanyPeople", "");
                return null;
            }
        }

        /// <summary>
        /// Builds a history row from the item's current fields, plus who acted, the action type and
        /// the current date and time.
        /// </summary>
        public void insertOfferUpdateActionToHistory(quote_offer_item qoff_item, int personId, int actionType)
        {
            try
            { 
                quote_offer_item_history newHist = new quote_offer_item_history();

                newHist.action_date = DateTime.Now;
                newHist.action_time = DateTime.Now.TimeOfDay;
                newHist.action_type = actionType;
                newHist.person_id = personId;
                newHist.create_date = qoff_item.create_date;
                newHist.create_time = qoff_item.create_time;
                newHist.last_date = qoff_item.last_date;
                newHist.last_time = qoff_item.last_time;
                newHist.offer_item_id = qoff_item.offer_item_id;
                newHist.offer_id = qoff_item.offer_id;
                newHist.price = qoff_item.price;
                newHist.product_id = qoff_item.product_id;
                newHist.product_descr = qoff_item.product_descr;
                newHist.product_group = qoff_item.product_group;
                newHist.product_group_descr = qoff_item.product_group_descr;
                newHist.qty = qoff_item.qty;
                newHist.request_item_id = qoff_item.request_item_id;
                newHist.uom = qoff_item.uom;
                newHist.expire_date = qoff_item.expire_date;
                // Add only stages the row in db and nothing here saves it. The row is stored only
                // when the caller later saves the context, and a failing save is not caught here.
                db.quote_offer_item_history.Add(newHist);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuoteRequestManager:insertOfferUpdateActionToHistory", "");
            }
        }

        public int offerItemIsInTopOffers(int offerID, int requestItemID, int rankThreshold)
        {
            try
            {
                // The item must exist for this request item in this offer, and the offer must be
                // past the Saved status; otherwise the result is 0.
                var offerItem = (from oi in db.quote_offer_item
                                 join o in db.quote_offer on oi.offer_id equals o.offer_id
                                 where oi.request_item_id == requestItemID && oi.offer_id == offerID && o.status > (int)eOfferStatus.Saved
                                 select oi).FirstOrDefault();

                if (offerItem == null)
                    return 0;

                // Ranks the items of all submitted offers for the request item by unit price
                // alone, not price times quantity. The query runs when the loop enumerates it. For
                // example, with a threshold of 2 and prices 5, 7 and 9, only the items at 5 and 7
                // give 1.
                var rankedItems = (from oi in db.quote_offer_item
                                   join o in db.quote_offer on oi.offer_id equals o.offer_id
                                   where oi.request_item_id == requestItemID && o.status > (int)eOfferStatus.Saved
                                   orderby oi.price ascending
                                   select oi).Take(rankThreshold); ;

                int retVal = 0;
                foreach (quote_offer_item rankedOffer in rankedItems)
                {
                    if (rankedOffer.offer_item_id == offerItem.offer_item_id)
                    {
                        retVal = 1;
                        break;
                    }
                }
                
                return retVal;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuoteRequestManager:offerItemIsInTopOffers", "");
                return 0;
            }
        }

        /// <summary>
        /// 1 when the offer is among the rankThreshold cheapest submitted offers (status above 1)
        /// of its request, counted by the total of its items (price times quantity), else 0.
        /// </summary>
        public int offerIsInTopOffers(int offerID, int rankThreshold)
        {
            try
            {
                var offer = db.quote_offer.Where(o => o.offer_id == offerID && o.status > (int)eOfferStatus.Saved).FirstOrDefault();

                if (offer == null)
                    return 0;

                // Offer ids and their items are loaded into memory, so the totals below are
                // computed in memory rather than in the database.
                List<int> offerIds = db.quote_offer.Where(o => o.quote_id == offer.quote_id && o.status > (int)eOfferStatus.Saved).Select(o => o.offer_id).ToList();
                List<quote_offer_item> items = db.quote_offer_item.Where(oi => offerIds.Contains(oi.offer_id)).ToList();

                // Each offer's total is the sum of price times qty over its items, and an offer
                // with no items totals 0 and ranks first. For example, offer A with items 10×2 and
                // 5×1 totals 25 and offer B totals 30; with a threshold of 1 only A is kept, so A
                // returns 1 and B returns 0.
                var rankedOffers = offerIds.OrderBy(id => items.Where(oi => oi.offer_id == id).Sum(oi => oi.price * oi.qty)).Take(rankThreshold).ToList();

                // A rankThreshold of 0 or less takes nothing, so the result is 0.
                return rankedOffers.Contains(offerID) ? 1 : 0;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuoteRequestManager:offerIsInTopOffers", "");
                return 0;
            }
        }
    }
}
