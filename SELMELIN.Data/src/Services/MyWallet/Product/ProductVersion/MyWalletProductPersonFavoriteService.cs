/*
 * Lets a person mark a product as a favorite within a company, check whether that mark exists, and
 * remove it. Each method hands its arguments straight to the repository inside try/catch. A thrown
 * exception is logged through ErrorHandler with the company id and becomes false. A false result
 * can therefore mean "no favorite" or "nothing removed", or it can mean the call failed.
 */
using System;
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.Data.Repositories.Classes.MyWallet.Product.ProductVersion;
using SELMELIN.POCOs.MyWallet.Product.ProductVersion;
using SELMELIN.Utilities;


namespace SELMELIN.Data.Services.MyWallet.Product.ProductVersion
{
    public class MyWalletProductPersonFavoriteService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private MyWalletProductPersonFavoriteRepository productPersonFavoriteRepo { get; set; }
        #region Consutructors     
        /// <summary>
        /// Builds the repository with "id" as its key column name, as the two-string constructor
        /// does.
        /// </summary>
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
        /// Takes a ready repository; the connection fields stay unset.
        /// </summary>
        public MyWalletProductPersonFavoriteService(MyWalletProductPersonFavoriteRepository productPersonFavoriteRepo)
        {
            this.productPersonFavoriteRepo = productPersonFavoriteRepo;
        }
        #endregion
        #region API Methods
        #region Check favorite exists
        /// <summary>
        /// Passes on the repository's answer for this person, product and company, or false after
        /// logging an exception.
        /// </summary>
        public bool FavoriteExists(int personID, int productID, int companyID)
        {
            try
            {
                return productPersonFavoriteRepo.FavoriteExists(personID, productID, companyID);
            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "Data:ProductPersonFavoriteService:FavoriteExists", "Company ID |" + companyID);
                return false;
            }
        }
        #endregion
        #region Save favorite
        /// <summary>
        /// Returns true once the repository call completes without throwing; the call's own outcome
        /// is not inspected.
        /// </summary>
        public bool UpsertProductPersonFavorite(MyWalletProductPersonFavoriteDetail data, int personID, int companyID)
        {
            try
            {
                productPersonFavoriteRepo.UpsertProductPersonFavorite(data, personID, companyID);
                return true;
            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "Data:ProductPersonFavoriteService:UpsertProductPersonFavorite", "Company ID |" + companyID);
                return false;
            }
        }
        #endregion
        #region Remove favorite
        public bool DeleteProductPersonFavorite(int personID, int productID, int companyID)
        {
            try
            {
                // Passes through the repository's result, so false can come from the repository
                // itself or from a logged exception.
                return productPersonFavoriteRepo.DeleteProductPersonFavorite(personID, productID, companyID);
            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "Data:ProductPersonFavoriteService:DeleteProductPersonFavorite", "Company ID |" + companyID);
                return false;
            }
        }
        #endregion
        #endregion
    }
}
