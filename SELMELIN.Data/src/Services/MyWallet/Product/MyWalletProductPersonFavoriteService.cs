/*
 * Wraps the repository calls that check, save and remove a person's favourite mark on a product
 * within a company. Each method forwards its arguments unchanged and catches any exception. It
 * logs the error with the company id and returns false instead of throwing. A false result can
 * therefore mean either a negative answer or a failure.
 */
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.Data.Repositories.Classes.MyWallet.Product;
using SELMELIN.POCOs.MyWallet.Product;
using SELMELIN.POCOs.Notifications;
using SELMELIN.Utilities;
using System;
using System.Data.Common;

namespace SELMELIN.Data.Services.MyWallet.Product
{
    public class MyWalletProductPersonFavoriteService
    {
        #region Class Properties

        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        /// <summary>
        /// Every method in this class delegates to this repository, which both connection-string
        /// constructors build with "id" as its third argument.
        /// </summary>
        private MyWalletProductPersonFavoriteRepository productPersonFavoriteRepo { get; set; }


        #endregion

        #region Constructor

        public MyWalletProductPersonFavoriteService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            productPersonFavoriteRepo = new MyWalletProductPersonFavoriteRepository(dbconnstr, dbprovider, "id");
        }

        public MyWalletProductPersonFavoriteService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            productPersonFavoriteRepo = new MyWalletProductPersonFavoriteRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Only the repository is set here, so the connection string and provider fields stay null.
        /// </summary>
        public MyWalletProductPersonFavoriteService(MyWalletProductPersonFavoriteRepository productPersonFavoriteRepo)
        {
            this.productPersonFavoriteRepo = productPersonFavoriteRepo;
        }

        #endregion

        #region Services

        /// <summary>
        /// Returns the repository's answer for the person, product and company triple, or false if
        /// the lookup throws.
        /// </summary>
        public bool FavoriteExists(int personID, int productID, int companyID)
        {
            try
            {
                return productPersonFavoriteRepo.FavoriteExists(personID, productID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ProductPersonFavoriteService:FavoriteExists", "Company ID |" + companyID);
                return false;
            }
        }

        /// <summary>
        /// Returns true whenever the repository call finishes without throwing; no result from the
        /// repository is checked.
        /// </summary>
        public bool UpsertProductPersonFavorite(MyWalletProductPersonFavoriteDetail data, int personID, int companyID)
        {
            try
            {
                productPersonFavoriteRepo.UpsertProductPersonFavorite(data, personID, companyID);
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ProductPersonFavoriteService:UpsertProductPersonFavorite", "Company ID |" + companyID);
                return false;
            }
        }

        public bool DeleteProductPersonFavorite(int personID, int productID, int companyID)
        {
            try
            {
                // Passes the repository's own boolean through, so false can come from the
                // repository or from the catch below.
                return productPersonFavoriteRepo.DeleteProductPersonFavorite(personID, productID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ProductPersonFavoriteService:DeleteProductPersonFavorite", "Company ID |" + companyID);
                return false;
            }
        }

        #endregion
    }
}
