/*
 * Keeps the suggested products linked to one product in step with a list sent by the caller.
 * SaveProductSuggestions reads the stored suggestions and splits them against the incoming ids
 * into rows to update, insert and delete. It writes each group through the repository, then reads
 * the stored list again and returns it. Audit users are taken from CurrentProfile.LoginUser, which
 * must be set before the call, and any exception is logged and yields null.
 */
namespace SELMELIN.Data.Services.Magazine.Products
{
    using System;
    using System.Collections.Generic;    
    using BTInfra.Data;
    using System.Linq;
    using SELMELIN.Data.Repositories.Classes.Magazine.Products;

    public class ProductSuggestedService
    {
        #region private properties

        private string dbconnstr { get; set; }

        private string dbprovider { get; set; }

        /// <summary>
        /// Assigned only by the four-argument constructor; the other two constructors leave it
        /// null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        private SELMELIN.Data.Repositories.Classes.Magazine.Products.ProductSuggestedRepository productSuggestedRepo { get; set; }

        #endregion

        #region public methods

        public ProductSuggestedService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            productSuggestedRepo = new SELMELIN.Data.Repositories.Classes.Magazine.Products.ProductSuggestedRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        // created this constructor for load testing only
        // please do not remove
        public ProductSuggestedService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            productSuggestedRepo = new ProductSuggestedRepository(dbConnString, dbProvider, "id");

        }

        /// <summary>
        /// created this constructor for load testing only.
        /// please do not remove
        /// </summary>
        /// <param name="productSuggestedRepo"></param>
        public ProductSuggestedService(SELMELIN.Data.Repositories.Classes.Magazine.Products.ProductSuggestedRepository productSuggestedRepo)
        {
            // Only the repository is set; the connection fields and notificationsSrv stay null.
            this.productSuggestedRepo = productSuggestedRepo;
        }

        public List<SELMELIN.POCOs.Magazine.Products.ProductSuggested> SaveProductSuggestions(List<SELMELIN.POCOs.Magazine.Products.ProductSuggested> suggestions, int productID, int personID, int companyID)
        {
            try
            {

                // get existing suggestions for the specified product
                List<SELMELIN.POCOs.Magazine.Products.ProductSuggested> existingSuggestions = new List<POCOs.Magazine.Products.ProductSuggested>();
                existingSuggestions = productSuggestedRepo.GetExistingProductSuggested(companyID, productID);

                if (existingSuggestions != null)
                {
                    // getting all product ids from suggestions array
                    List<int> suggestionIDs = suggestions.Select(x => x.product_id).ToList();
                    // new suggestions
                    List<SELMELIN.POCOs.Magazine.Products.ProductSuggested> newSuggestions = new List<POCOs.Magazine.Products.ProductSuggested>();
                    foreach (int aID in suggestionIDs)
                    {
                        newSuggestions.Add(new POCOs.Magazine.Products.ProductSuggested { suggested_product_id = aID });
                    }

                    // prepare updates, inserts, deletes
                    List<SELMELIN.POCOs.Magazine.Products.ProductSuggested> updates = existingSuggestions.Where(ea => newSuggestions.Any(na => na.suggested_product_id == ea.suggested_product_id)).ToList();
                    List<SELMELIN.POCOs.Magazine.Products.ProductSuggested> inserts = newSuggestions.Where(na => existingSuggestions.Any(ea => ea.suggested_product_id == na.suggested_product_id) == false).ToList();
                    List<SELMELIN.POCOs.Magazine.Products.ProductSuggested> deletes = existingSuggestions.Where(ea => newSuggestions.Any(na => na.suggested_product_id == ea.suggested_product_id) == false).ToList();

                    foreach (var item in updates)
                    {
                        // Updated rows keep their stored fields and only receive new audit values
                        // before being written back.
                        item.last_update = DateTime.Now;
                        item.last_user = CurrentProfile.LoginUser.person_id;
                        productSuggestedRepo.UpsertProductSuggested(item, personID, companyID);
                    }

                    foreach (var item in inserts)
                    {
                        // New rows get their product and company here, since the objects built
                        // above carry only the suggested id.
                        item.product_id = productID;
                        item.company_id = companyID;
                        item.last_update = DateTime.Now;
                        item.last_user = CurrentProfile.LoginUser.person_id;
                        item.create_user = CurrentProfile.LoginUser.person_id;
                        item.create_date = DateTime.Now;
                        productSuggestedRepo.UpsertProductSuggested(item, personID, companyID);
                    }

                    foreach (var item in deletes)
                    {
                        productSuggestedRepo.Delete(item);
                    }
                }
                else
                {
                    // delete all
                    foreach (var item in existingSuggestions)
                    {
                        productSuggestedRepo.Delete(item);
                    }
                }

                // Returns a fresh read so the caller sees the stored state after all writes, not
                // the lists built above.
                return productSuggestedRepo.GetExistingProductSuggested(companyID, productID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ProductSuggestedService", "Company ID: " + companyID + " Product ID: " + productID);
                return null;
            }
        }

        #endregion
    }
}
