/*
 * Keeps a product's category links in step with a submitted list, scoped by company and product.
 * The save method reads the stored links, deletes those whose category id is missing from the
 * submission, upserts every link whose id it contains, then reads the stored set again and returns
 * it. All reads and writes go through the one repository built by a constructor. Any exception is
 * logged through ErrorHandler and turned into a null result, so callers check for null instead of
 * catching.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.Utilities;
using SELMELIN.Data.Repositories.Classes.MyWallet.Product.ProductVersion;
using SELMELIN.POCOs.MyWallet.Product.ProductVersion;

namespace SELMELIN.Data.Services.MyWallet.Product.ProductVersion
{
    public class MyWalletProductMultipleCategoryService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private MyWalletProductMultipleCategoryRepository productMultipleCategoryRepo { get; set; }


        #region API Service
        /// <summary>
        /// Same as the two-string constructor, plus a notification service built from the second
        /// connection string and provider.
        /// </summary>
        public MyWalletProductMultipleCategoryService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            productMultipleCategoryRepo = new MyWalletProductMultipleCategoryRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        #endregion

        #region Consutructors

        public MyWalletProductMultipleCategoryService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            productMultipleCategoryRepo = new MyWalletProductMultipleCategoryRepository(dbconnstr, dbprovider, "id");
        }
        /// <summary>
        /// Takes an existing repository; the connection fields stay unset here.
        /// </summary>
        public MyWalletProductMultipleCategoryService(MyWalletProductMultipleCategoryRepository productMultipleCategoryRepo)
        {
            this.productMultipleCategoryRepo = productMultipleCategoryRepo;
        }

        #endregion

        #region API Methods
        #region Save MyWalletProductMultipleCategory

        /// <summary>
        /// Example: stored ids {1,2,3} and submitted {2,3,4} delete 1, upsert the stored rows for 2
        /// and 3, and upsert a new row for 4. The personID argument goes to the repository, while
        /// the audit fields come from CurrentProfile.
        /// </summary>
        public List<MyWalletProductMultipleCategory> SaveProductMultipleCategory(List<MyWalletProductMultipleCategory> myWalletProductMultipleCategory, int productID, int personID, int companyID)
        {
            try
            {
                var existingSuggestions = new List<MyWalletProductMultipleCategory>();
                // This read gives the baseline for the diff, and the same call runs again at the
                // end to build the return value.
                existingSuggestions = productMultipleCategoryRepo.GetExistingProductCategory(companyID, productID);

                if (existingSuggestions != null)
                {
                    var newSuggestions = new List<MyWalletProductMultipleCategory>();
                    // Only product_category_id is taken from the submitted items, so the rows
                    // built below carry none of their other fields.
                    List<int> suggestedLoginsIDs = myWalletProductMultipleCategory.Select(x => x.product_category_id).ToList();


                    foreach (int login in suggestedLoginsIDs)
                    {
                        newSuggestions.Add(new MyWalletProductMultipleCategory() { product_category_id = login });
                    }


                    // These are the stored row objects themselves, so whatever the repository
                    // loaded on them is sent back to the upsert.
                    var TobeInserted = existingSuggestions.Where(ea => newSuggestions.Any(na => na.product_category_id == ea.product_category_id)).ToList();
                    // Duplicate ids in the submission are not collapsed; submitting {4,4} when 4
                    // is not stored yields two rows here, and both go to the upsert.
                    var TobeInserted2 = newSuggestions.Where(na => !existingSuggestions.Any(ea => ea.product_category_id == na.product_category_id)).ToList();
                    var TobeDeleted = existingSuggestions.Where(ea => !newSuggestions.Any(na => na.product_category_id == ea.product_category_id)).ToList();

                    // Deletions run before any upsert.
                    foreach (var item in TobeDeleted)
                    {
                        productMultipleCategoryRepo.Delete(item);
                    }

                    foreach (var item in TobeInserted)
                    {
                        // Product and company are set from the arguments, so a stored row re-saved
                        // here is bound to the current product and company whatever it held
                        // before.
                        item.product_id = productID;
                        item.company_id = companyID;
                        item.last_update = DateTime.Now;
                        item.last_user = CurrentProfile.LoginUser.person_id;
                        item.create_user = CurrentProfile.LoginUser.person_id;
                        // For stored rows this also replaces create_user and create_date with the
                        // current user and time.
                        item.create_date = DateTime.Now;
                        productMultipleCategoryRepo.UpsertProductMultipleCategory(item, personID, companyID);
                    }

                    foreach (var item in TobeInserted2)
                    {
                        item.product_id = productID;
                        item.company_id = companyID;
                        item.last_update = DateTime.Now;
                        item.last_user = CurrentProfile.LoginUser.person_id;
                        item.create_user = CurrentProfile.LoginUser.person_id;
                        item.create_date = DateTime.Now;
                        productMultipleCategoryRepo.UpsertProductMultipleCategory(item, personID, companyID);
                    }
                }
                else
                {
                    foreach (var item in existingSuggestions)
                    {
                        productMultipleCategoryRepo.Delete(item);
                    }
                }

                // Returns data List<MyWalletProductMultipleCategory>
                return productMultipleCategoryRepo.GetExistingProductCategory(companyID,productID);

            }
            catch (Exception Ex)
            {
                // Logs the exception message with a location tag and both ids, then returns null
                // in place of the list.
                ErrorHandler.ErrorLog(Ex.Message, "Data:ProductMultipleCategoryService:SaveProductMultipleCategory", "Company ID: " + companyID + " Product ID: " + productID);
                return null;
            }
        }
        #endregion
        #region Get existing MyWalletProductMultipleCategory

        /// <summary>
        /// Returns the repository's list for the company and product, or null after logging if the
        /// read throws.
        /// </summary>
        public List<MyWalletProductMultipleCategory> GetExistingProductCategory(int companyID, int productID)
        {
            try
            {
                var existingSuggestions = new List<MyWalletProductMultipleCategory>();
                return productMultipleCategoryRepo.GetExistingProductCategory(companyID, productID);

            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "Data:ProductMultipleCategoryService:SaveProductMultipleCategory", "Company ID: " + companyID + " Product ID: " + productID);
                return null;
            }
        }


        #endregion

        #endregion
    }
}
