/*
 * Keeps the suggested products stored for one product in step with a list sent by the caller.
 * SaveProductSuggestions loads the stored suggestions for the company and product and compares
 * them with the incoming list by suggested product id. It then updates matches, inserts new ids
 * and deletes stored rows that are no longer listed. Finally it reloads the stored set and returns
 * it; any exception is logged and turns into a null result.
 */
using Npgsql;
using NpgsqlTypes;
using SELMELIN.Data.Repositories.Classes.MyWallet.Product.ProductVersion;
using SELMELIN.POCOs.MyWallet.Product.ProductVersion;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Services.MyWallet.Product.ProductVersion
{
    public class MyWalletProductSuggestedService
    {
        private string dbconnstr
        { get; set; }
        private string dbprovider
        { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private MyWalletProductSuggestedRepository productSuggestedRepo { get; set; }
        /// <summary>
        /// The four-argument form also builds a NotificationService; the two-argument form leaves
        /// it null, and the repository-only form leaves the connection properties null as well.
        /// </summary>
        public MyWalletProductSuggestedService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            productSuggestedRepo = new MyWalletProductSuggestedRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public MyWalletProductSuggestedService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            productSuggestedRepo = new MyWalletProductSuggestedRepository(dbconnstr, dbprovider, "id");
        }

        public MyWalletProductSuggestedService(MyWalletProductSuggestedRepository productSuggestedRepo)
        {
            this.productSuggestedRepo = productSuggestedRepo;
        }

        public List<MyWalletProductSuggested> SaveProductSuggestions(List<MyWalletProductSuggested> suggestions, int productID, int personID, int companyID)
        {
            try
            {
                List<MyWalletProductSuggested> existingSuggestions = new List<MyWalletProductSuggested>();
                existingSuggestions = productSuggestedRepo.GetExistingProductSuggested(companyID, productID);
                if (existingSuggestions != null)
                {
                    // Each incoming item's product_id is treated as the id of a suggested product,
                    // and is wrapped in a fresh object that holds only suggested_product_id.
                    var suggestedProductIDs = suggestions.Select(x => x.product_id).ToList();
                    var newSuggestions = new List<MyWalletProductSuggested>();
                    foreach (var item in suggestedProductIDs)
                    {
                        newSuggestions.Add(new MyWalletProductSuggested { suggested_product_id = item });
                    }

                    // Example: stored {5, 7} and incoming {7, 9} mean 7 is updated, 9 is inserted
                    // and 5 is deleted. An id that appears twice in the incoming list is added
                    // once for each occurrence.
                    var toBeActivated = existingSuggestions.Where(ea => newSuggestions.Any(na => na.suggested_product_id == ea.suggested_product_id)).ToList();
                    var toBeAdded = newSuggestions.Where(na => !existingSuggestions.Any(ea => ea.suggested_product_id == na.suggested_product_id)).ToList();
                    var toBeDeactivated = existingSuggestions.Where(ea => !newSuggestions.Any(na => na.suggested_product_id == ea.suggested_product_id)).ToList();

                    foreach (var item in toBeActivated)
                    {
                        item.last_update = DateTime.Now;
                        // last_user is taken from the logged-in profile, not from personID, which
                        // is only passed on to the repository call.
                        item.last_user = CurrentProfile.LoginUser.person_id;
                        productSuggestedRepo.UpsertProductSuggested(item, personID, companyID);
                    }

                    foreach (var item in toBeAdded)
                    {
                        // New rows get their product, company, create stamps and update stamps
                        // here, because the wrapper objects carry only the suggested id.
                        item.product_id = productID;
                        item.company_id = companyID;
                        item.last_update = DateTime.Now;
                        item.last_user = CurrentProfile.LoginUser.person_id;
                        item.create_user = CurrentProfile.LoginUser.person_id;
                        item.create_date = DateTime.Now;
                        productSuggestedRepo.UpsertProductSuggested(item, personID, companyID);
                    }

                    foreach (var item in toBeDeactivated)
                    {
                        // Deactivation removes the stored row through the repository's Delete.
                        productSuggestedRepo.Delete(item);
                    }
                }
                else
                {
                    foreach (var item in existingSuggestions)
                    {
                        productSuggestedRepo.Delete(item);
                    }
                }
                // The returned list is read again from the repository, so it shows what was
                // actually stored after the changes.
                return productSuggestedRepo.GetExistingProductSuggested(companyID, productID);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ProductSuggestedService", "Company ID: " + companyID + " Product ID: " + productID);
                return null;
            }
        }
      
    }
}
