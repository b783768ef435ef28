/*
 * Reads, saves and removes a person's favorite mark on a product within a company by handing each
 * call to ProductPersonFavoriteRepository. Each public method catches any exception, logs it
 * through ErrorHandler with the company id, and returns false. A false from FavoriteExists or
 * DeleteProductPersonFavorite can therefore mean a plain negative answer or a failure.
 */
using SELMELIN.Data.Repositories.Classes.Magazine.Products;
using SELMELIN.POCOs.Magazine.Products;
using System;

namespace SELMELIN.Data.Services.Magazine.Products
{
    public class ProductPersonFavoriteService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private ProductPersonFavoriteRepository productPersonFavoriteRepo { get; set; }

        public ProductPersonFavoriteService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            productPersonFavoriteRepo = new ProductPersonFavoriteRepository(dbconnstr,dbprovider,"id");            
        }
        public ProductPersonFavoriteService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            productPersonFavoriteRepo = new ProductPersonFavoriteRepository(dbconnstr, dbprovider, "id");
        }
        /// <summary>
        /// Uses the given repository as is; the connection fields stay null, and no method reads
        /// them.
        /// </summary>
        public ProductPersonFavoriteService(ProductPersonFavoriteRepository productPersonFavoriteRepo)
        {
            this.productPersonFavoriteRepo = productPersonFavoriteRepo;
        }
        public bool FavoriteExists(int personID, int productID, int companyID)
        {
            try
            {
                return productPersonFavoriteRepo.FavoriteExists(personID, productID, companyID);
            }
            catch (Exception ex)
            {
                // Only the company id goes into the log context, so the person and product are not
                // recorded with the error.
                ErrorHandler.ErrorLog(ex.Message, "Data:ProductPersonFavoriteService:FavoriteExists", "Company ID |" +companyID);
                return false;
            }
        }
        public bool UpsertProductPersonFavorite(ProductPersonFavoriteDetail data, int personID, int companyID)
        {
            try
            {
                // True here means only that the repository call returned without throwing; no
                // result from it is checked.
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
                // The repository's answer passes straight through; false comes either from it or
                // from a caught exception.
                return productPersonFavoriteRepo.DeleteProductPersonFavorite(personID, productID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ProductPersonFavoriteService:DeleteProductPersonFavorite", "Company ID |" + companyID);
                return false;
            }
        }
    }
}
