/*
 * Keeps the set of category links stored for one product of one company in step with a list the
 * caller submits, then reads the stored set back. The save path loads the current links from
 * ProductMultipleCategoryRepository and splits them against the submitted category ids into links
 * to keep, add and remove. It deletes the removed links, upserts the rest, and returns a fresh
 * read. Both public methods catch every exception, log it through ErrorHandler with the company
 * and product ids, and return null, so null signals failure rather than an empty set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.Repositories.Classes.Magazine.Products;
using SELMELIN.POCOs.Magazine.Products;

namespace SELMELIN.Data.Services.Magazine.Products
{
    public class ProductMultipleCategoryService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private ProductMultipleCategoryRepository productMultipleCategoryRepo { get; set; }
        /// <summary>
        /// Builds the repository over the main connection and a NotificationService over the
        /// separate files connection; only this constructor sets notificationsSrv.
        /// </summary>
        public ProductMultipleCategoryService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            productMultipleCategoryRepo = new ProductMultipleCategoryRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        public ProductMultipleCategoryService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            productMultipleCategoryRepo = new ProductMultipleCategoryRepository(dbconnstr, dbprovider, "id");
        }
        public ProductMultipleCategoryService(ProductMultipleCategoryRepository productMultipleCategoryRepo)
        {
            this.productMultipleCategoryRepo = productMultipleCategoryRepo;
        }
        public List<ProductMultipleCategory> SaveProductMultipleCategory(List<ProductMultipleCategory> productMultipleCategory, int productID, int personID, int companyID)
        {
            try
            {
                List<ProductMultipleCategory> existingSuggestions = new List<ProductMultipleCategory>();
                existingSuggestions = productMultipleCategoryRepo.GetExistingProductCategory(companyID, productID);
                // Reconciliation runs only when the repository returns a list; an empty submitted
                // list still reaches it, and then every stored link is deleted.
                if (existingSuggestions!=null)
                {
                    // Rebuilds the submission as bare objects carrying only product_category_id,
                    // so the comparisons below match on category id alone; a category id listed
                    // twice yields two entries.
                    var selectedSuggestions = productMultipleCategory.Select(x => x.product_category_id).ToList();
                    List<ProductMultipleCategory> newSuggestions = new List<ProductMultipleCategory>();
                    foreach (var sug in selectedSuggestions)
                    {
                        newSuggestions.Add(new ProductMultipleCategory { product_category_id = sug });
                    }

                    // Example: stored ids {1, 2} and submitted {2, 3} give kept {2} as the stored
                    // objects with their other fields, added {3} and removed {1}.
                    var preexisitingToadd = existingSuggestions.Where(ea => newSuggestions.Any(na => na.product_category_id == ea.product_category_id)).ToList();
                    var NotpreexisitingToadd = newSuggestions.Where(na => !existingSuggestions.Any(ea => ea.product_category_id == na.product_category_id)).ToList();
                    var makeinactiveSuggestions = existingSuggestions.Where(ea => !newSuggestions.Any(na => na.product_category_id == ea.product_category_id)).ToList();
                   
                    // Deletes run one call at a time with no transaction opened here, so an
                    // exception part way leaves earlier deletes in place.
                    foreach (var sug in makeinactiveSuggestions)
                    {
                        productMultipleCategoryRepo.Delete(sug);
                    }
                   
                    foreach (var sug in preexisitingToadd)
                    {
                        // Kept links are stamped with product, company, both timestamps and the
                        // logged-in person from CurrentProfile, then upserted with the personID
                        // and companyID arguments.
                        sug.product_id = productID;
                        sug.company_id = companyID;
                        sug.last_update = DateTime.Now;
                        sug.last_user = CurrentProfile.LoginUser.person_id;
                        sug.create_user = CurrentProfile.LoginUser.person_id;
                        sug.create_date = DateTime.Now;
                        productMultipleCategoryRepo.UpsertProductMultipleCategory(sug, personID, companyID);
                    }
                    foreach (var sug in NotpreexisitingToadd)
                    {
                        // A new link holds only its category id, so these assignments fill every
                        // other field; a duplicated id is upserted once per occurrence.
                        sug.product_id = productID;
                        sug.company_id = companyID;
                        sug.last_update = DateTime.Now;
                        sug.last_user = CurrentProfile.LoginUser.person_id;
                        sug.create_user = CurrentProfile.LoginUser.person_id;
                        sug.create_date = DateTime.Now;
                        productMultipleCategoryRepo.UpsertProductMultipleCategory(sug, personID, companyID);
                    }


                }
                else
                {
                    foreach (var sug in existingSuggestions)
                    {
                        productMultipleCategoryRepo.Delete(sug);
                    }
                }
                // Re-reads the store so the caller receives the links as they stand after the
                // deletes and upserts.
                return productMultipleCategoryRepo.GetExistingProductCategory(companyID, productID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ProductMultipleCategoryService:SaveProductMultipleCategory", "Company ID: " + companyID + " Product ID: " + productID);
                return null;
            }
        }
        public List<ProductMultipleCategory> GetExistingProductCategory(int companyID, int productID)
        {
            try
            {
                List<ProductMultipleCategory> existingSuggestions = new List<ProductMultipleCategory>();
                // Plain read through the repository; any exception is logged and turned into null.
                return productMultipleCategoryRepo.GetExistingProductCategory(companyID, productID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ProductMultipleCategoryService:SaveProductMultipleCategory", "Company ID: " + companyID + " Product ID: " + productID);
                return null;
            }
        }
    }
}
