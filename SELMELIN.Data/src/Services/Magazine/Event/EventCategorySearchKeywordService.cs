/*
 * Synchronises the search-keyword links of one event category with a submitted list and returns
 * the resulting keyword texts. Submitted items with a nonzero id refer to existing keywords. Items
 * with id 0 carry new label text, which is inserted as a keyword and then linked. Links already
 * stored are compared by keyword id: matches are upserted again, unmatched submitted ids get new
 * link rows, and stored links missing from the submission are deleted. Any exception is logged and
 * turned into a null result.
 */
using SELMELIN.Data.Repositories.Classes.Magazine.Event;
using SELMELIN.Data.Repositories.Classes.Magazine;
using SELMELIN.POCOs.Magazine;
using SELMELIN.POCOs.Magazine.Events;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Services.Magazine.Event
{
    public class EventCategorySearchKeywordService
    {
        #region Properties

        /// <summary>
        /// Connection string and provider that both string constructors pass to the two
        /// repositories; the injecting constructor leaves them null.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Created only by the four-argument constructor, from the separate files connection
        /// settings, so it is null after the other constructors.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        private SearchKeywordRepository searchKeywordRepo { get; set; }
        private EventCategorySearchKeywordRepository eventCategorySearchKeywordRepo { get; set; }

        #endregion Properties

        #region Constructors

        public EventCategorySearchKeywordService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            this.eventCategorySearchKeywordRepo = new EventCategorySearchKeywordRepository(dbconnstr, dbprovider, "id");
            this.searchKeywordRepo = new SearchKeywordRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public EventCategorySearchKeywordService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            this.eventCategorySearchKeywordRepo = new EventCategorySearchKeywordRepository(dbconnstr, dbprovider, "id");
            this.searchKeywordRepo = new SearchKeywordRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Uses the given repositories as they are; the connection fields and notification service
        /// stay null.
        /// </summary>
        public EventCategorySearchKeywordService(EventCategorySearchKeywordRepository eventCategorySearchKeywordRepo, SearchKeywordRepository searchKeywordRepo)
        {
            this.eventCategorySearchKeywordRepo = eventCategorySearchKeywordRepo;
            this.searchKeywordRepo = searchKeywordRepo;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// The submission is the full desired set, so any stored link left out of it is deleted;
        /// personID and companyID are passed through to every upsert.
        /// </summary>
        public List<EventCategorySearchKeywordVM> SaveEventCategorySearchKeywords(List<EventCategorySearchKeywordVM> searchKeywords, int eventCategoryID, int personID, int companyID)
        {
            try
            {
                List<EventCategorySearchKeyword> existingSearchKeywords = new List<EventCategorySearchKeyword>();
                existingSearchKeywords = this.eventCategorySearchKeywordRepo.GetExistingEventCategorySearchKeywords(companyID, eventCategoryID);
                if (existingSearchKeywords != null)
                {
                    // Example: submitted items (id 5), (id 0, label "x") and (id 9) give old ids
                    // [5, 9] and new texts ["x"].
                    List<int> oldSearchKeywordsIds = searchKeywords.Where(x => x.id != 0).Select(x => x.id).ToList();
                    List<string> newSearchKeywordTexts = searchKeywords.Where(x => x.id == 0).Select(x => x.label).ToList();
                    List<EventCategorySearchKeyword> newSearchKeywords = new List<EventCategorySearchKeyword>();

                    foreach (int searchKeywordId in oldSearchKeywordsIds)
                    {
                        newSearchKeywords.Add(new EventCategorySearchKeyword()
                        {
                            search_keyword_id = searchKeywordId
                        });
                    }

                    // With stored links for keywords 5 and 7 and submitted ids 5 and 9, keyword 5
                    // is upserted again, 9 is inserted and 7 is deleted. Only id-bearing items
                    // take part in this comparison.
                    List<EventCategorySearchKeyword> existingSearchKeywordsToInsert = existingSearchKeywords.Where(ea => newSearchKeywords.Any(na => na.search_keyword_id == ea.search_keyword_id)).ToList();
                    List<EventCategorySearchKeyword> newSearchKeywordsToInsert = newSearchKeywords.Where(na => !existingSearchKeywords.Any(ea => ea.search_keyword_id == na.search_keyword_id)).ToList();
                    List<EventCategorySearchKeyword> searchKeywordsToDelete = existingSearchKeywords.Where(ea => !newSearchKeywords.Any(na => na.search_keyword_id == ea.search_keyword_id)).ToList();
                    foreach (var eska in existingSearchKeywordsToInsert)
                    {
                        // The audit user comes from the current login profile, while personID goes
                        // separately to the upsert call.
                        eska.last_update = DateTime.Now;
                        eska.last_user = SELMELIN.Data.CurrentProfile.LoginUser.person_id;
                        this.eventCategorySearchKeywordRepo.UpsertEventCategorySearchKeyword(eska, personID, companyID);
                    }
                    foreach (var neask in newSearchKeywordsToInsert)
                    {
                        // These rows carried only a keyword id, so category, company and creation
                        // audit fields must be filled before the upsert.
                        neask.event_category_id = eventCategoryID;
                        neask.company_id = companyID;
                        neask.last_update = DateTime.Now;
                        neask.last_user = SELMELIN.Data.CurrentProfile.LoginUser.person_id;
                        neask.create_user = SELMELIN.Data.CurrentProfile.LoginUser.person_id;
                        neask.create_date = DateTime.Now;
                        this.eventCategorySearchKeywordRepo.UpsertEventCategorySearchKeyword(neask, personID, companyID);
                    }
                    foreach (var neask in searchKeywordsToDelete)
                    {
                        this.eventCategorySearchKeywordRepo.Delete(neask);
                    }
                    // Runs after the deletions, so links created here are not removed in the same
                    // call. If the keyword insert returns null, that label is skipped without a
                    // link.
                    foreach (string searchKeywordText in newSearchKeywordTexts)
                    {
                        SearchKeyword sk = new SearchKeyword()
                        {
                            description = searchKeywordText,
                            create_user = personID,
                            last_user = personID,
                            company_id = companyID,
                        };
                        sk = this.searchKeywordRepo.Insert(sk);
                        if (sk != null)
                        {
                            // Only the category and keyword ids are set here; company and user go
                            // to the upsert as arguments.
                            EventCategorySearchKeyword eska = new EventCategorySearchKeyword()
                            {
                                event_category_id = eventCategoryID,
                                search_keyword_id = sk.id,
                            };
                            this.eventCategorySearchKeywordRepo.UpsertEventCategorySearchKeyword(eska, personID, companyID);


                        }
                    }



                }
                else
                {
                    foreach (EventCategorySearchKeyword eska in existingSearchKeywords)
                    {
                        this.eventCategorySearchKeywordRepo.Delete(eska);
                    }
                }
                // Reads the texts back from the repository, so the result reflects every change
                // made above rather than echoing the input.
                return eventCategorySearchKeywordRepo.GetExistingSearchKeywordTexts(companyID, eventCategoryID);
            }
            catch (Exception ex)
            {
                // Callers get null on any failure, and steps completed before the exception are
                // not undone by this method.
                ErrorHandler.ErrorLog(ex.Message, "Data:EventCategorySearchKeywordService:SaveEventCategorySearchKeywords", "Company ID: " + companyID + " Event Category ID: " + eventCategoryID);
                return null;
            }
        }
        #endregion Methods
    }
}
