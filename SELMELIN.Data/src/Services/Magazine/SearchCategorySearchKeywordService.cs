/*
 * Keeps the keyword links of one search category for one company in line with a list sent by the
 * caller, and creates new keyword records for entries that have no id yet. The constructors either
 * build the repositories from connection strings or take ready-made repositories. The save method
 * first reads the stored links. It then splits the incoming list by id, updates links that stay,
 * inserts links that are new and deletes links that are no longer listed. Next it creates a
 * keyword and a link for each new label. Finally it reads the keyword texts back from the
 * repository.
 */
using SELMELIN.Data.Repositories.Classes.Magazine;
using System;
using System.Linq;
using System.Collections.Generic;
using SynoTo.Data;
using SELMELIN.Data;
using SELMELIN.POCOs.Magazine;
using SELMELIN.Utilities;
using System.Web;
using System.Net.Mail;
using SELMELIN.POCOs;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.Data.Repositories.Classes;

namespace SELMELIN.Data.Services.Magazine
{
    public class SearchCategorySearchKeywordService
    {
        private string dbconnstr { get; set; }

        private string dbprovider { get; set; }

        /// <summary>
        /// Set only by the four-argument constructor, so it stays null when either of the other
        /// constructors is used.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }

        private SearchKeywordRepository searchKeywordRepo { get; set; }
        /// <summary>
        /// Holds the category-to-keyword links; searchKeywordRepo above holds the keyword records
        /// themselves.
        /// </summary>
        private SearchCategorySearchKeywordRepository searchCategorySearchKeywordRepo { get; set; }

        //Connection String Constructor
        public SearchCategorySearchKeywordService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;

