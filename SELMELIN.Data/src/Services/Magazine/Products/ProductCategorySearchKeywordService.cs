/*
 * Saves the set of search keywords linked to one product category within a company, then returns
 * the resulting keyword list. The caller passes view models where a nonzero id names an existing
 * keyword and a zero id carries a new label. Stored links are compared with the incoming ones by
 * keyword id to decide which to restamp, add or remove. New labels are first inserted as keywords
 * and then linked to the category. Repositories are built from connection details by two
 * constructors or injected by the third, and only the four-argument constructor creates the
 * notification service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.Repositories.Classes.Magazine;
using SELMELIN.Data.Repositories.Classes.Magazine.Products;
using SELMELIN.POCOs.Magazine.Products;
using SELMELIN.POCOs.Magazine;

namespace SELMELIN.Data.Services.Magazine.Products
{
    public class ProductCategorySearchKeywordService
    {
        /// <summary>
        /// Connection details are set only by the string constructors; the repository-injecting
        /// constructor leaves them unset.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private SearchKeywordRepository searchKeywordRepo { get; set; }
        private ProductCategorySearchKeywordRepository productCategorySearchKeywordRepo { get; set; }

        public ProductCategorySearchKeywordService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            productCategorySearchKeywordRepo = new ProductCategorySearchKeywordRepository(dbconnstr, dbprovider, "id");
            searchKeywordRepo = new SearchKeywordRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        //constructor
        public ProductCategorySearchKeywordService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            productCategorySearchKeywordRepo = new ProductCategorySearchKeywordRepository(dbconnstr, dbprovider, "id");
            searchKeywordRepo = new SearchKeywordRepository(dbconnstr, dbprovider, "id");
        }

        //constructor
        public ProductCategorySearchKeywordService(ProductCategorySearchKeywordRepository productCategorySearchKeywordRepo, SearchKeywordRepository searchKeywordRepo)
        {
            this.productCategorySearchKeywordRepo = productCategorySearchKeywordRepo;
            this.searchKeywordRepo = searchKeywordRepo;
        }

        /// <summary>
        /// Links are reconciled against the stored links for this company and category. The result
        /// is a fresh read taken after all writes, so it reflects what the repositories stored. Any
        /// exception is logged and null is returned instead of a partial list.
        /// </summary>
        public List<ProductCategorySearchKeywordVM> SaveProductCategorySearchKeywords(List<ProductCategorySearchKeywordVM> searchKeywords, int productCategoryID, int personID, int companyID)
        {
            try
            {
                var existingSearchKeywords = new List<ProductCategorySearchKeyword>();

                existingSearchKeywords = productCategorySearchKeywordRepo.GetExistingProductCategorySearchKeywords(companyID, productCategoryID);

                if (existingSearchKeywords != null)
                {
                    // Incoming items are split by id: a nonzero id is an existing keyword that
                    // should stay linked, and a zero id means its label must become a new keyword.
                    var oldIds = searchKeywords.Where(x => x.id != 0).Select(x => x.id).ToList();
                    var newIds = searchKeywords.Where(x => x.id == 0).Select(x => x.label).ToList();

                    // Each kept id is wrapped in a bare link object so the three set comparisons
                    // below can match on search_keyword_id.
                    var newSearchKeywords = new List<ProductCategorySearchKeyword>();
                    foreach (int id in oldIds)
                    {
                        newSearchKeywords.Add(new ProductCategorySearchKeyword { search_keyword_id = id });
                    }

                    // Example: with stored links for keywords 3 and 5, and incoming ids 3 and 7
                    // plus one new label, 3 is updated, 7 is inserted and 5 is deleted. The label
                    // is handled in the loop further down.
                    var toUpdate = existingSearchKeywords.Where(ea => newSearchKeywords.Any(na => na.search_keyword_id == ea.search_keyword_id)).ToList();
                    var toInsert = newSearchKeywords.Where(na => !existingSearchKeywords.Any(ea => ea.search_keyword_id == na.search_keyword_id)).ToList();
                    var toDelete = existingSearchKeywords.Where(ea => !newSearchKeywords.Any(na => na.search_keyword_id == ea.search_keyword_id)).ToList();

                    foreach (var da in toUpdate)
                    {
                        da.last_update = DateTime.Now;
                        // The audit user comes from CurrentProfile.LoginUser rather than the
                        // personID parameter, which is passed separately to the upsert.
                        da.last_user = CurrentProfile.LoginUser.person_id;

                        productCategorySearchKeywordRepo.UpsertProductCategorySearchKeyword(da, personID, companyID);
                    }

                    foreach (var dr in toInsert)
                    {
                        // The stubs carry only the keyword id, so category, company and audit
                        // fields must be filled here before the upsert.
                        dr.product_category_id = productCategoryID;
                        dr.company_id = companyID;
                        dr.last_update = DateTime.Now;
                        dr.last_user = CurrentProfile.LoginUser.person_id;
                        dr.create_user = CurrentProfile.LoginUser.person_id;
                        dr.create_date = DateTime.Now;
                        productCategorySearchKeywordRepo.UpsertProductCategorySearchKeyword(dr, personID, companyID);
                    }

                    foreach (var de in toDelete)
                    {
                        productCategorySearchKeywordRepo.Delete(de);
                    }

                    // This runs after the deletions, so newly created keywords are never in
                    // toDelete and keep their links.
                    foreach (string nid in newIds)
                    {
                        var newSearchKeyword = new SearchKeyword { description = nid, create_user = personID, last_user = personID, company_id = companyID };
                        // The insert's return value supplies the generated keyword id; when it is
                        // null, the label is skipped and no link is made.
                        newSearchKeyword = searchKeywordRepo.Insert(newSearchKeyword);

                        if (newSearchKeyword != null)
                        {
                            // Only category and keyword id are set on this link; the rest goes to
                            // the upsert through personID and companyID.
                            var productCategorySearchKeyword = new ProductCategorySearchKeyword { product_category_id = productCategoryID, search_keyword_id = newSearchKeyword.id };

                            productCategorySearchKeywordRepo.UpsertProductCategorySearchKeyword(productCategorySearchKeyword, personID, companyID);
                        }
                    }
                }
                else
                {
                    foreach (var item in existingSearchKeywords)
                    {
                        productCategorySearchKeywordRepo.Delete(item);
                    }
                }

                return productCategorySearchKeywordRepo.GetExistingSearchKeywordTexts(companyID, productCategoryID);
            }
            catch (Exception exc)
            {
                // The logged context names both company and category so a failed save can be
                // traced.
                ErrorHandler.ErrorLog(exc.Message, "Data:ProductCategorySearchKeywordService:SaveProductCategorySearchKeywords", "Company ID: " + companyID + " Product Category ID: " + productCategoryID);
                return null;
            }
        }
    }
}
