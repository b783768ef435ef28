/*
 * Synchronises the set of search keywords linked to one article with a list chosen by the user.
 * Entries with a non-zero id refer to existing keywords, while entries with id 0 carry text for
 * keywords that must first be created. The method compares keyword ids with the links already
 * stored, refreshes links that stay, inserts missing links, deletes dropped ones, creates and
 * links the new keywords, and finally reads back the texts now linked. Two repositories take part:
 * one for keyword rows and one for article-to-keyword link rows.
 */
using SELMELIN.Data.Repositories.Classes.Magazine;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Magazine;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Services.Magazine
{
    public class ArticleSearchKeywordService
    {
        ///PROPERTIES
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }

        /// <summary>
        /// Holds the keyword rows themselves; new keywords typed as free text are inserted here.
        /// </summary>
        private SearchKeywordRepository searchKeywordRepo { get; set; }
        /// <summary>
        /// Holds the link rows joining an article to a keyword by search_keyword_id.
        /// </summary>
        private ArticleSearchKeywordRepository articleSearchKeywordRepo { get; set; }

        /// CONSTRUCTORS
        public ArticleSearchKeywordService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            articleSearchKeywordRepo = new ArticleSearchKeywordRepository(dbconnstr, dbprovider, "id");
            searchKeywordRepo = new SearchKeywordRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        public ArticleSearchKeywordService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            articleSearchKeywordRepo = new ArticleSearchKeywordRepository(dbconnstr, dbprovider, "id");
            searchKeywordRepo = new SearchKeywordRepository(dbconnstr, dbprovider, "id");
        }

        public ArticleSearchKeywordService(ArticleSearchKeywordRepository articleSearchKeywordRepo, SearchKeywordRepository searchKeywordRepo)
        {
            this.articleSearchKeywordRepo = articleSearchKeywordRepo;
            this.searchKeywordRepo = searchKeywordRepo;
        }

        /// <summary>
        /// Example: links exist to keywords 3 and 5, and the input holds ids 5 and 8 plus one id-0
        /// entry with a label. Then link 5 is refreshed, link 8 is added, link 3 is deleted, and
        /// the label becomes a new keyword row that is then linked.
        /// </summary>
        public List<ArticleSearchKeywordVM> SaveArticleSearchKeywords(List<ArticleSearchKeywordVM> searchKeywords, int articleID, int personID, int companyID)
        {
            try
            {
                List<ArticleSearchKeyword> existingSearchKeywords = new List<ArticleSearchKeyword>();
                // The empty list created on the line above is replaced by the repository's result.
                existingSearchKeywords = articleSearchKeywordRepo.GetExistingArticleSearchKeywords(companyID, articleID);


                // All comparisons below run only when the repository returned a list.
                if (existingSearchKeywords != null)
                {
                    // Check the search keywords that were selected previously
                    List<int> idList = searchKeywords
                                       .Where(x => x.id != 0)
                                       .Select(x => x.id).ToList();

                    // Get the texts of the new search keywords
                    List<string> newSearchKeywordText = searchKeywords
                                                .Where(x => x.id == 0)
                                                .Select(x => x.label).ToList();

                    // These rows carry only search_keyword_id; they serve as the comparison set
                    // and as the rows inserted for added links.
                    List<ArticleSearchKeyword> newSearchKeywords = new List<ArticleSearchKeyword>();

                    //add the new list of assigned search keywords
                    foreach (int id in idList)
                    {
                        newSearchKeywords.Add(new ArticleSearchKeyword
                        {
                            search_keyword_id = id
                        });
                    }

                    // Keeps the stored link rows, not the new ones, so the updates below act on
                    // rows that already have their ids.
                    List<ArticleSearchKeyword> previousSearchKeywordsWithSameIDs = existingSearchKeywords
                                                                         .Where(ea => newSearchKeywords
                                                                         .Any(na => na.search_keyword_id == ea.search_keyword_id))
                                                                         .ToList();

                    // Ids in the input that have no link yet; an id repeated in the input appears
                    // here once per repeat.
                    List<ArticleSearchKeyword> searchkeywordsToAdd = newSearchKeywords
                                       .Where(na => !existingSearchKeywords.Any(ea => ea.search_keyword_id == na.search_keyword_id)).ToList();

                    // Stored links whose keyword id is absent from the input are the ones dropped.
                    List<ArticleSearchKeyword> searchkeywordToRemove = existingSearchKeywords
                                                .Where(ea => !newSearchKeywords.Any(na => na.search_keyword_id == ea.search_keyword_id)).ToList();


                    //First update the existing search keywords
                    foreach (ArticleSearchKeyword searchkeyword in previousSearchKeywordsWithSameIDs)
                    {
                        // The audit user here comes from CurrentProfile.LoginUser, not from the
                        // personID argument.
                        searchkeyword.last_update = DateTime.Now;
                        searchkeyword.last_user = CurrentProfile.LoginUser.person_id;
                        articleSearchKeywordRepo.UpsertArticleSearchKeyword(searchkeyword, personID, companyID);
                    }

                    // Add new search keywords
                    foreach (ArticleSearchKeyword newSearchKeyword in searchkeywordsToAdd)
                    {
                        // Article, company and audit fields are filled here because the comparison
                        // rows held only the keyword id.
                        newSearchKeyword.article_id = articleID;
                        newSearchKeyword.company_id = companyID;
                        newSearchKeyword.last_update = DateTime.Now;
                        newSearchKeyword.last_user = CurrentProfile.LoginUser.person_id;
                        newSearchKeyword.create_user = CurrentProfile.LoginUser.person_id;
                        newSearchKeyword.create_date = DateTime.Now;

                        articleSearchKeywordRepo.UpsertArticleSearchKeyword(newSearchKeyword, personID, companyID);
                    }

                    // Remove unwanted search keywords
                    foreach (ArticleSearchKeyword searchkeyword in searchkeywordToRemove)
                    {
                        // Deletion happens after updates and inserts, so the dropped links are
                        // removed last among link changes.
                        articleSearchKeywordRepo.Delete(searchkeyword);
                    }

                    // Insert new search keywords that are new
                    foreach (string searchkeyword in newSearchKeywordText)
                    {
                        SearchKeyword new_search_keyword = new SearchKeyword
                        {
                            description = searchkeyword,
                            create_user = personID,
                            last_user = personID,
                            company_id = companyID
                        };

                        new_search_keyword = searchKeywordRepo.Insert(new_search_keyword);
                        // When Insert returns null, no link is created for that label and the loop
                        // moves on.
                        if (new_search_keyword != null)
                        {
                            // This link sets only article_id and search_keyword_id; the company is
                            // supplied through the upsert arguments.
                            ArticleSearchKeyword new_articleSearchKeyword = new ArticleSearchKeyword
                            {
                                article_id = articleID,
                                search_keyword_id = new_search_keyword.id
                            };
                            articleSearchKeywordRepo.UpsertArticleSearchKeyword(new_articleSearchKeyword, personID, companyID);
                        }
                    }
                }
                else
                {
                    // Remove all existing search keywords attached to the article
                    foreach (ArticleSearchKeyword searchkeyword in existingSearchKeywords)
                    {
                        articleSearchKeywordRepo.Delete(searchkeyword);
                    }
                }
                // Return list of the new/updated search keywords
                return articleSearchKeywordRepo.GetExistingSearchKeywordTexts(companyID, articleID);

            }
            catch (Exception ex)
            {
                // Writes done before the exception are not undone by this method; the caller gets
                // null.
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleSearchKeywordService:SaveArticleSearchKeywords", "Company ID: " + companyID + " Article ID: " + articleID);
                return null;
            }
        }
    }
}
