/*
 * Keeps the set of categories linked to one product in one company in step with a list from the
 * caller. SaveProductMultipleCategory reads the stored rows through the repository and compares
 * them with the incoming category ids. It splits them into rows to delete, keep and add, writes
 * those changes, then reads the rows back as its result. GetExistingProductCategory is a plain
 * read through the same repository. Both methods log any exception and return null instead of
 * throwing.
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
    public class MyWalletProductMultipleCategoryService
    {
        #region Class Properties

        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        /// <summary>
        /// Every data call in this class goes through this repository, which both connection-string
        /// constructors build with "id" as its third argument.
        /// </summary>
        private MyWalletProductMultipleCategoryRepository productMultipleCategoryRepo { get; set; }


        #endregion

        #region Constructor

        public MyWalletProductMultipleCategoryService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            productMultipleCategoryRepo = new MyWalletProductMultipleCategoryRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public MyWalletProductMultipleCategoryService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            productMultipleCategoryRepo = new MyWalletProductMultipleCategoryRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Only the repository is set here, so the connection string and provider fields stay null;
        /// the service methods use the repository alone.
        /// </summary>
        public MyWalletProductMultipleCategoryService(MyWalletProductMultipleCategoryRepository productMultipleCategoryRepo)
        {
            this.productMultipleCategoryRepo = productMultipleCategoryRepo;
        }

        #endregion

        #region Services

        /// <summary>
        /// Returns the stored rows as they are after the sync, or null when anything throws.
        /// personID is handed to the repository, while the audit user fields are taken from
        /// CurrentProfile.LoginUser.
        /// </summary>
        public List<MyWalletProductMultipleCategory> SaveProductMultipleCategory(List<MyWalletProductMultipleCategory> MyWalletProductMultipleCategory, int productID, int personID, int companyID)
        {
            try
            {
              var existingSuggestions =  new List<MyWalletProductMultipleCategory>();
              existingSuggestions = productMultipleCategoryRepo.GetExistingProductCategory(companyID, productID);
              if (existingSuggestions != null)
              {//IS ON DATABASE
                  // Only the product_category_id of each incoming item is used; fresh objects are
                  // built from those ids, so any other fields on the caller's items are dropped.
                  var suggestions = MyWalletProductMultipleCategory.Select(x => x.product_category_id).ToList();
                  var newSuggestions = new List<MyWalletProductMultipleCategory>();
                  foreach (var item in suggestions)
                  {
                      newSuggestions.Add(new MyWalletProductMultipleCategory { product_category_id = item } );
                  }


                  // Example: stored ids {1,2,3} and incoming {2,4} give ReSaveSuggestion the
                  // stored row for 2, NewSuggestion a new row for 4, and DeleteSuggestion the
                  // stored rows for 1 and 3. Kept rows are the stored objects, so they reach the
                  // upsert with their database values. An id repeated in the input shows up once
                  // per copy in NewSuggestion.
                  List<MyWalletProductMultipleCategory> ReSaveSuggestion = existingSuggestions.Where(ea => newSuggestions.Any(na => na.product_category_id == ea.product_category_id)).ToList();
                  List<MyWalletProductMultipleCategory> NewSuggestion = newSuggestions.Where(na => !existingSuggestions.Any(ea => ea.product_category_id == na.product_category_id)).ToList();
                  List<MyWalletProductMultipleCategory> DeleteSuggestion = existingSuggestions.Where(ea => !newSuggestions.Any(na => na.product_category_id == ea.product_category_id)).ToList();

                  // Deletes run before any upsert.
                  foreach (var item in DeleteSuggestion)
                  {
                      productMultipleCategoryRepo.Delete(item);
                  }

                  // Kept rows get the same fields as new ones: product, company and both the
                  // creation and last-update audit fields are set to the current user and time
                  // before the upsert.
                  foreach (var item in ReSaveSuggestion)
                  {
                      item.product_id = productID;
                      item.company_id = companyID;
                      item.last_update = DateTime.Now;
                      item.last_user = CurrentProfile.LoginUser.person_id;
                      item.create_user = CurrentProfile.LoginUser.person_id;
                      item.create_date = DateTime.Now;
                      productMultipleCategoryRepo.UpsertProductMultipleCategory(item, personID, companyID);
                  }

                  foreach (var item in NewSuggestion)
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
              {//NO DATABASE
                  foreach (var item in existingSuggestions)
                  {
                      productMultipleCategoryRepo.Delete(item);
                  }
               
              }
              // The result is a fresh read, so it shows what the repository stored rather than the
              // objects built above.
              return productMultipleCategoryRepo.GetExistingProductCategory(companyID, productID);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ProductMultipleCategoryService:SaveProductMultipleCategory", "Company ID: " + companyID + " Product ID: " + productID);
                return null;
            }
        }

        /// <summary>
        /// Thin read wrapper that returns the repository's list, or null after logging an
        /// exception.
        /// </summary>
        public List<MyWalletProductMultipleCategory> GetExistingProductCategory(int companyID, int productID)
        {
            try
            {
                var existingSuggestions = new List<MyWalletProductMultipleCategory>();
                return productMultipleCategoryRepo.GetExistingProductCategory(companyID, productID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ProductMultipleCategoryService:SaveProductMultipleCategory", "Company ID: " + companyID + " Product ID: " + productID);
                return null;
            }
        }
        #endregion
    }
}
