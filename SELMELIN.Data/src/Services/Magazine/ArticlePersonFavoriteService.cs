/*
 * Records, checks and removes a person's favorite mark on an article by delegating each operation
 * to a single repository. Each method catches exceptions, logs them with the company id and
 * reports failure as false, so false can mean either "no" or "error". The repository is built from
 * a connection string and provider with "id" as key, or passed in ready-made.
 */
using SELMELIN.Utilities;
using System;
using SELMELIN.POCOs.Magazine;
using SELMELIN.Data.Repositories.Classes.Magazine;

namespace SELMELIN.Data.Services.Magazine
{
    public class ArticlePersonFavoriteService
    {
        ///PROPERTIES
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }

        private ArticlePersonFavoriteRepository articlePersonFavoriteRepo { get; set; }
        /// <summary>
        /// Builds the same repository as the two-argument constructor; the files connection
        /// arguments are not stored and notificationsSrv stays null.
        /// </summary>
        public ArticlePersonFavoriteService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            articlePersonFavoriteRepo = new ArticlePersonFavoriteRepository(dbconnstr, dbprovider, "id");            
        }

        public ArticlePersonFavoriteService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            articlePersonFavoriteRepo = new ArticlePersonFavoriteRepository(dbconnstr, dbprovider, "id");
        }

        public ArticlePersonFavoriteService(ArticlePersonFavoriteRepository articlePersonFavoriteRepo)
        {
            this.articlePersonFavoriteRepo = articlePersonFavoriteRepo;
        }

        /// <summary>
        /// Returns false both when no favorite exists and when the check throws, so callers cannot
        /// tell the two apart.
        /// </summary>
        public bool FavoriteExists(int personID, int articleID, int companyID)
        {
            try
            {
                return articlePersonFavoriteRepo.FavoriteExists(personID, articleID, companyID);
            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:ArticlePersonFavoriteService:FavoriteExists", "Company ID |" + companyID);
                return false;
            }
        }

        /// <summary>
        /// Returns true once the repository call completes without throwing, whatever it reports,
        /// and false after logging an exception.
        /// </summary>
        public bool UpsertArticlePersonFavorite(ArticlePersonFavoriteDetail data, int personID, int companyID)
        {
            try
            {
                articlePersonFavoriteRepo.UpsertArticlePersonFavorite(data, personID, companyID);
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticlePersonFavoriteService:UpsertArticlePersonFavorite", "Company ID |" + companyID);
                return false;
            }
        }

        /// <summary>
        /// Passes through the repository's result, and false when it throws.
        /// </summary>
        public bool DeleteArticlePersonFavorite(int personID, int articleID, int companyID)
        {
            try
            {
                return articlePersonFavoriteRepo.DeleteArticlePersonFavorite(personID, articleID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticlePersonFavoriteService:DeleteArticlePersonFavorite", "Company ID |" + companyID);
                return false;
            }
        }

    }
}
