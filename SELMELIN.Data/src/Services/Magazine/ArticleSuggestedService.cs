/*
 * Brings the suggested-article links of one article in line with a comma-separated list of article
 * ids, then returns the titles now linked. The new ids are compared with the stored rows: rows
 * present in both get fresh audit fields, new ids are inserted, and rows no longer listed are
 * deleted, all through one ArticleSuggestedRepository. The constructors build that repository from
 * a connection string and provider or accept a ready-made one.
 */
using SELMELIN.Data.Repositories.Classes.Magazine;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Magazine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Services.Magazine
{
    public class ArticleSuggestedService
    {
        #region Attributes

        private string dbconnstr { get; set; }

        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }

        ArticleSuggestedRepository articleSuggestedRepo { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Also creates a notification service on the separate files connection.
        /// </summary>
        public ArticleSuggestedService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            dbprovider = DbProvider;
            articleSuggestedRepo = new ArticleSuggestedRepository(this.dbconnstr, dbprovider, "id");
            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public ArticleSuggestedService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            dbprovider = dbProvider;
            articleSuggestedRepo = new ArticleSuggestedRepository(this.dbconnstr, dbprovider, "id");
        }

        public ArticleSuggestedService(ArticleSuggestedRepository articleSuggestedRepo)
        {
            this.articleSuggestedRepo = articleSuggestedRepo;
        }

        #endregion

        #region Service Calls
        /// <summary>
        /// For example, stored links 3 and 5 with input "5,7" keep 5 with refreshed audit fields,
        /// add 7 and delete 3. Any failure is logged with the company and article ids and returns
        /// null.
        /// </summary>
        public List<string> SaveArticleSuggestions(string suggestions, int articleID, int personID, int companyID)
        {
            try
            {
                List<ArticleSuggested> existingSuggestions = new List<ArticleSuggested>();

                existingSuggestions = articleSuggestedRepo.GetExistingArticleSuggested(companyID, articleID);
                if (existingSuggestions != null)
                {
                    // Empty entries are dropped, so "4,,9," gives [4, 9]; a non-numeric entry
                    // makes int.Parse throw, which the catch handles.
                    List<int> spltSuggestions = suggestions.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                    List<ArticleSuggested> newSuggestions = new List<ArticleSuggested>();
                    List<ArticleSuggested> addSuggestions;
                    List<ArticleSuggested> sameSuggestions;
                    List<ArticleSuggested> removeSuggestions;

                    foreach (var suggestion in spltSuggestions)
                    {
                        newSuggestions.Add(new ArticleSuggested { suggested_article_id = suggestion });
                    }

                    // Rows are matched by suggested_article_id only; the three lists split the
                    // stored and new ids into kept, added and removed.
                    sameSuggestions = existingSuggestions.Where(ea => newSuggestions.Any(na => na.suggested_article_id == ea.suggested_article_id)).ToList();
                    addSuggestions = newSuggestions.Where(na => !existingSuggestions.Any(ea => ea.suggested_article_id == na.suggested_article_id)).ToList();
                    removeSuggestions = existingSuggestions.Where(ea => !newSuggestions.Any(na => na.suggested_article_id == ea.suggested_article_id)).ToList();

                    foreach (var same in sameSuggestions)
                    {
                        same.last_update = DateTime.Now;
                        // The audit user comes from the static CurrentProfile login, while the
                        // personID argument is passed to the repository separately.
                        same.last_user = CurrentProfile.LoginUser.person_id;
                        articleSuggestedRepo.UpsertArticleSuggested(same, personID, companyID);
                    }

                    foreach (var add in addSuggestions)
                    {
                        // New rows get the article and company ids plus create and update stamps
                        // taken from local time.
                        add.article_id = articleID;
                        add.company_id = companyID;
                        add.last_update = DateTime.Now;
                        add.last_user = CurrentProfile.LoginUser.person_id;
                        add.create_user = CurrentProfile.LoginUser.person_id;
                        add.create_date = DateTime.Now;
                        articleSuggestedRepo.UpsertArticleSuggested(add, personID, companyID);
                    }

                    // Deletes run after all upserts, so if a delete fails, the earlier inserts and
                    // updates are already saved.
                    foreach (var remove in removeSuggestions)
                    {
                        articleSuggestedRepo.Delete(remove);
                    }
                }
                else
                {
                    foreach (var remove in existingSuggestions)
                    {
                        articleSuggestedRepo.Delete(remove);
                    }
                }

                // Titles are read again after all changes, so the result reflects what was saved.
                return articleSuggestedRepo.GetExistingArticleSuggestedTitle(companyID, articleID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleSuggestedService", "Company ID: " + companyID + " Article ID: " + articleID);
                return null;
            }
            
        }
        #endregion
    }
}