            this.searchCategorySearchKeywordRepo = new SearchCategorySearchKeywordRepository(dbconnstr, dbprovider, "id");
            this.searchKeywordRepo = new SearchKeywordRepository(dbconnstr, dbprovider, "id");
            // The notification service gets its own connection string and provider, separate from
            // the one used for the repositories.
            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);

        }

        /// <summary>
        /// Leaves notificationsSrv null.
        /// </summary>
        public SearchCategorySearchKeywordService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;

            this.searchCategorySearchKeywordRepo = new SearchCategorySearchKeywordRepository(dbconnstr, dbprovider, "id");
            this.searchKeywordRepo = new SearchKeywordRepository(dbconnstr, dbprovider, "id");
        }
        //Used only for Mocking
        public SearchCategorySearchKeywordService(SearchCategorySearchKeywordRepository searchCategorySearchKeywordRepo, SearchKeywordRepository searchKeywordRepo)
        {
            // dbconnstr, dbprovider and notificationsSrv stay null with this constructor, so only
            // the two repositories are available.
            this.searchCategorySearchKeywordRepo = searchCategorySearchKeywordRepo;
            this.searchKeywordRepo = searchKeywordRepo;
        }

        //------------ Service Methods ---------//

        public List<SearchCategorySearchKeywordVM> SaveSearchCategorySearchKeywords(List<SearchCategorySearchKeywordVM> searchKeywords, int searchCategoryID, int personID, int companyID)
        {
            // All steps share one try, so a failure part way through is logged and null is
            // returned; writes already made by earlier loops are not undone here.
            try
            {

                List<SearchCategorySearchKeyword> existingSearchKeywords = new List<SearchCategorySearchKeyword>();
                existingSearchKeywords = searchCategorySearchKeywordRepo.GetExistingSearchCategorySearchKeywords(companyID, searchCategoryID);

                // The update, insert and delete work runs only when the repository returned a list
                // of stored links.
                if (existingSearchKeywords != null)
                {
                    // A nonzero id means an existing keyword, and id 0 means a new label. Example:
                    // input [{id 5}, {id 0, label "x"}] gives keywordsToUpdate [5] and
                    // keywordsToAdd ["x"].
                    var keywordsToUpdate = searchKeywords.Where(x => x.id != 0).Select(x => x.id).ToList();
                    var keywordsToAdd = searchKeywords.Where(x => x.id == 0).Select(x => x.label).ToList();

                    List<SearchCategorySearchKeyword> newSearchKeywords = new List<SearchCategorySearchKeyword>();
                    // Ids are wrapped in link objects so they can be compared with the stored
                    // links by search_keyword_id.
                    foreach (var item in keywordsToUpdate)
                    {
                        newSearchKeywords.Add(new SearchCategorySearchKeyword()
                        {
                            search_keyword_id = item
                        });
                    }

                    // Matching uses search_keyword_id only. Example: stored links to keywords 3
                    // and 5 and input ids 5 and 7 give update {5}, insert {7} and delete {3}. If
                    // the input lists id 7 twice, it is inserted twice.
                    List<SearchCategorySearchKeyword> keywordsToBeUpdated = existingSearchKeywords.Where(ea => newSearchKeywords.Any(na => na.search_keyword_id == ea.search_keyword_id)).ToList();
                    List<SearchCategorySearchKeyword> keywordsInsert = newSearchKeywords.Where(na => !existingSearchKeywords.Any(ea => ea.search_keyword_id == na.search_keyword_id)).ToList();
                    List<SearchCategorySearchKeyword> keywordsToBeDeleted = existingSearchKeywords.Where(ea => !newSearchKeywords.Any(na => na.search_keyword_id == ea.search_keyword_id)).ToList();

                    //Update
                    foreach (var item in keywordsToBeUpdated)
                    {
                        // Audit fields come from CurrentProfile.LoginUser, while personID and
                        // companyID are passed to the upsert separately.
                        item.last_update = DateTime.Now;
                        item.last_user = CurrentProfile.LoginUser.person_id;
                        searchCategorySearchKeywordRepo.UpsertSearchCategorySearchKeyword(item, personID, companyID);
                    }

                    //Insert
                    foreach (var item in keywordsInsert)
                    {
                        // Link objects built above carry only search_keyword_id, so category,
                        // company and audit fields are filled in before the insert.
                        item.search_category_id = searchCategoryID;
                        item.company_id = companyID;
                        item.last_update = DateTime.Now;
                        item.last_user = CurrentProfile.LoginUser.person_id;
                        item.create_user = CurrentProfile.LoginUser.person_id;
                        item.create_date = DateTime.Now;

                        searchCategorySearchKeywordRepo.UpsertSearchCategorySearchKeyword(item, personID, companyID);
                    }

                    // Only the link rows are deleted here; the keyword records they pointed to are
                    // not touched by this method.
                    foreach (var item in keywordsToBeDeleted)
                    {
                        searchCategorySearchKeywordRepo.Delete(item);
                    }

                    // New labels are handled last. Their new links are not in
                    // existingSearchKeywords, so the delete loop above cannot remove them. No
                    // lookup of existing descriptions is made, so each label produces a new
                    // keyword record.
                    foreach (var item in keywordsToAdd)
                    {
                        SearchKeyword searchKeyword = new SearchKeyword()
                        {
                            description = item,
                            create_user = personID,
                            last_user = personID,
                            company_id = companyID,
                        };

                        var result = searchKeywordRepo.Insert(searchKeyword);
                        // When Insert returns null, the label is skipped with no link and no
                        // error.
                        if (result != null)
                        {
                            // Unlike the insert loop, only category and keyword ids are set on
                            // this link; personID and companyID go to the upsert as arguments.
                            SearchCategorySearchKeyword newItem = new SearchCategorySearchKeyword() {
                                search_category_id = searchCategoryID,
                                search_keyword_id = result.id

                            };
                            searchCategorySearchKeywordRepo.UpsertSearchCategorySearchKeyword(newItem, personID, companyID);
                        }
                    }

                }
                else
                {
                 foreach (var item in existingSearchKeywords)
                    {
                        searchCategorySearchKeywordRepo.Delete(item);
                    }
                }

                // The result is read from storage after all writes, so it reflects what was saved
                // rather than echoing the input list.
                return searchCategorySearchKeywordRepo.GetExistingSearchKeywordTexts(companyID, searchCategoryID);

            }
            catch (Exception ex)
            {
                // The log entry carries both ids so the failed category can be traced.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchCategorySearchKeywordService:SaveSearchCategorySearchKeywords", "Company ID: " + companyID + " Search Category ID: " + searchCategoryID);
                return null;
            }
        }
    }
}
