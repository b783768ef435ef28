/*
 * Keeps the suggested products linked to one product in one company in step with a list from the
 * caller. SaveProductSuggestions loads the stored suggestion rows and compares their
 * suggested_product_id values with the incoming ids. It upserts kept and new rows, deletes rows no
 * longer listed, and returns a fresh read of the stored rows. Any exception is logged with the
 * company and product ids, and the result becomes null.
 */
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.Data.Repositories.Classes.MyWallet.Product;
using SELMELIN.POCOs.MyWallet.Product;
using SELMELIN.POCOs.Notifications;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace SELMELIN.Data.Services.MyWallet.Product
{
    public class MyWalletProductSuggestedService
    {
        #region Class Properties

        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private MyWalletProductSuggestedRepository productSuggestedRepo { get; set; }


        #endregion

        #region Constructor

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

        /// <summary>
        /// Only the repository is set here, so the connection string and provider fields stay null.
        /// </summary>
        public MyWalletProductSuggestedService(MyWalletProductSuggestedRepository productSuggestedRepo)
        {
            this.productSuggestedRepo = productSuggestedRepo;
        }

        #endregion

        #region Services

        /// <summary>
        /// personID and companyID go to the repository calls, while the audit user fields come from
        /// CurrentProfile.LoginUser.
        /// </summary>
        public List<MyWalletProductSuggested> SaveProductSuggestions(List<MyWalletProductSuggested> suggestions, int productID, int personID, int companyID)
        {
            try
            {
                var existingSuggestions = new List<MyWalletProductSuggested>();
                existingSuggestions = productSuggestedRepo.GetExistingProductSuggested(companyID, productID);
                if (existingSuggestions != null)
                {//IS ON DATABASE
                    // Each incoming item's product_id is taken as the suggested product id, and
                    // each becomes a new object with only suggested_product_id set.
                    var productsSuggestions = suggestions.Select(x => x.product_id).ToList();
                    var newSuggestions = new List<MyWalletProductSuggested>();
                    foreach (var item in productsSuggestions)
                    {
                        newSuggestions.Add(new MyWalletProductSuggested { suggested_product_id = item });
                    }

                    // Example: stored suggestions {10,11} and incoming {11,12} give
                    // ReSaveSuggestion the stored row for 11, NewSuggestion a new row for 12, and
                    // DeleteSuggestion the stored row for 10. Matching is by suggested_product_id
                    // alone, because the stored rows were already filtered by company and product.
                    List<MyWalletProductSuggested> ReSaveSuggestion = existingSuggestions.Where(ea => newSuggestions.Any(na => na.suggested_product_id == ea.suggested_product_id)).ToList();
                    List<MyWalletProductSuggested> NewSuggestion = newSuggestions.Where(na => !existingSuggestions.Any(ea => ea.suggested_product_id == na.suggested_product_id)).ToList();
                    List<MyWalletProductSuggested> DeleteSuggestion = existingSuggestions.Where(ea => !newSuggestions.Any(na => na.suggested_product_id == ea.suggested_product_id)).ToList();

                    // Kept rows already carry product, company and creation fields from the
                    // database, so only the last-update fields are refreshed.
                    foreach (var item in ReSaveSuggestion)
                    {
                        item.last_update = DateTime.Now;
                        item.last_user = CurrentProfile.LoginUser.person_id;
                        productSuggestedRepo.UpsertProductSuggested(item, personID, companyID);
                    }

                    // New rows get their linking and audit fields before the upsert; an input id
                    // repeated several times yields one upsert per copy.
                    foreach (var item in NewSuggestion)
                    {
                        item.product_id = productID;
                        item.company_id = companyID;
                        item.last_update = DateTime.Now;
                        item.last_user = CurrentProfile.LoginUser.person_id;
                        item.create_user = CurrentProfile.LoginUser.person_id;
                        item.create_date = DateTime.Now;
                        productSuggestedRepo.UpsertProductSuggested(item, personID, companyID);
                    }

                    // Here deletes run after all upserts.
                    foreach (var item in DeleteSuggestion)
                    {
                        productSuggestedRepo.Delete(item);
                    }
                }
                else
                {//NO DATABASE
                    foreach (var item in existingSuggestions)
                    {
                        productSuggestedRepo.Delete(item);
                    }
                }
                // The fresh read returns what the repository stored, not the objects built above.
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
